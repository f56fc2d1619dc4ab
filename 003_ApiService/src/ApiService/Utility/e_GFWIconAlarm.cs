/*
 * Ushort bit set for alarm icons, bits 0 to 6. Tw_insuf and filtro sit at different bits than in
 * e_GFWOutputsAlarmsState.
 */
using System;

namespace ApiService.Utility
{
    [Flags]
    public enum e_GFWIconAlarm : ushort
    {
        en_occupancy = 1 << 0,
        occupancy = 1 << 1,
        finestra = 1 << 2,
        condensa = 1 << 3,
        Tw_insuf = 1 << 4,
        motore = 1 << 5,
        filtro = 1 << 6,
    }
}
