/*
 * Bit flags for device security features, one bit each and combinable; None is 0.
 */
using System;

namespace ApiService.Utility
{
    [Flags]
    public enum e_CryptoFeatures : byte
    {
        None = 0,
        SecureBoot = 1 << 0,
        FlashEncryption = 1 << 1,
        NVSEncryption = 1 << 2,
        CertCommited = 1 << 3
    }
}
