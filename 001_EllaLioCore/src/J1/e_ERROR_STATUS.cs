/*
 * Defines the 32-bit error word; every member is a distinct single bit, so several errors combine
 * by OR.
 */
using System;

namespace EllaLio.Core.J1 {
    [Flags]
    public enum e_ERROR_STATUS: UInt32 {
        ERR_ADC=0x00000001,
        ERR_NTC_OPEN=0x00000002,
        ERR_NTC_SHORT=0x00000004,
        ERR_FL_SETUP=0x00000008,
        ERR_FL_CACHE=0x00000010,
        ERR_FL_ERASE=0x00000020,
        ERR_FL_WRITE=0x00000040,
        ERR_FL_READ=0x00000080,
        ERR_FL_INI_P1=0x00000100,
        ERR_FL_INI_P2=0x00000200,
        ERR_FL_INI_P3=0x00000400,
        ERR_FL_INI_P4=0x00000800,
        ERR_LIFE=0x00001000,
        [Obsolete("Non usato. (Probabilmente per debug) viene alzato se ID.MeasureNumMax >= 2")]
            ERR_FILTER=0x00002000,
        ERR_CAL=0x00004000,
        ERR_ZERO_SEN=0x00008000,
        ERR_ZERO_AUX=0x00010000,
        ERR_VER_FW=0x00020000,
        ERR_VALIM=0x00040000,
        ERR_PNT_MAX=0x00080000,
        ERR_SENS_UNKNOWN=0x00100000,
        ERR_ADC_LIM_INF=0x00200000,
        ERR_ADC_LIM_SUP=0x00400000,
        ERR_CAL_ZERO_MISSING=0x00800000,
        ERR_RES_CAL_ZERO_ACM=0x01000000,
        ERR_FL_INI_P5=0x02000000,
        ERR_FL_INI_P6=0x04000000,
        ERR_FL_INI_P7=0x08000000,
        ERR_FL_INI_P8=0x10000000,
        ERR_bit29=0x20000000,
        ERR_bit30=0x40000000,
        ERR_bit31=0x80000000
    };
}
