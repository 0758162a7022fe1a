/*
 * Parses a CLR metadata root starting at the stream's current position, which the caller must
 * place at the root first. FillMetadata checks the signature, keeps the version string, records
 * every stream header with an absolute offset and loads each stream's bytes. It then reads the #~
 * tables stream: its header, one row count per bit of the valid vector, and one row object per row
 * of each table id that has a case. The heap-size byte is published through the static
 * TableBase.HeapSizeMask before any row is built, and each row receives this instance as its
 * MetadataContent. GetName reads the padded stream names.
 */
#region

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

#endregion

namespace MDepends.PeMetadata
{
    public class MetadataContent
    {
        /// <summary>
        /// Keyed by stream name such as #~; a repeated name in the stream headers makes Add throw.
        /// </summary>
        public Dictionary<string, MetadataStream> Streams = new Dictionary<string, MetadataStream>();

        /// <summary>
        /// Table id to row count, one entry per bit set in the tables stream's valid vector.
        /// </summary>
        public Dictionary<int, long> MetadataTableCounts = new Dictionary<int, long>();

        /// <summary>
        /// Table id to its row objects in file order; a counted id without a case keeps an empty
        /// list.
        /// </summary>
        internal Dictionary<int, List<TableBase>> MetadataTables =
            new Dictionary<int, List<TableBase>>();

        /// <summary>
        /// Version text from the metadata root with NULs removed; stays empty when the signature
        /// check fails.
        /// </summary>
        public string CLRversion = "";

