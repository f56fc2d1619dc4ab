/*
 * Packed 12-byte stored event: version, session, 32-bit epoch, signed reading t, an error field
 * and the branch LED, followed by one free byte.
 */
using System.Runtime.InteropServices;

namespace EllaLio.Core.EVO
{
    [StructLayout(LayoutKind.Sequential, Pack = 1, Size = 12)]
    public struct SBT001_FLASH_EVENT
    {
        public byte version;

        public ushort session;
        public uint epoch;

        public short t;

        public e_SBT001MeasErrors measErrors;
        public e_SBT001Branch branchLED;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1)]
        public byte[] free;
    }
}
