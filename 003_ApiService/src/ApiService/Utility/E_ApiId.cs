/*
 * Assigns a numeric id to each data item the API handles, and gives each one a string form through
 * EnumMember, so serializers that honor that attribute write the number as text, such as "4008"
 * for Beagle_Temperature. Except Timestamp, whose string is "timestamp", each Value string is the
 * decimal of its own constant, so the string and numeric forms of an id stay interchangeable. Ids
 * are grouped in ranges per device family, which the section comments tie to e_DevId values: 20 to
 * 160 shared items, 1000s thermostat, then 2000s, 3000s and 4000s, and 5000s and 6000s for the GFW
 * regulator.
 */
using System.Runtime.Serialization;

namespace ApiService.Utility
{
    /// <summary>
    /// Backed by uint, so ids are never negative. Every constant has an explicit value, so moving a
    /// line changes no id, but Enum.GetValues lists members by value, not by declaration order.
    /// </summary>
    public enum e_ApiId : uint
    {
        // Common across devices.
        [EnumMember(Value = "timestamp")] Timestamp = 0,

        // Reserved to Thermo/Analyzer.
        [EnumMember(Value = "20")] Temperature = 20,
        /// <summary>
        /// Values between listed ids, such as 21 to 51 here, are unassigned. Casting an arbitrary
        /// uint to this type still succeeds, so a received id needs Enum.IsDefined or a switch
        /// default to catch it.
        /// </summary>
        [EnumMember(Value = "52")] OnOff = 52,
        [EnumMember(Value = "53")] SummerWinter = 53,
        [EnumMember(Value = "56")] SetPointCurrent = 56,
        [EnumMember(Value = "57")] Timezone = 57,
        [EnumMember(Value = "58")] Functioning = 58,
        [EnumMember(Value = "59")] SetpointWarmDefrost = 59,
        [EnumMember(Value = "64")] SetpointManual = 64,
        [EnumMember(Value = "65")] SetpointWarmComfort = 65,
        [EnumMember(Value = "66")] SetpointWarmEconomy = 66,
        [EnumMember(Value = "67")] SetpointWarmMiddle = 67,
        /// <summary>
        /// The cool setpoints sit at 148 to 150 rather than next to the warm ones at 64 to 67, and
        /// there is no cool counterpart of SetpointWarmDefrost.
        /// </summary>
        [EnumMember(Value = "148")] SetpointCoolComfort = 148,
        [EnumMember(Value = "149")] SetpointCoolEconomy = 149,
        [EnumMember(Value = "150")] SetpointCoolMiddle = 150,
        [EnumMember(Value = "151")] Esp32FwUpdate = 151,
        [EnumMember(Value = "152")] Language = 152,
        [EnumMember(Value = "153")] ThermoFwUpdate = 153,
        [EnumMember(Value = "154")] DiagnosticCommand = 154,
        /// <summary>
        /// The member name stands as written. Serializers that honor EnumMember write "155", while
        /// Enum.Parse and ToString use the member name, so renaming it changes only the name-based
        /// form.
        /// </summary>
        [EnumMember(Value = "155")] ProtocolVerion = 155,
        /// <summary>
        /// Each family has its own last-command id: 156 here, and 2006, 3006, 3217, 4011 and 6075
        /// below, with the Devid 2 section holding two of them.
        /// </summary>
        [EnumMember(Value = "156")] LastCommandId = 156,

        // Reserved to Gas Analyzer.
        [EnumMember(Value = "160")] Flags = 160,

        // Reserved to Thermo.
        [EnumMember(Value = "1000")] ScheduleSummer = 1000,
        [EnumMember(Value = "1001")] ScheduleWinter = 1001,
        [EnumMember(Value = "1002")] Boost = 1002,
        [EnumMember(Value = "1003")] ViewParams = 1003,
        [EnumMember(Value = "1004")] ThermoParams = 1004,

        // Devid = 1, GG0315.
        [EnumMember(Value = "2001")] SW_Timezone = 2001,
        /// <summary>
        /// Timezone is likewise repeated per family: 57, 2001, 3001, 4001 and 6001.
        /// </summary>
        [EnumMember(Value = "2002")] SW_Status = 2002,
        [EnumMember(Value = "2003")] SW_Schedule = 2003,
        [EnumMember(Value = "2004")] SW_DeviceParams = 2004,
        [EnumMember(Value = "2005")] SW_Esp32FwVer = 2005,
        [EnumMember(Value = "2006")] SW_LastCommandId = 2006,

