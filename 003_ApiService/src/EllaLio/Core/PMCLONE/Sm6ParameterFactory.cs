/*
 * Declares the codes used for instrument data: sensor channels, batteries, events, measurement
 * states, gas and unit types, models, calibration points and clock settings. It also declares two
 * bit-flag sets and one int-based license level; the rest are byte-based. Many enums end with a
 * *_MAX member equal to the count of valid entries before it, usable as an exclusive upper bound,
 * and many reserve 255 as an invalid marker that fits the byte range. No methods are defined. A
 * cast to or from a raw number goes by the numeric values, not the names.
 */
using System;

namespace EllaLio.Core.PMCLONE
{
    /// <summary>
    /// Channels 0 to 9. ADC_MAX = 10 equals the channel count, so an array of that length holds one
    /// slot per channel, and ADC_INVALID = 255 lies outside it.
    /// </summary>
    public enum e_ADC : byte
    {
        ADC_SEN_1 = 0,
        ADC_SEN_2 = 1,
        ADC_SEN_3 = 2,
        ADC_SEN_4 = 3,
        ADC_SEN_5 = 4,
        ADC_VBAT = 5,
        ADC_FREE_1 = 6,
        ADC_FREE_2 = 7,
        ADC_NTC = 8,
        ADC_HW_CFG = 9,
        ADC_MAX = 10,
        ADC_INVALID = 255
    }

    /// <summary>
    /// Bits combine, e.g. Min | Max = 3 and Stel | TWA = 12. A value of 0 means no alarm is
    /// enabled, and bits above value 8 have no name.
    /// </summary>
    [Flags]
    public enum e_ALARMENABLE : byte
    {
        Min = 1,
        Max = 2,
        Stel = 4,
        TWA = 8
    }

    public enum e_BATTERY_LEVEL : byte
    {
        BATTERY_LEVEL_0 = 0,
        BATTERY_LEVEL_1 = 1,
        BATTERY_LEVEL_2 = 2,
        BATTERY_LEVEL_3 = 3,
        BATTERY_LEVEL_4 = 4,
        BATTERY_LEVEL_MAX = 5,
        BATTERY_LEVEL_INVALID = 255
    }

    /// <summary>
    /// Unlike most enums here it has no *_MAX member, only OK, NOK and the 255 marker.
    /// </summary>
    public enum e_CalibStatus : byte
    {
        CALIB_STATUS_OK = 0,
        CALIB_STATUS_NOK = 1,
        CALIB_STATUS_INVALID = 255
    }

    public enum e_CNC : byte
    {
        CNC_0 = 0,
        CNC_1 = 1,
        CNC_MAX = 2
    }

    public enum e_EVENT_TYPE : byte
    {
        EVENT_TYPE_NULL = 0,
        EVENT_TYPE_MEASURE = 1,
        EVENT_TYPE_ALARM = 2,
        EVENT_TYPE_ERROR = 3,
        EVENT_TYPE_NOTIFY = 4,
        EVENT_TYPE_MAX = 5,
        EVENT_TYPE_INVALID = 255
    }

    /// <summary>
    /// A 32-bit flag set whose six low bits are named settings, e.g. PSW_ENABLE | DATALOGGER_ENABLE
    /// = 0x11.
    /// </summary>
    [Flags]
    public enum e_INSTRUMENT_SETTINGS : uint
    {
        PSW_ENABLE = 0x1,
        ANALYSIS_REVERSE_OBSOLETE = 0x2,
        ALARM_TOGGLE = 0x4,
        TEMPERATURE_UNIT_F = 0x8, // 0 - Celsius, 1 - Fahrenheit
        DATALOGGER_ENABLE = 0x10,
        SHOW_EOL = 0x20,
        /// <summary>
        /// FREE is every bit above bit 5: 0xFFFFFFC0 plus the six named bits 0x3F gives 0xFFFFFFFF,
        /// which is INVALID. A value equal to INVALID therefore reports every flag as set when
        /// tested with HasFlag.
        /// </summary>
        FREE = 0xFFFFFFC0,
        INVALID = 0xFFFFFFFF
    }

