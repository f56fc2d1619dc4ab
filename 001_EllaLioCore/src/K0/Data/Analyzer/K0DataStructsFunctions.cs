/*
 * Static lookup helpers that translate between the analyzer's enums and user-facing unit labels.
 * F24GetMUGas picks a label array and an index from a measurement type, a Configuration5 and a ppm
 * flag. GetMUsByAlarm lists the selectable units for an alarm kind as byte/translation pairs.
 * AlarmGasType maps gas measurement types to alarm kinds. Analysis2Report maps analysis entries to
 * report entries one to one, and Analysis2Reports applies it to a byte list, logging and dropping
 * entries it cannot map. The methods keep no state and can be called in any order.
 */
using System;
using System.Collections.Generic;
using EllaLio.Core.Data.Analyzer;
using EllaLio.Core.Report;
using MITEVEX.Lang;
using MITEVEX.Lang.Core;

namespace EllaLio.Core.K0.Data.Analyzer
{
    public static class K0DataStructsFunctions
    {
        /// <summary>
        /// Returns the unit label for a measurement type. Each case sets an index (muid) and a
        /// label array (mus), and the label is read only after the switch. When ppm is true, the
        /// gas concentration cases leave muid at 0, so they return the first entry of their array.
        /// Temperature, pressure, velocity, O2 and ion current ignore ppm.
        /// </summary>
        public static string F24GetMUGas(MEAS_TYPE_ENUM type, Configuration5 cfg5, bool ppm)
        {
            // Fallback label. It is returned for unmatched types, for TYPE_DUMMY, after an
            // exception, or when the index is out of range.
            string mu = LanguageManager.Instance.GetTranslation("0239");
            int muid = 0;
            string[] mus = null;
            // Every case assigns mus last. An exception while reading cfg5 or normalising an index
            // therefore leaves mus null, and the fallback label is returned instead of the
            // exception propagating.
            try
            {
                switch (type)
                {
                    case MEAS_TYPE_ENUM.TYPE_O2:
                        // O2 always uses the first entry of its array, whatever the configuration
                        // or ppm flag.
                        muid = 0;
                        mus = DataStructs.MU_O2_CONCENTRATION;
                        break;

                    case MEAS_TYPE_ENUM.TYPE_T_NTC:
                    case MEAS_TYPE_ENUM.TYPE_T_RTD:
                    case MEAS_TYPE_ENUM.TYPE_T_TcK:
                    case MEAS_TYPE_ENUM.TYPE_T_TcT:
                    case MEAS_TYPE_ENUM.TYPE_T_BOILER:
                        // The configured temperature unit's enum value is used directly as the
                        // array index.
                        muid = (byte)cfg5.UnitT;
                        mus = DataStructs.MU_TEMPERATURE;
                        break;

                    case MEAS_TYPE_ENUM.TYPE_CO:
                    case MEAS_TYPE_ENUM.TYPE_CO_DIL:
                    case MEAS_TYPE_ENUM.TYPE_CO_LOW:
                    case MEAS_TYPE_ENUM.TYPE_CO_LOW_DIL:
                    case MEAS_TYPE_ENUM.TYPE_CO_20000:
                    case MEAS_TYPE_ENUM.TYPE_CO_20000_DIL:
                    case MEAS_TYPE_ENUM.TYPE_CO_100000:
                    case MEAS_TYPE_ENUM.TYPE_CO_AUTO:
                        // With ppm false and a UnitCO whose byte value is 2, the result is
                        // MU_CO_CONCENTRATION[2]. That holds only if the array has at least three
                        // entries; otherwise the guard below returns the fallback.
                        if (!ppm) muid = (byte)cfg5.UnitCO;
                        mus = DataStructs.MU_CO_CONCENTRATION;
                        break;

                    case MEAS_TYPE_ENUM.TYPE_CO2IR_20:
                    case MEAS_TYPE_ENUM.TYPE_CO2IR_50:
                        // Unlike CO, the CO2IR unit is not used as a raw index. It passes through
                        // Configuration5.GetNormalizedIndex with the constant 30 first.
                        if (!ppm) muid = Configuration5.GetNormalizedIndex(30, (byte)cfg5.UnitCO2IR);
                        mus = DataStructs.MU_CO2IR_CONCENTRATION;
                        break;

                    case MEAS_TYPE_ENUM.TYPE_NO:
                    case MEAS_TYPE_ENUM.TYPE_NO_LOW:
                    case MEAS_TYPE_ENUM.TYPE_NO2:
                    case MEAS_TYPE_ENUM.TYPE_NO2_LOW:
                    case MEAS_TYPE_ENUM.TYPE_NOx_CALC:
                    case MEAS_TYPE_ENUM.TYPE_NOx_CALC_LOW:
                    case MEAS_TYPE_ENUM.TYPE_NOx_TRUE:
                    case MEAS_TYPE_ENUM.TYPE_NOx_TRUE_LOW:
                        // All NO, NO2 and NOx variants share the NOx unit setting and the NO label
                        // array.
                        if (!ppm) muid = (byte)cfg5.UnitNOx;
                        mus = DataStructs.MU_NO_CONCENTRATION;
                        break;

                    case MEAS_TYPE_ENUM.TYPE_SO2:
                    case MEAS_TYPE_ENUM.TYPE_SO2_LOW:
                    case MEAS_TYPE_ENUM.TYPE_SO2_200_LOW:
                        if (!ppm) muid = (byte)cfg5.UnitSO2;
                        mus = DataStructs.MU_SO_CONCENTRATION;
                        break;

                    case MEAS_TYPE_ENUM.TYPE_CxHy:
                        // CxHy is also normalised, here with the constant 29, before it indexes
                        // its array.
                        if (!ppm) muid = Configuration5.GetNormalizedIndex(29, (byte)cfg5.UnitCxHy);
                        mus = DataStructs.MU_CxHy_CONCENTRATION;
                        break;

                    case MEAS_TYPE_ENUM.TYPE_P_HIGH:
                    case MEAS_TYPE_ENUM.TYPE_P_LOW_INT:
                    case MEAS_TYPE_ENUM.TYPE_P_LOW_EXT:
                        muid = (byte)cfg5.UnitP;
                        mus = DataStructs.MU_PRESSURE;
                        break;

                    case MEAS_TYPE_ENUM.TYPE_VELOCITY_GAS:
                        // PitotUnit is used without a byte cast, so a negative value is possible
                        // here. The bounds check below rejects it.
                        muid = cfg5.PitotUnit;
                        mus = DataStructs.MU_VELOCITY;
                        break;

                    case MEAS_TYPE_ENUM.TYPE_Iion:
                        // Ion current has a single fixed index, whatever the configuration.
                        muid = 0;
                        mus = DataStructs.MU_I_ION;
                        break;

                    case MEAS_TYPE_ENUM.TYPE_H2S_LOW:
                        if (!ppm) muid = (byte)cfg5.UnitH2S;
                        mus = DataStructs.MU_H2S_CONCENTRATION;
                        break;
                    case MEAS_TYPE_ENUM.TYPE_NH3:
                    case MEAS_TYPE_ENUM.TYPE_NH3_LOW:
                        if (!ppm) muid = (byte)cfg5.UnitNH3;
                        mus = DataStructs.MU_NH3_CONCENTRATION;
                        break;
                    case MEAS_TYPE_ENUM.TYPE_H2:
                    case MEAS_TYPE_ENUM.TYPE_H2_LOW:
                    case MEAS_TYPE_ENUM.TYPE_H2_HIGH:
                        if (!ppm) muid = (byte)cfg5.UnitH2;
                        mus = DataStructs.MU_H2_CONCENTRATION;
                        break;
                    case MEAS_TYPE_ENUM.TYPE_DUMMY:
                        // Leaves mus null, so the result is the same fallback label already in mu.
                        mu = LanguageManager.Instance.GetTranslation("0239");
                        break;
                    // Unlisted types, including the dilution CO variants not named above, leave
                    // mus null and get the fallback. Only the types listed in the cases are
                    // handled.
                    default:
                        break;
                }
            }
            catch
            {
            }

            // Guards against out-of-range configuration values. For example, muid 5 with a
            // four-entry array keeps the fallback label instead of throwing
            // IndexOutOfRangeException.
            if (mus != null && muid >= 0 && muid < mus.Length)
            {
                mu = mus[muid];
            }
            return mu;
        }

