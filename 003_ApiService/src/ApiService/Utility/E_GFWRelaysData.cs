/*
 * Ushort bit set with one bit per relay, bits 0 to 4.
 */
using System;

namespace ApiService.Utility
{
    [Flags]
    public enum e_GFWRelaysData : ushort
    {
        R1M = 1 << 0,
        R2M = 1 << 1,
        R3M = 1 << 2,
        RVF = 1 << 3,
        RVC = 1 << 4
    }
}
