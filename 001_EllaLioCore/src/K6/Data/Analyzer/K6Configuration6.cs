/*
 * Wraps a binary configuration record that holds two byte lists, one of analysis codes and one of
 * report codes, and builds the translated option lists a user interface can offer for them. The
 * raw-byte constructor parses the record into a struct and then compacts both lists. Compaction
 * drops out-of-range codes and pads the tail with 255. The serialization constructor parses the
 * same way but skips that compaction. The properties expose and replace the lists, and Copy and
 * ToRawByte round-trip the record through bytes. The static list builders add entries in a fixed
 * order, let UpdateDescription adjust each label, and optionally filter them through IsValid,
 * which reads global analyzer state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using MITEVEX.Lang;
using EllaLio.Core.Data.Analyzer;
using Lang = MITEVEX.Lang.Core;
using Lang2 = MITEVEX.Lang;
using EllaLio.Core.K6.Report;

namespace EllaLio.Core.K6.Data.Analyzer
{
    /// <summary>
    /// Marked Serializable and implementing ISerializable. Deserialization goes through the
    /// constructor that takes SerializationInfo, which expects the whole record stored as one byte
    /// array under the name Raw.
    /// </summary>
    [Serializable]
    public class K6Configuration6 : Configuration6, ISerializable
    {
        /// <summary>
        /// The parsed record behind every property. The two list arrays inside it are what the
        /// normalize methods and the setters replace. All of this object's state lives here, so
        /// ToRawByte and Copy reflect whatever the record holds at the moment they are called.
        /// </summary>
        private K6DataStructs.CONFIGURATION_6 instance;

        /// <summary>
        /// Parses rawData into the record, then normalizes the analysis list before the report
        /// list. The two steps touch separate arrays, so their order does not change the result.
        /// Normalization runs only in this constructor, so any object built here, including every
        /// result of Copy, has both lists compacted and padded. What happens with null or short
        /// input is decided by FromRawByte.
        /// </summary>
        public K6Configuration6(byte[] rawData)
        {
            instance = FromRawByte<K6DataStructs.CONFIGURATION_6>(rawData);
            normalizeAnalysisList();
            normalizeReportList();
        }

        /// <summary>
        /// Called by the serialization runtime with the stored state. GetValue throws a
        /// SerializationException when no entry named Raw exists, and the cast throws if the stored
        /// value is not a byte array. This constructor does not call the normalize methods, so both
        /// lists keep exactly the bytes that were stored, including codes above the cutoffs.
        /// </summary>
        public K6Configuration6(SerializationInfo info, StreamingContext ctxt)
        {
            byte[] raw = (byte[])info.GetValue("Raw", typeof(byte[]));
            instance = FromRawByte<K6DataStructs.CONFIGURATION_6>(raw);
        }

        /// <summary>
        /// The getter returns the array held inside the record, not a copy, so writing into the
        /// returned array changes this configuration and what ToRawByte later emits. The setter
        /// stores a fresh copy of the given bytes, so the caller may reuse its array afterwards. A
        /// null value is ignored and leaves the current list in place. The setter does not
        /// normalize, so codes of 51 or more and arrays of any length are stored as given.
        /// </summary>
        public override byte[] AnalysisList 
        { 
            get => instance.analysis_list; 
            set
            {
                if (value != null)
                {
                    byte[] analysis_list = value;
                    // Count() is the LINQ extension here; on a byte array it returns the same
                    // number as Length, so the new array has exactly the size of the value passed
                    // in.
                    instance.analysis_list = new byte[analysis_list.Count()];
                    Array.Copy(analysis_list, instance.analysis_list, analysis_list.Count());
                }
            }
        }

        /// <summary>
        /// Same contract as AnalysisList. The getter exposes the stored array, and the setter
        /// copies a non-null value and ignores null. Nothing is normalized, so codes of 58 or more
        /// survive until the object is rebuilt from bytes through the raw-data constructor, as Copy
        /// does.
        /// </summary>
        public override byte[] ReportList 
        { 
            get => instance.report_list; 
            set
            {
                if (value != null)
                {
                    byte[] report_list = value;
                    instance.report_list = new byte[report_list.Count()];
                    Array.Copy(report_list, instance.report_list, report_list.Count());
                }
            }
        }

        /// <summary>
        /// Produces a separate object by serializing the record with ToRawByte and parsing the
        /// bytes back through the raw-data constructor. Because that constructor normalizes, a copy
        /// can differ from its source when the lists were set through the setters or came from
        /// deserialization. For example, a source analysis list of [60, 4] comes back as [4, 255].
        /// </summary>
        public override Configuration6 Copy()
        {
            return new K6Configuration6(ToRawByte());
        }

        /// <summary>
        /// Serializes the current record, including any arrays replaced through the setters, with
        /// the generic ToRawByte overload. These are the same bytes that Copy feeds back into the
        /// constructor.
        /// </summary>
        public override byte[] ToRawByte()
        {
            return ToRawByte(instance);
        }

        /// <summary>
        /// Compacts the analysis list. Codes below 51 keep their relative order and move to the
        /// front, every other code is dropped, and the freed slots at the end are filled with 255.
        /// The length never changes. Example: [3, 60, 7, 255, 12] keeps 3, 7 and 12 and becomes [3,
        /// 7, 12, 255, 255]. A null list is left null, and an empty list stays empty.
        /// </summary>
        private void normalizeAnalysisList()
        {
            if (instance.analysis_list != null)
            {
                // The filter reads from this snapshot while writing into a newly allocated array
                // of the same length, so no source entry is overwritten before it has been read.
                byte[] analysis_list_temp = new byte[instance.analysis_list.Length];
                Array.Copy(instance.analysis_list, analysis_list_temp, instance.analysis_list.Length);
                instance.analysis_list = new byte[analysis_list_temp.Length];
                int i = 0;
                // i counts the kept codes and is always the next write position. It never exceeds
                // the number of entries read so far, so it cannot run past the end of the new
                // array.
                foreach (byte value in analysis_list_temp)
                {
                    // The cutoff is exclusive: 50 is kept and 51 is dropped.
                    if (value < 51)
                    {
                        instance.analysis_list[i] = value;
                        i++;
                    }
                }
                // After the loop, i equals the number of kept codes, and every slot from there to
                // the end gets 255. If every code was kept, i already equals the length and
                // nothing is filled. Because 255 is not below 51, existing 255 entries are dropped
                // in the loop and reappear only here, at the tail.
                while (i < instance.analysis_list.Length)
                {
                    instance.analysis_list[i] = 255;
                    i++;
                }
            }
        }

        /// <summary>
        /// Same compaction as normalizeAnalysisList but with a cutoff of 58 instead of 51. Example:
        /// [57, 58, 0, 2] keeps 57, 0 and 2 and becomes [57, 0, 2, 255]. Zero passes the cutoff, so
        /// it is kept in its relative position and is not moved to the tail.
        /// </summary>
        private void normalizeReportList()
        {
            if (instance.report_list != null)
            {
                byte[] report_list_temp = new byte[instance.report_list.Length];
                Array.Copy(instance.report_list, report_list_temp, instance.report_list.Length);
                instance.report_list = new byte[report_list_temp.Length];
                int i = 0;
                foreach (byte value in report_list_temp)
                {
                    // 57 is kept and 58 is dropped, the same boundary at which the report IsValid
                    // starts rejecting codes.
                    if (value < 58)
                    {
                        instance.report_list[i] = value;
                        i++;
                    }
                }
                while (i < instance.report_list.Length)
                {
                    instance.report_list[i] = 255;
                    i++;
                }
            }
        }

        /// <summary>
        /// Builds the option list for analysis codes. Each entry pairs an ANALYSIS_LIST_ENUM value
        /// with a translated label, passes through UpdateDescription, and is added in a fixed order
        /// that the returned sequence preserves. The dealer only selects the wording of excess air
        /// and of the Qs to Et_HHV group. A null dealer compares unequal to every value and takes
        /// the default wording. Entries are typed as object, so consumers cast them back to
        /// EnumTrans&lt;ANALYSIS_LIST_ENUM&gt;, as the filter below does.
        /// </summary>
        public static IEnumerable<object> AnalysisListTrans(DEALER_ENUM? dealer, K6ReportStringsManager rsm, Configuration5 cfg5, List<SensorLib> sensors, bool onlyValid)
        {
            List<object> list = new List<object>();
            // The empty code is always the first entry. Each label is fetched from the language
            // manager while the list is built, so the list reflects the language active when this
            // method runs and does not follow later language changes.
            list.Add(UpdateDescription(new EnumTrans<ANALYSIS_LIST_ENUM>() { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_EMPTY, Trans = Lang.LanguageManager.Instance.GetTranslation("1100") }, rsm, cfg5, sensors));
            list.Add(UpdateDescription(new EnumTrans<ANALYSIS_LIST_ENUM>() { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_GasO2, Trans = Lang.LanguageManager.Instance.GetTranslation("1101") }, rsm, cfg5, sensors));
            list.Add(UpdateDescription(new EnumTrans<ANALYSIS_LIST_ENUM>() { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_GasCO2, Trans = Lang.LanguageManager.Instance.GetTranslation("1102") }, rsm, cfg5, sensors));
            list.Add(UpdateDescription(new EnumTrans<ANALYSIS_LIST_ENUM>() { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Lambda, Trans = Lang.LanguageManager.Instance.GetTranslation("1103") }, rsm, cfg5, sensors));
            // For DEALER_GALRELIA_AMERICAS the excess-air entry uses a different text key. The enum
            // value is the same either way, so only the wording changes.
            if (dealer == DEALER_ENUM.DEALER_GALRELIA_AMERICAS)
            {

                list.Add(UpdateDescription(new EnumTrans<ANALYSIS_LIST_ENUM>() { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_ExcAir, Trans = Lang.LanguageManager.Instance.GetTranslation("1192") }, rsm, cfg5, sensors));
            }
            else
            {
                list.Add(UpdateDescription(new EnumTrans<ANALYSIS_LIST_ENUM>() { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_ExcAir, Trans = Lang.LanguageManager.Instance.GetTranslation("1104") }, rsm, cfg5, sensors));
            }
            list.Add(UpdateDescription(new EnumTrans<ANALYSIS_LIST_ENUM>() { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Tflue, Trans = Lang.LanguageManager.Instance.GetTranslation("1105") }, rsm, cfg5, sensors));
            list.Add(UpdateDescription(new EnumTrans<ANALYSIS_LIST_ENUM>() { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Tair, Trans = Lang.LanguageManager.Instance.GetTranslation("1106") }, rsm, cfg5, sensors));
            list.Add(UpdateDescription(new EnumTrans<ANALYSIS_LIST_ENUM>() { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_dT, Trans = Lang.LanguageManager.Instance.GetTranslation("1107") }, rsm, cfg5, sensors));
            // Second dealer switch, covering the nine heat and loss entries. Both branches add the
            // same enum values in the same order and differ only in translation keys.
            // UpdateDescription then appends the same bracketed qualifier in either branch.
            if (dealer == DEALER_ENUM.DEALER_GALRELIA_AMERICAS)
            {
                list.Add(UpdateDescription(new EnumTrans<ANALYSIS_LIST_ENUM>() { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Qs, Trans = Lang.LanguageManager.Instance.GetTranslation("1168") }, rsm, cfg5, sensors));
                list.Add(UpdateDescription(new EnumTrans<ANALYSIS_LIST_ENUM>() { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Es, Trans = Lang.LanguageManager.Instance.GetTranslation("1169") }, rsm, cfg5, sensors));
                list.Add(UpdateDescription(new EnumTrans<ANALYSIS_LIST_ENUM>() { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Ec, Trans = Lang.LanguageManager.Instance.GetTranslation("1170") }, rsm, cfg5, sensors));
                list.Add(UpdateDescription(new EnumTrans<ANALYSIS_LIST_ENUM>() { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Et, Trans = Lang.LanguageManager.Instance.GetTranslation("1171") }, rsm, cfg5, sensors));
                list.Add(UpdateDescription(new EnumTrans<ANALYSIS_LIST_ENUM>() { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Qs_HHV, Trans = Lang.LanguageManager.Instance.GetTranslation("1172") }, rsm, cfg5, sensors));
                list.Add(UpdateDescription(new EnumTrans<ANALYSIS_LIST_ENUM>() { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Qt_HHV, Trans = Lang.LanguageManager.Instance.GetTranslation("1173") }, rsm, cfg5, sensors));
                list.Add(UpdateDescription(new EnumTrans<ANALYSIS_LIST_ENUM>() { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Es_HHV, Trans = Lang.LanguageManager.Instance.GetTranslation("1174") }, rsm, cfg5, sensors));
                list.Add(UpdateDescription(new EnumTrans<ANALYSIS_LIST_ENUM>() { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Ec_HHV, Trans = Lang.LanguageManager.Instance.GetTranslation("1175") }, rsm, cfg5, sensors));
                list.Add(UpdateDescription(new EnumTrans<ANALYSIS_LIST_ENUM>() { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Et_HHV, Trans = Lang.LanguageManager.Instance.GetTranslation("1176") }, rsm, cfg5, sensors));
            }
            else
            {
                list.Add(UpdateDescription(new EnumTrans<ANALYSIS_LIST_ENUM>() { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Qs, Trans = Lang.LanguageManager.Instance.GetTranslation("1108") }, rsm, cfg5, sensors));
                list.Add(UpdateDescription(new EnumTrans<ANALYSIS_LIST_ENUM>() { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Es, Trans = Lang.LanguageManager.Instance.GetTranslation("1109") }, rsm, cfg5, sensors));
                list.Add(UpdateDescription(new EnumTrans<ANALYSIS_LIST_ENUM>() { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Ec, Trans = Lang.LanguageManager.Instance.GetTranslation("1110") }, rsm, cfg5, sensors));
                list.Add(UpdateDescription(new EnumTrans<ANALYSIS_LIST_ENUM>() { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Et, Trans = Lang.LanguageManager.Instance.GetTranslation("1111") }, rsm, cfg5, sensors));
                list.Add(UpdateDescription(new EnumTrans<ANALYSIS_LIST_ENUM>() { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Qs_HHV, Trans = Lang.LanguageManager.Instance.GetTranslation("1112") }, rsm, cfg5, sensors));
                list.Add(UpdateDescription(new EnumTrans<ANALYSIS_LIST_ENUM>() { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Qt_HHV, Trans = Lang.LanguageManager.Instance.GetTranslation("1113") }, rsm, cfg5, sensors));
                list.Add(UpdateDescription(new EnumTrans<ANALYSIS_LIST_ENUM>() { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Es_HHV, Trans = Lang.LanguageManager.Instance.GetTranslation("1114") }, rsm, cfg5, sensors));
                list.Add(UpdateDescription(new EnumTrans<ANALYSIS_LIST_ENUM>() { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Ec_HHV, Trans = Lang.LanguageManager.Instance.GetTranslation("1115") }, rsm, cfg5, sensors));
                list.Add(UpdateDescription(new EnumTrans<ANALYSIS_LIST_ENUM>() { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Et_HHV, Trans = Lang.LanguageManager.Instance.GetTranslation("1116") }, rsm, cfg5, sensors));
            }
            // For the GasN and NOx entries and their RefO2 and ppm forms, UpdateDescription
            // overwrites this translated label with one from the report strings manager, so the
            // lookup result here is discarded for them. Draft, PI, COAUTO, COAUTORefO2, P, CO_EXT,
            // MAX and DUMMY keep their translated labels.
            list.Add(UpdateDescription(new EnumTrans<ANALYSIS_LIST_ENUM>() { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas1, Trans = Lang.LanguageManager.Instance.GetTranslation("2721") }, rsm, cfg5, sensors));
            list.Add(UpdateDescription(new EnumTrans<ANALYSIS_LIST_ENUM>() { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas2, Trans = Lang.LanguageManager.Instance.GetTranslation("2722") }, rsm, cfg5, sensors));
            list.Add(UpdateDescription(new EnumTrans<ANALYSIS_LIST_ENUM>() { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas3, Trans = Lang.LanguageManager.Instance.GetTranslation("2723") }, rsm, cfg5, sensors));
            list.Add(UpdateDescription(new EnumTrans<ANALYSIS_LIST_ENUM>() { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas4, Trans = Lang.LanguageManager.Instance.GetTranslation("2724") }, rsm, cfg5, sensors));
            list.Add(UpdateDescription(new EnumTrans<ANALYSIS_LIST_ENUM>() { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas5, Trans = Lang.LanguageManager.Instance.GetTranslation("2725") }, rsm, cfg5, sensors));
            list.Add(UpdateDescription(new EnumTrans<ANALYSIS_LIST_ENUM>() { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas6, Trans = Lang.LanguageManager.Instance.GetTranslation("2726") }, rsm, cfg5, sensors));
            list.Add(UpdateDescription(new EnumTrans<ANALYSIS_LIST_ENUM>() { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_NOx, Trans = Lang.LanguageManager.Instance.GetTranslation("1120") }, rsm, cfg5, sensors));
            list.Add(UpdateDescription(new EnumTrans<ANALYSIS_LIST_ENUM>() { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas1RefO2, Trans = Lang.LanguageManager.Instance.GetTranslation("2734") }, rsm, cfg5, sensors));
            list.Add(UpdateDescription(new EnumTrans<ANALYSIS_LIST_ENUM>() { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas2RefO2, Trans = Lang.LanguageManager.Instance.GetTranslation("2735") }, rsm, cfg5, sensors));
            list.Add(UpdateDescription(new EnumTrans<ANALYSIS_LIST_ENUM>() { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas3RefO2, Trans = Lang.LanguageManager.Instance.GetTranslation("2736") }, rsm, cfg5, sensors));
            list.Add(UpdateDescription(new EnumTrans<ANALYSIS_LIST_ENUM>() { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas4RefO2, Trans = Lang.LanguageManager.Instance.GetTranslation("2737") }, rsm, cfg5, sensors));
            list.Add(UpdateDescription(new EnumTrans<ANALYSIS_LIST_ENUM>() { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas5RefO2, Trans = Lang.LanguageManager.Instance.GetTranslation("2738") }, rsm, cfg5, sensors));
            list.Add(UpdateDescription(new EnumTrans<ANALYSIS_LIST_ENUM>() { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas6RefO2, Trans = Lang.LanguageManager.Instance.GetTranslation("2739") }, rsm, cfg5, sensors));
            list.Add(UpdateDescription(new EnumTrans<ANALYSIS_LIST_ENUM>() { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_NOxRefO2, Trans = Lang.LanguageManager.Instance.GetTranslation("1124") }, rsm, cfg5, sensors));
            // From Draft to CO_EXT, the codes that are not gas or NOx codes have no case in
            // UpdateDescription, so their label is exactly the translation fetched on the line
            // that adds them.
            list.Add(UpdateDescription(new EnumTrans<ANALYSIS_LIST_ENUM>() { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Draft, Trans = Lang.LanguageManager.Instance.GetTranslation("1125") }, rsm, cfg5, sensors));
            list.Add(UpdateDescription(new EnumTrans<ANALYSIS_LIST_ENUM>() { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_PI, Trans = Lang.LanguageManager.Instance.GetTranslation("1134") }, rsm, cfg5, sensors));
            list.Add(UpdateDescription(new EnumTrans<ANALYSIS_LIST_ENUM>() { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_COAUTO, Trans = Lang.LanguageManager.Instance.GetTranslation("2761") }, rsm, cfg5, sensors));
            list.Add(UpdateDescription(new EnumTrans<ANALYSIS_LIST_ENUM>() { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_COAUTORefO2, Trans = Lang.LanguageManager.Instance.GetTranslation("2762") }, rsm, cfg5, sensors));
            list.Add(UpdateDescription(new EnumTrans<ANALYSIS_LIST_ENUM>() { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_P, Trans = Lang.LanguageManager.Instance.GetTranslation("0482") }, rsm, cfg5, sensors));
            list.Add(UpdateDescription(new EnumTrans<ANALYSIS_LIST_ENUM>() { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_NOx_ppm, Trans = Lang.LanguageManager.Instance.GetTranslation("2764") }, rsm, cfg5, sensors));
            list.Add(UpdateDescription(new EnumTrans<ANALYSIS_LIST_ENUM>() { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_NOxRefO2_ppm, Trans = Lang.LanguageManager.Instance.GetTranslation("2765") }, rsm, cfg5, sensors));
            list.Add(UpdateDescription(new EnumTrans<ANALYSIS_LIST_ENUM>() { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_CO_EXT, Trans = Lang.LanguageManager.Instance.GetTranslation("2944") }, rsm, cfg5, sensors));
            list.Add(UpdateDescription(new EnumTrans<ANALYSIS_LIST_ENUM>() { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas1_ppm, Trans = Lang.LanguageManager.Instance.GetTranslation("2965") }, rsm, cfg5, sensors));
            list.Add(UpdateDescription(new EnumTrans<ANALYSIS_LIST_ENUM>() { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas2_ppm, Trans = Lang.LanguageManager.Instance.GetTranslation("2966") }, rsm, cfg5, sensors));
            list.Add(UpdateDescription(new EnumTrans<ANALYSIS_LIST_ENUM>() { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas3_ppm, Trans = Lang.LanguageManager.Instance.GetTranslation("2967") }, rsm, cfg5, sensors));
            list.Add(UpdateDescription(new EnumTrans<ANALYSIS_LIST_ENUM>() { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas4_ppm, Trans = Lang.LanguageManager.Instance.GetTranslation("2968") }, rsm, cfg5, sensors));
            list.Add(UpdateDescription(new EnumTrans<ANALYSIS_LIST_ENUM>() { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas5_ppm, Trans = Lang.LanguageManager.Instance.GetTranslation("2969") }, rsm, cfg5, sensors));
            list.Add(UpdateDescription(new EnumTrans<ANALYSIS_LIST_ENUM>() { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas6_ppm, Trans = Lang.LanguageManager.Instance.GetTranslation("2970") }, rsm, cfg5, sensors));
            list.Add(UpdateDescription(new EnumTrans<ANALYSIS_LIST_ENUM>() { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas1RefO2_ppm, Trans = Lang.LanguageManager.Instance.GetTranslation("2971") }, rsm, cfg5, sensors));
            list.Add(UpdateDescription(new EnumTrans<ANALYSIS_LIST_ENUM>() { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas2RefO2_ppm, Trans = Lang.LanguageManager.Instance.GetTranslation("2972") }, rsm, cfg5, sensors));
            list.Add(UpdateDescription(new EnumTrans<ANALYSIS_LIST_ENUM>() { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas3RefO2_ppm, Trans = Lang.LanguageManager.Instance.GetTranslation("2973") }, rsm, cfg5, sensors));
            list.Add(UpdateDescription(new EnumTrans<ANALYSIS_LIST_ENUM>() { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas4RefO2_ppm, Trans = Lang.LanguageManager.Instance.GetTranslation("2974") }, rsm, cfg5, sensors));
            list.Add(UpdateDescription(new EnumTrans<ANALYSIS_LIST_ENUM>() { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas5RefO2_ppm, Trans = Lang.LanguageManager.Instance.GetTranslation("2975") }, rsm, cfg5, sensors));
            list.Add(UpdateDescription(new EnumTrans<ANALYSIS_LIST_ENUM>() { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas6RefO2_ppm, Trans = Lang.LanguageManager.Instance.GetTranslation("2976") }, rsm, cfg5, sensors));
            // MAX and DUMMY use the same translation key, so an unfiltered list shows two entries
            // with identical text. Whether either one survives filtering is decided by IsValid.
            list.Add(UpdateDescription(new EnumTrans<ANALYSIS_LIST_ENUM>() { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_MAX, Trans = Lang.LanguageManager.Instance.GetTranslation("0699") }, rsm, cfg5, sensors));
            list.Add(UpdateDescription(new EnumTrans<ANALYSIS_LIST_ENUM>() { Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_DUMMY, Trans = Lang.LanguageManager.Instance.GetTranslation("0699") }, rsm, cfg5, sensors));
            // Where is deferred. IsValid, and with it the reads of global analyzer state, runs
            // each time the result is enumerated rather than when this method returns. Enumerating
            // twice can therefore give different entries if sensor state changed in between.
            // Without the flag, the whole list is returned, including the empty entry.
            if (onlyValid) return list.Where(d => IsValid(((EnumTrans<ANALYSIS_LIST_ENUM>)d).Enum));
            return list;
        }

        /// <summary>
        /// Report counterpart of AnalysisListTrans, with the same order, dealer wording and
        /// UpdateDescription step. It adds report-only entries, Smoke through I_ion, between Draft
        /// and PI. cfg2 is used only by the filter, where it decides whether the Pitot entry is
        /// valid. cfg5 and sensors feed the label lookup for gas entries.
        /// </summary>
        public static IEnumerable<object> ReportsListTrans(DEALER_ENUM? dealer, K6ReportStringsManager rsm, Configuration02 cfg2, Configuration5 cfg5, List<SensorLib> sensors, bool onlyValid)
        {
            List<object> list = new List<object>();
            // The report list opens with the same entries and the same translation keys as the
            // analysis list, so the two lists read alike up to Draft.
            list.Add(UpdateDescription(new EnumTrans<REPORT_LIST_ENUM>() { Enum = REPORT_LIST_ENUM.REPORT_LIST_Empty, Trans = Lang.LanguageManager.Instance.GetTranslation("1100") }, rsm, cfg5, sensors));
            list.Add(UpdateDescription(new EnumTrans<REPORT_LIST_ENUM>() { Enum = REPORT_LIST_ENUM.REPORT_LIST_GasO2, Trans = Lang.LanguageManager.Instance.GetTranslation("1101") }, rsm, cfg5, sensors));
            list.Add(UpdateDescription(new EnumTrans<REPORT_LIST_ENUM>() { Enum = REPORT_LIST_ENUM.REPORT_LIST_GasCO2, Trans = Lang.LanguageManager.Instance.GetTranslation("1102") }, rsm, cfg5, sensors));
            list.Add(UpdateDescription(new EnumTrans<REPORT_LIST_ENUM>() { Enum = REPORT_LIST_ENUM.REPORT_LIST_Lambda, Trans = Lang.LanguageManager.Instance.GetTranslation("1103") }, rsm, cfg5, sensors));
            // As in the analysis list, only the excess-air label depends on the dealer. The enum
            // value added is the same in both branches.
            if (dealer == DEALER_ENUM.DEALER_GALRELIA_AMERICAS)
            {

                list.Add(UpdateDescription(new EnumTrans<REPORT_LIST_ENUM>() { Enum = REPORT_LIST_ENUM.REPORT_LIST_ExcAir, Trans = Lang.LanguageManager.Instance.GetTranslation("1192") }, rsm, cfg5, sensors));
            }
            else
            {
                list.Add(UpdateDescription(new EnumTrans<REPORT_LIST_ENUM>() { Enum = REPORT_LIST_ENUM.REPORT_LIST_ExcAir, Trans = Lang.LanguageManager.Instance.GetTranslation("1104") }, rsm, cfg5, sensors));
            }
            list.Add(UpdateDescription(new EnumTrans<REPORT_LIST_ENUM>() { Enum = REPORT_LIST_ENUM.REPORT_LIST_Tflue, Trans = Lang.LanguageManager.Instance.GetTranslation("1105") }, rsm, cfg5, sensors));
            list.Add(UpdateDescription(new EnumTrans<REPORT_LIST_ENUM>() { Enum = REPORT_LIST_ENUM.REPORT_LIST_Tair, Trans = Lang.LanguageManager.Instance.GetTranslation("1106") }, rsm, cfg5, sensors));
            list.Add(UpdateDescription(new EnumTrans<REPORT_LIST_ENUM>() { Enum = REPORT_LIST_ENUM.REPORT_LIST_dT, Trans = Lang.LanguageManager.Instance.GetTranslation("1107") }, rsm, cfg5, sensors));
            // The heat and loss group again differs by dealer only in translation keys. The
            // bracketed qualifier from UpdateDescription is added in both branches.
            if (dealer == DEALER_ENUM.DEALER_GALRELIA_AMERICAS)
            {
                list.Add(UpdateDescription(new EnumTrans<REPORT_LIST_ENUM>() { Enum = REPORT_LIST_ENUM.REPORT_LIST_Qs, Trans = Lang.LanguageManager.Instance.GetTranslation("1168") }, rsm, cfg5, sensors));
                list.Add(UpdateDescription(new EnumTrans<REPORT_LIST_ENUM>() { Enum = REPORT_LIST_ENUM.REPORT_LIST_Es, Trans = Lang.LanguageManager.Instance.GetTranslation("1169") }, rsm, cfg5, sensors));
                list.Add(UpdateDescription(new EnumTrans<REPORT_LIST_ENUM>() { Enum = REPORT_LIST_ENUM.REPORT_LIST_Ec, Trans = Lang.LanguageManager.Instance.GetTranslation("1170") }, rsm, cfg5, sensors));
                list.Add(UpdateDescription(new EnumTrans<REPORT_LIST_ENUM>() { Enum = REPORT_LIST_ENUM.REPORT_LIST_Et, Trans = Lang.LanguageManager.Instance.GetTranslation("1171") }, rsm, cfg5, sensors));
                list.Add(UpdateDescription(new EnumTrans<REPORT_LIST_ENUM>() { Enum = REPORT_LIST_ENUM.REPORT_LIST_Qs_HHV, Trans = Lang.LanguageManager.Instance.GetTranslation("1172") }, rsm, cfg5, sensors));
                list.Add(UpdateDescription(new EnumTrans<REPORT_LIST_ENUM>() { Enum = REPORT_LIST_ENUM.REPORT_LIST_Qt_HHV, Trans = Lang.LanguageManager.Instance.GetTranslation("1173") }, rsm, cfg5, sensors));
                list.Add(UpdateDescription(new EnumTrans<REPORT_LIST_ENUM>() { Enum = REPORT_LIST_ENUM.REPORT_LIST_Es_HHV, Trans = Lang.LanguageManager.Instance.GetTranslation("1174") }, rsm, cfg5, sensors));
                list.Add(UpdateDescription(new EnumTrans<REPORT_LIST_ENUM>() { Enum = REPORT_LIST_ENUM.REPORT_LIST_Ec_HHV, Trans = Lang.LanguageManager.Instance.GetTranslation("1175") }, rsm, cfg5, sensors));
                list.Add(UpdateDescription(new EnumTrans<REPORT_LIST_ENUM>() { Enum = REPORT_LIST_ENUM.REPORT_LIST_Et_HHV, Trans = Lang.LanguageManager.Instance.GetTranslation("1176") }, rsm, cfg5, sensors));
            }
            else
            {
                list.Add(UpdateDescription(new EnumTrans<REPORT_LIST_ENUM>() { Enum = REPORT_LIST_ENUM.REPORT_LIST_Qs, Trans = Lang.LanguageManager.Instance.GetTranslation("1108") }, rsm, cfg5, sensors));
                list.Add(UpdateDescription(new EnumTrans<REPORT_LIST_ENUM>() { Enum = REPORT_LIST_ENUM.REPORT_LIST_Es, Trans = Lang.LanguageManager.Instance.GetTranslation("1109") }, rsm, cfg5, sensors));
                list.Add(UpdateDescription(new EnumTrans<REPORT_LIST_ENUM>() { Enum = REPORT_LIST_ENUM.REPORT_LIST_Ec, Trans = Lang.LanguageManager.Instance.GetTranslation("1110") }, rsm, cfg5, sensors));
                list.Add(UpdateDescription(new EnumTrans<REPORT_LIST_ENUM>() { Enum = REPORT_LIST_ENUM.REPORT_LIST_Et, Trans = Lang.LanguageManager.Instance.GetTranslation("1111") }, rsm, cfg5, sensors));
                list.Add(UpdateDescription(new EnumTrans<REPORT_LIST_ENUM>() { Enum = REPORT_LIST_ENUM.REPORT_LIST_Qs_HHV, Trans = Lang.LanguageManager.Instance.GetTranslation("1112") }, rsm, cfg5, sensors));
                list.Add(UpdateDescription(new EnumTrans<REPORT_LIST_ENUM>() { Enum = REPORT_LIST_ENUM.REPORT_LIST_Qt_HHV, Trans = Lang.LanguageManager.Instance.GetTranslation("1113") }, rsm, cfg5, sensors));
                list.Add(UpdateDescription(new EnumTrans<REPORT_LIST_ENUM>() { Enum = REPORT_LIST_ENUM.REPORT_LIST_Es_HHV, Trans = Lang.LanguageManager.Instance.GetTranslation("1114") }, rsm, cfg5, sensors));
                list.Add(UpdateDescription(new EnumTrans<REPORT_LIST_ENUM>() { Enum = REPORT_LIST_ENUM.REPORT_LIST_Ec_HHV, Trans = Lang.LanguageManager.Instance.GetTranslation("1115") }, rsm, cfg5, sensors));
                list.Add(UpdateDescription(new EnumTrans<REPORT_LIST_ENUM>() { Enum = REPORT_LIST_ENUM.REPORT_LIST_Et_HHV, Trans = Lang.LanguageManager.Instance.GetTranslation("1116") }, rsm, cfg5, sensors));
            }
            // These gas and NOx entries have their labels replaced in UpdateDescription. The
            // report strings manager receives the report code directly, without the conversion
            // step the analysis list needs.
            list.Add(UpdateDescription(new EnumTrans<REPORT_LIST_ENUM>() { Enum = REPORT_LIST_ENUM.REPORT_LIST_Gas1, Trans = Lang.LanguageManager.Instance.GetTranslation("2721") }, rsm, cfg5, sensors));
            list.Add(UpdateDescription(new EnumTrans<REPORT_LIST_ENUM>() { Enum = REPORT_LIST_ENUM.REPORT_LIST_Gas2, Trans = Lang.LanguageManager.Instance.GetTranslation("2722") }, rsm, cfg5, sensors));
            list.Add(UpdateDescription(new EnumTrans<REPORT_LIST_ENUM>() { Enum = REPORT_LIST_ENUM.REPORT_LIST_Gas3, Trans = Lang.LanguageManager.Instance.GetTranslation("2723") }, rsm, cfg5, sensors));
            list.Add(UpdateDescription(new EnumTrans<REPORT_LIST_ENUM>() { Enum = REPORT_LIST_ENUM.REPORT_LIST_Gas4, Trans = Lang.LanguageManager.Instance.GetTranslation("2724") }, rsm, cfg5, sensors));
            list.Add(UpdateDescription(new EnumTrans<REPORT_LIST_ENUM>() { Enum = REPORT_LIST_ENUM.REPORT_LIST_Gas5, Trans = Lang.LanguageManager.Instance.GetTranslation("2725") }, rsm, cfg5, sensors));
            list.Add(UpdateDescription(new EnumTrans<REPORT_LIST_ENUM>() { Enum = REPORT_LIST_ENUM.REPORT_LIST_Gas6, Trans = Lang.LanguageManager.Instance.GetTranslation("2726") }, rsm, cfg5, sensors));
            list.Add(UpdateDescription(new EnumTrans<REPORT_LIST_ENUM>() { Enum = REPORT_LIST_ENUM.REPORT_LIST_NOx, Trans = Lang.LanguageManager.Instance.GetTranslation("1120") }, rsm, cfg5, sensors));
            list.Add(UpdateDescription(new EnumTrans<REPORT_LIST_ENUM>() { Enum = REPORT_LIST_ENUM.REPORT_LIST_Gas1RefO2, Trans = Lang.LanguageManager.Instance.GetTranslation("2734") }, rsm, cfg5, sensors));
            list.Add(UpdateDescription(new EnumTrans<REPORT_LIST_ENUM>() { Enum = REPORT_LIST_ENUM.REPORT_LIST_Gas2RefO2, Trans = Lang.LanguageManager.Instance.GetTranslation("2735") }, rsm, cfg5, sensors));
            list.Add(UpdateDescription(new EnumTrans<REPORT_LIST_ENUM>() { Enum = REPORT_LIST_ENUM.REPORT_LIST_Gas3RefO2, Trans = Lang.LanguageManager.Instance.GetTranslation("2736") }, rsm, cfg5, sensors));
            list.Add(UpdateDescription(new EnumTrans<REPORT_LIST_ENUM>() { Enum = REPORT_LIST_ENUM.REPORT_LIST_Gas4RefO2, Trans = Lang.LanguageManager.Instance.GetTranslation("2737") }, rsm, cfg5, sensors));
            list.Add(UpdateDescription(new EnumTrans<REPORT_LIST_ENUM>() { Enum = REPORT_LIST_ENUM.REPORT_LIST_Gas5RefO2, Trans = Lang.LanguageManager.Instance.GetTranslation("2738") }, rsm, cfg5, sensors));
            list.Add(UpdateDescription(new EnumTrans<REPORT_LIST_ENUM>() { Enum = REPORT_LIST_ENUM.REPORT_LIST_Gas6RefO2, Trans = Lang.LanguageManager.Instance.GetTranslation("2739") }, rsm, cfg5, sensors));
            list.Add(UpdateDescription(new EnumTrans<REPORT_LIST_ENUM>() { Enum = REPORT_LIST_ENUM.REPORT_LIST_NOxRefO2, Trans = Lang.LanguageManager.Instance.GetTranslation("1124") }, rsm, cfg5, sensors));
            list.Add(UpdateDescription(new EnumTrans<REPORT_LIST_ENUM>() { Enum = REPORT_LIST_ENUM.REPORT_LIST_Draft, Trans = Lang.LanguageManager.Instance.GetTranslation("1125") }, rsm, cfg5, sensors));
            // Smoke through I_ion exist only in the report list, and their labels are taken
            // straight from the translation keys because UpdateDescription has no case for them.
            list.Add(UpdateDescription(new EnumTrans<REPORT_LIST_ENUM>() { Enum = REPORT_LIST_ENUM.REPORT_LIST_Smoke, Trans = Lang.LanguageManager.Instance.GetTranslation("1126") }, rsm, cfg5, sensors));
            list.Add(UpdateDescription(new EnumTrans<REPORT_LIST_ENUM>() { Enum = REPORT_LIST_ENUM.REPORT_LIST_COmax, Trans = Lang.LanguageManager.Instance.GetTranslation("1127") }, rsm, cfg5, sensors));
            list.Add(UpdateDescription(new EnumTrans<REPORT_LIST_ENUM>() { Enum = REPORT_LIST_ENUM.REPORT_LIST_Tflow, Trans = Lang.LanguageManager.Instance.GetTranslation("1128") }, rsm, cfg5, sensors));
            list.Add(UpdateDescription(new EnumTrans<REPORT_LIST_ENUM>() { Enum = REPORT_LIST_ENUM.REPORT_LIST_Pgas, Trans = Lang.LanguageManager.Instance.GetTranslation("1129") }, rsm, cfg5, sensors));
            // The Pitot entry is always built. With onlyValid set, it is kept only when cfg2 is
            // non-null and its Pitot setting equals 1.
            list.Add(UpdateDescription(new EnumTrans<REPORT_LIST_ENUM>() { Enum = REPORT_LIST_ENUM.REPORT_LIST_Pitot, Trans = Lang.LanguageManager.Instance.GetTranslation("1836") }, rsm, cfg5, sensors));
            list.Add(UpdateDescription(new EnumTrans<REPORT_LIST_ENUM>() { Enum = REPORT_LIST_ENUM.REPORT_LIST_ThermalPower, Trans = Lang.LanguageManager.Instance.GetTranslation("1214") }, rsm, cfg5, sensors));
            list.Add(UpdateDescription(new EnumTrans<REPORT_LIST_ENUM> { Enum = REPORT_LIST_ENUM.REPORT_LIST_I_ion, Trans = Lang.LanguageManager.Instance.GetTranslation("1215") }, rsm, cfg5, sensors));
            list.Add(UpdateDescription(new EnumTrans<REPORT_LIST_ENUM>() { Enum = REPORT_LIST_ENUM.REPORT_LIST_PI, Trans = Lang.LanguageManager.Instance.GetTranslation("1134") }, rsm, cfg5, sensors));
            list.Add(UpdateDescription(new EnumTrans<REPORT_LIST_ENUM>() { Enum = REPORT_LIST_ENUM.REPORT_LIST_COAUTO, Trans = Lang.LanguageManager.Instance.GetTranslation("2761") }, rsm, cfg5, sensors));
            list.Add(UpdateDescription(new EnumTrans<REPORT_LIST_ENUM>() { Enum = REPORT_LIST_ENUM.REPORT_LIST_COAUTORefO2, Trans = Lang.LanguageManager.Instance.GetTranslation("2762") }, rsm, cfg5, sensors));
            list.Add(UpdateDescription(new EnumTrans<REPORT_LIST_ENUM>() { Enum = REPORT_LIST_ENUM.REPORT_LIST_P, Trans = Lang.LanguageManager.Instance.GetTranslation("0482") }, rsm, cfg5, sensors));
            list.Add(UpdateDescription(new EnumTrans<REPORT_LIST_ENUM>() { Enum = REPORT_LIST_ENUM.REPORT_LIST_NOx_ppm, Trans = Lang.LanguageManager.Instance.GetTranslation("2764") }, rsm, cfg5, sensors));
            list.Add(UpdateDescription(new EnumTrans<REPORT_LIST_ENUM>() { Enum = REPORT_LIST_ENUM.REPORT_LIST_NOxRefO2_ppm, Trans = Lang.LanguageManager.Instance.GetTranslation("2765") }, rsm, cfg5, sensors));
            list.Add(UpdateDescription(new EnumTrans<REPORT_LIST_ENUM>() { Enum = REPORT_LIST_ENUM.REPORT_LIST_CO_EXT, Trans = Lang.LanguageManager.Instance.GetTranslation("2944") }, rsm, cfg5, sensors));
            list.Add(UpdateDescription(new EnumTrans<REPORT_LIST_ENUM>() { Enum = REPORT_LIST_ENUM.REPORT_LIST_Gas1_ppm, Trans = Lang.LanguageManager.Instance.GetTranslation("2965") }, rsm, cfg5, sensors));
            list.Add(UpdateDescription(new EnumTrans<REPORT_LIST_ENUM>() { Enum = REPORT_LIST_ENUM.REPORT_LIST_Gas2_ppm, Trans = Lang.LanguageManager.Instance.GetTranslation("2966") }, rsm, cfg5, sensors));
            list.Add(UpdateDescription(new EnumTrans<REPORT_LIST_ENUM>() { Enum = REPORT_LIST_ENUM.REPORT_LIST_Gas3_ppm, Trans = Lang.LanguageManager.Instance.GetTranslation("2967") }, rsm, cfg5, sensors));
            list.Add(UpdateDescription(new EnumTrans<REPORT_LIST_ENUM>() { Enum = REPORT_LIST_ENUM.REPORT_LIST_Gas4_ppm, Trans = Lang.LanguageManager.Instance.GetTranslation("2968") }, rsm, cfg5, sensors));
            list.Add(UpdateDescription(new EnumTrans<REPORT_LIST_ENUM>() { Enum = REPORT_LIST_ENUM.REPORT_LIST_Gas5_ppm, Trans = Lang.LanguageManager.Instance.GetTranslation("2969") }, rsm, cfg5, sensors));
            list.Add(UpdateDescription(new EnumTrans<REPORT_LIST_ENUM>() { Enum = REPORT_LIST_ENUM.REPORT_LIST_Gas6_ppm, Trans = Lang.LanguageManager.Instance.GetTranslation("2970") }, rsm, cfg5, sensors));
            list.Add(UpdateDescription(new EnumTrans<REPORT_LIST_ENUM>() { Enum = REPORT_LIST_ENUM.REPORT_LIST_Gas1RefO2_ppm, Trans = Lang.LanguageManager.Instance.GetTranslation("2971") }, rsm, cfg5, sensors));
            list.Add(UpdateDescription(new EnumTrans<REPORT_LIST_ENUM>() { Enum = REPORT_LIST_ENUM.REPORT_LIST_Gas2RefO2_ppm, Trans = Lang.LanguageManager.Instance.GetTranslation("2972") }, rsm, cfg5, sensors));
            list.Add(UpdateDescription(new EnumTrans<REPORT_LIST_ENUM>() { Enum = REPORT_LIST_ENUM.REPORT_LIST_Gas3RefO2_ppm, Trans = Lang.LanguageManager.Instance.GetTranslation("2973") }, rsm, cfg5, sensors));
            list.Add(UpdateDescription(new EnumTrans<REPORT_LIST_ENUM>() { Enum = REPORT_LIST_ENUM.REPORT_LIST_Gas4RefO2_ppm, Trans = Lang.LanguageManager.Instance.GetTranslation("2974") }, rsm, cfg5, sensors));
            list.Add(UpdateDescription(new EnumTrans<REPORT_LIST_ENUM>() { Enum = REPORT_LIST_ENUM.REPORT_LIST_Gas5RefO2_ppm, Trans = Lang.LanguageManager.Instance.GetTranslation("2975") }, rsm, cfg5, sensors));
            list.Add(UpdateDescription(new EnumTrans<REPORT_LIST_ENUM>() { Enum = REPORT_LIST_ENUM.REPORT_LIST_Gas6RefO2_ppm, Trans = Lang.LanguageManager.Instance.GetTranslation("2976") }, rsm, cfg5, sensors));
            list.Add(UpdateDescription(new EnumTrans<REPORT_LIST_ENUM>() { Enum = REPORT_LIST_ENUM.REPORT_LIST_MAX, Trans = Lang.LanguageManager.Instance.GetTranslation("0699") }, rsm, cfg5, sensors));
            list.Add(UpdateDescription(new EnumTrans<REPORT_LIST_ENUM>() { Enum = REPORT_LIST_ENUM.REPORT_LIST_DUMMY, Trans = Lang.LanguageManager.Instance.GetTranslation("0699") }, rsm, cfg5, sensors));
            // Same deferred filter as in the analysis list, but the report IsValid overload also
            // takes cfg2. The lambda captures the cfg2 reference, so the Pitot decision uses that
            // object's state at the time of enumeration.
            if (onlyValid) return list.Where(d => IsValid(((EnumTrans<REPORT_LIST_ENUM>)d).Enum, cfg2));
            return list;
        }

        /// <summary>
        /// Adjusts one analysis entry's label and returns the entry. Qs, Es, Ec and Et get one
        /// translated qualifier appended in brackets, and the five HHV codes get another, so a
        /// label L becomes "L (qualifier)". Gas and NOx codes in plain, RefO2 and ppm forms have
        /// their label replaced by the report strings manager. All other codes pass through
        /// unchanged.
        /// </summary>
        private static EnumTrans<ANALYSIS_LIST_ENUM> UpdateDescription(EnumTrans<ANALYSIS_LIST_ENUM> et, K6ReportStringsManager rsm, Configuration5 cfg5, List<SensorLib> sensors)
        {
            switch (et.Enum)
            {
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Qs:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Es:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Ec:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Et:
                    et.Trans += $" ({Lang.LanguageManager.Instance.GetTranslation("1190")})";
                    break;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Qs_HHV:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Qt_HHV:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Es_HHV:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Ec_HHV:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Et_HHV:
                    et.Trans += $" ({Lang.LanguageManager.Instance.GetTranslation("1191")})";
                    break;
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas1:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas2:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas3:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas4:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas5:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas6:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_NOx:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas1RefO2:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas2RefO2:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas3RefO2:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas4RefO2:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas5RefO2:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas6RefO2:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_NOxRefO2:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_NOx_ppm:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_NOxRefO2_ppm:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas1_ppm:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas2_ppm:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas3_ppm:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas4_ppm:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas5_ppm:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas6_ppm:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas1RefO2_ppm:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas2RefO2_ppm:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas3RefO2_ppm:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas4RefO2_ppm:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas5RefO2_ppm:
                case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas6RefO2_ppm:
                    // Analysis codes and report codes are separate numberings, so the code is
                    // first mapped to its report code by Analysis2Report and then narrowed to a
                    // byte for GetLabel. The label therefore comes from the same source as the
                    // matching entry in the report list. The last argument is passed as null.
                    et.Trans = rsm.GetLabel((byte)K6DataStructsFunctions.Analysis2Report(et.Enum), cfg5, sensors, null);
                    break;
            }
            return et;
        }

        /// <summary>
        /// Report-list version of the analysis overload, with the same three groups of cases and
        /// the same bracketed qualifiers. The only difference is in the gas case, where the enum is
        /// cast to a byte directly because it is already a report code.
        /// </summary>
        private static EnumTrans<REPORT_LIST_ENUM> UpdateDescription(EnumTrans<REPORT_LIST_ENUM> et, K6ReportStringsManager rsm, Configuration5 cfg5, List<SensorLib> sensors)
        {
            switch (et.Enum)
            {
                case REPORT_LIST_ENUM.REPORT_LIST_Qs:
                case REPORT_LIST_ENUM.REPORT_LIST_Es:
                case REPORT_LIST_ENUM.REPORT_LIST_Ec:
                case REPORT_LIST_ENUM.REPORT_LIST_Et:
                    et.Trans += $" ({Lang.LanguageManager.Instance.GetTranslation("1190")})";
                    break;
                case REPORT_LIST_ENUM.REPORT_LIST_Qs_HHV:
                case REPORT_LIST_ENUM.REPORT_LIST_Qt_HHV:
                case REPORT_LIST_ENUM.REPORT_LIST_Es_HHV:
                case REPORT_LIST_ENUM.REPORT_LIST_Ec_HHV:
                case REPORT_LIST_ENUM.REPORT_LIST_Et_HHV:
                    et.Trans += $" ({Lang.LanguageManager.Instance.GetTranslation("1191")})";
                    break;
                case REPORT_LIST_ENUM.REPORT_LIST_Gas1:
                case REPORT_LIST_ENUM.REPORT_LIST_Gas2:
                case REPORT_LIST_ENUM.REPORT_LIST_Gas3:
                case REPORT_LIST_ENUM.REPORT_LIST_Gas4:
                case REPORT_LIST_ENUM.REPORT_LIST_Gas5:
                case REPORT_LIST_ENUM.REPORT_LIST_Gas6:
                case REPORT_LIST_ENUM.REPORT_LIST_NOx:
                case REPORT_LIST_ENUM.REPORT_LIST_Gas1RefO2:
                case REPORT_LIST_ENUM.REPORT_LIST_Gas2RefO2:
                case REPORT_LIST_ENUM.REPORT_LIST_Gas3RefO2:
                case REPORT_LIST_ENUM.REPORT_LIST_Gas4RefO2:
                case REPORT_LIST_ENUM.REPORT_LIST_Gas5RefO2:
                case REPORT_LIST_ENUM.REPORT_LIST_Gas6RefO2:
                case REPORT_LIST_ENUM.REPORT_LIST_NOxRefO2:
                case REPORT_LIST_ENUM.REPORT_LIST_NOx_ppm:
                case REPORT_LIST_ENUM.REPORT_LIST_NOxRefO2_ppm:
                case REPORT_LIST_ENUM.REPORT_LIST_Gas1_ppm:
                case REPORT_LIST_ENUM.REPORT_LIST_Gas2_ppm:
                case REPORT_LIST_ENUM.REPORT_LIST_Gas3_ppm:
                case REPORT_LIST_ENUM.REPORT_LIST_Gas4_ppm:
                case REPORT_LIST_ENUM.REPORT_LIST_Gas5_ppm:
                case REPORT_LIST_ENUM.REPORT_LIST_Gas6_ppm:
                case REPORT_LIST_ENUM.REPORT_LIST_Gas1RefO2_ppm:
                case REPORT_LIST_ENUM.REPORT_LIST_Gas2RefO2_ppm:
                case REPORT_LIST_ENUM.REPORT_LIST_Gas3RefO2_ppm:
                case REPORT_LIST_ENUM.REPORT_LIST_Gas4RefO2_ppm:
                case REPORT_LIST_ENUM.REPORT_LIST_Gas5RefO2_ppm:
                case REPORT_LIST_ENUM.REPORT_LIST_Gas6RefO2_ppm:
                    // cfg5 and sensors are passed through unchanged, so the label can depend on
                    // the configured sensors. The analysis path passes the same arguments, which
                    // gives a gas code the same wording in both lists.
                    et.Trans = rsm.GetLabel((byte)et.Enum, cfg5, sensors, null);
                    break;
            }
            return et;
        }

        /// <summary>
        /// Decides whether an analysis code is offered. Zero is rejected first. Codes 1 to 16 and
        /// 31 to 35 are accepted outright. Codes 17 to 30 and anything above 35 go on to the chain
        /// below. The chain accepts a code only when it equals one of the named gas, NOx, ppm or
        /// CO_EXT codes and, except for CO_EXT, the sensor it depends on is enabled. Sensor state
        /// comes from the global AnalyzerDataProvider, not from the list builders' arguments.
        /// </summary>
        private static bool IsValid(ANALYSIS_LIST_ENUM rle)
        {
            // Zero is blank value; up to 35 everything outside 17 to 30 is valid
            if ((int)rle == 0) return false;
            // Worked cases: for 5, (5 < 17) holds and 5 <= 35, so it returns true. For 20, neither
            // bound test holds, so it falls to the chain. For 40, (40 > 30) holds but 40 <= 35
            // fails, so it also falls to the chain.
            if (((int)rle < 17 || (int)rle > 30) && (int)rle <= 35) return true;
            // Each code maps to one sensor index. Every form of GasN checks
            // Configuration5.GASn_INDEX for the same n, and the NOx codes check
            // K6Configuration5.GASNOx_INDEX. A code whose sensor is disabled matches nothing here
            // and ends at the final false.
            if (rle == ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas1 && AnalyzerDataProvider.AnalyzerData.SensorEnabled(Configuration5.GAS1_INDEX)) return true;
            else if (rle == ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas2 && AnalyzerDataProvider.AnalyzerData.SensorEnabled(Configuration5.GAS2_INDEX)) return true;
            else if (rle == ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas3 && AnalyzerDataProvider.AnalyzerData.SensorEnabled(Configuration5.GAS3_INDEX)) return true;
            else if (rle == ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas4 && AnalyzerDataProvider.AnalyzerData.SensorEnabled(Configuration5.GAS4_INDEX)) return true;
            else if (rle == ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas5 && AnalyzerDataProvider.AnalyzerData.SensorEnabled(Configuration5.GAS5_INDEX)) return true;
            else if (rle == ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas6 && AnalyzerDataProvider.AnalyzerData.SensorEnabled(Configuration5.GAS6_INDEX)) return true;
            else if (rle == ANALYSIS_LIST_ENUM.ANALYSIS_LIST_NOx && AnalyzerDataProvider.AnalyzerData.SensorEnabled(K6Configuration5.GASNOx_INDEX)) return true;
            else if (rle == ANALYSIS_LIST_ENUM.ANALYSIS_LIST_NOx_ppm && AnalyzerDataProvider.AnalyzerData.SensorEnabled(K6Configuration5.GASNOx_INDEX)) return true;
            else if (rle == ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas1RefO2 && AnalyzerDataProvider.AnalyzerData.SensorEnabled(Configuration5.GAS1_INDEX)) return true;
            else if (rle == ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas2RefO2 && AnalyzerDataProvider.AnalyzerData.SensorEnabled(Configuration5.GAS2_INDEX)) return true;
            else if (rle == ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas3RefO2 && AnalyzerDataProvider.AnalyzerData.SensorEnabled(Configuration5.GAS3_INDEX)) return true;
            else if (rle == ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas4RefO2 && AnalyzerDataProvider.AnalyzerData.SensorEnabled(Configuration5.GAS4_INDEX)) return true;
            else if (rle == ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas5RefO2 && AnalyzerDataProvider.AnalyzerData.SensorEnabled(Configuration5.GAS5_INDEX)) return true;
            else if (rle == ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas6RefO2 && AnalyzerDataProvider.AnalyzerData.SensorEnabled(Configuration5.GAS6_INDEX)) return true;
            else if (rle == ANALYSIS_LIST_ENUM.ANALYSIS_LIST_NOxRefO2 && AnalyzerDataProvider.AnalyzerData.SensorEnabled(K6Configuration5.GASNOx_INDEX)) return true;
            else if (rle == ANALYSIS_LIST_ENUM.ANALYSIS_LIST_NOxRefO2_ppm && AnalyzerDataProvider.AnalyzerData.SensorEnabled(K6Configuration5.GASNOx_INDEX)) return true;
            else if (rle == ANALYSIS_LIST_ENUM.ANALYSIS_LIST_CO_EXT) return true;
            else if (rle == ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas1_ppm && AnalyzerDataProvider.AnalyzerData.SensorEnabled(Configuration5.GAS1_INDEX)) return true;
            else if (rle == ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas2_ppm && AnalyzerDataProvider.AnalyzerData.SensorEnabled(Configuration5.GAS2_INDEX)) return true;
            else if (rle == ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas3_ppm && AnalyzerDataProvider.AnalyzerData.SensorEnabled(Configuration5.GAS3_INDEX)) return true;
            else if (rle == ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas4_ppm && AnalyzerDataProvider.AnalyzerData.SensorEnabled(Configuration5.GAS4_INDEX)) return true;
            else if (rle == ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas5_ppm && AnalyzerDataProvider.AnalyzerData.SensorEnabled(Configuration5.GAS5_INDEX)) return true;
            else if (rle == ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas6_ppm && AnalyzerDataProvider.AnalyzerData.SensorEnabled(Configuration5.GAS6_INDEX)) return true;
            else if (rle == ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas1RefO2_ppm && AnalyzerDataProvider.AnalyzerData.SensorEnabled(Configuration5.GAS1_INDEX)) return true;
            else if (rle == ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas2RefO2_ppm && AnalyzerDataProvider.AnalyzerData.SensorEnabled(Configuration5.GAS2_INDEX)) return true;
            else if (rle == ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas3RefO2_ppm && AnalyzerDataProvider.AnalyzerData.SensorEnabled(Configuration5.GAS3_INDEX)) return true;
            else if (rle == ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas4RefO2_ppm && AnalyzerDataProvider.AnalyzerData.SensorEnabled(Configuration5.GAS4_INDEX)) return true;
            else if (rle == ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas5RefO2_ppm && AnalyzerDataProvider.AnalyzerData.SensorEnabled(Configuration5.GAS5_INDEX)) return true;
            else if (rle == ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas6RefO2_ppm && AnalyzerDataProvider.AnalyzerData.SensorEnabled(Configuration5.GAS6_INDEX)) return true;
            // Reached by codes the chain does not name and by codes whose sensor is disabled, for
            // example a Gas3 code while the GAS3 sensor is off.
            return false;
        }

        /// <summary>
        /// Report-code counterpart of IsValid. After the range check, codes that need no extra
        /// hardware are accepted outright. Each gas group is accepted only when its sensor is
        /// enabled. Pitot needs a Pitot setting of 1 in cfg2. The two COAUTO codes need the
        /// analyzer to report CO2 as installed.
        /// </summary>
        private static bool IsValid(REPORT_LIST_ENUM rle, Configuration02 cfg2)
        {
            // Zero is blank value and 58 or more invalid
            if ((int)rle == 0 || (int)rle >= 58) return false;
            // A code can pass the range check and still be rejected, because the switch decides
            // case by case and anything it does not name ends at the final false.
            switch (rle)
            {
                // This group is accepted regardless of sensor or configuration state, so these
                // entries always appear in a filtered list.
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
                    return true;
                // Each gas number shares one sensor check across its plain, RefO2, ppm and RefO2
                // ppm codes. Enabling one sensor therefore makes all four entries appear together,
                // and disabling it removes all four.
                case REPORT_LIST_ENUM.REPORT_LIST_Gas1:
                case REPORT_LIST_ENUM.REPORT_LIST_Gas1RefO2:
                case REPORT_LIST_ENUM.REPORT_LIST_Gas1_ppm:
                case REPORT_LIST_ENUM.REPORT_LIST_Gas1RefO2_ppm:
                    return AnalyzerDataProvider.AnalyzerData.SensorEnabled(Configuration5.GAS1_INDEX);
                case REPORT_LIST_ENUM.REPORT_LIST_Gas2:
                case REPORT_LIST_ENUM.REPORT_LIST_Gas2RefO2:
                case REPORT_LIST_ENUM.REPORT_LIST_Gas2_ppm:
                case REPORT_LIST_ENUM.REPORT_LIST_Gas2RefO2_ppm:
                    return AnalyzerDataProvider.AnalyzerData.SensorEnabled(Configuration5.GAS2_INDEX);
                case REPORT_LIST_ENUM.REPORT_LIST_Gas3:
                case REPORT_LIST_ENUM.REPORT_LIST_Gas3RefO2:
                case REPORT_LIST_ENUM.REPORT_LIST_Gas3_ppm:
                case REPORT_LIST_ENUM.REPORT_LIST_Gas3RefO2_ppm:
                    return AnalyzerDataProvider.AnalyzerData.SensorEnabled(Configuration5.GAS3_INDEX);
                case REPORT_LIST_ENUM.REPORT_LIST_Gas4:
                case REPORT_LIST_ENUM.REPORT_LIST_Gas4RefO2:
                case REPORT_LIST_ENUM.REPORT_LIST_Gas4_ppm:
                case REPORT_LIST_ENUM.REPORT_LIST_Gas4RefO2_ppm:
                    return AnalyzerDataProvider.AnalyzerData.SensorEnabled(Configuration5.GAS4_INDEX);
                case REPORT_LIST_ENUM.REPORT_LIST_Gas5:
                case REPORT_LIST_ENUM.REPORT_LIST_Gas5RefO2:
                case REPORT_LIST_ENUM.REPORT_LIST_Gas5_ppm:
                case REPORT_LIST_ENUM.REPORT_LIST_Gas5RefO2_ppm:
                    return AnalyzerDataProvider.AnalyzerData.SensorEnabled(Configuration5.GAS5_INDEX);
                case REPORT_LIST_ENUM.REPORT_LIST_Gas6:
                case REPORT_LIST_ENUM.REPORT_LIST_Gas6RefO2:
                case REPORT_LIST_ENUM.REPORT_LIST_Gas6_ppm:
                case REPORT_LIST_ENUM.REPORT_LIST_Gas6RefO2_ppm:
                    return AnalyzerDataProvider.AnalyzerData.SensorEnabled(Configuration5.GAS6_INDEX);
                // The NOx group uses the index defined on K6Configuration5 rather than a
                // Configuration5 constant, matching the NOx checks in the analysis IsValid.
                case REPORT_LIST_ENUM.REPORT_LIST_NOx:
                case REPORT_LIST_ENUM.REPORT_LIST_NOxRefO2:
                case REPORT_LIST_ENUM.REPORT_LIST_NOx_ppm:
                case REPORT_LIST_ENUM.REPORT_LIST_NOxRefO2_ppm:
                    return AnalyzerDataProvider.AnalyzerData.SensorEnabled(K6Configuration5.GASNOx_INDEX);
                case REPORT_LIST_ENUM.REPORT_LIST_Pitot:
                    // The null-conditional turns a missing cfg2 into null, which does not equal 1,
                    // so without a configuration the Pitot entry is always filtered out.
                    if (cfg2?.Pitot == 1) return true;
                    else return false;
                case REPORT_LIST_ENUM.REPORT_LIST_COAUTO:
                case REPORT_LIST_ENUM.REPORT_LIST_COAUTORefO2:
                    // COAUTO and COAUTORefO2 depend on the CO2Installed flag of the global
                    // analyzer data rather than on a sensor index, so they appear or vanish
                    // together.
                    if (AnalyzerDataProvider.AnalyzerData.CO2Installed) return true;
                    else return false;
            }
            // Reached by any code from 1 to 57 that none of the cases above names.
            return false;
        }
    }
}
