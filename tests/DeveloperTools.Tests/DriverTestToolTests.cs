/*
 * Exercises the driver test tool against a simulated driver described by SimulatedDriver.def
 * beside the test assembly: examining the driver, failing to load a missing DLL, building the
 * connection URI, running the test suite twice over the parsed device tree, and mapping hardware
 * settings. The constructor registers a listener that collects every log event into _log, and
 * Errors filters those events down to error texts. Most tests therefore check both what the tool
 * returns and exactly what it logged.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DriverFrameworkTestTool;
using VideoOS.Platform.DriverFramework.Definitions;
using Xunit;
using Keys = DriverFrameworkTestTool.Constants.Keys;

namespace DeveloperTools.Tests
{
    public class DriverTestToolTests
    {
        /// <summary>
        /// Resolved from the test assembly's own location, so the .def file is found whatever the
        /// current directory is.
        /// </summary>
        private static readonly string DefFile = Path.Combine(Path.GetDirectoryName(typeof(DriverTestToolTests).Assembly.Location), "SimulatedDriver.def");
        private readonly List<LogEventArgs> _log = new List<LogEventArgs>();

        public DriverTestToolTests()
        {
            // xUnit creates a new instance of the class for each test, so each test starts with an
            // empty _log.
            Logger.RegisterLogListener((sender, e) => _log.Add(e));
        }

        /// <summary>
        /// Evaluated anew each time it is enumerated, so it shows whatever was logged up to the
        /// assertion that reads it, and it is empty again after _log.Clear().
        /// </summary>
        private IEnumerable<string> Errors => _log.Where(e => e.Level == LogLevel.Error).Select(e => e.Text);

        /// <summary>
        /// The model registers its own log listener, which fills model.Logger.LogList as checked
        /// below. Asserting CanExecute first makes a test fail at that point rather than on an
        /// Execute that does nothing.
        /// </summary>
        private static ViewModel ExamineDriver()
        {
            var model = new ViewModel();
            Logger.RegisterLogListener(model.LogHappenedMethod);
            model.DriverDefPath = DefFile;
            Assert.True(model.ExamineDllCommand.CanExecute(null));
            model.ExamineDllCommand.Execute(null);
            return model;
        }

        [Fact]
        public void ExamineShowsTheDriverInfoAndLogsIt()
        {
            ViewModel model = ExamineDriver();

            Assert.Equal("5f0e3c43-8a4e-4f3b-9d07-2c1b6a0e7d11", model.Driver.ID);
            Assert.Equal("Simulated device driver", model.Driver.Name);
            Assert.Equal("Simulated", model.Driver.Group);
            Assert.Equal("1.0.0", model.Driver.Version);
            Assert.Equal(new[] { "Simulated device SD-1" }, model.Driver.SupportedProducts);
            Assert.Contains(model.Logger.LogList, item => item.Level == LogLevel.Info && item.Text.StartsWith("Successfully loaded"));
            // The tool's assembly version is pinned here, so changing that version means updating
            // this assertion.
            Assert.Equal(new Version(26, 2, 0, 0), typeof(ViewModel).Assembly.GetName().Version);
        }

        [Fact]
        public void LoadDriverFailsWithAnErrorForAMissingDll()
        {
            // A unique temporary name keeps concurrent runs apart. The .def file names a DLL that
            // does not exist, and the finally block removes the file even when an assertion fails.
            string def = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".def");
            File.WriteAllText(def, "<plugin><file name=\"Missing.dll\" /></plugin>");
            try
            {
                // A driver that cannot be loaded makes LoadDriver return false instead of
                // throwing, and it logs an error whose text starts with "Failed to load driver".
                Assert.False(new DriverContext().LoadDriver(def));
                Assert.Contains(Errors, text => text.StartsWith("Failed to load driver"));
            }
            finally
            {
                File.Delete(def);
            }
        }

        [Fact]
        public void ConnectionInfoRefusesAUriGivenAsAHost()
        {
            var connectionInfo = new ConnectionInfo();
            // Initialize expects a bare host name. A value that carries a scheme, such as http,
            // both throws and logs an error naming the scheme and the value.
            Exception exception = Assert.ThrowsAny<Exception>(() => connectionInfo.Initialize("http://camera.local", false, 80, "user", "secret"));
            Assert.Contains("Invalid IP or Hostname", exception.Message);
            Assert.Contains("Unexpected URI Scheme 'http' found in Hostname/IP 'http://camera.local'", Errors);

            connectionInfo.Initialize("camera.local", true, 8443, "user", "secret");
            Assert.Equal(new Uri("https://camera.local:8443/"), connectionInfo.Uri);
        }

        [Fact]
        public void RunReportsPassedResultsOnTheStreamPlaybackAndSpeakerNodesOnEachRun()
        {
            ViewModel model = ExamineDriver();
            // Flattens a tree into text. It yields the node's path, then one line per test result,
            // such as "Camera: Playback Create Passed", then the same for each child, with the
            // child's key appended to the path after a slash.
            IEnumerable<string> Lines(TreeNode node, string path) => node.TestResults.Select(r => $"{path}: {r.TestType} {r.Name} {r.Result}")
                .Prepend(path).Concat(node.Children.SelectMany(child => Lines(child, path + "/" + child.Title.Key)));
            // Rebuilds model.Roots from a fresh hardware load before each run. Comparing two runs
            // therefore shows that running the suite again reports the same nodes and results
            // rather than adding to or losing earlier ones.
            string[] RunOnce()
            {
                DriverContext ctx = model.DriverContext;
                ctx.ConnectionInfo.Initialize("localhost", false, 80, "user", "secret");
                Assert.True(ctx.LoadHardware());
                // The as cast gives null unless DriverDeviceList really is a List<DriverDevice>.
                model.Roots = ModelDataParser.ParseDeviceInfo(ctx.DriverDeviceList as List<DriverDevice>);
                ctx.TestSuite.Run();
                return model.Roots.Roots.SelectMany(root => Lines(root, root.Title.Key)).ToArray();
            }

            // Results reach the tree nodes only through this registration. It is removed in
            // finally so that later suite runs do not report into this model.
            TestResultsReporter.RegisterTestResultReporter(model.TestResultReceived);
            try
            {
                Assert.Equal(RunOnce(), RunOnce());
            }
            finally
            {
                TestResultsReporter.UnregisterTestResultReporter(model.TestResultReceived);
            }

            // Examining the driver and both runs must log no errors and no warnings.
            Assert.Empty(Errors);
            Assert.DoesNotContain(_log, e => e.Level == LogLevel.Warning);
            TreeNode Device(string type) => model.Roots.Roots.Single(node => node.Title.Key == type);
            // Single makes the test fail unless the device has exactly one Streams node holding
            // exactly one stream.
            TreeNode Stream(string type) => Device(type).Children.Single(node => node.Title.Key == Keys.Streams).Children.Single();
            // Checks the names, in order, of the node's results of one test type. It then checks
            // that every result on the node, of any type, passed, and puts the name and info of a
            // failing result in the failure message.
            void AllPassed(TreeNode node, string testType, params string[] names)
            {
                Assert.Equal(names, node.TestResults.Where(r => r.TestType == testType).Select(r => r.Name));
                Assert.All(node.TestResults, r => Assert.True(r.Result == TestResultState.Passed, r.Name + ": " + r.Info));
            }
            AllPassed(Stream("Camera"), "Streaming", "CreateStream", "GetLiveFrame", "DestroyStream");
            AllPassed(Stream("Microphone"), "Streaming", "CreateStream", "GetLiveFrame", "DestroyStream");
            AllPassed(Stream("Metadata"), "Streaming", "CreateStream", "GetLiveFrame", "DestroyStream");
            // Playback and speaker results sit on the device node itself, unlike streaming
            // results, which sit on the stream node.
            AllPassed(Device("Camera"), "Playback", "Create", "GetSequences", "MoveTo", "Navigate", "ReadData", "Destroy");
            AllPassed(Device("Speaker"), "Speaker", "CreateSpeakerStream", "SendFrame", "Destroy");
            TreeNode presets = Device("Camera").Children.Single(node => node.Title.Key == Keys.PTZ).Children.Single(node => node.Title.Key == Keys.Presets);
            // The preset capabilities appear as attributes in this order, each followed by its
            // True or False value.
            Assert.Equal(new[] { "Load from Device True", "Set preset True", "Speed False", "Query Absolute Position True", "Absolute Speed False" },
                presets.Attributes.Select(a => a.Key + " " + a.Value));
            Assert.Contains(Device("Input").Attributes, a => a.Key == "Events" && a.Value.Contains("Input rising"));

            // Collapsing all leaves the top-level device nodes expanded and collapses only their
            // children. Expanding all expands the children again.
            model.CollapseAllCommand.Execute(null);
            Assert.True(Device("Camera").Expanded);
            Assert.False(Device("Camera").Children[0].Expanded);
            model.ExpandAllCommand.Execute(null);
            Assert.True(Device("Camera").Children[0].Expanded);
        }

        [Fact]
        public void SettingsParserMapsAndValidatesSettings()
        {
            // The settings are parsed inside the initializer, so the Codec error is already logged
            // when the next assertion runs. The default HEVC matches no option key, since the only
            // key is H264. Twice is defined twice, and MIPResolution reuses a built-in key.
            var ctx = new DriverContext
            {
                AllSettings = new ISetupField[]
                {
                    new EnumSetupField { Key = "Codec", DisplayName = "Codec", DefaultValue = "HEVC", EnumList = { new EnumValue { Key = "H264", DisplayName = "H.264" } } },
                    new NumberSetupField { Key = "FPS", DisplayName = "FPS", MinValue = 1, MaxValue = 30 },
                    new DoubleSetupField { Key = "Volume", DisplayName = "Volume", MinValue = 0, MaxValue = 1 },
                    new BoolSetupField { Key = "Audio", DisplayName = "Audio" },
                    new StringSetupField { Key = "Twice", DisplayName = "Twice", DefaultValue = "a" },
                    new StringSetupField { Key = "Twice", DisplayName = "Twice", DefaultValue = "b" },
                    new StringSetupField { Key = "MIPResolution", DisplayName = "Resolution", DefaultValue = "c" },
                }.Select(SettingsParser.ParseSetting).ToList()
            };
            Assert.Contains("Key \"HEVC\" of default value does not match any enumeration options for setting \"Codec\"", Errors);
            // Cleared so that the comparison below sees only the errors from mapping.
            _log.Clear();

            ICollection<SettingInstance> mapped = SettingsParser.GetMappedSettings(ctx, new Dictionary<string, string>
            {
                { "Codec", "H.265" }, { "FPS", "31" }, { "Volume", "loud" }, { "Audio", "yes" },
                { "Twice", "x" }, { "Unknown", "1" }, { "MIPResolution", "1" },
            });

            // Only the four settings with a single, user-defined definition are mapped, even
            // though each of their values is invalid. Twice, Unknown and MIPResolution are
            // dropped, each with its own error.
            Assert.Equal(new[] { "Codec", "FPS", "Volume", "Audio" }, mapped.Select(s => s.Definition.Key));
            Assert.All(mapped, s => Assert.Equal(1, s.Definition.RefCount));
            Assert.Equal(new[]
            {
                "Invalid initial value for setting with key: [Codec] and DisplayName: [Codec]: Value \"H.265\" is not an enumeration option",
                "Invalid initial value for setting with key: [FPS] and DisplayName: [FPS]: Int value [31] is out of range [Min: 1, Max30]",
                "Invalid initial value for setting with key: [Volume] and DisplayName: [Volume]: Value [loud] is not double",
                "Invalid initial value for setting with key: [Audio] and DisplayName: [Audio]: Value [yes] is not boolean",
                "More than one definition found for setting with key \"Twice\"",
                "No definition found for setting with key \"Unknown\"",
                "Redefinition found for build-in setting with key \"MIPResolution\"",
            }, Errors);

            // Codec accepts "H.264", the display name of its one option, while "H.265" above was
            // rejected as no option.
            Assert.True(SettingsParser.ValidateSettingInstance(new SettingInstance { Definition = mapped.First().Definition, InitialValue = "H.264" }));
        }
    }
}