        // Devid = 2, DTD THERMO.
        [EnumMember(Value = "3100")] GG_SetPointCurrent = 3100,
        /// <summary>
        /// The Devid 2 section splits into a 3100 block (3100 to 3104), a 3200 block (3201 to 3217)
        /// and a 3000 block (3001 to 3008) that is declared last.
        /// </summary>
        [EnumMember(Value = "3101")] GG_Temperature = 3101,
        [EnumMember(Value = "3102")] GG_Flags = 3102,
        [EnumMember(Value = "3103")] GG_RSSI_LQI = 3103,
        [EnumMember(Value = "3104")] GG_OutProporzionale = 3104,
        [EnumMember(Value = "3201")] GG_OnOff = 3201,
        [EnumMember(Value = "3202")] GG_Functioning = 3202,
        [EnumMember(Value = "3203")] GG_SummerWinter = 3203,
        [EnumMember(Value = "3204")] GG_SetpointWarmDefrost = 3204,
        [EnumMember(Value = "3205")] GG_SetpointWarmComfort = 3205,
        [EnumMember(Value = "3206")] GG_SetpointWarmEconomy = 3206,
        [EnumMember(Value = "3207")] GG_SetpointWarmManual = 3207,
        [EnumMember(Value = "3208")] GG_SetpointCoolComfort = 3208,
        [EnumMember(Value = "3209")] GG_SetpointCoolEconomy = 3209,
        [EnumMember(Value = "3210")] GG_SetpointCoolManual = 3210,
        [EnumMember(Value = "3211")] GG_ScheduleWinter = 3211,
        [EnumMember(Value = "3212")] GG_ScheduleSummer = 3212,
        [EnumMember(Value = "3213")] GG_Boost = 3213,
        [EnumMember(Value = "3214")] GG_TxInterval = 3214,
        [EnumMember(Value = "3215")] GG_Params = 3215,
        [EnumMember(Value = "3216")] GG_FwVer = 3216,
        [EnumMember(Value = "3217")] GG_LastCommandId = 3217,
        /// <summary>
        /// Declared after 3217 but valued 3001, so any listing by value, such as Enum.GetValues,
        /// puts this block ahead of 3100.
        /// </summary>
        [EnumMember(Value = "3001")] GG_GTimezone = 3001,
        [EnumMember(Value = "3002")] GG_G_Esp32_FwVer = 3002,
        [EnumMember(Value = "3003")] GG_G_GG_FwVer = 3003,
        [EnumMember(Value = "3004")] GG_G_DTD_FwVer = 3004,
        [EnumMember(Value = "3005")] GG_G_DRR_FwVer = 3005,
        [EnumMember(Value = "3006")] GG_GLastCommandId = 3006,
        [EnumMember(Value = "3007")] GG_GActiveDTDs = 3007,
        [EnumMember(Value = "3008")] GG_GVersionStruct = 3008,


        // Devid = 6, GDMBX1R_BEAGLE.
        [EnumMember(Value = "4001")] Beagle_Timezone = 4001,
        /// <summary>
        /// Unlike the Devid 2 section, the Beagle ids run without gaps from 4001 to 4011.
        /// </summary>
        [EnumMember(Value = "4002")] Beagle_Status = 4002,
        [EnumMember(Value = "4003")] Beagle_Alarm = 4003,
        [EnumMember(Value = "4004")] Beagle_ReleActive = 4004,
        [EnumMember(Value = "4005")] Beagle_ReleStatus = 4005,
        [EnumMember(Value = "4006")] Beagle_Gs1MacAdd = 4006,
        [EnumMember(Value = "4007")] Beagle_Gs2MacAdd = 4007,
        [EnumMember(Value = "4008")] Beagle_Temperature = 4008,
        [EnumMember(Value = "4009")] Beagle_Humidity = 4009,
        [EnumMember(Value = "4010")] Beagle_Esp32FwVer = 4010,
        [EnumMember(Value = "4011")] Beagle_LastCommandId = 4011,

