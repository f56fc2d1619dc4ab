/*
 * Byte fan setpoint mode: GLOBAL is 0, LOCAL is 1.
 */
namespace ApiService.Utility
{
    public enum e_GFWFanSetpMode : byte
    {
        GLOBAL,
        LOCAL,
    }
}
