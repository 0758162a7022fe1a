using System.Reflection;
using System.Runtime.CompilerServices;
using Calbevia.Build.Info;

[assembly: AssemblyTitle("DriverFrameworkTestTool")]
[assembly: AssemblyProduct("DriverFrameworkTestTool")]
[assembly: AssemblyCompany(BuildMetadata.AssemblyCompanyName)]
[assembly: AssemblyCopyright(BuildMetadata.AssemblyCopyright)]
[assembly: AssemblyVersion(BuildMetadata.AssemblyVersion)]
[assembly: AssemblyFileVersion(BuildMetadata.AssemblyFileVersion)]
[assembly: AssemblyInformationalVersion(BuildMetadata.AssemblyInformationalVersion)]
[assembly: InternalsVisibleTo("DeveloperTools.Tests")]
