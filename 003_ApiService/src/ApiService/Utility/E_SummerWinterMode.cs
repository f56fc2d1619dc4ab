/*
 * Byte season mode: 0 for summer, 1 for winter.
 */
using System.Xml.Serialization;

namespace ApiService.Utility
{
    public enum e_SummerWinterMode : byte
    {
        Summer = 0x00,
        Winter = 0x01
    }
}
