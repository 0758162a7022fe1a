/*
 * Parses a PE file once, in its constructor, and exposes header values, platform and kind strings,
 * import names and, for managed images, CLR metadata. It follows the DOS pointer to the PE
 * signature, reads the COFF header, and fills the optional header through Fill010b or Fill020b
 * depending on the magic. It then reads the data directories and the section table. The section
 * arrays must be filled before any ConvertRVA call, since the imports, PeResources with
 * PeVersionInfo, the CLR header and MetadataContent all turn RVAs into file offsets with it.
 * Native import names and managed assembly references both end up in ImportTableNames.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using MDepends.PeMetadata;

namespace MDepends
{
    public class ReadFileAndFlags
    {
        /// <summary>
        /// COFF TimeDateStamp, read as an unsigned 32-bit value.
        /// </summary>
        public long                   Time;
        public int                    Characteristics;
        public int                    CorFlags;
        public int                    MajorRuntimeVersion;
        public int                    MinorRuntimeVersion;
        public string                 ImageRuntimeVersion       = "";
        public string                 AssemblyInfoVersion       = "";
        public string                 AssemblyFileVersion       = "";
        public string                 AssemblyKind              = "";
        /// <summary>
        /// Native when the CLR header directory is empty, otherwise Managed.
        /// </summary>
        public string                 CodeType;
        public char                   MajorLinkerVersion;
        public char                   MinorLinkerVersion;
        public long                   SizeOfCode;
        public long                   SizeOfInitializedData;
        public long                   SizeOfUninitializedData;
        public long                   AddressOfEntryPoint;
        public long                   BaseOfCode;
        public long                   BaseOfData;
        public long                   ImageBase;
        public long                   SectionAlignment;
        public long                   FileAlignment;
        public short                  MajorOSVersion;
        public short                  MinorOSVersion;
        public short                  MajorImageVersion;
        public short                  MinorImageVersion;
        public short                  MajorSubsystemVersion;
        public short                  MinorSubsystemVersion;
        public long                   SizeOfImage;
        public long                   SizeOfHeaders;
        public long                   Checksum;
        public short                  Subsystem;
        public short                  DLLCharacteristics;
        public long                   SizeOfStackReserve;
        public long                   SizeOfStackCommit;
        public long                   SizeOfHeapReserve;
        public long                   SizeOfHeapCommit;
        public long                   LoaderFlags;
        public long                   NumberOfRvaAndSizes;
        public int MachineType;
        /// <summary>
        /// After a successful parse, x86 or x64 for native images, and AnyCPU, x86 or x64 for
        /// managed ones.
        /// </summary>
        public string Platform { get; set; }
        public bool IsExeFile;
        /// <summary>
        /// Filled only for managed images; stays null for native ones.
        /// </summary>
        public string Details { get; set; }

        public Dictionary<string, string>      assemblyAttributes
            = new Dictionary<string, string>();

        public PeResources peResources;
        public PeVersionInfo  PeVersionInfo;
        /// <summary>
        /// Keyed by module or assembly name. The first entry for a name wins, so a native import
        /// and an assembly reference with the same name give one entry. Native imports have a null
        /// Version.
        /// </summary>
        public Dictionary<string, ImportTableRef> ImportTableNames = new Dictionary<string, ImportTableRef>();
        /// <summary>
        /// Replaced by a freshly filled instance when the image has a CLR header; otherwise it
        /// stays empty.
        /// </summary>
        public MetadataContent metadataContent = new MetadataContent();

        /// <summary>
        /// Parallel arrays indexed by section number, filled from the section table and read by
        /// ConvertRVA.
        /// </summary>
        private int NumberOfSections;
        private int[] SectionVirtualAddress;
        private int[] SectionSizeOfRawData;
        private int[] SectionPointerToRawData;

        /// <summary>
        /// Leaves every field at its default and reads nothing.
        /// </summary>
        public ReadFileAndFlags()
        {
        }

        public ReadFileAndFlags(string filename)
        {
            FileStream fileStream = null;
            BinaryReader binaryReader = null;
            ImportTableNames = new Dictionary<string, ImportTableRef>();
            try
            {
                fileStream = new FileStream(filename,FileMode.Open,FileAccess.Read);
                binaryReader = new BinaryReader(fileStream);

                // The DOS header stores the file offset of the PE signature at 0x3C.
                fileStream.Seek(0x3C, SeekOrigin.Begin);//0x3C = 60
                var PEOffset = binaryReader.ReadInt32();
                fileStream.Seek(PEOffset, SeekOrigin.Begin);

                uint PEHead = binaryReader.ReadUInt32();
                // A signature mismatch throws, and the finally block still closes the reader and
                // stream.
                if (PEHead != 17744)//0x0050 0x0045 0x0000 0x0000
                {
                    throw new System.Exception("Can't find PE header");
                }//获取PE头+4的值，确定是否存在PE头

                {
                    MachineType = binaryReader.ReadUInt16();
                    NumberOfSections = binaryReader.ReadUInt16();
                    Time = binaryReader.ReadUInt32();
                

                    // Skips the symbol table pointer and the symbol count.
                    binaryReader.ReadUInt32();
                    binaryReader.ReadUInt32();
                var sizeOfOptionalHeader =
                    binaryReader.ReadUInt16();
                     Characteristics= binaryReader.ReadUInt16();
                    // Any image without the DLL flag counts as an executable.
                    IsExeFile = (Characteristics & (int)PeFlags.IMAGE_FILE_DLL ) == 0;

                long optionalHeaderStart = fileStream.Position;
                     // The section table follows the optional header, so its start comes from
                     // SizeOfOptionalHeader and does not depend on how many data directories the
                     // header holds.
                     long sectionHeaderStart = optionalHeaderStart + sizeOfOptionalHeader;
                     int Magic = binaryReader.ReadUInt16();
                    ushort PEType = 0;
                    uint[] DataDirectoryRva = new uint[16];
                     uint[] DataDirectorySize = new uint[16];
                    // Only 0x10b takes the PE32 layout; every other magic value is read with the
                    // PE32+ layout.
                    if (Magic == 0x10b)
                    {
                        PEType = Fill010b(fileStream, binaryReader);
                    }
                    else
                    {
                        PEType = Fill020b(fileStream, binaryReader);
                    }

                    // Both fill methods return the position just after Magic plus their field
                    // length, which is two bytes past the start of the directories; hence the
                    // minus two. Example: an optional header at 0x98 leaves the reader at 0x9A
                    // after Magic; Fill010b returns 0x9A + 96 = 0xFA, and the directories begin at
                    // 0xF8.
                    fileStream.Position = PEType - 2;

                    // Reads 15 RVA-size pairs; index 1 is the import table, 2 the resources and 14
                    // the CLR header.
                    for (int i = 0; i < 15; i++)
                    {
                        DataDirectoryRva[i] = binaryReader.ReadUInt32();
                        DataDirectorySize[i] = binaryReader.ReadUInt32();
                    }//algemeen info gelezen

                    if (DataDirectoryRva[14] == 0)
                    {
                        CodeType = "Native";
                        if (Magic==0x010b)
                        {
                            Platform = "x86";
                            AssemblyKind = "Unmanaged32Bit";
                        }
                        else
                        {
                            Platform = "x64";
                            AssemblyKind = "PE32Plus";
                        }

                    }
                    else
                    {

                        CodeType = "Managed";
                    }

                    fileStream.Position = sectionHeaderStart;

                    SectionVirtualAddress = new int[NumberOfSections];
                    SectionSizeOfRawData = new int[NumberOfSections];
                    SectionPointerToRawData = new int[NumberOfSections];

                    // Each section header is 40 bytes: 12 skipped for the name and virtual size,
                    // three dwords kept, then 16 skipped.
                    for (int i = 0; i < NumberOfSections; i++)
                    {
                        binaryReader.ReadBytes(12);
                        SectionVirtualAddress[i] = binaryReader.ReadInt32();
                        SectionSizeOfRawData[i] = binaryReader.ReadInt32();
                        SectionPointerToRawData[i] = binaryReader.ReadInt32();
                        binaryReader.ReadBytes(16);
                    }

                    Collection<ImportName> ImportNameRef = new Collection<ImportName>();

                    if (DataDirectoryRva[1] != 0)
                    {
                        fileStream.Position = ConvertRVA(DataDirectoryRva[1]);

                        // Import descriptors are 20 bytes, so a size of 100 gives five
                        // descriptors, the zero-filled terminator included.
                        uint ImportCount = DataDirectorySize[1] / 20;

                        for (uint id = 0; id < ImportCount; id++)
                        {
                            binaryReader.ReadInt32(); //not used 0
                            binaryReader.ReadInt32(); //not used 0
                            binaryReader.ReadInt32(); //not used 0
                            int nameRVA = binaryReader.ReadInt32();
                            // The fifth dword of the descriptor is kept as Flags.
                            int flags = binaryReader.ReadInt32();
                            // A descriptor is skipped if its name RVA is zero, as in the
                            // terminator, or if the RVA lies in no section.
                            if (nameRVA != 0)
                            {
                                long nameOffset = ConvertRVA(nameRVA);
                                if (nameOffset != 0)
                                {
                                    ImportNameRef.Add(new ImportName() { NameOffset = nameOffset, Flags = flags });
                                }
                            } 
                        }

                        // Names are read only after all descriptors, since seeking to a name moves
                        // the stream off the descriptor list.
                        foreach (ImportName importName in ImportNameRef)
                        {
                            fileStream.Position = importName.NameOffset;
                            string str = ReadString(binaryReader);
                            // An empty name aborts the whole parse with ArgumentException.
                            if (string.IsNullOrEmpty(str))
                            {
                                throw new System.ArgumentException("Internal reader error");
                            }
                            if (!ImportTableNames.ContainsKey(str))
                            {
                                ImportTableNames.Add(str, new ImportTableRef()
                                { Name = str, MustBeVersion = false, Version = null });
                            }

                        }
                    }

                    // Both RVA and size must be set. AssemblyInfoVersion taken from the resources
                    // here is replaced later if the metadata has an Assembly row.
                    if (DataDirectoryRva[2] != 0 && DataDirectorySize[2] != 0)
                    {
                        fileStream.Position = ConvertRVA(DataDirectoryRva[2]);
                        peResources = new PeResources(fileStream, binaryReader, this);
                        PeVersionInfo = new PeVersionInfo(peResources);
                        AssemblyFileVersion = PeVersionInfo.GetFileVersion();
                        AssemblyInfoVersion = PeVersionInfo.GetProductVersion();
                    }

                    if (DataDirectoryRva[14] != 0)
                    {
                        fileStream.Position = ConvertRVA(DataDirectoryRva[14]);
                        // cb is the CLR header's own size and decides below how many more dwords
                        // are skipped.
                        int cb = binaryReader.ReadInt32();//header size
                        MajorRuntimeVersion = binaryReader.ReadInt16();
                        MinorRuntimeVersion = binaryReader.ReadInt16();
                        int MetadataRVA = binaryReader.ReadInt32();
                        int MetadataSize = binaryReader.ReadInt32();
                        CorFlags = binaryReader.ReadInt32();
                        string others = "";
                        // AnyCPU needs IL-only code, no 32-bit requirement and a PE32 image.
                        // Otherwise the COFF 32-bit-machine flag chooses x86 with Required32Bit,
                        // and anything left is x64. Example: an IL-only PE32 with 32BITREQUIRED
                        // and the 32-bit-machine flag becomes x86.
                        if ((CorFlags & (int)CorFlagsEnum.COMIMAGE_FLAGS_ILONLY ) != 0 && (CorFlags & (int)CorFlagsEnum.COMIMAGE_FLAGS_32BITREQUIRED) == 0 && Magic == 0x10b)
                        {
                            Platform = "AnyCPU";
                        }
                        else if ((Characteristics & (int)PeFlags.IMAGE_FILE_32BIT_MACHINE) != 0)
                        {
                            Platform = "x86";
                            others = "Required32Bit";
                        }
                        else
                        {
                            Platform = "x64";
                        }
                        // Kind parts are joined with a comma and a space, so an IL-only, PE32+,
                        // strong-name-signed image gives ILOnly, PE32Plus, Strongly typed.
                        AssemblyKind = (CorFlags & (int)CorFlagsEnum.COMIMAGE_FLAGS_ILONLY) != 0 ? "ILOnly": "";

                        if (Magic == 0x20b)
                        {
                            AssemblyKind += (AssemblyKind != "" ? ", " : "") + "PE32Plus";
                        }

                        if (others != "")
                        {
                            AssemblyKind += (AssemblyKind != "" ? ", " : "") + others;
                        }

                        if ((CorFlags & (int)CorFlagsEnum.COMIMAGE_FLAGS_STRONGNAMESIGNED) != 0)
                        {
                            AssemblyKind += ", Strongly typed";
                        }
                        else
                        {
                            AssemblyKind += ", Not strongly typed";
                        }
                        // With the 20 header bytes already read, these 13 dwords bring the total
                        // to 72 bytes.
                        binaryReader.ReadInt32();
                        binaryReader.ReadInt32();
                        binaryReader.ReadInt32();
                        binaryReader.ReadInt32();
                        binaryReader.ReadInt32();
                        binaryReader.ReadInt32();
                        binaryReader.ReadInt32();
                        binaryReader.ReadInt32();
                        binaryReader.ReadInt32();
                        binaryReader.ReadInt32();
                        binaryReader.ReadInt32();
                        binaryReader.ReadInt32();
                        binaryReader.ReadInt32();
                        // A larger header has 14 more dwords, which are skipped the same way.
                        if (cb > 72)
                        {
                            binaryReader.ReadInt32();
                            binaryReader.ReadInt32();
                            binaryReader.ReadInt32();
                            binaryReader.ReadInt32();
                            binaryReader.ReadInt32();
                            binaryReader.ReadInt32();
                            binaryReader.ReadInt32();
                            binaryReader.ReadInt32();
                            binaryReader.ReadInt32();
                            binaryReader.ReadInt32();
                            binaryReader.ReadInt32();
                            binaryReader.ReadInt32();
                            binaryReader.ReadInt32();
                            binaryReader.ReadInt32();
                        }

                        bool is32bit = (CorFlags & (int)CorFlagsEnum.COMIMAGE_FLAGS_32BITREQUIRED) != 0;

                        // Multi-line text of header values, one name=value pair per
                        // CRLF-terminated line.
                        Details = "";
                        if (Magic == 0x10b)
                        {
                            Details += @"Magic=PE" + "\r\n";
                        }
                        else if (Magic == 0x20b)
                        {
                            Details += @"Magic=PE+" + "\r\n";
                        }
                        else
                        {
                            Details += @"Magic=" + Magic.ToString("X") + "\r\n";
                        }
                        Details += @"machineType=" + MachineType.ToString() + "\r\n";
                        Details += @"is32bit=" + is32bit.ToString() + "\r\n";
                        Details += @"numberOfSections=" + NumberOfSections.ToString() + "\r\n";
                        Details += @"sizeOfOptionalHeader=" + sizeOfOptionalHeader.ToString() + "\r\n";
                        Details += @"Characteristics=" + Characteristics.ToString() + "\r\n";
                        Details += @"corflags=" + CorFlags.ToString("X") + "\r\n";

                        // FillMetadata starts reading at the stream position set here.
                        fileStream.Position = ConvertRVA(MetadataRVA);
                        metadataContent = new MetadataContent();
                        metadataContent.FillMetadata(fileStream, binaryReader, MetadataSize);
                        ImageRuntimeVersion = metadataContent.CLRversion;
                        // The first Assembly row's four version parts replace the product version
                        // from the resources, so {1, 2, 3, 4} gives 1.2.3.4.
                        if (metadataContent.MetadataTables.ContainsKey(TableBase.Assembly))
                        {
                            TableAssembly assembly =
                                metadataContent.MetadataTables[TableBase.Assembly][0] as TableAssembly;
                            var version = assembly.Version;
                            AssemblyInfoVersion = string.Format("{0}.{1}.{2}.{3}", version[0], version[1], version[2], version[3]);
                        }

                        if (metadataContent.MetadataTables.ContainsKey(TableBase.AssemblyRef))
                        {
                            // Each assembly reference is added with its four-part version unless
                            // its name is already present.
                            foreach (TableAssemblyRef tableAssemblyRef in metadataContent.MetadataTables[TableBase.AssemblyRef])
                            {
                                if (!ImportTableNames.ContainsKey(tableAssemblyRef.Name))
                                {
                                    string version = string.Format("{0}.{1}.{2}.{3}", tableAssemblyRef.Version[0],
                                        tableAssemblyRef.Version[1], tableAssemblyRef.Version[2], tableAssemblyRef.Version[3]);

                                    ImportTableNames.Add(tableAssemblyRef.Name, new ImportTableRef()
                                    {
                                        Name = tableAssemblyRef.Name,
                                        Version = version,
                                        MustBeVersion = false,
                                    });
                                }
                            }
                        }
                    }
                }
                }
                finally
                {
                    // Runs on success and on any exception thrown above; the null checks cover a
                    // failure inside the FileStream constructor.
                    binaryReader?.Close();
                    fileStream?.Close();
                }
        }

        /// <summary>
        /// Reads the PE32 optional header fields after Magic and returns the position after Magic
        /// plus 96. Convert.ToUInt16 throws OverflowException if the position exceeds 65535, so the
        /// header must lie within the first 64 KB.
        /// </summary>
        private ushort Fill010b(FileStream fs, BinaryReader br)
        {
            ushort pos = Convert.ToUInt16(Convert.ToUInt16(fs.Position) + 96);

            MajorLinkerVersion = (char)br.ReadByte();
            MinorLinkerVersion = (char)br.ReadByte();
            SizeOfCode = br.ReadInt32();
            SizeOfInitializedData = br.ReadInt32();
            SizeOfUninitializedData = br.ReadInt32();
            AddressOfEntryPoint = br.ReadInt32();
            BaseOfCode = br.ReadInt32();
            BaseOfData = br.ReadInt32();
            ImageBase = br.ReadInt32();
            SectionAlignment = br.ReadInt32();
            FileAlignment = br.ReadInt32();
            MajorOSVersion = br.ReadInt16();
            MinorOSVersion = br.ReadInt16();
            MajorImageVersion = br.ReadInt16();
            MinorImageVersion = br.ReadInt16();
            MajorSubsystemVersion = br.ReadInt16();
            MinorSubsystemVersion = br.ReadInt16();
            // Reserved dword between the subsystem versions and SizeOfImage.
            br.ReadInt32();
            SizeOfImage = br.ReadInt32();
            SizeOfHeaders = br.ReadInt32();
            Checksum = br.ReadInt32();
            Subsystem = br.ReadInt16();
            DLLCharacteristics = br.ReadInt16();
            SizeOfStackReserve = br.ReadInt32();
            SizeOfStackCommit = br.ReadInt32();
            SizeOfHeapReserve = br.ReadInt32();
            SizeOfHeapCommit = br.ReadInt32();
            LoaderFlags = br.ReadInt32();
            NumberOfRvaAndSizes = br.ReadInt32();
            return pos;
        }

        /// <summary>
        /// PE32+ layout: there is no BaseOfData, and ImageBase and the four stack and heap sizes
        /// are 64-bit, so the fields after Magic total 112 bytes instead of 96.
        /// </summary>
        private ushort Fill020b(FileStream fs, BinaryReader br)
        {
            ushort pos = Convert.ToUInt16(Convert.ToUInt16(fs.Position) + 112);

            MajorLinkerVersion = (char)br.ReadByte();
            MinorLinkerVersion = (char)br.ReadByte();
            SizeOfCode = br.ReadInt32();
            SizeOfInitializedData = br.ReadInt32();
            SizeOfUninitializedData = br.ReadInt32();
            AddressOfEntryPoint = br.ReadInt32();
            BaseOfCode = br.ReadInt32();
            ImageBase = br.ReadInt64();
            SectionAlignment = br.ReadInt32();
            FileAlignment = br.ReadInt32();
            MajorOSVersion = br.ReadInt16();
            MinorOSVersion = br.ReadInt16();
            MajorImageVersion = br.ReadInt16();
            MinorImageVersion = br.ReadInt16();
            MajorSubsystemVersion = br.ReadInt16();
            MinorSubsystemVersion = br.ReadInt16();
            br.ReadInt32();
            SizeOfImage = br.ReadInt32();
            SizeOfHeaders = br.ReadInt32();
            Checksum = br.ReadInt32();
            Subsystem = br.ReadInt16();
            DLLCharacteristics = br.ReadInt16();
            SizeOfStackReserve = br.ReadInt64();
            SizeOfStackCommit = br.ReadInt64();
            SizeOfHeapReserve = br.ReadInt64();
            SizeOfHeapCommit = br.ReadInt64();
            LoaderFlags = br.ReadInt32();
            NumberOfRvaAndSizes = br.ReadInt32();

            return pos;
        }

        /// <summary>
        /// Finds the section whose range, measured by its raw data size, contains the RVA, and
        /// rebases the RVA onto that section's file position. Example: VirtualAddress 0x2000,
        /// SizeOfRawData 0x1000 and PointerToRawData 0x400 map RVA 0x2010 to 0x410.
        /// </summary>
        public long ConvertRVA(long rva)
        {
            for (int i = 0; i < NumberOfSections; i++)
            {
                if ((rva >= SectionVirtualAddress[i]) &&
                    (rva < SectionVirtualAddress[i] + SectionSizeOfRawData[i]))
                {
                    return SectionPointerToRawData[i] + (rva - SectionVirtualAddress[i]);
                }
            }

            // An RVA outside every section yields 0, which the import loop treats as no location.
            return 0;
        }

        /// <summary>
        /// Reads characters up to a NUL and returns them without it. Any exception, such as
        /// reaching the end of the stream, ends reading and returns what was gathered so far.
        /// </summary>
        private string ReadString(BinaryReader br)
        {
            string s = "";
            try
            {
                char x;
                do
                {
                    x = br.ReadChar();
                    if (x != '\x00')
                    {
                        s += x.ToString();
                    }
                }
                while (x != '\x00');
            }
            catch (Exception)
            {
            }

            return (s);
        }

    }
}
