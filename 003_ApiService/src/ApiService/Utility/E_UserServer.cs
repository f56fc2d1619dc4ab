/*
 * Byte server id with a single value, 1, and no name for 0.
 */
namespace ApiService.Utility
{
    public enum e_UserServer : byte
    {
        GalreliaIot = 1,
    }
}
