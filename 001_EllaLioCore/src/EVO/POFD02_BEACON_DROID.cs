/*
 * Packs the 2-byte DROID header before the 17-byte payload, giving 19 bytes.
 */
using System.Runtime.InteropServices;

namespace EllaLio.Core.EVO;

[StructLayout(LayoutKind.Sequential, Pack = 1, Size = 19)]
public struct POFD02_BEACON_DROID
{
    public BEACON_HEADER_DROID headerDroid;
    public POFD02_BEACON_PAYLOAD payload;
}
