/*
 * Holds one configuration block as a struct parsed from raw bytes, exposes its analysis and report
 * selection lists, and builds the labelled option lists a UI can bind to. The byte[] constructor
 * parses the block and then compacts each list: entries below a per-list limit keep their original
 * order, and the tail is filled with 0xFF. Copy and ToRawByte round-trip the struct through bytes.
 * The static AnalysisListTrans and ReportsListTrans build EnumTrans entries from translation keys,
 * swap some keys for one dealer, and pass each entry through an UpdateDescription overload. When
 * asked for valid items only, they filter lazily through IsValid overloads that read the
 * analyzer's sensor state and, for reports, cfg2's Pitot setting.
 */
using EllaLio.Core.Data.Analyzer;
using EllaLio.Core.K0.Report;
using Newtonsoft.Json;
using MITEVEX.Lang;
using MITEVEX.Lang.Core;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.Serialization;

namespace EllaLio.Core.K0.Data.Analyzer
{
    /// <summary>
    /// Wraps a single CONFIGURATION_6 struct. Every instance property and method reads or writes
    /// that one struct, and byte conversion goes through the base class's FromRawByte/ToRawByte
    /// helpers. The static list builders do not touch any instance state.
    /// </summary>
    [Serializable]
    public class K0Configuration6 : Configuration6, ISerializable
    {
        #region static attributes
        #endregion

        #region Attributes

        /// <summary>
        /// The parsed configuration block. AnalysisList and ReportList read and write its two array
        /// fields directly, and ToRawByte serializes the whole struct back to bytes.
        /// </summary>
        private K0DataStructs.CONFIGURATION_6 instance;
        #endregion

        #region Constructor
        private K0Configuration6() { }

        /// <summary>
        /// Parses rawData into the struct and then compacts both lists. Both normalize passes must
        /// run after the parse, because they rewrite the arrays that the parse just filled.
        /// </summary>
        public K0Configuration6(byte[] rawData)
        {
            //set data
            instance = FromRawByte<K0DataStructs.CONFIGURATION_6>(rawData);
            // The two passes touch separate arrays, so their relative order does not matter. Both
            // skip their list if the parsed array is null.
            normalizeAnalysisList();
            normalizeReportList();
        }

        /// <summary>
        /// Rebuilds the struct from the "Raw" byte entry of the serialization info. This path does
        /// not run normalizeAnalysisList or normalizeReportList, so the lists come back exactly as
        /// they were serialized.
        /// </summary>
        public K0Configuration6(SerializationInfo info, StreamingContext ctxt)
        {
            byte[] data = (byte[])info.GetValue("Raw", typeof(byte[]));
            instance = FromRawByte<K0DataStructs.CONFIGURATION_6>(data);
        }
        #endregion

        #region Properties
        /// <summary>
        /// The getter returns the array held in the struct itself, so a caller that writes into it
        /// changes this configuration. The setter ignores null and keeps the previous array. Any
        /// other value is copied into a new array sized to the value's own length, and the copy is
        /// not compacted or padded.
        /// </summary>
        public override byte[] AnalysisList { get { return instance.analysis_list; } set { if (value != null) { byte[] data = value; instance.analysis_list = new byte[data.Count()]; Array.Copy(data, instance.analysis_list, data.Count()); } } }
        /// <summary>
        /// Same contract as AnalysisList, applied to the report list. A null value is ignored,
        /// anything else is copied into a fresh array of the value's length, and the copy is stored
        /// without normalization.
        /// </summary>
        public override byte[] ReportList { get { return instance.report_list; } set { if (value != null) { byte[] data = value; instance.report_list = new byte[data.Count()]; Array.Copy(data, instance.report_list, data.Count()); } } }
        #endregion

        #region Methods
        /// <summary>
        /// Produces an independent object by serializing the struct and parsing the bytes through
        /// the public constructor. The copy's lists pass through normalization again. Compaction
        /// leaves an already compacted list unchanged, so a normalized source gives an identical
        /// copy.
        /// </summary>
        public override Configuration6 Copy()
        {
            return new K0Configuration6(ToRawByte());
        }

        /// <summary>
        /// Serializes the current struct, including any array assigned through the setters, using
        /// the base class's generic helper.
        /// </summary>
        public override byte[] ToRawByte()
        {
            return ToRawByte<K0DataStructs.CONFIGURATION_6>(instance);
        }

        /// <summary>
        /// Compacts the analysis list in place while keeping its length. Bytes below 39 move to the
        /// front in their original order, and every remaining slot becomes 0xFF. For example, {2,
        /// 45, 7, 0xFF} becomes {2, 7, 0xFF, 0xFF}: 45 is dropped, and 0xFF is itself above the
        /// limit, so it is dropped and then re-added as padding.
        /// </summary>
        private void normalizeAnalysisList()
        {
            if (instance.analysis_list != null)
            {
                // The loop reads from this snapshot while the field is replaced by a fresh array
                // of the same length, which it then fills.
                byte[] orginal = new byte[instance.analysis_list.Length];
                Array.Copy(instance.analysis_list, orginal, instance.analysis_list.Length);

                instance.analysis_list = new byte[orginal.Length];

                // index counts kept bytes and so marks the next write position. After the loop it
                // equals the number of entries below the limit.
                int index = 0;
                foreach (byte b in orginal)
                {
                    if (b < 39)
                    {
                        instance.analysis_list[index] = b;
                        index++;
                    }
                }

                // Pads from the first unused position to the end. If no byte passed the filter,
                // the whole array becomes 0xFF. If every byte passed, this loop does nothing.
                for (; index < instance.analysis_list.Length; index++)
                {
                    instance.analysis_list[index] = 0xFF;
                }
            }
        }

        /// <summary>
        /// Same compaction as normalizeAnalysisList, with a limit of 47 for the report list. For
        /// example, {46, 47, 1} becomes {46, 1, 0xFF}: 47 is not below the limit, so it is removed
        /// and the gap moves to the end.
        /// </summary>
        private void normalizeReportList()
        {
            if (instance.report_list != null)
            {
                byte[] orginal = new byte[instance.report_list.Length];
                Array.Copy(instance.report_list, orginal, instance.report_list.Length);

                instance.report_list = new byte[orginal.Length];

                int index = 0;
                foreach (byte b in orginal)
                {
                    // The limit differs from the analysis list's 39, so a byte value can survive
                    // in the report list but not in the analysis list.
                    if (b < 47)
                    {
                        instance.report_list[index] = b;
                        index++;
                    }
                }

                for (; index < instance.report_list.Length; index++)
                {
                    instance.report_list[index] = 0xFF;
                }
            }
        }

