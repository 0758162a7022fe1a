using System;
using System.Runtime.InteropServices;

namespace MDepends
{
    /// <summary>
    ///     The fusion IAssemblyCache interface, as far as GacLookup calls it.
    /// </summary>
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("e707dcde-d1cd-11d2-bab9-00c04f8eceae")]
    internal interface IAssemblyCache
    {
        /// <summary>
        ///     Not called: holds the first place of the interface's vtable.
        /// </summary>
        [PreserveSig]
        int UninstallAssembly(int flags, [MarshalAs(UnmanagedType.LPWStr)] string assemblyName, IntPtr reference, out int disposition);

        [PreserveSig]
        int QueryAssemblyInfo(int flags, [MarshalAs(UnmanagedType.LPWStr)] string assemblyName, ref ASSEMBLY_INFO assemblyInfo);
    }

    /// <summary>
    /// Sequential layout must match the native structure field for field. cchBuf is the capacity of
    /// currentAssemblyPath in characters.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct ASSEMBLY_INFO
    {
        public int cbAssemblyInfo;
        public int assemblyFlags;
        public long assemblySizeInKB;

        [MarshalAs(UnmanagedType.LPWStr)]
        public string currentAssemblyPath;

        public int cchBuf;
    }
}
