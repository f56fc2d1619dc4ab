/*
 * Declares the K6 alarm kinds and six sensor gas slots. The names repeat K2's, but the values
 * differ: ALARM_PdiffInt is 9 here and 11 in K2.
 */
namespace EllaLio.Core.K6.Data.Analyzer;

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
    ALARM_PdiffInt,
    ALARM_PlowInt,
    ALARM_PlowExt,
    ALARM_T1,
    ALARM_T2,
    ALARM_NH3,
    ALARM_H2,
    ALARM_TYPE_MAX,
    ALARM_LAST = ALARM_TYPE_MAX,
};
public enum SENS_GAS_ENUM
{
    SENS_GAS_1,
    SENS_GAS_2,
    SENS_GAS_3,
    SENS_GAS_4,
    SENS_GAS_5,
    SENS_GAS_6,
    SENS_GAS_MAX,
    SENS_GAS_SIZE = 16
};
