/*
 * Groups small enumerations for analyzer data: measurement types, datalogger commands and modes,
 * calibration actions and points, version validation results and analyzer models. Most are
 * byte-backed, while e_K0GASCalibrationPoint and e_VersionDataValidation keep the default int. A
 * member without an explicit value takes the previous value plus one, so inserting a member
 * renumbers every later one; for example FORM_DATI is 1 and CALIBRA_NEW_TAB is 3.
 */
using EllaLio.Core.Data.Attributes;

namespace EllaLio.Core.Data.Analyzer
{
    /// <summary>
    /// Byte-backed, so each measurement type fits in one byte; the values run from 0 to 52 without
    /// gaps, and TYPE_DUMMY sits apart at 255.
    /// </summary>
    public enum MEAS_TYPE_ENUM : byte
    {
        TYPE_V = 0,
        TYPE_I = 1,
        TYPE_T_NTC = 2,
        TYPE_T_RTD = 3,
        TYPE_T_TcK = 4,
        TYPE_T_TcT = 5,
        TYPE_P_HIGH = 6,
        TYPE_P_LOW_INT = 7,
        TYPE_P_LOW_EXT = 8,
        TYPE_SENS_I = 9,
        TYPE_SENS_V = 10,
        /// <summary>
        /// Only TYPE_O2, TYPE_CO_AUTO and TYPE_CO_EXT carry GasKindMeasure, and most other gas
        /// entries carry GasRemovable. Electrical, temperature, pressure, velocity, flow and
        /// similar entries carry neither.
        /// </summary>
        [GasKindMeasure]
        TYPE_O2 = 11,
        [GasRemovable]
        TYPE_CO = 12,
        [GasRemovable]
        TYPE_CO_DIL = 13,
        [GasRemovable]
        TYPE_CO_LOW = 14,
        [GasRemovable]
        TYPE_CO_LOW_DIL = 15,
        [GasRemovable]
        TYPE_CO_20000 = 16,
        [GasRemovable]
        TYPE_CO_20000_DIL = 17,
        [GasRemovable]
        TYPE_CO_100000 = 18,
        [GasRemovable]
        TYPE_NO = 19,
        [GasRemovable]
        TYPE_NO_LOW = 20,
        [GasRemovable]
        TYPE_NO2 = 21,
        [GasRemovable]
        TYPE_NO2_LOW = 22,
        [GasRemovable]
        TYPE_SO2 = 23,
        [GasRemovable]
        TYPE_SO2_LOW = 24,
        [GasRemovable]
        TYPE_NOx_CALC = 25,
        [GasRemovable]
        TYPE_NOx_CALC_LOW = 26,
        [GasRemovable]
        TYPE_NOx_TRUE = 27,
        [GasRemovable]
        TYPE_NOx_TRUE_LOW = 28,
        [GasRemovable]
        TYPE_CxHy = 29,
        [GasRemovable]
        TYPE_CO2IR_20 = 30,
        TYPE_VELOCITY_GAS = 31,
        TYPE_Iion = 32,
        TYPE_FLOW_RATE = 33,
        TYPE_SNIFFER = 34,
        TYPE_SENS_CNC = 35,
        [GasRemovable]
        TYPE_COIR = 36,
        [GasRemovable]
        TYPE_HCIR = 37,
        [GasRemovable]
        TYPE_H2S_LOW = 38,
        TYPE_T_BOILER = 39,
        [GasRemovable]
        TYPE_CO2IR_LUM = 40,
        [GasKindMeasure]
        TYPE_CO_AUTO = 41,
        [GasRemovable]
        TYPE_CO2IR_50 = 42,
        [GasKindMeasure]
        TYPE_CO_EXT = 43,
        [GasRemovable]
        TYPE_NH3 = 44,
        [GasRemovable]
        TYPE_NH3_LOW = 45,
        [GasRemovable]
        TYPE_H2 = 46,
        [GasRemovable]
        TYPE_H2_LOW = 47,
        [GasRemovable]
        TYPE_H2S = 48,
        [GasRemovable]
        TYPE_CH4IR_PEL = 49,
        [GasRemovable]
        TYPE_SO2_200_LOW = 50,
        [GasRemovable]
        TYPE_H2_HIGH = 51,
        [GasRemovable]
        TYPE_CO_H2 = 52,

        /// <summary>
        /// 255 is the largest byte value and lies outside the 0 to 52 range of the other types.
        /// </summary>
        TYPE_DUMMY = 255,
    };

    /// <summary>
    /// Start and RestartFromPause are separate values, so resuming after Pause sends 3 rather than
    /// 1.
    /// </summary>
    public enum e_AnalysisDataloggerCmd : byte
    {
        Stop = 0,
        Start = 1,
        Pause = 2,
        RestartFromPause = 3,   
    }

    public enum e_CalibUARTAction : byte
    {
        CALIBRA = 0,
        FORM_DATI,
        CALIBRA_OLD_TAB,
        CALIBRA_NEW_TAB
    }

    public enum e_DataLoggerModesU : byte
    {
        DATA_LOGGER_UNDEFINED = 0,
        DATA_LOGGER_MANUAL,
        DATA_LOGGER_UNI10389,
        DATA_LOGGER_BImSchV,
        DATA_LOGGER_DATALOGGER,
        DATA_LOGGER_PERIODIC,
        DATA_LOGGER_ATESTATION,
        DATA_LOGGER_SNAPSHOT,
        DATA_LOGGER_UNI10389_2,
        DATA_LOGGER_MODE_TODO,
    }

    /// <summary>
    /// The values are bits: ZERO is 1 and SPAN1 is 2. SPAN2 and INTERF_1 are both 4, INTERF_2 and
    /// SPAN3 are both 8, and INTERF_3 is 16. INVALID is 0xFF.
    /// </summary>
    public enum e_K0GASCalibrationPoint
    {
        ZERO       = 1 << 0,
        SPAN1      = 1 << 1,
        SPAN2      = 1 << 2,
        INTERF_1   = 1 << 2,
        INTERF_2   = 1 << 3,
        SPAN3      = 1 << 3,
        INTERF_3   = 1 << 4,
        INVALID    = 0xFF
    }

    /// <summary>
    /// OK, VALID and VALIDATION are aliases of NO_ERROR, so each of them equals 0 and any nonzero
    /// value is one of the listed error kinds.
    /// </summary>
    public enum e_VersionDataValidation
    {
        NO_ERROR = 0,
        DATA,
        PROTOCOL_VERSION,
        SERIAL_NUMBER,
        VERSION,
        MODEL,
        ERROR,
        MANUFACTURER,
        DEALER,
        OK = NO_ERROR,
        VALID = NO_ERROR,
        VALIDATION = NO_ERROR,
    }

    /// <summary>
    /// UNKNOWN is 0, which is also the default of an unset field of this type; the model names
    /// count up from 1 in declaration order.
    /// </summary>
    public enum e_AnalyzerType : byte
    {
        UNKNOWN,
        K8,
        K9,
        K0,
        K2,
        K6,
        K1,
        J1,
        POFD,
        POVG
    }
}
