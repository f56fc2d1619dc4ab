/*
 * Turns measurement, alarm and analysis identifiers into the unit labels, unit choices and report
 * items used for K6 data. F24GetMUGas picks a string array of unit names from DataStructs and an
 * index taken from the passed configuration, then returns one label or a translated placeholder.
 * GetMUsByAlarm builds the list of selectable units, with translations, for an alarm type, and
 * AlarmGasType maps a measurement type onto such an alarm type. Analysis2Report converts analysis
 * items into report items one to one and throws for unmapped values; Analysis2Reports depends on
 * that exception to log and drop those values.
 */
using System;
using System.Collections.Generic;

using MITEVEX.Lang;
using MITEVEX.Lang.Core;
using MITEVEX.Utility.Core;

using EllaLio.Core.Data.Analyzer;
using EllaLio.Core.Report;


namespace EllaLio.Core.K6.Data.Analyzer
{
    /// <summary>
    /// Holds no fields, so each result depends only on the arguments, the configuration object
    /// passed in and the static tables in DataStructs.
    /// </summary>
    public static class K6DataStructsFunctions
    {
        /// <summary>
        /// Returns the unit label for a measurement type. For concentration types, ppm set to true
        /// leaves idxU at 0, so the first label of the list is returned and the configured unit is
        /// ignored. Temperature, pressure and velocity always use the configured unit whatever ppm
        /// is. Any type with no list, an index outside the list, or an exception gives the
        /// placeholder instead.
        /// </summary>
        public static string F24GetMUGas(MEAS_TYPE_ENUM type, Configuration5 cfg5, bool ppm)
        {
            // Placeholder label that stays the result unless a list is chosen and the index falls
            // inside it.
            string retString = LanguageManager.Instance.GetTranslation("0239"); //four minus signs
            // Starts at 0, which is the index every concentration branch uses when ppm is true.
            int idxU = 0;
            // Stays null for types without a unit list; the final check then leaves the
            // placeholder in place.
            string[] muList = null;

            // Reading cfg5 throws if it is null, and the K6Configuration5 casts throw if it is
            // another subtype. Either exception is raised before muList is assigned, so the empty
            // catch ends with the placeholder. Example: a null cfg5 with TYPE_T_RTD returns the
            // placeholder, but a null cfg5 with TYPE_CO and ppm true never reads cfg5 and returns
            // MU_CO_CONCENTRATION[0].
            try{
                switch (type)
                {
                    case MEAS_TYPE_ENUM.TYPE_O2:
                        idxU = 0; // This is %, 0 is fixed index from enum
                        muList = DataStructs.MU_O2_CONCENTRATION;
                        break;
                    case MEAS_TYPE_ENUM.TYPE_T_NTC:
                    case MEAS_TYPE_ENUM.TYPE_T_RTD:
                    case MEAS_TYPE_ENUM.TYPE_T_TcK:
                    case MEAS_TYPE_ENUM.TYPE_T_TcT:
                    case MEAS_TYPE_ENUM.TYPE_T_BOILER:
                        // The configured temperature unit enum is used directly as the array
                        // index, so its numeric values must line up with the order of
                        // MU_TEMPERATURE.
                        idxU = (int)cfg5.UnitT;
                        muList = DataStructs.MU_TEMPERATURE;
                        break;
                    case MEAS_TYPE_ENUM.TYPE_CO:
                    case MEAS_TYPE_ENUM.TYPE_CO_DIL:
                    case MEAS_TYPE_ENUM.TYPE_CO_LOW:
                    case MEAS_TYPE_ENUM.TYPE_CO_LOW_DIL:
                    case MEAS_TYPE_ENUM.TYPE_CO_20000:
                    case MEAS_TYPE_ENUM.TYPE_CO_20000_DIL:
                    case MEAS_TYPE_ENUM.TYPE_CO_100000:
                    case MEAS_TYPE_ENUM.TYPE_CO_AUTO:
                        // Each gas branch follows the same pattern: the configured unit is read
                        // only outside ppm mode, and the list is assigned in both modes.
                        if (!ppm)
                        {
                            idxU = (int)cfg5.UnitCO;
                        }
                        muList = DataStructs.MU_CO_CONCENTRATION;
                        break;
                    case MEAS_TYPE_ENUM.TYPE_CO2IR_20:      // tady délky cest 30 a 50 jsou vedle sebe - v jednom řádku // move from 29 to 30
                    case MEAS_TYPE_ENUM.TYPE_CO2IR_50:
                        if (!ppm)
                        {
                            // Here the index comes from GetNormalizedIndex with the constant 30
                            // and the configured CO2IR unit, not from a plain cast; the range
                            // check at the end still guards whatever it returns.
                            idxU = Configuration5.GetNormalizedIndex(30, (byte)cfg5.UnitCO2IR); // jen pokud si zapamatuji, že jsou vedle sebe i v konfiguraci 
                        }
                        muList = DataStructs.MU_CO2IR_CONCENTRATION;
                        break;
                    // All NO, NO2 and NOx variants share the UnitNOx setting and the
                    // MU_NO_CONCENTRATION list.
                    case MEAS_TYPE_ENUM.TYPE_NO:      // tady délky cest 30 a 50 jsou vedle sebe - v jednom řádku
                    case MEAS_TYPE_ENUM.TYPE_NO_LOW:
                    case MEAS_TYPE_ENUM.TYPE_NO2:      // tady délky cest 30 a 50 jsou vedle sebe - v jednom řádku
                    case MEAS_TYPE_ENUM.TYPE_NO2_LOW:
                    case MEAS_TYPE_ENUM.TYPE_NOx_CALC:
                    case MEAS_TYPE_ENUM.TYPE_NOx_CALC_LOW:
                    case MEAS_TYPE_ENUM.TYPE_NOx_TRUE:
                    case MEAS_TYPE_ENUM.TYPE_NOx_TRUE_LOW:
                        if (!ppm)
                        {
                            idxU = (int)cfg5.UnitNOx;
                        }
                        muList = DataStructs.MU_NO_CONCENTRATION;
                        break;
                    case MEAS_TYPE_ENUM.TYPE_SO2:
                    case MEAS_TYPE_ENUM.TYPE_SO2_LOW:
                    case MEAS_TYPE_ENUM.TYPE_SO2_200_LOW:
                        if (!ppm)
                        {
                            idxU = (int)cfg5.UnitSO2;
                        }
                        
                        muList = DataStructs.MU_SO_CONCENTRATION;
                        break;
                    case MEAS_TYPE_ENUM.TYPE_CxHy:
                    case MEAS_TYPE_ENUM.TYPE_CH4IR_PEL: // delky cest 25 a 37 jsou v jednom radku muListu
                        if (!ppm)
                        {
                            // CxHy and CH4IR_PEL go through GetNormalizedIndex with the constant
                            // 29 and the configured CxHy unit.
                            idxU = Configuration5.GetNormalizedIndex(29, (byte)cfg5.UnitCxHy);
                        }
                        muList = DataStructs.MU_CxHy_CONCENTRATION;
                        break;
                    case MEAS_TYPE_ENUM.TYPE_P_HIGH:
                    case MEAS_TYPE_ENUM.TYPE_P_LOW_INT:
                    case MEAS_TYPE_ENUM.TYPE_P_LOW_EXT:
                        idxU = (int)cfg5.UnitP;
                        muList = DataStructs.MU_PRESSURE;
                        break;
                    case MEAS_TYPE_ENUM.TYPE_VELOCITY_GAS:
                        // Velocity takes its index from PitotUnit rather than from a gas unit
                        // setting.
                        idxU = (int)cfg5.PitotUnit;
                        muList = DataStructs.MU_VELOCITY;
                        break;
                    case MEAS_TYPE_ENUM.TYPE_Iion:
                        // Ionisation current has a single fixed label at index 0.
                        idxU = 0;
                        muList = DataStructs.MU_I_ION;
                        break;
                    case MEAS_TYPE_ENUM.TYPE_H2S_LOW:
                    case MEAS_TYPE_ENUM.TYPE_H2S:
                        if (!ppm)
                        {
                            idxU = (int)cfg5.UnitH2S;
                        }
                        muList = DataStructs.MU_H2S_CONCENTRATION;
                        break;
                    case MEAS_TYPE_ENUM.TYPE_COIR:
                        if (!ppm)
                        {
                            // This needs cfg5 to be a K6Configuration5, because UnitCOIR is read
                            // only through that type; any other subtype makes the cast throw and
                            // the placeholder is returned.
                            idxU = (int)((K6Configuration5)cfg5).UnitCOIR;
                        }
                        muList = DataStructs.MU_COIR_CONCENTRATION;
                        break;
                    case MEAS_TYPE_ENUM.TYPE_HCIR:      // delky cest 25 a 37 jsou v jednom radku
                        if (!ppm)
                        {
                            // Also needs K6Configuration5. It normalises UnitCH4IR with the
                            // constant 37, although this case is TYPE_HCIR.
                            idxU = Configuration5.GetNormalizedIndex(37, (byte)((K6Configuration5)cfg5).UnitCH4IR);
                        }
                        muList = DataStructs.MU_HCIR_CONCENTRATION;
                        break;
                    case MEAS_TYPE_ENUM.TYPE_NH3:
                    case MEAS_TYPE_ENUM.TYPE_NH3_LOW:
                        if (!ppm)
                        {
                            idxU = (int)cfg5.UnitNH3;
                        }
                        muList = DataStructs.MU_NH3_CONCENTRATION;
                        break;
                    case MEAS_TYPE_ENUM.TYPE_H2:     // delky cest 20 a 30 jsou v jednom radku
                    case MEAS_TYPE_ENUM.TYPE_H2_LOW:
                    case MEAS_TYPE_ENUM.TYPE_H2_HIGH:
                        if (!ppm)
                        {
                            idxU = (int)cfg5.UnitH2;
                        }
                        muList = DataStructs.MU_H2_CONCENTRATION;
                        break;
                    case MEAS_TYPE_ENUM.TYPE_DUMMY:
                        // Sets the same placeholder again; muList stays null, so the final check
                        // leaves this label.
                        retString = LanguageManager.Instance.GetTranslation("0239"); //four minus signs
                        break;
                    // These types are named only to select no list. They end with the placeholder,
                    // as does any type that no case matches.
                    case MEAS_TYPE_ENUM.TYPE_SENS_I:
                    case MEAS_TYPE_ENUM.TYPE_SENS_V:
                    case MEAS_TYPE_ENUM.TYPE_FLOW_RATE:
                    case MEAS_TYPE_ENUM.TYPE_SNIFFER:
                    case MEAS_TYPE_ENUM.TYPE_SENS_CNC:
                    case MEAS_TYPE_ENUM.TYPE_CO2IR_LUM:
                    case MEAS_TYPE_ENUM.TYPE_CO_EXT:
                        break;
                }
            }catch{}
            
            // Both bounds are checked, because a configured enum value can cast to a negative int
            // or run past the list. Example: idxU 5 with a three-entry list keeps the placeholder.
            if( (muList != null)&&((idxU >= 0)&&(idxU < muList.Length))) { retString = muList[idxU]; }

            return retString;
        }

