/*
 * Ushort single-bit masks for bits 0, 1, 7, 8 and 12 to 15. The type is not marked Flags, so
 * ToString shows combined values as numbers.
 */
namespace ApiService.Utility
{
    public enum e_ThermostatMask : ushort
    {
        RemoteRele1ToOn = 1 << 12,
        RemoteRele2ToOn = 1 << 13,
        RemoteRele1ToConnect = 1 << 14,
        RemoteRele2ToConnect = 1 << 15,
        FunctioningToScheduled = 1 << 0,
        ManualModeToPermanent = 1 << 1,
        TempUnitToFahrenheit = 1 << 7,
        TimeFormatTo12h = 1 << 8,
    }
}