        // Devid = 9, GFW01XZ_REGULATOR.
        [EnumMember(Value = "5000")] GFW_Meas_RSSI = 5000,
        /// <summary>
        /// The GFW measure ids 5000 to 5005 are separate from the GFW parameter ids at 6001 and up.
        /// So GFW_Meas_Version (5005) and GFW_Par_Version (6002) are different items.
        /// </summary>
        [EnumMember(Value = "5001")] GFW_Meas_SetPointCurr = 5001,
        [EnumMember(Value = "5002")] GFW_Meas_Temperature = 5002,
        [EnumMember(Value = "5003")] GFW_Meas_TWater = 5003,
        [EnumMember(Value = "5004")] GFW_Meas_OutputState = 5004,
        [EnumMember(Value = "5005")] GFW_Meas_Version = 5005,
        /// <summary>
        /// Names another version's callers give the output state measure (its bits are the
        /// outputs: cooling, heating...).
        /// </summary>
        GFW_Meas_Update_1 = GFW_Meas_OutputState,
        /// <summary>
        /// A second alias of GFW_Meas_OutputState (5004), with no EnumMember of its own. It
        /// compares equal to both other names, a switch cannot carry case labels for more than one
        /// of them, and the name ToString returns for 5004 should not be relied on.
        /// </summary>
        GFW_Meas_DigOut = GFW_Meas_OutputState,
        /// <summary>
        /// The parameter ids run without gaps from 6001 to 6079.
        /// </summary>
        [EnumMember(Value = "6001")] GFW_Par_Timezone = 6001,
        [EnumMember(Value = "6002")] GFW_Par_Version = 6002,
        [EnumMember(Value = "6003")] GFW_Par_RSSI = 6003,
        [EnumMember(Value = "6004")] GFW_Par_FwEsp32Version = 6004,
        [EnumMember(Value = "6005")] GFW_Par_IdCliente = 6005,
        [EnumMember(Value = "6006")] GFW_Par_SetpointCurrent = 6006,
        [EnumMember(Value = "6007")] GFW_Par_FanSetActual = 6007,
        /// <summary>
        /// Each probe reading is followed by its status id one higher: 6008/6009, 6010/6011,
        /// 6012/6013, 6014/6015, 6016/6017 and 6018/6019.
        /// </summary>
        [EnumMember(Value = "6008")] GFW_Par_TWater = 6008,
        [EnumMember(Value = "6009")] GFW_Par_TWaterStatus = 6009,
        [EnumMember(Value = "6010")] GFW_Par_TAmb = 6010,
        [EnumMember(Value = "6011")] GFW_Par_TAmbStatus = 6011,
        [EnumMember(Value = "6012")] GFW_Par_TInt = 6012,
        [EnumMember(Value = "6013")] GFW_Par_TIntStatus = 6013,
        [EnumMember(Value = "6014")] GFW_Par_TExt = 6014,
        [EnumMember(Value = "6015")] GFW_Par_TExtStatus = 6015,
        [EnumMember(Value = "6016")] GFW_Par_TSpare1 = 6016,
        [EnumMember(Value = "6017")] GFW_Par_TSpare1Status = 6017,
        [EnumMember(Value = "6018")] GFW_Par_TSpare2 = 6018,
        [EnumMember(Value = "6019")] GFW_Par_TSpare2Status = 6019,
        [EnumMember(Value = "6020")] GFW_Par_InputStatus = 6020,
        [EnumMember(Value = "6021")] GFW_Par_RelaysStatus = 6021,
        [EnumMember(Value = "6022")] GFW_Par_FanSpeedActualAC = 6022,
        [EnumMember(Value = "6023")] GFW_Par_ValveState = 6023,
        [EnumMember(Value = "6024")] GFW_Par_ElHeaterState = 6024,
        [EnumMember(Value = "6025")] GFW_Par_AnalogOutCool = 6025,
        [EnumMember(Value = "6026")] GFW_Par_AnalogOutHeat = 6026,
        [EnumMember(Value = "6027")] GFW_Par_AnalogOutFan = 6027,
        [EnumMember(Value = "6028")] GFW_Par_FanSpeedIcon = 6028,
        [EnumMember(Value = "6029")] GFW_Par_OutputIcons = 6029,
        [EnumMember(Value = "6030")] GFW_Par_AlarmIcons = 6030,
        [EnumMember(Value = "6031")] GFW_Par_ModeTimeprog = 6031,
        [EnumMember(Value = "6032")] GFW_Par_ModeActual = 6032,
        [EnumMember(Value = "6033")] GFW_Par_HCActual = 6033,
        [EnumMember(Value = "6034")] GFW_Par_RegulationFlags = 6034,
        [EnumMember(Value = "6035")] GFW_Par_ValveRegType = 6035,
        [EnumMember(Value = "6036")] GFW_Par_FanRegType = 6036,
        [EnumMember(Value = "6037")] GFW_Par_Uptime = 6037,
        [EnumMember(Value = "6038")] GFW_Par_WifiStatus = 6038,
        [EnumMember(Value = "6039")] GFW_Par_BluetoothStatus = 6039,
        [EnumMember(Value = "6040")] GFW_Par_ModeTime = 6040,
        [EnumMember(Value = "6041")] GFW_Par_HCMaster = 6041,
        [EnumMember(Value = "6042")] GFW_Par_ModeOnOff = 6042,
        [EnumMember(Value = "6043")] GFW_Par_ModeManAuto = 6043,
        [EnumMember(Value = "6044")] GFW_Par_ModeManual = 6044,
        /// <summary>
        /// The setpoint ids come in fours, always ordered ComfortH, EconomyH, ComfortC, EconomyC:
        /// global 6045 to 6048, user 6049 to 6052, delta 6053 to 6056. The fan-set ids from 6057
        /// repeat the same order for global and user.
        /// </summary>
        [EnumMember(Value = "6045")] GFW_Par_SpGlobalComfortH = 6045,
        [EnumMember(Value = "6046")] GFW_Par_SpGlobalEconomyH = 6046,
        [EnumMember(Value = "6047")] GFW_Par_SpGlobalComfortC = 6047,
        [EnumMember(Value = "6048")] GFW_Par_SpGlobalEconomyC = 6048,
        [EnumMember(Value = "6049")] GFW_Par_SpUserComfortH = 6049,
        [EnumMember(Value = "6050")] GFW_Par_SpUserEconomyH = 6050,
        [EnumMember(Value = "6051")] GFW_Par_SpUserComfortC = 6051,
        [EnumMember(Value = "6052")] GFW_Par_SpUserEconomyC = 6052,
        [EnumMember(Value = "6053")] GFW_Par_SpDeltaComfortH = 6053,
        [EnumMember(Value = "6054")] GFW_Par_SpDeltaEconomyH = 6054,
        [EnumMember(Value = "6055")] GFW_Par_SpDeltaComfortC = 6055,
        [EnumMember(Value = "6056")] GFW_Par_SpDeltaEconomyC = 6056,
        [EnumMember(Value = "6057")] GFW_Par_FanSetGlobalComfortH = 6057,
        [EnumMember(Value = "6058")] GFW_Par_FanSetGlobalEconomyH = 6058,
        [EnumMember(Value = "6059")] GFW_Par_FanSetGlobalComfortC = 6059,
        [EnumMember(Value = "6060")] GFW_Par_FanSetGlobalEconomyC = 6060,
        [EnumMember(Value = "6061")] GFW_Par_FanSetUserComfortH = 6061,
        [EnumMember(Value = "6062")] GFW_Par_FanSetUserEconomyH = 6062,
        [EnumMember(Value = "6063")] GFW_Par_FanSetUserComfortC = 6063,
        [EnumMember(Value = "6064")] GFW_Par_FanSetUserEconomyC = 6064,
        [EnumMember(Value = "6065")] GFW_Par_DisplayMode = 6065,
        [EnumMember(Value = "6066")] GFW_Par_KeyLock = 6066,
        [EnumMember(Value = "6067")] GFW_Par_ParameterShow = 6067,
        [EnumMember(Value = "6068")] GFW_Par_Time12_24h = 6068,
        [EnumMember(Value = "6069")] GFW_Par_TimeprogH = 6069,
        [EnumMember(Value = "6070")] GFW_Par_TimeprogC = 6070,
        [EnumMember(Value = "6071")] GFW_Par_ParameterU = 6071,
        [EnumMember(Value = "6072")] GFW_Par_ParameterP = 6072,
        [EnumMember(Value = "6073")] GFW_Par_ParameterC = 6073,
        [EnumMember(Value = "6074")] GFW_Par_ParameterM = 6074,
        [EnumMember(Value = "6075")] GFW_Par_LastCommandId = 6075,
        [EnumMember(Value = "6076")] GFW_Par_OutputsAlarms = 6076,
        [EnumMember(Value = "6077")] GFW_Par_DiagnosticCommands = 6077,
        [EnumMember(Value = "6078")] GFW_Par_First_Day_of_Week = 6078,
        /// <summary>
        /// This is the highest id, so the next value that keeps the block contiguous is 6080.
        /// </summary>
        [EnumMember(Value = "6079")] GFW_Par_SetConfigPar = 6079,
    }
}
