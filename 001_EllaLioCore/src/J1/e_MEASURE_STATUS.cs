/*
 * Defines sparse 16-bit measurement states; MEAS_OK is 0 and the default, and MEAS_STATUS_INVALID
 * is 0xFF, not 0xFFFF.
 */
using System;

namespace EllaLio.Core.J1 {
    public enum e_MEASURE_STATUS : UInt16 {
        MEAS_OK=0x0000,
        MEAS_ERR=0x0001,
        MEAS_LIM_INF=0x0002,
        MEAS_LIM_SUP=0x0003,
        AZ_RUN=0x0010,
        AZ_ABSENT=0x0011,
        WARMUP=0x0063,
        MEAS_STATUS_INVALID=0xFF,
    };
}
