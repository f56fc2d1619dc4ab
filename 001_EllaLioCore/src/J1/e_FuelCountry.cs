/*
 * Country codes in a 32-bit value; EU is 0, so it is also the default.
 */
using System;

namespace EllaLio.Core.J1 {
    public enum e_FuelCountry: UInt32 { EU=0, USA=1, BRAZIL=2 };
}
