/*
 * Each class gives the byte width of one row of one metadata table, so a reader can step through a
 * table row by row. A width adds fixed fields to three kinds of index: heap indexes sized by the
 * static TableBase.HeapSizeMask, table indexes that grow to 4 bytes past 0xFFFF rows, and coded
 * indexes from TableBase.Coded. HeapSizeMask and MetadataContent's row counts must therefore be in
 * place before Size is read, and a table missing from the counts counts as 0 rows.
 */
namespace MDepends.PeMetadata
{
    // The rows of the metadata tables, ECMA-335 II.22, in the order of their numbers.

    public class TableModule : TableBase
    {
        /// <summary>
        /// The row holds Generation (2), Name, then three GUID indexes. With every heap index at 2
        /// bytes, the width is 2 + 2 + 3 * 2 = 10.
        /// </summary>
        public override int Size => 2 + StringIndex + 3 * GuidIndex;
    }

    public class TableTypeRef : TableBase
    {
        /// <summary>
        /// ResolutionScope codes four tables, which takes 2 tag bits. It stays 2 bytes while each
        /// of those tables has fewer than 16384 rows.
        /// </summary>
        public override int Size => Coded(Module, ModuleRef, AssemblyRef, TypeRef) + 2 * StringIndex;
    }

    public class TableTypeDef : TableBase
    {
        /// <summary>
        /// The row holds Flags (4), the type name and namespace, the base type, then the first rows
        /// of this type's fields and methods.
        /// </summary>
        public override int Size => 4 + 2 * StringIndex + TypeDefOrRef + Index(Field) + Index(MethodDef);
    }

    public class TableField : TableBase
    {
        public override int Size => 2 + StringIndex + BlobIndex;
    }

    public class TableMethodDef : TableBase
    {
        public override int Size => 4 + 2 + 2 + StringIndex + BlobIndex + Index(Param);
    }

    public class TableParam : TableBase
    {
        public override int Size => 2 + 2 + StringIndex;
    }

    public class TableInterfaceImpl : TableBase
    {
        public override int Size => Index(TypeDef) + TypeDefOrRef;
    }

    public class TableMemberRef : TableBase
    {
        /// <summary>
        /// Class codes five tables, which needs 3 tag bits and leaves 13 bits. It stays 2 bytes
        /// while each table has fewer than 8192 rows.
        /// </summary>
        public override int Size => Coded(TypeDef, TypeRef, ModuleRef, MethodDef, TypeSpec) + StringIndex + BlobIndex;
    }

    public class TableConstant : TableBase
    {
        /// <summary>
        /// The leading 2 bytes are the constant's type and a padding byte. Parent is coded over
        /// Field, Param and Property.
        /// </summary>
        public override int Size => 2 + Coded(Field, Param, Property) + BlobIndex;
    }

    public class TableCustomAttribute : TableBase
    {
        /// <summary>
        /// Parent codes 22 tables, and 32 is the first power of two not below 22, so it takes 5 tag
        /// bits. It is 2 bytes only while every one of those tables has fewer than 2048 rows. Type
        /// lists five tags, three of them NotUsed; these still count toward its 3 tag bits but are
        /// skipped when the largest table is sought.
        /// </summary>
        public override int Size => Coded(MethodDef, Field, TypeRef, TypeDef, Param, InterfaceImpl, MemberRef, Module,
                                          DeclSecurity, Property, Event, StandAloneSig, ModuleRef, TypeSpec, Assembly,
                                          AssemblyRef, File, ExportedType, ManifestResource, GenericParam,
                                          GenericParamConstraint, MethodSpec)
                                    + Coded(NotUsed, NotUsed, MethodDef, MemberRef, NotUsed) + BlobIndex;
    }

    public class TableFieldMarshal : TableBase
    {
        public override int Size => Coded(Field, Param) + BlobIndex;
    }

    public class TableDeclSecurity : TableBase
    {
        public override int Size => 2 + Coded(TypeDef, MethodDef, Assembly) + BlobIndex;
    }

