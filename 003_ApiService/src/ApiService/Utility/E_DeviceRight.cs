/*
 * Byte access levels whose EnumMember strings are their decimal values, so Admin serializes as
 * "255".
 */
using System.Runtime.Serialization;

namespace ApiService.Utility
{
    public enum e_DeviceRight : byte
    {
        [EnumMember(Value = "0")] None = 0x00,
        [EnumMember(Value = "1")] Read = 0x01,
        [EnumMember(Value = "2")] Write = 0x02,
        [EnumMember(Value = "255")] Admin = 0xFF,
    }
}
