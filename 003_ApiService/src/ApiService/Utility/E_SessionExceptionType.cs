/*
 * Session error codes with the fixed values 3361 and 4178.
 */
namespace ApiService.Utility
{
    public enum e_SessionExceptionType
    {
        FireTokenExpired = 3361,
        FireTokenExpiredGalreliaSmart = 4178,
    }
}
