/*
 * Ushort bit set for output and alarm state. Bits 0 to 3 are outputs, bits 4 to 7 are the matching
 * alarms in the same order, and bits 8 to 10 follow.
 */
using System;

namespace ApiService.Utility
{
    [Flags]
    public enum e_GFWOutputsAlarmsState : ushort
    {
        valvola_H = 1 << 0,
        valvola_C = 1 << 1,
        resistenza = 1 << 2,
        ventilatore = 1 << 3,
        alm_valvola_H = 1 << 4,
        alm_valvola_C = 1 << 5,
        alm_resistenza = 1 << 6,
        alm_ventilatore = 1 << 7,
        stop_regolazione = 1 << 8,
        Tw_insuf = 1 << 9,
        filtro = 1 << 10,
    }
}
