/*
 * Describes one item of a driver under test: its kind, id, name, events and settings, plus its
 * streams and its playback, PTZ and output capabilities where they apply. The CommonHardware entry
 * carries the hardware-wide settings and events.
 */
using System.Collections.Generic;
using VideoOS.Platform.DriverFramework.Definitions;

namespace DriverFrameworkTestTool
{
    internal class DriverDevice
    {
        public enum DeviceType { CommonHardware, Camera, Microphone, Input, Output, Speaker, Metadata }
        public DeviceType Type { get; set; }
        public string DeviceId { get; set; }
        public string DeviceName { get; set; }
        public ICollection<EventDefinition> Events { get; set; }
        public ICollection<SettingInstance> DefinedSettings { get; set; }
        public ICollection<Stream> Streams { get; set; }
        public bool RemotePlaybackSupport { get; set; }
        public PtzSupport PtzSupport { get; set; }
        public OutputDeviceDefinition OutputSupport { get; set; }
    }
}
