/*
 * Byte fan levels 0 to 4. MAX_LEVELS equals 5, the number of levels.
 */
namespace ApiService.Utility
{
    public enum e_FanLevels : byte
    {
        Off = 0,
        Low = 1,
        Med = 2,
        High = 3,
        Auto = 4,

        MAX_LEVELS // keep last
    };
}
