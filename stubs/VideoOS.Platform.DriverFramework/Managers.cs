// Stand-in for VideoOS.Platform.DriverFramework.Managers: the managers that a driver implements.
// Each method that the test tool checks with IsImplemented is virtual here, declared once, so that a
// driver's override is what Type.GetMethod finds.
using System;
using System.Collections.Generic;
using System.Security;
using VideoOS.Platform.DriverFramework.Data;
using VideoOS.Platform.DriverFramework.Data.Settings;
using VideoOS.Platform.DriverFramework.Definitions;

namespace VideoOS.Platform.DriverFramework.Managers
{
    public abstract class ConnectionManager
    {
        public abstract bool IsConnected { get; }

        public abstract void Connect(Uri uri, string userName, SecureString password, ICollection<HardwareSetting> hardwareSettings);

        public abstract void Close();
    }

    public abstract class ConfigurationManager
    {
        public abstract HardwareDefinition FetchHardwareDefinition();
    }

    public abstract class SessionEnabledStreamManager
    {
        public abstract Guid CreateStream(string deviceId, Guid streamId);

        public abstract GetLiveFrameResult GetLiveFrame(Guid sessionId, TimeSpan timeout);

        public abstract void DestroyStream(Guid sessionId);
    }

    public abstract class SpeakerManager
    {
        public abstract Guid CreateSpeakerStream(string deviceId);

        public virtual SpeakerStreamStatus SendFrame(Guid sessionId, AudioHeader header, byte[] data)
        {
            throw new NotSupportedException();
        }

        public abstract void Destroy(Guid sessionId);
    }

    public abstract class PlaybackManager
    {
        public virtual Guid Create(string deviceId)
        {
            throw new NotSupportedException();
        }

        public virtual ICollection<SequenceEntry> GetSequences(Guid playbackId, SequenceType sequenceType, DateTime dateTime,
            TimeSpan maxTimeBefore, int maxCountBefore, TimeSpan maxTimeAfter, int maxCountAfter)
        {
            throw new NotSupportedException();
        }

        public virtual bool MoveTo(Guid playbackId, DateTime dateTime, MoveCriteria moveCriteria)
        {
            throw new NotSupportedException();
        }

        public virtual bool Navigate(Guid playbackId, NavigateCriteria navigateCriteria)
        {
            throw new NotSupportedException();
        }

        public virtual PlaybackReadResponse ReadData(Guid playbackId)
        {
            throw new NotSupportedException();
        }

        public virtual void Destroy(Guid playbackId)
        {
        }
    }

    public abstract class PtzManager
    {
    }

    public abstract class OutputManager
    {
    }

    public interface ICommandManager
    {
    }

    public interface IEventSubscriber
    {
    }
}