        /// <summary>
        /// Builds the units that can be chosen for an alarm kind, given as its raw byte. Each entry
        /// pairs a unit value with its translated label, in the order of the matching DataStructs
        /// *_U array. Unknown alarm bytes yield an empty list, never null.
        /// </summary>
        public static List<EnumTrans<byte>> GetMUsByAlarm(byte typeb)
        {
            // The cast does not validate, so any byte is accepted and undefined values fall to the
            // default case.
            ALARM_TYPE_ENUM type=(ALARM_TYPE_ENUM)typeb;

            List<EnumTrans<byte>> res = new List<EnumTrans<byte>>();
            switch (type)
            {
                case ALARM_TYPE_ENUM.ALARM_O2:
                    foreach (UNIT_GAS_ENUM u in DataStructs.MU_O2_CONCENTRATION_U)
                    {
                        // Enum holds the unit enum value cast to byte, not the position in the
                        // array.
                        res.Add(new EnumTrans<byte> { Enum = (byte)u, Trans = ReportStringsManager.GetMUTrans(u) });
                    }
                    break;
                case ALARM_TYPE_ENUM.ALARM_CO:
                // NO, NO2 and SO2 alarms offer the CO unit list. F24GetMUGas, by contrast, uses
                // separate NO and SO label arrays.
                case ALARM_TYPE_ENUM.ALARM_NO:
                case ALARM_TYPE_ENUM.ALARM_NO2:
                case ALARM_TYPE_ENUM.ALARM_SO2:
                    foreach (UNIT_GAS_ENUM u in DataStructs.MU_CO_CONCENTRATION_U)
                    {
                        res.Add(new EnumTrans<byte> { Enum = (byte)u, Trans = ReportStringsManager.GetMUTrans(u) });
                    }
                    break;
                case ALARM_TYPE_ENUM.ALARM_CxHy:
                    foreach (UNIT_GAS_ENUM u in DataStructs.MU_CxHy_CONCENTRATION_U)
                    {
                        res.Add(new EnumTrans<byte> { Enum = (byte)u, Trans = ReportStringsManager.GetMUTrans(u) });
                    }
                    break;
                case ALARM_TYPE_ENUM.ALARM_H2S:
                    foreach (UNIT_GAS_ENUM u in DataStructs.MU_H2S_CONCENTRATION_U)
                    {
                        res.Add(new EnumTrans<byte> { Enum = (byte)u, Trans = ReportStringsManager.GetMUTrans(u) });
                    }
                    break;
                case ALARM_TYPE_ENUM.ALARM_CO2IR:
                    foreach (UNIT_GAS_ENUM u in DataStructs.MU_CO2IR_CONCENTRATION_U)
                    {
                        res.Add(new EnumTrans<byte> { Enum = (byte)u, Trans = ReportStringsManager.GetMUTrans(u) });
                    }
                    break;
                case ALARM_TYPE_ENUM.ALARM_NH3:
                    foreach (UNIT_GAS_ENUM u in DataStructs.MU_NH3_CONCENTRATION_U)
                    {
                        res.Add(new EnumTrans<byte> { Enum = (byte)u, Trans = ReportStringsManager.GetMUTrans(u) });
                    }
                    break;
                case ALARM_TYPE_ENUM.ALARM_H2:
                    foreach (UNIT_GAS_ENUM u in DataStructs.MU_H2_CONCENTRATION_U)
                    {
                        res.Add(new EnumTrans<byte> { Enum = (byte)u, Trans = ReportStringsManager.GetMUTrans(u) });
                    }
                    break;
                case ALARM_TYPE_ENUM.ALARM_PdiffInt:
                case ALARM_TYPE_ENUM.ALARM_PlowExt:
                    // The loop variable is a pressure unit type, so the GetMUTrans call resolves
                    // by this element type instead of the gas unit type.
                    foreach (UNIT_PRESS_ENUM u in DataStructs.MU_PRESSURE_U)
                    {
                        res.Add(new EnumTrans<byte> { Enum = (byte)u, Trans = ReportStringsManager.GetMUTrans(u) });
                    }
                    break;
                case ALARM_TYPE_ENUM.ALARM_T1:
                case ALARM_TYPE_ENUM.ALARM_T2:
                    // Both temperature alarms share the temperature unit list.
                    foreach (UNIT_TEMP_ENUM u in DataStructs.MU_TEMPERATURE_U)
                    {
                        res.Add(new EnumTrans<byte> { Enum = (byte)u, Trans = ReportStringsManager.GetMUTrans(u) });
                    }
                    break;
                // Returns the empty list created above.
                default:
                    break;
            }
            return res;
        }

