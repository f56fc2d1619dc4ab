/*
 * Ushort band values, where 2 is NA, between Economy 1 and Comfort 3.
 */
namespace ApiService.Utility
{
    public enum e_GFWFasce : ushort
    {
        Off = 0,
        Economy = 1,
        NA = 2,
        Comfort = 3,
    }
}