    public class TableClassLayout : TableBase
    {
        public override int Size => 2 + 4 + Index(TypeDef);
    }

    public class TableFieldLayout : TableBase
    {
        public override int Size => 4 + Index(Field);
    }

    public class TableStandAloneSig : TableBase
    {
        public override int Size => BlobIndex;
    }

    public class TableEventMap : TableBase
    {
        public override int Size => Index(TypeDef) + Index(Event);
    }

    public class TableEvent : TableBase
    {
        public override int Size => 2 + StringIndex + TypeDefOrRef;
    }

    public class TablePropertyMap : TableBase
    {
        public override int Size => Index(TypeDef) + Index(Property);
    }

    public class TableProperty : TableBase
    {
        public override int Size => 2 + StringIndex + BlobIndex;
    }

    public class TableMethodSemantics : TableBase
    {
        public override int Size => 2 + Index(MethodDef) + Coded(Event, Property);
    }

    public class TableMethodImpl : TableBase
    {
        public override int Size => Index(TypeDef) + 2 * MethodDefOrRef;
    }

    public class TableModuleRef : TableBase
    {
        public override int Size => StringIndex;
    }

    public class TableTypeSpec : TableBase
    {
        public override int Size => BlobIndex;
    }

    public class TableImplMap : TableBase
    {
        /// <summary>
        /// The row holds MappingFlags (2), MemberForwarded (1 tag bit over Field and MethodDef),
        /// the import name, then the ModuleRef row of the import scope.
        /// </summary>
        public override int Size => 2 + Coded(Field, MethodDef) + StringIndex + Index(ModuleRef);
    }

    public class TableFieldRVA : TableBase
    {
        public override int Size => 4 + Index(Field);
    }

    public class TableAssembly : TableBase
    {
        /// <summary>
        /// The row holds HashAlgId (4), four 2-byte version parts (8), Flags (4), the public key,
        /// the name and the culture. The version therefore starts at offset 4.
        /// </summary>
        public override int Size => 4 + 8 + 4 + BlobIndex + 2 * StringIndex;

        public ushort[] Version => ReadVersion(4);
    }

    public class TableAssemblyProcessor : TableBase
    {
        public override int Size => 4;
    }

    public class TableAssemblyOS : TableBase
    {
        public override int Size => 12;
    }

    public class TableAssemblyRef : TableBase
    {
        public override int Size => 8 + 4 + 2 * BlobIndex + 2 * StringIndex;

        public ushort[] Version => ReadVersion(0);

        /// <summary>
        /// Name follows the version (8), Flags (4) and the public key or token blob index. That
        /// puts it at offset 14 with 2-byte blob indexes and at 16 with 4-byte ones.
        /// </summary>
        public string Name => ReadString(12 + BlobIndex);
    }

    public class TableAssemblyRefProcessor : TableBase
    {
        public override int Size => 4 + Index(AssemblyRef);
    }

    public class TableAssemblyRefOS : TableBase
    {
        public override int Size => 12 + Index(AssemblyRef);
    }

    public class TableFile : TableBase
    {
        public override int Size => 4 + StringIndex + BlobIndex;
    }

    public class TableExportedType : TableBase
    {
        public override int Size => 4 + 4 + 2 * StringIndex + Implementation;
    }

    public class TableManifestResource : TableBase
    {
        public override int Size => 4 + 4 + StringIndex + Implementation;
    }

    public class TableNestedClass : TableBase
    {
        public override int Size => 2 * Index(TypeDef);
    }

    public class TableGenericParam : TableBase
    {
        /// <summary>
        /// The row holds Number (2), Flags (2), Owner (1 tag bit over TypeDef and MethodDef), then
        /// Name.
        /// </summary>
        public override int Size => 2 + 2 + Coded(TypeDef, MethodDef) + StringIndex;
    }

    public class TableMethodSpec : TableBase
    {
        public override int Size => MethodDefOrRef + BlobIndex;
    }

    public class TableGenericParamConstraint : TableBase
    {
        public override int Size => Index(GenericParam) + TypeDefOrRef;
    }
}