        /// <summary>
        /// Maps a gas measurement type to its alarm kind. Types without an alarm, such as the
        /// dilution CO variants, CO_AUTO, NOx and non-gas types, return ALARM_EMPTY.
        /// </summary>
        public static ALARM_TYPE_ENUM AlarmGasType(MEAS_TYPE_ENUM gas)
        {
            ALARM_TYPE_ENUM res = ALARM_TYPE_ENUM.ALARM_EMPTY;
            switch (gas)
            {
                case MEAS_TYPE_ENUM.TYPE_O2:
                    res = ALARM_TYPE_ENUM.ALARM_O2;
                    break;
                // Only the four non-dilution CO types are listed here. TYPE_CO_DIL and the other
                // _DIL variants fall to the default.
                case MEAS_TYPE_ENUM.TYPE_CO:
                case MEAS_TYPE_ENUM.TYPE_CO_LOW:
                case MEAS_TYPE_ENUM.TYPE_CO_20000:
                case MEAS_TYPE_ENUM.TYPE_CO_100000:
                    res = ALARM_TYPE_ENUM.ALARM_CO;
                    break;
                case MEAS_TYPE_ENUM.TYPE_NO:
                case MEAS_TYPE_ENUM.TYPE_NO_LOW:
                    res = ALARM_TYPE_ENUM.ALARM_NO;
                    break;
                case MEAS_TYPE_ENUM.TYPE_NO2:
                case MEAS_TYPE_ENUM.TYPE_NO2_LOW:
                    res = ALARM_TYPE_ENUM.ALARM_NO2;
                    break;
                case MEAS_TYPE_ENUM.TYPE_SO2:
                case MEAS_TYPE_ENUM.TYPE_SO2_LOW:
                case MEAS_TYPE_ENUM.TYPE_SO2_200_LOW:
                    res = ALARM_TYPE_ENUM.ALARM_SO2;
                    break;
                case MEAS_TYPE_ENUM.TYPE_CxHy:
                    res = ALARM_TYPE_ENUM.ALARM_CxHy;
                    break;
                case MEAS_TYPE_ENUM.TYPE_H2S_LOW:
                    res = ALARM_TYPE_ENUM.ALARM_H2S;
                    break;
                case MEAS_TYPE_ENUM.TYPE_CO2IR_20:
                case MEAS_TYPE_ENUM.TYPE_CO2IR_50:
                    res = ALARM_TYPE_ENUM.ALARM_CO2IR;
                    break;
                case MEAS_TYPE_ENUM.TYPE_NH3:
                case MEAS_TYPE_ENUM.TYPE_NH3_LOW:
                    res = ALARM_TYPE_ENUM.ALARM_NH3;
                    break;
                case MEAS_TYPE_ENUM.TYPE_H2:
                case MEAS_TYPE_ENUM.TYPE_H2_LOW:
                case MEAS_TYPE_ENUM.TYPE_H2_HIGH:
                    res = ALARM_TYPE_ENUM.ALARM_H2;
                    break;
                default:
                    res = ALARM_TYPE_ENUM.ALARM_EMPTY;
                    break;
            }

            return res;
        }