        /// <summary>
        /// Builds the full analysis selection list in a fixed display order. Each item is an
        /// EnumTrans whose text is first looked up by translation key and then adjusted by
        /// UpdateDescription, using rsm, cfg5 and sensors for the gas items. With onlyValid set,
        /// the result is filtered through IsValid. Otherwise every entry is returned, including
        /// Empty, MAX and DUMMY.
        /// </summary>
        public static IEnumerable<object> AnalysisListTrans(DEALER_ENUM? dealer, K0ReportStringsManager rsm, Configuration5 cfg5, List<SensorLib> sensors, bool onlyValid)
        {
            List<object> result = new List<object>();

            // Empty is always placed first in the list. IsValid rejects it, so it only appears
            // when onlyValid is false.
            result.Add(UpdateDescription(new EnumTrans<ANALYSIS_LIST_ENUM>() { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Empty, Trans = LanguageManager.Instance.GetTranslation("1100") }, rsm, cfg5, sensors));
            result.Add(UpdateDescription(new EnumTrans<ANALYSIS_LIST_ENUM>() { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_GasO2, Trans = LanguageManager.Instance.GetTranslation("1101") }, rsm, cfg5, sensors));
            result.Add(UpdateDescription(new EnumTrans<ANALYSIS_LIST_ENUM>() { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_GasCO2, Trans = LanguageManager.Instance.GetTranslation("1102") }, rsm, cfg5, sensors));
            result.Add(UpdateDescription(new EnumTrans<ANALYSIS_LIST_ENUM>() { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Lambda, Trans = LanguageManager.Instance.GetTranslation("1103") }, rsm, cfg5, sensors));

            // The GALRELIA Americas dealer gets different text keys for excess air and for the
            // efficiency and loss items. The enum values themselves stay the same, so stored
            // selections mean the same thing whatever the dealer.
            if (dealer == DEALER_ENUM.DEALER_GALRELIA_AMERICAS)
            {
                result.Add(UpdateDescription(new EnumTrans<ANALYSIS_LIST_ENUM>() { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_ExcAir, Trans = LanguageManager.Instance.GetTranslation("1192") }, rsm, cfg5, sensors));
            }
            else
            {
                result.Add(UpdateDescription(new EnumTrans<ANALYSIS_LIST_ENUM>() { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_ExcAir, Trans = LanguageManager.Instance.GetTranslation("1104") }, rsm, cfg5, sensors));
            }

            result.Add(UpdateDescription(new EnumTrans<ANALYSIS_LIST_ENUM>() { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Tflue, Trans = LanguageManager.Instance.GetTranslation("1105") }, rsm, cfg5, sensors));
            result.Add(UpdateDescription(new EnumTrans<ANALYSIS_LIST_ENUM>() { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Tair, Trans = LanguageManager.Instance.GetTranslation("1106") }, rsm, cfg5, sensors));
            result.Add(UpdateDescription(new EnumTrans<ANALYSIS_LIST_ENUM>() { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_dT, Trans = LanguageManager.Instance.GetTranslation("1107") }, rsm, cfg5, sensors));

            // A null dealer compares unequal to the tested value, so null takes the else branch
            // and gets the default keys, the same as any other dealer.
            if (dealer == DEALER_ENUM.DEALER_GALRELIA_AMERICAS)
            {
                // Whichever key set is chosen, UpdateDescription later appends the 1190 or 1191
                // suffix to these nine items. The dealer choice only changes the base text in
                // front of that suffix.
                result.Add(UpdateDescription(new EnumTrans<ANALYSIS_LIST_ENUM>() { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Qs, Trans = LanguageManager.Instance.GetTranslation("1168") }, rsm, cfg5, sensors));
                result.Add(UpdateDescription(new EnumTrans<ANALYSIS_LIST_ENUM>() { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Es, Trans = LanguageManager.Instance.GetTranslation("1169") }, rsm, cfg5, sensors));
                result.Add(UpdateDescription(new EnumTrans<ANALYSIS_LIST_ENUM>() { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Ec, Trans = LanguageManager.Instance.GetTranslation("1170") }, rsm, cfg5, sensors));
                result.Add(UpdateDescription(new EnumTrans<ANALYSIS_LIST_ENUM>() { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Et, Trans = LanguageManager.Instance.GetTranslation("1171") }, rsm, cfg5, sensors));

                result.Add(UpdateDescription(new EnumTrans<ANALYSIS_LIST_ENUM>() { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Qs_HHV, Trans = LanguageManager.Instance.GetTranslation("1172") }, rsm, cfg5, sensors));
                result.Add(UpdateDescription(new EnumTrans<ANALYSIS_LIST_ENUM>() { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Qt_HHV, Trans = LanguageManager.Instance.GetTranslation("1173") }, rsm, cfg5, sensors));
                result.Add(UpdateDescription(new EnumTrans<ANALYSIS_LIST_ENUM>() { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Es_HHV, Trans = LanguageManager.Instance.GetTranslation("1174") }, rsm, cfg5, sensors));
                result.Add(UpdateDescription(new EnumTrans<ANALYSIS_LIST_ENUM>() { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Ec_HHV, Trans = LanguageManager.Instance.GetTranslation("1175") }, rsm, cfg5, sensors));
                result.Add(UpdateDescription(new EnumTrans<ANALYSIS_LIST_ENUM>() { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Et_HHV, Trans = LanguageManager.Instance.GetTranslation("1176") }, rsm, cfg5, sensors));
            }
            else
            {
                result.Add(UpdateDescription(new EnumTrans<ANALYSIS_LIST_ENUM>() { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Qs, Trans = LanguageManager.Instance.GetTranslation("1108") }, rsm, cfg5, sensors));
                result.Add(UpdateDescription(new EnumTrans<ANALYSIS_LIST_ENUM>() { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Es, Trans = LanguageManager.Instance.GetTranslation("1109") }, rsm, cfg5, sensors));
                result.Add(UpdateDescription(new EnumTrans<ANALYSIS_LIST_ENUM>() { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Ec, Trans = LanguageManager.Instance.GetTranslation("1110") }, rsm, cfg5, sensors));
                result.Add(UpdateDescription(new EnumTrans<ANALYSIS_LIST_ENUM>() { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Et, Trans = LanguageManager.Instance.GetTranslation("1111") }, rsm, cfg5, sensors));

                result.Add(UpdateDescription(new EnumTrans<ANALYSIS_LIST_ENUM>() { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Qs_HHV, Trans = LanguageManager.Instance.GetTranslation("1112") }, rsm, cfg5, sensors));
                result.Add(UpdateDescription(new EnumTrans<ANALYSIS_LIST_ENUM>() { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Qt_HHV, Trans = LanguageManager.Instance.GetTranslation("1113") }, rsm, cfg5, sensors));
                result.Add(UpdateDescription(new EnumTrans<ANALYSIS_LIST_ENUM>() { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Es_HHV, Trans = LanguageManager.Instance.GetTranslation("1114") }, rsm, cfg5, sensors));
                result.Add(UpdateDescription(new EnumTrans<ANALYSIS_LIST_ENUM>() { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Ec_HHV, Trans = LanguageManager.Instance.GetTranslation("1115") }, rsm, cfg5, sensors));
                result.Add(UpdateDescription(new EnumTrans<ANALYSIS_LIST_ENUM>() { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Et_HHV, Trans = LanguageManager.Instance.GetTranslation("1116") }, rsm, cfg5, sensors));
            }

            // The keys given for Gas2 through NOxRefO2, and for the ppm items below, only serve as
            // a starting text. UpdateDescription replaces it with rsm.GetLabel, so the displayed
            // label for these items comes from the report strings manager.
            result.Add(UpdateDescription(new EnumTrans<ANALYSIS_LIST_ENUM>() { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas2, Trans = LanguageManager.Instance.GetTranslation("1117") }, rsm, cfg5, sensors));
            result.Add(UpdateDescription(new EnumTrans<ANALYSIS_LIST_ENUM>() { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas3, Trans = LanguageManager.Instance.GetTranslation("1118") }, rsm, cfg5, sensors));
            result.Add(UpdateDescription(new EnumTrans<ANALYSIS_LIST_ENUM>() { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas4, Trans = LanguageManager.Instance.GetTranslation("1119") }, rsm, cfg5, sensors));
            result.Add(UpdateDescription(new EnumTrans<ANALYSIS_LIST_ENUM>() { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_NOx, Trans = LanguageManager.Instance.GetTranslation("1120") }, rsm, cfg5, sensors));
            result.Add(UpdateDescription(new EnumTrans<ANALYSIS_LIST_ENUM>() { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas2RefO2, Trans = LanguageManager.Instance.GetTranslation("1121") }, rsm, cfg5, sensors));
            result.Add(UpdateDescription(new EnumTrans<ANALYSIS_LIST_ENUM>() { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas3RefO2, Trans = LanguageManager.Instance.GetTranslation("1122") }, rsm, cfg5, sensors));
            result.Add(UpdateDescription(new EnumTrans<ANALYSIS_LIST_ENUM>() { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas4RefO2, Trans = LanguageManager.Instance.GetTranslation("1123") }, rsm, cfg5, sensors));
            result.Add(UpdateDescription(new EnumTrans<ANALYSIS_LIST_ENUM>() { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_NOxRefO2, Trans = LanguageManager.Instance.GetTranslation("1124") }, rsm, cfg5, sensors));

            result.Add(UpdateDescription(new EnumTrans<ANALYSIS_LIST_ENUM>() { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Draft, Trans = LanguageManager.Instance.GetTranslation("1125") }, rsm, cfg5, sensors));

            result.Add(UpdateDescription(new EnumTrans<ANALYSIS_LIST_ENUM>() { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_PI, Trans = LanguageManager.Instance.GetTranslation("1134") }, rsm, cfg5, sensors));

            // The COAUTO pair have no case in UpdateDescription, so they keep their translated
            // text unchanged.
            result.Add(UpdateDescription(new EnumTrans<ANALYSIS_LIST_ENUM>() { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_COAUTO, Trans = LanguageManager.Instance.GetTranslation("2761") }, rsm, cfg5, sensors));
            result.Add(UpdateDescription(new EnumTrans<ANALYSIS_LIST_ENUM>() { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_COAUTORefO2, Trans = LanguageManager.Instance.GetTranslation("2762") }, rsm, cfg5, sensors));

            result.Add(UpdateDescription(new EnumTrans<ANALYSIS_LIST_ENUM>() { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_P, Trans = LanguageManager.Instance.GetTranslation("0482") }, rsm, cfg5, sensors));


            //NOx in ppm
            result.Add(UpdateDescription(new EnumTrans<ANALYSIS_LIST_ENUM>() { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_NOx_ppm, Trans = LanguageManager.Instance.GetTranslation("1135") }, rsm, cfg5, sensors));
            result.Add(UpdateDescription(new EnumTrans<ANALYSIS_LIST_ENUM>() { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_NOxRefO2_ppm, Trans = LanguageManager.Instance.GetTranslation("1136") }, rsm, cfg5, sensors));

            //ExtCO
            result.Add(UpdateDescription(new EnumTrans<ANALYSIS_LIST_ENUM>() { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_CO_EXT, Trans = LanguageManager.Instance.GetTranslation("2944") }, rsm, cfg5, sensors));

            //Gases in ppm
            result.Add(UpdateDescription(new EnumTrans<ANALYSIS_LIST_ENUM>() { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas2_ppm, Trans = LanguageManager.Instance.GetTranslation("2959") }, rsm, cfg5, sensors));
            result.Add(UpdateDescription(new EnumTrans<ANALYSIS_LIST_ENUM>() { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas3_ppm, Trans = LanguageManager.Instance.GetTranslation("2960") }, rsm, cfg5, sensors));
            result.Add(UpdateDescription(new EnumTrans<ANALYSIS_LIST_ENUM>() { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas4_ppm, Trans = LanguageManager.Instance.GetTranslation("2961") }, rsm, cfg5, sensors));
            result.Add(UpdateDescription(new EnumTrans<ANALYSIS_LIST_ENUM>() { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas2RefO2_ppm, Trans = LanguageManager.Instance.GetTranslation("2962") }, rsm, cfg5, sensors));
            result.Add(UpdateDescription(new EnumTrans<ANALYSIS_LIST_ENUM>() { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas3RefO2_ppm, Trans = LanguageManager.Instance.GetTranslation("2963") }, rsm, cfg5, sensors));
            result.Add(UpdateDescription(new EnumTrans<ANALYSIS_LIST_ENUM>() { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas4RefO2_ppm, Trans = LanguageManager.Instance.GetTranslation("2964") }, rsm, cfg5, sensors));

            // MAX and DUMMY share the same translation key, so they show identical text when the
            // list is not filtered.
            result.Add(UpdateDescription(new EnumTrans<ANALYSIS_LIST_ENUM>() { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_MAX, Trans = LanguageManager.Instance.GetTranslation("0699") }, rsm, cfg5, sensors));
            result.Add(UpdateDescription(new EnumTrans<ANALYSIS_LIST_ENUM>() { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_DUMMY, Trans = LanguageManager.Instance.GetTranslation("0699") }, rsm, cfg5, sensors));


            // Where is lazy, so IsValid and its sensor lookups run when the caller enumerates the
            // result, not when this method returns. Enumerating twice reads the sensor state
            // twice. The cast relies on every entry being an EnumTrans of ANALYSIS_LIST_ENUM,
            // which this method guarantees.
            if (onlyValid)
                return result.Where(d => IsValid(((EnumTrans<ANALYSIS_LIST_ENUM>)d).Enum));
            else
                return result;
        }


