/*
 * Fixed-layout pair of ANSI strings for native interop; each is marshalled inline as a
 * 259-character buffer, so longer values are truncated.
 */
using System.Runtime.InteropServices;

namespace DT_195
{
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct USBControllerDevice
    {
        /// char[259]
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 259)]
        public string Antecedent;

        /// char[259]
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 259)]
        public string Dependent;
    }
}
