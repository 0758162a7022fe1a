/*
 * Turns driver-framework definitions into the display model: a DriverInfo summary, and a TreeRoots
 * tree with one root node per device. Each node has a TitleData, key/value AttributeData entries
 * and child nodes. Settings, streams, metadata types and PTZ capabilities become nested children
 * built by the private Populate helpers. After tests run, AddTestResult finds a device, stream or
 * PTZ node by the ID attributes and title keys written during parsing and appends TestResult
 * entries to it, so the keys used in both places must stay in step.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using VideoOS.Platform.DriverFramework.Definitions;

namespace DriverFrameworkTestTool
{
    internal class ModelDataParser
    {
        public static DriverInfo ParseDriverInfo(VideoOS.Platform.DriverFramework.Definitions.DriverInfo pluginDriverInformation)
        {
            DriverInfo driverInfo = new DriverInfo();

            // The Id is stored as its string form so it can be shown as text.
            driverInfo.ID = pluginDriverInformation.Id.ToString();
            driverInfo.Name = pluginDriverInformation.Name;
            driverInfo.Group = pluginDriverInformation.GroupName;
            driverInfo.Version = pluginDriverInformation.Version;

            // When SupportedProducts is null, the DriverInfo keeps whatever default
            // SupportedProducts it was constructed with.
            if (pluginDriverInformation.SupportedProducts != null)
            {
                driverInfo.SupportedProducts = new ObservableCollection<string>(pluginDriverInformation.SupportedProducts.Select(p => p.Name));
            }
            return driverInfo;
        }

        public static TreeRoots ParseDeviceInfo(List<DriverDevice> driverDevices)
        {
            TreeRoots roots = new TreeRoots();

            // Each device becomes one root in list order; its Type is the title key and its
            // DeviceName is the display name.
            foreach (DriverDevice device in driverDevices)
            {
                var node = new TreeNode();
                node.Title = new TitleData() { Key = device.Type.ToString(), DisplayName = device.DeviceName };

                // A device without a DeviceId gets no ID attribute, so AddTestResult's lookup
                // reads null for it and can match only a result whose DeviceId is also null.
                if (device.DeviceId != null)
                    node.Attributes.Add(CreateAttribute(Constants.Keys.ID, device.DeviceId));

                if (device.Events != null && device.Events.Count > 0)
                {
                    // Event display names are joined into one attribute, e.g. "Motion" and
                    // "Tamper" give "Motion, Tamper".
                    node.Attributes.Add(CreateAttribute("Events", device.Events.Select(e => e.DisplayName)));
                }

                if (device.DefinedSettings != null && device.DefinedSettings.Count > 0)
                {
                    node.Children.Add(PopulateSettings(device.DefinedSettings));
                }

                // A Streams node is added whenever the list is non-null, even when it is empty,
                // with the count as its appendix, e.g. "0".
                if (device.Streams != null)
                {
                    TreeNode root = new TreeNode();
                    root.Title = new TitleData() { Key = Constants.Keys.Streams, Appendix = device.Streams.Count.ToString() };
                    node.Children.Add(root);

                    // Stream numbering restarts at 1 for each device and follows list order.
                    int nr = 1;
                    foreach (var stream in device.Streams)
                    {
                        TreeNode streamNode = new TreeNode();
                        streamNode.Title = new TitleData() { Key = Constants.Keys.Stream, SequenceNumber = nr++, DisplayName = stream.DisplayName };

                        // AddTestResult matches a result's StreamId against this ID attribute.
                        streamNode.Attributes.Add(CreateAttribute(Constants.Keys.ID, stream.ReferenceId));
                        streamNode.Attributes.Add(CreateAttribute(Constants.Keys.RemotePlaybackSupport, stream.RemotePlaybackSupport.ToString()));

                        if (stream.DefinedSettings != null && stream.DefinedSettings.Count > 0)
                        {
                            streamNode.Children.Add(PopulateSettings(stream.DefinedSettings));
                        }

                        // Each metadata type gets its own child carrying its ValidTime, plus its
                        // settings when it has any, under a node whose appendix is the metadata
                        // type count.
                        if (stream.MetadataSupport != null && stream.MetadataSupport.Count > 0)
                        {
                            TreeNode metadataNode = new TreeNode();
                            metadataNode.Title = new TitleData() { Key = Constants.Keys.MetadataSupport, Appendix = stream.MetadataSupport.Count.ToString() };
                            foreach (MetadataSupport m in stream.MetadataSupport)
                            {
                                TreeNode metadataTypeNode = new TreeNode();
                                metadataTypeNode.Title = new TitleData() { Key = "MetadataType", DisplayName = m.DisplayName };
                                metadataTypeNode.Attributes.Add(CreateAttribute(Constants.Keys.ValidTime, m.ValidTime.ToString()));
                                if (m.DefinedSettings != null && m.DefinedSettings.Count > 0)
                                {
                                    metadataTypeNode.Children.Add(PopulateSettings(m.DefinedSettings));
                                }
                                metadataNode.Children.Add(metadataTypeNode);
                            }
                            streamNode.Children.Add(metadataNode);
                        }

                        root.Children.Add(streamNode);
                    }
                }

                if (device.OutputSupport != null)
                {
                    // Output support flags are attributes of the device node itself, not a
                    // separate child.
                    node.Attributes.Add(CreateAttribute(Constants.Keys.SupportSetState, device.OutputSupport.SupportSetState.ToString()));
                    node.Attributes.Add(CreateAttribute(Constants.Keys.SupportTrigger, device.OutputSupport.SupportTrigger.ToString()));
                }

                // Results flagged as PTZ are later attached to this node by its PTZ title key. The
                // General child with four flags is always present; the Pan, Tilt, Zoom and Presets
                // children appear only when their support objects are non-null.
                if (device.PtzSupport != null)
                {
                    TreeNode root = new TreeNode();
                    root.Title = new TitleData() { Key = Constants.Keys.PTZ };

                    TreeNode generalNode = new TreeNode();
                    generalNode.Title = new TitleData() { Key = Constants.Keys.General };
                    generalNode.Attributes.Add(CreateAttribute(Constants.Keys.Center, device.PtzSupport.CenterSupport.ToString()));
                    generalNode.Attributes.Add(CreateAttribute(Constants.Keys.Diagonal, device.PtzSupport.DiagonalSupport.ToString()));
                    generalNode.Attributes.Add(CreateAttribute(Constants.Keys.Home, device.PtzSupport.HomeSupport.ToString()));
                    generalNode.Attributes.Add(CreateAttribute(Constants.Keys.Rectangle, device.PtzSupport.RectangleSupport.ToString()));
                    root.Children.Add(generalNode);

                    if (device.PtzSupport.PanSupport != null)
                    {
                        root.Children.Add(PopulatePtzMove(Constants.Keys.Pan, device.PtzSupport.PanSupport));
                    }
                    if (device.PtzSupport.TiltSupport != null)
                    {
                        root.Children.Add(PopulatePtzMove(Constants.Keys.Tilt, device.PtzSupport.TiltSupport));
                    }
                    if (device.PtzSupport.ZoomSupport != null)
                    {
                        root.Children.Add(PopulatePtzMove(Constants.Keys.Zoom, device.PtzSupport.ZoomSupport));
                    }
                    if (device.PtzSupport.PresetSupport != null)
                    {
                        TreeNode presetSupport = new TreeNode();
                        presetSupport.Title = new TitleData() { Key = Constants.Keys.Presets };
                        presetSupport.Attributes.Add(CreateAttribute(Constants.Keys.LoadFromDevice, device.PtzSupport.PresetSupport.LoadFromDeviceSupport.ToString()));
                        presetSupport.Attributes.Add(CreateAttribute(Constants.Keys.SetPreset, device.PtzSupport.PresetSupport.SetPresetSupport.ToString()));
                        presetSupport.Attributes.Add(CreateAttribute(Constants.Keys.Speed, device.PtzSupport.PresetSupport.SpeedSupport.ToString()));
                        presetSupport.Attributes.Add(CreateAttribute(Constants.Keys.QueryAbsolutePosition, device.PtzSupport.PresetSupport.QueryAbsolutePositionSupport.ToString()));
                        presetSupport.Attributes.Add(CreateAttribute(Constants.Keys.AbsoluteSpeed, device.PtzSupport.PresetSupport.AbsoluteSpeedSupport.ToString()));
                        root.Children.Add(presetSupport);
                    }

                    node.Children.Add(root);
                }

                roots.Roots.Add(node);
            }
            return roots;
        }

        /// <summary>
        /// Builds one PTZ axis node titled with the given key, holding the six capability flags in
        /// a fixed order.
        /// </summary>
        private static TreeNode PopulatePtzMove(string ptzMoveName, PtzMoveSupport ptzMoveSupport)
        {
            return new TreeNode()
            {
                Title = new TitleData() { Key = ptzMoveName },
                Attributes =
                {
                    CreateAttribute(Constants.Keys.Absolute, ptzMoveSupport.AbsoluteSupport.ToString()),
                    CreateAttribute(Constants.Keys.Relative, ptzMoveSupport.RelativeSupport.ToString()),
                    CreateAttribute(Constants.Keys.Start, ptzMoveSupport.StartSupport.ToString()),
                    CreateAttribute(Constants.Keys.Stop, ptzMoveSupport.StopSupport.ToString()),
                    CreateAttribute(Constants.Keys.Speed, ptzMoveSupport.SpeedSupport.ToString()),
                    CreateAttribute(Constants.Keys.Automatic, ptzMoveSupport.AutomaticSupport.ToString())
                }
            };

        }

        /// <summary>
        /// Makes a Settings node whose appendix is the setting count, with one child per instance
        /// that pairs the definition with its initial value.
        /// </summary>
        private static TreeNode PopulateSettings(ICollection<SettingInstance> settingsMap)
        {
            TreeNode root = new TreeNode();
            root.Title = new TitleData() { Key = Constants.Keys.Settings, Appendix = settingsMap.Count.ToString() };

            foreach (SettingInstance setting in settingsMap)
            {
                root.Children.Add(PopulateSetting(setting.Definition, setting.InitialValue));
            }

            return root;
        }

        /// <summary>
        /// Every setting shows its default and initial values. Int and Double settings also show
        /// min, max and resolution, and Enum settings list their options. String settings, and any
        /// type not listed in the switch, show only the two values.
        /// </summary>
        private static TreeNode PopulateSetting(SettingVariant setting, string initialValue)
        {
            TreeNode node = new TreeNode();
            node.Title = new TitleData() { Key = setting.DisplayName, Appendix = setting.FieldType.ToString() };
            node.Attributes.Add(CreateAttribute(Constants.Keys.DefaultValue, setting.DefaultValue));
            node.Attributes.Add(CreateAttribute(Constants.Keys.InitialValue, initialValue));

            switch (setting.FieldType)
            {
                case SettingVariant.DataType.Int:
                    node.Attributes.Add(CreateAttribute(Constants.Keys.MinValue, setting.IntMinValue.ToString()));
                    node.Attributes.Add(CreateAttribute(Constants.Keys.MaxValue, setting.IntMaxValue.ToString()));
                    node.Attributes.Add(CreateAttribute(Constants.Keys.Resolution, setting.IntResolution.ToString()));
                    break;

                case SettingVariant.DataType.Double:
                    node.Attributes.Add(CreateAttribute(Constants.Keys.MinValue, setting.DoubleMinValue.ToString()));
                    node.Attributes.Add(CreateAttribute(Constants.Keys.MaxValue, setting.DoubleMaxValue.ToString()));
                    node.Attributes.Add(CreateAttribute(Constants.Keys.Resolution, setting.DoubleResolution.ToString()));
                    break;

                case SettingVariant.DataType.Enum:
                    // Each option is rendered as "DisplayName (Key)", e.g. "Low (0), High (1)".
                    node.Attributes.Add(CreateAttribute(Constants.Keys.Values, setting.EnumOptions.Select(s => s.DisplayName + " (" + s.Key + ")")));
                    break;

                case SettingVariant.DataType.String:
                    break;
            }

            return node;
        }

        public static AttributeData CreateAttribute(string name, string value)
        {
            return new AttributeData() { Key = name, Value = value };
        }

        /// <summary>
        /// Appends ", " after every value and then removes the last two characters; e.g. "a" and
        /// "b" give "a, b, " and then "a, b". An empty sequence skips the removal and yields an
        /// empty Value.
        /// </summary>
        private static AttributeData CreateAttribute(string name, IEnumerable<string> values)
        {
            StringBuilder sb = new StringBuilder();
            foreach (string value in values)
            {
                sb.Append(value + ", ");
            }
            if (sb.Length > 0)
                sb.Remove(sb.Length - 2, 2);
            return new AttributeData() { Key = name, Value = sb.ToString() };
        }

        public static void AddTestResult(TreeRoots roots, TestResultArgs res)
        {
            // Finds the device root whose ID attribute equals the result's DeviceId. Stream
            // results then go to the matching stream node, PTZ results go to the PTZ node, and all
            // other results stay on the device node.
            var deviceNode = roots.Roots.FirstOrDefault(r => r.Attributes.FirstOrDefault(a => a.Key == Constants.Keys.ID)?.Value == res.ElementId.DeviceId);
            if (res.ElementId.StreamId != null)
            {
                var streamRoot = deviceNode.Children.FirstOrDefault(s => s.Title.Key == Constants.Keys.Streams);
                // Unlike the device lookup, First needs a stream with that ID to exist. The
                // Streams parent is expanded so that the stream receiving results is visible.
                deviceNode = streamRoot?.Children?.First(s => s.Attributes.First(a => a.Key == Constants.Keys.ID)?.Value == res.ElementId.StreamId);
                streamRoot.Expanded = true;
            }
            else if (res.ElementId.IsPtz)
            {
                deviceNode = deviceNode.Children.FirstOrDefault(s => s.Title.Key == Constants.Keys.PTZ);
            }

            SetResults(deviceNode, res.TestType, res.Results);

        }

        /// <summary>
        /// Appends results and never replaces them; earlier results stay until ViewModel.ClearTests
        /// empties the node. A null list leaves the node unchanged.
        /// </summary>
        public static void SetResults(TreeNode node, string testType, List<ItemTestResult> results)
        {
            if (results == null) return;

            foreach (var res in results)
            {
                node.TestResults.Add(new TestResult { TestType= testType, Name = res.Name, Result = res.Result, Info = res.Info });
            }
        }
    }
}
