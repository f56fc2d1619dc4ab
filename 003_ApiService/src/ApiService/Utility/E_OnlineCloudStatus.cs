/*
 * Byte connection state: 0 for offline, 1 for online.
 */
namespace ApiService.Utility
{
    public enum e_OnlineCloudStatus : byte
    {
        Offline = 0,
        Online = 1
    }
}
