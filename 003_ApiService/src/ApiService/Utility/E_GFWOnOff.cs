/*
 * Ushort on/off value: 0 for off, 1 for on.
 */
namespace ApiService.Utility
{
    public enum e_GFWOnOff : ushort
    {
        Off = 0,
        On = 1
    }
}
