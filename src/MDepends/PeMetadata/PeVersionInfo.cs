/*
 * Reads the file and product versions out of the version resource that PeResources hands back. The
 * constructor scans that resource for the fixed-info signature and keeps a copy of the 24 bytes
 * starting there. Both getters format four 16-bit parts from that copy, and give an empty string
 * when there was no resource or no signature.
 */
using System;

namespace MDepends.PeMetadata
{
    /// <summary>
    ///     The versions of the VS_FIXEDFILEINFO in the RT_VERSION resource.
    /// </summary>
    public class PeVersionInfo
    {
        private const int  RT_VERSION = 16;
        private const uint Signature  = 0xFEEF04BD;

        private readonly byte[] _fixedFileInfo;

        public PeVersionInfo(PeResources peResources)
        {
            byte[] versionInfo = peResources.GetResource(RT_VERSION, 1, 0);
            if (versionInfo == null)
            {
                return;
            }
            // The loop runs only while 24 bytes still fit from i, so the copy below stays inside
            // the array. The signature is looked for only at offsets that are multiples of 4.
            for (int i = 0; i + 24 <= versionInfo.Length; i += 4)
            {
                if (BitConverter.ToUInt32(versionInfo, i) == Signature)
                {
                    _fixedFileInfo = new byte[24];
                    Array.Copy(versionInfo, i, _fixedFileInfo, 0, 24);
                    return;
                }
            }
        }

        public string GetFileVersion()
        {
            return Version(8);
        }

        public string GetProductVersion()
        {
            return Version(16);
        }

        private string Version(int offset)
        {
            if (_fixedFileInfo == null)
            {
                return "";
            }
            uint ms = BitConverter.ToUInt32(_fixedFileInfo, offset);
            uint ls = BitConverter.ToUInt32(_fixedFileInfo, offset + 4);
            return string.Format("{0}.{1}.{2}.{3}", ms >> 16, ms & 0xFFFF, ls >> 16, ls & 0xFFFF);
        }
    }
}
