/*
 * Bit flags for application kinds. Bit 0 is unused, so Analyzers starts at 2.
 */
using System;

namespace ApiService.Utility
{
    [Flags]
    public enum e_ApplicationType : byte
    {
        None = 0,
        Analyzers = 1 << 1,
        Thermostats = 1 << 2,
        PM4 = 1 << 3
    }
}
