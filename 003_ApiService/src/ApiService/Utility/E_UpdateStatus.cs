/*
 * Byte update outcomes 0 to 2. MAX_STATUS equals 3, the count.
 */
namespace ApiService.Utility;

public enum e_UpdateStatus : byte
{
    Downloaded = 0,
    Success    = 1,
    Failed     = 2,
    MAX_STATUS
}
