/*
 * Packed 32-byte configuration block: version, two 10-byte ASCII arrays, serial number, firmware
 * byte, branch, record interval, auto-off period, and three spare bytes that fill it out.
 */
using System.Runtime.InteropServices;

namespace EllaLio.Core.EVO;

[StructLayout(LayoutKind.Sequential, Pack = 1, Size = 32)]
public struct SBT001_CONFIG
{
    public byte version;

    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
    public byte[] snASCIIReadOnly;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
    public byte[] nameASCII;

    public uint serialNumber;
    public byte fwv;

    public e_SBT001Branch branch;
    public e_RecPeriod recInterval;
    public e_RecPeriod autoShutOff;

    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
    public byte[] free_3bytes;
}
