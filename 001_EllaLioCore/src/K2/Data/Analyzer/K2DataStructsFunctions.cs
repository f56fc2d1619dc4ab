/*
 * Converts analyzer enum codes into display units and into each other. It maps measurement types
 * to unit strings and to alarm types, alarm types to lists of selectable units, and analysis
 * entries to report entries and back. F24GetMUGas picks a unit table and an index from the
 * Configuration5 settings, then reads the table only when the index is in range; otherwise it
 * returns a translated default string. AlarmGasType and GetMUsByAlarm can be chained, since the
 * alarm type the first returns is the value the second takes as a byte. Analysis2Report is the one
 * mapping table that both Report2Analysis and Analysis2Reports run through, so a new
 * ANALYSIS_LIST_ENUM value needs a case there before either can handle it.
 */
using EllaLio.Core.Data.Analyzer;
using EllaLio.Core.Report;
using MITEVEX.Lang;
using MITEVEX.Lang.Core;
using MITEVEX.Utility.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using static EllaLio.Core.K2.Data.Analyzer.K2DataStructs;

namespace EllaLio.Core.K2.Data.Analyzer
{
    /// <summary>
    /// Holds no fields, so calls share no state. Each method works only from its arguments, the
    /// DataStructs unit tables and the translation and logging services.
    /// </summary>
    public static class K2DataStructsFunctions
    {
        /// <summary>
        /// get measurement unit for gas type
        /// </summary>
        public static string F24GetMUGas(MEAS_TYPE_ENUM type, Configuration5 cfg5, bool ppm = false)
        {
            // The starting value of mu is the fallback that is returned in three cases: no unit
            // table is chosen, the index falls outside the chosen table, or the switch throws. It
            // is fetched before the switch so that every exit path has a value.
            string mu = LanguageManager.Instance.GetTranslation("0239");
            // index and string_list together pick the result. string_list stays null for types
            // that have no unit table, and a null table makes the final check skip the lookup.
            int index = 0;
            string[] string_list = null;
            // The empty catch turns any failure inside the switch into the fallback string. This
            // covers a null cfg5 on a branch that reads it, and a cfg5 that is not a
            // K2Configuration5 on the COIR or HCIR branch. In both cases the exception is thrown
            // before string_list is assigned, so it stays null.
            try
            {
                switch (type)
                {
                    // O2 always uses the first entry of its table. Neither cfg5 nor the ppm flag
                    // is read here, so this branch also works with a null configuration.
                    case MEAS_TYPE_ENUM.TYPE_O2:
                        index = 0;
                        string_list = DataStructs.MU_O2_CONCENTRATION;
                        break;

                    // All five temperature sensor types share the one configured temperature unit,
                    // and the ppm flag has no effect on them.
                    case MEAS_TYPE_ENUM.TYPE_T_NTC:
                    case MEAS_TYPE_ENUM.TYPE_T_RTD:
                    case MEAS_TYPE_ENUM.TYPE_T_TcK:
                    case MEAS_TYPE_ENUM.TYPE_T_TcT:
                    case MEAS_TYPE_ENUM.TYPE_T_BOILER:
                        // The byte cast limits the index to 0..255, so the bounds check at the end
                        // only has to catch codes that lie past the end of the table.
                        index = (byte)cfg5.UnitT;
                        string_list = DataStructs.MU_TEMPERATURE;
                        break;

                    // For every CO variant, a true ppm flag forces the first table entry and
                    // leaves cfg5 unread. Otherwise cfg5.UnitCO selects the entry. Example: with
                    // ppm false and a UnitCO whose byte value is 2, the result is
                    // MU_CO_CONCENTRATION[2], or the fallback if that table has fewer than three
                    // entries.
                    case MEAS_TYPE_ENUM.TYPE_CO:
                    case MEAS_TYPE_ENUM.TYPE_CO_DIL:
                    case MEAS_TYPE_ENUM.TYPE_CO_LOW:
                    case MEAS_TYPE_ENUM.TYPE_CO_LOW_DIL:
                    case MEAS_TYPE_ENUM.TYPE_CO_20000:
                    case MEAS_TYPE_ENUM.TYPE_CO_20000_DIL:
                    case MEAS_TYPE_ENUM.TYPE_CO_100000:
                    case MEAS_TYPE_ENUM.TYPE_CO_AUTO:
                    case MEAS_TYPE_ENUM.TYPE_CO_H2:
                        if (ppm) index = 0;
                        else index = (byte)cfg5.UnitCO;
                        string_list = DataStructs.MU_CO_CONCENTRATION;
                        break;

                    // The CO2IR types ignore the ppm flag. Their index comes from
                    // Configuration5.GetNormalizedIndex, called with 30 and the configured unit,
                    // and the result is range-checked at the end like any other index.
                    case MEAS_TYPE_ENUM.TYPE_CO2IR_20:
                    case MEAS_TYPE_ENUM.TYPE_CO2IR_LUM:
                    case MEAS_TYPE_ENUM.TYPE_CO2IR_50:
                        index = Configuration5.GetNormalizedIndex(30, (byte)cfg5.UnitCO2IR);
                        string_list = DataStructs.MU_CO2IR_CONCENTRATION;
                        break;

                    // NO, NO2 and both NOx kinds, in their normal and low variants, share
                    // cfg5.UnitNOx and one table. As with CO, a true ppm flag forces index 0.
                    case MEAS_TYPE_ENUM.TYPE_NO:
                    case MEAS_TYPE_ENUM.TYPE_NO_LOW:
                    case MEAS_TYPE_ENUM.TYPE_NO2:
                    case MEAS_TYPE_ENUM.TYPE_NO2_LOW:
                    case MEAS_TYPE_ENUM.TYPE_NOx_CALC:
                    case MEAS_TYPE_ENUM.TYPE_NOx_CALC_LOW:
                    case MEAS_TYPE_ENUM.TYPE_NOx_TRUE:
                    case MEAS_TYPE_ENUM.TYPE_NOx_TRUE_LOW:
                        if (ppm) index = 0;
                        else index = (byte)cfg5.UnitNOx;
                        string_list = DataStructs.MU_NO_CONCENTRATION;
                        break;

                    // The three SO2 types follow the same ppm-or-configured-unit rule, using
                    // cfg5.UnitSO2.
                    case MEAS_TYPE_ENUM.TYPE_SO2:
                    case MEAS_TYPE_ENUM.TYPE_SO2_LOW:
                    case MEAS_TYPE_ENUM.TYPE_SO2_200_LOW:
                        if (ppm) index = 0;
                        else index = (byte)cfg5.UnitSO2;
                        string_list = DataStructs.MU_SO_CONCENTRATION;
                        break;

                    // The ppm test comes first, so GetNormalizedIndex (called here with 29) runs
                    // only when the configured CxHy unit is actually used.
                    case MEAS_TYPE_ENUM.TYPE_CxHy:
                    case MEAS_TYPE_ENUM.TYPE_CH4IR_PEL:
                        if (ppm) index = 0;
                        else index = Configuration5.GetNormalizedIndex(29, (byte)cfg5.UnitCxHy);
                        string_list = DataStructs.MU_CxHy_CONCENTRATION;
                        break;

                    // The three pressure types share cfg5.UnitP and ignore the ppm flag.
                    case MEAS_TYPE_ENUM.TYPE_P_HIGH:
                    case MEAS_TYPE_ENUM.TYPE_P_LOW_INT:
                    case MEAS_TYPE_ENUM.TYPE_P_LOW_EXT:
                        index = (byte)cfg5.UnitP;
                        string_list = DataStructs.MU_PRESSURE;
                        break;

                    case MEAS_TYPE_ENUM.TYPE_VELOCITY_GAS:
                        // PitotUnit is assigned without a byte cast, so the range check at the end
                        // is the only guard on its value.
                        index = cfg5.PitotUnit;
                        string_list = DataStructs.MU_VELOCITY;
                        break;

                    // Ion current uses a fixed first-entry unit, independent of cfg5 and ppm. Flow
                    // rate below works the same way.
                    case MEAS_TYPE_ENUM.TYPE_Iion:
                        index = 0;
                        string_list = DataStructs.MU_I_ION;
                        break;

                    case MEAS_TYPE_ENUM.TYPE_FLOW_RATE:
                        index = 0;
                        string_list = DataStructs.MU_FLOW;
                        break;

                    // Both H2S types use the ppm-or-UnitH2S rule.
                    case MEAS_TYPE_ENUM.TYPE_H2S_LOW:
                    case MEAS_TYPE_ENUM.TYPE_H2S:
                        if (ppm) index = 0;
                        else index = (byte)cfg5.UnitH2S;
                        string_list = DataStructs.MU_H2S_CONCENTRATION;
                        break;

                    // COIR reads its unit through a cast to K2Configuration5. If cfg5 is another
                    // Configuration5 type, the cast throws, and the catch turns that into the
                    // fallback string. With ppm true, the cast is never reached.
                    case MEAS_TYPE_ENUM.TYPE_COIR:
                        {
                            if (ppm) index = 0;
                            else index = (byte)((K2Configuration5)cfg5).UnitCOIR;
                            string_list = DataStructs.MU_COIR_CONCENTRATION;
                        }
                        break;

                    // HCIR needs the same cast and then normalizes the unit with 37. A true ppm
                    // flag skips both steps.
                    case MEAS_TYPE_ENUM.TYPE_HCIR:
                        if (ppm) index = 0;
                        else index = Configuration5.GetNormalizedIndex(37, (byte)((K2Configuration5)cfg5).UnitHCIR);
                        string_list = DataStructs.MU_HCIR_CONCENTRATION;
                        break;

                    // Both NH3 types use the ppm-or-UnitNH3 rule.
                    case MEAS_TYPE_ENUM.TYPE_NH3:
                    case MEAS_TYPE_ENUM.TYPE_NH3_LOW:
                        if (ppm) index = 0;
                        else index = (byte)cfg5.UnitNH3;
                        string_list = DataStructs.MU_NH3_CONCENTRATION;
                        break;

                    // The three H2 types use the ppm-or-UnitH2 rule.
                    case MEAS_TYPE_ENUM.TYPE_H2:
                    case MEAS_TYPE_ENUM.TYPE_H2_LOW:
                    case MEAS_TYPE_ENUM.TYPE_H2_HIGH:
                        if (ppm) index = 0;
                        else index = (byte)cfg5.UnitH2;
                        string_list = DataStructs.MU_H2_CONCENTRATION;
                        break;

                    case MEAS_TYPE_ENUM.TYPE_DUMMY:
                        // This sets mu to the same translation it already held, so the dummy type
                        // yields the same string as the fallback.
                        mu = LanguageManager.Instance.GetTranslation("0239");
                        break;

                    // These types, and any type with no case in the switch, leave string_list
                    // null, so the fallback string is returned.
                    case MEAS_TYPE_ENUM.TYPE_SENS_I:
                        break;
                    case MEAS_TYPE_ENUM.TYPE_SENS_V:
                        break;
                    case MEAS_TYPE_ENUM.TYPE_SNIFFER:
                        break;
                    case MEAS_TYPE_ENUM.TYPE_SENS_CNC:
                        break;
                    case MEAS_TYPE_ENUM.TYPE_CO_EXT:
                        break;
                }
            }
            catch { }
            // index >= 0 guards values that come from GetNormalizedIndex or PitotUnit, and index <
            // Length guards configured unit codes that lie past the table end. An empty table
            // always yields the fallback.
            if (
                (string_list != null) &&
                (index >= 0) && (index < string_list.Length))
                mu = string_list[index];
            return mu;
        }

