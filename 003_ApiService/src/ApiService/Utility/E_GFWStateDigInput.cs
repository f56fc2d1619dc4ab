/*
 * Ushort bit set for three digital inputs, bits 0 to 2.
 */
using System;

namespace ApiService.Utility
{
    [Flags]
    public enum e_GFWStateDigInput : ushort
    {
        DI_input = 1 << 0,
        SA_input = 1 << 1,
        SW_input = 1 << 2,
    }
}
