/*
 * Byte power state: 0 for off, 1 for on, and 0xFF (255) when undefined.
 */
namespace ApiService.Utility
{
    public enum e_DevicePower : byte
    {
        PowerOff = 0,
        PowerOn = 1,
        Undef = 0xFF
    }
}
