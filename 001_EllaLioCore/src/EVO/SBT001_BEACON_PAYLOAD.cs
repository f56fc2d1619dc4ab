/*
 * Packed 4-byte payload: a signed 16-bit reading t, battery percentage and an error field.
 */
using System.Runtime.InteropServices;

namespace EllaLio.Core.EVO;

[StructLayout(LayoutKind.Sequential, Pack = 1, Size = 4)]
public struct SBT001_BEACON_PAYLOAD
{
    public short t;
    public byte batteryPct;
    public e_SBT001MeasErrors measErrors;
}
