/*
 * Shows what an assembly depends on. OpenFile reads the chosen file, and AddModule walks its
 * import table recursively, resolving each reference with Resolve. Resolve tries the config
 * redirect, then the referencing file's folder, then the GAC for managed references or the system
 * folder for native ones. Every module name goes into _modules once, and only that first node is
 * expanded. Later references to the same module get a leaf node, which keeps cycles from recursing
 * forever. Selecting a list row selects the module's first tree node, and selecting any tree node
 * fills the details box from _modules.
 */
#region

using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using MDepends.Properties;

#endregion

namespace MDepends
{
    /// <summary>
    ///     The main window: the dependency tree of an assembly, the list of its modules and the details of one.
    /// </summary>
    public partial class MDependForm : Form
    {
        /// <summary>
        ///     Every module read, by the name it is imported under, with its first tree node.
        /// </summary>
        private readonly Dictionary<string, TagInfo> _modules = new Dictionary<string, TagInfo>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Both are set by OpenFile before the tree is built, because Resolve reads them for
        /// redirects and relative code bases.
        /// </summary>
        private ConfigFile _configFile;
        private string     _folder;

        public MDependForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Reopens the last file from the saved settings, if it still exists.
        /// </summary>
        private void OnLoad(object sender, EventArgs e)
        {
            string selectedFile = Settings.Default.SelectedFile;
            if (!string.IsNullOrEmpty(selectedFile) && File.Exists(selectedFile))
            {
                OpenFile(selectedFile);
            }
        }

        private void OnOpenClick(object sender, EventArgs e)
        {
            openFileDialog.InitialDirectory = Settings.Default.SelectedFolder;
            if (openFileDialog.ShowDialog(this) != DialogResult.OK)
            {
                return;
            }
            // The folder and file are saved before opening, so they are remembered even if reading
            // the file fails.
            Settings.Default.SelectedFolder = Path.GetDirectoryName(openFileDialog.FileName);
            Settings.Default.SelectedFile   = openFileDialog.FileName;
            Settings.Default.Save();
            OpenFile(openFileDialog.FileName);
        }

