/*
 * Tests the dependency viewer against a folder of assemblies compiled at run time with
 * CSharpCodeProvider. AssemblyFolder builds that folder once for the whole test class, as its
 * IClassFixture, and deletes it afterwards. ReadFileAndFlags is checked for one file's platform,
 * versions and references, ConfigFile for binding redirects, and MDependForm for how it resolves
 * and shows the dependency tree, the module list and the details of a selection.
 */
using System;
using System.CodeDom.Compiler;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using MDepends;
using Microsoft.CSharp;
using Xunit;

namespace DeveloperTools.Tests
{
    /// <summary>
    /// A folder with App.exe (x86) that references Lib.dll beside it, Redirected 1.0.0.0 (redirected by App.exe.config
    /// to 2.0.0.0 in sub/), Missing (not there) and System (in the GAC).
    /// </summary>
    public class AssemblyFolder : IDisposable
    {
        /// <summary>
        /// Unique per fixture, so separate test runs do not share or delete each other's
        /// assemblies.
        /// </summary>
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "mdepends-" + Guid.NewGuid().ToString("N"));

        public string App => Path.Combine(Folder, "App.exe");

        public string Lib => Path.Combine(Folder, "Lib.dll");

        public AssemblyFolder()
        {
            string old = Path.Combine(Folder, "old");
            Directory.CreateDirectory(Path.Combine(Folder, "sub"));
            Directory.CreateDirectory(old);
            Compile(Lib, "[assembly: System.Reflection.AssemblyVersion(\"1.2.0.0\")] [assembly: System.Reflection.AssemblyFileVersion(\"1.2.3.4\")] public class LibClass { }");
            Compile(Path.Combine(old, "Redirected.dll"), "[assembly: System.Reflection.AssemblyVersion(\"1.0.0.0\")] public class RedirectedClass { }");
            Compile(Path.Combine(Folder, "sub", "Redirected.dll"), "[assembly: System.Reflection.AssemblyVersion(\"2.0.0.0\")] public class RedirectedClass { }");
            Compile(Path.Combine(old, "Missing.dll"), "public class MissingClass { }");
            // Main uses one type from each referenced assembly, so the compiled App.exe records a
            // reference to every one of them.
            Compile(App, "class Program { static void Main() { new LibClass(); new RedirectedClass(); new MissingClass(); new System.Uri(\"http://localhost/\"); } }",
                "/platform:x86", Lib, Path.Combine(old, "Redirected.dll"), Path.Combine(old, "Missing.dll"), "System.dll");
            Directory.Delete(old, true);
            File.WriteAllText(App + ".config",
                @"<configuration><runtime><assemblyBinding xmlns=""urn:schemas-microsoft-com:asm.v1""><dependentAssembly>
                <assemblyIdentity name=""Redirected"" /><bindingRedirect oldVersion=""0.0.0.0-1.9.9.9"" newVersion=""2.0.0.0"" />
                <codeBase version=""2.0.0.0"" href=""sub/Redirected.dll"" /></dependentAssembly></assemblyBinding></runtime></configuration>");
        }

        internal static void Compile(string output, string source, string options = "", params string[] references)
        {
            // GenerateExecutable is set only when the output name ends in .exe. The options string
            // goes straight to the compiler, and any compile error fails the test with all errors
            // listed.
            var parameters = new CompilerParameters(references, output) { GenerateExecutable = output.EndsWith(".exe"), CompilerOptions = options };
            CompilerResults results = new CSharpCodeProvider().CompileAssemblyFromSource(parameters, source);
            Assert.False(results.Errors.HasErrors, string.Join("\n", results.Errors.Cast<CompilerError>()));
        }

        public void Dispose()
        {
            Directory.Delete(Folder, true);
        }
    }

    public class MDependsTests : IClassFixture<AssemblyFolder>
    {
        private readonly AssemblyFolder _assemblies;

        public MDependsTests(AssemblyFolder assemblies)
        {
            _assemblies = assemblies;
        }

        [Fact]
        public void ReadFileAndFlagsReadsVersionsReferencesAndPlatform()
        {
            // Lib is compiled with no platform switch, so it reads as AnyCPU.
            var lib = new ReadFileAndFlags(_assemblies.Lib);
            Assert.Equal("Managed", lib.CodeType);
            Assert.Equal("AnyCPU", lib.Platform);
            Assert.Equal("1.2.0.0", lib.AssemblyInfoVersion);
            Assert.Equal("1.2.3.4", lib.AssemblyFileVersion);

            // Managed references are keyed by assembly name without extension. mscoree.dll, the
            // native import of a .NET executable, is listed with a null version.
            var app = new ReadFileAndFlags(_assemblies.App);
            Assert.Equal("x86", app.Platform);
            Assert.Equal("1.2.0.0", app.ImportTableNames["Lib"].Version);
            Assert.Equal("1.0.0.0", app.ImportTableNames["Redirected"].Version);
            Assert.Equal("4.0.0.0", app.ImportTableNames["System"].Version);
            Assert.Null(app.ImportTableNames["mscoree.dll"].Version);
            Assert.Contains("is32bit=True", app.Details);

            // Compiled here to contrast with App's x86: an AnyCPU executable that does not require
            // 32-bit, and an x64 library.
            string anyCpuApp = Path.Combine(_assemblies.Folder, "AnyCpuApp.exe"), lib64 = Path.Combine(_assemblies.Folder, "Lib64.dll");
            AssemblyFolder.Compile(anyCpuApp, "class Program { static void Main() { } }", "/platform:anycpu");
            AssemblyFolder.Compile(lib64, "public class Lib64Class { }", "/platform:x64");
            var anyCpu = new ReadFileAndFlags(anyCpuApp);
            Assert.Equal("AnyCPU", anyCpu.Platform);
            Assert.Contains("is32bit=False", anyCpu.Details);
            Assert.Equal("x64", new ReadFileAndFlags(lib64).Platform);
        }

