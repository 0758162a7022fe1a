// Stand-in for a video-device driver and the device it drives: a simulated device with a camera (a video
// stream with remote playback, and PTZ), a microphone, a speaker, an output, an input with an event and a
// metadata device. It connects to whatever host it is given, without any network.
using System;
using System.Collections.Generic;
using System.Security;
using VideoOS.Platform.DriverFramework;
using VideoOS.Platform.DriverFramework.Data;
using VideoOS.Platform.DriverFramework.Data.Settings;
using VideoOS.Platform.DriverFramework.Definitions;
using VideoOS.Platform.DriverFramework.Managers;

namespace SimulatedDriver
{
    /// <summary>
    /// The driver's entry point, found by the test tool through SimulatedDriver.def.
    /// </summary>
    public class SimulatedDriverDefinition : DriverDefinition
    {
        public override DriverInfo DriverInfo => new DriverInfo
        {
            Id = new Guid("5f0e3c43-8a4e-4f3b-9d07-2c1b6a0e7d11"),
            Name = "Simulated device driver",
            GroupName = "Simulated",
            Version = "1.0.0",
            SupportedProducts = new List<ProductDefinition> { new ProductDefinition { Name = "Simulated device SD-1" } }
        };

        public override Container Connect(Uri uri, string userName, SecureString password, ICollection<HardwareSetting> hardwareSettings)
        {
            return new Container
            {
                ConnectionManager = new SimulatedConnectionManager(),
                ConfigurationManager = new SimulatedConfigurationManager(),
                StreamManager = new SimulatedStreamManager(),
                SpeakerManager = new SimulatedSpeakerManager(),
                PlaybackManager = new SimulatedPlaybackManager()
            };
        }
    }

    /// <summary>
    /// The devices of the simulated hardware and their streams.
    /// </summary>
    internal static class SimulatedHardware
    {
        public const string CameraId = "camera-1";
        public const string MicrophoneId = "microphone-1";
        public const string SpeakerId = "speaker-1";
        public const string OutputId = "output-1";
        public const string InputId = "input-1";
        public const string MetadataId = "metadata-1";

        public static readonly Guid VideoStream = new Guid("0b6f5a55-2f3a-4c0e-8a51-6a3d2f9b0a01");
        public static readonly Guid AudioStream = new Guid("0b6f5a55-2f3a-4c0e-8a51-6a3d2f9b0a02");
        public static readonly Guid MetadataStream = new Guid("0b6f5a55-2f3a-4c0e-8a51-6a3d2f9b0a03");

        /// <summary>
        /// The kind of frames that a device's stream gives, by device and stream.
        /// </summary>
        public static readonly Dictionary<Tuple<string, Guid>, HeaderType> Streams = new Dictionary<Tuple<string, Guid>, HeaderType>
        {
            { Tuple.Create(CameraId, VideoStream), HeaderType.Video },
            { Tuple.Create(MicrophoneId, AudioStream), HeaderType.Audio },
            { Tuple.Create(MetadataId, MetadataStream), HeaderType.Metadata },
        };

        public static PlaybackFrame MakeFrame(HeaderType headerType, int sequenceNumber, DateTime timestamp)
        {
            byte[] data = BitConverter.GetBytes(timestamp.Ticks);
            return new PlaybackFrame
            {
                Header = new BaseDataHeader
                {
                    HeaderType = headerType,
                    SequenceNumber = sequenceNumber,
                    Timestamp = timestamp,
                    Length = data.Length,
                    HeaderData = System.Text.Encoding.ASCII.GetBytes(headerType + " frame " + sequenceNumber)
                },
                Data = data
            };
        }
    }

    internal class SimulatedConnectionManager : ConnectionManager
    {
        private bool _connected;

        public override bool IsConnected => _connected;

        /// <summary>
        /// This stub looks only at whether the uri is null and ignores the credentials and hardware
        /// settings. A real driver's connection manager uses them to log on to the device.
        /// </summary>
        public override void Connect(Uri uri, string userName, SecureString password, ICollection<HardwareSetting> hardwareSettings)
        {
            _connected = uri != null;
        }