        /// <summary>
        /// Converts enum typeb value to proper alarm enum type
        /// Default getter to return full scope of possible measurements
        /// For particular class use specific method instead
        /// </summary>
        /// <param name="typeb"></param>
        /// <returns></returns>
        public static List<EnumTrans<byte>> GetMUsByAlarm(byte typeb)
        {
            // Any byte is accepted. A value that matches no alarm member falls to the default case
            // and gives an empty list.
            ALARM_TYPE_ENUM alarmType = (ALARM_TYPE_ENUM)typeb;
            // A new list is built on every call and never null, so callers can enumerate it
            // without a check.
            List<EnumTrans<byte>> list = new List<EnumTrans<byte>>();

            switch (alarmType)
            {
                case ALARM_TYPE_ENUM.ALARM_O2:
                    // Each entry pairs the unit enum's numeric value, cast to byte, with its
                    // translated name. The source is the *_U enum array, not the string array that
                    // F24GetMUGas indexes.
                    foreach (UNIT_GAS_ENUM M in DataStructs.MU_O2_CONCENTRATION_U)
                    {
                        list.Add(new EnumTrans<byte>() { Enum = (byte)M, Trans = ReportStringsManager.GetMUTrans(M) });
                    }
                    break;
                // CO, NO, NO2 and SO2 alarms all offer the CO unit set. For NO and SO2 this is not
                // the MU_NO or MU_SO list that F24GetMUGas uses for the same gases.
                case ALARM_TYPE_ENUM.ALARM_CO:
                case ALARM_TYPE_ENUM.ALARM_NO:
                case ALARM_TYPE_ENUM.ALARM_NO2:
                case ALARM_TYPE_ENUM.ALARM_SO2:
                    foreach (UNIT_GAS_ENUM M in DataStructs.MU_CO_CONCENTRATION_U)
                    {
                        list.Add(new EnumTrans<byte>() { Enum = (byte)M, Trans = ReportStringsManager.GetMUTrans(M) });
                    }
                    break;
                case ALARM_TYPE_ENUM.ALARM_CxHy:
                    foreach (UNIT_GAS_ENUM M in DataStructs.MU_CxHy_CONCENTRATION_U)
                    {
                        list.Add(new EnumTrans<byte>() { Enum = (byte)M, Trans = ReportStringsManager.GetMUTrans(M) });
                    }
                    break;
                case ALARM_TYPE_ENUM.ALARM_H2S:
                    foreach (UNIT_GAS_ENUM M in DataStructs.MU_H2S_CONCENTRATION_U)
                    {
                        list.Add(new EnumTrans<byte>() { Enum = (byte)M, Trans = ReportStringsManager.GetMUTrans(M) });
                    }
                    break;
                case ALARM_TYPE_ENUM.ALARM_CO2IR:
                    foreach (UNIT_GAS_ENUM M in DataStructs.MU_CO2IR_CONCENTRATION_U)
                    {
                        list.Add(new EnumTrans<byte>() { Enum = (byte)M, Trans = ReportStringsManager.GetMUTrans(M) });
                    }
                    break;
                case ALARM_TYPE_ENUM.ALARM_NH3:
                    foreach (UNIT_GAS_ENUM M in DataStructs.MU_NH3_CONCENTRATION_U)
                    {
                        list.Add(new EnumTrans<byte>() { Enum = (byte)M, Trans = ReportStringsManager.GetMUTrans(M) });
                    }
                    break;
                case ALARM_TYPE_ENUM.ALARM_H2:
                    foreach (UNIT_GAS_ENUM M in DataStructs.MU_H2_CONCENTRATION_U)
                    {
                        list.Add(new EnumTrans<byte>() { Enum = (byte)M, Trans = ReportStringsManager.GetMUTrans(M) });
                    }
                    break;
                // Pressure alarms enumerate UNIT_PRESS_ENUM values, so the byte in each entry
                // comes from the pressure unit enum, not from the gas unit enum.
                case ALARM_TYPE_ENUM.ALARM_PdiffInt:
                case ALARM_TYPE_ENUM.ALARM_PlowExt:
                    foreach (UNIT_PRESS_ENUM M in DataStructs.MU_PRESSURE_U)
                    {
                        list.Add(new EnumTrans<byte>() { Enum = (byte)M, Trans = ReportStringsManager.GetMUTrans(M) });
                    }
                    break;
                // Both temperature alarms share one temperature unit list.
                case ALARM_TYPE_ENUM.ALARM_T1:
                case ALARM_TYPE_ENUM.ALARM_T2:
                    foreach (UNIT_TEMP_ENUM M in DataStructs.MU_TEMPERATURE_U)
                    {
                        list.Add(new EnumTrans<byte>() { Enum = (byte)M, Trans = ReportStringsManager.GetMUTrans(M) });
                    }
                    break;
                // No units are added for an empty alarm or an unknown value, so the list comes
                // back empty.
                case ALARM_TYPE_ENUM.ALARM_EMPTY:
                default:
                    break;
            }

            return list;
        }