        public static List<EnumTrans<byte>> GetMUsByAlarm(byte typeb)
        {
            // The byte is cast without validation. A value with no case below, including
            // ALARM_EMPTY, returns an empty list rather than failing.
            var type = (ALARM_TYPE_ENUM)typeb;
            // A new list is built on each call, so a caller that changes it does not affect other
            // calls.
            List<EnumTrans<byte>> mus = new List<EnumTrans<byte>>();
            switch (type)
            {
                case ALARM_TYPE_ENUM.ALARM_O2:
                    // Each entry pairs a unit code from the matching _U table, cast to byte, with
                    // its text from ReportStringsManager.GetMUTrans. Entries keep the table's
                    // order.
                    foreach (var b in DataStructs.MU_O2_CONCENTRATION_U) mus.Add(new EnumTrans<byte>() { Enum = (byte)b, Trans = ReportStringsManager.GetMUTrans(b) });
                    break;
                // The CO, NO, NO2 and SO2 alarms all offer the CO unit table. F24GetMUGas, by
                // contrast, reads separate NO and SO tables when it formats measurements.
                case ALARM_TYPE_ENUM.ALARM_CO:
                case ALARM_TYPE_ENUM.ALARM_NO:
                case ALARM_TYPE_ENUM.ALARM_NO2:
                case ALARM_TYPE_ENUM.ALARM_SO2:
                    foreach (var b in DataStructs.MU_CO_CONCENTRATION_U) mus.Add(new EnumTrans<byte>() { Enum = (byte)b, Trans = ReportStringsManager.GetMUTrans(b) });
                    break;
                case ALARM_TYPE_ENUM.ALARM_CxHy:
                    foreach (var b in DataStructs.MU_CxHy_CONCENTRATION_U) mus.Add(new EnumTrans<byte>() { Enum = (byte)b, Trans = ReportStringsManager.GetMUTrans(b) });
                    break;
                case ALARM_TYPE_ENUM.ALARM_H2S:
                    foreach (var b in DataStructs.MU_H2S_CONCENTRATION_U) mus.Add(new EnumTrans<byte>() { Enum = (byte)b, Trans = ReportStringsManager.GetMUTrans(b) });
                    break;
                case ALARM_TYPE_ENUM.ALARM_CO2IR:
                    foreach (var b in DataStructs.MU_CO2IR_CONCENTRATION_U) mus.Add(new EnumTrans<byte>() { Enum = (byte)b, Trans = ReportStringsManager.GetMUTrans(b) });
                    break;
                case ALARM_TYPE_ENUM.ALARM_COIR:
                    foreach (var b in DataStructs.MU_COIR_CONCENTRATION_U) mus.Add(new EnumTrans<byte>() { Enum = (byte)b, Trans = ReportStringsManager.GetMUTrans(b) });
                    break;
                case ALARM_TYPE_ENUM.ALARM_NH3:
                    foreach (var b in DataStructs.MU_NH3_CONCENTRATION_U) mus.Add(new EnumTrans<byte>() { Enum = (byte)b, Trans = ReportStringsManager.GetMUTrans(b) });
                    break;
                case ALARM_TYPE_ENUM.ALARM_H2:
                    foreach (var b in DataStructs.MU_H2_CONCENTRATION_U) mus.Add(new EnumTrans<byte>() { Enum = (byte)b, Trans = ReportStringsManager.GetMUTrans(b) });
                    break;
                case ALARM_TYPE_ENUM.ALARM_HCIR:
                    foreach (var b in DataStructs.MU_HCIR_CONCENTRATION_U) mus.Add(new EnumTrans<byte>() { Enum = (byte)b, Trans = ReportStringsManager.GetMUTrans(b) });
                    break;
                // Both pressure alarms share the pressure unit table, just as the T1 and T2 alarms
                // below share the temperature table.
                case ALARM_TYPE_ENUM.ALARM_PdiffInt:
                case ALARM_TYPE_ENUM.ALARM_PlowExt:
                    foreach (var b in DataStructs.MU_PRESSURE_U) mus.Add(new EnumTrans<byte>() { Enum = (byte)b, Trans = ReportStringsManager.GetMUTrans(b) });
                    break;
                case ALARM_TYPE_ENUM.ALARM_T1:
                case ALARM_TYPE_ENUM.ALARM_T2:
                    foreach (var b in DataStructs.MU_TEMPERATURE_U) mus.Add(new EnumTrans<byte>() { Enum = (byte)b, Trans = ReportStringsManager.GetMUTrans(b) });
                    break;
                case ALARM_TYPE_ENUM.ALARM_FLOW_RATE:
                    foreach (var b in DataStructs.MU_FLOW_U) mus.Add(new EnumTrans<byte>() { Enum = (byte)b, Trans = ReportStringsManager.GetMUTrans(b) });
                    break;
            }
            return mus;
        }
        

