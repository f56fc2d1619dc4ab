/*
 * Bit flags for optional features. ZL007 is the same bit as Print.
 */
using System;

namespace MITEVEX.BLE.Core
{
    [Flags]
    public enum e_BleFeatureSupport : ushort
    {
        None = 0b_0000_0000_0000_0000,
        Print = 0b_0000_0000_0000_0001,
        ZL007 = Print
    }
}
