/*
 * Packed 32-byte configuration block: version, units, record interval, two 10-byte ASCII arrays,
 * serial number, firmware byte, power-save and auto-off periods, and one spare byte.
 */
using System.Runtime.InteropServices;

namespace EllaLio.Core.EVO;

[StructLayout(LayoutKind.Sequential, Pack = 1, Size = 32)]
public struct POVG02_CONFIG
{
    public byte version;

    public e_EvoUdm udmT;
    public e_EvoUdm udmP;

    public e_RecPeriod recInterval;

    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
    public byte[] snASCIIReadOnly;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
    public byte[] nameASCII;

    public uint serialNumber;
    public byte fwv;

    public e_RecPeriod lcdPowerSave;
    public e_RecPeriod autoShutOff;

    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1)]
    public byte[] free_1bytes;
}