    public enum e_LANGUAGE : byte
    {
        LANGUAGE_ITALIAN = 0,
        LANGUAGE_ENGLISH = 1,
        LANGUAGE_FRENCH = 2,
        LANGUAGE_SPANISH = 3,
        LANGUAGE_GERMAN = 4,
        LANGUAGE_RUSSIAN = 5,
        LANGUAGE_PORTUGUESE = 6,
        LANGUAGE_MAX = 7,
        LANGUAGE_INVALID = 255
    }

    public enum e_MEASURE : byte
    {
        MEASURE_0 = 0,
        MEASURE_1 = 1,
        MEASURE_2 = 2,
        MEASURE_3 = 3,
        MEASURE_4 = 4,
        MEASURE_MAX = 5
    }

    /// <summary>
    /// One code space for states, alarms, errors and notifications, grouped by prefix: 0–5 measure
    /// states, 6–10 alarms, 11–20 errors, 21–50 notifications, 51–54 bump states and 55–65 software
    /// notifications. MEASURE_STATUS_MAX = 66 is the count of those codes.
    /// </summary>
    public enum e_MEASURE_STATUS : byte
    {
        MEASURE_STATUS_NULL = 0,
        MEASURE_STATUS_NOK = 1,
        MEASURE_STATUS_OK = 2,
        MEASURE_STATUS_LIM_SUP = 3,
        MEASURE_STATUS_LIM_INF = 4,
        MEASURE_STATUS_OVF = 5,
        ALARM_STATUS = 6,
        ALARM_STATUS_HIGH = 7,
        ALARM_STATUS_LOW = 8,
        ALARM_STATUS_STEL = 9,
        ALARM_STATUS_TWA = 10,
        ERROR_SENSOR_CALIB_ZERO = 11,
        ERROR_SENSOR_CALIB_SPAN = 12,
        ERROR_ADC = 13,
        ERROR_SENSOR_AZ = 14,
        ERROR_SENSOR_END_LIFE = 15,
        ERROR_SENSOR_BUMP_TEST = 16,
        ERROR_SENSOR_CALIB = 17,
        ERROR_WDT_EXPIRED = 18,
        ERROR_CONFIG = 19,
        ERROR_DATE_LOST = 20,
        NOTIFY_BATTERY_OK = 21,
        NOTIFY_SENSOR_BUMP_TEST_REQUIRED = 22,
        NOTIFY_SENSOR_BUMP_TEST_OK = 23,
        NOTIFY_SENSOR_BUMP_TEST_FAILED = 24,
        NOTIFY_SENSOR_CALIB_ZERO_OK = 25,
        NOTIFY_SENSOR_CALIB_SPAN_OK = 26,
        NOTIFY_SENSOR_CALIB_MISSED = 27,
        NOTIFY_SENSOR_CALIB_REMINDER = 28,
        NOTIFY_SENSOR_AZ_OK = 29,
        NOTIFY_BATTERY_LOW = 30,
        NOTIFY_BETTERY_OFF = 31,
        NOTIFY_FW_UPDATE_OK = 32,
        NOTIFY_ADC_OK = 33,
        NOTIFY_INSTRUMENT_ON = 34,
        NOTIFY_INSTRUMENT_OFF = 35,
        NOTIFY_RESET_PW_CALIBRAZ = 36,
        NOTIFY_CONFIG_INSTRUM_CHANGED = 37,
        NOTIFY_CONFIG_SENSOR_CHANGED = 38,
        NOTIFY_FIRST_ON = 39,
        NOTIFY_ALARM_TWA_CLEAR = 40,
        NOTIFY_ALARM_LOW_CHANGED = 41,
        NOTIFY_ALARM_HIGH_CHANGED = 42,
        NOTIFY_ALARM_STEL_CHANGED = 43,
        NOTIFY_ALARM_TWA_CHANGED = 44,
        NOTIFY_RESET_ALL_PEAKS = 45,
        NOTIFY_READ_MEMORY_EVENT = 46,
        NOTIFY_READ_MEMORY_CONFIG = 47,
        NOTIFY_WRITE_MEMORY_CONFIG = 48,
        NOTIFY_CONFIG_OK = 49,
        NOTIFY_CONFIG_CHANGED = 50,
        BUMP_STATUS_REQUIRED = 51,
        BUMP_STATUS_OK = 52,
        BUMP_STATUS_FAIL = 53,
        BUMP_STATUS_RUNNING = 54,
        SW_NOTIFY_NEW_SENSOR = 55,
        SW_NOTIFY_NEW_BATTERY = 56,
        SW_NOTIFY_NEW_DISPLAY = 57,
        SW_NOTIFY_NEW_MOTOR = 58,
        SW_NOTIFY_NEW_FILTER = 59,
        SW_NOTIFY_NEW_SUP_CASING = 60,
        SW_NOTIFY_NEW_CLIP = 61,
        SW_NOTIFY_SET_INSTRUM_FIRSTON = 62,
        SW_NOTIFY_EVENT_RESET = 63,
        SW_NOTIFY_CONFIG_RESET = 64,
        SW_NOTIFY_LOGGER_RESET = 65,
        MEASURE_STATUS_MAX = 66,
        MEASURE_STATUS_INVALID = 255
    }

