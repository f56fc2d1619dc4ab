/*
 * Byte setpoint slots numbered 0 to 17 by declaration order, and Max equals 18, the slot count.
 * Inserting a member shifts every later value.
 */
namespace ApiService.Utility
{
    public enum e_SetpointLevel : byte
    {
        WarmDefrost = 0,
        WarmEconomy,
        WarmMiddle,
        WarmComfort,
        CoolDefrost,
        CoolEconomy,
        CoolMiddle,
        CoolComfort,
        WarmManual,
        CoolManual,
        WarmManualComfort,
        CoolManualComfort,
        WarmManualEconomy,
        CoolManualEconomy,
        WarmDeltaComfort,
        CoolDeltaComfort,
        WarmDeltaEconomy,
        CoolDeltaEconomy,

        Max
    };
}