        private void OnExitClick(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        ///     Reads an .exe or .dll and everything it depends on into the tree and the modules list.
        /// </summary>
        public void OpenFile(string fileName)
        {
            fileName = Path.GetFullPath(fileName);
            _folder     = Path.GetDirectoryName(fileName);
            // The config file sits beside the opened file as its full name plus ".config", for
            // example C:\app\x.exe.config.
            _configFile = new ConfigFile(fileName + ".config");
            // Clearing the map first matters, because AddModule uses Dictionary.Add and would
            // throw on a name left from the previous file.
            _modules.Clear();
            treeViewDepends.BeginUpdate();
            listViewModules.BeginUpdate();
            // EndUpdate runs in finally, so both controls repaint even when reading a module
            // throws.
            try
            {
                treeViewDepends.Nodes.Clear();
                listViewModules.Items.Clear();
                textBoxDetails.Text = "";
                // The root is added first, so Nodes[0] below always exists.
                AddModule(treeViewDepends.Nodes, Path.GetFileName(fileName), new FileInfo(fileName, _folder), "Opened from " + _folder);
                treeViewDepends.Nodes[0].Expand();
            }
            finally
            {
                listViewModules.EndUpdate();
                treeViewDepends.EndUpdate();
            }
            Text = "MDepends - " + fileName;
        }

        /// <summary>
        /// Adds a module's node and list row, registers it, then recurses into its imports.
        /// </summary>
        private void AddModule(TreeNodeCollection nodes, string name, FileInfo fileInfo, string tipText)
        {
            TreeNode node = AddNode(nodes, name, fileInfo, tipText);
            var tagInfo = new TagInfo(node, fileInfo);
            // Only one entry per name is allowed, and names are compared ignoring case. The check
            // in the loop below keeps a name from being added twice.
            _modules.Add(name, tagInfo);
            // A missing module shows the version that was asked for; a found one shows its
            // informational version.
            var row = new ListViewItem(new[]
            {
                name, fileInfo.FoundFolder == null ? fileInfo.AskedVersion : fileInfo.InfoVersion, fileInfo.Platform,
                fileInfo.CodeType, fileInfo.FoundFolder ?? "not found"
            });
            row.Tag       = tagInfo;
            row.ForeColor = node.ForeColor;
            listViewModules.Items.Add(row);

            foreach (ImportTableRef reference in fileInfo.ImportFiles.Values)
            {
                // The module is already known, so it is only recorded as used by this file and
                // gets a node without children. Its tooltip is copied from the first node.
                if (_modules.TryGetValue(reference.Name, out TagInfo known))
                {
                    known.FileInfo.UsedByAdd(fileInfo, reference.Version);
                    AddNode(node.Nodes, reference.Name, known.FileInfo, ((TreeNodeTag)known.TreeNode.Tag).TipText);
                    continue;
                }
                // A new module is resolved, then expanded through the recursive AddModule call.
                FileInfo module = Resolve(reference, fileInfo, out string moduleTip);
                module.UsedByAdd(fileInfo, reference.Version);
                AddModule(node.Nodes, reference.Name, module, moduleTip);
            }
        }

        private static TreeNode AddNode(TreeNodeCollection nodes, string name, FileInfo fileInfo, string tipText)
        {
            TreeNode node = nodes.Add(name);
            node.Tag         = new TreeNodeTag(name, node, tipText);
            node.ToolTipText = tipText;
            node.ForeColor   = fileInfo.FoundFolder == null ? Color.Red : SystemColors.WindowText;
            return node;
        }

        /// <summary>
        ///     Finds a reference: the config file's redirect, the user's folder, then the GAC (managed) or the system folder (native).
        /// </summary>
        private FileInfo Resolve(ImportTableRef reference, FileInfo user, out string tipText)
        {
            // A reference with a version is treated as managed and one without as native.
            bool   managed  = reference.Version != null;
            string version  = reference.Version;
            string codeBase = "";
            string redirect = "";
            // The redirect only changes the version used for the GAC lookup. AskedVersion below
            // keeps the version the import asked for.
            if (managed && _configFile.IsRedirectedWithFilename(reference.Name, reference.Name + ".dll", reference.Version,
                                                                out string newVersion, out codeBase))
            {
                version  = newVersion;
                redirect = ", redirected from " + reference.Version + " to " + newVersion;
            }

            // References are looked up beside the file that makes them; if that file was not
            // found, the opened file's folder is used.
            string userFolder = user.FoundFolder ?? _folder;
            var candidates = new List<string>();
            if (codeBase != "")
            {
                // An absolute file URI becomes a local path; anything else counts as relative to
                // the opened file's folder. For example, "lib/Foo.dll" gives the
                // _folder\lib\Foo.dll candidate.
                candidates.Add(Uri.TryCreate(codeBase, UriKind.Absolute, out Uri uri) && uri.IsFile
                                   ? uri.LocalPath
                                   : Path.Combine(_folder, codeBase));
            }
            // Managed names have no extension, so ".dll" is added, and ".exe" is tried next.
            // Native names are used as they stand.
            string beside = Path.Combine(userFolder, managed ? reference.Name + ".dll" : reference.Name);
            candidates.Add(beside);
            if (managed)
            {
                candidates.Add(Path.Combine(userFolder, reference.Name + ".exe"));
            }
            // The first candidate that exists wins, in the order they were added.
            string found = candidates.FirstOrDefault(File.Exists);
            string where = found != null ? "Found in " + Path.GetDirectoryName(found) : "Not found";
            if (found == null && managed)
            {
                string path = null;
                try
                {
                    GacLookup.QueryAssemblyInfo(reference.Name, version, user.Platform, ref path);
                }
                catch (Exception exception)
                {
                    where = "Not found (GAC: " + exception.Message + ")";
                }
                if (!string.IsNullOrEmpty(path) && File.Exists(path))
                {
                    found = path;
                    where = "Found in the GAC: " + path;
                }
            }
            else if (found == null && !string.IsNullOrEmpty(Environment.SystemDirectory)
                     && File.Exists(Path.Combine(Environment.SystemDirectory, reference.Name)))
            {
                // Only native references can reach here, because an unfound managed reference
                // always takes the GAC branch.
                found = Path.Combine(Environment.SystemDirectory, reference.Name);
                where = "Found in the system folder " + Environment.SystemDirectory;
            }

            // A module that is not found still gets a FileInfo at its expected path, with a null
            // folder. That null folder makes it red and marks it "not found".
            var fileInfo = new FileInfo(found ?? beside, found == null ? null : Path.GetDirectoryName(found));
            fileInfo.AskedVersion     = reference.Version;
            fileInfo.RedirectFilename = codeBase;
            tipText                   = where + redirect;
            return fileInfo;
        }

        private void OnModuleSelected(object sender, EventArgs e)
        {
            // SelectedIndexChanged also fires when the selection is cleared, so only a single
            // selected row is handled. Selecting its tree node raises AfterSelect, which fills the
            // details.
            if (listViewModules.SelectedItems.Count == 1)
            {
                treeViewDepends.SelectedNode = ((TagInfo)listViewModules.SelectedItems[0].Tag).TreeNode;
            }
        }

        private void OnTreeAfterSelect(object sender, TreeViewEventArgs e)
        {
            var tag = (TreeNodeTag)e.Node.Tag;
            // Repeated leaf nodes share the module's name, so they show the same FileInfo as its
            // first node.
            FileInfo fileInfo = _modules[tag.Name].FileInfo;
            var text = new StringBuilder();
            text.AppendLine(tag.TipText);
            if (fileInfo.FoundFolder == null)
            {
                text.AppendLine(fileInfo.FileNameShort + " was not found; version asked for: " + fileInfo.AskedVersion);
            }
            else
            {
                text.AppendLine("File: " + fileInfo.FullFileName);
                text.AppendLine("Platform: " + fileInfo.Platform);
                text.AppendLine("Code type: " + fileInfo.CodeType);
                text.AppendLine("Runtime version: " + fileInfo.RuntimeVersion);
                text.AppendLine("File version: " + fileInfo.FileVersion);
                text.AppendLine("Info version: " + fileInfo.InfoVersion);
                text.AppendLine("Assembly kind: " + fileInfo.AssemblyKind);
                text.AppendLine("Strong name: " + fileInfo.StrongName);
                text.AppendLine("Link time: " + fileInfo.Time.ToString("yyyy-MM-dd HH:mm:ss"));
                text.AppendLine("OS version: " + fileInfo.OSVersion);
                text.AppendLine("Image version: " + fileInfo.ImageVersion);
                text.AppendLine(fileInfo.Details);
            }
            if (!string.IsNullOrEmpty(fileInfo.RedirectFilename))
            {
                text.AppendLine("Redirect file: " + fileInfo.RedirectFilename);
            }
            text.AppendLine("Used by:");
            foreach (Usages usage in fileInfo.UsedBy.Values)
            {
                text.AppendLine("  " + usage.FileInfo.FileNameShort + ", asks for version " + (usage.AskedVersion ?? "(native)"));
            }
            textBoxDetails.Text = text.ToString();
        }
    }
}
