/*
 * Builds the test tool's model of one device from a driver's device definition and registers the
 * tests that device needs. ParseDevice copies the common fields, maps settings through
 * SettingsParser, and fills in streams, remote playback and PTZ only for the definition kinds that
 * carry them. The PTZ capability flags are unpacked into PtzSupport, PtzMoveSupport and
 * PtzPresetSupport. Tests are added to the context's test suite as a side effect, so each call
 * adds more tests and one definition should be parsed only once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VideoOS.Platform.DriverFramework.Definitions;

namespace DriverFrameworkTestTool
{
    // Turns a device definition provided by driver into a DriverDevice and adds the tests of the device to the test suite
    internal static class DriverDeviceInfoParser
    {
        public static DriverDevice ParseDevice(DriverContext ctx, DeviceDefinitionBase definition)
        {
            // GetDeviceType runs inside this initializer, so an unsupported definition throws
            // here, before any test is added. OutputSupport keeps the definition itself for output
            // devices and is null for every other kind.
            var device = new DriverDevice
            {
                Type = GetDeviceType(definition),
                DeviceId = definition.DeviceId,
                DeviceName = definition.DisplayName,
                DefinedSettings = SettingsParser.GetMappedSettings(ctx, definition.Settings),
                Events = definition.Events,
                OutputSupport = definition as OutputDeviceDefinition
            };

            // Only streaming definitions produce Streams; for other kinds the property keeps its
            // default, which AddTests has to handle.
            if (definition is StreamingDeviceDefinition streaming)
            {
                // Each stream's reference id is turned into a string, which is what StreamingTest
                // is given. MetadataSupport stays null, not empty, when the stream declares no
                // metadata types.
                device.Streams = streaming.Streams.Select(s => new Stream
                {
                    DisplayName = s.DisplayName,
                    ReferenceId = s.ReferenceId.ToString(),
                    RemotePlaybackSupport = s.RemotePlaybackSupport,
                    DefinedSettings = SettingsParser.GetMappedSettings(ctx, s.Settings),
                    MetadataSupport = s.MetadataTypes?.Select(m => new MetadataSupport
                    {
                        DisplayName = m.DisplayName,
                        MetadataType = m.MetadataType,
                        ValidTime = m.ValidTime,
                        DefinedSettings = SettingsParser.GetMappedSettings(ctx, m.Settings)
                    }).ToList()
                }).ToList();
                // The device supports remote playback when at least one stream does. For example,
                // streams with false and true give true, and one PlaybackTest for the whole
                // device.
                device.RemotePlaybackSupport = device.Streams.Any(s => s.RemotePlaybackSupport);
            }

            // A camera without a PTZ definition leaves PtzSupport unset.
            if (definition is CameraDeviceDefinition camera && camera.Ptz != null)
            {
                device.PtzSupport = ParsePtz(camera.Ptz);
            }

            // Tests are built from the finished device, so every field above must be filled before
            // this call.
            AddTests(ctx, device);
            return device;
        }

        /// <summary>
        /// Maps the definition's runtime type to the tool's device type; the first matching case
        /// wins.
        /// </summary>
        private static DriverDevice.DeviceType GetDeviceType(DeviceDefinitionBase definition)
        {
            switch (definition)
            {
                case CameraDeviceDefinition _: return DriverDevice.DeviceType.Camera;
                case MicrophoneDeviceDefinition _: return DriverDevice.DeviceType.Microphone;
                case MetadataDeviceDefinition _: return DriverDevice.DeviceType.Metadata;
                case SpeakerDeviceDefinition _: return DriverDevice.DeviceType.Speaker;
                case InputDeviceDefinition _: return DriverDevice.DeviceType.Input;
                case OutputDeviceDefinition _: return DriverDevice.DeviceType.Output;
                // Any other definition type stops the parse of this device with a
                // NotSupportedException.
                default: throw new NotSupportedException($"Unknown device type {definition.GetType().Name}");
            }
        }

        /// <summary>
        /// Each bool is true only when its flag is set in Capabilities. Pan, tilt and zoom are
        /// unpacked one axis at a time by ParsePtzMove.
        /// </summary>
        private static PtzSupport ParsePtz(PtzDefinition ptz)
        {
            return new PtzSupport
            {
                CenterSupport = ptz.Capabilities.HasFlag(PtzCapabilities.Center),
                DiagonalSupport = ptz.Capabilities.HasFlag(PtzCapabilities.Diagonal),
                HomeSupport = ptz.Capabilities.HasFlag(PtzCapabilities.Home),
                RectangleSupport = ptz.Capabilities.HasFlag(PtzCapabilities.Rectangle),
                PanSupport = ParsePtzMove(ptz.Pan),
                TiltSupport = ParsePtzMove(ptz.Tilt),
                ZoomSupport = ParsePtzMove(ptz.Zoom),
                PresetSupport = new PtzPresetSupport
                {
                    LoadFromDeviceSupport = ptz.Capabilities.HasFlag(PtzCapabilities.PresetsFromDevice),
                    SetPresetSupport = ptz.Capabilities.HasFlag(PtzCapabilities.SetPreset),
                    SpeedSupport = ptz.Capabilities.HasFlag(PtzCapabilities.PresetSpeed),
                    QueryAbsolutePositionSupport = ptz.Capabilities.HasFlag(PtzCapabilities.QueryAbsolutePosition),
                    AbsoluteSpeedSupport = ptz.Capabilities.HasFlag(PtzCapabilities.PresetAbsoluteSpeed)
                }
            };
        }

        private static PtzMoveSupport ParsePtzMove(PtzMoveCapabilities move)
        {
            // An axis with no capabilities gives null rather than an object with every flag false,
            // so readers of PanSupport, TiltSupport and ZoomSupport must check for null.
            if (move == PtzMoveCapabilities.None)
            {
                return null;
            }
            // For example, Absolute | Stop gives AbsoluteSupport and StopSupport true and the
            // other four false.
            return new PtzMoveSupport
            {
                AbsoluteSupport = move.HasFlag(PtzMoveCapabilities.Absolute),
                RelativeSupport = move.HasFlag(PtzMoveCapabilities.Relative),
                StartSupport = move.HasFlag(PtzMoveCapabilities.Start),
                StopSupport = move.HasFlag(PtzMoveCapabilities.Stop),
                SpeedSupport = move.HasFlag(PtzMoveCapabilities.Speed),
                AutomaticSupport = move.HasFlag(PtzMoveCapabilities.Automatic)
            };
        }

        // A streaming test for each stream of a camera, microphone or metadata device, a playback test for each device with remote playback, a speaker test for each speaker
        private static void AddTests(DriverContext ctx, DriverDevice device)
        {
            // Streams is null for devices that were not streaming definitions; the empty list
            // makes the loop add nothing for them.
            foreach (Stream stream in device.Streams ?? new List<Stream>())
            {
                ctx.TestSuite.Tests.Add(new StreamingTest(ctx, device, stream.ReferenceId));
            }
            if (device.RemotePlaybackSupport)
            {
                ctx.TestSuite.Tests.Add(new PlaybackTest(ctx, device));
            }
            // The speaker test depends only on the device type, not on streams or playback.
            if (device.Type == DriverDevice.DeviceType.Speaker)
            {
                ctx.TestSuite.Tests.Add(new SpeakerTest(ctx, device));
            }
        }
    }
}
