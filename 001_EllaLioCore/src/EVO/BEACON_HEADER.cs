/*
 * Declares the packed beacon headers: a 4-byte form that starts with a 16-bit ManufID, and a
 * 2-byte form without it, used by the DROID beacon structs.
 */
using System.Runtime.InteropServices;

namespace EllaLio.Core.EVO;

[StructLayout(LayoutKind.Sequential, Pack = 1, Size = 4)]
public struct BEACON_HEADER
{
    public ushort ManufID;
    public e_BleManufDevId DeviceId;
    public byte version;
}

[StructLayout(LayoutKind.Sequential, Pack = 1, Size = 2)]
public struct BEACON_HEADER_DROID
{
    public e_BleManufDevId DeviceId;
    public byte version;
}
