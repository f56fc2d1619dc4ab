/*
 * Int bit flags for preferences. The trailing digit in each name is its bit position, from 0 to 5.
 */
using System;

namespace ApiService.Utility
{
    [Flags]
    public enum e_DTDPreferences : int
    {
        WeekDay0 = 1 << 0,
        WeekDay1 = 1 << 1,
        WeekDay2 = 1 << 2,
        TempUnitFarhenheit3 = 1 << 3,
        TimeFormatUsa4 = 1 << 4,
        ModeManualPermanent5 = 1 << 5,
    }
}
