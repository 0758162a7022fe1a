namespace MDepends
{
    /// <summary>
    ///     Characteristics of the PE/COFF file header.
    /// </summary>
    public enum PeFlags
    {
        /// <summary>
        /// Bit values of the Characteristics field of the PE/COFF file header.
        /// </summary>
        IMAGE_FILE_32BIT_MACHINE = 0x0100,
        IMAGE_FILE_DLL           = 0x2000,
    }

    /// <summary>
    ///     Flags of the CLI header (ECMA-335 II.25.3.3.1).
    /// </summary>
    public enum CorFlagsEnum
    {
        /// <summary>
        /// Bit values of the Flags field of the CLI header.
        /// </summary>
        COMIMAGE_FLAGS_ILONLY           = 0x00000001,
        COMIMAGE_FLAGS_32BITREQUIRED    = 0x00000002,
        COMIMAGE_FLAGS_STRONGNAMESIGNED = 0x00000008,
    }
}