    /// <summary>
    /// Consecutive ranges with aliases at their edges: gas types 1–13 with TYPE_GAS_MAX = 14, free
    /// gas slots 15–22, and combustible types 23–51, five free slots included, with TYPE_COMB_MAX =
    /// 52. Measurement types run from 52 to 63 with TYPE_MEAS_MAX = 64. Several names share one
    /// value (1, 22, 23 and 52), so turning such a value back into a name can return any of its
    /// aliases.
    /// </summary>
    public enum e_MEASURE_TYPE : byte
    {
        TYPE_GAS_NULL = 0,
        TYPE_GAS_MIN = 1,
        TYPE_GAS_COMB = 1,
        TYPE_GAS_CH4 = 2,
        TYPE_GAS_O2 = 3,
        TYPE_GAS_CO = 4,
        TYPE_GAS_NO = 5,
        TYPE_GAS_SO2 = 6,
        TYPE_GAS_NO2 = 7,
        TYPE_GAS_H2S = 8,
        TYPE_GAS_NH3 = 9,
        TYPE_GAS_H2 = 10,
        TYPE_GAS_CL2 = 11,
        TYPE_GAS_CO_DS = 12,
        TYPE_GAS_H2S_DS = 13,
        /// <summary>
        /// A range check value &lt; TYPE_GAS_MAX stops at 13 and so excludes the free gas slots
        /// 15–22.
        /// </summary>
        TYPE_GAS_MAX = 14,
        TYPE_GAS_FREE_1 = 15,
        TYPE_GAS_FREE_2 = 16,
        TYPE_GAS_FREE_3 = 17,
        TYPE_GAS_FREE_4 = 18,
        TYPE_GAS_FREE_5 = 19,
        TYPE_GAS_FREE_6 = 20,
        TYPE_GAS_FREE_7 = 21,
        TYPE_GAS_FREE_8 = 22,
        TYPE_COMB_INVALID = 22,
        TYPE_COMB_MIN = 23,
        TYPE_COMB_ACETONE = 23,
        TYPE_COMB_ACETILENE = 24,
        TYPE_COMB_N_BUTANO = 25,
        TYPE_COMB_CICLOESANO = 26,
        TYPE_COMB_N_EPTANO = 27,
        TYPE_COMB_ETANOLO = 28,
        TYPE_COMB_BENZINA = 29,
        TYPE_COMB_N_ESANO = 30,
        TYPE_COMB_IDROGENO = 31,
        TYPE_COMB_ISOPR_ALCOL = 32,
        TYPE_COMB_METANO = 33,
        TYPE_COMB_METANOLO = 34,
        TYPE_COMB_MEK = 35,
        TYPE_COMB_N_PENTANO = 36,
        TYPE_COMB_PROPANO = 37,
        TYPE_COMB_TOLUENE = 38,
        TYPE_COMB_N_OTTANO = 39,
        TYPE_COMB_OSSIDO_CARBONIO = 40,
        TYPE_COMB_ETILE_ACETATO = 41,
        TYPE_COMB_XILENE = 42,
        TYPE_COMB_ETERE = 43,
        TYPE_COMB_ETILENE = 44,
        TYPE_COMB_ISOBUTANO = 45,
        TYPE_COMB_NONANO = 46,
        TYPE_COMB_FREE_1 = 47,
        TYPE_COMB_FREE_2 = 48,
        TYPE_COMB_FREE_3 = 49,
        TYPE_COMB_FREE_4 = 50,
        TYPE_COMB_FREE_5 = 51,
        TYPE_COMB_MAX = 52,
        /// <summary>
        /// Shares 52 with TYPE_COMB_MAX, so the combustible range's exclusive end is the
        /// measurement range's inclusive start.
        /// </summary>
        TYPE_MEAS_MIN = 52,
        TYPE_MEAS_NUM = 52,
        TYPE_MEAS_V_IN = 53,
        TYPE_MEAS_V_BAT = 54,
        TYPE_MEAS_V_RTC = 55,
        TYPE_MEAS_V_ADC = 56,
        TYPE_MEAS_V_SEN = 57,
        TYPE_MEAS_V_AUX = 58,
        TYPE_MEAS_I_SEN = 59,
        TYPE_MEAS_I_AUX = 60,
        TYPE_MEAS_T_ADC = 61,
        TYPE_MEAS_T_NTC = 62,
        TYPE_MEAS_T_AZ = 63,
        TYPE_MEAS_MAX = 64,
        TYPE_INVALID = 255
    }

