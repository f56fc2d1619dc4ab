/*
 * Byte fan setpoint slots with gaps. Program levels use the odd values 1 to 7, manual ones use 8
 * to 11, and Max is 12.
 */
namespace ApiService.Utility
{
    public enum e_FanSetpointLevel : byte
    {
        WarmEconomyProgram = 1,
        WarmComfortProgram = 3,
        CoolEconomyProgram = 5,
        CoolComfortProgram = 7,
        WarmEconomyManual = 8,
        WarmComfortManual = 9,
        CoolEconomyManual = 10,
        CoolComfortManual = 11,
        Max = 12,
    };
}
