/*
 * Holds one driver under test. LoadDriver finds the driver assembly named in a .def file and
 * creates its DriverDefinition, and LoadHardware connects through it to get a container of
 * managers and a hardware definition. From that definition it builds AllSettings, a CommonHardware
 * entry and one DriverDevice per parsed device, and it hands the hardware settings to TestSuite so
 * Run can connect with them. The manager properties read through the container, so they are null
 * until LoadHardware has connected. LoadHardware fails unless LoadDriver succeeded and
 * ConnectionInfo was initialized first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using VideoOS.Platform.DriverFramework;
using VideoOS.Platform.DriverFramework.Data.Settings;
using VideoOS.Platform.DriverFramework.Definitions;
using VideoOS.Platform.DriverFramework.Managers;
using VideoOS.Platform.DriverFramework.Utilities;

namespace DriverFrameworkTestTool
{
    internal class DriverContext
    {
        public VideoOS.Platform.DriverFramework.Definitions.DriverInfo DriverInfo {  get; set; }
        public ICollection<DriverDevice> DriverDeviceList { get; set; } = new List<DriverDevice>();
        public ICollection<SettingVariant> AllSettings { get; set; }
        public ConnectionInfo ConnectionInfo { get; set; } = new ConnectionInfo();
        public ConnectionManager ConnectionManager => container?.ConnectionManager;
        public ConfigurationManager ConfigurationManager => container?.ConfigurationManager;
        public ICommandManager CommandManager => container?.CommandManager;
        public SessionEnabledStreamManager StreamManager => container?.StreamManager;
        public SpeakerManager SpeakerManager => container?.SpeakerManager;
        public PlaybackManager PlaybackManager => container?.PlaybackManager;
        public PtzManager PtzManager => container?.PtzManager;
        public OutputManager OutputManager => container?.OutputManager;
        public IEventSubscriber EventSubscriber => container?.EventSubscriber;

        public DriverTestSuite TestSuite { get; set; } = new DriverTestSuite();

        private DriverDefinition driverDefinition;
        private Container container;
        private HardwareDefinition hardwareDefinition;

        public DriverContext()
        {
            // Replaces the framework's static Toolbox.Log with DummyLogger for the whole process.
            Toolbox.Log = new DriverFrameworkTestTool.Util.DummyLogger();
        }

        public bool LoadDriver(string defFileName)
        {
            string driverFilePath;
            try
            {
                driverFilePath = GetDriverPath(defFileName);
                var assembly = Assembly.LoadFrom(driverFilePath);

                // The first type assignable to DriverDefinition is instantiated and the search
                // stops. The as cast leaves null if the instance is not one, and the check below
                // turns that into a failure.
                foreach (Type type in assembly.GetTypes())
                {
                    if ( typeof(DriverDefinition).IsAssignableFrom(type))
                    {
                        driverDefinition = Activator.CreateInstance(type) as DriverDefinition;
                        break;
                    }
                }
                if (driverDefinition == null)
                    throw new Exception("Unable to locate driver definition");

                this.DriverInfo = driverDefinition.DriverInfo;
            }
            catch (Exception ex)
            {
                Logger.SetError("Failed to load driver: " + ex.Message);
                return false;
            }
            Logger.SetInfo($"Successfully loaded [{driverFilePath}]");
            return true;
        }

        internal bool LoadHardware()
        {
            // Cleared before connecting, so a reload, even a failed one, does not keep devices or
            // tests from an earlier hardware load.
            DriverDeviceList.Clear();
            TestSuite.Tests.Clear();
            try
            {
                // This connection uses an empty settings list because the hardware settings are
                // only known after the definition is fetched; the test suite later connects again
                // with them.
                container = driverDefinition.Connect(
                    this.ConnectionInfo.Uri,
                    this.ConnectionInfo.Username, 
                    this.ConnectionInfo.Password,
                    new List<VideoOS.Platform.DriverFramework.Data.Settings.HardwareSetting>());
                if (container == null)
                    throw new Exception("Failed to create container instance");

                if (ConfigurationManager == null)
                    throw new Exception("Mandatory Configuration manager not implemented");

                if (ConnectionManager == null)
                    throw new Exception("Mandatory Connection manager not implemented");

                hardwareDefinition = ConfigurationManager.FetchHardwareDefinition();

                if (hardwareDefinition == null)
                    throw new Exception("Failed to fetch hardware definition");
            }
            catch (Exception ex)
            {
                Logger.SetError("Failed to load hardware: " + ex.Message);
                return false;
            }

            // The common config must run first: it fills AllSettings before any device is parsed
            // and sets the test suite's connection details. Exceptions from these two calls are
            // not caught here.
            this.LoadCommonHardwareConfig();
            this.LoadHardwareCapabilities();


            // Runs after both loaders, so any setting whose RefCount is still zero after all
            // mapping gets a warning. Unused settings do not make LoadHardware fail.
            var unused = AllSettings.Where(s => s.RefCount == 0).ToArray();
            if (unused != null && unused.Length>0)
            {
                foreach (var settings in unused)
                {
                    Logger.SetWarning($"Unused setting definition found Key: [{settings.Key}], DisplayName: [{settings.DisplayName}]");
                }
            }
            return true;
        }

        private string GetDriverPath(string fileName)
        {
            var doc = new XmlDocument();
            // With no resolver, external resources referenced by the .def document are not fetched
            // while it loads.
            doc.XmlResolver = null;
            doc.Load(fileName);
            // The DLL name comes from the name attribute of plugin/file and is resolved against
            // the .def file's folder; for example, drivers\x.def with name="x.dll" gives
            // drivers\x.dll.
            XmlNode xmlNode = doc.SelectSingleNode("plugin/file/@name");
            // Null propagation makes a missing node, a missing value and an empty name all fall
            // through to the throw.
            if (xmlNode?.Value?.Length > 0)
                return Path.Combine(Path.GetDirectoryName(fileName), xmlNode.Value);

            throw new Exception($"Driver dll name not defined in .def file \"{fileName}\"");
        }

        void ParseAllSettings()
        {
            AllSettings = hardwareDefinition.Fields.Select(f => SettingsParser.ParseSetting(f)).ToList();
        }

        void LoadHardwareCapabilities()
        {
            foreach (DeviceDefinitionBase device in hardwareDefinition.Devices)
            {
                try
                {
                    // A device that fails to parse is logged and skipped, so the other devices
                    // still load.
                    DriverDeviceList.Add(DriverDeviceInfoParser.ParseDevice(this, device));
                }
                catch(Exception e)
                {
                    Logger.SetError($"Failed to parse device {device.DisplayName}: {e.Message} ");
                }
            }
        }

        private void LoadCommonHardwareConfig()
        {
            ParseAllSettings();
            // The CommonHardware entry is added before any parsed device.
            DriverDeviceList.Add(new DriverDevice
            {
                Type = DriverDevice.DeviceType.CommonHardware,
                DeviceName = Constants.Keys.CommonHardware,
                DefinedSettings = SettingsParser.GetMappedSettings(this, hardwareDefinition.HardwareSettings),
                Events = hardwareDefinition.Events
            });

            this.TestSuite.SetConnectionDetails(this, this.hardwareDefinition.HardwareSettings);
        }
    }
}
