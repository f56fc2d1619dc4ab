/*
 * Defines the POVG02 measurement indices p, tAmb and tEva (0–2) and an error byte holding a
 * calibration bit and an out-of-range bit for each.
 */
using System;

namespace EllaLio.Core.EVO
{
    //Measurements
    public enum e_POVG02Meas
    {
        p= 0,
        tAmb,
        tEva,
    }

    //Errors
    [Flags]
    public enum e_POVG02MeasErrors : byte
    {
        pCalError = 1 << 0,
        pOutOfRangeError = 1 << 1,
        tAmbCalError = 1 << 2,
        tAmbOutOfRangeError = 1 << 3,
        tEvaCalError = 1 << 4,
        tEvaOutOfRangeError = 1 << 5
    }

}
