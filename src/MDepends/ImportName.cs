/*
 * Holds an import descriptor's name file offset and fifth field, and a referenced module's name
 * and version.
 */
#region

using System;

#endregion

namespace MDepends
{
    internal class ImportName
    {
        internal long NameOffset;
        internal int Flags;
    }

    public class ImportTableRef
    {
        public string Name;
        public string Version;
        public bool MustBeVersion;
    }
}
