/*
 * Wraps the PE and assembly metadata that ReadFileAndFlags reads from one file, and exposes it
 * through read-only properties that convert raw values into dates, version strings and flags. It
 * also keeps a reverse-dependency map, UsedBy, keyed by the short name of each file that refers to
 * this one. A file that cannot be read still gets an object, backed by a default ReadFileAndFlags,
 * so callers can keep it in their graph.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace MDepends
{
    public class FileInfo
    {
        internal ReadFileAndFlags nativeInfo;
        public string FoundFolder;
        public string FileName;
        public bool MustBeVersion;
        public string AskedVersion;
        public string RedirectFilename;

        /// <summary>
        /// Filled only through UsedByAdd, with one entry per distinct referring file name.
        /// </summary>
        public Dictionary<string, Usages> UsedBy = new Dictionary<string, Usages>();
        /// <summary>
        /// Unix epoch in DateTime ticks, which Time uses as its base.
        /// </summary>
        long epoch = new DateTime(1970, 1, 1).Ticks;

        /// <summary>
        /// FoundFolder is set only when the file exists directly under exePath; otherwise it stays
        /// null.
        /// </summary>
        public FileInfo(string fileName, string exePath)
        {
            FileName = fileName;
            try
            {
                nativeInfo = new ReadFileAndFlags(fileName);
                if (File.Exists(Path.Combine(exePath, fileName)))
                {
                    FoundFolder = exePath;
                }
            }
            catch (Exception)
            {
                // A failure while reading or checking leaves an empty default reader, so the
                // properties below still return values.
                nativeInfo = new ReadFileAndFlags();
            }
        }

        /// <summary>
        /// Path.Combine throws when FoundFolder is null, so only use this after a folder has been
        /// found.
        /// </summary>
        public string FullFileName
        {
            get
            {
                return Path.Combine(FoundFolder, FileName);
            }
        }
        public int MachineType
        {
            get
            {
                return nativeInfo.MachineType;
            }
        }
        public DateTime Time
        {
            get
            {
                // Adds the header time stamp, in seconds, to the epoch at 10,000,000 ticks per
                // second; for example, 86400 gives 1970-01-02 00:00.
                return new DateTime(epoch + (nativeInfo.Time * 10000000));
            }
        }
        public int Characteristics
        {
            get
            {
                return nativeInfo.Characteristics;
            }
        }
        public string Platform
        {
            get
            {
                return nativeInfo.Platform;
            }
        }
        public string Details
        {
            get
            {
                return nativeInfo.Details;
            }
        }
        public int CorFlags
        {
            get
            {
                return nativeInfo.CorFlags;
            }
        }
        public string RuntimeVersion
        {
            get
            {
                // Never returns null, so callers can compare or print it directly.
                return nativeInfo.ImageRuntimeVersion ?? "";
            }
        }
        public bool Native
        {
            get
            {
                return nativeInfo.CodeType == "Native";
            }
        }
        public string CodeType
        {
            get
            {
                return nativeInfo.CodeType;
            }
        }
        public string OSVersion
        {
            get
            {
                // Joins major and minor with a dot; for example, 6 and 1 give "6.1".
                return nativeInfo.MajorOSVersion.ToString() + '.' + nativeInfo.MinorOSVersion.ToString();
            }
        }
        public string ImageVersion
        {
            get
            {
                return nativeInfo.MajorImageVersion.ToString() + '.' + nativeInfo.MinorImageVersion.ToString();
            }
        }
        public string FileVersion
        {
            get
            {
                return nativeInfo.AssemblyFileVersion;
            }
        }
        public string InfoVersion
        {
            get
            {
                return nativeInfo.AssemblyInfoVersion;
            }
        }
        public string AssemblyKind
        {
            get
            {
                return nativeInfo.AssemblyKind;
            }
        }
        public bool StrongName
        {
            get
            {
                // True only when the strong-name-signed bit is set in CorFlags.
                return (nativeInfo.CorFlags & (int)CorFlagsEnum.COMIMAGE_FLAGS_STRONGNAMESIGNED) != 0;
            }
        }
        public Dictionary<string, string> AssemblyAttributes
        {
            get
            {
                return nativeInfo.assemblyAttributes;
            }
        }
        public Dictionary<string, ImportTableRef> ImportFiles
        {
            get
            {
                return nativeInfo.ImportTableNames;
            }
        }

        /// <summary>
        /// Records that fileInfo depends on this file, keyed by the referrer's name without its
        /// directory.
        /// </summary>
        public void UsedByAdd(FileInfo fileInfo, string askedVersion)
        {
            // A repeat reference only raises Count; the askedVersion from the first call is kept.
            if (UsedBy.ContainsKey(fileInfo.FileNameShort))
            {
                UsedBy[fileInfo.FileNameShort].Count++;
            }
            else
            {
                var usages = new Usages();
                usages.FileInfo = fileInfo;
                usages.AskedVersion = askedVersion;
                usages.Count = 1;
                UsedBy.Add(fileInfo.FileNameShort, usages);
            }
        }
        /// <summary>
        /// Strips any directory from FileName, so the same file reached through different paths
        /// shares one UsedBy key.
        /// </summary>
        public string FileNameShort
        {
            get
            {
                return Path.GetFileName(FileName);
            }
        }
    }

    public class Usages
    {
        public FileInfo FileInfo;
        public string AskedVersion;
        public int Count;
    }

}
