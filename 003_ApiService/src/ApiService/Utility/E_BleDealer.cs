/*
 * Ushort dealer codes numbered 0 to 11 by position. LAST_IMPLEMENTED (7) and LAST_VALID (11) mark
 * range ends, and None is 65535.
 */
namespace ApiService.Utility
{
    public enum e_BleDealer : ushort
    {
        Galrelia, // 0
        Jalnetro, // 1
        Dortemex, // 2
        Anon, // 3
        BP, // 4
        AO, // 5
        RM, // 6
        LAST_IMPLEMENTED, // 7
        CA, // 8
        C2, // 9
        LE, // 10
        LAST_VALID, // 11
        None = 65535
    };
}
