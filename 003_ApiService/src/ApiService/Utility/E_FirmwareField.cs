/*
 * Byte index of firmware fields: path 0, signature 1, key 2.
 */
namespace ApiService.Utility
{
    public enum e_FirmwareField : byte
    {
        Path = 0,
        Signature = 1,
        Key = 2,
    }
}
