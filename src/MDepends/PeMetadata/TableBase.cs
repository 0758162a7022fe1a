using System.Text;

namespace MDepends.PeMetadata
{
    /// <summary>
    ///     One row of a metadata table (ECMA-335 II.22); Size is the width of the row (II.24.2.6).
    /// </summary>
    public abstract class TableBase
    {
        /// <summary>
        ///     HeapSizes of the #~ stream: bit 0 #Strings, bit 1 #GUID, bit 2 #Blob have 4-byte indexes.
        /// </summary>
        public static byte HeapSizeMask;

        /// <summary>
        /// Must hold the filled table counts and heaps before Size or any reader below is used.
        /// </summary>
        public MetadataContent MetadataContent;

        public byte[] Content;

        public abstract int Size { get; }

        internal const int Module = 0x00, TypeRef = 0x01, TypeDef = 0x02, Field = 0x04, MethodDef = 0x06, Param = 0x08,
            InterfaceImpl = 0x09, MemberRef = 0x0A, DeclSecurity = 0x0E, StandAloneSig = 0x11, Event = 0x14, Property = 0x17,
            ModuleRef = 0x1A, TypeSpec = 0x1B, Assembly = 0x20, AssemblyRef = 0x23, File = 0x26, ExportedType = 0x27,
            ManifestResource = 0x28, GenericParam = 0x2A, MethodSpec = 0x2B, GenericParamConstraint = 0x2C;

        /// <summary>
        ///     A table that a coded index may not name.
        /// </summary>
        protected const int NotUsed = -1;

        /// <summary>
        /// HeapSizeMask is static, so every row of every loaded metadata shares it, and it must be
        /// set before any Size is read.
        /// </summary>
        protected static int StringIndex
        {
            get { return (HeapSizeMask & 0x01) != 0 ? 4 : 2; }
        }

        protected static int GuidIndex
        {
            get { return (HeapSizeMask & 0x02) != 0 ? 4 : 2; }
        }

        protected static int BlobIndex
        {
            get { return (HeapSizeMask & 0x04) != 0 ? 4 : 2; }
        }

        /// <summary>
        ///     Width of an index into one table.
        /// </summary>
        protected int Index(int table)
        {
            // An index takes 4 bytes only when the table has more than 65535 rows.
            return Rows(table) > 0xFFFF ? 4 : 2;
        }

        /// <summary>
        ///     Width of a coded index over these tables: 2 bytes while the largest fits in the bits left after the tag.
        /// </summary>
        protected int Coded(params int[] tables)
        {
            // tagBits is the smallest n with 2^n >= tables.Length. For example, 3 tables need 2
            // bits, and 22 tables need 5.
            int tagBits = 0;
            while ((1 << tagBits) < tables.Length)
            {
                tagBits++;
            }
            long max = 0;
            foreach (int table in tables)
            {
                // NotUsed slots widen the tag but add no rows.
                if (table != NotUsed && Rows(table) > max)
                {
                    max = Rows(table);
                }
            }
            // Example: TypeDefOrRef has 2 tag bits, so it stays 2 bytes while every table has
            // fewer than 16384 rows.
            return max < (1L << (16 - tagBits)) ? 2 : 4;
        }

        protected int TypeDefOrRef
        {
            get { return Coded(TypeDef, TypeRef, TypeSpec); }
        }

        protected int MethodDefOrRef
        {
            get { return Coded(MethodDef, MemberRef); }
        }

        protected int Implementation
        {
            get { return Coded(File, AssemblyRef, ExportedType); }
        }

        private long Rows(int table)
        {
            long rows;
            // A table absent from the counts has 0 rows.
            return MetadataContent.MetadataTableCounts.TryGetValue(table, out rows) ? rows : 0;
        }

        /// <summary>
        ///     A string of the #Strings heap, named by the index at this offset of the row.
        /// </summary>
        protected string ReadString(int offset)
        {
            int index = ReadIndex(offset, StringIndex);
            byte[] heap = MetadataContent.Streams["#Strings"].Content;
            int end = index;
            // A string with no terminating zero runs to the end of the heap.
            while (end < heap.Length && heap[end] != 0)
            {
                end++;
            }
            return Encoding.UTF8.GetString(heap, index, end - index);
        }

        protected int ReadIndex(int offset, int width)
        {
            // A 2-byte index is zero-extended.
            return width == 4 ? System.BitConverter.ToInt32(Content, offset) : System.BitConverter.ToUInt16(Content, offset);
        }

        /// <summary>
        ///     The four parts of a version (major, minor, build, revision) at this offset of the row.
        /// </summary>
        protected ushort[] ReadVersion(int offset)
        {
            var version = new ushort[4];
            for (int i = 0; i < 4; i++)
            {
                // Four little-endian ushorts, 8 bytes in all.
                version[i] = System.BitConverter.ToUInt16(Content, offset + 2 * i);
            }
            return version;
        }
    }
}
