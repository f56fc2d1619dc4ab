/*
 * Byte days numbered from Monday 0 to Sunday 6, unlike System.DayOfWeek, where Sunday is 0.
 */
namespace ApiService.Utility
{
    public enum e_DayOfWeek : byte
    {
        Monday = 0,
        Tuesday,
        Wednesday,
        Thursday,
        Friday,
        Saturday,
        Sunday,
    };
}
