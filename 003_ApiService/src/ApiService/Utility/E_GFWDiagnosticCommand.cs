/*
 * Ushort flag set holding one command, CertsSoftReset, in bit 0.
 */
using System;

namespace ApiService.Utility
{
    [Flags]
    public enum e_GFWDiagnosticCommand : ushort
    {
        CertsSoftReset = 1 << 0,
    }
}
