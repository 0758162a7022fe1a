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
            assemblyInfo.cchBuf = 512;
            assemblyInfo.currentAssemblyPath = new string('\0', assemblyInfo.cchBuf);

            int hr = 0;
            if (assemblyCache == null)
            {
                hr = GacApi.CreateAssemblyCache(out assemblyCache, 0);
            }
            string processorArchitecture = platform;
            if (platform == "x64")
            {
                processorArchitecture = "Amd64";
            }
            if ((hr == 0) && (assemblyCache != null))
            {
#pragma warning disable CA1308 // Normalize strings to uppercase
                var key1 = assemblyName + ", Version=" + fileVersion + ", processorArchitecture=" + processorArchitecture;
                var key2 = assemblyName + ", Version=" + fileVersion + ", processorArchitecture=MSIL";
                var key3 = assemblyName + ", processorArchitecture=" + processorArchitecture;
                var key4 = assemblyName + ", processorArchitecture=MSIL";
                var key5 = assemblyName;

                List<string> keyList = new List<string>();
                keyList.Add(key1);
                keyList.Add(key2);
                keyList.Add(key3);
                keyList.Add(key4);
                keyList.Add(key5);
#pragma warning restore CA1308 // Normalize strings to uppercase

                foreach (var v in keyList)
                {
                    assemblyInfo.currentAssemblyPath = new string('\0', assemblyInfo.cchBuf);
                    hr = assemblyCache.QueryAssemblyInfo(1, v, ref assemblyInfo);
                    if (hr == 0)
                    {
                        path = assemblyInfo.currentAssemblyPath;
                        return assemblyInfo.currentAssemblyPath;
                    }
                }
                return null;
            }
            else
            {
                return null;
            }
        }
    }
}
