/*
 * Ushort bit set in three groups of three bits (plain, interdetto, allarme): fiamma at bits 0 to
 * 2, neve at 3 to 5, resistenza at 6 to 8.
 */
using System;

namespace ApiService.Utility
{
    [Flags]
    public enum e_GFWIconOutput : ushort
    {
        fiamma = 1 << 0,
        fiamma_interdetto = 1 << 1,
        fiamma_allarme = 1 << 2,
        neve = 1 << 3,
        neve_interdetto = 1 << 4,
        neve_allarme = 1 << 5,
        resistenza = 1 << 6,
        resistenza_interdetto = 1 << 7,
        resistenza_allarme = 1 << 8,
    }
}