        /// <summary>
        /// Maps a measurement type onto its alarm category and covers fewer types than F24GetMUGas.
        /// The dilution and AUTO CO variants, NOx, COIR and HCIR all fall to ALARM_EMPTY, and
        /// TYPE_CO2IR_LUM maps to ALARM_CO2IR even though F24GetMUGas gives it no unit. Example:
        /// TYPE_CO_DIL gives ALARM_EMPTY, which GetMUsByAlarm turns into an empty list when it
        /// receives it as a byte.
        /// </summary>
        public static ALARM_TYPE_ENUM AlarmGasType(MEAS_TYPE_ENUM gas)
        {
            // Never stays unset: the default branch assigns this same value for any unmatched
            // type.
            ALARM_TYPE_ENUM retAlarmType = ALARM_TYPE_ENUM.ALARM_EMPTY;
            switch (gas)
            {
                case MEAS_TYPE_ENUM.TYPE_O2:
                    retAlarmType = ALARM_TYPE_ENUM.ALARM_O2;
                    break;
                case MEAS_TYPE_ENUM.TYPE_CO:
                case MEAS_TYPE_ENUM.TYPE_CO_LOW:
                case MEAS_TYPE_ENUM.TYPE_CO_20000:
                case MEAS_TYPE_ENUM.TYPE_CO_100000:
                    retAlarmType = ALARM_TYPE_ENUM.ALARM_CO;
                    break;
                case MEAS_TYPE_ENUM.TYPE_NO:
                case MEAS_TYPE_ENUM.TYPE_NO_LOW:
                    retAlarmType = ALARM_TYPE_ENUM.ALARM_NO;
                    break;
                case MEAS_TYPE_ENUM.TYPE_NO2:      // tady délky cest 30 a 50 jsou vedle sebe - v jednom řádku
                case MEAS_TYPE_ENUM.TYPE_NO2_LOW:
                    retAlarmType = ALARM_TYPE_ENUM.ALARM_NO2;
                    break;
                case MEAS_TYPE_ENUM.TYPE_SO2:
                case MEAS_TYPE_ENUM.TYPE_SO2_LOW:
                case MEAS_TYPE_ENUM.TYPE_SO2_200_LOW:
                    retAlarmType = ALARM_TYPE_ENUM.ALARM_SO2;
                    break;
                case MEAS_TYPE_ENUM.TYPE_CxHy:
                case MEAS_TYPE_ENUM.TYPE_CH4IR_PEL: // delky cest 25 a 37 jsou v jednom radku muListu
                    retAlarmType = ALARM_TYPE_ENUM.ALARM_CxHy;
                    break;
                case MEAS_TYPE_ENUM.TYPE_H2S_LOW:
                case MEAS_TYPE_ENUM.TYPE_H2S:
                    retAlarmType = ALARM_TYPE_ENUM.ALARM_H2S;
                    break;
                case MEAS_TYPE_ENUM.TYPE_CO2IR_20:
                case MEAS_TYPE_ENUM.TYPE_CO2IR_LUM:
                case MEAS_TYPE_ENUM.TYPE_CO2IR_50:
                    retAlarmType = ALARM_TYPE_ENUM.ALARM_CO2IR;
                    break;
                case MEAS_TYPE_ENUM.TYPE_NH3:
                case MEAS_TYPE_ENUM.TYPE_NH3_LOW:
                    retAlarmType = ALARM_TYPE_ENUM.ALARM_NH3;
                    break;
                case MEAS_TYPE_ENUM.TYPE_H2:     // delky cest 20 a 30 jsou v jednom radku
                case MEAS_TYPE_ENUM.TYPE_H2_LOW:
                case MEAS_TYPE_ENUM.TYPE_H2_HIGH:
                    retAlarmType = ALARM_TYPE_ENUM.ALARM_H2;
                    break;
                default:
                    retAlarmType = ALARM_TYPE_ENUM.ALARM_EMPTY;
                    break;
            }
            return retAlarmType;
        }

