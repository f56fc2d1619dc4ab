/*
 * Packed 16-byte stored event: version, session, 32-bit epoch, pressure, tAmb and tEva, and an
 * error field. Two free bytes fill out the remaining space.
 */
using System.Runtime.InteropServices;

namespace EllaLio.Core.EVO;

[StructLayout(LayoutKind.Sequential, Pack = 1, Size = 16)]
public struct POVG02_FLASH_EVENT
{
    public byte version;

    public ushort session;
    public uint epoch;

    public ushort p;
    public short tAmb;
    public short tEva;

    public e_POVG02MeasErrors measErrors;

    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
    public byte[] free;       // pad per portare struct a 16B
}