        public void FillMetadata(FileStream fr, BinaryReader br, int size)
        {
            // Stream offsets in the headers are relative to the metadata root, so this start
            // position is added to each one.
            long StreamBeginPos = fr.Position;

            uint signature = br.ReadUInt32();
            // On a mismatch, Streams, the tables and CLRversion are left untouched.
            if (signature != 0x424A5342)
                return; //Signature

            br.ReadInt16();//MajorVersion, 1
            br.ReadInt16();//MinorVersion, 1
            br.ReadInt32();//reserved, 0x00000000
            // Length in bytes of the padded version field that follows.
            int wVersionStringLength = br.ReadInt32();

            string strVersion = "";
            // For ASCII text each ReadChar consumes one byte, and padding NULs are dropped; a
            // 12-byte field holding ten characters and two NULs yields a ten-character string.
            while (wVersionStringLength-- > 0)
            {
                char ch = br.ReadChar();
                if (ch != 0)
                    strVersion += ch.ToString();
            }
            CLRversion = strVersion;

            br.ReadInt16();//Meta data flags（padding）
            // Number of stream headers that follow; each is an offset, a size and a padded name.
            short wStreamNum = br.ReadInt16();

            while(wStreamNum-- > 0)
            {
                int offset = br.ReadInt32();
                int dwSize = br.ReadInt32();
                var Name = GetName(br);
                Streams.Add(Name,new MetadataStream()
                {
                    Name = Name,
                    Offset = StreamBeginPos + offset,
                    Size = dwSize
                });
            }//Streams filled --------------


            // Each stream's bytes are loaded only after all headers are read, because these seeks
            // move the stream away from the header list.
            foreach (var item in Streams.Values)
            {
                fr.Position = item.Offset;
                item.Content = br.ReadBytes(item.Size);
            }

            // Without the #~ tables stream there are no tables to read, and the method ends here.
            if (!Streams.ContainsKey("#~"))
                return;

            MetadataStream tablesStream = Streams["#~"];
            // Rewinds to the start of the tables stream, since the loop above already consumed its
            // bytes into Content.
            fr.Position = tablesStream.Offset;
            br.ReadInt32();//Reserved
            br.ReadByte();//MajorVersion
            br.ReadByte();//MinorVersion
            // Heap-size flags byte, handed on below through the shared static mask.
            byte HeapSizes = br.ReadByte();
            br.ReadByte();//Reserved, const 1

            ulong dwVector = br.ReadUInt64();//dwVector
            br.ReadUInt64();//dwSorted

    
            ulong tableBit = 1;
            int table = 0;
            MetadataTableCounts = new Dictionary<int, long>();
            // Walks all 64 bits of the valid vector; the loop ends when the bit shifts out of the
            // ulong. A row count follows for each set bit in ascending order, so bits 0, 1 and 2
            // set means three counts, for tables 0, 1 and 2.
            while (tableBit != 0)
            {
                if ((dwVector & tableBit) != 0)
                    MetadataTableCounts[table] = br.ReadInt32();
                tableBit = tableBit << 1;
                table++;
            }

            // Static, so every TableBase object sees the flags of the most recently parsed
            // metadata; it is set before any row is built.
            TableBase.HeapSizeMask = HeapSizes;

            MetadataTables = new Dictionary<int, List<TableBase>>();
            List<int> unknowns = new List<int>();
            // Rows are created table by table in ascending id order, the same order in which the
            // counts were read.
            for (int i=0;i<64;i++)
            {
                if (MetadataTableCounts.ContainsKey(i))
                {
                    MetadataTables[i] =new List<TableBase>();
                    for (int j = 0; j < MetadataTableCounts[i]; j++)
                    {
                        TableBase tb = null;
                        switch (i)
                        {
                            case 0x00:
                                {
                                    tb = new TableModule();
                                }
                                break;

                            case 0x01:
                                {

                                    tb = new TableTypeRef();
                                }
                                break;

                            case 0x02:
                                {

                                    tb = new TableTypeDef();

                                }
                                break;

                            case 0x04:
                                {

                                    tb = new TableField();

                                }
                                break;

                     

                            case 0x06:
                                {
                                    tb = new TableMethodDef();

                                }
                                break;

                            case 0x08:
                                {
                                    tb = new TableParam();
                                }
                                break;

                            case 0x09:
                                {
 
                                    tb = new TableInterfaceImpl();
                                }
                                break;

                            case 0x0A:
                                {
                                    tb = new TableMemberRef();
                                }
                                break;

                            case 0x0B:
                                {
                                    tb = new TableConstant();
                                }
                                break;

                            case 0x0C:
                                {
                                    tb = new TableCustomAttribute();
                                }
                                break;

                            case 0x0D:
                                {
                                    tb = new TableFieldMarshal();
                                }
                                break;

                            case 0x0E:
                                {
                                    tb = new TableDeclSecurity();
                                }
                                break;

               

                            case 0x0F:
                                {
                                    tb = new TableClassLayout();
                                }
                                break;

                            case 0x10:
                                {
                                    tb = new TableFieldLayout();
                                }
                                break;

                            case 0x11:
                                {
                                    tb = new TableStandAloneSig();
                                }
                                break;

                            case 0x12:
                                {
                                    tb = new TableEventMap();
                                }
                                break;

                            case 0x14:
                                {
                                    tb = new TableEvent();
                                }
                                break;

                            case 0x15:
                                {
                                    tb = new TablePropertyMap();
                                }
                                break;

   

                            case 0x17:
                                {
                                    tb = new TableProperty();
                                }
                                break;

                            case 0x18:
                                {
                                    tb = new TableMethodSemantics();
                                }
                                break;

                            case 0x19:
                                {
                                    tb = new TableMethodImpl();
                                }
                                break;

                            case 0x1A:
                                {
                                    tb = new TableModuleRef();
                                }
                                break;

                            case 0x1B:
                                {
                                    tb = new TableTypeSpec();
                                }
                                break;

                            case 0x1C:
                                {
                                    tb = new TableImplMap();
                                }
                                break;

                            case 0x1D:
                                {
                                    tb = new TableFieldRVA();
                                }
                                break;


                            case 0x20:
                                {
                                    tb = new TableAssembly();
                                }
                                break;

                            case 0x21:
                                {
                                    tb = new TableAssemblyProcessor();
                                }
                                break;

                            case 0x22:
                                {
                                    tb = new TableAssemblyOS();
                                }
                                break;

                            case 0x23:
                                {
                                    tb = new TableAssemblyRef();
                                }
                                break;

                            case 0x24:
                                {
                                    tb = new TableAssemblyRefProcessor();
                                }
                                break;

                            case 0x25:
                                {
                                    tb = new TableAssemblyRefOS();
                                }
                                break;

                            case 0x26:
                                {
                                    tb = new TableFile();
                                }
                                break;

                            case 0x27:
                                {
                                    tb = new TableExportedType();
                                }
                                break;

                            case 0x28:
                                {
                                    tb = new TableManifestResource();
                                }
                                break;

                            case 0x29:
                                {
                                    tb = new TableNestedClass();
                                }
                                break;

                            case 0x2A:
                                {
                                    tb = new TableGenericParam();
                                }
                                break;

                            case 0x2B:
                                {
                                    tb = new TableMethodSpec();
                                }
                                break;

                            case 0x2C:
                                {
                                    tb = new TableGenericParamConstraint();
                                }
                                break;

                            default:
                                {
                                    // An id without a case creates no row and consumes no bytes;
                                    // the id is noted once in unknowns.
                                    if (!unknowns.Contains(i))
                                        unknowns.Add(i);
                                }
                                break;
                        }
                        if (tb != null)
                        {
                            // The back-reference is set before Size is read for this row.
                            tb.MetadataContent = this;
                            // Rows are read back to back, so the stream position advances row by
                            // row through the table data.
                            tb.Content = br.ReadBytes(tb.Size);
                            MetadataTables[i].Add(tb);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reads a NUL-terminated stream name, then skips padding until the count of characters
        /// read, NUL included, is a multiple of four. Example: #~ plus NUL is three reads, so one
        /// padding read follows; #Strings plus NUL is nine, so three more are read to reach twelve.
        /// </summary>
        private string GetName(BinaryReader br)
        {
            string b = "";

            int dwlen = 0;
            char ch;
            do
            {
                ch = br.ReadChar();
                dwlen++;
                if (ch != 0)
                    b += ch.ToString();
            } while (ch != 0);

            while (dwlen % 4 != 0)
            {
                br.ReadChar();
                dwlen++;
            }

            return (b);
        }

        /// <summary>
        /// Joins the low byte of each value with dots: {1, 2, 0x0103} gives 1.2.3, since the byte
        /// cast keeps only the low eight bits.
        /// </summary>
        private string ToStringDecimal(ushort[] bytes)
        {
            string para = "";
            foreach (ushort i in bytes)
            {
                byte tmp = (byte)i;
                para += string.Format("{0}.", tmp);
            }
            para = para.TrimEnd('.');
            return para;
        }

        /// <summary>
        /// Writes the bytes to Trace as two-digit hex after a prefix; {0x0A, 0xFF} writes "   :0A
        /// FF ".
        /// </summary>
        private void Dump(byte[] bytes)
        {
            Trace.Write("   :");
            foreach (byte b in bytes)
            {
                Trace.Write(string.Format("{0:X2} ", b));
            }
        }
    }

    /// <summary>
    /// Location and loaded bytes of one metadata stream.
    /// </summary>
    public class MetadataStream
    {

        /// <summary>
        /// Absolute file position, already rebased onto the start of the metadata root.
        /// </summary>
        internal long Offset;
        internal int Size;
        internal string Name;
        /// <summary>
        /// Filled by FillMetadata with Size bytes read from Offset.
        /// </summary>
        internal byte[] Content;
    }



}