        /// <exception cref="NotImplementedException"></exception>
        public static REPORT_LIST_ENUM Analysis2Report(ANALYSIS_LIST_ENUM analysis)
        {
            // Each listed analysis member returns the report member with the same suffix,
            // including the EMPTY, MAX and DUMMY members. A value with no case, such as a byte
            // cast to a number with no member, reaches the default branch and throws.
            switch (analysis)
            {
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_EMPTY:
                    return REPORT_LIST_ENUM.REPORT_LIST_Empty;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_GasO2:
                    return REPORT_LIST_ENUM.REPORT_LIST_GasO2;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_GasCO2:
                    return REPORT_LIST_ENUM.REPORT_LIST_GasCO2;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Lambda:
                    return REPORT_LIST_ENUM.REPORT_LIST_Lambda;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_ExcAir:
                    return REPORT_LIST_ENUM.REPORT_LIST_ExcAir;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Tflue:
                    return REPORT_LIST_ENUM.REPORT_LIST_Tflue;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Tair:
                    return REPORT_LIST_ENUM.REPORT_LIST_Tair;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_dT:
                    return REPORT_LIST_ENUM.REPORT_LIST_dT;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Qs:
                    return REPORT_LIST_ENUM.REPORT_LIST_Qs;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Es:
                    return REPORT_LIST_ENUM.REPORT_LIST_Es;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Ec:
                    return REPORT_LIST_ENUM.REPORT_LIST_Ec;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Et:
                    return REPORT_LIST_ENUM.REPORT_LIST_Et;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Qs_HHV:
                    return REPORT_LIST_ENUM.REPORT_LIST_Qs_HHV;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Qt_HHV:
                    return REPORT_LIST_ENUM.REPORT_LIST_Qt_HHV;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Es_HHV:
                    return REPORT_LIST_ENUM.REPORT_LIST_Es_HHV;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Ec_HHV:
                    return REPORT_LIST_ENUM.REPORT_LIST_Ec_HHV;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Et_HHV:
                    return REPORT_LIST_ENUM.REPORT_LIST_Et_HHV;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas1:
                    return REPORT_LIST_ENUM.REPORT_LIST_Gas1;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas2:
                    return REPORT_LIST_ENUM.REPORT_LIST_Gas2;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas3:
                    return REPORT_LIST_ENUM.REPORT_LIST_Gas3;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas4:
                    return REPORT_LIST_ENUM.REPORT_LIST_Gas4;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas5:
                    return REPORT_LIST_ENUM.REPORT_LIST_Gas5;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas6:
                    return REPORT_LIST_ENUM.REPORT_LIST_Gas6;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_NOx:
                    return REPORT_LIST_ENUM.REPORT_LIST_NOx;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas1RefO2:
                    return REPORT_LIST_ENUM.REPORT_LIST_Gas1RefO2;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas2RefO2:
                    return REPORT_LIST_ENUM.REPORT_LIST_Gas2RefO2;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas3RefO2:
                    return REPORT_LIST_ENUM.REPORT_LIST_Gas3RefO2;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas4RefO2:
                    return REPORT_LIST_ENUM.REPORT_LIST_Gas4RefO2;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas5RefO2:
                    return REPORT_LIST_ENUM.REPORT_LIST_Gas5RefO2;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas6RefO2:
                    return REPORT_LIST_ENUM.REPORT_LIST_Gas6RefO2;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_NOxRefO2:
                    return REPORT_LIST_ENUM.REPORT_LIST_NOxRefO2;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Draft:
                    return REPORT_LIST_ENUM.REPORT_LIST_Draft;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_PI:
                    return REPORT_LIST_ENUM.REPORT_LIST_PI;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_COAUTO:
                    return REPORT_LIST_ENUM.REPORT_LIST_COAUTO;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_COAUTORefO2:
                    return REPORT_LIST_ENUM.REPORT_LIST_COAUTORefO2;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_P:
                    return REPORT_LIST_ENUM.REPORT_LIST_P;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_NOx_ppm:
                    return REPORT_LIST_ENUM.REPORT_LIST_NOx_ppm;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_NOxRefO2_ppm:
                    return REPORT_LIST_ENUM.REPORT_LIST_NOxRefO2_ppm;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_CO_EXT:
                    return REPORT_LIST_ENUM.REPORT_LIST_CO_EXT;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas1_ppm:
                    return REPORT_LIST_ENUM.REPORT_LIST_Gas1_ppm;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas2_ppm:
                    return REPORT_LIST_ENUM.REPORT_LIST_Gas2_ppm;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas3_ppm:
                    return REPORT_LIST_ENUM.REPORT_LIST_Gas3_ppm;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas4_ppm:
                    return REPORT_LIST_ENUM.REPORT_LIST_Gas4_ppm;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas5_ppm:
                    return REPORT_LIST_ENUM.REPORT_LIST_Gas5_ppm;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas6_ppm:
                    return REPORT_LIST_ENUM.REPORT_LIST_Gas6_ppm;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas1RefO2_ppm:
                    return REPORT_LIST_ENUM.REPORT_LIST_Gas1RefO2_ppm;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas2RefO2_ppm:
                    return REPORT_LIST_ENUM.REPORT_LIST_Gas2RefO2_ppm;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas3RefO2_ppm:
                    return REPORT_LIST_ENUM.REPORT_LIST_Gas3RefO2_ppm;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas4RefO2_ppm:
                    return REPORT_LIST_ENUM.REPORT_LIST_Gas4RefO2_ppm;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas5RefO2_ppm:
                    return REPORT_LIST_ENUM.REPORT_LIST_Gas5RefO2_ppm;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas6RefO2_ppm:
                    return REPORT_LIST_ENUM.REPORT_LIST_Gas6RefO2_ppm;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_MAX:
                    return REPORT_LIST_ENUM.REPORT_LIST_MAX;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_DUMMY:
                    return REPORT_LIST_ENUM.REPORT_LIST_DUMMY;

                default:
                    // The exception message carries the enum's ToString, which for an unnamed
                    // value is its number. Analysis2Reports catches exactly this exception type to
                    // skip the entry.
                    throw new NotImplementedException("Missing ANALYSIS to REPORT conversion for " + analysis.ToString());
            }
        }