        /// <summary>
        /// Changes the passed entry in place and returns the same object, so callers can wrap the
        /// constructor call. Items with no case, such as GasO2 or Draft, keep their text.
        /// Efficiency and loss items gain a bracketed suffix, and gas items get their label from
        /// rsm.
        /// </summary>
        private static EnumTrans<ANALYSIS_LIST_ENUM> UpdateDescription(EnumTrans<ANALYSIS_LIST_ENUM> et, K0ReportStringsManager rsm, Configuration5 cfg5, List<SensorLib> sensors)
        {
            switch (et.Enum)
            {
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Qs:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Es:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Ec:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Et:
                    {
                        // Appends rather than replaces. For example, base text "X" becomes "X (" +
                        // the 1190 translation + ")".
                        et.Trans += (" (" + LanguageManager.Instance.GetTranslation("1190") + ")");
                        break;
                    }
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Qs_HHV:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Qt_HHV:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Es_HHV:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Ec_HHV:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Et_HHV:
                    {
                        // The HHV group gets the 1191 translation as its suffix instead. Qt_HHV is
                        // in this group, but there is no plain Qt item in the list.
                        et.Trans += (" (" + LanguageManager.Instance.GetTranslation("1191") + ")");
                        break;
                    }
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas2:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas3:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas4:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_NOx:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas2RefO2:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas3RefO2:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas4RefO2:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_NOxRefO2:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_NOx_ppm:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_NOxRefO2_ppm:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas2_ppm:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas3_ppm:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas4_ppm:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas2RefO2_ppm:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas3RefO2_ppm:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas4RefO2_ppm:
                    {
                        // The report strings manager is keyed by report ids, so the analysis value
                        // is first mapped through Analysis2Report, and the resulting report value
                        // is passed as a byte. cfg5 and sensors are forwarded, while the last two
                        // arguments are null.
                        et.Trans = rsm.GetLabel((byte)K0DataStructsFunctions.Analysis2Report(et.Enum), cfg5, sensors, null, null);
                        break;
                    }
            }

            return et;
        }


