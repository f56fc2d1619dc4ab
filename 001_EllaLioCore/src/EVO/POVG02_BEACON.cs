/*
 * Packed 12-byte beacon: the 4-byte header, a 16-bit vacuum reading, tAmb and tEva temperatures,
 * battery percentage and an error field.
 */
using System.Runtime.InteropServices;

namespace EllaLio.Core.EVO;

[StructLayout(LayoutKind.Sequential, Pack = 1, Size = 12)]
public struct POVG02_BEACON
{
    public BEACON_HEADER header;

    public ushort vacuum_mtorr;
    public short tAmb_C_tenth;
    public short tEva_C_tenth;
    public byte battery_pct;
    public e_BeaconMeasErrors errs;
}
