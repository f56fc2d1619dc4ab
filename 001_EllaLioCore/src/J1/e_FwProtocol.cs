/*
 * Maps each AJS or ACM family and its 32- or 48-pin variant to a fixed 32-bit code.
 */
using System;

namespace EllaLio.Core.J1 {
    public enum e_FwProtocol: UInt32 { AJS32PIN=0x87AB, AJS48PIN=0x96BB, ACM3_32PIN=0xA4DD, ACM3_48PIN=0xA4DE, ACM2_32PIN=0xAE2C, ACM2_48PIN=0xAE2D, ACM1_32PIN=0xAE2E, ACM1_48PIN=0xAE2F, ACM4_32PIN=0xAE30, ACM4_48PIN=0xAE31 };
}
