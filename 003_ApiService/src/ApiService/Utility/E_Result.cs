/*
 * Byte operation outcome codes: 0 None and 255 Generic, with 1 to 3 in between.
 */
namespace ApiService.Utility
{
    public enum e_Result : byte
    {
        None = 0,
        Ok = 1,
        Deleted = 2,
        Error = 3,
        Generic = 255,
    };
}
