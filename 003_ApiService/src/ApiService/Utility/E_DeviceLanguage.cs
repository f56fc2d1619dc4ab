/*
 * Byte language codes numbered 0 to 5 in declaration order, with Italian first.
 */
namespace ApiService.Utility
{
    public enum e_DeviceLanguage : byte
    {
        Italian,
        English,
        Spanish,
        French,
        Czech,
        German,
    }
}