    public enum e_MEASURE_UNIT : byte
    {
        UNIT_ppm = 0,
        /// <summary>
        /// Using UNIT_perc in code raises an obsolete warning, but value 1 stays defined, so
        /// casting 1 still yields this member.
        /// </summary>
        [Obsolete("O2 usa UNIT_percVol")]
        UNIT_perc = 1,
        UNIT_percLel = 2,
        UNIT_percVol = 3,
        UNIT_mg_m3 = 4,
        UNIT_umol = 5,
        UNIT_mol = 6,
        UNIT_mV = 7,
        UNIT_uA = 8,
        UNIT_mA = 9,
        UNIT_oF = 10,
        UNIT_oC = 11,
        UNIT_number = 12,
        UNIT_MAX = 13,
        UNIT_INVALID = 255
    }

    /// <summary>
    /// Models 0–15 with no *_MAX member; only 255 is reserved as invalid.
    /// </summary>
    public enum e_MODEL : byte
    {
        MODEL_PM201 = 0,
        MODEL_PM202 = 1,
        MODEL_PM203 = 2,
        MODEL_PM204 = 3,
        MODEL_PM205 = 4,
        MODEL_PM206 = 5,
        MODEL_PM207 = 6,
        MODEL_PM208 = 7,
        MODEL_PM401 = 8,
        MODEL_PM402 = 9,
        MODEL_PM403 = 10,
        MODEL_PM404 = 11,
        MODEL_PM405 = 12,
        MODEL_PM406 = 13,
        MODEL_PM407 = 14,
        MODEL_PM408 = 15,
        MODEL_INVALID = 255
    }

    /// <summary>
    /// Int-based with implicit values 0 to 3 in declaration order, so reordering or inserting
    /// members changes the numbers.
    /// </summary>
    public enum e_PMLicense
    {
        User,
        Maintenance,
        AuthorizedServiceCenter,
        ZZZ992
    }

    public enum e_POINT : byte
    {
        POINT_ZERO = 0,
        POINT_SPAN = 1,
        POINT_MAX = 2
    }

    public enum e_RTC_DATE : byte
    {
        RTC_EU = 0,
        RTC_USA = 1
    }

    public enum e_RTC_DAY : byte
    {
        RTC_YEAR = 0,
        RTC_DAY = 1
    }

    /// <summary>
    /// Saturday is 0 and Friday 6, so the week starts on Saturday here; there is no member for 7
    /// and no invalid marker.
    /// </summary>
    public enum e_RTC_DAY_NAME : byte
    {
        RTC_SA = 0,
        RTC_SU = 1,
        RTC_MO = 2,
        RTC_TU = 3,
        RTC_WE = 4,
        RTC_TH = 5,
        RTC_FR = 6
    }


}
