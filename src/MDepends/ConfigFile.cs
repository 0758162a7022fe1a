/*
 * Reads assembly binding rules from an XML config file and answers whether a requested assembly
 * version is redirected. The constructor walks configuration, runtime, assemblyBinding and
 * dependentAssembly elements. It hands each dependentAssembly element to ReadBinding, which builds
 * one BindingInfo per assembly name holding its version redirects and its version-to-href code
 * bases. IsRedirectedWithFilename then looks up that name and finds the first redirect whose old
 * range contains the asked version. It returns the new version plus any code base registered for
 * it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace MDepends
{
    public class ConfigFile
    {
        /// <summary>
        /// Keyed by the assembly name from assemblyIdentity; the first dependentAssembly for a name
        /// wins and later ones for the same name are dropped.
        /// </summary>
        public Dictionary<string, BindingInfo> Bindings = new Dictionary<string, BindingInfo>();
        /// <summary>
        /// True whenever the file exists, even if it yields no bindings; false only when the file
        /// is absent.
        /// </summary>
        public bool                            AnyInfo;

        public ConfigFile(string name)
        {
            if (File.Exists(name))
            {
                XmlDocument xmlDocument = new XmlDocument();
                // Malformed XML makes Load throw, and that exception leaves the constructor.
                xmlDocument.Load(name);
                // Selecting from the document itself finds the root element only when it is named
                // configuration; otherwise no bindings are read, but AnyInfo is still set to true.
                var configuration = xmlDocument.SelectSingleNode("configuration");
                if (configuration != null)
                {
                    var runtime = configuration.SelectSingleNode("runtime");
                    if (runtime != null)
                        foreach (XmlNode r in runtime.ChildNodes)
                        {
                            // Only assemblyBinding children of runtime are scanned; other runtime
                            // settings are ignored.
                            if (r != null && r.Name == "assemblyBinding")
                            {
                                XmlNodeList nodeList = r.ChildNodes;
                                if (nodeList != null)
                                {
                                    foreach (XmlNode assemblyNode in nodeList)
                                    {
                                        if (assemblyNode.Name == "dependentAssembly")
                                        {
                                            ReadBinding(assemblyNode);
                                        }
                                    }
                                }
                            }
                        }
                }

                AnyInfo = true;
            }
            else
            {
                AnyInfo = false;
            }
        }

        /// <summary>
        /// Collects one dependentAssembly's children into a fresh BindingInfo. Each element read
        /// here must carry the attributes used below, because the attribute indexer yields null for
        /// a missing one and reading Value then throws.
        /// </summary>
        private void ReadBinding(XmlNode node)
        {
            BindingInfo bindingInfo = new  BindingInfo();
            foreach (XmlNode childNode in node.ChildNodes)
            {
                if (childNode.Name == "assemblyIdentity")
                {
                    bindingInfo.Name = childNode.Attributes["name"].Value;
                }
                else if (childNode.Name == "bindingRedirect")
                {
                    string oldMin;
                    string oldMax;
                    var    newVersion      = childNode.Attributes["newVersion"].Value;
                    var    oldVersionRange = childNode.Attributes["oldVersion"].Value.Split('-');
                    if (oldVersionRange.Length == 1)
                    {
                        oldMax = oldMin = oldVersionRange[0];
                    }
                    else
                    {
                        oldMin = oldVersionRange[0];
                        oldMax = oldVersionRange[1];
                    }

                    bindingInfo.BindingRedirects.Add(new BindingRedirect(oldMin, oldMax, newVersion));
                }

                if (childNode.Name == "codeBase")
                {
                    string version = childNode.Attributes["version"].Value;
                    string href    = childNode.Attributes["href"].Value;
                    // Only the first codeBase per version string is kept, since Add would throw on
                    // a repeated key.
                    if (!bindingInfo.CodeBases.ContainsKey(version))
                        bindingInfo.CodeBases.Add(version, href);
                }
            }

            // A dependentAssembly without assemblyIdentity has no name and is discarded.
            if (bindingInfo.Name != null && !this.Bindings.ContainsKey(bindingInfo.Name))
                this.Bindings.Add(bindingInfo.Name, bindingInfo);
        }

        /// <summary>
        /// Returns true and fills newVersion from the first matching redirect; newFileName is the
        /// code base href stored under exactly that new version string, or empty. Both outputs are
        /// empty when it returns false. askVersion must parse as a Version, because the Version
        /// constructor throws otherwise.
        /// </summary>
        public bool IsRedirectedWithFilename(string nameWithoutExt, string nameWithExt, string askVersion, out string newVersion, out string newFileName)
        {
            newVersion = newFileName = "";
            if (Bindings.ContainsKey(nameWithoutExt))
            {
                Bindings.TryGetValue(nameWithoutExt, out BindingInfo ourBinding);
                Version version = new Version(askVersion);
                foreach (BindingRedirect redirect in ourBinding.BindingRedirects)
                {
                    if (Version.TryParse(redirect.OldVersionMin, out Version minVersion)
                        && Version.TryParse(redirect.OldVersionMax, out Version maxVersion)
                            ? version >= minVersion && version <= maxVersion
                            : askVersion.CompareTo(redirect.OldVersionMin) >= 0
                              &&
                              askVersion.CompareTo(redirect.OldVersionMax) <= 0)
                    {
                        newVersion = redirect.NewVersion;
                        if (ourBinding.CodeBases.TryGetValue(newVersion, out string codeBase))
                        {
                            newFileName = codeBase;
                        }
                        else
                        {
                            newFileName = "";
                        }

                        return true;
                    }
                }
            }

            return (false);
        }
    }

    /// <summary>
    /// Everything one dependentAssembly element declares: its name, code bases keyed by version
    /// string, and redirects in document order.
    /// </summary>
    public class BindingInfo
    {
        public string Name;
        public Dictionary<string, string> CodeBases = new Dictionary<string, string>();
        public List<BindingRedirect> BindingRedirects = new List<BindingRedirect>();
    }

    /// <summary>
    /// One bindingRedirect range, kept as the strings written in the file so that bounds that do
    /// not parse can still be compared as text.
    /// </summary>
    public class BindingRedirect
    {
        public BindingRedirect(string oldMin, string oldMax, string newVersion)
        {
            OldVersionMin = oldMin;
            OldVersionMax = oldMax;
            NewVersion    = newVersion;
        }

        public string OldVersionMin;
        public string OldVersionMax;
        public string NewVersion;
    }
}