        /// <summary>
        /// Decides whether an analysis item may be offered, based partly on the declared order of
        /// ANALYSIS_LIST_ENUM and partly on which gas sensors the analyzer reports as enabled. It
        /// reads the shared AnalyzerDataProvider.AnalyzerData, so the answer can change when the
        /// sensor state changes.
        /// </summary>
        private static bool IsValid(ANALYSIS_LIST_ENUM rle)
        {
            if (rle == ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Empty)
            {
                return false;
            }

            // Accepts, with no sensor check, any value before Gas2 or between NOxRefO2 and P
            // inclusive. A value in the Gas2..NOxRefO2 span, or one after P, falls through to the
            // checks below. The checks below therefore only apply to values whose position places
            // them in one of those two regions, and reordering the enum would change the result.
            if ((rle < ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas2 || rle > ANALYSIS_LIST_ENUM.ANALYSIS_LIST_NOxRefO2) && rle <= ANALYSIS_LIST_ENUM.ANALYSIS_LIST_P)
            {
                return true;
            }

            // Each gas item is tied to the enable flag of one sensor index. The plain, RefO2 and
            // ppm forms of the same gas read the same index, so disabling that sensor hides all of
            // its forms together.
            if (rle == ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas2)
            {
                if (AnalyzerDataProvider.AnalyzerData.SensorEnabled(Configuration5.GAS2_INDEX))
                {
                    return true;
                }
            }
            else if (rle == ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas3)
            {
                if (AnalyzerDataProvider.AnalyzerData.SensorEnabled(Configuration5.GAS3_INDEX))
                {
                    return true;
                }
            }
            else if (rle == ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas4)
            {
                if (AnalyzerDataProvider.AnalyzerData.SensorEnabled(Configuration5.GAS4_INDEX))
                {
                    return true;
                }
            }
            else if (rle == ANALYSIS_LIST_ENUM.ANALYSIS_LIST_NOx)
            {
                // The NOx forms use GASNOx_INDEX from K0Configuration5, while Gas2 to Gas4 use
                // indices from the base Configuration5.
                if (AnalyzerDataProvider.AnalyzerData.SensorEnabled(K0Configuration5.GASNOx_INDEX))
                {
                    return true;
                }
            }
            else if (rle == ANALYSIS_LIST_ENUM.ANALYSIS_LIST_NOx_ppm)
            {
                if (AnalyzerDataProvider.AnalyzerData.SensorEnabled(K0Configuration5.GASNOx_INDEX))
                {
                    return true;
                }
            }
            else if (rle == ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas2RefO2)
            {
                if (AnalyzerDataProvider.AnalyzerData.SensorEnabled(Configuration5.GAS2_INDEX))
                {
                    return true;
                }
            }
            else if (rle == ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas3RefO2)
            {
                if (AnalyzerDataProvider.AnalyzerData.SensorEnabled(Configuration5.GAS3_INDEX))
                {
                    return true;
                }
            }
            else if (rle == ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas4RefO2)
            {
                if (AnalyzerDataProvider.AnalyzerData.SensorEnabled(Configuration5.GAS4_INDEX))
                {
                    return true;
                }
            }
            else if (rle == ANALYSIS_LIST_ENUM.ANALYSIS_LIST_NOxRefO2)
            {
                if (AnalyzerDataProvider.AnalyzerData.SensorEnabled(K0Configuration5.GASNOx_INDEX))
                {
                    return true;
                }
            }
            else if (rle == ANALYSIS_LIST_ENUM.ANALYSIS_LIST_NOxRefO2_ppm)
            {
                if (AnalyzerDataProvider.AnalyzerData.SensorEnabled(K0Configuration5.GASNOx_INDEX))
                {
                    return true;
                }
            }
            else if (rle == ANALYSIS_LIST_ENUM.ANALYSIS_LIST_CO_EXT)
            {
                // External CO is accepted whatever the sensor state, provided its position let it
                // reach this chain.
                return true;
            }
            else if (rle == ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas2_ppm)
            {
                if (AnalyzerDataProvider.AnalyzerData.SensorEnabled(Configuration5.GAS2_INDEX))
                {
                    return true;
                }
            }
            else if (rle == ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas3_ppm)
            {
                if (AnalyzerDataProvider.AnalyzerData.SensorEnabled(Configuration5.GAS3_INDEX))
                {
                    return true;
                }
            }
            else if (rle == ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas4_ppm)
            {
                if (AnalyzerDataProvider.AnalyzerData.SensorEnabled(Configuration5.GAS4_INDEX))
                {
                    return true;
                }
            }
            else if (rle == ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas2RefO2_ppm)
            {
                if (AnalyzerDataProvider.AnalyzerData.SensorEnabled(Configuration5.GAS2_INDEX))
                {
                    return true;
                }
            }
            else if (rle == ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas3RefO2_ppm)
            {
                if (AnalyzerDataProvider.AnalyzerData.SensorEnabled(Configuration5.GAS3_INDEX))
                {
                    return true;
                }
            }
            else if (rle == ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas4RefO2_ppm)
            {
                if (AnalyzerDataProvider.AnalyzerData.SensorEnabled(Configuration5.GAS4_INDEX))
                {
                    return true;
                }
            }
            // Reached for any value that matches no branch, or whose sensor is disabled. Examples
            // are a disabled Gas3 or any value after P that is not named in the chain.
            return false;
        }

