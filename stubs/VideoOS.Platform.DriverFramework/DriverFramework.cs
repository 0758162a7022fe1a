// Stand-in for VideoOS.Platform.DriverFramework, the framework that video-device drivers are built on:
// the driver's entry point and the container of its managers, with only the members that the test tool
// and the stand-in driver call.
using System;
using System.Collections.Generic;
using System.Security;
using VideoOS.Platform.DriverFramework.Data.Settings;
using VideoOS.Platform.DriverFramework.Managers;

namespace VideoOS.Platform.DriverFramework
{
    /// <summary>
    /// The entry point of a driver: what it is, and how it connects to a device.
    /// </summary>
    public abstract class DriverDefinition
    {
        public abstract Definitions.DriverInfo DriverInfo { get; }

        /// <summary>
        /// Creates the container of the driver's managers for one device.
        /// </summary>
        public abstract Container Connect(Uri uri, string userName, SecureString password, ICollection<HardwareSetting> hardwareSettings);
    }

    /// <summary>
    /// Holds the managers of a driver connected to one device.
    /// </summary>
    public class Container
    {
        public ConnectionManager ConnectionManager { get; set; }
        public ConfigurationManager ConfigurationManager { get; set; }
        public ICommandManager CommandManager { get; set; }
        public SessionEnabledStreamManager StreamManager { get; set; }
        public SpeakerManager SpeakerManager { get; set; }
        public PlaybackManager PlaybackManager { get; set; }
        public PtzManager PtzManager { get; set; }
        public OutputManager OutputManager { get; set; }
        public IEventSubscriber EventSubscriber { get; set; }
    }
}

namespace VideoOS.Platform.DriverFramework.Exceptions
{
    public class MIPDriverException : Exception
    {
        public MIPDriverException(string message) : base(message)
        {
        }
    }

    public class AuthenticationException : MIPDriverException
    {
        public AuthenticationException(string message) : base(message)
        {
        }
    }

    public class ConnectionLostException : MIPDriverException
    {
        public ConnectionLostException(string message) : base(message)
        {
        }
    }
}

namespace VideoOS.Platform.DriverFramework.Utilities
{
    public interface ILog
    {
        void Log(bool isError, string where, string text, params object[] args);
        void LogDebug(string where, string text, params object[] args);
        void LogError(string where, string text, params object[] args);
        void Trace(string text, params object[] args);
    }

    public static class Toolbox
    {
        /// <summary>
        /// Where the framework and the drivers log to.
        /// </summary>
        public static ILog Log { get; set; }
    }
}

namespace VideoOS.Platform.DriverFramework.Data.Settings
{
    /// <summary>
    /// A value of a hardware setting handed to a driver on connect.
    /// </summary>
    public class HardwareSetting
    {
        public HardwareSetting(string key, string value)
        {
            Key = key;
            Value = value;
        }

        public string Key { get; }
        public string Value { get; }
    }
}
