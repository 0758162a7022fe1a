// Stand-in for VideoOS.Platform.DriverFramework.Definitions: how a driver describes itself, its hardware,
// its devices and their settings, with only the members that the test tool and the stand-in driver use.
using System;
using System.Collections.Generic;

namespace VideoOS.Platform.DriverFramework.Definitions
{
    public class ProductDefinition
    {
        public string Name { get; set; }
    }

    public class DriverInfo
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public string GroupName { get; set; }
        public string Version { get; set; }
        public ICollection<ProductDefinition> SupportedProducts { get; set; }
    }

    /// <summary>
    /// What a driver's ConfigurationManager says of the hardware it is connected to.
    /// </summary>
    public class HardwareDefinition
    {
        /// <summary>
        /// The definitions of every setting that the hardware and its devices use.
        /// </summary>
        public ICollection<ISetupField> Fields { get; set; } = new List<ISetupField>();

        /// <summary>
        /// The hardware's own settings and their values, by key.
        /// </summary>
        public IDictionary<string, string> HardwareSettings { get; set; } = new Dictionary<string, string>();

        public ICollection<EventDefinition> Events { get; set; } = new List<EventDefinition>();
        public ICollection<DeviceDefinitionBase> Devices { get; set; } = new List<DeviceDefinitionBase>();
    }

    public class EventDefinition
    {
        public string DisplayName { get; set; }
    }

    public abstract class DeviceDefinitionBase
    {
        public string DeviceId { get; set; }
        public string DisplayName { get; set; }

        /// <summary>
        /// The device's settings and their values, by key.
        /// </summary>
        public IDictionary<string, string> Settings { get; set; } = new Dictionary<string, string>();

        public ICollection<EventDefinition> Events { get; set; } = new List<EventDefinition>();
    }

    /// <summary>
    /// A device that streams: a camera, a microphone or a metadata device.
    /// </summary>
    public abstract class StreamingDeviceDefinition : DeviceDefinitionBase
    {
        public ICollection<StreamDefinition> Streams { get; set; } = new List<StreamDefinition>();
    }

    public class CameraDeviceDefinition : StreamingDeviceDefinition
    {
        /// <summary>
        /// What the camera can do of PTZ; null for a fixed camera.
        /// </summary>
        public PtzDefinition Ptz { get; set; }
    }

    public class MicrophoneDeviceDefinition : StreamingDeviceDefinition
    {
    }

    public class MetadataDeviceDefinition : StreamingDeviceDefinition
    {
    }

    public class SpeakerDeviceDefinition : DeviceDefinitionBase
    {
    }

    public class InputDeviceDefinition : DeviceDefinitionBase
    {
    }

    public class OutputDeviceDefinition : DeviceDefinitionBase
    {
        public bool SupportSetState { get; set; }
        public bool SupportTrigger { get; set; }
    }

    public class StreamDefinition
    {
        public Guid ReferenceId { get; set; }
        public string DisplayName { get; set; }
        public bool RemotePlaybackSupport { get; set; }
        public IDictionary<string, string> Settings { get; set; } = new Dictionary<string, string>();
        public ICollection<MetadataTypeDefinition> MetadataTypes { get; set; } = new List<MetadataTypeDefinition>();
    }

    public class MetadataTypeDefinition
    {
        public Guid MetadataType { get; set; }
        public string DisplayName { get; set; }
        public TimeSpan ValidTime { get; set; }
        public IDictionary<string, string> Settings { get; set; } = new Dictionary<string, string>();
    }

    [Flags]
    public enum PtzCapabilities
    {
        None = 0,
        Center = 1,
        Diagonal = 2,
        Home = 4,
        Rectangle = 8,
        PresetsFromDevice = 16,
        SetPreset = 32,
        PresetSpeed = 64,
        QueryAbsolutePosition = 128,
        PresetAbsoluteSpeed = 256,
    }

    [Flags]
    public enum PtzMoveCapabilities
    {
        None = 0,
        Absolute = 1,
        Relative = 2,
        Start = 4,
        Stop = 8,
        Speed = 16,
        Automatic = 32,
    }

    public class PtzDefinition
    {
        public PtzCapabilities Capabilities { get; set; }

        /// <summary>
        /// The moves of each axis; None where the camera can't move on it.
        /// </summary>
        public PtzMoveCapabilities Pan { get; set; }
        public PtzMoveCapabilities Tilt { get; set; }
        public PtzMoveCapabilities Zoom { get; set; }
    }

    public interface ISetupField
    {
        string Key { get; }
        string DisplayName { get; }
        Guid DisplayNameReferenceId { get; }
        bool IsReadOnly { get; }
        bool IsVisible { get; }
    }

    public abstract class SetupField : ISetupField
    {
        public string Key { get; set; }
        public string DisplayName { get; set; }
        public Guid DisplayNameReferenceId { get; set; }
        public bool IsReadOnly { get; set; }
        public bool IsVisible { get; set; } = true;
    }

    public class StringSetupField : SetupField
    {
        public string DefaultValue { get; set; }
    }

    public class EnumSetupField : SetupField
    {
        /// <summary>
        /// The key of the default option.
        /// </summary>
        public string DefaultValue { get; set; }
        public ICollection<EnumValue> EnumList { get; set; } = new List<EnumValue>();
    }

    public class EnumValue
    {
        public string Key { get; set; }
        public string DisplayName { get; set; }
    }

    public class BoolSetupField : SetupField
    {
        public bool DefaultValue { get; set; }
    }

    public class NumberSetupField : SetupField
    {
        public int MinValue { get; set; }
        public int MaxValue { get; set; }
        public int Resolution { get; set; }
        public int DefaultValue { get; set; }
    }

    public class DoubleSetupField : SetupField
    {
        public double MinValue { get; set; }
        public double MaxValue { get; set; }
        public double Resolution { get; set; }
        public double DefaultValue { get; set; }
    }
}
