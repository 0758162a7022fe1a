/*
 * Main window state: connection input, the loaded driver, the parsed device tree and the log,
 * exposed through DelegateCommands whose CanExecute is refreshed by property setters. In the usual
 * flow, BrowseDriver sets DriverDefPath, ExamineDll loads that file into a new DriverContext, and
 * Run connects to the hardware, rebuilds the tree and runs the test suite, while
 * TestResultReceived adds results to the tree. Export serializes this object to JSON with a hash
 * in ReportID. Import verifies that hash and copies the tree, driver info and log back in.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Web.Script.Serialization;
using System.Windows;
using System.Windows.Input;

namespace DriverFrameworkTestTool
{
    internal class ViewModel : BaseViewModel
    {
        private TreeRoots _roots;
        private string _driverDefPath;
        private DriverContext _driverContext;
        private DeviceInfo _device;
        private DriverInfo _driver;
        private LogManager _logger;

        private readonly DelegateCommand _ExpandAllCommand;
        private readonly DelegateCommand _CollapseAllCommand;
        private readonly DelegateCommand _ExamineDllCommand;
        private readonly DelegateCommand _BrowseDriverCommand;
        private readonly DelegateCommand _ExportCommand;
        private readonly DelegateCommand _ImportCommand;
        private readonly DelegateCommand _RunCommand;

        public ViewModel()
        {
            // DeviceInfo receives this instance so its setters can refresh RunCommand.
            Device = new DeviceInfo(this);
            Roots = new TreeRoots();
            Logger = new LogManager();
            ReportID = string.Empty;
            // Written into exports and compared against the running tool's version on import.
            Version = Assembly.GetEntryAssembly().GetName().Version.ToString();

            _ExpandAllCommand = new DelegateCommand(ExpandAll, CanExpandCollapseAll);
            _CollapseAllCommand = new DelegateCommand(CollapseAll, CanExpandCollapseAll);
            _ExamineDllCommand = new DelegateCommand(ExamineDll, CanExamineDll);
            _BrowseDriverCommand = new DelegateCommand(BrowseDriver, null);
            _ExportCommand = new DelegateCommand(Export, CanExport);
            _ImportCommand = new DelegateCommand(Import, null);
            _RunCommand = new DelegateCommand(Run, CanRun);
        }

        public TreeRoots Roots
        {
            get => _roots;
            set => SetProperty(ref _roots, value);
        }

        /// <summary>
        /// ScriptIgnore members are left out of the JSON, so an export carries only Roots, Driver,
        /// Logger, ReportID and Version.
        /// </summary>
        [System.Web.Script.Serialization.ScriptIgnore]
        public string DriverDefPath
        {
            get => _driverDefPath;
            set
            {
                SetProperty(ref _driverDefPath, value);
                ExamineDllCommand.InvokeCanExecuteChanged();
            }
        }

        [System.Web.Script.Serialization.ScriptIgnore]
        public DriverContext DriverContext
        {
            get => _driverContext;
            set
            {
                SetProperty(ref _driverContext, value);
                RunCommand.InvokeCanExecuteChanged();
                ExportCommand.InvokeCanExecuteChanged();
            }
        }

        [System.Web.Script.Serialization.ScriptIgnore]
        public DeviceInfo Device
        {
            get => _device;
            set => SetProperty(ref _device, value);
        }

        public DriverInfo Driver
        {
            get => _driver;
            set => SetProperty(ref _driver, value);
        }

        public LogManager Logger
        {
            get => _logger;
            set => SetProperty(ref _logger, value);
        }

        public string ReportID { get; set; }

        public string Version { get; set; }

        [System.Web.Script.Serialization.ScriptIgnore]
        public DelegateCommand ExpandAllCommand => _ExpandAllCommand;

        [System.Web.Script.Serialization.ScriptIgnore]
        public DelegateCommand CollapseAllCommand => _CollapseAllCommand;

        [System.Web.Script.Serialization.ScriptIgnore]
        public DelegateCommand ExamineDllCommand => _ExamineDllCommand;

        [System.Web.Script.Serialization.ScriptIgnore]
        public DelegateCommand BrowseDriverCommand => _BrowseDriverCommand;

        [System.Web.Script.Serialization.ScriptIgnore]
        public DelegateCommand ExportCommand => _ExportCommand;

        [System.Web.Script.Serialization.ScriptIgnore]
        public DelegateCommand ImportCommand => _ImportCommand;

        [System.Web.Script.Serialization.ScriptIgnore]
        public DelegateCommand RunCommand => _RunCommand;

        /// <summary>
        /// Takes over the imported tree, driver info and log by reference; Device, DriverContext
        /// and DriverDefPath are left as they are. The expand and collapse commands are refreshed
        /// because Roots may have gone from empty to filled.
        /// </summary>
        public void CopyFrom(ViewModel vm)
        {
            Roots = vm.Roots;
            Driver = vm.Driver;
            Logger = vm.Logger;

            UpdateExpandCollapseButtons();
        }

        public void LoadDriver()
        {
            // The log is cleared and a fresh DriverContext is created on every load; its setter
            // re-evaluates Run and Export. Driver is replaced only when loading succeeds, so after
            // a failed load the previous driver info stays on screen.
            Logger.LogList.Clear();
            DriverContext = new DriverContext();
            if (DriverContext.LoadDriver(DriverDefPath))
                Driver = ModelDataParser.ParseDriverInfo(DriverContext.DriverInfo);
        }

        public void LogHappenedMethod(object sender, LogEventArgs e)
        {
            Logger.LogList.Add(new LogItem { Level = e.Level, Text = e.Text, Timestamp = DateTime.UtcNow });
        }

        public void TestResultReceived(object sender, TestResultArgs e)
        {
            ModelDataParser.AddTestResult(Roots, e);
        }

        private void ExamineDll(object commandParameter)
        {
            LoadDriver();
        }

        private bool CanExamineDll(object commandParameter)
        {
            return File.Exists(DriverDefPath);
        }

        private bool CanExport(object commandParameter)
        {
            // Export is enabled once a driver context exists or the log has entries; if Logger or
            // its list is null, the comparison is false.
            return DriverContext != null || Logger?.LogList?.Count > 0;
        }

        private bool CanExpandCollapseAll(object commandParameter)
        {
            return Roots?.Roots?.Count > 0;
        }

        private void UpdateExpandCollapseButtons()
        {
            ExpandAllCommand.InvokeCanExecuteChanged();
            CollapseAllCommand.InvokeCanExecuteChanged();
        }

        private void CollapseAll(object commandParameter)
        {
            foreach (var root in Roots.Roots)
                Collapse(root, 1);
        }

        /// <summary>
        /// Only level 1, the device roots, stays expanded, so after CollapseAll each device shows
        /// just its direct children.
        /// </summary>
        private void Collapse(TreeNode node, int level)
        {
            node.Expanded = level == 1;

            foreach (var child in node.Children)
                Collapse(child, level + 1);
        }

        private void ExpandAll(object commandParameter)
        {
            foreach (var root in Roots.Roots)
                Expand(root);
        }

        private void Expand(TreeNode node)
        {
            node.Expanded = true;

            foreach (var child in node.Children)
                Expand(child);
        }

        private void ClearTestsAll()
        {
            foreach (var root in Roots.Roots)
                ClearTests(root);
        }

        private void ClearTests(TreeNode node)
        {
            node.TestResults.Clear();

            foreach (var child in node.Children)
                ClearTests(child);
        }

        private void BrowseDriver(object commandParameter)
        {
            var openFileDialog = new OpenFileDialog
            {
                Filter = "MIP Driver def files|*.def"
            };

            if (openFileDialog.ShowDialog() == true)
            {
                DriverDefPath = openFileDialog.FileName;
            }
        }

        private void Export(object commandParameter)
        {
            try
            {
                // ReportID must be empty before serializing so the JSON contains the exact text
                // "ReportID":"" that is hashed and then swapped for the hash; Import undoes this
                // swap to reproduce the hashed text.
                ReportID = string.Empty;


                var serializer = new System.Web.Script.Serialization.JavaScriptSerializer();
                string json = serializer.Serialize(this);
                string hash = ComputeSha256Hash(json);
                json = json.Replace("\"ReportID\":\"\"", "\"ReportID\":\"" + hash + "\"");

                var saveFileDialog = new Microsoft.Win32.SaveFileDialog
                {
                    Filter = "JSON Files|*.json|All Files|*",
                    DefaultExt = "json"
                };

                // The JSON is built before the dialog opens; cancelling writes nothing. Any
                // exception, including one from serialization, shows the failure box.
                if (saveFileDialog.ShowDialog() == true)
                {
                    File.WriteAllText(saveFileDialog.FileName, json);
                    MessageBox.Show("Export successful!", "Success", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }
            }
            catch
            {
                MessageBox.Show("Export failed!", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void Import(object commandParameter)
        {
            try
            {
                var openFileDialog = new OpenFileDialog();
                if (openFileDialog.ShowDialog() == true)
                {
                    var serializer = new JavaScriptSerializer();
                    string json = File.ReadAllText(openFileDialog.FileName);
                    var model = serializer.Deserialize<ViewModel>(json);

                    string appVersion = Assembly.GetEntryAssembly().GetName().Version.ToString();
                    // On a version mismatch, choosing Cancel returns before any state changes; OK
                    // goes on to the hash check.
                    if (model.Version != appVersion &&
                        MessageBox.Show(string.Format("This file was exported by a different version of this tool ({0}). The current version is {1}. There may be missing or misleading information shown. Continue?", model.Version, appVersion),
                            "Warning", MessageBoxButton.OKCancel, MessageBoxImage.Warning) == MessageBoxResult.Cancel)
                    {
                        return;
                    }

                    string oldHash = model.ReportID;
                    model.ReportID = string.Empty;
                    bool checkOk = false;

                    // A SHA-256 hash in hex is 64 characters; any other ReportID counts as
                    // corrupt. Putting the empty placeholder back reproduces the text hashed at
                    // export, so any other change to the file makes the hashes differ.
                    if (oldHash != null && oldHash.Length == 64)
                    {
                        json = json.Replace("\"ReportID\":\"" + oldHash + "\"", "\"ReportID\":\"\"");
                        checkOk = ComputeSha256Hash(json) == oldHash;
                    }

                    if (!checkOk)
                    {
                        MessageBox.Show("File is corrupted!", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                        return;
                    }

                    //driver context will be lost, so remove it first so that the user cannot export unless running the tests
                    DriverContext = null;

                    CopyFrom(model);

                    // The imported tree keeps the Expanded flags it was saved with, so they are
                    // reset to the standard collapsed view.
                    CollapseAll(null);

                    MessageBox.Show("Import successful!", "Success", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }
            }
            catch
            {
                MessageBox.Show("Import failed!", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Wraps the text in fixed prefix and suffix strings, hashes its UTF-8 bytes with SHA-256
        /// and writes each of the 32 bytes as two lowercase hex digits, giving the 64 characters
        /// Import checks for.
        /// </summary>
        private string ComputeSha256Hash(string rawData)
        {
            rawData = "{19b86bb5-d17d-4d46-8122-fee1a3cec90f}" + rawData + "{c2df9c1d-f7cd-4d51-a181-61befcbc133a}";

            using (SHA256 sha256Hash = SHA256.Create())
            {
                byte[] bytes = sha256Hash.ComputeHash(Encoding.UTF8.GetBytes(rawData));
                StringBuilder builder = new StringBuilder();
                for (int i = 0; i < bytes.Length; i++)
                {
                    builder.Append(bytes[i].ToString("x2"));
                }
                return builder.ToString();
            }
        }

        private void Run(object commandParameter)
        {
            // The cast to uint relies on CanRun, which enables Run only when Port has a value.
            DriverContext.ConnectionInfo.Initialize(Device.DeviceIP, Device.UseHttps, (uint)Device.Port, Device.Username, Device.Password);

            DriverFrameworkTestTool.Logger.SetInfo(string.Format("Connecting to '{0}:{1}' with user '{2}'", DriverContext.ConnectionInfo.Uri.Host, DriverContext.ConnectionInfo.Uri.Port, Device.Username));

            // If connecting fails, an error is logged and the previous tree and results stay as
            // they were.
            if (!DriverContext.LoadHardware())
            {
                DriverFrameworkTestTool.Logger.SetError("Failed to connect to hardware");
                return;
            }

            // The tree is rebuilt from the devices the hardware reported, then collapsed so each
            // device shows only its direct children.
            Roots = ModelDataParser.ParseDeviceInfo(DriverContext.DriverDeviceList as List<DriverDevice>);
            UpdateExpandCollapseButtons();
            CollapseAll(null);

            // The wait cursor stays on while tests run; the finally block clears it even when the
            // suite throws, and the exception still propagates.
            Mouse.OverrideCursor = Cursors.Wait;

            try
            {
                ClearTestsAll();
                DriverContext.TestSuite.Run();
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }
        }

        private bool IsPortValid()
        {
            // Accepts ports 1 to 65535; e.g. an empty value, 0 or 70000 disables Run.
            return Device.Port.HasValue && Device.Port.Value >= 1 && Device.Port.Value <= 65535;
        }

        private bool CanRun(object commandParameter)
        {
            // Run needs a loaded driver context, a non-empty device address and a valid port;
            // DeviceInfo and DriverContext setters re-trigger this check.
            return DriverContext != null && !String.IsNullOrEmpty(Device.DeviceIP) && IsPortValid();
        }
    }
}
