/*
 * Packs the 2-byte DROID header before the 4-byte payload, giving 6 bytes.
 */
using System.Runtime.InteropServices;

namespace EllaLio.Core.EVO;

[StructLayout(LayoutKind.Sequential, Pack = 1, Size = 6)]
public struct SBT001_BEACON_DROID
{
    public BEACON_HEADER_DROID headerDroid;
    public SBT001_BEACON_PAYLOAD payload;
}
