/*
 * Two byte enums: manual versus scheduled functioning, and temporary versus permanent manual mode.
 */
namespace ApiService.Utility
{
    public enum e_ThermostatFunctioning : byte
    {
        FunctioningManual = 0,
        FunctioningSchedule = 1,
    }

    public enum e_ThermostatManualMode : byte
    {
        ManualTemporary = 0,
        ManualPermanent = 1,
    }
}