        /// <summary>
        /// A quicker variant that walks every declared ANALYSIS_LIST_ENUM value rather than the
        /// hand-built list. It keeps only the items IsValid accepts and labels each one through rsm
        /// using its mapped report id. No dealer key switch or efficiency suffix is applied, and
        /// the entries follow the enum's declared order.
        /// </summary>
        public static IEnumerable<object> AnalysisListTransFast(K0ReportStringsManager rsm)
        {
            List<object> result = new List<object>();

            foreach (ANALYSIS_LIST_ENUM arle in Enum.GetValues(typeof(ANALYSIS_LIST_ENUM)))
            {
                if (IsValid(arle))
                {
                    REPORT_LIST_ENUM rle = K0DataStructsFunctions.Analysis2Report(arle);
                    // All context arguments to GetLabel are null here, unlike UpdateDescription,
                    // which forwards cfg5 and sensors. The label depends only on the report id and
                    // on what rsm does with missing context.
                    result.Add(new EnumTrans<ANALYSIS_LIST_ENUM>() { Enum = arle, Trans = rsm.GetLabel((byte)rle, null, null, null, null) });
                }
            }

            return result;
        }

        /// <summary>
        /// The report counterpart of AnalysisListTrans, with the same dealer key switch and the
        /// same suffix and label rules. It also has extra report-only items and takes cfg2, which
        /// is used only for validity filtering. With onlyValid false, every entry, including Empty,
        /// MAX and DUMMY, is returned.
        /// </summary>
        public static IEnumerable<object> ReportsListTrans(DEALER_ENUM? dealer, K0ReportStringsManager rsm, Configuration02 cfg2, Configuration5 cfg5, List<SensorLib> sensors, bool onlyValid)
        {
            List<object> result = new List<object>();


            result.Add(UpdateDescription(new EnumTrans<REPORT_LIST_ENUM>() { Enum = REPORT_LIST_ENUM.REPORT_LIST_Empty, Trans = LanguageManager.Instance.GetTranslation("1100") }, rsm, cfg5, sensors));
            result.Add(UpdateDescription(new EnumTrans<REPORT_LIST_ENUM>() { Enum = REPORT_LIST_ENUM.REPORT_LIST_GasO2, Trans = LanguageManager.Instance.GetTranslation("1101") }, rsm, cfg5, sensors));
            result.Add(UpdateDescription(new EnumTrans<REPORT_LIST_ENUM>() { Enum = REPORT_LIST_ENUM.REPORT_LIST_GasCO2, Trans = LanguageManager.Instance.GetTranslation("1102") }, rsm, cfg5, sensors));
            result.Add(UpdateDescription(new EnumTrans<REPORT_LIST_ENUM>() { Enum = REPORT_LIST_ENUM.REPORT_LIST_Lambda, Trans = LanguageManager.Instance.GetTranslation("1103") }, rsm, cfg5, sensors));

            if (dealer == DEALER_ENUM.DEALER_GALRELIA_AMERICAS)
            {
                result.Add(UpdateDescription(new EnumTrans<REPORT_LIST_ENUM>() { Enum = REPORT_LIST_ENUM.REPORT_LIST_ExcAir, Trans = LanguageManager.Instance.GetTranslation("1192") }, rsm, cfg5, sensors));
            }
            else
            {
                result.Add(UpdateDescription(new EnumTrans<REPORT_LIST_ENUM>() { Enum = REPORT_LIST_ENUM.REPORT_LIST_ExcAir, Trans = LanguageManager.Instance.GetTranslation("1104") }, rsm, cfg5, sensors));
            }

            result.Add(UpdateDescription(new EnumTrans<REPORT_LIST_ENUM>() { Enum = REPORT_LIST_ENUM.REPORT_LIST_Tflue, Trans = LanguageManager.Instance.GetTranslation("1105") }, rsm, cfg5, sensors));
            result.Add(UpdateDescription(new EnumTrans<REPORT_LIST_ENUM>() { Enum = REPORT_LIST_ENUM.REPORT_LIST_Tair, Trans = LanguageManager.Instance.GetTranslation("1106") }, rsm, cfg5, sensors));
            result.Add(UpdateDescription(new EnumTrans<REPORT_LIST_ENUM>() { Enum = REPORT_LIST_ENUM.REPORT_LIST_dT, Trans = LanguageManager.Instance.GetTranslation("1107") }, rsm, cfg5, sensors));

            if (dealer == DEALER_ENUM.DEALER_GALRELIA_AMERICAS)
            {
                result.Add(UpdateDescription(new EnumTrans<REPORT_LIST_ENUM>() { Enum = REPORT_LIST_ENUM.REPORT_LIST_Qs, Trans = LanguageManager.Instance.GetTranslation("1168") }, rsm, cfg5, sensors));
                result.Add(UpdateDescription(new EnumTrans<REPORT_LIST_ENUM>() { Enum = REPORT_LIST_ENUM.REPORT_LIST_Es, Trans = LanguageManager.Instance.GetTranslation("1169") }, rsm, cfg5, sensors));
                result.Add(UpdateDescription(new EnumTrans<REPORT_LIST_ENUM>() { Enum = REPORT_LIST_ENUM.REPORT_LIST_Ec, Trans = LanguageManager.Instance.GetTranslation("1170") }, rsm, cfg5, sensors));
                result.Add(UpdateDescription(new EnumTrans<REPORT_LIST_ENUM>() { Enum = REPORT_LIST_ENUM.REPORT_LIST_Et, Trans = LanguageManager.Instance.GetTranslation("1171") }, rsm, cfg5, sensors));

                result.Add(UpdateDescription(new EnumTrans<REPORT_LIST_ENUM>() { Enum = REPORT_LIST_ENUM.REPORT_LIST_Qs_HHV, Trans = LanguageManager.Instance.GetTranslation("1172") }, rsm, cfg5, sensors));
                result.Add(UpdateDescription(new EnumTrans<REPORT_LIST_ENUM>() { Enum = REPORT_LIST_ENUM.REPORT_LIST_Qt_HHV, Trans = LanguageManager.Instance.GetTranslation("1173") }, rsm, cfg5, sensors));
                result.Add(UpdateDescription(new EnumTrans<REPORT_LIST_ENUM>() { Enum = REPORT_LIST_ENUM.REPORT_LIST_Es_HHV, Trans = LanguageManager.Instance.GetTranslation("1174") }, rsm, cfg5, sensors));
                result.Add(UpdateDescription(new EnumTrans<REPORT_LIST_ENUM>() { Enum = REPORT_LIST_ENUM.REPORT_LIST_Ec_HHV, Trans = LanguageManager.Instance.GetTranslation("1175") }, rsm, cfg5, sensors));
                result.Add(UpdateDescription(new EnumTrans<REPORT_LIST_ENUM>() { Enum = REPORT_LIST_ENUM.REPORT_LIST_Et_HHV, Trans = LanguageManager.Instance.GetTranslation("1176") }, rsm, cfg5, sensors));
            }
            else
            {
                result.Add(UpdateDescription(new EnumTrans<REPORT_LIST_ENUM>() { Enum = REPORT_LIST_ENUM.REPORT_LIST_Qs, Trans = LanguageManager.Instance.GetTranslation("1108") }, rsm, cfg5, sensors));
                result.Add(UpdateDescription(new EnumTrans<REPORT_LIST_ENUM>() { Enum = REPORT_LIST_ENUM.REPORT_LIST_Es, Trans = LanguageManager.Instance.GetTranslation("1109") }, rsm, cfg5, sensors));
                result.Add(UpdateDescription(new EnumTrans<REPORT_LIST_ENUM>() { Enum = REPORT_LIST_ENUM.REPORT_LIST_Ec, Trans = LanguageManager.Instance.GetTranslation("1110") }, rsm, cfg5, sensors));
                result.Add(UpdateDescription(new EnumTrans<REPORT_LIST_ENUM>() { Enum = REPORT_LIST_ENUM.REPORT_LIST_Et, Trans = LanguageManager.Instance.GetTranslation("1111") }, rsm, cfg5, sensors));

                result.Add(UpdateDescription(new EnumTrans<REPORT_LIST_ENUM>() { Enum = REPORT_LIST_ENUM.REPORT_LIST_Qs_HHV, Trans = LanguageManager.Instance.GetTranslation("1112") }, rsm, cfg5, sensors));
                result.Add(UpdateDescription(new EnumTrans<REPORT_LIST_ENUM>() { Enum = REPORT_LIST_ENUM.REPORT_LIST_Qt_HHV, Trans = LanguageManager.Instance.GetTranslation("1113") }, rsm, cfg5, sensors));
                result.Add(UpdateDescription(new EnumTrans<REPORT_LIST_ENUM>() { Enum = REPORT_LIST_ENUM.REPORT_LIST_Es_HHV, Trans = LanguageManager.Instance.GetTranslation("1114") }, rsm, cfg5, sensors));
                result.Add(UpdateDescription(new EnumTrans<REPORT_LIST_ENUM>() { Enum = REPORT_LIST_ENUM.REPORT_LIST_Ec_HHV, Trans = LanguageManager.Instance.GetTranslation("1115") }, rsm, cfg5, sensors));
                result.Add(UpdateDescription(new EnumTrans<REPORT_LIST_ENUM>() { Enum = REPORT_LIST_ENUM.REPORT_LIST_Et_HHV, Trans = LanguageManager.Instance.GetTranslation("1116") }, rsm, cfg5, sensors));
            }

            result.Add(UpdateDescription(new EnumTrans<REPORT_LIST_ENUM>() { Enum = REPORT_LIST_ENUM.REPORT_LIST_Gas2, Trans = LanguageManager.Instance.GetTranslation("1117") }, rsm, cfg5, sensors));
            result.Add(UpdateDescription(new EnumTrans<REPORT_LIST_ENUM>() { Enum = REPORT_LIST_ENUM.REPORT_LIST_Gas3, Trans = LanguageManager.Instance.GetTranslation("1118") }, rsm, cfg5, sensors));
            result.Add(UpdateDescription(new EnumTrans<REPORT_LIST_ENUM>() { Enum = REPORT_LIST_ENUM.REPORT_LIST_Gas4, Trans = LanguageManager.Instance.GetTranslation("1119") }, rsm, cfg5, sensors));
            result.Add(UpdateDescription(new EnumTrans<REPORT_LIST_ENUM>() { Enum = REPORT_LIST_ENUM.REPORT_LIST_NOx, Trans = LanguageManager.Instance.GetTranslation("1120") }, rsm, cfg5, sensors));
            result.Add(UpdateDescription(new EnumTrans<REPORT_LIST_ENUM>() { Enum = REPORT_LIST_ENUM.REPORT_LIST_Gas2RefO2, Trans = LanguageManager.Instance.GetTranslation("1121") }, rsm, cfg5, sensors));
            result.Add(UpdateDescription(new EnumTrans<REPORT_LIST_ENUM>() { Enum = REPORT_LIST_ENUM.REPORT_LIST_Gas3RefO2, Trans = LanguageManager.Instance.GetTranslation("1122") }, rsm, cfg5, sensors));
            result.Add(UpdateDescription(new EnumTrans<REPORT_LIST_ENUM>() { Enum = REPORT_LIST_ENUM.REPORT_LIST_Gas4RefO2, Trans = LanguageManager.Instance.GetTranslation("1123") }, rsm, cfg5, sensors));
            result.Add(UpdateDescription(new EnumTrans<REPORT_LIST_ENUM>() { Enum = REPORT_LIST_ENUM.REPORT_LIST_NOxRefO2, Trans = LanguageManager.Instance.GetTranslation("1124") }, rsm, cfg5, sensors));

            // Smoke, COmax, Tflow, Pgas, Pitot, ThermalPower and I_ion appear only in the report
            // list. None of them has a case in UpdateDescription, so they keep their translated
            // text.
            result.Add(UpdateDescription(new EnumTrans<REPORT_LIST_ENUM>() { Enum = REPORT_LIST_ENUM.REPORT_LIST_Draft, Trans = LanguageManager.Instance.GetTranslation("1125") }, rsm, cfg5, sensors));
            result.Add(UpdateDescription(new EnumTrans<REPORT_LIST_ENUM>() { Enum = REPORT_LIST_ENUM.REPORT_LIST_Smoke, Trans = LanguageManager.Instance.GetTranslation("1126") }, rsm, cfg5, sensors));
            result.Add(UpdateDescription(new EnumTrans<REPORT_LIST_ENUM>() { Enum = REPORT_LIST_ENUM.REPORT_LIST_COmax, Trans = LanguageManager.Instance.GetTranslation("1127") }, rsm, cfg5, sensors));
            result.Add(UpdateDescription(new EnumTrans<REPORT_LIST_ENUM>() { Enum = REPORT_LIST_ENUM.REPORT_LIST_Tflow, Trans = LanguageManager.Instance.GetTranslation("1128") }, rsm, cfg5, sensors));
            result.Add(UpdateDescription(new EnumTrans<REPORT_LIST_ENUM>() { Enum = REPORT_LIST_ENUM.REPORT_LIST_Pgas, Trans = LanguageManager.Instance.GetTranslation("1129") }, rsm, cfg5, sensors));

            result.Add(UpdateDescription(new EnumTrans<REPORT_LIST_ENUM>() { Enum = REPORT_LIST_ENUM.REPORT_LIST_Pitot, Trans = LanguageManager.Instance.GetTranslation("1152") }, rsm, cfg5, sensors));
            result.Add(UpdateDescription(new EnumTrans<REPORT_LIST_ENUM>() { Enum = REPORT_LIST_ENUM.REPORT_LIST_ThermalPower, Trans = LanguageManager.Instance.GetTranslation("1214") }, rsm, cfg5, sensors));
            result.Add(UpdateDescription(new EnumTrans<REPORT_LIST_ENUM>() { Enum = REPORT_LIST_ENUM.REPORT_LIST_I_ion, Trans = LanguageManager.Instance.GetTranslation("1215") }, rsm, cfg5, sensors));
            result.Add(UpdateDescription(new EnumTrans<REPORT_LIST_ENUM>() { Enum = REPORT_LIST_ENUM.REPORT_LIST_PI, Trans = LanguageManager.Instance.GetTranslation("1134") }, rsm, cfg5, sensors));

            result.Add(UpdateDescription(new EnumTrans<REPORT_LIST_ENUM>() { Enum = REPORT_LIST_ENUM.REPORT_LIST_COAUTO, Trans = LanguageManager.Instance.GetTranslation("2761") }, rsm, cfg5, sensors));
            result.Add(UpdateDescription(new EnumTrans<REPORT_LIST_ENUM>() { Enum = REPORT_LIST_ENUM.REPORT_LIST_COAUTORefO2, Trans = LanguageManager.Instance.GetTranslation("2762") }, rsm, cfg5, sensors));

            result.Add(UpdateDescription(new EnumTrans<REPORT_LIST_ENUM>() { Enum = REPORT_LIST_ENUM.REPORT_LIST_P, Trans = LanguageManager.Instance.GetTranslation("0482") }, rsm, cfg5, sensors));

            //NOx in ppm
            result.Add(UpdateDescription(new EnumTrans<REPORT_LIST_ENUM>() { Enum = REPORT_LIST_ENUM.REPORT_LIST_NOx_ppm, Trans = LanguageManager.Instance.GetTranslation("1135") }, rsm, cfg5, sensors));
            result.Add(UpdateDescription(new EnumTrans<REPORT_LIST_ENUM>() { Enum = REPORT_LIST_ENUM.REPORT_LIST_NOxRefO2_ppm, Trans = LanguageManager.Instance.GetTranslation("1136") }, rsm, cfg5, sensors));

            //ExtCO
            result.Add(UpdateDescription(new EnumTrans<REPORT_LIST_ENUM>() { Enum = REPORT_LIST_ENUM.REPORT_LIST_CO_EXT, Trans = LanguageManager.Instance.GetTranslation("2944") }, rsm, cfg5, sensors));

            //Gases in ppm
            result.Add(UpdateDescription(new EnumTrans<REPORT_LIST_ENUM>() { Enum = REPORT_LIST_ENUM.REPORT_LIST_Gas2_ppm, Trans = LanguageManager.Instance.GetTranslation("2959") }, rsm, cfg5, sensors));
            result.Add(UpdateDescription(new EnumTrans<REPORT_LIST_ENUM>() { Enum = REPORT_LIST_ENUM.REPORT_LIST_Gas3_ppm, Trans = LanguageManager.Instance.GetTranslation("2960") }, rsm, cfg5, sensors));
            result.Add(UpdateDescription(new EnumTrans<REPORT_LIST_ENUM>() { Enum = REPORT_LIST_ENUM.REPORT_LIST_Gas4_ppm, Trans = LanguageManager.Instance.GetTranslation("2961") }, rsm, cfg5, sensors));
            result.Add(UpdateDescription(new EnumTrans<REPORT_LIST_ENUM>() { Enum = REPORT_LIST_ENUM.REPORT_LIST_Gas2RefO2_ppm, Trans = LanguageManager.Instance.GetTranslation("2962") }, rsm, cfg5, sensors));
            result.Add(UpdateDescription(new EnumTrans<REPORT_LIST_ENUM>() { Enum = REPORT_LIST_ENUM.REPORT_LIST_Gas3RefO2_ppm, Trans = LanguageManager.Instance.GetTranslation("2963") }, rsm, cfg5, sensors));
            result.Add(UpdateDescription(new EnumTrans<REPORT_LIST_ENUM>() { Enum = REPORT_LIST_ENUM.REPORT_LIST_Gas4RefO2_ppm, Trans = LanguageManager.Instance.GetTranslation("2964") }, rsm, cfg5, sensors));

            result.Add(UpdateDescription(new EnumTrans<REPORT_LIST_ENUM>() { Enum = REPORT_LIST_ENUM.REPORT_LIST_MAX, Trans = LanguageManager.Instance.GetTranslation("0699") }, rsm, cfg5, sensors));
            result.Add(UpdateDescription(new EnumTrans<REPORT_LIST_ENUM>() { Enum = REPORT_LIST_ENUM.REPORT_LIST_DUMMY, Trans = LanguageManager.Instance.GetTranslation("0699") }, rsm, cfg5, sensors));


            // Also lazy: IsValid runs when the result is enumerated, and it uses the cfg2 captured
            // here. If cfg2 is null, Pitot is filtered out, while the other items do not depend on
            // it.
            if (onlyValid)
                return result.Where(d => IsValid(((EnumTrans<REPORT_LIST_ENUM>)d).Enum, cfg2));
            else
                return result;
        }

