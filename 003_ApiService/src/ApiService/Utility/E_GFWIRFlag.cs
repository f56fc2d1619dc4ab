/*
 * Ushort flag bits 0 to 5, one per state, and several can be set at once.
 */
using System;

namespace ApiService.Utility
{
    [Flags]
    public enum e_GFWIRFlag : ushort
    {
        automatic_heat_cool = 1 << 0,
        fzneu_config = 1 << 1,
        fzneu_reg = 1 << 2,
        f_antigelo = 1 << 3,
        ftw_insuf = 1 << 4,
        termin = 1 << 5,
    }
}
