/*
 * Packs the 4-byte header before the 4-byte payload, giving the declared 8 bytes.
 */
using System.Runtime.InteropServices;

namespace EllaLio.Core.EVO;

[StructLayout(LayoutKind.Sequential, Pack = 1, Size = 8)]
public struct SBT001_BEACON
{
    public BEACON_HEADER header;
    public SBT001_BEACON_PAYLOAD payload;
}