        /// <summary>
        /// Converts an analysis entry to the report entry of the same name. Any value without a
        /// case throws NotImplementedException, including undefined values made by casting a byte.
        /// Analysis2Reports relies on this exception type to skip entries.
        /// </summary>
        public static REPORT_LIST_ENUM Analysis2Report(ANALYSIS_LIST_ENUM analysis)
        {
            switch (analysis)
            {
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Empty:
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
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas2:
                    return REPORT_LIST_ENUM.REPORT_LIST_Gas2;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas3:
                    return REPORT_LIST_ENUM.REPORT_LIST_Gas3;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas4:
                    return REPORT_LIST_ENUM.REPORT_LIST_Gas4;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_NOx:
                    return REPORT_LIST_ENUM.REPORT_LIST_NOx;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas2RefO2:
                    return REPORT_LIST_ENUM.REPORT_LIST_Gas2RefO2;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas3RefO2:
                    return REPORT_LIST_ENUM.REPORT_LIST_Gas3RefO2;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas4RefO2:
                    return REPORT_LIST_ENUM.REPORT_LIST_Gas4RefO2;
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
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas2_ppm:
                    return REPORT_LIST_ENUM.REPORT_LIST_Gas2_ppm;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas3_ppm:
                    return REPORT_LIST_ENUM.REPORT_LIST_Gas3_ppm;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas4_ppm:
                    return REPORT_LIST_ENUM.REPORT_LIST_Gas4_ppm;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas2RefO2_ppm:
                    return REPORT_LIST_ENUM.REPORT_LIST_Gas2RefO2_ppm;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas3RefO2_ppm:
                    return REPORT_LIST_ENUM.REPORT_LIST_Gas3RefO2_ppm;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas4RefO2_ppm:
                    return REPORT_LIST_ENUM.REPORT_LIST_Gas4RefO2_ppm;
                // The MAX and DUMMY markers are mapped too, so they pass through a conversion
                // unchanged in name.
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_MAX:
                    return REPORT_LIST_ENUM.REPORT_LIST_MAX;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_DUMMY:
                    return REPORT_LIST_ENUM.REPORT_LIST_DUMMY;
                default:
                    // For an undefined numeric value, ToString yields the number itself. For
                    // example, a cast from 200 gives the message ending in 200.
                    throw new NotImplementedException("Missing ANALYSIS to REPORT conversion for " + analysis.ToString());
            }
        }

        /// <summary>
        /// Converts a list of analysis bytes to report bytes while keeping their order. Unmappable
        /// entries are logged and skipped, so the result can be shorter than the input. An empty
        /// input gives an empty array, and a null input throws when the loop starts.
        /// </summary>
        public static byte[] Analysis2Reports(byte[] analysesList)
        {
            List<byte> reports = new List<byte>();
            foreach (byte b in analysesList)
            {
                // Any byte from 0 to 255 becomes an enum value here; unmapped ones are caught
                // below.
                ANALYSIS_LIST_ENUM an = (ANALYSIS_LIST_ENUM)b;
                try
                {
                    REPORT_LIST_ENUM rep = Analysis2Report(an);
                    reports.Add((byte)rep);
                }
                catch (NotImplementedException ex)
                {
                    // Logs both the enum form and the raw byte, so an undefined value such as 200
                    // appears as "200 (200)".
                    MITEVEX.Utility.Core.Logger.E(ex, "No conversion for analysis {0} ({1})", an, (byte)an);
                }
            }
            // Returns a new array with only the successfully converted entries.
            return reports.ToArray();
        }
    }
}