        /// <summary>
        /// Report overload of UpdateDescription, with the same suffix and label rules as the
        /// analysis one. The difference is that the report value is already the id rsm expects, so
        /// it is cast to byte directly without mapping. The entry is changed in place and returned.
        /// </summary>
        private static EnumTrans<REPORT_LIST_ENUM> UpdateDescription(EnumTrans<REPORT_LIST_ENUM> et, K0ReportStringsManager rsm, Configuration5 cfg5, List<SensorLib> sensors)
        {
            switch (et.Enum)
            {
                case REPORT_LIST_ENUM.REPORT_LIST_Qs:
                case REPORT_LIST_ENUM.REPORT_LIST_Es:
                case REPORT_LIST_ENUM.REPORT_LIST_Ec:
                case REPORT_LIST_ENUM.REPORT_LIST_Et:
                    {
                        et.Trans += (" (" + LanguageManager.Instance.GetTranslation("1190") + ")");
                        break;
                    }
                case REPORT_LIST_ENUM.REPORT_LIST_Qs_HHV:
                case REPORT_LIST_ENUM.REPORT_LIST_Qt_HHV:
                case REPORT_LIST_ENUM.REPORT_LIST_Es_HHV:
                case REPORT_LIST_ENUM.REPORT_LIST_Ec_HHV:
                case REPORT_LIST_ENUM.REPORT_LIST_Et_HHV:
                    {
                        et.Trans += (" (" + LanguageManager.Instance.GetTranslation("1191") + ")");
                        break;
                    }
                case REPORT_LIST_ENUM.REPORT_LIST_Gas2:
                case REPORT_LIST_ENUM.REPORT_LIST_Gas3:
                case REPORT_LIST_ENUM.REPORT_LIST_Gas4:
                case REPORT_LIST_ENUM.REPORT_LIST_NOx:
                case REPORT_LIST_ENUM.REPORT_LIST_Gas2RefO2:
                case REPORT_LIST_ENUM.REPORT_LIST_Gas3RefO2:
                case REPORT_LIST_ENUM.REPORT_LIST_Gas4RefO2:
                case REPORT_LIST_ENUM.REPORT_LIST_NOxRefO2:
                case REPORT_LIST_ENUM.REPORT_LIST_NOx_ppm:
                case REPORT_LIST_ENUM.REPORT_LIST_NOxRefO2_ppm:
                case REPORT_LIST_ENUM.REPORT_LIST_Gas2_ppm:
                case REPORT_LIST_ENUM.REPORT_LIST_Gas3_ppm:
                case REPORT_LIST_ENUM.REPORT_LIST_Gas4_ppm:
                case REPORT_LIST_ENUM.REPORT_LIST_Gas2RefO2_ppm:
                case REPORT_LIST_ENUM.REPORT_LIST_Gas3RefO2_ppm:
                case REPORT_LIST_ENUM.REPORT_LIST_Gas4RefO2_ppm:
                    {
                        // Replaces the translated text completely. cfg5 and sensors come from the
                        // caller, and the last two arguments are null.
                        et.Trans = rsm.GetLabel((byte)et.Enum, cfg5, sensors, null, null);
                        break;
                    }
            }

            return et;
        }

