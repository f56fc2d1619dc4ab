/*
 * Supplies the K2 analyzer's report text. For each report-list code it gives a tag, a localized
 * label, a unit string and a formatted measured value, and it fills the plant-measure tables of a
 * report. GetTag, GetLabel, GetMU and GetValue all cast the same byte code to the K2
 * REPORT_LIST_ENUM, so one report row takes its tag, label, unit and value from four parallel
 * switches that must stay in step when a member is added. Labels and units read Configuration5 for
 * gas types, reference-O2 levels and units, and every text comes from the shared
 * LanguageManager.Instance, so output follows its current language. The bind* overrides each
 * append a string[rows, 4] grid to ReportData.PlantMeasures, and ConvertSnapToMemory turns a live
 * DataOutput into a memory slot so a snapshot can be reported like a stored sample.
 */
using MITEVEX.Lang;
using MITEVEX.Lang.Core;
using EllaLio.Core.Data.Analyzer;
using EllaLio.Core.K1.Data.Analyzer;
using EllaLio.Core.K2.Data.Analyzer;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace EllaLio.Core.K2.Report
{
    /// <summary>
    /// K2 specialization of the shared report strings manager. The base class holds the dealer and
    /// the shared tag constants, and it calls the bind* overrides below when it builds the
    /// plant-measure part of a report.
    /// </summary>
    public class K2ReportStringsManager : EllaLio.Core.Report.ReportStringsManager
    {
        /// <summary>
        /// Hands the dealer to the base class, which exposes it as this.Dealer. GetLabel and
        /// bindDraft compare it with DEALER_GALRELIA_AMERICAS, so the same code can print different
        /// labels and rows for different dealers. A null dealer never matches that value, so it
        /// always takes the non-Americas branches.
        /// </summary>
        public K2ReportStringsManager(EllaLio.Core.Data.Analyzer.DEALER_ENUM? dealer) : base(dealer) { }

        /// <summary>
        /// Maps a report-list code to the fixed, language-neutral tag that names the row in report
        /// output. The result never depends on configuration or language, and the j1Meas argument
        /// is not read. A code with no case returns the empty string, so callers must treat "" as
        /// "no tag".
        /// </summary>
        public override string GetTag(byte measType, EllaLio.Core.Report.J1MeasLabel j1Meas = null)
        {
            // Empty-string default, kept when no case matches, for example a byte value that
            // REPORT_LIST_ENUM does not define.
            string res = "";
            // Casting a byte to an enum never throws, even for undefined values. Unknown codes
            // therefore simply fall through the switch without matching anything.
            EllaLio.Core.K2.Data.Analyzer.REPORT_LIST_ENUM rEnum = (EllaLio.Core.K2.Data.Analyzer.REPORT_LIST_ENUM)measType;

            // Most tags are literal camel-case strings. A few come from constants on the base
            // ReportStringsManager so that they match the tags other analyzer managers emit for
            // the same quantity. The plain, _ppm, RefO2, MassFlow and VolumeFlow variants of one
            // gas each get a distinct tag.
            switch (rEnum)
            {
                // O2 and CO2 reuse the base-class tag constants rather than literals. Changing
                // those constants changes the tags for every manager that shares them.
                case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_GasO2: res = EllaLio.Core.Report.ReportStringsManager.TAG_02_PERC; break;
                case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_GasCO2: res = EllaLio.Core.Report.ReportStringsManager.TAG_C02_PERC; break;

                case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Lambda: res = "lambda"; break;
                case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_ExcAir: res = "airExcess"; break;

                // Flue and air temperature also use the shared base constants. The remaining
                // temperature tags below are local literals.
                case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Tflue: res = EllaLio.Core.Report.ReportStringsManager.TAG_T_FLUE; break;
                case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Tair: res = EllaLio.Core.Report.ReportStringsManager.TAG_T_AIR; break;
                case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Taux: res = "tAux"; break;
                case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Tpeltier: res = "tPeltier"; break;
                case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Thead: res = "tHead"; break;
                case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Those: res = "tHose"; break;
                case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_dT: res = "deltaT"; break;
                case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Qs: res = "qs"; break;
                case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Es: res = "es"; break;
                case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Ec: res = "ec"; break;
                case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Et: res = "et"; break;
                case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Qs_HHV: res = "qsPCS"; break;
                case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Qt_HHV: res = "qtPCS"; break;
                case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Es_HHV: res = "esPCS"; break;
                case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Ec_HHV: res = "ecPCS"; break;
                case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Et_HHV: res = "etPCS"; break;
                case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Gas1: res = "gas1"; break;
                case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Gas2: res = "gas2"; break;
                case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Gas3: res = "gas3"; break;
                case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Gas4: res = "gas4"; break;
                case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Gas5: res = "gas5"; break;
                case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Gas6: res = "gas6"; break;
                case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Gas7: res = "gas7"; break;
                case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Gas8: res = "gas8"; break;
                case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Gas9: res = "gas9"; break;
                // The three NDIR channels follow different patterns: CO2 and CO use literals,
                // while HC uses shared base constants here and in its RefO2 and ppm forms further
                // down.
                case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_NDIR_CO2: res = "NDIRCO2"; break;
                case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_NDIR_CO: res = "NDIRCO"; break;
                case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_NDIR_HC: res = EllaLio.Core.Report.ReportStringsManager.TAG_NDIRHC; break;
                case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_NOx: res = "gasNOx"; break;
                case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Gas1RefO2: res = "gas1RefO2"; break;
                case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Gas2RefO2: res = "gas2RefO2"; break;
                case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Gas3RefO2: res = "gas3RefO2"; break;
                case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Gas4RefO2: res = "gas4RefO2"; break;
                case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Gas5RefO2: res = "gas5RefO2"; break;
                case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Gas6RefO2: res = "gas6RefO2"; break;
                case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Gas7RefO2: res = "gas7RefO2"; break;
                case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Gas8RefO2: res = "gas8RefO2"; break;
                case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Gas9RefO2: res = "gas9RefO2"; break;
                case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_NDIR_CO2RefO2: res = "NDIRCO2RefO2"; break;
                case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_NDIR_CORefO2: res = "NDIRCORefO2"; break;
                case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_NDIR_HCRefO2: res = EllaLio.Core.Report.ReportStringsManager.TAG_NDIRHCREFO2; break;
                case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_NOxRefO2: res = "gasNOxRefO2"; break;
                case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Draft: res = "draft"; break;
                case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Smoke: res = "smoke"; break;
                // COmax is another shared base constant. Nearby rows such as draft, smoke and flow
                // temperature are local literals.
                case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_COmax: res = EllaLio.Core.Report.ReportStringsManager.TAG_CO_MAX; break;
                case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Tflow: res = "tFlow"; break;
                case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Pgas: res = "pGas"; break;
                case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Pitot: res = "gasVelocity"; break;
                case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_ThermalPower: res = "burnerPower"; break;
                case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_I_ion: res = "iIon"; break;
                case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Tsen: res = "tSen"; break;
                case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_COAUTO: res = "COAuto"; break;
                case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_COAUTORefO2: res = "COAutoRefO2"; break;
                case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_FlowRate: res = "flowRate"; break;
                case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_PI: res = "pi"; break;
                case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_P: res = "p"; break;
                case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_NOx_ppm: res = "gasNOxppm"; break;
                case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_NOxRefO2_ppm: res = "gasNOxRefO2ppm"; break;
                case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Gas1_ppm: res = "gas1ppm"; break;
                case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Gas2_ppm: res = "gas2ppm"; break;
                case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Gas3_ppm: res = "gas3ppm"; break;
                case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Gas4_ppm: res = "gas4ppm"; break;
                case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Gas5_ppm: res = "gas5ppm"; break;
                case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Gas6_ppm: res = "gas6ppm"; break;
                case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Gas7_ppm: res = "gas7ppm"; break;
                case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Gas8_ppm: res = "gas8ppm"; break;
                case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Gas9_ppm: res = "gas9ppm"; break;
                case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_NDIR_CO_ppm: res = "NDIRCOppm"; break;
                case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_NDIR_HC_ppm: res = EllaLio.Core.Report.ReportStringsManager.TAG_NDIRHCppm; break;
                case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Gas1RefO2_ppm: res = "gas1RefO2ppm"; break;
                case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Gas2RefO2_ppm: res = "gas2RefO2ppm"; break;
                case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Gas3RefO2_ppm: res = "gas3RefO2ppm"; break;
                case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Gas4RefO2_ppm: res = "gas4RefO2ppm"; break;
                case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Gas5RefO2_ppm: res = "gas5RefO2ppm"; break;
                case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Gas6RefO2_ppm: res = "gas6RefO2ppm"; break;
                case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Gas7RefO2_ppm: res = "gas7RefO2ppm"; break;
                case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Gas8RefO2_ppm: res = "gas8RefO2ppm"; break;
                case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Gas9RefO2_ppm: res = "gas9RefO2ppm"; break;
                case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_NDIR_CORefO2_ppm: res = "NDIRCORefO2ppm"; break;
                case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_NDIR_HCRefO2_ppm: res = EllaLio.Core.Report.ReportStringsManager.TAG_NDIRHCREFO2ppm; break;
                // The carbon-content code has a tag that differs in wording from its enum name.
                // Consumers match on the string, so it must not be renamed casually.
                case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Carbon_Content: res = "carbonTenor"; break;
                // The two extra NDIR CO2 codes get their own tags. GetValue prints the same CO2
                // reading for all three codes, changing only the resolution.
                case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_NDIR_CO2_1: res = "NDIRCO2_1"; break;
                case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_NDIR_CO2_2: res = "NDIRCO2_2"; break;
                // Twelve mass-flow codes, one per gas slot (nine gases plus three NDIR channels).
                // bindMassFlow's loop over twelve sensor indexes produces a matching set of rows.
                case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_MassFlow_Gas1: res = "gas1MassFlow"; break;
                case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_MassFlow_Gas2: res = "gas2MassFlow"; break;
                case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_MassFlow_Gas3: res = "gas3MassFlow"; break;
                case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_MassFlow_Gas4: res = "gas4MassFlow"; break;
                case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_MassFlow_Gas5: res = "gas5MassFlow"; break;
                case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_MassFlow_Gas6: res = "gas6MassFlow"; break;
                case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_MassFlow_Gas7: res = "gas7MassFlow"; break;
                case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_MassFlow_Gas8: res = "gas8MassFlow"; break;
                case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_MassFlow_Gas9: res = "gas9MassFlow"; break;
                case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_MassFlow_NDIR_CO2: res = "NDIRCO2MassFlow"; break;
                case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_MassFlow_NDIR_CO: res = "NDIRCOMassFlow"; break;
                case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_MassFlow_NDIR_HC: res = "NDIRHCMassFlow"; break;
                // Volume-flow tags follow the same gasN pattern for the nine gas slots. The NDIR
                // entries use their own names.
                case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_VolumeFlow_Gas1: res = "gas1VolumeFlow"; break;
                case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_VolumeFlow_Gas2: res = "gas2VolumeFlow"; break;
                case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_VolumeFlow_Gas3: res = "gas3VolumeFlow"; break;
                case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_VolumeFlow_Gas4: res = "gas4VolumeFlow"; break;
                case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_VolumeFlow_Gas5: res = "gas5VolumeFlow"; break;
                case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_VolumeFlow_Gas6: res = "gas6VolumeFlow"; break;
                case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_VolumeFlow_Gas7: res = "gas7VolumeFlow"; break;
                case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_VolumeFlow_Gas8: res = "gas8VolumeFlow"; break;
                case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_VolumeFlow_Gas9: res = "gas9VolumeFlow"; break;
                case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_VolumeFlow_NDIR_CO2: res = "NDIRCO2VolumeFlow"; break;
                case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_VolumeFlow_NDIR_CO: res = "NDIRCOVolumeFlow"; break;
                case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_VolumeFlow_NDIR_HC: res = "gas12VolumeFlow"; break;
            }

            // Returns the matched tag, or "" when no case applied.
            return res;
        }
        /// <summary>
        /// Builds the localized label for a report-list code. Fixed quantities take a translation
        /// key. Gas rows ask GetGasLabel for the configured gas name, with a flag for the
        /// reference-O2 form. Some rows append a unit or a reference-O2 percentage in brackets. The
        /// sensors list is passed through to GetGasLabel. The k1AData and j1Meas arguments are not
        /// read here. With a null cfg5 the whole switch is skipped and "" is returned.
        /// </summary>
        public override string GetLabel(byte reportListEnum, Configuration5 cfg5, System.Collections.Generic.List<EllaLio.Core.Data.Analyzer.SensorLib> sensors, K1AnalyzerData k1AData = null, EllaLio.Core.Report.J1MeasLabel j1Meas = null)
        {
            string res = "";
            // Every label branch may need cfg5, directly or through GetGasLabel and GetMU. A null
            // configuration therefore yields an empty label instead of an exception.
            if (cfg5 != null)
            {
                // Same unchecked byte-to-enum cast as in GetTag. An undefined code leaves res
                // empty.
                K2.Data.Analyzer.REPORT_LIST_ENUM rEnum = (K2.Data.Analyzer.REPORT_LIST_ENUM)reportListEnum;
                switch (rEnum)
                {
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_GasO2:
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_GasCO2:
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Lambda:
                        // The translation key is 2700 plus the numeric value of the code,
                        // formatted as a decimal string. A code worth 1 gives key "2701".
                        // Inserting or renumbering enum members shifts every key built this way.
                        res = LanguageManager.Instance.GetTranslation((2700 + (int)reportListEnum).ToString());
                        break;
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_ExcAir:
                        // Excess air is the first dealer-dependent label. Americas dealers get a
                        // fixed key, and all others get the computed 2700-plus-code key like the
                        // rows above.
                        if (this.Dealer == EllaLio.Core.Data.Analyzer.DEALER_ENUM.DEALER_GALRELIA_AMERICAS)
                            res = LanguageManager.Instance.GetTranslation("2823");
                        else
                            res = LanguageManager.Instance.GetTranslation((2700 + (int)reportListEnum).ToString());
                        break;
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Tflue:
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Tair:
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Taux:
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Tpeltier:
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Thead:
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Those:
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_dT:
                        // The seven temperature rows share the computed key, so their labels
                        // depend only on their enum values.
                        res = LanguageManager.Instance.GetTranslation((2700 + (int)reportListEnum).ToString());
                        break;

                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Qs: // +12
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Es:
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Ec:
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Et:
                        // For Americas dealers these efficiency and loss rows get a different base
                        // text plus a bracketed suffix. For other dealers the plain computed key
                        // is used without a suffix.
                        if (this.Dealer == EllaLio.Core.Data.Analyzer.DEALER_ENUM.DEALER_GALRELIA_AMERICAS)
                        {
                            // The number is the code value minus 12 plus 2812, so the code the
                            // existing note marks as 12 gives 2812. That number is cast to
                            // REPORT_LIST_ENUM before ToString, so GetTranslation receives the
                            // member's name when the enum defines that value and the plain digits
                            // otherwise. The suffix from key "2821" is then appended in brackets.
                            res = LanguageManager.Instance.GetTranslation(((K2.Data.Analyzer.REPORT_LIST_ENUM)(2812 + (int)reportListEnum - 12)).ToString()) + " (" + LanguageManager.Instance.GetTranslation("2821") + ")";
                        }
                        else
                            res = LanguageManager.Instance.GetTranslation((2700 + (int)reportListEnum).ToString());
                        break;

                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Qs_HHV: // +12
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Qt_HHV:
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Es_HHV:
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Ec_HHV:
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Et_HHV:
                        // The higher-heating-value rows mirror the group above the other way
                        // round. Americas dealers get the remapped text with no suffix, while
                        // other dealers get the computed key plus a bracketed suffix.
                        if (this.Dealer == EllaLio.Core.Data.Analyzer.DEALER_ENUM.DEALER_GALRELIA_AMERICAS)
                        {
                            // Same 2812-based remapping and enum cast as for the
                            // lower-heating-value group. The existing note marks the first member
                            // of this group as 12 as well.
                            res = LanguageManager.Instance.GetTranslation(((K2.Data.Analyzer.REPORT_LIST_ENUM)(2812 + (int)reportListEnum - 12)).ToString());
                        }
                        else
                            res = LanguageManager.Instance.GetTranslation((2700 + (int)reportListEnum).ToString()) + " (" + LanguageManager.Instance.GetTranslation("2822") + ")";
                        break;

                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Gas1:
                        // Gas slot labels come from GetGasLabel with the slot index. The false
                        // flag is what separates these plain rows from the RefO2 rows below, which
                        // pass true for the same slots.
                        res = GetGasLabel(EllaLio.Core.Data.Analyzer.Configuration5.GAS1_INDEX, false, cfg5, sensors);
                        break;
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Gas1_ppm:
                        // The _ppm rows reuse the plain gas label and append GetMU for the same
                        // code, separated by one space. The unit therefore becomes part of the
                        // label text.
                        res = GetGasLabel(EllaLio.Core.Data.Analyzer.Configuration5.GAS1_INDEX, false, cfg5, sensors) + " " + GetMU((byte)reportListEnum, cfg5);
                        break;
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Gas2:
                        res = GetGasLabel(EllaLio.Core.Data.Analyzer.Configuration5.GAS2_INDEX, false, cfg5, sensors);
                        break;
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Gas2_ppm:
                        res = GetGasLabel(EllaLio.Core.Data.Analyzer.Configuration5.GAS2_INDEX, false, cfg5, sensors) + " " + GetMU((byte)reportListEnum, cfg5);
                        break;
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Gas3:
                        res = GetGasLabel(EllaLio.Core.Data.Analyzer.Configuration5.GAS3_INDEX, false, cfg5, sensors);
                        break;
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Gas3_ppm:
                        res = GetGasLabel(EllaLio.Core.Data.Analyzer.Configuration5.GAS3_INDEX, false, cfg5, sensors) + " " + GetMU((byte)reportListEnum, cfg5);
                        break;
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Gas4:
                        res = GetGasLabel(EllaLio.Core.Data.Analyzer.Configuration5.GAS4_INDEX, false, cfg5, sensors);
                        break;
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Gas4_ppm:
                        res = GetGasLabel(EllaLio.Core.Data.Analyzer.Configuration5.GAS4_INDEX, false, cfg5, sensors) + " " + GetMU((byte)reportListEnum, cfg5);
                        break;
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Gas5:
                        res = GetGasLabel(EllaLio.Core.Data.Analyzer.Configuration5.GAS5_INDEX, false, cfg5, sensors);
                        break;
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Gas5_ppm:
                        res = GetGasLabel(EllaLio.Core.Data.Analyzer.Configuration5.GAS5_INDEX, false, cfg5, sensors) + " " + GetMU((byte)reportListEnum, cfg5);
                        break;
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Gas6:
                        res = GetGasLabel(EllaLio.Core.Data.Analyzer.Configuration5.GAS6_INDEX, false, cfg5, sensors);
                        break;
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Gas6_ppm:
                        res = GetGasLabel(EllaLio.Core.Data.Analyzer.Configuration5.GAS6_INDEX, false, cfg5, sensors) + " " + GetMU((byte)reportListEnum, cfg5);
                        break;
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Gas7:
                        res = GetGasLabel(EllaLio.Core.Data.Analyzer.Configuration5.GAS7_INDEX, false, cfg5, sensors);
                        break;
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Gas7_ppm:
                        res = GetGasLabel(EllaLio.Core.Data.Analyzer.Configuration5.GAS7_INDEX, false, cfg5, sensors) + " " + GetMU((byte)reportListEnum, cfg5);
                        break;
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Gas8:
                        res = GetGasLabel(EllaLio.Core.Data.Analyzer.Configuration5.GAS8_INDEX, false, cfg5, sensors);
                        break;
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Gas8_ppm:
                        res = GetGasLabel(EllaLio.Core.Data.Analyzer.Configuration5.GAS8_INDEX, false, cfg5, sensors) + " " + GetMU((byte)reportListEnum, cfg5);
                        break;
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Gas9:
                        res = GetGasLabel(EllaLio.Core.Data.Analyzer.Configuration5.GAS9_INDEX, false, cfg5, sensors);
                        break;
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Gas9_ppm:
                        res = GetGasLabel(EllaLio.Core.Data.Analyzer.Configuration5.GAS9_INDEX, false, cfg5, sensors) + " " + GetMU((byte)reportListEnum, cfg5);
                        break;
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_NDIR_CO2:
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_NDIR_CO2_1:
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_NDIR_CO2_2:
                        // All three NDIR CO2 codes share one label from the CO2 infrared slot.
                        // Only GetValue tells them apart, by resolution.
                        res = GetGasLabel(EllaLio.Core.Data.Analyzer.Configuration5.NDIR_CO2IR_INDEX, false, cfg5, sensors);
                        break;
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_NDIR_CO:
                        res = GetGasLabel(EllaLio.Core.Data.Analyzer.Configuration5.NDIR_COIR_INDEX, false, cfg5, sensors);
                        break;
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_NDIR_CO_ppm:
                        res = GetGasLabel(EllaLio.Core.Data.Analyzer.Configuration5.NDIR_COIR_INDEX, false, cfg5, sensors) + " " + GetMU((byte)reportListEnum, cfg5);
                        break;
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_NDIR_HC:
                        res = GetGasLabel(EllaLio.Core.Data.Analyzer.Configuration5.NDIR_HCIR_INDEX, false, cfg5, sensors);
                        break;
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_NDIR_HC_ppm:
                        res = GetGasLabel(EllaLio.Core.Data.Analyzer.Configuration5.NDIR_HCIR_INDEX, false, cfg5, sensors) + " " + GetMU((byte)reportListEnum, cfg5);
                        break;
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_NOx:
                        // NOx has no sensor slot of its own here, so it uses the computed
                        // 2700-plus-code key instead of GetGasLabel.
                        res = LanguageManager.Instance.GetTranslation((2700 + (int)reportListEnum).ToString());
                        break;
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Gas1RefO2:
                        // The RefO2 rows pass true to GetGasLabel for the same slot index. The
                        // _ppm RefO2 rows then append the unit exactly as the plain _ppm rows do.
                        res = GetGasLabel(EllaLio.Core.Data.Analyzer.Configuration5.GAS1_INDEX, true, cfg5, sensors);
                        break;
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Gas1RefO2_ppm:
                        res = GetGasLabel(EllaLio.Core.Data.Analyzer.Configuration5.GAS1_INDEX, true, cfg5, sensors) + " " + GetMU((byte)reportListEnum, cfg5);
                        break;
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Gas2RefO2:
                        res = GetGasLabel(EllaLio.Core.Data.Analyzer.Configuration5.GAS2_INDEX, true, cfg5, sensors);
                        break;
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Gas2RefO2_ppm:
                        res = GetGasLabel(EllaLio.Core.Data.Analyzer.Configuration5.GAS2_INDEX, true, cfg5, sensors) + " " + GetMU((byte)reportListEnum, cfg5);
                        break;
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Gas3RefO2:
                        res = GetGasLabel(EllaLio.Core.Data.Analyzer.Configuration5.GAS3_INDEX, true, cfg5, sensors);
                        break;
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Gas3RefO2_ppm:
                        res = GetGasLabel(EllaLio.Core.Data.Analyzer.Configuration5.GAS3_INDEX, true, cfg5, sensors) + " " + GetMU((byte)reportListEnum, cfg5);
                        break;
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Gas4RefO2:
                        res = GetGasLabel(EllaLio.Core.Data.Analyzer.Configuration5.GAS4_INDEX, true, cfg5, sensors);
                        break;
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Gas4RefO2_ppm:
                        res = GetGasLabel(EllaLio.Core.Data.Analyzer.Configuration5.GAS4_INDEX, true, cfg5, sensors) + " " + GetMU((byte)reportListEnum, cfg5);
                        break;
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Gas5RefO2:
                        res = GetGasLabel(EllaLio.Core.Data.Analyzer.Configuration5.GAS5_INDEX, true, cfg5, sensors);
                        break;
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Gas5RefO2_ppm:
                        res = GetGasLabel(EllaLio.Core.Data.Analyzer.Configuration5.GAS5_INDEX, true, cfg5, sensors) + " " + GetMU((byte)reportListEnum, cfg5);
                        break;
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Gas6RefO2:
                        res = GetGasLabel(EllaLio.Core.Data.Analyzer.Configuration5.GAS6_INDEX, true, cfg5, sensors);
                        break;
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Gas6RefO2_ppm:
                        res = GetGasLabel(EllaLio.Core.Data.Analyzer.Configuration5.GAS6_INDEX, true, cfg5, sensors) + " " + GetMU((byte)reportListEnum, cfg5);
                        break;
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Gas7RefO2:
                        res = GetGasLabel(EllaLio.Core.Data.Analyzer.Configuration5.GAS7_INDEX, true, cfg5, sensors);
                        break;
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Gas7RefO2_ppm:
                        res = GetGasLabel(EllaLio.Core.Data.Analyzer.Configuration5.GAS7_INDEX, true, cfg5, sensors) + " " + GetMU((byte)reportListEnum, cfg5);
                        break;
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Gas8RefO2:
                        res = GetGasLabel(EllaLio.Core.Data.Analyzer.Configuration5.GAS8_INDEX, true, cfg5, sensors);
                        break;
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Gas8RefO2_ppm:
                        res = GetGasLabel(EllaLio.Core.Data.Analyzer.Configuration5.GAS8_INDEX, true, cfg5, sensors) + " " + GetMU((byte)reportListEnum, cfg5);
                        break;
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Gas9RefO2:
                        res = GetGasLabel(EllaLio.Core.Data.Analyzer.Configuration5.GAS9_INDEX, true, cfg5, sensors);
                        break;
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Gas9RefO2_ppm:
                        res = GetGasLabel(EllaLio.Core.Data.Analyzer.Configuration5.GAS9_INDEX, true, cfg5, sensors) + " " + GetMU((byte)reportListEnum, cfg5);
                        break;
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_NDIR_CO2RefO2:
                        res = GetGasLabel(EllaLio.Core.Data.Analyzer.Configuration5.NDIR_CO2IR_INDEX, true, cfg5, sensors);
                        break;
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_NDIR_CORefO2:
                        res = GetGasLabel(EllaLio.Core.Data.Analyzer.Configuration5.NDIR_COIR_INDEX, true, cfg5, sensors);
                        break;
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_NDIR_CORefO2_ppm:
                        res = GetGasLabel(EllaLio.Core.Data.Analyzer.Configuration5.NDIR_COIR_INDEX, true, cfg5, sensors) + " " + GetMU((byte)reportListEnum, cfg5);
                        break;
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_NDIR_HCRefO2:
                        res = GetGasLabel(EllaLio.Core.Data.Analyzer.Configuration5.NDIR_HCIR_INDEX, true, cfg5, sensors);
                        break;
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_NDIR_HCRefO2_ppm:
                        res = GetGasLabel(EllaLio.Core.Data.Analyzer.Configuration5.NDIR_HCIR_INDEX, true, cfg5, sensors) + " " + GetMU((byte)reportListEnum, cfg5);
                        break;
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_NOxRefO2:
                        // NOx referenced to O2 shows the configured reference level with one
                        // decimal and InvariantCulture, so the separator is always a dot. A level
                        // of 3 prints as "(3.0%)" whatever the UI language.
                        res = LanguageManager.Instance.GetTranslation("2733") + " (" + cfg5.RefO2NOxDec.ToString("0.0", System.Globalization.CultureInfo.InvariantCulture) + "%)";
                        break;
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Draft:
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Smoke:
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_COmax:
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Tflow:
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Pgas:
                        // Draft, smoke, COmax, flow temperature and gas pressure again use the
                        // computed 2700-plus-code key.
                        res = LanguageManager.Instance.GetTranslation((2700 + (int)reportListEnum).ToString());
                        break;
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Pitot:
                        // From here on, several rows use fixed keys instead of the computed one.
                        // Their text does not move if enum values change.
                        res = LanguageManager.Instance.GetTranslation("2752");
                        break;
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_ThermalPower:
                        res = LanguageManager.Instance.GetTranslation("2753");
                        break;
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_I_ion:
                        res = LanguageManager.Instance.GetTranslation("2754");
                        break;
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Tsen:
                        res = LanguageManager.Instance.GetTranslation("2760");
                        break;
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_COAUTO:
                        res = LanguageManager.Instance.GetTranslation("2761");
                        break;
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_COAUTORefO2:
                        // The CO auto RefO2 label reuses the CO auto text and appends
                        // cfg5.RefO2CO, not the NOx reference level, formatted with one invariant
                        // decimal, for example "(6.0%)".
                        res = LanguageManager.Instance.GetTranslation("2761") + " (" + cfg5.RefO2CO.ToString("0.0", System.Globalization.CultureInfo.InvariantCulture) + "%)";
                        break;
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_FlowRate:
                        res = LanguageManager.Instance.GetTranslation("2763");
                        break;
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_PI:
                        // PI and P take their labels from keys outside the 27xx range used by most
                        // other rows.
                        res = LanguageManager.Instance.GetTranslation("1134");
                        break;
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_P:
                        res = LanguageManager.Instance.GetTranslation("0482");
                        break;
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_NOx_ppm:
                        res = LanguageManager.Instance.GetTranslation("2764");
                        break;
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_NOxRefO2_ppm:
                        // NOx ppm referenced to O2 repeats the NOx ppm text with the NOx reference
                        // level in brackets, formatted like the NOxRefO2 row above.
                        res = LanguageManager.Instance.GetTranslation("2764") + " (" + cfg5.RefO2NOxDec.ToString("0.0", System.Globalization.CultureInfo.InvariantCulture) + "%)";
                        break;
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Carbon_Content:
                        // Carbon content reads the translation through the manager's integer
                        // indexer instead of GetTranslation with a string key.
                        res = LanguageManager.Instance[2785, false];
                        break;

                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_MassFlow_Gas1:
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_MassFlow_Gas2:
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_MassFlow_Gas3:
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_MassFlow_Gas4:
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_MassFlow_Gas5:
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_MassFlow_Gas6:
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_MassFlow_Gas7:
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_MassFlow_Gas8:
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_MassFlow_Gas9:
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_MassFlow_NDIR_CO2:
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_MassFlow_NDIR_CO:
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_MassFlow_NDIR_HC:
                        // The gas slot is GAS1_INDEX plus the code's distance from MassFlow_Gas1,
                        // so MassFlow_Gas1 maps to GAS1_INDEX and each later member to the next
                        // slot. This requires the twelve mass-flow members to be consecutive in
                        // the enum and in the same order as the configuration's slot indexes. The
                        // label is the translation at index 1159, a space, and the gas name from
                        // GetGasLabel called with an extra true argument.
                        res = LanguageManager.Instance[1159, false] + " " + GetGasLabel((byte)(EllaLio.Core.Data.Analyzer.Configuration5.GAS1_INDEX + ((K2.Data.Analyzer.REPORT_LIST_ENUM)(int)rEnum - K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_MassFlow_Gas1)), false, cfg5, sensors, true);
                        break;
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_VolumeFlow_Gas1:
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_VolumeFlow_Gas2:
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_VolumeFlow_Gas3:
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_VolumeFlow_Gas4:
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_VolumeFlow_Gas5:
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_VolumeFlow_Gas6:
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_VolumeFlow_Gas7:
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_VolumeFlow_Gas8:
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_VolumeFlow_Gas9:
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_VolumeFlow_NDIR_CO2:
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_VolumeFlow_NDIR_CO:
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_VolumeFlow_NDIR_HC:
                        // Volume flow uses the same offset arithmetic, measured from
                        // VolumeFlow_Gas1, and puts the translation at index 1160 before the gas
                        // name. Reordering either enum block changes which gas each row names.
                        res = LanguageManager.Instance[1160, false] + " " + GetGasLabel((byte)(EllaLio.Core.Data.Analyzer.Configuration5.GAS1_INDEX + ((K2.Data.Analyzer.REPORT_LIST_ENUM)(int)rEnum - K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_VolumeFlow_Gas1)), false, cfg5, sensors, true);
                        break;
                }
            }

            // Returns "" for a null configuration or an unmatched code.
            return res;
        }
        /// <summary>
        /// Returns the unit string printed beside a report-list value. Percent-style and fixed rows
        /// use translation key "0235" or a constant from DataStructs. Gas rows ask
        /// K2DataStructsFunctions.F24GetMUGas for the configured gas type, so the unit follows
        /// cfg5. The analysesMUForJ1 and k1AData arguments are not read. A null cfg5 or an
        /// unmatched code gives "".
        /// </summary>
        public override string GetMU(byte measType, Configuration5 cfg5, byte? analysesMUForJ1 = null, K1AnalyzerData k1AData = null)
        {
            string res = "";

            // Units for gases, temperatures and pressures come from the configuration, so without
            // cfg5 no unit can be chosen and the method returns "".
            if (cfg5 != null)
            {
                switch ((K2.Data.Analyzer.REPORT_LIST_ENUM)measType)
                {
                    case EllaLio.Core.K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_GasO2:
                    case EllaLio.Core.K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_GasCO2:
                        // O2 and CO2 share the same unit text as excess air, the efficiency rows
                        // and PI further down.
                        res = LanguageManager.Instance.GetTranslation("0235");
                        break;
                    case EllaLio.Core.K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Lambda:
                        // Lambda is unitless, so its unit column stays empty.
                        res = "";
                        break;
                    case EllaLio.Core.K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_ExcAir:
                        res = LanguageManager.Instance.GetTranslation("0235");
                        break;
                    case EllaLio.Core.K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Tflue:
                    case EllaLio.Core.K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Tair:
                    case EllaLio.Core.K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Taux:
                    case EllaLio.Core.K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Tpeltier:
                    case EllaLio.Core.K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Thead:
                    case EllaLio.Core.K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Those:
                    case EllaLio.Core.K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_dT:
                        // All temperature rows take the unit F24GetMUGas gives for TYPE_T_TcK
                        // under the current configuration. GetValue converts the same readings
                        // with cfg5.UnitT, so the unit and the number follow the same setting.
                        res = EllaLio.Core.K2.Data.Analyzer.K2DataStructsFunctions.F24GetMUGas(EllaLio.Core.Data.Analyzer.MEAS_TYPE_ENUM.TYPE_T_TcK, cfg5);
                        break;

                    case EllaLio.Core.K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Qs:
                    case EllaLio.Core.K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Es:
                    case EllaLio.Core.K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Ec:
                    case EllaLio.Core.K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Et:
                    case EllaLio.Core.K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Qs_HHV:
                    case EllaLio.Core.K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Qt_HHV:
                    case EllaLio.Core.K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Es_HHV:
                    case EllaLio.Core.K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Ec_HHV:
                    case EllaLio.Core.K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Et_HHV:
                        // The loss and efficiency rows, in both heating-value forms, all use the
                        // same fixed unit as O2 and CO2.
                        res = LanguageManager.Instance.GetTranslation("0235");
                        break;

                    case EllaLio.Core.K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Gas1:
                        // The gas type in each slot comes from cfg5.GetTypeGas, so the unit
                        // follows whatever sensor is configured there, not the slot number.
                        res = EllaLio.Core.K2.Data.Analyzer.K2DataStructsFunctions.F24GetMUGas(cfg5.GetTypeGas(EllaLio.Core.Data.Analyzer.Configuration5.GAS1_INDEX), cfg5);
                        break;
                    case EllaLio.Core.K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Gas2:
                        res = EllaLio.Core.K2.Data.Analyzer.K2DataStructsFunctions.F24GetMUGas(cfg5.GetTypeGas(EllaLio.Core.Data.Analyzer.Configuration5.GAS2_INDEX), cfg5);
                        break;
                    case EllaLio.Core.K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Gas3:
                        res = EllaLio.Core.K2.Data.Analyzer.K2DataStructsFunctions.F24GetMUGas(cfg5.GetTypeGas(EllaLio.Core.Data.Analyzer.Configuration5.GAS3_INDEX), cfg5);
                        break;
                    case EllaLio.Core.K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Gas4:
                        res = EllaLio.Core.K2.Data.Analyzer.K2DataStructsFunctions.F24GetMUGas(cfg5.GetTypeGas(EllaLio.Core.Data.Analyzer.Configuration5.GAS4_INDEX), cfg5);
                        break;
                    case EllaLio.Core.K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Gas5:
                        res = EllaLio.Core.K2.Data.Analyzer.K2DataStructsFunctions.F24GetMUGas(cfg5.GetTypeGas(EllaLio.Core.Data.Analyzer.Configuration5.GAS5_INDEX), cfg5);
                        break;
                    case EllaLio.Core.K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Gas6:
                        res = EllaLio.Core.K2.Data.Analyzer.K2DataStructsFunctions.F24GetMUGas(cfg5.GetTypeGas(EllaLio.Core.Data.Analyzer.Configuration5.GAS6_INDEX), cfg5);
                        break;
                    case EllaLio.Core.K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Gas7:
                        res = EllaLio.Core.K2.Data.Analyzer.K2DataStructsFunctions.F24GetMUGas(cfg5.GetTypeGas(EllaLio.Core.Data.Analyzer.Configuration5.GAS7_INDEX), cfg5);
                        break;
                    case EllaLio.Core.K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Gas8:
                        res = EllaLio.Core.K2.Data.Analyzer.K2DataStructsFunctions.F24GetMUGas(cfg5.GetTypeGas(EllaLio.Core.Data.Analyzer.Configuration5.GAS8_INDEX), cfg5);
                        break;
                    case EllaLio.Core.K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Gas9:
                        res = EllaLio.Core.K2.Data.Analyzer.K2DataStructsFunctions.F24GetMUGas(cfg5.GetTypeGas(EllaLio.Core.Data.Analyzer.Configuration5.GAS9_INDEX), cfg5);
                        break;
                    case EllaLio.Core.K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_NDIR_CO2:
                    case EllaLio.Core.K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_NDIR_CO2_1:
                    case EllaLio.Core.K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_NDIR_CO2_2:
                        // All three NDIR CO2 codes share the CO2 infrared slot's unit, matching
                        // their shared label.
                        res = EllaLio.Core.K2.Data.Analyzer.K2DataStructsFunctions.F24GetMUGas(cfg5.GetTypeGas(EllaLio.Core.Data.Analyzer.Configuration5.NDIR_CO2IR_INDEX), cfg5);
                        break;
                    case EllaLio.Core.K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_NDIR_CO:
                        res = EllaLio.Core.K2.Data.Analyzer.K2DataStructsFunctions.F24GetMUGas(cfg5.GetTypeGas(EllaLio.Core.Data.Analyzer.Configuration5.NDIR_COIR_INDEX), cfg5);
                        break;
                    case EllaLio.Core.K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_NDIR_HC:
                        res = EllaLio.Core.K2.Data.Analyzer.K2DataStructsFunctions.F24GetMUGas(cfg5.GetTypeGas(EllaLio.Core.Data.Analyzer.Configuration5.NDIR_HCIR_INDEX), cfg5);
                        break;
                    case EllaLio.Core.K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_NOx:
                        // NOx takes the unit configured for NO. The plain and RefO2 NOx rows
                        // therefore always show the same unit.
                        res = EllaLio.Core.K2.Data.Analyzer.K2DataStructsFunctions.F24GetMUGas(MEAS_TYPE_ENUM.TYPE_NO, cfg5);
                        break;
                    case EllaLio.Core.K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Gas1RefO2:
                        // RefO2 rows use the same unit as the plain row for that slot. Only the
                        // label and the value differ.
                        res = EllaLio.Core.K2.Data.Analyzer.K2DataStructsFunctions.F24GetMUGas(cfg5.GetTypeGas(EllaLio.Core.Data.Analyzer.Configuration5.GAS1_INDEX), cfg5);
                        break;
                    case EllaLio.Core.K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Gas2RefO2:
                        res = EllaLio.Core.K2.Data.Analyzer.K2DataStructsFunctions.F24GetMUGas(cfg5.GetTypeGas(EllaLio.Core.Data.Analyzer.Configuration5.GAS2_INDEX), cfg5);
                        break;
                    case EllaLio.Core.K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Gas3RefO2:
                        res = EllaLio.Core.K2.Data.Analyzer.K2DataStructsFunctions.F24GetMUGas(cfg5.GetTypeGas(EllaLio.Core.Data.Analyzer.Configuration5.GAS3_INDEX), cfg5);
                        break;
                    case EllaLio.Core.K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Gas4RefO2:
                        res = EllaLio.Core.K2.Data.Analyzer.K2DataStructsFunctions.F24GetMUGas(cfg5.GetTypeGas(EllaLio.Core.Data.Analyzer.Configuration5.GAS4_INDEX), cfg5);
                        break;
                    case EllaLio.Core.K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Gas5RefO2:
                        res = EllaLio.Core.K2.Data.Analyzer.K2DataStructsFunctions.F24GetMUGas(cfg5.GetTypeGas(EllaLio.Core.Data.Analyzer.Configuration5.GAS5_INDEX), cfg5);
                        break;
                    case EllaLio.Core.K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Gas6RefO2:
                        res = EllaLio.Core.K2.Data.Analyzer.K2DataStructsFunctions.F24GetMUGas(cfg5.GetTypeGas(EllaLio.Core.Data.Analyzer.Configuration5.GAS6_INDEX), cfg5);
                        break;
                    case EllaLio.Core.K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Gas7RefO2:
                        res = EllaLio.Core.K2.Data.Analyzer.K2DataStructsFunctions.F24GetMUGas(cfg5.GetTypeGas(EllaLio.Core.Data.Analyzer.Configuration5.GAS7_INDEX), cfg5);
                        break;
                    case EllaLio.Core.K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Gas8RefO2:
                        res = EllaLio.Core.K2.Data.Analyzer.K2DataStructsFunctions.F24GetMUGas(cfg5.GetTypeGas(EllaLio.Core.Data.Analyzer.Configuration5.GAS8_INDEX), cfg5);
                        break;
                    case EllaLio.Core.K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Gas9RefO2:
                        res = EllaLio.Core.K2.Data.Analyzer.K2DataStructsFunctions.F24GetMUGas(cfg5.GetTypeGas(EllaLio.Core.Data.Analyzer.Configuration5.GAS9_INDEX), cfg5);
                        break;
                    case EllaLio.Core.K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_NDIR_CO2RefO2:
                        res = EllaLio.Core.K2.Data.Analyzer.K2DataStructsFunctions.F24GetMUGas(cfg5.GetTypeGas(EllaLio.Core.Data.Analyzer.Configuration5.NDIR_CO2IR_INDEX), cfg5);
                        break;
                    case EllaLio.Core.K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_NDIR_CORefO2:
                        res = EllaLio.Core.K2.Data.Analyzer.K2DataStructsFunctions.F24GetMUGas(cfg5.GetTypeGas(EllaLio.Core.Data.Analyzer.Configuration5.NDIR_COIR_INDEX), cfg5);
                        break;
                    case EllaLio.Core.K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_NDIR_HCRefO2:
                        res = EllaLio.Core.K2.Data.Analyzer.K2DataStructsFunctions.F24GetMUGas(cfg5.GetTypeGas(EllaLio.Core.Data.Analyzer.Configuration5.NDIR_HCIR_INDEX), cfg5);
                        break;
                    case EllaLio.Core.K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_NOxRefO2:
                        res = EllaLio.Core.K2.Data.Analyzer.K2DataStructsFunctions.F24GetMUGas(MEAS_TYPE_ENUM.TYPE_NO, cfg5);
                        break;
                    case EllaLio.Core.K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Draft:
                        // MU_PRESSURE is indexed by the configured draft pressure unit. If that
                        // index is out of range, the exception is swallowed and the unit stays ""
                        // instead of failing the report.
                        try
                        {
                            res = EllaLio.Core.Data.Analyzer.DataStructs.MU_PRESSURE[(int)cfg5.UnitPDraft];
                        }
                        catch { }
                        break;
                    case EllaLio.Core.K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_COmax:
                        // COmax always shows the first entry of the standard concentration unit
                        // table, regardless of configuration.
                        res = EllaLio.Core.Data.Analyzer.DataStructs.MU_STANDARD_CONCENTRATION[0];
                        break;
                    case EllaLio.Core.K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Tflow:
                        // Flow temperature uses the same temperature unit as the other temperature
                        // rows.
                        res = EllaLio.Core.K2.Data.Analyzer.K2DataStructsFunctions.F24GetMUGas(EllaLio.Core.Data.Analyzer.MEAS_TYPE_ENUM.TYPE_T_TcK, cfg5);
                        break;
                    case EllaLio.Core.K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Pgas:
                        try
                        {
                            // Gas pressure indexes MU_PRESSURE with cfg5.UnitP, not the draft
                            // unit, and falls back to "" on a bad index just like the draft row.
                            res = EllaLio.Core.Data.Analyzer.DataStructs.MU_PRESSURE[(int)cfg5.UnitP];
                        }
                        catch { }
                        break;
                    case EllaLio.Core.K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Pitot:
                        // Pitot velocity takes its unit from TYPE_VELOCITY_GAS. GetValue converts
                        // the value with cfg5.PitotUnit.
                        res = EllaLio.Core.K2.Data.Analyzer.K2DataStructsFunctions.F24GetMUGas(EllaLio.Core.Data.Analyzer.MEAS_TYPE_ENUM.TYPE_VELOCITY_GAS, cfg5);
                        break;
                    case EllaLio.Core.K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_ThermalPower:
                        // Thermal power uses a fixed translated unit. GetValue prints it with two
                        // decimals.
                        res = LanguageManager.Instance.GetTranslation("0248");
                        break;
                    case EllaLio.Core.K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_I_ion:
                        res = EllaLio.Core.K2.Data.Analyzer.K2DataStructsFunctions.F24GetMUGas(MEAS_TYPE_ENUM.TYPE_Iion, cfg5);
                        break;
                    case EllaLio.Core.K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Tsen:
                        // The sensor temperature row uses the same temperature unit as the flue
                        // and air rows.
                        res = EllaLio.Core.K2.Data.Analyzer.K2DataStructsFunctions.F24GetMUGas(MEAS_TYPE_ENUM.TYPE_T_TcK, cfg5);
                        break;
                    case EllaLio.Core.K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_COAUTO:
                        // CO auto and its RefO2 form share the TYPE_CO_AUTO unit.
                        res = EllaLio.Core.K2.Data.Analyzer.K2DataStructsFunctions.F24GetMUGas(EllaLio.Core.Data.Analyzer.MEAS_TYPE_ENUM.TYPE_CO_AUTO, cfg5);
                        break;
                    case EllaLio.Core.K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_COAUTORefO2:
                        res = EllaLio.Core.K2.Data.Analyzer.K2DataStructsFunctions.F24GetMUGas(EllaLio.Core.Data.Analyzer.MEAS_TYPE_ENUM.TYPE_CO_AUTO, cfg5);
                        break;
                    case EllaLio.Core.K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_FlowRate:
                        res = EllaLio.Core.K2.Data.Analyzer.K2DataStructsFunctions.F24GetMUGas(EllaLio.Core.Data.Analyzer.MEAS_TYPE_ENUM.TYPE_FLOW_RATE, cfg5);
                        break;
                    case EllaLio.Core.K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_PI:
                        // PI shares the fixed unit text used by O2 and CO2.
                        res = LanguageManager.Instance.GetTranslation("0235");
                        break;
                    case EllaLio.Core.K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_P:
                        // P takes the unit for TYPE_P_HIGH. bindPressure and bindTightness label
                        // their pressure rows the same way.
                        res = EllaLio.Core.K2.Data.Analyzer.K2DataStructsFunctions.F24GetMUGas(MEAS_TYPE_ENUM.TYPE_P_HIGH, cfg5);
                        break;
                    case EllaLio.Core.K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_NOx_ppm:
                    case EllaLio.Core.K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_NOxRefO2_ppm:
                        // The NOx ppm rows always show the ppm entry of the NO concentration
                        // table, whatever unit is configured. This matches GetValue, which prints
                        // those rows without unit conversion.
                        res = EllaLio.Core.Data.Analyzer.DataStructs.MU_NO_CONCENTRATION[EllaLio.Core.Data.Analyzer.DataStructs.MU_NO_CONCENTRATION_PPM_INDEX];
                        break;
                    case EllaLio.Core.K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Gas1_ppm:
                        // The _ppm rows add a true third argument to F24GetMUGas. That argument is
                        // the only difference from the plain gas case, so a _ppm row can show a
                        // different unit string for the same gas type.
                        res = EllaLio.Core.K2.Data.Analyzer.K2DataStructsFunctions.F24GetMUGas(cfg5.GetTypeGas(EllaLio.Core.Data.Analyzer.Configuration5.GAS1_INDEX), cfg5, true);
                        break;
                    case EllaLio.Core.K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Gas2_ppm:
                        res = EllaLio.Core.K2.Data.Analyzer.K2DataStructsFunctions.F24GetMUGas(cfg5.GetTypeGas(EllaLio.Core.Data.Analyzer.Configuration5.GAS2_INDEX), cfg5, true);
                        break;
                    case EllaLio.Core.K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Gas3_ppm:
                        res = EllaLio.Core.K2.Data.Analyzer.K2DataStructsFunctions.F24GetMUGas(cfg5.GetTypeGas(EllaLio.Core.Data.Analyzer.Configuration5.GAS3_INDEX), cfg5, true);
                        break;
                    case EllaLio.Core.K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Gas4_ppm:
                        res = EllaLio.Core.K2.Data.Analyzer.K2DataStructsFunctions.F24GetMUGas(cfg5.GetTypeGas(EllaLio.Core.Data.Analyzer.Configuration5.GAS4_INDEX), cfg5, true);
                        break;
                    case EllaLio.Core.K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Gas5_ppm:
                        res = EllaLio.Core.K2.Data.Analyzer.K2DataStructsFunctions.F24GetMUGas(cfg5.GetTypeGas(EllaLio.Core.Data.Analyzer.Configuration5.GAS5_INDEX), cfg5, true);
                        break;
                    case EllaLio.Core.K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Gas6_ppm:
                        res = EllaLio.Core.K2.Data.Analyzer.K2DataStructsFunctions.F24GetMUGas(cfg5.GetTypeGas(EllaLio.Core.Data.Analyzer.Configuration5.GAS6_INDEX), cfg5, true);
                        break;
                    case EllaLio.Core.K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Gas7_ppm:
                        res = EllaLio.Core.K2.Data.Analyzer.K2DataStructsFunctions.F24GetMUGas(cfg5.GetTypeGas(EllaLio.Core.Data.Analyzer.Configuration5.GAS7_INDEX), cfg5, true);
                        break;
                    case EllaLio.Core.K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Gas8_ppm:
                        res = EllaLio.Core.K2.Data.Analyzer.K2DataStructsFunctions.F24GetMUGas(cfg5.GetTypeGas(EllaLio.Core.Data.Analyzer.Configuration5.GAS8_INDEX), cfg5, true);
                        break;
                    case EllaLio.Core.K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Gas9_ppm:
                        res = EllaLio.Core.K2.Data.Analyzer.K2DataStructsFunctions.F24GetMUGas(cfg5.GetTypeGas(EllaLio.Core.Data.Analyzer.Configuration5.GAS9_INDEX), cfg5, true);
                        break;
                    case EllaLio.Core.K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_NDIR_CO_ppm:
                        res = EllaLio.Core.K2.Data.Analyzer.K2DataStructsFunctions.F24GetMUGas(cfg5.GetTypeGas(EllaLio.Core.Data.Analyzer.Configuration5.NDIR_COIR_INDEX), cfg5, true);
                        break;
                    case EllaLio.Core.K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_NDIR_HC_ppm:
                        res = EllaLio.Core.K2.Data.Analyzer.K2DataStructsFunctions.F24GetMUGas(cfg5.GetTypeGas(EllaLio.Core.Data.Analyzer.Configuration5.NDIR_HCIR_INDEX), cfg5, true);
                        break;
                    case EllaLio.Core.K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Gas1RefO2_ppm:
                        res = EllaLio.Core.K2.Data.Analyzer.K2DataStructsFunctions.F24GetMUGas(cfg5.GetTypeGas(EllaLio.Core.Data.Analyzer.Configuration5.GAS1_INDEX), cfg5, true);
                        break;
                    case EllaLio.Core.K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Gas2RefO2_ppm:
                        res = EllaLio.Core.K2.Data.Analyzer.K2DataStructsFunctions.F24GetMUGas(cfg5.GetTypeGas(EllaLio.Core.Data.Analyzer.Configuration5.GAS2_INDEX), cfg5, true);
                        break;
                    case EllaLio.Core.K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Gas3RefO2_ppm:
                        res = EllaLio.Core.K2.Data.Analyzer.K2DataStructsFunctions.F24GetMUGas(cfg5.GetTypeGas(EllaLio.Core.Data.Analyzer.Configuration5.GAS3_INDEX), cfg5, true);
                        break;
                    case EllaLio.Core.K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Gas4RefO2_ppm:
                        res = EllaLio.Core.K2.Data.Analyzer.K2DataStructsFunctions.F24GetMUGas(cfg5.GetTypeGas(EllaLio.Core.Data.Analyzer.Configuration5.GAS4_INDEX), cfg5, true);
                        break;
                    case EllaLio.Core.K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Gas5RefO2_ppm:
                        res = EllaLio.Core.K2.Data.Analyzer.K2DataStructsFunctions.F24GetMUGas(cfg5.GetTypeGas(EllaLio.Core.Data.Analyzer.Configuration5.GAS5_INDEX), cfg5, true);
                        break;
                    case EllaLio.Core.K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Gas6RefO2_ppm:
                        res = EllaLio.Core.K2.Data.Analyzer.K2DataStructsFunctions.F24GetMUGas(cfg5.GetTypeGas(EllaLio.Core.Data.Analyzer.Configuration5.GAS6_INDEX), cfg5, true);
                        break;
                    case EllaLio.Core.K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Gas7RefO2_ppm:
                        res = EllaLio.Core.K2.Data.Analyzer.K2DataStructsFunctions.F24GetMUGas(cfg5.GetTypeGas(EllaLio.Core.Data.Analyzer.Configuration5.GAS7_INDEX), cfg5, true);
                        break;
                    case EllaLio.Core.K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Gas8RefO2_ppm:
                        res = EllaLio.Core.K2.Data.Analyzer.K2DataStructsFunctions.F24GetMUGas(cfg5.GetTypeGas(EllaLio.Core.Data.Analyzer.Configuration5.GAS8_INDEX), cfg5, true);
                        break;
                    case EllaLio.Core.K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Gas9RefO2_ppm:
                        res = EllaLio.Core.K2.Data.Analyzer.K2DataStructsFunctions.F24GetMUGas(cfg5.GetTypeGas(EllaLio.Core.Data.Analyzer.Configuration5.GAS9_INDEX), cfg5, true);
                        break;
                    case EllaLio.Core.K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_NDIR_CORefO2_ppm:
                        res = EllaLio.Core.K2.Data.Analyzer.K2DataStructsFunctions.F24GetMUGas(cfg5.GetTypeGas(EllaLio.Core.Data.Analyzer.Configuration5.NDIR_COIR_INDEX), cfg5, true);
                        break;
                    case EllaLio.Core.K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_NDIR_HCRefO2_ppm:
                        res = EllaLio.Core.K2.Data.Analyzer.K2DataStructsFunctions.F24GetMUGas(cfg5.GetTypeGas(EllaLio.Core.Data.Analyzer.Configuration5.NDIR_HCIR_INDEX), cfg5, true);
                        break;
                    case EllaLio.Core.K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Carbon_Content:
                        // Carbon content, mass flow and volume flow use the first entry of their
                        // DataStructs unit tables, independent of configuration.
                        res = EllaLio.Core.Data.Analyzer.DataStructs.MU_CARBON_TENOR_CONCENTRATION[0];
                        break;


                    case EllaLio.Core.K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_MassFlow_Gas1:
                    case EllaLio.Core.K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_MassFlow_Gas2:
                    case EllaLio.Core.K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_MassFlow_Gas3:
                    case EllaLio.Core.K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_MassFlow_Gas4:
                    case EllaLio.Core.K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_MassFlow_Gas5:
                    case EllaLio.Core.K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_MassFlow_Gas6:
                    case EllaLio.Core.K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_MassFlow_Gas7:
                    case EllaLio.Core.K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_MassFlow_Gas8:
                    case EllaLio.Core.K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_MassFlow_Gas9:
                    case EllaLio.Core.K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_MassFlow_NDIR_CO2:
                    case EllaLio.Core.K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_MassFlow_NDIR_CO:
                    case EllaLio.Core.K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_MassFlow_NDIR_HC:
                        // All twelve mass-flow codes share one unit, just as all twelve
                        // volume-flow codes share the next one.
                        res = EllaLio.Core.Data.Analyzer.DataStructs.MU_MASSFLOW[0];
                        break;

                    case EllaLio.Core.K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_VolumeFlow_Gas1:
                    case EllaLio.Core.K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_VolumeFlow_Gas2:
                    case EllaLio.Core.K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_VolumeFlow_Gas3:
                    case EllaLio.Core.K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_VolumeFlow_Gas4:
                    case EllaLio.Core.K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_VolumeFlow_Gas5:
                    case EllaLio.Core.K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_VolumeFlow_Gas6:
                    case EllaLio.Core.K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_VolumeFlow_Gas7:
                    case EllaLio.Core.K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_VolumeFlow_Gas8:
                    case EllaLio.Core.K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_VolumeFlow_Gas9:
                    case EllaLio.Core.K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_VolumeFlow_NDIR_CO2:
                    case EllaLio.Core.K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_VolumeFlow_NDIR_CO:
                    case EllaLio.Core.K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_VolumeFlow_NDIR_HC:
                        res = EllaLio.Core.Data.Analyzer.DataStructs.MU_VOLUMEFLOW[0];
                        break;
                }
            }
            // Returns "" when cfg5 is null, the code is unmatched, or a pressure unit index
            // failed.
            return res;
        }
        /// <summary>
        /// Formats the measured value for one report-list code from a stored sample and reports
        /// whether it is in alarm. Each case reads either the K2Analysis raw data or the
        /// K2Calculation results, converts the number to the configured unit, and renders it
        /// through m64.ToString or a calculation string property. Gas rows go through GetGasValue,
        /// GetGasRefO2Value, GetGasMassFlowValue or GetGasVolumeFlowValue. Cases that read unit
        /// settings need a non-null cfg5. j1Meas is not read.
        /// </summary>
        public override string GetValue(byte measType, MemorySlotSampleLib sampleLib, EllaLio.Core.Data.Analyzer.FuelLib fuel, Configuration5 cfg5, EllaLio.Core.Report.J1MeasLabel j1Meas, out bool alarmed)
        {
            // The out flag starts false. Rows that never set it, such as lambda or the efficiency
            // rows, always report no alarm.
            alarmed = false;
            EllaLio.Core.Data.Analyzer.Sample oSample = sampleLib as EllaLio.Core.Data.Analyzer.Sample;
            // The default text is returned unchanged when the sample is not a K2 sample with K2
            // calculation and analysis, when fuel is null, or when a case finds nothing present.
            String result = LangConsts.DEFAULT_VALUE;
            K2.Data.Analyzer.REPORT_LIST_ENUM rEnum = (K2.Data.Analyzer.REPORT_LIST_ENUM)measType;

            // Every case below needs K2-specific members, so a non-K2 sample or a missing fuel
            // skips the whole switch instead of throwing. cfg5 is not part of this check.
            if ((oSample != null)
                && (oSample is K2Sample)
                && (oSample.Calculation != null && oSample.Calculation is K2Calculation)
                && (oSample.Analysis != null && oSample.Analysis is K2Analysis)
                && (fuel != null))
            {
                // Both casts are safe after the type checks above, so neither result is null
                // inside the switch.
                K2Calculation oCalculation = oSample.Calculation as K2Calculation;
                K2Analysis oAnalysis = oSample.Analysis as K2Analysis;

                // Cases that read a stored reading copy it into a new m64 first. Unit conversion
                // and the Resol and Alarm changes then act on that copy, not on the sample's own
                // field.
                switch (rEnum)
                {
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_GasO2:
                        // The alarm comes from the calculation's instance record, while the
                        // printed text comes from the separate GasO2 string property. The two must
                        // describe the same reading.
                        alarmed = oCalculation.instance.gasO2.Alarmed;
                        result = oCalculation.GasO2;
                        break;
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_GasCO2:
                        alarmed = oCalculation.instance.gasCO2.Alarmed;
                        result = oCalculation.GasCO2;
                        break;
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Lambda:
                        // Lambda and excess air are printed straight from calculation strings,
                        // with no unit conversion and no alarm.
                        result = oCalculation.Lambda;
                        break;
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_ExcAir:
                        result = oCalculation.ExcAir;
                        break;
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Tflue:
                        alarmed = oAnalysis.Tflue.Alarmed;
                        // Temperatures are wrapped in a new m64 and converted to cfg5.UnitT before
                        // formatting. The alarm flag is read from the raw reading, not from the
                        // converted value.
                        result = DataStructsFunctions.UnitConv_T(new EllaLio.Core.Data.Analyzer.m64(oAnalysis.Tflue), cfg5.UnitT).ToString();
                        break;
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Tair:
                        alarmed = oAnalysis.Tair.Alarmed;
                        result = DataStructsFunctions.UnitConv_T(new EllaLio.Core.Data.Analyzer.m64(oAnalysis.Tair), cfg5.UnitT).ToString();
                        break;
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Taux:
                        alarmed = oAnalysis.Taux.Alarmed;
                        result = DataStructsFunctions.UnitConv_T(new EllaLio.Core.Data.Analyzer.m64(oAnalysis.Taux), cfg5.UnitT).ToString();
                        break;
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Tpeltier:
                        // Heated-probe temperatures are converted to the configured unit, then
                        // printed with Resol set to 0 and the value divided by 10. A converted
                        // value of 235 is stored as 23.5 before formatting.
                        EllaLio.Core.Data.Analyzer.m64 m64peltier = DataStructsFunctions.UnitConv_T(new EllaLio.Core.Data.Analyzer.m64(oAnalysis.HeatedProbe.Tpeltier), cfg5.UnitT);
                        m64peltier.Resol = 0;
                        m64peltier.SetDecimal((decimal)m64peltier.Value / 10);
                        result = m64peltier.ToString();
                        break;
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Thead:
                        EllaLio.Core.Data.Analyzer.m64 m64head = DataStructsFunctions.UnitConv_T(new EllaLio.Core.Data.Analyzer.m64(oAnalysis.HeatedProbe.Thead), cfg5.UnitT);
                        m64head.Resol = 0;
                        m64head.SetDecimal((decimal)m64head.Value / 10);
                        result = m64head.ToString();
                        break;
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Those:
                        EllaLio.Core.Data.Analyzer.m64 m64hose = DataStructsFunctions.UnitConv_T(new EllaLio.Core.Data.Analyzer.m64(oAnalysis.HeatedProbe.Those), cfg5.UnitT);
                        m64hose.Resol = 0;
                        m64hose.SetDecimal((decimal)m64hose.Value / 10);
                        result = m64hose.ToString();
                        break;
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_dT:
                        // The temperature difference uses UnitConv_dT, a conversion for
                        // differences, instead of UnitConv_T.
                        EllaLio.Core.Data.Analyzer.m64 m64dT = DataStructsFunctions.UnitConv_dT(oCalculation.M64DT, cfg5.UnitT);
                        // Resol -1 plus a division by 100 reformats the difference. A converted
                        // value of 1234 becomes 12.34 before ToString.
                        m64dT.Resol = -1;
                        m64dT.SetDecimal((decimal)m64dT.Value / 100);
                        result = m64dT.ToString();
                        break;
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Qs:
                        // The efficiency and loss rows, in both heating-value forms, are
                        // ready-made strings on the calculation and are printed as they are.
                        result = oCalculation.Qs;
                        break;
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Es:
                        result = oCalculation.Es;
                        break;
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Ec:
                        result = oCalculation.Ec;
                        break;
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Et:
                        result = oCalculation.Et;
                        break;
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Qs_HHV:
                        result = oCalculation.QsHHV;
                        break;
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Qt_HHV:
                        result = oCalculation.QtHHV;
                        break;
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Es_HHV:
                        result = oCalculation.EsHHV;
                        break;
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Ec_HHV:
                        result = oCalculation.EcHHV;
                        break;
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Et_HHV:
                        result = oCalculation.EtHHV;
                        break;
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Gas1:
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Gas1_ppm:
                        // Plain and _ppm codes for a slot print the same GetGasValue result. Only
                        // the unit in the label or unit column differs between them.
                        EllaLio.Core.Data.Analyzer.m64 m64Gas1 = GetGasValue(oAnalysis, oCalculation, fuel, Configuration5.GAS1_INDEX, cfg5);
                        // The alarm flag comes from the converted m64 that GetGasValue returns.
                        alarmed = m64Gas1.Alarm;
                        result = m64Gas1.ToString();
                        break;
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Gas2:
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Gas2_ppm:
                        EllaLio.Core.Data.Analyzer.m64 m64Gas2 = GetGasValue(oAnalysis, oCalculation, fuel, Configuration5.GAS2_INDEX, cfg5);
                        alarmed = m64Gas2.Alarm;
                        result = m64Gas2.ToString();
                        break;
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Gas3:
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Gas3_ppm:
                        EllaLio.Core.Data.Analyzer.m64 m64Gas3 = GetGasValue(oAnalysis, oCalculation, fuel, Configuration5.GAS3_INDEX, cfg5);
                        alarmed = m64Gas3.Alarm;
                        result = m64Gas3.ToString();
                        break;
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Gas4:
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Gas4_ppm:
                        EllaLio.Core.Data.Analyzer.m64 m64Gas4 = GetGasValue(oAnalysis, oCalculation, fuel, Configuration5.GAS4_INDEX, cfg5);
                        alarmed = m64Gas4.Alarm;
                        result = m64Gas4.ToString();
                        break;
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Gas5:
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Gas5_ppm:
                        EllaLio.Core.Data.Analyzer.m64 m64Gas5 = GetGasValue(oAnalysis, oCalculation, fuel, Configuration5.GAS5_INDEX, cfg5);
                        alarmed = m64Gas5.Alarm;
                        result = m64Gas5.ToString();
                        break;
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Gas6:
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Gas6_ppm:
                        EllaLio.Core.Data.Analyzer.m64 m64Gas6 = GetGasValue(oAnalysis, oCalculation, fuel, Configuration5.GAS6_INDEX, cfg5);
                        alarmed = m64Gas6.Alarm;
                        result = m64Gas6.ToString();
                        break;
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Gas7:
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Gas7_ppm:
                        EllaLio.Core.Data.Analyzer.m64 m64Gas7 = GetGasValue(oAnalysis, oCalculation, fuel, Configuration5.GAS7_INDEX, cfg5);
                        alarmed = m64Gas7.Alarm;
                        result = m64Gas7.ToString();
                        break;
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Gas8:
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Gas8_ppm:
                        EllaLio.Core.Data.Analyzer.m64 m64Gas8 = GetGasValue(oAnalysis, oCalculation, fuel, Configuration5.GAS8_INDEX, cfg5);
                        alarmed = m64Gas8.Alarm;
                        result = m64Gas8.ToString();
                        break;
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Gas9:
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Gas9_ppm:
                        EllaLio.Core.Data.Analyzer.m64 m64Gas9 = GetGasValue(oAnalysis, oCalculation, fuel, Configuration5.GAS9_INDEX, cfg5);
                        alarmed = m64Gas9.Alarm;
                        result = m64Gas9.ToString();
                        break;
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_NDIR_CO2:
                        EllaLio.Core.Data.Analyzer.m64 m64NDIR_CO2 = GetGasValue(oAnalysis, oCalculation, fuel, Configuration5.NDIR_CO2IR_INDEX, cfg5);
                        alarmed = m64NDIR_CO2.Alarm;
                        result = m64NDIR_CO2.ToString();
                        break;
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_NDIR_CO2_1:
                        // The second and third NDIR CO2 codes read the same CO2 infrared value as
                        // the plain code and only set Resol to -1 or -2 before formatting. The
                        // same reading is thus offered at three resolutions.
                        EllaLio.Core.Data.Analyzer.m64 m64NDIR_CO2_1 = GetGasValue(oAnalysis, oCalculation, fuel, Configuration5.NDIR_CO2IR_INDEX, cfg5);
                        alarmed = m64NDIR_CO2_1.Alarm;
                        m64NDIR_CO2_1.Resol = -1;
                        result = m64NDIR_CO2_1.ToString();
                        break;
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_NDIR_CO2_2:
                        EllaLio.Core.Data.Analyzer.m64 m64NDIR_CO2_2 = GetGasValue(oAnalysis, oCalculation, fuel, Configuration5.NDIR_CO2IR_INDEX, cfg5);
                        alarmed = m64NDIR_CO2_2.Alarm;
                        m64NDIR_CO2_2.Resol = -2;
                        result = m64NDIR_CO2_2.ToString();
                        break;
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_NDIR_CO:
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_NDIR_CO_ppm:
                        EllaLio.Core.Data.Analyzer.m64 m64NDIR_CO = GetGasValue(oAnalysis, oCalculation, fuel, Configuration5.NDIR_COIR_INDEX, cfg5);
                        alarmed = m64NDIR_CO.Alarm;
                        result = m64NDIR_CO.ToString();
                        break;
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_NDIR_HC:
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_NDIR_HC_ppm:
                        EllaLio.Core.Data.Analyzer.m64 m64NDIR_HC = GetGasValue(oAnalysis, oCalculation, fuel, Configuration5.NDIR_HCIR_INDEX, cfg5);
                        alarmed = m64NDIR_HC.Alarm;
                        result = m64NDIR_HC.ToString();
                        break;
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_NOx:
                        // NOx starts from the calculated value. An absent reading is printed as it
                        // is, and its own alarm flag is reported.
                        EllaLio.Core.Data.Analyzer.m64 m64_NOx = oCalculation.M64GasNOx;
                        if (m64_NOx.Status != EllaLio.Core.Data.Analyzer.MEAS_STATUS_ENUM.MEAS_ABSENT)
                        {
                            // Only a reading with OK status is checked by UnitGasEnergy. When that
                            // returns true, the printed number is replaced by the zero-reference
                            // NOx value M64GasNOxRef0.
                            if (m64_NOx.Status == EllaLio.Core.Data.Analyzer.MEAS_STATUS_ENUM.MEAS_OK)
                            {
                                if (EllaLio.Core.Data.Analyzer.DataStructsFunctions.UnitGasEnergy(m64_NOx, cfg5))
                                {
                                    m64_NOx = oCalculation.M64GasNOxRef0;
                                }
                            }
                            // Any present reading, OK or not, is converted for the fuel and
                            // configuration before formatting. Fuel is cast to Fuel, which would
                            // throw InvalidCastException if the FuelLib were some other type.
                            m64_NOx = EllaLio.Core.Data.Analyzer.DataStructsFunctions.UnitConvGas(m64_NOx, (EllaLio.Core.Data.Analyzer.Fuel)fuel, cfg5);
                        }
                        alarmed = m64_NOx.Alarm;
                        result = m64_NOx.ToString();
                        break;
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Gas1RefO2:
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Gas1RefO2_ppm:
                        // RefO2 gas rows print GetGasRefO2Value for the slot. Like the plain rows,
                        // the _ppm form shares the same number.
                        EllaLio.Core.Data.Analyzer.m64 m64Gas1RefO2 = GetGasRefO2Value(oCalculation, fuel, Configuration5.GAS1_INDEX, cfg5);
                        alarmed = m64Gas1RefO2.Alarm;
                        result = m64Gas1RefO2.ToString();
                        break;
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Gas2RefO2:
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Gas2RefO2_ppm:
                        EllaLio.Core.Data.Analyzer.m64 m64Gas2RefO2 = GetGasRefO2Value(oCalculation, fuel, Configuration5.GAS2_INDEX, cfg5);
                        alarmed = m64Gas2RefO2.Alarm;
                        result = m64Gas2RefO2.ToString();
                        break;
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Gas3RefO2:
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Gas3RefO2_ppm:
                        EllaLio.Core.Data.Analyzer.m64 m64Gas3RefO2 = GetGasRefO2Value(oCalculation, fuel, Configuration5.GAS3_INDEX, cfg5);
                        alarmed = m64Gas3RefO2.Alarm;
                        result = m64Gas3RefO2.ToString();
                        break;
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Gas4RefO2:
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Gas4RefO2_ppm:
                        EllaLio.Core.Data.Analyzer.m64 m64Gas4RefO2 = GetGasRefO2Value(oCalculation, fuel, Configuration5.GAS4_INDEX, cfg5);
                        alarmed = m64Gas4RefO2.Alarm;
                        result = m64Gas4RefO2.ToString();
                        break;
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Gas5RefO2:
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Gas5RefO2_ppm:
                        EllaLio.Core.Data.Analyzer.m64 m64Gas5RefO2 = GetGasRefO2Value(oCalculation, fuel, Configuration5.GAS5_INDEX, cfg5);
                        alarmed = m64Gas5RefO2.Alarm;
                        result = m64Gas5RefO2.ToString();
                        break;
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Gas6RefO2:
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Gas6RefO2_ppm:
                        EllaLio.Core.Data.Analyzer.m64 m64Gas6RefO2 = GetGasRefO2Value(oCalculation, fuel, Configuration5.GAS6_INDEX, cfg5);
                        alarmed = m64Gas6RefO2.Alarm;
                        result = m64Gas6RefO2.ToString();
                        break;
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Gas7RefO2:
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Gas7RefO2_ppm:
                        EllaLio.Core.Data.Analyzer.m64 m64Gas7RefO2 = GetGasRefO2Value(oCalculation, fuel, Configuration5.GAS7_INDEX, cfg5);
                        alarmed = m64Gas7RefO2.Alarm;
                        result = m64Gas7RefO2.ToString();
                        break;
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Gas8RefO2:
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Gas8RefO2_ppm:
                        EllaLio.Core.Data.Analyzer.m64 m64Gas8RefO2 = GetGasRefO2Value(oCalculation, fuel, Configuration5.GAS8_INDEX, cfg5);
                        alarmed = m64Gas8RefO2.Alarm;
                        result = m64Gas8RefO2.ToString();
                        break;
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Gas9RefO2:
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Gas9RefO2_ppm:
                        EllaLio.Core.Data.Analyzer.m64 m64Gas9RefO2 = GetGasRefO2Value(oCalculation, fuel, Configuration5.GAS9_INDEX, cfg5);
                        alarmed = m64Gas9RefO2.Alarm;
                        result = m64Gas9RefO2.ToString();
                        break;
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_NDIR_CO2RefO2:
                        EllaLio.Core.Data.Analyzer.m64 m64NDIR_CO2RefO2 = GetGasRefO2Value(oCalculation, fuel, Configuration5.NDIR_CO2IR_INDEX, cfg5);
                        alarmed = m64NDIR_CO2RefO2.Alarm;
                        result = m64NDIR_CO2RefO2.ToString();
                        break;
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_NDIR_CORefO2:
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_NDIR_CORefO2_ppm:
                        EllaLio.Core.Data.Analyzer.m64 m64NDIR_CORefO2 = GetGasRefO2Value(oCalculation, fuel, Configuration5.NDIR_COIR_INDEX, cfg5);
                        alarmed = m64NDIR_CORefO2.Alarm;
                        result = m64NDIR_CORefO2.ToString();
                        break;
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_NDIR_HCRefO2:
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_NDIR_HCRefO2_ppm:
                        EllaLio.Core.Data.Analyzer.m64 m64NDIR_HCRefO2 = GetGasRefO2Value(oCalculation, fuel, Configuration5.NDIR_HCIR_INDEX, cfg5);
                        alarmed = m64NDIR_HCRefO2.Alarm;
                        result = m64NDIR_HCRefO2.ToString();
                        break;
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_NOxRefO2:
                        // Unlike plain NOx, the RefO2 value is checked with UnitGasEnergy whatever
                        // its status, and may be swapped for M64GasNOxRef0 before the absent test.
                        EllaLio.Core.Data.Analyzer.m64 m64_NOxRefO2 = oCalculation.M64GasNOxRefO2;

                        if (EllaLio.Core.Data.Analyzer.DataStructsFunctions.UnitGasEnergy(m64_NOxRefO2, cfg5))
                        {
                            m64_NOxRefO2 = oCalculation.M64GasNOxRef0;
                        }
                        if (m64_NOxRefO2.Status != EllaLio.Core.Data.Analyzer.MEAS_STATUS_ENUM.MEAS_ABSENT)
                        {
                            // The alarm is cleared before conversion, so alarmed ends up false
                            // unless UnitConvGas sets it again.
                            m64_NOxRefO2.Alarm = false;
                            m64_NOxRefO2 = EllaLio.Core.Data.Analyzer.DataStructsFunctions.UnitConvGas(m64_NOxRefO2, (EllaLio.Core.Data.Analyzer.Fuel)fuel, cfg5);
                        }
                        alarmed = m64_NOxRefO2.Alarm;
                        result = m64_NOxRefO2.ToString();
                        break;
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Draft:
                        // Draft prefers Draft.P from the draft measurement. Pdraft is used only
                        // when Draft.P is absent.
                        EllaLio.Core.Data.Analyzer.m64 m64Draft = new EllaLio.Core.Data.Analyzer.m64(oAnalysis.Draft.P);
                        EllaLio.Core.Data.Analyzer.m64 m64DraftP = new EllaLio.Core.Data.Analyzer.m64(oAnalysis.Pdraft);
                        // Only the value actually printed is converted to cfg5.UnitPDraft. Its
                        // alarm flag is read after conversion.
                        if (m64Draft.Status != EllaLio.Core.Data.Analyzer.MEAS_STATUS_ENUM.MEAS_ABSENT)
                        {
                            m64Draft = EllaLio.Core.Data.Analyzer.DataStructsFunctions.UnitConv_P(m64Draft, cfg5.UnitPDraft);
                            alarmed = m64Draft.Alarm;
                            result = m64Draft.ToString();
                        }
                        else if (m64DraftP.Status != EllaLio.Core.Data.Analyzer.MEAS_STATUS_ENUM.MEAS_ABSENT)
                        {
                            m64DraftP = EllaLio.Core.Data.Analyzer.DataStructsFunctions.UnitConv_P(m64DraftP, cfg5.UnitPDraft);
                            alarmed = m64DraftP.Alarm;
                            result = m64DraftP.ToString();
                        }
                        else
                        {
                            // With both readings absent, the absent Draft.P is formatted as it is,
                            // so the text is whatever m64.ToString gives for an absent value.
                            alarmed = m64Draft.Alarm;
                            result = m64Draft.ToString();
                        }
                        break;
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Smoke:
                        // Smoke is printed from the analysis's own string property, with no unit
                        // and no alarm.
                        result = oAnalysis.SmokeToString;
                        break;
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_COmax:
                        // COmax, flow temperature, gas pressure, ionization current and P keep the
                        // default text unless their reading is present. The alarm flag is also
                        // only set when present.
                        result = LangConsts.DEFAULT_VALUE;
                        EllaLio.Core.Data.Analyzer.m64 m64COmax = new EllaLio.Core.Data.Analyzer.m64(oAnalysis.AmbientGas.COmax);
                        if (m64COmax.Status != EllaLio.Core.Data.Analyzer.MEAS_STATUS_ENUM.MEAS_ABSENT)
                        {
                            alarmed = m64COmax.Alarm;
                            result = m64COmax.ToString();
                        }
                        break;
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Tflow:
                        result = LangConsts.DEFAULT_VALUE;
                        EllaLio.Core.Data.Analyzer.m64 m64Tflow = new EllaLio.Core.Data.Analyzer.m64(oAnalysis.Temperature.Tflow);
                        if (m64Tflow.Status != EllaLio.Core.Data.Analyzer.MEAS_STATUS_ENUM.MEAS_ABSENT)
                        {
                            alarmed = m64Tflow.Alarm;
                            result = DataStructsFunctions.UnitConv_T(m64Tflow, cfg5.UnitT).ToString();
                        }
                        break;
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Pgas:
                        result = LangConsts.DEFAULT_VALUE;
                        // Gas pressure prefers Pressure.P and falls back to Pgas, converting
                        // whichever is used to cfg5.UnitP. The P row further down repeats this
                        // same logic.
                        EllaLio.Core.Data.Analyzer.m64 m64Pressure = new EllaLio.Core.Data.Analyzer.m64(oAnalysis.Pressure.P);
                        EllaLio.Core.Data.Analyzer.m64 m64Gas = new EllaLio.Core.Data.Analyzer.m64(oAnalysis.Pgas);
                        if (m64Pressure.Status != EllaLio.Core.Data.Analyzer.MEAS_STATUS_ENUM.MEAS_ABSENT)
                        {
                            alarmed = m64Pressure.Alarm;
                            result = DataStructsFunctions.UnitConv_P(m64Pressure, cfg5.UnitP).ToString();
                        }
                        else if (m64Gas.Status != EllaLio.Core.Data.Analyzer.MEAS_STATUS_ENUM.MEAS_ABSENT)
                        {
                            alarmed = m64Gas.Alarm;
                            result = DataStructsFunctions.UnitConv_P(m64Gas, cfg5.UnitP).ToString();
                        }
                        break;
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Pitot:
                        // Velocity prefers Pitot.v and falls back to VPitot, converting with
                        // cfg5.PitotUnit. With both absent the default text stays.
                        EllaLio.Core.Data.Analyzer.m64 m64Pitot = new EllaLio.Core.Data.Analyzer.m64(oAnalysis.Pitot.v);
                        EllaLio.Core.Data.Analyzer.m64 m64VPitot = new EllaLio.Core.Data.Analyzer.m64(oAnalysis.VPitot);
                        if (m64Pitot.Status != EllaLio.Core.Data.Analyzer.MEAS_STATUS_ENUM.MEAS_ABSENT)
                        {
                            m64Pitot = EllaLio.Core.Data.Analyzer.DataStructsFunctions.UnitConv_Velocity(m64Pitot, cfg5.PitotUnit);
                            alarmed = m64Pitot.Alarm;
                            result = m64Pitot.ToString();
                        }
                        else if (m64VPitot.Status != EllaLio.Core.Data.Analyzer.MEAS_STATUS_ENUM.MEAS_ABSENT)
                        {
                            m64VPitot = EllaLio.Core.Data.Analyzer.DataStructsFunctions.UnitConv_Velocity(m64VPitot, cfg5.PitotUnit);
                            alarmed = m64VPitot.Alarm;
                            result = m64VPitot.ToString();
                        }
                        break;
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_ThermalPower:
                        result = LangConsts.DEFAULT_VALUE;
                        // A pwr of -1 or less means no value and keeps the default text.
                        if (oAnalysis.ThermalPower.pwr > -1)
                        {
                            // The stored power is divided by 100 and printed with 2 decimals in
                            // the language's culture. A pwr of 2450 is passed on as 24.5.
                            result = NumUtils.Stored(((decimal)oAnalysis.ThermalPower.pwr) / 100, 2, LanguageManager.Instance.Culture.Name);
                        }
                        break;
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_I_ion:
                        result = LangConsts.DEFAULT_VALUE;
                        EllaLio.Core.Data.Analyzer.m64 m64Iion = new EllaLio.Core.Data.Analyzer.m64(oAnalysis.Ionization.I);
                        if (m64Iion.Status != EllaLio.Core.Data.Analyzer.MEAS_STATUS_ENUM.MEAS_ABSENT)
                        {
                            alarmed = m64Iion.Alarm;
                            result = m64Iion.ToString();
                        }
                        break;
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Tsen:
                        // The sensor temperature is handled like the flue and air temperatures:
                        // alarm from the raw reading, value converted to cfg5.UnitT.
                        alarmed = oAnalysis.Tsen.Alarmed;
                        result = DataStructsFunctions.UnitConv_T(new EllaLio.Core.Data.Analyzer.m64(oAnalysis.Tsen), cfg5.UnitT).ToString();
                        break;
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_COAUTO:
                        // CO auto follows the same steps as plain NOx. Only an OK reading is
                        // checked by UnitGasEnergy and may be replaced by M64GasCOAutoRef0, then
                        // any present reading is converted for fuel and configuration.
                        EllaLio.Core.Data.Analyzer.m64 m64COAuto = new EllaLio.Core.Data.Analyzer.m64(oAnalysis.GasCOAuto);
                        if (m64COAuto.Status != EllaLio.Core.Data.Analyzer.MEAS_STATUS_ENUM.MEAS_ABSENT)
                        {
                            if (m64COAuto.Status == EllaLio.Core.Data.Analyzer.MEAS_STATUS_ENUM.MEAS_OK)
                            {
                                if (EllaLio.Core.Data.Analyzer.DataStructsFunctions.UnitGasEnergy(m64COAuto, cfg5))
                                {
                                    m64COAuto = new EllaLio.Core.Data.Analyzer.m64(oCalculation.M64GasCOAutoRef0);
                                }
                            }
                            m64COAuto = EllaLio.Core.Data.Analyzer.DataStructsFunctions.UnitConvGas(m64COAuto, (EllaLio.Core.Data.Analyzer.Fuel)fuel, cfg5);
                        }
                        alarmed = m64COAuto.Alarm;
                        result = m64COAuto.ToString();
                        break;
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_COAUTORefO2:
                        // CO auto RefO2 follows the NOx RefO2 steps: a zero-reference swap checked
                        // whatever the status, then the alarm is cleared and the value converted
                        // when present.
                        EllaLio.Core.Data.Analyzer.m64 m64COAutoRefO2 = new EllaLio.Core.Data.Analyzer.m64(oCalculation.M64GasCOAutoRefO2);

                        if (EllaLio.Core.Data.Analyzer.DataStructsFunctions.UnitGasEnergy(m64COAutoRefO2, cfg5))
                        {
                            m64COAutoRefO2 = new EllaLio.Core.Data.Analyzer.m64(oCalculation.M64GasCOAutoRef0);
                        }
                        if (m64COAutoRefO2.Status != EllaLio.Core.Data.Analyzer.MEAS_STATUS_ENUM.MEAS_ABSENT)
                        {
                            m64COAutoRefO2.Alarm = false;
                            m64COAutoRefO2 = EllaLio.Core.Data.Analyzer.DataStructsFunctions.UnitConvGas(m64COAutoRefO2, (EllaLio.Core.Data.Analyzer.Fuel)fuel, cfg5);
                        }
                        alarmed = m64COAutoRefO2.Alarm;
                        result = m64COAutoRefO2.ToString();
                        break;
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_FlowRate:
                        // Flow rate is printed with its stored alarm and no unit conversion, even
                        // when absent.
                        EllaLio.Core.Data.Analyzer.m64 m64FlowRate = new EllaLio.Core.Data.Analyzer.m64(oAnalysis.FlowRate);
                        alarmed = m64FlowRate.Alarm;
                        result = m64FlowRate.ToString();
                        break;
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_PI:
                        // PI comes from the calculation and, when present, is converted with the
                        // CO conversion routine using the fuel and cfg5.EngineEfficiency.
                        EllaLio.Core.Data.Analyzer.m64 m64PI = new EllaLio.Core.Data.Analyzer.m64(oCalculation.M64PI);
                        if (m64PI.Status != EllaLio.Core.Data.Analyzer.MEAS_STATUS_ENUM.MEAS_ABSENT)
                        {
                            // The unit setting depends on the reading's type. A TYPE_COIR value
                            // uses the infrared CO unit, which needs cfg5 to be a
                            // K2Configuration5, otherwise the cast throws. Any other type uses
                            // cfg5.UnitCO.
                            m64PI = EllaLio.Core.Data.Analyzer.DataStructsFunctions.UnitConv_CO(m64PI, (EllaLio.Core.Data.Analyzer.Fuel)fuel, (m64PI.Type == EllaLio.Core.Data.Analyzer.MEAS_TYPE_ENUM.TYPE_COIR ? ((K2Configuration5)cfg5).UnitCOIR : cfg5.UnitCO), cfg5.EngineEfficiency);
                        }
                        alarmed = m64PI.Alarm;
                        result = m64PI.ToString();
                        break;
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_P:
                        result = LangConsts.DEFAULT_VALUE;
                        EllaLio.Core.Data.Analyzer.m64 m64PressureP = new EllaLio.Core.Data.Analyzer.m64(oAnalysis.Pressure.P);
                        EllaLio.Core.Data.Analyzer.m64 m64GasP = new EllaLio.Core.Data.Analyzer.m64(oAnalysis.Pgas);
                        if (m64PressureP.Status != EllaLio.Core.Data.Analyzer.MEAS_STATUS_ENUM.MEAS_ABSENT)
                        {
                            alarmed = m64PressureP.Alarm;
                            result = DataStructsFunctions.UnitConv_P(m64PressureP, cfg5.UnitP).ToString();
                        }
                        else if (m64GasP.Status != EllaLio.Core.Data.Analyzer.MEAS_STATUS_ENUM.MEAS_ABSENT)
                        {
                            alarmed = m64GasP.Alarm;
                            result = DataStructsFunctions.UnitConv_P(m64GasP, cfg5.UnitP).ToString();
                        }
                        break;
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_NOx_ppm:
                        // The NOx ppm rows print the calculated values as they are, with no
                        // energy-unit swap and no conversion. This matches the fixed ppm unit in
                        // GetMU.
                        alarmed = oCalculation.instance.gasNOx.Alarmed;
                        result = oCalculation.M64GasNOx.ToString();
                        break;
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_NOxRefO2_ppm:
                        alarmed = oCalculation.instance.gasNOx_refO2.Alarmed;
                        result = oCalculation.M64GasNOxRefO2.ToString();
                        break;
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_Carbon_Content:
                        // Carbon content takes its alarm from the calculation instance and its
                        // text from the M64CarbonTenor value.
                        alarmed = oCalculation.instance.CarbonContent.Alarmed;
                        result = oCalculation.M64CarbonTenor.ToString();
                        break;
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_MassFlow_Gas1:
                        // Each mass-flow code maps to its slot explicitly. This does not rely on
                        // the offset arithmetic GetLabel uses for the same codes.
                        EllaLio.Core.Data.Analyzer.m64 m64MassFlowGas1 = GetGasMassFlowValue(oCalculation, fuel, Configuration5.GAS1_INDEX, cfg5);
                        alarmed = m64MassFlowGas1.Alarm;
                        result = m64MassFlowGas1.ToString();
                        break;
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_MassFlow_Gas2:
                        EllaLio.Core.Data.Analyzer.m64 m64MassFlowGas2 = GetGasMassFlowValue(oCalculation, fuel, Configuration5.GAS2_INDEX, cfg5);
                        alarmed = m64MassFlowGas2.Alarm;
                        result = m64MassFlowGas2.ToString();
                        break;
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_MassFlow_Gas3:
                        EllaLio.Core.Data.Analyzer.m64 m64MassFlowGas3 = GetGasMassFlowValue(oCalculation, fuel, Configuration5.GAS3_INDEX, cfg5);
                        alarmed = m64MassFlowGas3.Alarm;
                        result = m64MassFlowGas3.ToString();
                        break;
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_MassFlow_Gas4:
                        EllaLio.Core.Data.Analyzer.m64 m64MassFlowGas4 = GetGasMassFlowValue(oCalculation, fuel, Configuration5.GAS4_INDEX, cfg5);
                        alarmed = m64MassFlowGas4.Alarm;
                        result = m64MassFlowGas4.ToString();
                        break;
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_MassFlow_Gas5:
                        EllaLio.Core.Data.Analyzer.m64 m64MassFlowGas5 = GetGasMassFlowValue(oCalculation, fuel, Configuration5.GAS5_INDEX, cfg5);
                        alarmed = m64MassFlowGas5.Alarm;
                        result = m64MassFlowGas5.ToString();
                        break;
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_MassFlow_Gas6:
                        EllaLio.Core.Data.Analyzer.m64 m64MassFlowGas6 = GetGasMassFlowValue(oCalculation, fuel, Configuration5.GAS6_INDEX, cfg5);
                        alarmed = m64MassFlowGas6.Alarm;
                        result = m64MassFlowGas6.ToString();
                        break;
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_MassFlow_Gas7:
                        EllaLio.Core.Data.Analyzer.m64 m64MassFlowGas7 = GetGasMassFlowValue(oCalculation, fuel, Configuration5.GAS7_INDEX, cfg5);
                        alarmed = m64MassFlowGas7.Alarm;
                        result = m64MassFlowGas7.ToString();
                        break;
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_MassFlow_Gas8:
                        EllaLio.Core.Data.Analyzer.m64 m64MassFlowGas8 = GetGasMassFlowValue(oCalculation, fuel, Configuration5.GAS8_INDEX, cfg5);
                        alarmed = m64MassFlowGas8.Alarm;
                        result = m64MassFlowGas8.ToString();
                        break;
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_MassFlow_Gas9:
                        EllaLio.Core.Data.Analyzer.m64 m64MassFlowGas9 = GetGasMassFlowValue(oCalculation, fuel, Configuration5.GAS9_INDEX, cfg5);
                        alarmed = m64MassFlowGas9.Alarm;
                        result = m64MassFlowGas9.ToString();
                        break;
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_MassFlow_NDIR_CO2:
                        EllaLio.Core.Data.Analyzer.m64 m64MassFlowNDIR_CO2 = GetGasMassFlowValue(oCalculation, fuel, Configuration5.NDIR_CO2IR_INDEX, cfg5);
                        alarmed = m64MassFlowNDIR_CO2.Alarm;
                        result = m64MassFlowNDIR_CO2.ToString();
                        break;
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_MassFlow_NDIR_CO:
                        EllaLio.Core.Data.Analyzer.m64 m64MassFlowNDIR_CO = GetGasMassFlowValue(oCalculation, fuel, Configuration5.NDIR_COIR_INDEX, cfg5);
                        alarmed = m64MassFlowNDIR_CO.Alarm;
                        result = m64MassFlowNDIR_CO.ToString();
                        break;
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_MassFlow_NDIR_HC:
                        EllaLio.Core.Data.Analyzer.m64 m64MassFlowNDIR_HC = GetGasMassFlowValue(oCalculation, fuel, Configuration5.NDIR_HCIR_INDEX, cfg5);
                        alarmed = m64MassFlowNDIR_HC.Alarm;
                        result = m64MassFlowNDIR_HC.ToString();
                        break;
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_VolumeFlow_Gas1:
                        // Volume-flow codes map to slots in the same explicit way through
                        // GetGasVolumeFlowValue.
                        EllaLio.Core.Data.Analyzer.m64 m64VolumeFlowGas1 = GetGasVolumeFlowValue(oCalculation, fuel, Configuration5.GAS1_INDEX, cfg5);
                        alarmed = m64VolumeFlowGas1.Alarm;
                        result = m64VolumeFlowGas1.ToString();
                        break;
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_VolumeFlow_Gas2:
                        EllaLio.Core.Data.Analyzer.m64 m64VolumeFlowGas2 = GetGasVolumeFlowValue(oCalculation, fuel, Configuration5.GAS2_INDEX, cfg5);
                        alarmed = m64VolumeFlowGas2.Alarm;
                        result = m64VolumeFlowGas2.ToString();
                        break;
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_VolumeFlow_Gas3:
                        EllaLio.Core.Data.Analyzer.m64 m64VolumeFlowGas3 = GetGasVolumeFlowValue(oCalculation, fuel, Configuration5.GAS3_INDEX, cfg5);
                        alarmed = m64VolumeFlowGas3.Alarm;
                        result = m64VolumeFlowGas3.ToString();
                        break;
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_VolumeFlow_Gas4:
                        EllaLio.Core.Data.Analyzer.m64 m64VolumeFlowGas4 = GetGasVolumeFlowValue(oCalculation, fuel, Configuration5.GAS4_INDEX, cfg5);
                        alarmed = m64VolumeFlowGas4.Alarm;
                        result = m64VolumeFlowGas4.ToString();
                        break;
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_VolumeFlow_Gas5:
                        EllaLio.Core.Data.Analyzer.m64 m64VolumeFlowGas5 = GetGasVolumeFlowValue(oCalculation, fuel, Configuration5.GAS5_INDEX, cfg5);
                        alarmed = m64VolumeFlowGas5.Alarm;
                        result = m64VolumeFlowGas5.ToString();
                        break;
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_VolumeFlow_Gas6:
                        EllaLio.Core.Data.Analyzer.m64 m64VolumeFlowGas6 = GetGasVolumeFlowValue(oCalculation, fuel, Configuration5.GAS6_INDEX, cfg5);
                        alarmed = m64VolumeFlowGas6.Alarm;
                        result = m64VolumeFlowGas6.ToString();
                        break;
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_VolumeFlow_Gas7:
                        EllaLio.Core.Data.Analyzer.m64 m64VolumeFlowGas7 = GetGasVolumeFlowValue(oCalculation, fuel, Configuration5.GAS7_INDEX, cfg5);
                        alarmed = m64VolumeFlowGas7.Alarm;
                        result = m64VolumeFlowGas7.ToString();
                        break;
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_VolumeFlow_Gas8:
                        EllaLio.Core.Data.Analyzer.m64 m64VolumeFlowGas8 = GetGasVolumeFlowValue(oCalculation, fuel, Configuration5.GAS8_INDEX, cfg5);
                        alarmed = m64VolumeFlowGas8.Alarm;
                        result = m64VolumeFlowGas8.ToString();
                        break;
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_VolumeFlow_Gas9:
                        EllaLio.Core.Data.Analyzer.m64 m64VolumeFlowGas9 = GetGasVolumeFlowValue(oCalculation, fuel, Configuration5.GAS9_INDEX, cfg5);
                        alarmed = m64VolumeFlowGas9.Alarm;
                        result = m64VolumeFlowGas9.ToString();
                        break;
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_VolumeFlow_NDIR_CO2:
                        EllaLio.Core.Data.Analyzer.m64 m64VolumeFlowNDIR_CO2 = GetGasVolumeFlowValue(oCalculation, fuel, Configuration5.NDIR_CO2IR_INDEX, cfg5);
                        alarmed = m64VolumeFlowNDIR_CO2.Alarm;
                        result = m64VolumeFlowNDIR_CO2.ToString();
                        break;
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_VolumeFlow_NDIR_CO:
                        EllaLio.Core.Data.Analyzer.m64 m64VolumeFlowNDIR_CO = GetGasVolumeFlowValue(oCalculation, fuel, Configuration5.NDIR_COIR_INDEX, cfg5);
                        alarmed = m64VolumeFlowNDIR_CO.Alarm;
                        result = m64VolumeFlowNDIR_CO.ToString();
                        break;
                    case K2.Data.Analyzer.REPORT_LIST_ENUM.REPORT_LIST_VolumeFlow_NDIR_HC:
                        EllaLio.Core.Data.Analyzer.m64 m64VolumeFlowNDIR_HC = GetGasVolumeFlowValue(oCalculation, fuel, Configuration5.NDIR_HCIR_INDEX, cfg5);
                        alarmed = m64VolumeFlowNDIR_HC.Alarm;
                        result = m64VolumeFlowNDIR_HC.ToString();
                        break;
                }
            }
            // Returns the default text when the sample checks failed or nothing was present for
            // the chosen case.
            return result;
        }
        /// <summary>
        /// Turns a live DataOutput into a memory slot so a snapshot can be reported like a stored
        /// sample. A new K2Sample takes the snapshot's analysis and calculation, and two
        /// probe-switch flags are set from the L1 and L2 bits of the data logger statuses. The
        /// notes and optional number are set, the sample date is stamped into the analysis, and the
        /// sample is added to a slot obtained from aData.FromEmpty. aData and dt must be non-null.
        /// </summary>
        public override EllaLio.Core.Data.Analyzer.MemorySlotLib ConvertSnapToMemory(EllaLio.Core.Data.Analyzer.DataOutput dt, DateTime sampleDate, ushort? sampleNumber, EllaLio.Core.Data.Analyzer.AnalyzerData aData, String notes = null)
        {
            // The slot comes from the analyzer data, which then supplies the current fuel number.
            // That number is stored as a byte index.
            EllaLio.Core.Data.Analyzer.MemorySlotLib res = aData.FromEmpty();
            res.FuelIndex = (byte)aData.FuelCurrent.Number;
            // The sample is built over a fresh 1024-byte buffer. The analysis and calculation are
            // then replaced by the snapshot's own objects.
            EllaLio.Core.Data.Analyzer.MemorySlotSampleLib sampleMemory = new EllaLio.Core.K2.Data.Analyzer.K2Sample(new byte[1024]);
            (sampleMemory as EllaLio.Core.Data.Analyzer.Sample).Analysis = dt.Analysis;
            (sampleMemory as EllaLio.Core.Data.Analyzer.Sample).Calculation = dt.Calculation;
            // A nullable ushort matches "is ushort" only when it has a value. With null, the
            // sample keeps the number its constructor gave it.
            if (sampleNumber is ushort)
            {
                sampleMemory.Number = (ushort)sampleNumber;
            }
            (sampleMemory as K2Sample).ProbeSwitchLine1 = (dt.DataLoggerSample.statuses & EllaLio.Core.Data.Analyzer.DL_STATUSES_ENUM.L1_STATUS) == EllaLio.Core.Data.Analyzer.DL_STATUSES_ENUM.L1_STATUS;
            (sampleMemory as K2Sample).ProbeSwitchLine2 = (dt.DataLoggerSample.statuses & EllaLio.Core.Data.Analyzer.DL_STATUSES_ENUM.L2_STATUS) == EllaLio.Core.Data.Analyzer.DL_STATUSES_ENUM.L2_STATUS;
            sampleMemory.Notes = notes;
            // The date is written through a local copy of the analysis and then assigned back. The
            // write-back makes the change stick even if Analysis is a value type.
            EllaLio.Core.Data.Analyzer.Analysis k2Analysis = (sampleMemory as EllaLio.Core.Data.Analyzer.Sample).Analysis;
            DataStructs.DATE dt2;
            // The year is stored as an offset from 2000 in one byte, so 2024 is stored as 24. Only
            // years 2000 to 2255 fit.
            dt2.yer = (byte)(sampleDate.Year - 2000);
            dt2.mth = (byte)sampleDate.Month;
            dt2.day = (byte)sampleDate.Day;
            dt2.sec = (byte)sampleDate.Second;
            dt2.min = (byte)sampleDate.Minute;
            dt2.hrs = (byte)sampleDate.Hour;
            // Seconds, minutes and hours are filled in as well, so the stored date keeps the full
            // time of the snapshot, not just the day.
            k2Analysis.Date = dt2;
            (sampleMemory as EllaLio.Core.Data.Analyzer.Sample).Analysis = k2Analysis;
            // The snapshot is added as a sample of the slot returned by FromEmpty.
            res.Samples.Add(sampleMemory);
            return res;
        }

        /// <summary>
        /// Adds the draft table when a draft pressure is present. Row 0 is a heading with only tag
        /// and label. Row 1 holds the draft pressure in the draft unit. Non-Americas dealers also
        /// get an outdoor temperature row and, when present, a compensated pressure row. Unused
        /// rows stay null.
        /// </summary>
        protected override void bindDraft(EllaLio.Core.Data.Analyzer.MemorySlotSampleLib sampleLib, EllaLio.Core.Report.ReportData rd, Configuration5 cfg5, List<EllaLio.Core.Report.J1MeasLabel> j1Meas)
        {
            // Any Sample is accepted here, not only K2Sample. A null sample or a null report adds
            // nothing.
            EllaLio.Core.Data.Analyzer.Sample analysis = sampleLib as EllaLio.Core.Data.Analyzer.Sample;
            if (analysis != null && rd != null)
            {
                EllaLio.Core.Data.Analyzer.m64 m64Draft = new EllaLio.Core.Data.Analyzer.m64(analysis.Analysis.Draft.P);
                EllaLio.Core.Data.Analyzer.m64 m64Tambient = new EllaLio.Core.Data.Analyzer.m64(analysis.Analysis.Draft.T);
                EllaLio.Core.Data.Analyzer.m64 m64Pcomp = new EllaLio.Core.Data.Analyzer.m64(analysis.Analysis.Draft.Pcomp);

                // Four rows cover the longest case: heading, draft, outdoor temperature and
                // compensated pressure. The columns are tag, label, unit and value, with the value
                // at MU_COLUMN_INDEX + 1.
                string[,] vs = new string[4, 4];
                int count = 0;

                // The whole table, heading included, depends on the draft pressure being present.
                // An absent draft adds no table at all.
                if (m64Draft.Status != EllaLio.Core.Data.Analyzer.MEAS_STATUS_ENUM.MEAS_ABSENT)
                {
                    vs[count, EllaLio.Core.Report.ReportData.TAG_COLUMN_INDEX] = "draft";
                    vs[count, EllaLio.Core.Report.ReportData.LABEL_COLUMN_INDEX] = LanguageManager.Instance.GetTranslation("1125");

                    count++;
                    // The tag uses the shared TAG_P_DIFF constant, so this row's tag matches other
                    // managers' pressure-difference rows.
                    vs[count, EllaLio.Core.Report.ReportData.TAG_COLUMN_INDEX] = EllaLio.Core.Report.ReportStringsManager.TAG_P_DIFF;
                    vs[count, EllaLio.Core.Report.ReportData.LABEL_COLUMN_INDEX] = LanguageManager.Instance.GetTranslation("0609");
                    String mu = "";
                    // A draft unit index outside MU_PRESSURE leaves the unit column empty instead
                    // of failing. The value on the next line is still converted with the same unit
                    // setting.
                    try
                    {
                        mu = EllaLio.Core.Data.Analyzer.DataStructs.MU_PRESSURE[(int)cfg5.UnitPDraft];
                    }
                    catch { }
                    vs[count, EllaLio.Core.Report.ReportData.MU_COLUMN_INDEX] = mu;
                    vs[count, EllaLio.Core.Report.ReportData.MU_COLUMN_INDEX + 1] = EllaLio.Core.Data.Analyzer.DataStructsFunctions.UnitConv_P(m64Draft, cfg5.UnitPDraft).ToString();

                    count++;
                    // Americas dealers get only the heading and the draft rows. Rows 2 and 3
                    // remain null in their table.
                    if (this.Dealer != EllaLio.Core.Data.Analyzer.DEALER_ENUM.DEALER_GALRELIA_AMERICAS)
                    {
                        vs[count, EllaLio.Core.Report.ReportData.TAG_COLUMN_INDEX] = "tOutdoor";
                        vs[count, EllaLio.Core.Report.ReportData.LABEL_COLUMN_INDEX] = LanguageManager.Instance.GetTranslation("1301");
                        // The outdoor temperature is printed without checking its status, so an
                        // absent value is formatted by m64.ToString as it is.
                        vs[count, EllaLio.Core.Report.ReportData.MU_COLUMN_INDEX] = EllaLio.Core.K2.Data.Analyzer.K2DataStructsFunctions.F24GetMUGas(EllaLio.Core.Data.Analyzer.MEAS_TYPE_ENUM.TYPE_T_TcK, cfg5);
                        vs[count, EllaLio.Core.Report.ReportData.MU_COLUMN_INDEX + 1] = DataStructsFunctions.UnitConv_T(m64Tambient, cfg5.UnitT).ToString();
                        count++;

                        // The compensated pressure row is added only when present. It reuses the
                        // pressure-difference text plus a second translation, and the draft
                        // pressure unit.
                        if (m64Pcomp.Status != EllaLio.Core.Data.Analyzer.MEAS_STATUS_ENUM.MEAS_ABSENT)
                        {
                            vs[count, EllaLio.Core.Report.ReportData.TAG_COLUMN_INDEX] = "pComp";
                            vs[count, EllaLio.Core.Report.ReportData.LABEL_COLUMN_INDEX] = LanguageManager.Instance.GetTranslation("0609") + " " + LanguageManager.Instance.GetTranslation("1299");
                            mu = "";
                            try
                            {
                                mu = EllaLio.Core.Data.Analyzer.DataStructs.MU_PRESSURE[(int)cfg5.UnitPDraft];
                            }
                            catch { }
                            vs[count, EllaLio.Core.Report.ReportData.MU_COLUMN_INDEX] = mu;
                            vs[count, EllaLio.Core.Report.ReportData.MU_COLUMN_INDEX + 1] = EllaLio.Core.Data.Analyzer.DataStructsFunctions.UnitConv_P(m64Pcomp, cfg5.UnitPDraft).ToString();
                            count++;
                        }
                    }
                    // The grid is added even when some of its rows are still null. The report side
                    // must tolerate empty rows.
                    rd.PlantMeasures.Add(vs);
                }
            }
        }

        /// <summary>
        /// Adds the flow temperature table: a heading, temperature 1 from Tflow, then temperature 2
        /// from Treturn and the difference from Tdiff when each is present. All values are
        /// converted to cfg5.UnitT, and all units come from TYPE_T_TcK.
        /// </summary>
        protected override void bindTemperature(EllaLio.Core.Data.Analyzer.MemorySlotSampleLib sampleLib, EllaLio.Core.Report.ReportData rd, Configuration5 cfg5, List<EllaLio.Core.Report.J1MeasLabel> j1Meas)
        {
            EllaLio.Core.Data.Analyzer.Sample analysis = sampleLib as EllaLio.Core.Data.Analyzer.Sample;
            if (analysis != null && rd != null)
            {
                EllaLio.Core.Data.Analyzer.m64 m64Tflow = new EllaLio.Core.Data.Analyzer.m64(analysis.Analysis.Temperature.Tflow);
                EllaLio.Core.Data.Analyzer.m64 m64Treturn = new EllaLio.Core.Data.Analyzer.m64(analysis.Analysis.Temperature.Treturn);
                EllaLio.Core.Data.Analyzer.m64 m64Tdiff = new EllaLio.Core.Data.Analyzer.m64(analysis.Analysis.Temperature.Tdiff);

                // Four rows fit heading, temperature 1, temperature 2 and difference. When Treturn
                // is absent, the difference moves up into row 2.
                string[,] vs = new string[4, 4];
                int count = 0;

                // Tflow decides whether the table appears at all. Treturn and Tdiff alone never
                // produce one.
                if (m64Tflow.Status != EllaLio.Core.Data.Analyzer.MEAS_STATUS_ENUM.MEAS_ABSENT)
                {
                    vs[count, EllaLio.Core.Report.ReportData.TAG_COLUMN_INDEX] = "temperature";
                    vs[count, EllaLio.Core.Report.ReportData.LABEL_COLUMN_INDEX] = LanguageManager.Instance.GetTranslation("0483"); // Temperature

                    count++;
                    vs[count, EllaLio.Core.Report.ReportData.TAG_COLUMN_INDEX] = "temperature1";
                    vs[count, EllaLio.Core.Report.ReportData.LABEL_COLUMN_INDEX] = LanguageManager.Instance.GetTranslation("1303"); // Temperature 1
                    vs[count, EllaLio.Core.Report.ReportData.MU_COLUMN_INDEX] = EllaLio.Core.K2.Data.Analyzer.K2DataStructsFunctions.F24GetMUGas(EllaLio.Core.Data.Analyzer.MEAS_TYPE_ENUM.TYPE_T_TcK, cfg5);
                    vs[count, EllaLio.Core.Report.ReportData.MU_COLUMN_INDEX + 1] = DataStructsFunctions.UnitConv_T(m64Tflow, cfg5.UnitT).ToString();
                    count++;
                    // Each optional row advances count only when written, so rows stay packed
                    // without gaps.
                    if (m64Treturn.Status != EllaLio.Core.Data.Analyzer.MEAS_STATUS_ENUM.MEAS_ABSENT)
                    {
                        vs[count, EllaLio.Core.Report.ReportData.TAG_COLUMN_INDEX] = "temperature2";
                        vs[count, EllaLio.Core.Report.ReportData.LABEL_COLUMN_INDEX] = LanguageManager.Instance.GetTranslation("1304"); // Temperature 2
                        vs[count, EllaLio.Core.Report.ReportData.MU_COLUMN_INDEX] = EllaLio.Core.K2.Data.Analyzer.K2DataStructsFunctions.F24GetMUGas(EllaLio.Core.Data.Analyzer.MEAS_TYPE_ENUM.TYPE_T_TcK, cfg5);
                        vs[count, EllaLio.Core.Report.ReportData.MU_COLUMN_INDEX + 1] = DataStructsFunctions.UnitConv_T(m64Treturn, cfg5.UnitT).ToString();
                        count++;
                    }

                    // The difference row is the last possible row, so count is not advanced after
                    // it.
                    if (m64Tdiff.Status != EllaLio.Core.Data.Analyzer.MEAS_STATUS_ENUM.MEAS_ABSENT)
                    {
                        vs[count, EllaLio.Core.Report.ReportData.TAG_COLUMN_INDEX] = "temperatureDiff";
                        vs[count, EllaLio.Core.Report.ReportData.LABEL_COLUMN_INDEX] = LanguageManager.Instance.GetTranslation("1107"); // Temperature Diff
                        vs[count, EllaLio.Core.Report.ReportData.MU_COLUMN_INDEX] = EllaLio.Core.K2.Data.Analyzer.K2DataStructsFunctions.F24GetMUGas(EllaLio.Core.Data.Analyzer.MEAS_TYPE_ENUM.TYPE_T_TcK, cfg5);
                        vs[count, EllaLio.Core.Report.ReportData.MU_COLUMN_INDEX + 1] = DataStructsFunctions.UnitConv_T(m64Tdiff, cfg5.UnitT).ToString();
                    }

                    // Adds the grid with any unused trailing rows left null.
                    rd.PlantMeasures.Add(vs);
                }
            }
        }

        /// <summary>
        /// Adds a two-row pressure table when Pressure.P is present: a heading and the pressure
        /// value converted to cfg5.UnitP.
        /// </summary>
        protected override void bindPressure(EllaLio.Core.Data.Analyzer.MemorySlotSampleLib sampleLib, EllaLio.Core.Report.ReportData rd, Configuration5 cfg5, List<EllaLio.Core.Report.J1MeasLabel> j1Meas)
        {
            EllaLio.Core.Data.Analyzer.Sample analysis = sampleLib as EllaLio.Core.Data.Analyzer.Sample;
            if (analysis != null && rd != null)
            {
                EllaLio.Core.Data.Analyzer.m64 m64Pg = new EllaLio.Core.Data.Analyzer.m64(analysis.Analysis.Pressure.P);


                // Exactly two rows are needed, heading and value, so the array is full whenever it
                // is added.
                string[,] vs = new string[2, 4];
                int count = 0;

                if (m64Pg.Status != EllaLio.Core.Data.Analyzer.MEAS_STATUS_ENUM.MEAS_ABSENT)
                {
                    vs[count, EllaLio.Core.Report.ReportData.TAG_COLUMN_INDEX] = "pressure";
                    vs[count, EllaLio.Core.Report.ReportData.LABEL_COLUMN_INDEX] = LanguageManager.Instance.GetTranslation("0482"); // Pressure

                    count++;
                    vs[count, EllaLio.Core.Report.ReportData.TAG_COLUMN_INDEX] = "pDiff";
                    vs[count, EllaLio.Core.Report.ReportData.LABEL_COLUMN_INDEX] = LanguageManager.Instance.GetTranslation("0609"); // P Diff
                    // The unit text comes from TYPE_P_HIGH while the number is converted with
                    // cfg5.UnitP. The two must describe the same unit setting for the row to read
                    // correctly.
                    vs[count, EllaLio.Core.Report.ReportData.MU_COLUMN_INDEX] = EllaLio.Core.K2.Data.Analyzer.K2DataStructsFunctions.F24GetMUGas(EllaLio.Core.Data.Analyzer.MEAS_TYPE_ENUM.TYPE_P_HIGH, cfg5);
                    vs[count, EllaLio.Core.Report.ReportData.MU_COLUMN_INDEX + 1] = DataStructsFunctions.UnitConv_P(m64Pg, cfg5.UnitP).ToString();


                    // The grid is added only inside the presence check. With no pressure reading
                    // the report gets no pressure table.
                    rd.PlantMeasures.Add(vs);
                }
            }
        }

        /// <summary>
        /// Adds the Pitot velocity table: heading, velocity, gas kind, density, altitude,
        /// temperature and Pitot constant. It appears only when the velocity is present and cfg5 is
        /// non-null. altitudeMu picks both the altitude unit text and the conversion factor.
        /// </summary>
        protected override void bindVelocity(EllaLio.Core.Data.Analyzer.MemorySlotSampleLib sampleLib, EllaLio.Core.Report.ReportData rd, Configuration5 cfg5, byte altitudeMu, List<EllaLio.Core.Report.J1MeasLabel> j1Meas)
        {
            EllaLio.Core.Data.Analyzer.Sample analysis = sampleLib as EllaLio.Core.Data.Analyzer.Sample;
            if (analysis != null && rd != null)
            {
                EllaLio.Core.Data.Analyzer.m64 m64Pitot = new EllaLio.Core.Data.Analyzer.m64(analysis.Analysis.Pitot.v);
                EllaLio.Core.Data.Analyzer.m64 m64Rho = new EllaLio.Core.Data.Analyzer.m64(analysis.Analysis.Pitot.Rho);
                EllaLio.Core.Data.Analyzer.m64 m64Tambient = new EllaLio.Core.Data.Analyzer.m64(analysis.Analysis.Pitot.T);

                // Seven rows match the seven entries written below, so every row is filled when
                // the table is added.
                string[,] vs = new string[7, 4];
                int count = 0;

                // This is the only bind method here that checks cfg5 itself. Without a
                // configuration the table is skipped.
                if (m64Pitot.Status != EllaLio.Core.Data.Analyzer.MEAS_STATUS_ENUM.MEAS_ABSENT && cfg5 != null)
                {
                    vs[count, EllaLio.Core.Report.ReportData.TAG_COLUMN_INDEX] = "velocity";
                    vs[count, EllaLio.Core.Report.ReportData.LABEL_COLUMN_INDEX] = LanguageManager.Instance.GetTranslation("1152"); // Velocity

                    count++;
                    vs[count, EllaLio.Core.Report.ReportData.TAG_COLUMN_INDEX] = "velocityValue";
                    vs[count, EllaLio.Core.Report.ReportData.LABEL_COLUMN_INDEX] = LanguageManager.Instance.GetTranslation("1152"); // Velocity
                    vs[count, EllaLio.Core.Report.ReportData.MU_COLUMN_INDEX] = EllaLio.Core.K2.Data.Analyzer.K2DataStructsFunctions.F24GetMUGas(EllaLio.Core.Data.Analyzer.MEAS_TYPE_ENUM.TYPE_VELOCITY_GAS, cfg5);
                    vs[count, EllaLio.Core.Report.ReportData.MU_COLUMN_INDEX + 1] = DataStructsFunctions.UnitConv_Velocity(m64Pitot, cfg5.PitotUnit).ToString();

                    count++;
                    vs[count, EllaLio.Core.Report.ReportData.TAG_COLUMN_INDEX] = "gas";
                    vs[count, EllaLio.Core.Report.ReportData.LABEL_COLUMN_INDEX] = LanguageManager.Instance.GetTranslation("1153"); // Velocity gas
                    // A gas value of 0 picks one translation for the gas kind, and any other value
                    // picks the other. The same choice selects the temperature label further down.
                    if (analysis.Analysis.Pitot.gas == 0) { vs[count, EllaLio.Core.Report.ReportData.MU_COLUMN_INDEX + 1] = LanguageManager.Instance.GetTranslation("0217"); } //  Combustion gas
                    else { vs[count, EllaLio.Core.Report.ReportData.MU_COLUMN_INDEX + 1] = LanguageManager.Instance.GetTranslation("1211"); }

                    count++;
                    vs[count, EllaLio.Core.Report.ReportData.TAG_COLUMN_INDEX] = "rho";
                    vs[count, EllaLio.Core.Report.ReportData.LABEL_COLUMN_INDEX] = LanguageManager.Instance.GetTranslation("0578"); // Density
                    // Density always uses the first density unit and prints the stored value
                    // without conversion.
                    vs[count, EllaLio.Core.Report.ReportData.MU_COLUMN_INDEX] = EllaLio.Core.Data.Analyzer.DataStructs.MU_DENSITY[0];
                    vs[count, EllaLio.Core.Report.ReportData.MU_COLUMN_INDEX + 1] = m64Rho.ToString();

                    count++;
                    vs[count, EllaLio.Core.Report.ReportData.TAG_COLUMN_INDEX] = "altitude";
                    vs[count, EllaLio.Core.Report.ReportData.LABEL_COLUMN_INDEX] = LanguageManager.Instance.GetTranslation("0266"); // Altitude
                    vs[count, EllaLio.Core.Report.ReportData.MU_COLUMN_INDEX] = DataStructsFunctions.AltitudeUnitS(altitudeMu);
                    // Altitude defaults to 0, so any failure in the conversion prints "0" instead
                    // of breaking the report.
                    ushort altitude = 0;
                    try
                    {
                        // The stored altitude is multiplied by the conversion factor for
                        // altitudeMu and cast to ushort. An altitudeMu outside the factor table,
                        // or a result outside the ushort range, throws and is caught below.
                        altitude = (ushort)((decimal)analysis.Analysis.Pitot.altitude * Conversions.Unit_Altitude.conv[altitudeMu]);
                        if (altitudeMu == 1)
                        {
                            // For unit index 1 the altitude is rounded to the nearest hundred.
                            // 1234 gives 12.34, which rounds to 12, giving 1200. Math.Round on a
                            // decimal rounds halves to even, so 1250 gives 1200 while 1350 gives
                            // 1400.
                            altitude = (ushort)(Math.Round((decimal)altitude / 100, 0) * 100);
                        }
                    }
                    catch { }
                    // The altitude is printed as a whole number with no decimals.
                    vs[count, EllaLio.Core.Report.ReportData.MU_COLUMN_INDEX + 1] = altitude.ToString();

                    count++;
                    vs[count, EllaLio.Core.Report.ReportData.TAG_COLUMN_INDEX] = "temperature";
                    // The temperature label depends on the gas kind, but the value is always
                    // Pitot.T converted to cfg5.UnitT.
                    if (analysis.Analysis.Pitot.gas == 0) { vs[count, EllaLio.Core.Report.ReportData.LABEL_COLUMN_INDEX] = LanguageManager.Instance.GetTranslation("1106"); } //  Combustion gas
                    else { vs[count, EllaLio.Core.Report.ReportData.LABEL_COLUMN_INDEX] = LanguageManager.Instance.GetTranslation("1105"); } // Ambient temperature
                    vs[count, EllaLio.Core.Report.ReportData.MU_COLUMN_INDEX] = EllaLio.Core.K2.Data.Analyzer.K2DataStructsFunctions.F24GetMUGas(EllaLio.Core.Data.Analyzer.MEAS_TYPE_ENUM.TYPE_T_TcK, cfg5);
                    vs[count, EllaLio.Core.Report.ReportData.MU_COLUMN_INDEX + 1] = DataStructsFunctions.UnitConv_T(m64Tambient, cfg5.UnitT).ToString();

                    count++;
                    vs[count, EllaLio.Core.Report.ReportData.TAG_COLUMN_INDEX] = "kPitot";
                    vs[count, EllaLio.Core.Report.ReportData.LABEL_COLUMN_INDEX] = LanguageManager.Instance.GetTranslation("1155"); // K Pitot
                    // The stored constant is scaled by 10^-3 in decimal, so a K of 850 prints as
                    // 0.850 in the current culture. This row has no unit.
                    vs[count, EllaLio.Core.Report.ReportData.MU_COLUMN_INDEX + 1] = ((decimal)analysis.Analysis.Pitot.K * (decimal)Math.Pow(10, -3)).ToString();


                    rd.PlantMeasures.Add(vs);
                }
            }
        }

        /// <summary>
        /// Adds the tightness test table when the first pressure is present. Fixed rows cover
        /// regulation, date, time, stabilization and test durations, pressures, difference and
        /// result. Gas and plant rows, and Q rows, appear only for the two A2 test types, and the
        /// volume row is left out for A3. rd must be non-null here, because this method does not
        /// check it before adding.
        /// </summary>
        protected override void bindTightness(EllaLio.Core.Data.Analyzer.MemorySlotSampleLib sampleLib, EllaLio.Core.Report.ReportData rd, Configuration5 cfg5, List<EllaLio.Core.Report.J1MeasLabel> j1Meas)
        {
            EllaLio.Core.Data.Analyzer.Sample analysis = sampleLib as EllaLio.Core.Data.Analyzer.Sample;
            if (analysis != null)
            {
                EllaLio.Core.Data.Analyzer.DataStructs.TIGHTNESS dt = analysis.Analysis.Tightness;
                // The raw TIGHTNESS structure is copied into a local and passed by ref to build
                // the Tightness wrapper that supplies the formatted fields.
                EllaLio.Core.Data.Analyzer.Tightness tightness = (new Tightness(ref dt));


                // Sixteen rows fit the largest case: six fixed top rows, three A2 rows, one volume
                // row, three pressure rows, two Q rows and the result row.
                string[,] vs = new string[16, 4];
                int count = 0;

                // Presence of P1 decides whether any tightness table is added.
                if (tightness.M64P1.Status != EllaLio.Core.Data.Analyzer.MEAS_STATUS_ENUM.MEAS_ABSENT)
                {
                    vs[count, EllaLio.Core.Report.ReportData.TAG_COLUMN_INDEX] = "tightness";
                    vs[count, EllaLio.Core.Report.ReportData.LABEL_COLUMN_INDEX] = LanguageManager.Instance.GetTranslation("0499"); // Tightness

                    count++;
                    vs[count, EllaLio.Core.Report.ReportData.TAG_COLUMN_INDEX] = "type";
                    vs[count, EllaLio.Core.Report.ReportData.LABEL_COLUMN_INDEX] = LanguageManager.Instance.GetTranslation("0592"); // Regulation
                    // The regulation row shows only a value. Its unit column is left null.
                    vs[count, EllaLio.Core.Report.ReportData.MU_COLUMN_INDEX + 1] = tightness.RegulationIsoName;

                    count++;
                    vs[count, EllaLio.Core.Report.ReportData.TAG_COLUMN_INDEX] = EllaLio.Core.Report.ReportStringsManager.TAG_DATE;
                    vs[count, EllaLio.Core.Report.ReportData.LABEL_COLUMN_INDEX] = LanguageManager.Instance.GetTranslation("0261"); // Date
                    // Date and time both come from the test's stored date, formatted separately
                    // for the language's culture.
                    vs[count, EllaLio.Core.Report.ReportData.MU_COLUMN_INDEX + 1] = DateTimeUtils.ToShortDateString(tightness.Date.ToDateTime(), LanguageManager.Instance.Culture.Name);

                    count++;
                    vs[count, EllaLio.Core.Report.ReportData.TAG_COLUMN_INDEX] = EllaLio.Core.Report.ReportStringsManager.TAG_TIME;
                    vs[count, EllaLio.Core.Report.ReportData.LABEL_COLUMN_INDEX] = LanguageManager.Instance.GetTranslation("0272"); // Hour
                    vs[count, EllaLio.Core.Report.ReportData.MU_COLUMN_INDEX + 1] = DateTimeUtils.ToLongTimeString(tightness.Date.ToDateTime(), LanguageManager.Instance.Culture.Name);

                    count++;
                    vs[count, EllaLio.Core.Report.ReportData.TAG_COLUMN_INDEX] = EllaLio.Core.Report.ReportStringsManager.TAG_TIME_TIGHT_STAB;
                    vs[count, EllaLio.Core.Report.ReportData.LABEL_COLUMN_INDEX] = LanguageManager.Instance.GetTranslation("1306"); // Stab.time
                    // The elapsed stabilization time is the configured time minus the remaining
                    // countdown. 300 minus 120 gives 180 seconds, which is shown as a time of day
                    // of 3 minutes. The difference is cast to ushort before conversion.
                    DataStructs.DATE stabTime = EllaLio.Core.Data.Analyzer.DataStructsFunctions.SecondsToDate((ushort)(tightness.StabTime - tightness.StabCountdown));
                    vs[count, EllaLio.Core.Report.ReportData.MU_COLUMN_INDEX + 1] = DateTimeUtils.ToLongTimeString(stabTime.ToDateTime(), LanguageManager.Instance.Culture.Name);

                    count++;
                    vs[count, EllaLio.Core.Report.ReportData.TAG_COLUMN_INDEX] = EllaLio.Core.Report.ReportStringsManager.TAG_TIME_TIGHT_TEST;
                    vs[count, EllaLio.Core.Report.ReportData.LABEL_COLUMN_INDEX] = LanguageManager.Instance.GetTranslation("1307"); // Test.time
                    // The elapsed test time is computed the same way, from TestTime and
                    // TestCountdown.
                    DataStructs.DATE testTime = EllaLio.Core.Data.Analyzer.DataStructsFunctions.SecondsToDate((ushort)(tightness.TestTime - tightness.TestCountdown));
                    vs[count, EllaLio.Core.Report.ReportData.MU_COLUMN_INDEX + 1] = DateTimeUtils.ToLongTimeString(testTime.ToDateTime(), LanguageManager.Instance.Culture.Name);

                    count++;
                    // The gas, test-gas and plant rows are written only for the two A2 test types.
                    if (tightness.Type == (byte)EllaLio.Core.Data.Analyzer.TIGHTNESS_ENUM.TIGHTNESS_DYN_A2AND3 || tightness.Type == (byte)EllaLio.Core.Data.Analyzer.TIGHTNESS_ENUM.TIGHTNESS_DYN_A2)
                    {
                        vs[count, EllaLio.Core.Report.ReportData.TAG_COLUMN_INDEX] = "gasComb";
                        vs[count, EllaLio.Core.Report.ReportData.LABEL_COLUMN_INDEX] = LanguageManager.Instance.GetTranslation("1308"); // Combustion gas
                        vs[count, EllaLio.Core.Report.ReportData.MU_COLUMN_INDEX + 1] = tightness.GasCombToString;

                        count++;
                        vs[count, EllaLio.Core.Report.ReportData.TAG_COLUMN_INDEX] = "testGas";
                        vs[count, EllaLio.Core.Report.ReportData.LABEL_COLUMN_INDEX] = LanguageManager.Instance.GetTranslation("1309");
                        vs[count, EllaLio.Core.Report.ReportData.MU_COLUMN_INDEX + 1] = tightness.GasTestToString;

                        count++;
                        vs[count, EllaLio.Core.Report.ReportData.TAG_COLUMN_INDEX] = "plant";
                        vs[count, EllaLio.Core.Report.ReportData.LABEL_COLUMN_INDEX] = LanguageManager.Instance[1343, false];
                        // The plant row shows one text for an external plant and another for an
                        // atmospheric plant. Any other plant value leaves the value as "".
                        vs[count, EllaLio.Core.Report.ReportData.MU_COLUMN_INDEX + 1] = ((tightness.Plant == EllaLio.Core.Data.Analyzer.TIGHTNESS_PLANT_ENUM.TIGHTNESS_PLANT_EXT) ? LanguageManager.Instance[1345, false] : (((byte)tightness.Plant == (byte)EllaLio.Core.Data.Analyzer.TIGHTNESS_PLANT_ENUM.TIGHTNESS_PLANT_ATM) ? LanguageManager.Instance[1344, false] : ""));
                        count++;
                    }
                    // Every type except A3 gets a volume row. The B-family types use the second
                    // volume unit, and the rest use the first.
                    if (tightness.Type != (byte)EllaLio.Core.Data.Analyzer.TIGHTNESS_ENUM.TIGHTNESS_DYN_A3)
                    {
                        vs[count, EllaLio.Core.Report.ReportData.TAG_COLUMN_INDEX] = "volume";
                        vs[count, EllaLio.Core.Report.ReportData.LABEL_COLUMN_INDEX] = LanguageManager.Instance.GetTranslation("1315"); // Volume
                        if (tightness.Type == (byte)EllaLio.Core.Data.Analyzer.TIGHTNESS_ENUM.TIGHTNESS_DYN_B1AND2 || tightness.Type == (byte)EllaLio.Core.Data.Analyzer.TIGHTNESS_ENUM.TIGHTNESS_DYN_B1 || tightness.Type == (byte)EllaLio.Core.Data.Analyzer.TIGHTNESS_ENUM.TIGHTNESS_DYN_B2)
                        {
                            vs[count, EllaLio.Core.Report.ReportData.MU_COLUMN_INDEX] = EllaLio.Core.Data.Analyzer.DataStructs.MU_VOLUME[1];
                        }
                        else
                        {
                            vs[count, EllaLio.Core.Report.ReportData.MU_COLUMN_INDEX] = EllaLio.Core.Data.Analyzer.DataStructs.MU_VOLUME[0];
                        }
                        vs[count, EllaLio.Core.Report.ReportData.MU_COLUMN_INDEX + 1] = tightness.VolumeToString;
                        count++;
                    }

                    // The three pressure rows are always written once the table exists. Each uses
                    // the TYPE_P_HIGH unit text and converts with cfg5.UnitP.
                    vs[count, EllaLio.Core.Report.ReportData.TAG_COLUMN_INDEX] = "p1";
                    vs[count, EllaLio.Core.Report.ReportData.LABEL_COLUMN_INDEX] = LanguageManager.Instance.GetTranslation("1310"); // Pressure 1
                    vs[count, EllaLio.Core.Report.ReportData.MU_COLUMN_INDEX] = EllaLio.Core.K2.Data.Analyzer.K2DataStructsFunctions.F24GetMUGas(EllaLio.Core.Data.Analyzer.MEAS_TYPE_ENUM.TYPE_P_HIGH, cfg5);
                    vs[count, EllaLio.Core.Report.ReportData.MU_COLUMN_INDEX + 1] = DataStructsFunctions.UnitConv_P(tightness.M64P1, cfg5.UnitP).ToString();

                    count++;
                    vs[count, EllaLio.Core.Report.ReportData.TAG_COLUMN_INDEX] = "p2";
                    vs[count, EllaLio.Core.Report.ReportData.LABEL_COLUMN_INDEX] = LanguageManager.Instance.GetTranslation("1311"); // Pressure 2
                    vs[count, EllaLio.Core.Report.ReportData.MU_COLUMN_INDEX] = EllaLio.Core.K2.Data.Analyzer.K2DataStructsFunctions.F24GetMUGas(EllaLio.Core.Data.Analyzer.MEAS_TYPE_ENUM.TYPE_P_HIGH, cfg5);
                    vs[count, EllaLio.Core.Report.ReportData.MU_COLUMN_INDEX + 1] = DataStructsFunctions.UnitConv_P(tightness.M64P2, cfg5.UnitP).ToString();

                    count++;
                    vs[count, EllaLio.Core.Report.ReportData.TAG_COLUMN_INDEX] = "pDiff";
                    vs[count, EllaLio.Core.Report.ReportData.LABEL_COLUMN_INDEX] = LanguageManager.Instance.GetTranslation("1312"); // Delta pressure
                    vs[count, EllaLio.Core.Report.ReportData.MU_COLUMN_INDEX] = EllaLio.Core.K2.Data.Analyzer.K2DataStructsFunctions.F24GetMUGas(EllaLio.Core.Data.Analyzer.MEAS_TYPE_ENUM.TYPE_P_HIGH, cfg5);
                    vs[count, EllaLio.Core.Report.ReportData.MU_COLUMN_INDEX + 1] = DataStructsFunctions.UnitConv_P(tightness.M64DP, cfg5.UnitP).ToString();

                    count++;
                    // The Q test and Q reference rows are written only for the same two A2 types,
                    // both in the first tightness unit.
                    if (tightness.Type == (byte)EllaLio.Core.Data.Analyzer.TIGHTNESS_ENUM.TIGHTNESS_DYN_A2AND3 || tightness.Type == (byte)EllaLio.Core.Data.Analyzer.TIGHTNESS_ENUM.TIGHTNESS_DYN_A2)
                    {
                        vs[count, EllaLio.Core.Report.ReportData.TAG_COLUMN_INDEX] = "qTest";
                        vs[count, EllaLio.Core.Report.ReportData.LABEL_COLUMN_INDEX] = LanguageManager.Instance.GetTranslation("1313"); // Qtest
                        vs[count, EllaLio.Core.Report.ReportData.MU_COLUMN_INDEX] = EllaLio.Core.Data.Analyzer.DataStructs.MU_TIGHTNESS[0];
                        vs[count, EllaLio.Core.Report.ReportData.MU_COLUMN_INDEX + 1] = tightness.M64Qtest.ToString();

                        count++;
                        vs[count, EllaLio.Core.Report.ReportData.TAG_COLUMN_INDEX] = "qRef";
                        vs[count, EllaLio.Core.Report.ReportData.LABEL_COLUMN_INDEX] = LanguageManager.Instance.GetTranslation("1314"); // Qref
                        vs[count, EllaLio.Core.Report.ReportData.MU_COLUMN_INDEX] = EllaLio.Core.Data.Analyzer.DataStructs.MU_TIGHTNESS[0];
                        vs[count, EllaLio.Core.Report.ReportData.MU_COLUMN_INDEX + 1] = tightness.M64QRef.ToString();
                        count++;
                    }

                    // The result row always comes last and is not followed by a count increase.
                    // Unused rows after it stay null.
                    vs[count, EllaLio.Core.Report.ReportData.TAG_COLUMN_INDEX] = "result";
                    vs[count, EllaLio.Core.Report.ReportData.LABEL_COLUMN_INDEX] = LanguageManager.Instance.GetTranslation("1316"); // Result
                    vs[count, EllaLio.Core.Report.ReportData.MU_COLUMN_INDEX + 1] = tightness.ResultToString;

                    // The grid is added with its null trailing rows, as in the other bind methods.
                    rd.PlantMeasures.Add(vs);
                }
            }
        }

        /// <summary>
        /// Adds no ventilation rows for this analyzer. The base class call completes without
        /// output.
        /// </summary>
        protected override void bindVentilation(EllaLio.Core.Data.Analyzer.MemorySlotSampleLib sampleLib, EllaLio.Core.Report.ReportData rd, Configuration5 cfg5, List<EllaLio.Core.Report.J1MeasLabel> j1Meas)
        {
            
        }

        /// <summary>
        /// Also adds no rows, so reports from this manager carry no separate gas-pressure table
        /// from this method.
        /// </summary>
        protected override void bindPGas(EllaLio.Core.Data.Analyzer.MemorySlotSampleLib sample, EllaLio.Core.Report.ReportData rd, Configuration5 cfg5, List<EllaLio.Core.Report.J1MeasLabel> j1Meas)
        {
        }

        /// <summary>
        /// Adds the mass-flow table when the sample is a K2Sample whose first mass-flow result has
        /// OK status. Eight fixed rows (heading, pressure, area, Pitot constant, water fraction,
        /// flue temperature, velocity, density) are followed by up to two rows for each of twelve
        /// sensor indexes. The per-gas rows need cfg5 and at least twelve entries in both result
        /// arrays.
        /// </summary>
        protected override void bindMassFlow(EllaLio.Core.Data.Analyzer.MemorySlotSampleLib sampleLib, EllaLio.Core.Report.ReportData rd, Configuration5 cfg5, List<EllaLio.Core.Report.J1MeasLabel> j1Meas)
        {
            // Only a K2Sample carries MassFlow. Any other sample type, or a null report, adds
            // nothing.
            K2Sample analysis = sampleLib as K2Sample;
            if (analysis != null && rd != null)
            {
                int count = 0;
                // Thirty-two rows fit the eight fixed rows plus twelve indexes times two rows
                // each.
                string[,] vs = new string[32, 4];
                // The table needs at least one result entry, and the first entry must be OK. It is
                // not enough for another entry to be OK.
                if (analysis.MassFlow.result.Length > 0)
                {
                    if (new EllaLio.Core.Data.Analyzer.m64(analysis.MassFlow.result[0]).Status == EllaLio.Core.Data.Analyzer.MEAS_STATUS_ENUM.MEAS_OK)
                    {
                        vs[count, EllaLio.Core.Report.ReportData.TAG_COLUMN_INDEX] = "massFlow";
                        vs[count, EllaLio.Core.Report.ReportData.LABEL_COLUMN_INDEX] = LanguageManager.Instance.GetTranslation("1159"); // Massflow

                        count++;
                        vs[count, EllaLio.Core.Report.ReportData.TAG_COLUMN_INDEX] = "MF_PAtm";
                        vs[count, EllaLio.Core.Report.ReportData.LABEL_COLUMN_INDEX] = LanguageManager.Instance.GetTranslation("1161"); // Pressure
                        vs[count, EllaLio.Core.Report.ReportData.MU_COLUMN_INDEX] = "mbar";
                        // The stored pressure is divided by 100 as a double and printed in "mbar".
                        // 101325 prints as 1013.25.
                        vs[count, EllaLio.Core.Report.ReportData.MU_COLUMN_INDEX + 1] = (analysis.MassFlow.Patm / 100d).ToString("G");

                        count++;
                        vs[count, EllaLio.Core.Report.ReportData.TAG_COLUMN_INDEX] = "MF_Area";
                        vs[count, EllaLio.Core.Report.ReportData.LABEL_COLUMN_INDEX] = LanguageManager.Instance.GetTranslation("1162"); // Area
                        vs[count, EllaLio.Core.Report.ReportData.MU_COLUMN_INDEX] = "m2";
                        // The area prints with two decimals and the Pitot constant with three,
                        // both in the current culture, with fixed unit texts.
                        vs[count, EllaLio.Core.Report.ReportData.MU_COLUMN_INDEX + 1] = analysis.MassFlow.Area.ToString("F02");

                        count++;
                        vs[count, EllaLio.Core.Report.ReportData.TAG_COLUMN_INDEX] = "MF_KPitot";
                        vs[count, EllaLio.Core.Report.ReportData.LABEL_COLUMN_INDEX] = LanguageManager.Instance.GetTranslation("1155"); // k pitot
                        vs[count, EllaLio.Core.Report.ReportData.MU_COLUMN_INDEX] = "";
                        vs[count, EllaLio.Core.Report.ReportData.MU_COLUMN_INDEX + 1] = analysis.MassFlow.K_Pitot.ToString("F03");

                        count++;
                        vs[count, EllaLio.Core.Report.ReportData.TAG_COLUMN_INDEX] = "MF_percH2O";
                        vs[count, EllaLio.Core.Report.ReportData.LABEL_COLUMN_INDEX] = LanguageManager.Instance.GetTranslation("0569"); // Percentage
                        vs[count, EllaLio.Core.Report.ReportData.MU_COLUMN_INDEX] = "%";
                        // The "P02" format multiplies by 100 and appends the culture's percent
                        // sign, so 0.1234 prints as about "12.34 %".
                        vs[count, EllaLio.Core.Report.ReportData.MU_COLUMN_INDEX + 1] = analysis.MassFlow.perc_H2O.ToString("P02");

                        count++;
                        vs[count, EllaLio.Core.Report.ReportData.TAG_COLUMN_INDEX] = "MF_Tflue";
                        vs[count, EllaLio.Core.Report.ReportData.LABEL_COLUMN_INDEX] = LanguageManager.Instance.GetTranslation("3614"); // Tflue
                        vs[count, EllaLio.Core.Report.ReportData.MU_COLUMN_INDEX] = EllaLio.Core.K2.Data.Analyzer.K2DataStructsFunctions.F24GetMUGas(EllaLio.Core.Data.Analyzer.MEAS_TYPE_ENUM.TYPE_T_BOILER, cfg5);
                        // The flue temperature unit comes from TYPE_T_BOILER while the value is
                        // converted with cfg5.UnitT. This line dereferences cfg5 directly.
                        vs[count, EllaLio.Core.Report.ReportData.MU_COLUMN_INDEX + 1] = DataStructsFunctions.UnitConv_T(new EllaLio.Core.Data.Analyzer.m64(analysis.MassFlow.T_gas), cfg5.UnitT).ToString();

                        count++;
                        vs[count, EllaLio.Core.Report.ReportData.TAG_COLUMN_INDEX] = "MF_Vflue";
                        vs[count, EllaLio.Core.Report.ReportData.LABEL_COLUMN_INDEX] = LanguageManager.Instance.GetTranslation("1152"); // velocity
                        vs[count, EllaLio.Core.Report.ReportData.MU_COLUMN_INDEX] = "m/s";
                        // Velocity and density are printed with fixed unit texts and no unit
                        // conversion.
                        vs[count, EllaLio.Core.Report.ReportData.MU_COLUMN_INDEX + 1] = analysis.MassFlow.velocity.ToString("F02");

                        count++;
                        vs[count, EllaLio.Core.Report.ReportData.TAG_COLUMN_INDEX] = "MF_dens";
                        vs[count, EllaLio.Core.Report.ReportData.LABEL_COLUMN_INDEX] = LanguageManager.Instance.GetTranslation("0578"); // Density
                        vs[count, EllaLio.Core.Report.ReportData.MU_COLUMN_INDEX] = "kg/m3";
                        vs[count, EllaLio.Core.Report.ReportData.MU_COLUMN_INDEX + 1] = new EllaLio.Core.Data.Analyzer.m64(analysis.MassFlow.Rho_gas).ToString();
                        count++;
                        if (analysis.MassFlow.result != null)
                        {
                            if (analysis.MassFlow.resultVol != null)
                            {
                                // Index i runs over twelve slots, so result and resultVol must
                                // each hold at least twelve entries, or indexing throws.
                                for (int i = 0; i < 12; i++)
                                {
                                    // Without a configuration no gas names can be built, so the
                                    // loop stops and only the fixed rows are added.
                                    if (cfg5 == null)
                                    {
                                        break;
                                    }
                                    // Each index is resolved to the gas type configured in that
                                    // slot. The row names therefore follow the sensor setup.
                                    EllaLio.Core.Data.Analyzer.MEAS_TYPE_ENUM type = cfg5.GetTypeGas(i);

                                    // The gas type is turned into a short display name that is
                                    // appended to the mass and volume flow labels.
                                    string name = EllaLio.Core.Data.Analyzer.DataStructsFunctions.MeasTypeToString(type, false, 1);
                                    if (type == EllaLio.Core.Data.Analyzer.MEAS_TYPE_ENUM.TYPE_O2)
                                    {
                                        name = "CO2";
                                    }

                                    // Both values for the slot are wrapped in m64 so their status
                                    // can be tested and their text formatted.
                                    EllaLio.Core.Data.Analyzer.m64 m64Result = new EllaLio.Core.Data.Analyzer.m64(analysis.MassFlow.result[i]);
                                    EllaLio.Core.Data.Analyzer.m64 m64ResultVol = new EllaLio.Core.Data.Analyzer.m64(analysis.MassFlow.resultVol[i]);

                                    // A mass row is added unless the result is absent or a sensor
                                    // error. Its tag carries the index, for example
                                    // "massFlowValue_3", and its unit is fixed to "kg/h".
                                    if (m64Result.Status != EllaLio.Core.Data.Analyzer.MEAS_STATUS_ENUM.MEAS_ABSENT && m64Result.Status != EllaLio.Core.Data.Analyzer.MEAS_STATUS_ENUM.MEAS_ERR_SENS)
                                    {
                                        vs[count, EllaLio.Core.Report.ReportData.TAG_COLUMN_INDEX] = "massFlowValue_" + i.ToString();
                                        vs[count, EllaLio.Core.Report.ReportData.LABEL_COLUMN_INDEX] = LanguageManager.Instance.GetTranslation("1159") + " " + name; // Massflow
                                        vs[count, EllaLio.Core.Report.ReportData.MU_COLUMN_INDEX] = "kg/h";
                                        vs[count, EllaLio.Core.Report.ReportData.MU_COLUMN_INDEX + 1] = m64Result.ToString();
                                        count++;
                                    }
                                    // A volume row needs a present volume value and a mass result
                                    // that is not a sensor error. It is tagged "volumeFlowValue_"
                                    // plus the index, in "m3/h".
                                    if (m64ResultVol.Status != EllaLio.Core.Data.Analyzer.MEAS_STATUS_ENUM.MEAS_ABSENT && m64Result.Status != EllaLio.Core.Data.Analyzer.MEAS_STATUS_ENUM.MEAS_ERR_SENS)
                                    {
                                        vs[count, EllaLio.Core.Report.ReportData.TAG_COLUMN_INDEX] = "volumeFlowValue_" + i.ToString();
                                        vs[count, EllaLio.Core.Report.ReportData.LABEL_COLUMN_INDEX] = LanguageManager.Instance.GetTranslation("1160") + " " + name; // Volume flow
                                        vs[count, EllaLio.Core.Report.ReportData.MU_COLUMN_INDEX] = "m3/h";
                                        vs[count, EllaLio.Core.Report.ReportData.MU_COLUMN_INDEX + 1] = m64ResultVol.ToString();
                                        count++;
                                    }
                                }
                            }
                        }
                        // The grid is added with only the rows that were written. The rest stay
                        // null.
                        rd.PlantMeasures.Add(vs);
                    }
                }
            }
        }
    }
}
