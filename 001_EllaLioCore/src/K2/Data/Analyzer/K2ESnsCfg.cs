/*
 * Declares the K2 alarm kinds and sensor gas slots as int enums numbered implicitly from zero, so
 * inserting a member shifts the value of every member after it.
 */
namespace EllaLio.Core.K2.Data.Analyzer;

public enum ALARM_TYPE_ENUM
{
    ALARM_EMPTY,
    ALARM_O2,
    ALARM_CO,
    ALARM_NO,
    ALARM_NO2,
    ALARM_SO2,
    ALARM_CxHy,
    ALARM_H2S,
    ALARM_CO2IR,
    ALARM_COIR,
    ALARM_HCIR,
    ALARM_PdiffInt,
    ALARM_PlowExt,
    ALARM_T1,
    ALARM_T2,
    ALARM_NH3,
    ALARM_H2,
    ALARM_FLOW_RATE,
    ALARM_AZ_RUN,
    ALARM_NUM_6_7_8_9,
    ALARM_NUM_6_7_8_9_INV,
    /// <summary>
    /// ALARM_TYPE_MAX is 21. The three on/off names after it repeat the values 18, 19 and 20 rather
    /// than counting on past 21.
    /// </summary>
    ALARM_TYPE_MAX,
    /// <summary>
    /// The on/off alarm kinds (no threshold, no unit): autozero error and the smoke-number alarms.
    /// </summary>
    ALARM_TYPE_ONOFF_ERROR = ALARM_AZ_RUN,
    ALARM_TYPE_ONOFF_SMOKE = ALARM_NUM_6_7_8_9,
    ALARM_TYPE_ONOFF_COMBUSTION = ALARM_NUM_6_7_8_9_INV,
};



public enum SENS_GAS_ENUM
{
    SENS_GAS_1,
    SENS_GAS_2,
    SENS_GAS_3,
    SENS_GAS_4,
    SENS_GAS_5,
    SENS_GAS_6,
    SENS_GAS_7,
    SENS_GAS_8,
    SENS_GAS_9,
    SENS_GAS_NDIR_CO2,
    SENS_GAS_NDIR_CO,
    SENS_GAS_NDIR_HC,
    SENS_GAS_MAX,
    /// <summary>
    /// SENS_GAS_SIZE is fixed at 16, while SENS_GAS_MAX counts the 12 slots above it, so the two
    /// cannot stand in for each other as bounds.
    /// </summary>
    SENS_GAS_SIZE = 16
};