        /// <summary>
        /// Decides whether a report item may be offered. It checks every accepted value by name in
        /// a switch rather than by position, so reordering REPORT_LIST_ENUM does not change its
        /// answers, apart from the MAX bound checked first.
        /// </summary>
        private static bool IsValid(REPORT_LIST_ENUM rle, Configuration02 cfg2)
        {
            // Removes Empty and everything at or beyond MAX before the switch runs. This bound
            // does depend on MAX's position in the enum.
            if (rle == REPORT_LIST_ENUM.REPORT_LIST_Empty || rle >= REPORT_LIST_ENUM.REPORT_LIST_MAX)
            {
                return false;
            }

            // Items with no sensor requirement return true at once. Gas items depend on their
            // sensor's enable flag, Pitot depends on cfg2, and COAUTO depends on an
            // installed-hardware flag.
            switch (rle)
            {
                case REPORT_LIST_ENUM.REPORT_LIST_GasO2:
                case REPORT_LIST_ENUM.REPORT_LIST_GasCO2:
                case REPORT_LIST_ENUM.REPORT_LIST_Lambda:
                case REPORT_LIST_ENUM.REPORT_LIST_ExcAir:
                case REPORT_LIST_ENUM.REPORT_LIST_Tflue:
                case REPORT_LIST_ENUM.REPORT_LIST_Tair:
                case REPORT_LIST_ENUM.REPORT_LIST_dT:
                case REPORT_LIST_ENUM.REPORT_LIST_Qs:
                case REPORT_LIST_ENUM.REPORT_LIST_Es:
                case REPORT_LIST_ENUM.REPORT_LIST_Ec:
                case REPORT_LIST_ENUM.REPORT_LIST_Et:
                case REPORT_LIST_ENUM.REPORT_LIST_Qs_HHV:
                case REPORT_LIST_ENUM.REPORT_LIST_Qt_HHV:
                case REPORT_LIST_ENUM.REPORT_LIST_Es_HHV:
                case REPORT_LIST_ENUM.REPORT_LIST_Ec_HHV:
                case REPORT_LIST_ENUM.REPORT_LIST_Et_HHV:
                case REPORT_LIST_ENUM.REPORT_LIST_Draft:
                case REPORT_LIST_ENUM.REPORT_LIST_Smoke:
                case REPORT_LIST_ENUM.REPORT_LIST_COmax:
                case REPORT_LIST_ENUM.REPORT_LIST_Tflow:
                case REPORT_LIST_ENUM.REPORT_LIST_Pgas:
                case REPORT_LIST_ENUM.REPORT_LIST_ThermalPower:
                case REPORT_LIST_ENUM.REPORT_LIST_I_ion:
                case REPORT_LIST_ENUM.REPORT_LIST_PI:
                case REPORT_LIST_ENUM.REPORT_LIST_P:
                case REPORT_LIST_ENUM.REPORT_LIST_CO_EXT:
                    {
                        return true;
                    }
                // All four forms of Gas2 follow one enable flag. The Gas3, Gas4 and NOx groups
                // below use the same pattern, each with its own index.
                case REPORT_LIST_ENUM.REPORT_LIST_Gas2:
                case REPORT_LIST_ENUM.REPORT_LIST_Gas2RefO2:
                case REPORT_LIST_ENUM.REPORT_LIST_Gas2_ppm:
                case REPORT_LIST_ENUM.REPORT_LIST_Gas2RefO2_ppm:
                    {
                        return AnalyzerDataProvider.AnalyzerData.SensorEnabled(Configuration5.GAS2_INDEX);
                    }
                case REPORT_LIST_ENUM.REPORT_LIST_Gas3:
                case REPORT_LIST_ENUM.REPORT_LIST_Gas3RefO2:
                case REPORT_LIST_ENUM.REPORT_LIST_Gas3_ppm:
                case REPORT_LIST_ENUM.REPORT_LIST_Gas3RefO2_ppm:
                    {
                        return AnalyzerDataProvider.AnalyzerData.SensorEnabled(Configuration5.GAS3_INDEX);
                    }
                case REPORT_LIST_ENUM.REPORT_LIST_Gas4:
                case REPORT_LIST_ENUM.REPORT_LIST_Gas4RefO2:
                case REPORT_LIST_ENUM.REPORT_LIST_Gas4_ppm:
                case REPORT_LIST_ENUM.REPORT_LIST_Gas4RefO2_ppm:
                    {
                        return AnalyzerDataProvider.AnalyzerData.SensorEnabled(Configuration5.GAS4_INDEX);
                    }
                case REPORT_LIST_ENUM.REPORT_LIST_NOx:
                case REPORT_LIST_ENUM.REPORT_LIST_NOxRefO2:
                case REPORT_LIST_ENUM.REPORT_LIST_NOx_ppm:
                case REPORT_LIST_ENUM.REPORT_LIST_NOxRefO2_ppm:
                    {
                        return AnalyzerDataProvider.AnalyzerData.SensorEnabled(K0Configuration5.GASNOx_INDEX);
                    }
                case REPORT_LIST_ENUM.REPORT_LIST_Pitot:
                    {
                        // Only a Pitot value of exactly 1 allows the item. With a null cfg2 the
                        // lifted comparison is false, so Pitot is hidden.
                        return cfg2?.Pitot == 1;
                    }
                case REPORT_LIST_ENUM.REPORT_LIST_COAUTO:
                case REPORT_LIST_ENUM.REPORT_LIST_COAUTORefO2:
                    {
                        // Both COAUTO items depend on AnalyzerData.CO2Installed, not on a sensor
                        // enable index.
                        return AnalyzerDataProvider.AnalyzerData.CO2Installed;
                    }
            }

            // Reached only by values below MAX that have no case in the switch. They are treated
            // as not offered.
            return false;
        }
        #endregion
    }
}
