/*
 * Byte bit set with one bit per integration; Empty (0) means none.
 */
namespace ApiService.Utility
{
    public enum e_UserIntegrations : byte
    {
        Empty = 0,
        Alexa = 1 << 0,
        Google = 1 << 1,
        Ifttt = 1 << 2,
        Hassio = 1 << 3,
    }
}
