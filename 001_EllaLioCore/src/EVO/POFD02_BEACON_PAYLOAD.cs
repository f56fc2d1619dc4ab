/*
 * Packed 17-byte payload: two int pressures and three short temperatures, whose names mark mbar
 * and tenths of a degree Celsius. They are followed by refrigerant, battery percentage and an
 * error field.
 */
using System.Runtime.InteropServices;

namespace EllaLio.Core.EVO;

[StructLayout(LayoutKind.Sequential, Pack = 1, Size = 17)]
public struct POFD02_BEACON_PAYLOAD
{
    public int pLow_mBar;
    public int pHigh_mBar;
    public short tAmb_C_tenth;
    public short tLow_C_tenth;
    public short tHigh_C_tenth;
    public e_EvoGasMQ refrigerantId;
    public byte battery_pct;
    public e_BeaconMeasErrors errs;
}
