/*
 * Looks up an assembly's path in the global assembly cache through the fusion.dll assembly cache
 * interface. One static cache object is created on first use and shared by all later calls. A
 * failed creation leaves it null, so the next call tries again. The lookup then tries display
 * names in order from most to least specific and returns the first path that resolves.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace MDepends
{
    class GacApi
    {
        [DllImport("fusion.dll")]
        internal static extern Int32 CreateAssemblyCache(out IAssemblyCache ppAsmCache, Int32 reserved);

    }
    class GacLookup
    {
        static IAssemblyCache assemblyCache;
        public static string QueryAssemblyInfo(string assemblyName, string fileVersion, string platform, ref string path)
        {
            ASSEMBLY_INFO assemblyInfo = new ASSEMBLY_INFO();
            // Character capacity of the path buffer; every attempt is given a fresh buffer of this
            // size.
            assemblyInfo.cchBuf = 512;
            assemblyInfo.currentAssemblyPath = new string('\0', assemblyInfo.cchBuf);

            int hr = 0;
            if (assemblyCache == null)
            {
                // When the cache already exists, hr stays 0, so the lookup proceeds.
                hr = GacApi.CreateAssemblyCache(out assemblyCache, 0);
            }
            string processorArchitecture = platform;
            // The cache names this architecture "Amd64"; other platform strings are passed through
            // as given.
            if (platform == "x64")
            {
                processorArchitecture = "Amd64";
            }
            if ((hr == 0) && (assemblyCache != null))
            {
                List<string> keyList = new List<string>
                {
                    assemblyName + ", Version=" + fileVersion + ", processorArchitecture=" + processorArchitecture,
                    assemblyName + ", Version=" + fileVersion + ", processorArchitecture=MSIL",
                    assemblyName + ", processorArchitecture=" + processorArchitecture,
                    assemblyName + ", processorArchitecture=MSIL",
                    assemblyName
                };

                foreach (var key in keyList)
                {
                    // Resets the buffer so text from an earlier attempt cannot carry over.
                    assemblyInfo.currentAssemblyPath = new string('\0', assemblyInfo.cchBuf);
                    hr = assemblyCache.QueryAssemblyInfo(1, key, ref assemblyInfo);
                    if (hr == 0)
                    {
                        path = assemblyInfo.currentAssemblyPath;
                        return assemblyInfo.currentAssemblyPath;
                    }
                }
                // No key matched; path is left unchanged.
                return null;
            }
            else
            {
                return null;
            }
        }
    }
}