        /// <summary>
        /// Filters out analyses, which do not have report conterparts and cant be saved
        /// 
        /// Future updates may require using code exceptions
        /// </summary>
        /// <param name="analysesList"></param>
        /// <returns></returns>
        public static byte[] Analysis2Reports(byte[] analysesList)
        {
            // Output keeps input order and drops unconvertible entries, so it can be shorter than
            // the input. Example: GasO2, an unmapped byte, Lambda gives two bytes, and duplicates
            // in the input stay duplicated.
            List<byte> retList = new List<byte>();

            // analysesList must not be null: foreach over null throws before the try is entered,
            // and that exception is not caught here.
            foreach (byte analysisb in analysesList)
            {
                // The raw byte is cast without validation; invalid values are left for
                // Analysis2Report to reject.
                ANALYSIS_LIST_ENUM analysis = (ANALYSIS_LIST_ENUM)analysisb;
                try
                {
                    // Only NotImplementedException is handled below, so any other exception from
                    // the conversion leaves this method.
                    REPORT_LIST_ENUM report = K6DataStructsFunctions.Analysis2Report(analysis);

                    // The report member is stored as its numeric value cast back to byte.
                    retList.Add((byte)report);
                }
                catch (NotImplementedException ex)
                {
                    // The unmapped entry is logged with its analysis name and skipped; the loop
                    // continues with the next byte.
                    Logger.E(ex, "Analysis2Reports: missing conversion for analysis " + analysis.ToString());
                }
            }

            // Returns a new array even when every entry was skipped, so an empty input or an
            // all-unmapped input gives an empty array, not null.
            return retList.ToArray();
        }
    }
}
