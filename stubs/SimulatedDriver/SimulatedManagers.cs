// Stand-in for a video-device driver's stream, speaker and playback managers: they make frames, sequences
// and sessions of the simulated device from the calls they get.
using System;
using System.Collections.Generic;
using System.Linq;
using VideoOS.Platform.DriverFramework.Data;
using VideoOS.Platform.DriverFramework.Exceptions;
using VideoOS.Platform.DriverFramework.Managers;

namespace SimulatedDriver
{
    internal class SimulatedStreamManager : SessionEnabledStreamManager
    {
        private readonly Dictionary<Guid, HeaderType> _sessions = new Dictionary<Guid, HeaderType>();
        private int _sequenceNumber;

        public override Guid CreateStream(string deviceId, Guid streamId)
        {
            if (!SimulatedHardware.Streams.TryGetValue(Tuple.Create(deviceId, streamId), out HeaderType headerType))
            {
                return Guid.Empty;
            }
            Guid sessionId = Guid.NewGuid();
            _sessions.Add(sessionId, headerType);
            return sessionId;
        }

        /// <summary>
        /// The timeout is ignored and a frame is made at once on every call, so this stub never
        /// reports NoData. A real stream manager waits up to the timeout for the device and can
        /// come back without a frame.
        /// </summary>
        public override GetLiveFrameResult GetLiveFrame(Guid sessionId, TimeSpan timeout)
        {
            if (!_sessions.TryGetValue(sessionId, out HeaderType headerType))
            {
                throw new MIPDriverException("Unknown streaming session " + sessionId);
            }
            PlaybackFrame frame = SimulatedHardware.MakeFrame(headerType, ++_sequenceNumber, DateTime.UtcNow);
            return new GetLiveFrameResult { StreamLiveStatus = StreamLiveStatus.Ok, Header = frame.Header, Data = frame.Data };
        }

        public override void DestroyStream(Guid sessionId)
        {
            _sessions.Remove(sessionId);
        }
    }

    internal class SimulatedSpeakerManager : SpeakerManager
    {
        private readonly HashSet<Guid> _sessions = new HashSet<Guid>();

        public override Guid CreateSpeakerStream(string deviceId)
        {
            if (deviceId != SimulatedHardware.SpeakerId)
            {
                return Guid.Empty;
            }
            Guid sessionId = Guid.NewGuid();
            _sessions.Add(sessionId);
            return sessionId;
        }

        public override SpeakerStreamStatus SendFrame(Guid sessionId, AudioHeader header, byte[] data)
        {
            if (!_sessions.Contains(sessionId))
            {
                return SpeakerStreamStatus.InvalidSession;
            }
            return data != null && header != null && data.Length == header.Length ? SpeakerStreamStatus.Ok : SpeakerStreamStatus.InvalidData;
        }

        public override void Destroy(Guid sessionId)
        {
            _sessions.Remove(sessionId);
        }
    }

    /// <summary>
    /// Plays back the camera's recording: a frame a second for the hour before the session was created, in ten-minute sequences.
    /// </summary>
    internal class SimulatedPlaybackManager : PlaybackManager
    {
        private static readonly TimeSpan FrameInterval = TimeSpan.FromSeconds(1);
        private static readonly TimeSpan SequenceLength = TimeSpan.FromMinutes(10);

        private class Session
        {
            public DateTime Start;
            public DateTime End;
            public DateTime Position;
            public bool Reverse;
        }

        private readonly Dictionary<Guid, Session> _sessions = new Dictionary<Guid, Session>();

        public override Guid Create(string deviceId)
        {
            if (deviceId != SimulatedHardware.CameraId)
            {
                return Guid.Empty;
            }
            DateTime end = DateTime.Now;
            Guid playbackId = Guid.NewGuid();
            _sessions.Add(playbackId, new Session { Start = end.AddHours(-1), End = end, Position = end });
            return playbackId;
        }

        public override ICollection<SequenceEntry> GetSequences(Guid playbackId, SequenceType sequenceType, DateTime dateTime,
            TimeSpan maxTimeBefore, int maxCountBefore, TimeSpan maxTimeAfter, int maxCountAfter)
        {
            Session session = Get(playbackId);
            var sequences = new List<SequenceEntry>();
            for (DateTime start = session.Start; start < session.End; start += SequenceLength)
            {
                sequences.Add(new SequenceEntry { StartTime = start, EndTime = start + SequenceLength < session.End ? start + SequenceLength : session.End });
            }
            var before = sequences.Where(s => s.StartTime <= dateTime && s.EndTime >= dateTime - maxTimeBefore).Reverse().Take(maxCountBefore).Reverse();
            var after = sequences.Where(s => s.StartTime > dateTime && s.StartTime <= dateTime + maxTimeAfter).Take(maxCountAfter);
            return before.Concat(after).ToList();
        }

        public override bool MoveTo(Guid playbackId, DateTime dateTime, MoveCriteria moveCriteria)
        {
            Session session = Get(playbackId);
            if (dateTime < session.Start || dateTime > session.End)
            {
                return false;
            }
            session.Position = moveCriteria == MoveCriteria.Forward ? dateTime + FrameInterval : dateTime;
            return session.Position <= session.End;
        }

        public override bool Navigate(Guid playbackId, NavigateCriteria navigateCriteria)
        {
            Session session = Get(playbackId);
            switch (navigateCriteria)
            {
                case NavigateCriteria.Previous:
                    return Step(session, -FrameInterval);
                case NavigateCriteria.Next:
                    return Step(session, FrameInterval);
                case NavigateCriteria.Reverse:
                    session.Reverse = !session.Reverse;
                    return true;
                case NavigateCriteria.Live:
                    session.Position = session.End;
                    return true;
                default:
                    return false;
            }
        }

        public override PlaybackReadResponse ReadData(Guid playbackId)
        {
            Session session = Get(playbackId);
            if (session.Position < session.Start || session.Position > session.End)
            {
                return new PlaybackReadResponse();
            }
            int sequenceNumber = (int)((session.Position - session.Start).Ticks / FrameInterval.Ticks);
            var response = new PlaybackReadResponse { Frames = new List<PlaybackFrame> { SimulatedHardware.MakeFrame(HeaderType.Video, sequenceNumber, session.Position) } };
            session.Position += session.Reverse ? -FrameInterval : FrameInterval;
            return response;
        }

        public override void Destroy(Guid playbackId)
        {
            _sessions.Remove(playbackId);
        }

        private static bool Step(Session session, TimeSpan step)
        {
            DateTime position = session.Position + step;
            if (position < session.Start || position > session.End)
            {
                return false;
            }
            session.Position = position;
            return true;
        }

        private Session Get(Guid playbackId)
        {
            if (!_sessions.TryGetValue(playbackId, out Session session))
            {
                throw new MIPDriverException("Unknown playback session " + playbackId);
            }
            return session;
        }
    }
}