        /// <summary>
        /// Maps a measurement type to the alarm type whose units GetMUsByAlarm lists. Only some of
        /// the types that F24GetMUGas handles have an alarm here. The diluted CO variants, CO_AUTO,
        /// CO_H2, the NOx types, temperatures, pressures, velocity and ion current all reach the
        /// default case and give ALARM_EMPTY.
        /// </summary>
        public static ALARM_TYPE_ENUM AlarmGasType(MEAS_TYPE_ENUM gas)
        {
            // Every path, including the default case, overwrites this initial value.
            ALARM_TYPE_ENUM a = ALARM_TYPE_ENUM.ALARM_EMPTY;
            switch (gas)
            {
                case MEAS_TYPE_ENUM.TYPE_O2: a = ALARM_TYPE_ENUM.ALARM_O2; break;
                case MEAS_TYPE_ENUM.TYPE_CO:
                case MEAS_TYPE_ENUM.TYPE_CO_LOW:
                case MEAS_TYPE_ENUM.TYPE_CO_20000:
                case MEAS_TYPE_ENUM.TYPE_CO_100000:
                    a = ALARM_TYPE_ENUM.ALARM_CO; break;
                case MEAS_TYPE_ENUM.TYPE_NO:
                case MEAS_TYPE_ENUM.TYPE_NO_LOW:
                    a = ALARM_TYPE_ENUM.ALARM_NO; break;
                case MEAS_TYPE_ENUM.TYPE_NO2:
                case MEAS_TYPE_ENUM.TYPE_NO2_LOW:
                    a = ALARM_TYPE_ENUM.ALARM_NO2; break;
                case MEAS_TYPE_ENUM.TYPE_SO2:
                case MEAS_TYPE_ENUM.TYPE_SO2_LOW:
                case MEAS_TYPE_ENUM.TYPE_SO2_200_LOW:
                    a = ALARM_TYPE_ENUM.ALARM_SO2; break;
                case MEAS_TYPE_ENUM.TYPE_CxHy:
                case MEAS_TYPE_ENUM.TYPE_CH4IR_PEL:
                    a = ALARM_TYPE_ENUM.ALARM_CxHy; break;
                case MEAS_TYPE_ENUM.TYPE_H2S_LOW:
                case MEAS_TYPE_ENUM.TYPE_H2S:
                    a = ALARM_TYPE_ENUM.ALARM_H2S; break;
                case MEAS_TYPE_ENUM.TYPE_NH3:
                case MEAS_TYPE_ENUM.TYPE_NH3_LOW:
                    a = ALARM_TYPE_ENUM.ALARM_NH3; break;
                case MEAS_TYPE_ENUM.TYPE_H2:
                case MEAS_TYPE_ENUM.TYPE_H2_LOW:
                case MEAS_TYPE_ENUM.TYPE_H2_HIGH:
                    a = ALARM_TYPE_ENUM.ALARM_H2; break;
                case MEAS_TYPE_ENUM.TYPE_CO2IR_20:
                case MEAS_TYPE_ENUM.TYPE_CO2IR_LUM:
                case MEAS_TYPE_ENUM.TYPE_CO2IR_50:
                    a = ALARM_TYPE_ENUM.ALARM_CO2IR; break;
                case MEAS_TYPE_ENUM.TYPE_COIR:
                    a = ALARM_TYPE_ENUM.ALARM_COIR; break;
                case MEAS_TYPE_ENUM.TYPE_HCIR:
                    a = ALARM_TYPE_ENUM.ALARM_HCIR; break;
                case MEAS_TYPE_ENUM.TYPE_FLOW_RATE: a = ALARM_TYPE_ENUM.ALARM_FLOW_RATE; break;
                default: a = ALARM_TYPE_ENUM.ALARM_EMPTY; break;
            }
            return a;
        }
        /// <summary>
        /// Inverts Analysis2Report by a linear search over the ANALYSIS_LIST_ENUM values, in the
        /// order Enum.GetValues returns them, and returns the first value whose report matches.
        /// Example: REPORT_LIST_Pitot is matched when the loop reaches ANALYSIS_LIST_VPitot. Each
        /// value is converted until a match is found, so a value without a case, if met before the
        /// match, lets the NotImplementedException escape from here.
        /// </summary>
        public static ANALYSIS_LIST_ENUM Report2Analysis(REPORT_LIST_ENUM report)
        {
            foreach (ANALYSIS_LIST_ENUM cat in Enum.GetValues(typeof(ANALYSIS_LIST_ENUM)))
            {
                if (report == Analysis2Report(cat)) return cat;
            }
            // This is returned when no analysis value converts to the given report.
            // ANALYSIS_LIST_EMPTY itself maps to REPORT_LIST_EMPTY, so that input is matched
            // inside the loop.
            return ANALYSIS_LIST_ENUM.ANALYSIS_LIST_EMPTY;
        }
        /// <summary>
        /// Holds one case per analysis entry, and each case returns directly. Most pairs share a
        /// name suffix; the exceptions are at VPitot, CarbonContent and the Gas10 to Gas12 flows.
        /// Values with no case throw NotImplementedException naming the value. Analysis2Reports
        /// catches that exception and logs it, while Report2Analysis lets it through.
        /// </summary>
        public static REPORT_LIST_ENUM Analysis2Report(ANALYSIS_LIST_ENUM analysis)
        {
            switch (analysis)
            {
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_EMPTY: return REPORT_LIST_ENUM.REPORT_LIST_EMPTY;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_GasO2: return REPORT_LIST_ENUM.REPORT_LIST_GasO2;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_GasCO2: return REPORT_LIST_ENUM.REPORT_LIST_GasCO2;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Lambda: return REPORT_LIST_ENUM.REPORT_LIST_Lambda;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_ExcAir: return REPORT_LIST_ENUM.REPORT_LIST_ExcAir;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Tflue: return REPORT_LIST_ENUM.REPORT_LIST_Tflue;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Tair: return REPORT_LIST_ENUM.REPORT_LIST_Tair;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Taux: return REPORT_LIST_ENUM.REPORT_LIST_Taux;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Tpeltier: return REPORT_LIST_ENUM.REPORT_LIST_Tpeltier;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Thead: return REPORT_LIST_ENUM.REPORT_LIST_Thead;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Those: return REPORT_LIST_ENUM.REPORT_LIST_Those;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_dT: return REPORT_LIST_ENUM.REPORT_LIST_dT;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Qs: return REPORT_LIST_ENUM.REPORT_LIST_Qs;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Es: return REPORT_LIST_ENUM.REPORT_LIST_Es;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Ec: return REPORT_LIST_ENUM.REPORT_LIST_Ec;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Et: return REPORT_LIST_ENUM.REPORT_LIST_Et;

                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Qs_HHV: return REPORT_LIST_ENUM.REPORT_LIST_Qs_HHV;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Qt_HHV: return REPORT_LIST_ENUM.REPORT_LIST_Qt_HHV;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Es_HHV: return REPORT_LIST_ENUM.REPORT_LIST_Es_HHV;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Ec_HHV: return REPORT_LIST_ENUM.REPORT_LIST_Ec_HHV;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Et_HHV: return REPORT_LIST_ENUM.REPORT_LIST_Et_HHV;

                // Gas slots 1 to 9 keep their number on the report side. The RefO2 and ppm groups
                // below follow the same numbering.
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas1: return REPORT_LIST_ENUM.REPORT_LIST_Gas1;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas2: return REPORT_LIST_ENUM.REPORT_LIST_Gas2;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas3: return REPORT_LIST_ENUM.REPORT_LIST_Gas3;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas4: return REPORT_LIST_ENUM.REPORT_LIST_Gas4;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas5: return REPORT_LIST_ENUM.REPORT_LIST_Gas5;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas6: return REPORT_LIST_ENUM.REPORT_LIST_Gas6;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas7: return REPORT_LIST_ENUM.REPORT_LIST_Gas7;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas8: return REPORT_LIST_ENUM.REPORT_LIST_Gas8;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas9: return REPORT_LIST_ENUM.REPORT_LIST_Gas9;

                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_NDIR_CO2: return REPORT_LIST_ENUM.REPORT_LIST_NDIR_CO2;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_NDIR_CO: return REPORT_LIST_ENUM.REPORT_LIST_NDIR_CO;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_NDIR_HC: return REPORT_LIST_ENUM.REPORT_LIST_NDIR_HC;

                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_NOx: return REPORT_LIST_ENUM.REPORT_LIST_NOx;

                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas1RefO2: return REPORT_LIST_ENUM.REPORT_LIST_Gas1RefO2;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas2RefO2: return REPORT_LIST_ENUM.REPORT_LIST_Gas2RefO2;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas3RefO2: return REPORT_LIST_ENUM.REPORT_LIST_Gas3RefO2;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas4RefO2: return REPORT_LIST_ENUM.REPORT_LIST_Gas4RefO2;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas5RefO2: return REPORT_LIST_ENUM.REPORT_LIST_Gas5RefO2;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas6RefO2: return REPORT_LIST_ENUM.REPORT_LIST_Gas6RefO2;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas7RefO2: return REPORT_LIST_ENUM.REPORT_LIST_Gas7RefO2;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas8RefO2: return REPORT_LIST_ENUM.REPORT_LIST_Gas8RefO2;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas9RefO2: return REPORT_LIST_ENUM.REPORT_LIST_Gas9RefO2;

                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_NDIR_CO2RefO2: return REPORT_LIST_ENUM.REPORT_LIST_NDIR_CO2RefO2;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_NDIR_CORefO2: return REPORT_LIST_ENUM.REPORT_LIST_NDIR_CORefO2;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_NDIR_HCRefO2: return REPORT_LIST_ENUM.REPORT_LIST_NDIR_HCRefO2;

                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_NOxRefO2: return REPORT_LIST_ENUM.REPORT_LIST_NOxRefO2;

                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Draft: return REPORT_LIST_ENUM.REPORT_LIST_Draft;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Tsen: return REPORT_LIST_ENUM.REPORT_LIST_Tsen;

                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_COAUTO: return REPORT_LIST_ENUM.REPORT_LIST_COAUTO;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_COAUTORefO2: return REPORT_LIST_ENUM.REPORT_LIST_COAUTORefO2;

                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_FlowRate: return REPORT_LIST_ENUM.REPORT_LIST_FlowRate;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_PI: return REPORT_LIST_ENUM.REPORT_LIST_PI;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_P: return REPORT_LIST_ENUM.REPORT_LIST_P;

                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_NOx_ppm: return REPORT_LIST_ENUM.REPORT_LIST_NOx_ppm;

                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_NOxRefO2_ppm: return REPORT_LIST_ENUM.REPORT_LIST_NOxRefO2_ppm;

                // The names differ here (VPitot versus Pitot), so matching the two enums by name
                // would miss this pair.
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_VPitot: return REPORT_LIST_ENUM.REPORT_LIST_Pitot;

                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas1_ppm: return REPORT_LIST_ENUM.REPORT_LIST_Gas1_ppm;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas2_ppm: return REPORT_LIST_ENUM.REPORT_LIST_Gas2_ppm;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas3_ppm: return REPORT_LIST_ENUM.REPORT_LIST_Gas3_ppm;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas4_ppm: return REPORT_LIST_ENUM.REPORT_LIST_Gas4_ppm;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas5_ppm: return REPORT_LIST_ENUM.REPORT_LIST_Gas5_ppm;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas6_ppm: return REPORT_LIST_ENUM.REPORT_LIST_Gas6_ppm;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas7_ppm: return REPORT_LIST_ENUM.REPORT_LIST_Gas7_ppm;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas8_ppm: return REPORT_LIST_ENUM.REPORT_LIST_Gas8_ppm;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas9_ppm: return REPORT_LIST_ENUM.REPORT_LIST_Gas9_ppm;

                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_NDIR_CO_ppm: return REPORT_LIST_ENUM.REPORT_LIST_NDIR_CO_ppm;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_NDIR_HC_ppm: return REPORT_LIST_ENUM.REPORT_LIST_NDIR_HC_ppm;

                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas1RefO2_ppm: return REPORT_LIST_ENUM.REPORT_LIST_Gas1RefO2_ppm;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas2RefO2_ppm: return REPORT_LIST_ENUM.REPORT_LIST_Gas2RefO2_ppm;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas3RefO2_ppm: return REPORT_LIST_ENUM.REPORT_LIST_Gas3RefO2_ppm;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas4RefO2_ppm: return REPORT_LIST_ENUM.REPORT_LIST_Gas4RefO2_ppm;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas5RefO2_ppm: return REPORT_LIST_ENUM.REPORT_LIST_Gas5RefO2_ppm;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas6RefO2_ppm: return REPORT_LIST_ENUM.REPORT_LIST_Gas6RefO2_ppm;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas7RefO2_ppm: return REPORT_LIST_ENUM.REPORT_LIST_Gas7RefO2_ppm;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas8RefO2_ppm: return REPORT_LIST_ENUM.REPORT_LIST_Gas8RefO2_ppm;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas9RefO2_ppm: return REPORT_LIST_ENUM.REPORT_LIST_Gas9RefO2_ppm;

                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_NDIR_CORefO2_ppm: return REPORT_LIST_ENUM.REPORT_LIST_NDIR_CORefO2_ppm;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_NDIR_HCRefO2_ppm: return REPORT_LIST_ENUM.REPORT_LIST_NDIR_HCRefO2_ppm;

                // The report name adds an underscore (Carbon_Content), which is another pair that
                // name matching would miss.
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_CarbonContent: return REPORT_LIST_ENUM.REPORT_LIST_Carbon_Content;

                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_NDIR_CO2_1: return REPORT_LIST_ENUM.REPORT_LIST_NDIR_CO2_1;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_NDIR_CO2_2: return REPORT_LIST_ENUM.REPORT_LIST_NDIR_CO2_2;


                // The report names put MassFlow first. Gas10, Gas11 and Gas12 map to the NDIR CO2,
                // CO and HC report entries rather than to numbered gases.
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas1MassFlow: return REPORT_LIST_ENUM.REPORT_LIST_MassFlow_Gas1;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas2MassFlow: return REPORT_LIST_ENUM.REPORT_LIST_MassFlow_Gas2;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas3MassFlow: return REPORT_LIST_ENUM.REPORT_LIST_MassFlow_Gas3;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas4MassFlow: return REPORT_LIST_ENUM.REPORT_LIST_MassFlow_Gas4;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas5MassFlow: return REPORT_LIST_ENUM.REPORT_LIST_MassFlow_Gas5;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas6MassFlow: return REPORT_LIST_ENUM.REPORT_LIST_MassFlow_Gas6;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas7MassFlow: return REPORT_LIST_ENUM.REPORT_LIST_MassFlow_Gas7;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas8MassFlow: return REPORT_LIST_ENUM.REPORT_LIST_MassFlow_Gas8;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas9MassFlow: return REPORT_LIST_ENUM.REPORT_LIST_MassFlow_Gas9;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas10MassFlow: return REPORT_LIST_ENUM.REPORT_LIST_MassFlow_NDIR_CO2;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas11MassFlow: return REPORT_LIST_ENUM.REPORT_LIST_MassFlow_NDIR_CO;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas12MassFlow: return REPORT_LIST_ENUM.REPORT_LIST_MassFlow_NDIR_HC;

                // Volume flow uses the same numbering as mass flow, with Gas10 to Gas12 mapping to
                // the NDIR entries.
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas1VolumeFlow: return REPORT_LIST_ENUM.REPORT_LIST_VolumeFlow_Gas1;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas2VolumeFlow: return REPORT_LIST_ENUM.REPORT_LIST_VolumeFlow_Gas2;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas3VolumeFlow: return REPORT_LIST_ENUM.REPORT_LIST_VolumeFlow_Gas3;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas4VolumeFlow: return REPORT_LIST_ENUM.REPORT_LIST_VolumeFlow_Gas4;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas5VolumeFlow: return REPORT_LIST_ENUM.REPORT_LIST_VolumeFlow_Gas5;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas6VolumeFlow: return REPORT_LIST_ENUM.REPORT_LIST_VolumeFlow_Gas6;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas7VolumeFlow: return REPORT_LIST_ENUM.REPORT_LIST_VolumeFlow_Gas7;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas8VolumeFlow: return REPORT_LIST_ENUM.REPORT_LIST_VolumeFlow_Gas8;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas9VolumeFlow: return REPORT_LIST_ENUM.REPORT_LIST_VolumeFlow_Gas9;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas10VolumeFlow: return REPORT_LIST_ENUM.REPORT_LIST_VolumeFlow_NDIR_CO2;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas11VolumeFlow: return REPORT_LIST_ENUM.REPORT_LIST_VolumeFlow_NDIR_CO;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas12VolumeFlow: return REPORT_LIST_ENUM.REPORT_LIST_VolumeFlow_NDIR_HC;

                // MAX and DUMMY also map across, so Report2Analysis can return them for the
                // matching report values.
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_MAX: return REPORT_LIST_ENUM.REPORT_LIST_MAX;

                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_DUMMY: return REPORT_LIST_ENUM.REPORT_LIST_DUMMY;

                default:
                    // Any value without a case ends here, including bytes cast from outside the
                    // enum's defined values.
                    throw new NotImplementedException("Missing ANALYSIS to REPORT conversion for " + analysis.ToString());
            }
        }
        /// <summary>
        /// Converts a byte array of analysis codes into report codes, keeping their order. Entries
        /// with no conversion are logged and dropped instead of failing the whole call. Example:
        /// three input bytes where the middle one has no case give a two-byte result holding the
        /// first and third reports. A null array makes Select throw ArgumentNullException, which is
        /// not caught.
        /// </summary>
        public static byte[] Analysis2Reports(byte[] analysesList)
        {
            var result = new List<byte>();
            // Each byte is cast to the enum without validation, so codes that are not defined
            // values still reach Analysis2Report and are dropped there.
            foreach (var analysis in analysesList.Select(v => (ANALYSIS_LIST_ENUM)v))
            {
                try
                {
                    // Only NotImplementedException is caught, so only the default case of
                    // Analysis2Report leads to a skipped entry.
                    var report = Analysis2Report(analysis);
                    result.Add((byte)report);
                }
                catch (NotImplementedException e)
                {
                    // The failed value is logged along with the exception message, and the loop
                    // continues with the next byte.
                    Logger.E($"No conversion for ANALYSIS {analysis} to REPORT: {e.Message}");
                }
            }
            return result.ToArray();
        }
    }
}
