/*
 * Reads the PE resource directory tree into memory, starting at the stream's current position,
 * which the caller sets to the directory root. UnpackDirectory reads each directory header and its
 * entries, recursing into subdirectories at offsets relative to that root. It loads every data
 * leaf's bytes through the owning ReadFileAndFlags' ConvertRVA. GetResource then searches the
 * built tree by type id, name id and language id. Directory offers lookup of its immediate
 * children by name or id.
 */
#region

using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

#endregion

namespace MDepends.PeMetadata
{
    public class PeResources
    {
        /// <summary>
        /// File position of the root directory; every directory, name and data-entry offset below
        /// is relative to it.
        /// </summary>
        private long _resourceStart = 0;

        public Directory RootDirectory;

        public PeResources(FileStream fs, BinaryReader br, ReadFileAndFlags readFileAndFlags)
        {
            _resourceStart = fs.Position;
            RootDirectory = UnpackDirectory(0, "Root", fs, br, readFileAndFlags);
        }

        /// <summary>
        /// Walks the three levels in turn and returns the bytes of the first leaf whose language
        /// matches, with langId 0 taking the first leaf under the name directory. Returns null if
        /// any level has no match.
        /// </summary>
        public byte[] GetResource(int id, int subId, int langId)
        {
            foreach (var typeDirectory in RootDirectory.SubDirectories)
            {
                if (typeDirectory.Id == id)
                {
                    foreach (var nameDirectory in typeDirectory.SubDirectories)
                    {
                        if (nameDirectory.Id == subId)
                        {
                            foreach (var resource in nameDirectory.Resources)
                            {
                                if (langId == 0 || resource.NameId == langId)
                                    return resource.Content;
                            }
                        }
                    }

                }
            }

            return null;
        }

        /// <summary>
        /// Reads a directory header and all of its entries before following any of them, because
        /// following an entry moves fs.Position away from the entry list. The constructor gives the
        /// root id 0 and the name Root.
        /// </summary>
        private Directory UnpackDirectory(int id, string name, FileStream fs, BinaryReader br, ReadFileAndFlags readFileAndFlags)
        {
            List<Directory> subDirectories = new List<Directory>();
            List<DirectoryEntry> resources = new List<DirectoryEntry>();
            System.Diagnostics.Debug.WriteLine("{0}={1:X}  --", name, fs.Position);
            int Characteristics = br.ReadInt32();
            int TimeDateStamp = br.ReadInt32();
            short MajorVersion = br.ReadInt16();
            short MinorVersion = br.ReadInt16();
            System.Diagnostics.Debug.WriteLine("  Ch={0}  DT={1}  V={2}:{3}",
                Characteristics.ToString("X"),
                TimeDateStamp,
                MajorVersion,
                MinorVersion);
            short NumberOfNamedEntries = br.ReadInt16();
            short NumberOfIdEntries = br.ReadInt16();
            List<DirectoryEntry> entries =
                new List<DirectoryEntry>();
            // Named entries come before id entries, and each entry is two dwords: a name field and
            // an offset field.
            for (int i = 0; i < NumberOfNamedEntries + NumberOfIdEntries; i++)
            {
                uint NameRVA = br.ReadUInt32();
                uint OffsetToData = br.ReadUInt32();
                entries.Add(new DirectoryEntry(NameRVA, OffsetToData));
            }

            foreach (DirectoryEntry de in entries)
            {
                if (de.NameOffset != 0)
                {
                    // A name is a 16-bit count of UTF-16 units followed by that many two-byte
                    // units, so a count of 4 reads 8 bytes.
                    fs.Position = _resourceStart + de.NameOffset;
                    int len = br.ReadInt16();
                    byte[] nameBytes = br.ReadBytes(len * 2);

                    de.Name = Encoding.Unicode.GetString(nameBytes);
                }
                else
                {
                    // Unnamed entries are named by their id in hex, so id 16 becomes 10.
                    de.Name = de.IdOfResource.ToString("X");
                }

                if (de.IsDirectory)
                {
                    fs.Position = _resourceStart + de.DirectoryOffset;
                    subDirectories.Add(UnpackDirectory((int)de.NameId, de.Name, fs, br, readFileAndFlags));
                }
                else
                {
                    // A leaf points to a data entry of RVA, size, code page and a reserved dword.
                    // The RVA is image-relative, not resource-relative, so it goes through
                    // ConvertRVA, which needs the section table already read.
                    fs.Position = _resourceStart + de.DataEntryOffset;
                    uint DataRVA = br.ReadUInt32();
                    uint Size = br.ReadUInt32();
                    de.CodePage = br.ReadInt32();
                    br.ReadUInt32();
                    fs.Position = readFileAndFlags.ConvertRVA(DataRVA);
                    de.Content = br.ReadBytes((int)Size);
                    resources.Add(de);
                }
            }

            System.Diagnostics.Debug.WriteLine("");



            return new Directory(id, name, Characteristics, TimeDateStamp, MajorVersion, MinorVersion, subDirectories, resources);
        }

    }//PeResources





    /// <summary>
    /// One node of the resource tree, with its header values, child directories and leaf entries.
    /// </summary>
    public class Directory
    {
        public int Characteristics;
        public int DateTime;
        public short MajorVersion;
        public short MinorVersion;
        public int Id;
        public string Name;
        public List<Directory> SubDirectories =
            new List<Directory>();
        public List<DirectoryEntry> Resources =
            new List<DirectoryEntry>();
        public Directory(
            int id,
            string name,
            int characteristic,
            int dateTime,
            short majorVersion,
            short minorVersion,
            List<Directory> subDirectories,
            List<DirectoryEntry> resources)
        {
            Id = id;
            Name = name;
            Characteristics = characteristic;
            DateTime = dateTime;
            MajorVersion = majorVersion;
            MinorVersion = minorVersion;
            SubDirectories = subDirectories;
            Resources = resources;
        }

        /// <summary>
        /// Searches only immediate children and returns the first one with the given name, or null.
        /// </summary>
        public Directory GetDirectoryByName(string name)
        {
            foreach (var directory in SubDirectories)
            {
                if (directory.Name == name)
                {
                    return directory;
                }
            }

            return null;
        }

        /// <summary>
        /// Same search by Id; returns null when no child has it.
        /// </summary>
        public Directory GetDirectoryById(int id)
        {
            foreach (Directory directory in SubDirectories)
            {
                if (directory.Id == id)
                {
                    return directory;
                }
            }
            return null;
        }

    }//Directory
}
