/*
 * Byte setpoint modes numbered 0 to 3 by position.
 */
namespace ApiService.Utility
{
    public enum e_GFWSetpMode: byte
    {
        DISABLED,
        ENABLED,
        LOCAL,
        BAND,
    }

    // keep BAND last
}
