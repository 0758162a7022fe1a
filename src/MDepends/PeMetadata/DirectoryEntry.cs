namespace MDepends.PeMetadata
{
    /// <summary>
    ///     An entry of a PE resource directory (IMAGE_RESOURCE_DIRECTORY_ENTRY).
    /// </summary>
    public class DirectoryEntry
    {
        /// <summary>
        /// In both fields the high bit tells the kind: a string name in the name field, a
        /// subdirectory in the data field.
        /// </summary>
        private const uint HighBit = 0x80000000;

        private readonly uint _nameRva;
        private readonly uint _offsetToData;

        public DirectoryEntry(uint nameRva, uint offsetToData)
        {
            _nameRva      = nameRva;
            _offsetToData = offsetToData;
        }

        /// <summary>
        ///     Offset of the entry's name from the start of the resources, 0 for an entry with an id.
        /// </summary>
        public uint NameOffset
        {
            // With the high bit set, the low 31 bits are the offset of the name; for example,
            // 0x80000120 gives 0x120.
            get { return (_nameRva & HighBit) != 0 ? _nameRva & ~HighBit : 0; }
        }

        public int IdOfResource
        {
            // Only the low 16 bits hold an id.
            get { return (int)(_nameRva & 0xFFFF); }
        }

        public uint NameId
        {
            get { return _nameRva; }
        }

        public string Name;

        public bool IsDirectory
        {
            get { return (_offsetToData & HighBit) != 0; }
        }

        /// <summary>
        ///     Offset of the subdirectory from the start of the resources.
        /// </summary>
        public uint DirectoryOffset
        {
            get { return _offsetToData & ~HighBit; }
        }

        /// <summary>
        ///     Offset of the data entry from the start of the resources.
        /// </summary>
        public uint DataEntryOffset
        {
            // This is meaningful only when IsDirectory is false, so the high bit is clear and
            // needs no mask.
            get { return _offsetToData; }
        }

        public int CodePage;

        public byte[] Content;
    }
}