        [Fact]
        public void ConfigFileRedirectsARangeASingleVersionAndNamesTheCodeBase()
        {
            string config = Path.Combine(_assemblies.Folder, "rules.config");
            File.WriteAllText(config,
                @"<configuration><runtime><assemblyBinding>
                <dependentAssembly><assemblyIdentity name=""Range"" /><bindingRedirect oldVersion=""1.0.0.0-1.10.0.0"" newVersion=""2.0.0.0"" />
                  <codeBase version=""2.0.0.0"" href=""new/Range.dll"" /></dependentAssembly>
                <dependentAssembly><assemblyIdentity name=""Single"" /><bindingRedirect oldVersion=""3.0.0.0"" newVersion=""3.1.0.0"" /></dependentAssembly>
                </assemblyBinding></runtime></configuration>");
            var configFile = new ConfigFile(config);

            Assert.True(configFile.IsRedirectedWithFilename("Range", "Range.dll", "1.9.0.0", out string version, out string fileName));
            Assert.Equal("2.0.0.0", version);
            Assert.Equal("new/Range.dll", fileName);
            Assert.False(configFile.IsRedirectedWithFilename("Range", "Range.dll", "1.11.0.0", out _, out _));
            Assert.True(configFile.IsRedirectedWithFilename("Single", "Single.dll", "3.0.0.0", out version, out fileName));
            Assert.Equal("3.1.0.0", version);
            Assert.Equal("", fileName);
            Assert.False(configFile.IsRedirectedWithFilename("Single", "Single.dll", "3.0.0.1", out _, out _));
            Assert.False(configFile.IsRedirectedWithFilename("Other", "Other.dll", "1.0.0.0", out _, out _));
            // A config file that does not exist gives no information rather than throwing.
            Assert.False(new ConfigFile(config + ".none").AnyInfo);
        }

        [Fact]
        public void FormShowsTheTreeTheModulesAndTheDetails()
        {
            using (var form = new MDependForm())
            {
                form.Show();
                form.OpenFile(_assemblies.App);
                // Controls are looked up by name through all nested containers, so renaming them
                // in the form breaks this test.
                var tree = (TreeView)form.Controls.Find("treeViewDepends", true)[0];
                var list = (ListView)form.Controls.Find("listViewModules", true)[0];
                var details = (TextBox)form.Controls.Find("textBoxDetails", true)[0];

                TreeNode root = tree.Nodes.Cast<TreeNode>().Single();
                Assert.Equal("App.exe", root.Text);
                TreeNode Child(string name) => root.Nodes.Cast<TreeNode>().Single(node => node.Text == name);
                string Tip(string name) => ((TreeNodeTag)Child(name).Tag).TipText;
                Assert.Equal("Found in " + _assemblies.Folder, Tip("Lib"));
                // The tip names both the folder where the file was found through codeBase and the
                // versions of the redirect.
                Assert.Equal("Found in " + Path.Combine(_assemblies.Folder, "sub") + ", redirected from 1.0.0.0 to 2.0.0.0", Tip("Redirected"));
                Assert.True(Tip("System").StartsWith("Found in the GAC: "), Tip("System"));
                // The expected mscorlib path is a fixed location in the GAC, so this assertion
                // depends on how the runtime is installed on the machine.
                Assert.Equal("Found in the GAC: /usr/lib/mono/4.5/mscorlib.dll", Tip("mscorlib"));
                Assert.NotEqual(System.Drawing.Color.Red, Child("mscorlib").ForeColor);
                Assert.StartsWith("Not found", Tip("Missing"));
                // Only an unresolved reference is drawn in red; mscorlib, though found outside the
                // app folder, is not.
                Assert.Equal(System.Drawing.Color.Red, Child("Missing").ForeColor);

                ListViewItem[] rows = list.Items.Cast<ListViewItem>().ToArray();
                // Each module appears once in the list even when it is referenced more than once.
                Assert.Equal(rows.Length, rows.Select(row => row.Text).Distinct().Count());
                ListViewItem libRow = rows.Single(row => row.Text == "Lib");
                Assert.Equal(new[] { "Lib", "1.2.0.0", "AnyCPU", "Managed", _assemblies.Folder }, libRow.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(item => item.Text));
                Assert.Equal("2.0.0.0", rows.Single(row => row.Text == "Redirected").SubItems[1].Text);

                // Selecting a list row selects the matching tree node and fills the details with
                // the file, its file version, and which referrer asks for which version.
                libRow.Selected = true;
                Assert.Same(Child("Lib"), tree.SelectedNode);
                Assert.Contains("File: " + _assemblies.Lib, details.Text);
                Assert.Contains("File version: 1.2.3.4", details.Text);
                Assert.Contains("App.exe, asks for version 1.2.0.0", details.Text);

                tree.SelectedNode = Child("Missing");
                Assert.Contains("Missing.dll was not found; version asked for: 0.0.0.0", details.Text);
            }
        }
    }
}
