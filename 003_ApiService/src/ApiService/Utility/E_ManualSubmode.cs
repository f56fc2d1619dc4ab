/*
 * Int manual submodes. MAX_SUBMODES equals 2, the number of submodes.
 */
namespace ApiService.Utility
{
    public enum e_ManualSubmode : int
    {
        Comfort = 0,
        Economy,

        MAX_SUBMODES
    };
}