        public override void Close()
        {
            _connected = false;
        }
    }

    internal class SimulatedConfigurationManager : ConfigurationManager
    {
        public override HardwareDefinition FetchHardwareDefinition()
        {
            return new HardwareDefinition
            {
                Fields =
                {
                    new StringSetupField { Key = "DeviceName", DisplayName = "Device name", DefaultValue = "Simulated device" },
                    new BoolSetupField { Key = "Audio", DisplayName = "Audio", DefaultValue = true },
                    new EnumSetupField
                    {
                        Key = "Codec",
                        DisplayName = "Codec",
                        DefaultValue = "H264",
                        EnumList = { new EnumValue { Key = "H264", DisplayName = "H264" }, new EnumValue { Key = "MJPEG", DisplayName = "MJPEG" } }
                    },
                    new NumberSetupField { Key = "FPS", DisplayName = "Frames per second", MinValue = 1, MaxValue = 30, Resolution = 1, DefaultValue = 10 },
                    new DoubleSetupField { Key = "Volume", DisplayName = "Volume", MinValue = 0, MaxValue = 1, Resolution = 0.1, DefaultValue = 0.5 },
                },
                HardwareSettings = { { "DeviceName", "Simulated device" }, { "Audio", "True" } },
                Events = { new EventDefinition { DisplayName = "Motion started" } },
                Devices =
                {
                    new CameraDeviceDefinition
                    {
                        DeviceId = SimulatedHardware.CameraId,
                        DisplayName = "Camera",
                        Streams =
                        {
                            new StreamDefinition
                            {
                                ReferenceId = SimulatedHardware.VideoStream, DisplayName = "Video stream", RemotePlaybackSupport = true,
                                Settings = { { "Codec", "H264" }, { "FPS", "10" } }
                            }
                        },
                        Ptz = new PtzDefinition
                        {
                            Capabilities = PtzCapabilities.Center | PtzCapabilities.Home | PtzCapabilities.PresetsFromDevice | PtzCapabilities.SetPreset | PtzCapabilities.QueryAbsolutePosition,
                            Pan = PtzMoveCapabilities.Absolute | PtzMoveCapabilities.Relative | PtzMoveCapabilities.Start | PtzMoveCapabilities.Stop,
                            Tilt = PtzMoveCapabilities.Absolute | PtzMoveCapabilities.Relative | PtzMoveCapabilities.Start | PtzMoveCapabilities.Stop,
                            Zoom = PtzMoveCapabilities.Absolute | PtzMoveCapabilities.Relative
                        }
                    },
                    new MicrophoneDeviceDefinition
                    {
                        DeviceId = SimulatedHardware.MicrophoneId,
                        DisplayName = "Microphone",
                        Streams = { new StreamDefinition { ReferenceId = SimulatedHardware.AudioStream, DisplayName = "Audio stream", Settings = { { "Volume", "0.5" } } } }
                    },
                    new SpeakerDeviceDefinition { DeviceId = SimulatedHardware.SpeakerId, DisplayName = "Speaker", Settings = { { "Volume", "0.8" } } },
                    new OutputDeviceDefinition { DeviceId = SimulatedHardware.OutputId, DisplayName = "Output", SupportSetState = true, SupportTrigger = true },
                    new InputDeviceDefinition
                    {
                        DeviceId = SimulatedHardware.InputId,
                        DisplayName = "Input",
                        Events = { new EventDefinition { DisplayName = "Input rising" } }
                    },
                    new MetadataDeviceDefinition
                    {
                        DeviceId = SimulatedHardware.MetadataId,
                        DisplayName = "Metadata",
                        Streams =
                        {
                            new StreamDefinition
                            {
                                ReferenceId = SimulatedHardware.MetadataStream, DisplayName = "Metadata stream",
                                MetadataTypes = { new MetadataTypeDefinition { MetadataType = Guid.NewGuid(), DisplayName = "Bounding boxes", ValidTime = TimeSpan.FromSeconds(1) } }
                            }
                        }
                    },
                }
            };
        }
    }
}
