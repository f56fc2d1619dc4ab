/*
 * Update request states numbered 0 to 2 in declaration order.
 */
namespace ApiService.Utility
{
    public enum e_FotaStatus
    {
        Done,
        InstantEnabled,
        Requested,
    }
}
