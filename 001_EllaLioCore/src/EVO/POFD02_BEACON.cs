/*
 * Packs the 4-byte header before the 17-byte payload, giving the declared 21 bytes.
 */
using System.Runtime.InteropServices;

namespace EllaLio.Core.EVO;

[StructLayout(LayoutKind.Sequential, Pack = 1, Size = 21)]
public struct POFD02_BEACON
{
    public BEACON_HEADER header;
    public POFD02_BEACON_PAYLOAD payload;
}
