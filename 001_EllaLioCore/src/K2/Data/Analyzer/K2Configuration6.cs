/*
 * Wraps one CONFIGURATION_6 record that is parsed from a raw byte image and written back to one.
 * The record exposes an analysis list, a report list and two 4-20 mA output lists. Building from
 * bytes compacts both lists, so kept codes sit at the front and the tail is padded with 0xff; the
 * deserialization path restores the bytes without that pass. Copy goes through ToRawByte and the
 * byte constructor, so a copy is a separate record whose lists have been compacted again. The
 * static AnalysisListTrans and ReportsListTrans build fixed, ordered lists of code-and-label
 * pairs, adjust the labels through the UpdateDescription overloads and, on request, filter them
 * through the IsValid overloads against the state held in an AnalyzerData.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using MITEVEX.Lang.Core;
using MITEVEX.Lang;
using EllaLio.Core.Data.Analyzer;
using EllaLio.Core.K2.Report;
	
namespace EllaLio.Core.K2.Data.Analyzer
{
	/// <summary>
	/// Every accessor reads or writes the single struct held in instance, and ToRawByte turns that
	/// struct back into bytes. Changes made through the list setters, or through the arrays the
	/// getters return, therefore show up in the next raw image and in any Copy made afterwards.
	/// </summary>
	[Serializable]
	public class K2Configuration6 : Configuration6, ISerializable
	{
		#region Memory
		/// <summary>
		/// Holds the parsed record. Only the constructors assign it as a whole; after that, the
		/// list setters and the two normalize methods reassign its array fields one at a time.
		/// </summary>
		private K2DataStructs.CONFIGURATION_6 instance;
		#endregion Memory

		#region Constructors
		//creates a configuration6
		public K2Configuration6(byte[] rawData)
		{
			// The struct comes straight from the byte image; nothing here checks the length or
			// content of rawData before FromRawByte reads it.
			instance = FromRawByte<K2DataStructs.CONFIGURATION_6>(rawData);		
			// Both lists are compacted right after parsing. When a list is not null, an instance
			// built from bytes holds its kept codes first and 0xff padding after them, and
			// ToRawByte emits that compacted order, not the order found in rawData.
			normalizeAnalysisList();
			normalizeReportList();
		}

		//constructor needed while deserializing
		public K2Configuration6(SerializationInfo info, StreamingContext ctxt)
		{
			// The serialized form carries the raw record under the name Raw;
			// SerializationInfo.GetValue throws if no entry with that name exists.
			byte[] _raw = (byte[])info.GetValue("Raw", typeof(byte[]));
			// Unlike the byte constructor, this path calls neither normalizeAnalysisList nor
			// normalizeReportList, so the lists keep exactly the order stored in the serialized
			// bytes.
			instance = FromRawByte<K2DataStructs.CONFIGURATION_6>((byte[])_raw);
		}
		#endregion Constructors

		#region Accessors
		//List of analyzes for RMS
		public override byte[] AnalysisList
		{
			// Returns the struct's own array, not a copy. Writing into the returned array changes
			// this configuration directly and bypasses the setter.
			get { return instance.analysis_list; }
			set 
			{ 
				// A null value is ignored and the current list stays in place, so assigning null
				// cannot clear the list.
				if (value != null)  {
					byte[] v = value;
					// The incoming array is copied into a fresh array of the same length, so the
					// caller can keep changing its own array without touching this configuration.
					// The stored length follows value, and the setter does not compact entries the
					// way the byte constructor does.
					instance.analysis_list = new byte[v.Count()];
	        Array.Copy(v, instance.analysis_list, v.Count()); 				
				}
			}
		}

		//List of report measurements
		public override byte[] ReportList
		{
			// Same by-reference getter as AnalysisList: changes made to elements of the returned
			// array go into the struct that ToRawByte serializes.
			get { return instance.report_list; }
			set 
			{ 
				// Same rule as AnalysisList: null leaves the current report list untouched.
				if (value != null) {
					byte[] v = value;
					// Copied into a new array sized from value, without the front-packing that
					// normalizeReportList applies at construction.
					instance.report_list = new byte[v.Count()];
        	Array.Copy(v, instance.report_list, v.Count()); 	
				}
			}
		}

		/// <summary>
		/// Exposes the struct's out_4_20mA_list array directly. There is no setter, but elements
		/// can still be changed through the returned reference.
		/// </summary>
		public ANALYSIS_LIST_ENUM[] Out_4_20mA {get{return instance.out_4_20mA_list;}}

		/// <summary>
		/// Returns the struct field out_4_20mA_list1, by reference and with no setter, just like
		/// Out_4_20mA above.
		/// </summary>
		public ANALYSIS_LIST_ENUM[] Out_4_20mA_list2 {get{return instance.out_4_20mA_list1;}}
		#endregion Accessors

		#region Miscelleanous
		/// <summary>
		/// Round-trips through the raw image: ToRawByte serializes the current struct and the byte
		/// constructor parses it back. The copy therefore shares no arrays with this instance, and
		/// its lists are compacted again even if they were set out of order through the setters.
		/// </summary>
		public override Configuration6 Copy()
		{
			return new K2Configuration6(ToRawByte());
		}
		/// <summary>
		/// Builds the byte image from the struct in instance with the generic helper. It reflects
		/// every change made through the setters, the normalize methods or the returned array
		/// references.
		/// </summary>
		public override byte[] ToRawByte()
		{
			return ToRawByte<K2DataStructs.CONFIGURATION_6>(instance);
		}
    //move valid entries to the front and fill the rest of the list with 0xff
		private void normalizeAnalysisList()
		{
			// A null list is left null; nothing is allocated for it and no padding is created.
			if (instance.analysis_list != null) {
				// The old contents are snapshotted first because instance.analysis_list is
				// replaced by a new array on the next step, and the loop then reads only from this
				// snapshot.
				byte[] alCopy = new byte[instance.analysis_list.Length];
				Array.Copy(instance.analysis_list,alCopy,instance.analysis_list.Length);
				
				// A new array of the same length replaces the old one. Any array reference
				// obtained earlier from the AnalysisList getter no longer points at the stored
				// list and keeps the pre-normalization contents.
				instance.analysis_list = new byte[alCopy.Length];

				// j is the write cursor. It counts kept entries and marks where the next one goes;
				// after the loop it is the index where padding starts.
				int j=0;
				foreach (byte i in alCopy) {
					// Entries below ANALYSIS_LIST_MAX are kept in their original order, duplicates
					// included; anything at or above it is dropped. Example: for a list 2, 250, 7,
					// 0xff with a MAX above 7 and not above 250, both 250 and 0xff are dropped and
					// the result is 2, 7, 0xff, 0xff.
					if (i<(byte)ANALYSIS_LIST_ENUM.ANALYSIS_LIST_MAX) {
						instance.analysis_list[j] = i;
						j++;
					}
				}
				// The rest of the array, from j to the end, is filled with 0xff, so the list
				// length never changes. If every entry was kept the loop does nothing; if none was
				// kept the whole list becomes 0xff.
				for (; j<instance.analysis_list.Length; j++) {
					instance.analysis_list[j]=0xff;
				}
			}
		}
		/// <summary>
		/// Same compaction as normalizeAnalysisList, but the cut-off is REPORT_LIST_MAX. A byte
		/// value can therefore be kept in one list and dropped in the other when the two enums end
		/// at different values.
		/// </summary>
		private void normalizeReportList()
		{
			// A null report list is skipped and stays null.
			if (instance.report_list != null) {
				// Snapshot of the current contents; the loop reads from it while writing into the
				// fresh array.
				byte[] rlCopy = new byte[instance.report_list.Length];
				Array.Copy(instance.report_list,rlCopy,instance.report_list.Length);
				
				// Replacing the array means references taken earlier from the ReportList getter
				// keep the pre-normalization contents.
				instance.report_list = new byte[rlCopy.Length];
				
				// Write cursor for kept report codes; after the loop it marks where padding
				// begins.
				int j=0;
				// The if under this foreach is its whole body. Codes below REPORT_LIST_MAX are
				// written in their original order at position j, and the rest are skipped.
				foreach (byte i in rlCopy)
					if (i<(byte)REPORT_LIST_ENUM.REPORT_LIST_MAX) {
						instance.report_list[j] = i;
						j++;
					}
				// Padding with 0xff from the first unused slot to the end keeps the array length
				// equal to the parsed length.
				for (; j<instance.report_list.Length; j++) {
					instance.report_list[j]=0xff;
				}
			}
		}
		#region Translations

		/// <summary>
		/// Gets translated list of analysis.
		/// </summary>
		/// <returns>The analysis list translation.</returns>
		/// <param name="dealer">Dealer.</param>
		/// <param name="rsm">Rsm.</param>
		/// <param name="aData">A data.</param>
		/// <param name="onlyValid">If set to <c>true</c> only valid.</param>
		/// <param name="showEmptyAnalysis">If set to <c>true</c> show empty analysis.</param>
		public static IEnumerable<object> AnalysisListTrans(DEALER_ENUM? dealer, K2ReportStringsManager rsm, AnalyzerData aData, bool onlyValid = false, bool showEmptyAnalysis = false, bool H2 = false)
		{
			// Entries go in a fixed display order. Each EnumTrans starts with a label looked up by
			// key in LanguageManager.Instance and is passed straight through UpdateDescription,
			// which may append a suffix or replace the label. The list is built in full on every
			// call, including label lookups for entries that the onlyValid filter later drops.
			var res = new List<object> ();
			// EMPTY is always first in the built list. UpdateDescription leaves it as it is, and
			// with onlyValid it survives only when showEmptyAnalysis is true.
			res.Add (UpdateDescription (new EnumTrans<ANALYSIS_LIST_ENUM>(){ Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_EMPTY, Trans = LanguageManager.Instance.GetTranslation ("2700") }, rsm, aData));
			res.Add (UpdateDescription (new EnumTrans<ANALYSIS_LIST_ENUM>(){ Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_GasO2, Trans = LanguageManager.Instance.GetTranslation ("2701") }, rsm, aData));
			res.Add (UpdateDescription (new EnumTrans<ANALYSIS_LIST_ENUM>(){ Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_GasCO2, Trans = LanguageManager.Instance.GetTranslation ("2702") }, rsm, aData));
			res.Add (UpdateDescription (new EnumTrans<ANALYSIS_LIST_ENUM>(){ Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Lambda, Trans = LanguageManager.Instance.GetTranslation ("2703") }, rsm, aData));
			// Only this one dealer value changes the ExcAir label key. A null dealer compares
			// unequal and takes the else branch, like any other dealer.
			if (dealer == DEALER_ENUM.DEALER_GALRELIA_AMERICAS) {
        res.Add (UpdateDescription (new EnumTrans<ANALYSIS_LIST_ENUM>(){ Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_ExcAir, Trans = LanguageManager.Instance.GetTranslation ("1192") }, rsm, aData));
			} else {
        res.Add (UpdateDescription (new EnumTrans<ANALYSIS_LIST_ENUM>(){ Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_ExcAir, Trans = LanguageManager.Instance.GetTranslation ("2704") }, rsm, aData));
			}
			res.Add (UpdateDescription (new EnumTrans<ANALYSIS_LIST_ENUM>(){ Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Tflue, Trans = LanguageManager.Instance.GetTranslation ("2705") }, rsm, aData));
			res.Add (UpdateDescription (new EnumTrans<ANALYSIS_LIST_ENUM>(){ Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Tair, Trans = LanguageManager.Instance.GetTranslation ("2706") }, rsm, aData));
			// With H2 set, the Taux entry is left out of the list altogether, whatever onlyValid
			// says, so it cannot appear even when IsValid would accept it.
			if(!H2) {
				res.Add (UpdateDescription (new EnumTrans<ANALYSIS_LIST_ENUM>(){ Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Taux, Trans = LanguageManager.Instance.GetTranslation ("2707") }, rsm, aData));
			}
			// Tpeltier stays in the list under H2. With onlyValid it can still be removed by
			// IsValid when a K2Configuration2 reports Peltier as 0.
			res.Add (UpdateDescription (new EnumTrans<ANALYSIS_LIST_ENUM>(){ Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Tpeltier, Trans = LanguageManager.Instance.GetTranslation ("2708") }, rsm, aData));
			// Thead is left out under H2, and so is Those in the next block. ProcInf further down
			// is the fourth entry gated this way, after Taux.
			if(!H2) {
				res.Add (UpdateDescription (new EnumTrans<ANALYSIS_LIST_ENUM>(){ Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Thead, Trans = LanguageManager.Instance.GetTranslation ("2709") }, rsm, aData));
			}
			if(!H2) {
				res.Add (UpdateDescription (new EnumTrans<ANALYSIS_LIST_ENUM>(){ Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Those, Trans = LanguageManager.Instance.GetTranslation ("2710") }, rsm, aData));
			}
			// dT has no dealer or H2 condition and no case in UpdateDescription, so it keeps its
			// plain translated label.
			res.Add (UpdateDescription (new EnumTrans<ANALYSIS_LIST_ENUM>(){ Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_dT, Trans = LanguageManager.Instance.GetTranslation ("2711") }, rsm, aData));
			// For this dealer the nine heat and efficiency entries take keys 2812 to 2820 instead
			// of 2712 to 2720. The enum codes and their order are the same in both branches, and
			// UpdateDescription appends its suffix in either case.
			if (dealer == DEALER_ENUM.DEALER_GALRELIA_AMERICAS) {
				res.Add (UpdateDescription (new EnumTrans<ANALYSIS_LIST_ENUM>(){ Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Qs, Trans = LanguageManager.Instance.GetTranslation ("2812") }, rsm, aData));
				res.Add (UpdateDescription (new EnumTrans<ANALYSIS_LIST_ENUM>(){ Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Es, Trans = LanguageManager.Instance.GetTranslation ("2813") }, rsm, aData));					
				res.Add (UpdateDescription (new EnumTrans<ANALYSIS_LIST_ENUM>(){ Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Ec, Trans = LanguageManager.Instance.GetTranslation ("2814") }, rsm, aData));
				res.Add (UpdateDescription (new EnumTrans<ANALYSIS_LIST_ENUM>(){ Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Et, Trans = LanguageManager.Instance.GetTranslation ("2815") }, rsm, aData));
				res.Add (UpdateDescription (new EnumTrans<ANALYSIS_LIST_ENUM>(){ Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Qs_HHV, Trans = LanguageManager.Instance.GetTranslation ("2816") }, rsm, aData));
				res.Add (UpdateDescription (new EnumTrans<ANALYSIS_LIST_ENUM>(){ Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Qt_HHV, Trans = LanguageManager.Instance.GetTranslation ("2817") }, rsm, aData));
				res.Add (UpdateDescription (new EnumTrans<ANALYSIS_LIST_ENUM>(){ Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Es_HHV, Trans = LanguageManager.Instance.GetTranslation ("2818") }, rsm, aData));					
				res.Add (UpdateDescription (new EnumTrans<ANALYSIS_LIST_ENUM>(){ Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Ec_HHV, Trans = LanguageManager.Instance.GetTranslation ("2819") }, rsm, aData));
				res.Add (UpdateDescription (new EnumTrans<ANALYSIS_LIST_ENUM>(){ Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Et_HHV, Trans = LanguageManager.Instance.GetTranslation ("2820") }, rsm, aData));
			} else {
				res.Add (UpdateDescription (new EnumTrans<ANALYSIS_LIST_ENUM>(){ Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Qs, Trans = LanguageManager.Instance.GetTranslation ("2712") }, rsm, aData));
				res.Add (UpdateDescription (new EnumTrans<ANALYSIS_LIST_ENUM>(){ Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Es, Trans = LanguageManager.Instance.GetTranslation ("2713") }, rsm, aData));					
				res.Add (UpdateDescription (new EnumTrans<ANALYSIS_LIST_ENUM>(){ Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Ec, Trans = LanguageManager.Instance.GetTranslation ("2714") }, rsm, aData));
				res.Add (UpdateDescription (new EnumTrans<ANALYSIS_LIST_ENUM>(){ Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Et, Trans = LanguageManager.Instance.GetTranslation ("2715") }, rsm, aData));
				res.Add (UpdateDescription (new EnumTrans<ANALYSIS_LIST_ENUM>(){ Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Qs_HHV, Trans = LanguageManager.Instance.GetTranslation ("2716") }, rsm, aData));
				res.Add (UpdateDescription (new EnumTrans<ANALYSIS_LIST_ENUM>(){ Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Qt_HHV, Trans = LanguageManager.Instance.GetTranslation ("2717") }, rsm, aData));
				res.Add (UpdateDescription (new EnumTrans<ANALYSIS_LIST_ENUM>(){ Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Es_HHV, Trans = LanguageManager.Instance.GetTranslation ("2718") }, rsm, aData));					
				res.Add (UpdateDescription (new EnumTrans<ANALYSIS_LIST_ENUM>(){ Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Ec_HHV, Trans = LanguageManager.Instance.GetTranslation ("2719") }, rsm, aData));
				res.Add (UpdateDescription (new EnumTrans<ANALYSIS_LIST_ENUM>(){ Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Et_HHV, Trans = LanguageManager.Instance.GetTranslation ("2720") }, rsm, aData));
			}
			// From Gas1 on, most entries belong to UpdateDescription's replacement group. Their
			// key here is overwritten by the label from rsm.GetLabel, so the key only matters for
			// entries outside that group.
			res.Add (UpdateDescription (new EnumTrans<ANALYSIS_LIST_ENUM>(){ Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas1, Trans = LanguageManager.Instance.GetTranslation ("2721") }, rsm, aData));
			res.Add (UpdateDescription (new EnumTrans<ANALYSIS_LIST_ENUM>(){ Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas2, Trans = LanguageManager.Instance.GetTranslation ("2722") }, rsm, aData));
			res.Add (UpdateDescription (new EnumTrans<ANALYSIS_LIST_ENUM>(){ Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas3, Trans = LanguageManager.Instance.GetTranslation ("2723") }, rsm, aData));
			res.Add (UpdateDescription (new EnumTrans<ANALYSIS_LIST_ENUM>(){ Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas4, Trans = LanguageManager.Instance.GetTranslation ("2724") }, rsm, aData));
			res.Add (UpdateDescription (new EnumTrans<ANALYSIS_LIST_ENUM>(){ Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas5, Trans = LanguageManager.Instance.GetTranslation ("2725") }, rsm, aData));
			res.Add (UpdateDescription (new EnumTrans<ANALYSIS_LIST_ENUM>(){ Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas6, Trans = LanguageManager.Instance.GetTranslation ("2726") }, rsm, aData));
			res.Add (UpdateDescription (new EnumTrans<ANALYSIS_LIST_ENUM>(){ Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas7, Trans = LanguageManager.Instance.GetTranslation ("2727") }, rsm, aData));
			res.Add (UpdateDescription (new EnumTrans<ANALYSIS_LIST_ENUM>(){ Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas8, Trans = LanguageManager.Instance.GetTranslation ("2728") }, rsm, aData));
			res.Add (UpdateDescription (new EnumTrans<ANALYSIS_LIST_ENUM>(){ Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas9, Trans = LanguageManager.Instance.GetTranslation ("2729") }, rsm, aData));
			// The three NDIR readings and NOx follow the nine gas slots, and all four are
			// relabelled through rsm.
			res.Add (UpdateDescription (new EnumTrans<ANALYSIS_LIST_ENUM>(){ Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_NDIR_CO2, Trans = LanguageManager.Instance.GetTranslation ("2730") }, rsm, aData));
			res.Add (UpdateDescription (new EnumTrans<ANALYSIS_LIST_ENUM>(){ Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_NDIR_CO, Trans = LanguageManager.Instance.GetTranslation ("2731") }, rsm, aData));
			res.Add (UpdateDescription (new EnumTrans<ANALYSIS_LIST_ENUM>(){ Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_NDIR_HC, Trans = LanguageManager.Instance.GetTranslation ("2732") }, rsm, aData));
			res.Add (UpdateDescription (new EnumTrans<ANALYSIS_LIST_ENUM>(){ Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_NOx, Trans = LanguageManager.Instance.GetTranslation ("2733") }, rsm, aData));
			// The reference-O2 variants follow the plain readings in the same slot order and are
			// relabelled too. Under onlyValid each passes only if its slot passes SensorEnabled
			// with true.
			res.Add (UpdateDescription (new EnumTrans<ANALYSIS_LIST_ENUM>(){ Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas1RefO2, Trans = LanguageManager.Instance.GetTranslation ("2734") }, rsm, aData));
			res.Add (UpdateDescription (new EnumTrans<ANALYSIS_LIST_ENUM>(){ Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas2RefO2, Trans = LanguageManager.Instance.GetTranslation ("2735") }, rsm, aData));
			res.Add (UpdateDescription (new EnumTrans<ANALYSIS_LIST_ENUM>(){ Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas3RefO2, Trans = LanguageManager.Instance.GetTranslation ("2736") }, rsm, aData));
			res.Add (UpdateDescription (new EnumTrans<ANALYSIS_LIST_ENUM>(){ Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas4RefO2, Trans = LanguageManager.Instance.GetTranslation ("2737") }, rsm, aData));
			res.Add (UpdateDescription (new EnumTrans<ANALYSIS_LIST_ENUM>(){ Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas5RefO2, Trans = LanguageManager.Instance.GetTranslation ("2738") }, rsm, aData));
			res.Add (UpdateDescription (new EnumTrans<ANALYSIS_LIST_ENUM>(){ Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas6RefO2, Trans = LanguageManager.Instance.GetTranslation ("2739") }, rsm, aData));
			res.Add (UpdateDescription (new EnumTrans<ANALYSIS_LIST_ENUM>(){ Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas7RefO2, Trans = LanguageManager.Instance.GetTranslation ("2740") }, rsm, aData));
			res.Add (UpdateDescription (new EnumTrans<ANALYSIS_LIST_ENUM>(){ Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas8RefO2, Trans = LanguageManager.Instance.GetTranslation ("2741") }, rsm, aData));
			res.Add (UpdateDescription (new EnumTrans<ANALYSIS_LIST_ENUM>(){ Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas9RefO2, Trans = LanguageManager.Instance.GetTranslation ("2742") }, rsm, aData));
			res.Add (UpdateDescription (new EnumTrans<ANALYSIS_LIST_ENUM>(){ Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_NDIR_CO2RefO2, Trans = LanguageManager.Instance.GetTranslation ("2743") }, rsm, aData));
			res.Add (UpdateDescription (new EnumTrans<ANALYSIS_LIST_ENUM>(){ Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_NDIR_CORefO2, Trans = LanguageManager.Instance.GetTranslation ("2744") }, rsm, aData));
			res.Add (UpdateDescription (new EnumTrans<ANALYSIS_LIST_ENUM>(){ Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_NDIR_HCRefO2, Trans = LanguageManager.Instance.GetTranslation ("2745") }, rsm, aData));
			res.Add (UpdateDescription (new EnumTrans<ANALYSIS_LIST_ENUM>(){ Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_NOxRefO2, Trans = LanguageManager.Instance.GetTranslation ("2746") }, rsm, aData));
			// Draft and Tsen are the ends of the inclusive Draft-to-Tsen range that IsValid
			// accepts without checks. With onlyValid they stay whatever the sensors are.
			res.Add (UpdateDescription (new EnumTrans<ANALYSIS_LIST_ENUM>(){ Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Draft, Trans = LanguageManager.Instance.GetTranslation ("2747") }, rsm, aData));
			res.Add (UpdateDescription (new EnumTrans<ANALYSIS_LIST_ENUM>(){ Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Tsen, Trans = LanguageManager.Instance.GetTranslation ("2760") }, rsm, aData));
			// COAUTO and its RefO2 variant are kept under onlyValid only when
			// aData.COHasMultipleSensors is true, and both get their label from rsm.
			res.Add (UpdateDescription (new EnumTrans<ANALYSIS_LIST_ENUM>(){ Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_COAUTO, Trans = LanguageManager.Instance.GetTranslation ("2761") }, rsm, aData));
			res.Add (UpdateDescription (new EnumTrans<ANALYSIS_LIST_ENUM>(){ Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_COAUTORefO2, Trans = LanguageManager.Instance.GetTranslation ("2762") }, rsm, aData));
			// FlowRate and Pamb are the ends of the other inclusive range that IsValid accepts
			// without any sensor check.
			res.Add (UpdateDescription (new EnumTrans<ANALYSIS_LIST_ENUM>(){ Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_FlowRate, Trans = LanguageManager.Instance.GetTranslation ("2763") }, rsm, aData));
			// ProcInf is left out under H2. Its key 1134 also labels the report list's PI entry.
			if(!H2) {
				res.Add (UpdateDescription (new EnumTrans<ANALYSIS_LIST_ENUM>(){ Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_ProcInf, Trans = LanguageManager.Instance.GetTranslation ("1134") }, rsm, aData));
			}
			res.Add (UpdateDescription (new EnumTrans<ANALYSIS_LIST_ENUM>(){ Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Pamb, Trans = LanguageManager.Instance.GetTranslation ("0482") }, rsm, aData));
			// NOx in ppm and its RefO2 variant are kept under onlyValid only when the NOx slot
			// passes SensorEnabled with true.
			res.Add (UpdateDescription (new EnumTrans<ANALYSIS_LIST_ENUM>(){ Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_NOx_ppm, Trans = LanguageManager.Instance.GetTranslation ("2764") }, rsm, aData));
			res.Add (UpdateDescription (new EnumTrans<ANALYSIS_LIST_ENUM>(){ Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_NOxRefO2_ppm, Trans = LanguageManager.Instance.GetTranslation ("2765") }, rsm, aData));
			// VPitot is named in IsValid's always-true test. No sensor or Pitot setting affects it
			// in this list, unlike the report list's Pitot entry.
			res.Add (UpdateDescription (new EnumTrans<ANALYSIS_LIST_ENUM>(){ Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_VPitot, Trans = LanguageManager.Instance.GetTranslation ("1152") }, rsm, aData));
			// Per-gas ppm readings come first, then their RefO2 ppm variants. Among the NDIR codes
			// only CO and HC have ppm entries.
			res.Add (UpdateDescription (new EnumTrans<ANALYSIS_LIST_ENUM>(){ Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas1_ppm, Trans = LanguageManager.Instance.GetTranslation ("2977") }, rsm, aData));
			res.Add (UpdateDescription (new EnumTrans<ANALYSIS_LIST_ENUM>(){ Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas2_ppm, Trans = LanguageManager.Instance.GetTranslation ("2978") }, rsm, aData));
			res.Add (UpdateDescription (new EnumTrans<ANALYSIS_LIST_ENUM>(){ Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas3_ppm, Trans = LanguageManager.Instance.GetTranslation ("2979") }, rsm, aData));
			res.Add (UpdateDescription (new EnumTrans<ANALYSIS_LIST_ENUM>(){ Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas4_ppm, Trans = LanguageManager.Instance.GetTranslation ("2980") }, rsm, aData));
			res.Add (UpdateDescription (new EnumTrans<ANALYSIS_LIST_ENUM>(){ Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas5_ppm, Trans = LanguageManager.Instance.GetTranslation ("2981") }, rsm, aData));
			res.Add (UpdateDescription (new EnumTrans<ANALYSIS_LIST_ENUM>(){ Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas6_ppm, Trans = LanguageManager.Instance.GetTranslation ("2982") }, rsm, aData));
			res.Add (UpdateDescription (new EnumTrans<ANALYSIS_LIST_ENUM>(){ Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas7_ppm, Trans = LanguageManager.Instance.GetTranslation ("2983") }, rsm, aData));
			res.Add (UpdateDescription (new EnumTrans<ANALYSIS_LIST_ENUM>(){ Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas8_ppm, Trans = LanguageManager.Instance.GetTranslation ("2984") }, rsm, aData));
			res.Add (UpdateDescription (new EnumTrans<ANALYSIS_LIST_ENUM>(){ Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas9_ppm, Trans = LanguageManager.Instance.GetTranslation ("2985") }, rsm, aData));
			res.Add (UpdateDescription (new EnumTrans<ANALYSIS_LIST_ENUM>(){ Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_NDIR_CO_ppm, Trans = LanguageManager.Instance.GetTranslation ("2986") }, rsm, aData));
			res.Add (UpdateDescription (new EnumTrans<ANALYSIS_LIST_ENUM>(){ Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_NDIR_HC_ppm, Trans = LanguageManager.Instance.GetTranslation ("2987") }, rsm, aData));
			res.Add (UpdateDescription (new EnumTrans<ANALYSIS_LIST_ENUM>(){ Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas1RefO2_ppm, Trans = LanguageManager.Instance.GetTranslation ("2988") }, rsm, aData));
			res.Add (UpdateDescription (new EnumTrans<ANALYSIS_LIST_ENUM>(){ Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas2RefO2_ppm, Trans = LanguageManager.Instance.GetTranslation ("2989") }, rsm, aData));
			res.Add (UpdateDescription (new EnumTrans<ANALYSIS_LIST_ENUM>(){ Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas3RefO2_ppm, Trans = LanguageManager.Instance.GetTranslation ("2990") }, rsm, aData));
			res.Add (UpdateDescription (new EnumTrans<ANALYSIS_LIST_ENUM>(){ Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas4RefO2_ppm, Trans = LanguageManager.Instance.GetTranslation ("2991") }, rsm, aData));
			res.Add (UpdateDescription (new EnumTrans<ANALYSIS_LIST_ENUM>(){ Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas5RefO2_ppm, Trans = LanguageManager.Instance.GetTranslation ("2992") }, rsm, aData));
			res.Add (UpdateDescription (new EnumTrans<ANALYSIS_LIST_ENUM>(){ Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas6RefO2_ppm, Trans = LanguageManager.Instance.GetTranslation ("2993") }, rsm, aData));
			res.Add (UpdateDescription (new EnumTrans<ANALYSIS_LIST_ENUM>(){ Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas7RefO2_ppm, Trans = LanguageManager.Instance.GetTranslation ("2994") }, rsm, aData));
			res.Add (UpdateDescription (new EnumTrans<ANALYSIS_LIST_ENUM>(){ Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas8RefO2_ppm, Trans = LanguageManager.Instance.GetTranslation ("2995") }, rsm, aData));
			res.Add (UpdateDescription (new EnumTrans<ANALYSIS_LIST_ENUM>(){ Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas9RefO2_ppm, Trans = LanguageManager.Instance.GetTranslation ("2996") }, rsm, aData));
			res.Add (UpdateDescription (new EnumTrans<ANALYSIS_LIST_ENUM>(){ Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_NDIR_CORefO2_ppm, Trans = LanguageManager.Instance.GetTranslation ("2997") }, rsm, aData));
			res.Add (UpdateDescription (new EnumTrans<ANALYSIS_LIST_ENUM>(){ Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_NDIR_HCRefO2_ppm, Trans = LanguageManager.Instance.GetTranslation ("2998") }, rsm, aData));
			// With onlyValid, CarbonContent depends only on aData.COTenorAvailable. It keeps its
			// translated label because UpdateDescription does not list it.
			res.Add (UpdateDescription (new EnumTrans<ANALYSIS_LIST_ENUM>(){ Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_CarbonContent, Trans = LanguageManager.Instance.GetTranslation ("2785") }, rsm, aData));
			// The two extra NDIR CO2 entries are validated against the NDIR CO2 slot. They are not
			// in UpdateDescription's group, so they keep the labels from keys 3034 and 3035.
			res.Add (UpdateDescription (new EnumTrans<ANALYSIS_LIST_ENUM>(){ Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_NDIR_CO2_1, Trans = LanguageManager.Instance.GetTranslation ("3034") }, rsm, aData));
			res.Add (UpdateDescription (new EnumTrans<ANALYSIS_LIST_ENUM>(){ Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_NDIR_CO2_2, Trans = LanguageManager.Instance.GetTranslation ("3035") }, rsm, aData));
   	        // Twelve mass-flow entries. Gas1 to Gas9 map to the nine gas slots, while Gas10, Gas11
   	        // and Gas12 are checked in IsValid against the NDIR CO2, CO and HC slots.
   	        res.Add (UpdateDescription (new EnumTrans<ANALYSIS_LIST_ENUM>(){ Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas1MassFlow, Trans = LanguageManager.Instance.GetTranslation ("3010") }, rsm, aData));
			res.Add (UpdateDescription (new EnumTrans<ANALYSIS_LIST_ENUM>(){ Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas2MassFlow, Trans = LanguageManager.Instance.GetTranslation ("3011") }, rsm, aData));
			res.Add (UpdateDescription (new EnumTrans<ANALYSIS_LIST_ENUM>(){ Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas3MassFlow, Trans = LanguageManager.Instance.GetTranslation ("3012") }, rsm, aData));
			res.Add (UpdateDescription (new EnumTrans<ANALYSIS_LIST_ENUM>(){ Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas4MassFlow, Trans = LanguageManager.Instance.GetTranslation ("3013") }, rsm, aData));
			res.Add (UpdateDescription (new EnumTrans<ANALYSIS_LIST_ENUM>(){ Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas5MassFlow, Trans = LanguageManager.Instance.GetTranslation ("3014") }, rsm, aData));
			res.Add (UpdateDescription (new EnumTrans<ANALYSIS_LIST_ENUM>(){ Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas6MassFlow, Trans = LanguageManager.Instance.GetTranslation ("3015") }, rsm, aData));
			res.Add (UpdateDescription (new EnumTrans<ANALYSIS_LIST_ENUM>(){ Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas7MassFlow, Trans = LanguageManager.Instance.GetTranslation ("3016") }, rsm, aData));
			res.Add (UpdateDescription (new EnumTrans<ANALYSIS_LIST_ENUM>(){ Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas8MassFlow, Trans = LanguageManager.Instance.GetTranslation ("3017") }, rsm, aData));
			res.Add (UpdateDescription (new EnumTrans<ANALYSIS_LIST_ENUM>(){ Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas9MassFlow, Trans = LanguageManager.Instance.GetTranslation ("3018") }, rsm, aData));
			res.Add (UpdateDescription (new EnumTrans<ANALYSIS_LIST_ENUM>(){ Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas10MassFlow, Trans = LanguageManager.Instance.GetTranslation ("3019") }, rsm, aData));
			res.Add (UpdateDescription (new EnumTrans<ANALYSIS_LIST_ENUM>(){ Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas11MassFlow, Trans = LanguageManager.Instance.GetTranslation ("3020") }, rsm, aData));
			res.Add (UpdateDescription (new EnumTrans<ANALYSIS_LIST_ENUM>(){ Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas12MassFlow, Trans = LanguageManager.Instance.GetTranslation ("3021") }, rsm, aData));
			// The volume-flow entries mirror the mass-flow ones, with the same slot mapping and
			// the same SensorEnabled call with false.
			res.Add (UpdateDescription (new EnumTrans<ANALYSIS_LIST_ENUM>(){ Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas1VolumeFlow, Trans = LanguageManager.Instance.GetTranslation ("3022") }, rsm, aData));
			res.Add (UpdateDescription (new EnumTrans<ANALYSIS_LIST_ENUM>(){ Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas2VolumeFlow, Trans = LanguageManager.Instance.GetTranslation ("3023") }, rsm, aData));
			res.Add (UpdateDescription (new EnumTrans<ANALYSIS_LIST_ENUM>(){ Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas3VolumeFlow, Trans = LanguageManager.Instance.GetTranslation ("3024") }, rsm, aData));
			res.Add (UpdateDescription (new EnumTrans<ANALYSIS_LIST_ENUM>(){ Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas4VolumeFlow, Trans = LanguageManager.Instance.GetTranslation ("3025") }, rsm, aData));
			res.Add (UpdateDescription (new EnumTrans<ANALYSIS_LIST_ENUM>(){ Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas5VolumeFlow, Trans = LanguageManager.Instance.GetTranslation ("3026") }, rsm, aData));
			res.Add (UpdateDescription (new EnumTrans<ANALYSIS_LIST_ENUM>(){ Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas6VolumeFlow, Trans = LanguageManager.Instance.GetTranslation ("3027") }, rsm, aData));
			res.Add (UpdateDescription (new EnumTrans<ANALYSIS_LIST_ENUM>(){ Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas7VolumeFlow, Trans = LanguageManager.Instance.GetTranslation ("3028") }, rsm, aData));
			res.Add (UpdateDescription (new EnumTrans<ANALYSIS_LIST_ENUM>(){ Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas8VolumeFlow, Trans = LanguageManager.Instance.GetTranslation ("3029") }, rsm, aData));
			res.Add (UpdateDescription (new EnumTrans<ANALYSIS_LIST_ENUM>(){ Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas9VolumeFlow, Trans = LanguageManager.Instance.GetTranslation ("3030") }, rsm, aData));
			res.Add (UpdateDescription (new EnumTrans<ANALYSIS_LIST_ENUM>(){ Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas10VolumeFlow, Trans = LanguageManager.Instance.GetTranslation ("3031") }, rsm, aData));
			res.Add (UpdateDescription (new EnumTrans<ANALYSIS_LIST_ENUM>(){ Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas11VolumeFlow, Trans = LanguageManager.Instance.GetTranslation ("3032") }, rsm, aData));
			res.Add (UpdateDescription (new EnumTrans<ANALYSIS_LIST_ENUM>(){ Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas12VolumeFlow, Trans = LanguageManager.Instance.GetTranslation ("3033") }, rsm, aData));
			// MAX and DUMMY close the list with the same key 0699, and UpdateDescription leaves
			// them alone. No IsValid test names them, so they survive onlyValid only if one of its
			// range tests happens to cover their values.
			res.Add (UpdateDescription (new EnumTrans<ANALYSIS_LIST_ENUM>(){ Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_MAX, Trans = LanguageManager.Instance.GetTranslation ("0699") }, rsm, aData));
			res.Add (UpdateDescription (new EnumTrans<ANALYSIS_LIST_ENUM>(){ Enum = ANALYSIS_LIST_ENUM.ANALYSIS_LIST_DUMMY, Trans = LanguageManager.Instance.GetTranslation ("0699") }, rsm, aData));
			// Where is lazy. IsValid runs only when the caller enumerates the result, so it sees
			// aData as it is then, and enumerating twice runs the checks twice. The cast inside
			// the lambda holds because every item added above is an EnumTrans<ANALYSIS_LIST_ENUM>.
			if (onlyValid)
				return res.Where (d => IsValid (showEmptyAnalysis, ((EnumTrans<ANALYSIS_LIST_ENUM>)d).Enum, aData));
			else
				return res;
		}

		/// <summary>
		/// Gets translated list of reports.
		/// </summary>
		/// <returns>The reports list translation.</returns>
		/// <param name="dealer">Dealer.</param>
		/// <param name="rsm">Rsm.</param>
		/// <param name="aData">A data.</param>
		/// <param name="onlyValid">If set to <c>true</c> only valid.</param>
		/// <param name="showEmptyAnalysis">If set to <c>true</c> show empty analysis.</param>
		public static IEnumerable<object> ReportsListTrans(DEALER_ENUM? dealer, K2ReportStringsManager rsm, AnalyzerData aData, bool onlyValid = false, bool showEmptyAnalysis = false, bool H2 = false)
		{
			// Same build pattern as AnalysisListTrans, over REPORT_LIST_ENUM. Shared entries use
			// the same translation keys, so an analysis entry and its report counterpart start
			// from the same label.
			var res = new List<object> ();		
			res.Add (UpdateDescription (new EnumTrans<REPORT_LIST_ENUM>(){ Enum = REPORT_LIST_ENUM.REPORT_LIST_EMPTY, Trans = LanguageManager.Instance.GetTranslation ("2700") }, rsm, aData));
			res.Add (UpdateDescription (new EnumTrans<REPORT_LIST_ENUM>(){ Enum = REPORT_LIST_ENUM.REPORT_LIST_GasO2, Trans = LanguageManager.Instance.GetTranslation ("2701") }, rsm, aData));
			res.Add (UpdateDescription (new EnumTrans<REPORT_LIST_ENUM>(){ Enum = REPORT_LIST_ENUM.REPORT_LIST_GasCO2, Trans = LanguageManager.Instance.GetTranslation ("2702") }, rsm, aData));
			res.Add (UpdateDescription (new EnumTrans<REPORT_LIST_ENUM>(){ Enum = REPORT_LIST_ENUM.REPORT_LIST_Lambda, Trans = LanguageManager.Instance.GetTranslation ("2703") }, rsm, aData));
			// The ExcAir label switches to key 1192 only for this dealer; a null dealer takes the
			// else branch.
			if (dealer == DEALER_ENUM.DEALER_GALRELIA_AMERICAS)
				res.Add (UpdateDescription (new EnumTrans<REPORT_LIST_ENUM>(){ Enum = REPORT_LIST_ENUM.REPORT_LIST_ExcAir, Trans = LanguageManager.Instance.GetTranslation ("1192") }, rsm, aData));
			else
				res.Add (UpdateDescription (new EnumTrans<REPORT_LIST_ENUM>(){ Enum = REPORT_LIST_ENUM.REPORT_LIST_ExcAir, Trans = LanguageManager.Instance.GetTranslation ("2704") }, rsm, aData));
			res.Add (UpdateDescription (new EnumTrans<REPORT_LIST_ENUM>(){ Enum = REPORT_LIST_ENUM.REPORT_LIST_Tflue, Trans = LanguageManager.Instance.GetTranslation ("2705") }, rsm, aData));
			res.Add (UpdateDescription (new EnumTrans<REPORT_LIST_ENUM>(){ Enum = REPORT_LIST_ENUM.REPORT_LIST_Tair, Trans = LanguageManager.Instance.GetTranslation ("2706") }, rsm, aData));
			// Taux is dropped under H2 here as well, although the report overload of IsValid lists
			// Taux among the codes that are always valid.
			if (!H2) {
				res.Add (UpdateDescription (new EnumTrans<REPORT_LIST_ENUM>(){ Enum = REPORT_LIST_ENUM.REPORT_LIST_Taux, Trans = LanguageManager.Instance.GetTranslation ("2707") }, rsm, aData));
			}
			res.Add (UpdateDescription (new EnumTrans<REPORT_LIST_ENUM>(){ Enum = REPORT_LIST_ENUM.REPORT_LIST_Tpeltier, Trans = LanguageManager.Instance.GetTranslation ("2708") }, rsm, aData));
			// Only Thead is gated in this block. Those on the next line is added even with H2 set,
			// while AnalysisListTrans leaves Those out too.
			if (!H2) {
				res.Add (UpdateDescription (new EnumTrans<REPORT_LIST_ENUM>(){ Enum = REPORT_LIST_ENUM.REPORT_LIST_Thead, Trans = LanguageManager.Instance.GetTranslation ("2709") }, rsm, aData));
			}
			res.Add (UpdateDescription (new EnumTrans<REPORT_LIST_ENUM>(){ Enum = REPORT_LIST_ENUM.REPORT_LIST_Those, Trans = LanguageManager.Instance.GetTranslation ("2710") }, rsm, aData));
			res.Add (UpdateDescription (new EnumTrans<REPORT_LIST_ENUM>(){ Enum = REPORT_LIST_ENUM.REPORT_LIST_dT, Trans = LanguageManager.Instance.GetTranslation ("2711") }, rsm, aData));
			// Same dealer split of keys 2812 to 2820 against 2712 to 2720 as in the analysis list;
			// the suffixes from UpdateDescription are added in both branches.
			if (dealer == DEALER_ENUM.DEALER_GALRELIA_AMERICAS) {
				res.Add (UpdateDescription (new EnumTrans<REPORT_LIST_ENUM>(){ Enum = REPORT_LIST_ENUM.REPORT_LIST_Qs, Trans = LanguageManager.Instance.GetTranslation ("2812") }, rsm, aData));
				res.Add (UpdateDescription (new EnumTrans<REPORT_LIST_ENUM>(){ Enum = REPORT_LIST_ENUM.REPORT_LIST_Es, Trans = LanguageManager.Instance.GetTranslation ("2813") }, rsm, aData));					
				res.Add (UpdateDescription (new EnumTrans<REPORT_LIST_ENUM>(){ Enum = REPORT_LIST_ENUM.REPORT_LIST_Ec, Trans = LanguageManager.Instance.GetTranslation ("2814") }, rsm, aData));
				res.Add (UpdateDescription (new EnumTrans<REPORT_LIST_ENUM>(){ Enum = REPORT_LIST_ENUM.REPORT_LIST_Et, Trans = LanguageManager.Instance.GetTranslation ("2815") }, rsm, aData));
				res.Add (UpdateDescription (new EnumTrans<REPORT_LIST_ENUM>(){ Enum = REPORT_LIST_ENUM.REPORT_LIST_Qs_HHV, Trans = LanguageManager.Instance.GetTranslation ("2816") }, rsm, aData));
				res.Add (UpdateDescription (new EnumTrans<REPORT_LIST_ENUM>(){ Enum = REPORT_LIST_ENUM.REPORT_LIST_Qt_HHV, Trans = LanguageManager.Instance.GetTranslation ("2817") }, rsm, aData));
				res.Add (UpdateDescription (new EnumTrans<REPORT_LIST_ENUM>(){ Enum = REPORT_LIST_ENUM.REPORT_LIST_Es_HHV, Trans = LanguageManager.Instance.GetTranslation ("2818") }, rsm, aData));					
				res.Add (UpdateDescription (new EnumTrans<REPORT_LIST_ENUM>(){ Enum = REPORT_LIST_ENUM.REPORT_LIST_Ec_HHV, Trans = LanguageManager.Instance.GetTranslation ("2819") }, rsm, aData));
				res.Add (UpdateDescription (new EnumTrans<REPORT_LIST_ENUM>(){ Enum = REPORT_LIST_ENUM.REPORT_LIST_Et_HHV, Trans = LanguageManager.Instance.GetTranslation ("2820") }, rsm, aData));
			} else {
				res.Add (UpdateDescription (new EnumTrans<REPORT_LIST_ENUM>(){ Enum = REPORT_LIST_ENUM.REPORT_LIST_Qs, Trans = LanguageManager.Instance.GetTranslation ("2712") }, rsm, aData));
				res.Add (UpdateDescription (new EnumTrans<REPORT_LIST_ENUM>(){ Enum = REPORT_LIST_ENUM.REPORT_LIST_Es, Trans = LanguageManager.Instance.GetTranslation ("2713") }, rsm, aData));					
				res.Add (UpdateDescription (new EnumTrans<REPORT_LIST_ENUM>(){ Enum = REPORT_LIST_ENUM.REPORT_LIST_Ec, Trans = LanguageManager.Instance.GetTranslation ("2714") }, rsm, aData));
				res.Add (UpdateDescription (new EnumTrans<REPORT_LIST_ENUM>(){ Enum = REPORT_LIST_ENUM.REPORT_LIST_Et, Trans = LanguageManager.Instance.GetTranslation ("2715") }, rsm, aData));
				res.Add (UpdateDescription (new EnumTrans<REPORT_LIST_ENUM>(){ Enum = REPORT_LIST_ENUM.REPORT_LIST_Qs_HHV, Trans = LanguageManager.Instance.GetTranslation ("2716") }, rsm, aData));
				res.Add (UpdateDescription (new EnumTrans<REPORT_LIST_ENUM>(){ Enum = REPORT_LIST_ENUM.REPORT_LIST_Qt_HHV, Trans = LanguageManager.Instance.GetTranslation ("2717") }, rsm, aData));
				res.Add (UpdateDescription (new EnumTrans<REPORT_LIST_ENUM>(){ Enum = REPORT_LIST_ENUM.REPORT_LIST_Es_HHV, Trans = LanguageManager.Instance.GetTranslation ("2718") }, rsm, aData));					
				res.Add (UpdateDescription (new EnumTrans<REPORT_LIST_ENUM>(){ Enum = REPORT_LIST_ENUM.REPORT_LIST_Ec_HHV, Trans = LanguageManager.Instance.GetTranslation ("2719") }, rsm, aData));
				res.Add (UpdateDescription (new EnumTrans<REPORT_LIST_ENUM>(){ Enum = REPORT_LIST_ENUM.REPORT_LIST_Et_HHV, Trans = LanguageManager.Instance.GetTranslation ("2720") }, rsm, aData));
			}
			// The gas readings and everything else in UpdateDescription's report group get their
			// label from rsm.GetLabel, using the report code itself.
			res.Add (UpdateDescription (new EnumTrans<REPORT_LIST_ENUM>(){ Enum = REPORT_LIST_ENUM.REPORT_LIST_Gas1, Trans = LanguageManager.Instance.GetTranslation ("2721") }, rsm, aData));
			res.Add (UpdateDescription (new EnumTrans<REPORT_LIST_ENUM>(){ Enum = REPORT_LIST_ENUM.REPORT_LIST_Gas2, Trans = LanguageManager.Instance.GetTranslation ("2722") }, rsm, aData));
			res.Add (UpdateDescription (new EnumTrans<REPORT_LIST_ENUM>(){ Enum = REPORT_LIST_ENUM.REPORT_LIST_Gas3, Trans = LanguageManager.Instance.GetTranslation ("2723") }, rsm, aData));
			res.Add (UpdateDescription (new EnumTrans<REPORT_LIST_ENUM>(){ Enum = REPORT_LIST_ENUM.REPORT_LIST_Gas4, Trans = LanguageManager.Instance.GetTranslation ("2724") }, rsm, aData));
			res.Add (UpdateDescription (new EnumTrans<REPORT_LIST_ENUM>(){ Enum = REPORT_LIST_ENUM.REPORT_LIST_Gas5, Trans = LanguageManager.Instance.GetTranslation ("2725") }, rsm, aData));
			res.Add (UpdateDescription (new EnumTrans<REPORT_LIST_ENUM>(){ Enum = REPORT_LIST_ENUM.REPORT_LIST_Gas6, Trans = LanguageManager.Instance.GetTranslation ("2726") }, rsm, aData));
			res.Add (UpdateDescription (new EnumTrans<REPORT_LIST_ENUM>(){ Enum = REPORT_LIST_ENUM.REPORT_LIST_Gas7, Trans = LanguageManager.Instance.GetTranslation ("2727") }, rsm, aData));
			res.Add (UpdateDescription (new EnumTrans<REPORT_LIST_ENUM>(){ Enum = REPORT_LIST_ENUM.REPORT_LIST_Gas8, Trans = LanguageManager.Instance.GetTranslation ("2728") }, rsm, aData));
			res.Add (UpdateDescription (new EnumTrans<REPORT_LIST_ENUM>(){ Enum = REPORT_LIST_ENUM.REPORT_LIST_Gas9, Trans = LanguageManager.Instance.GetTranslation ("2729") }, rsm, aData));
			res.Add (UpdateDescription (new EnumTrans<REPORT_LIST_ENUM>(){ Enum = REPORT_LIST_ENUM.REPORT_LIST_NDIR_CO2, Trans = LanguageManager.Instance.GetTranslation ("2730") }, rsm, aData));
			res.Add (UpdateDescription (new EnumTrans<REPORT_LIST_ENUM>(){ Enum = REPORT_LIST_ENUM.REPORT_LIST_NDIR_CO, Trans = LanguageManager.Instance.GetTranslation ("2731") }, rsm, aData));
			res.Add (UpdateDescription (new EnumTrans<REPORT_LIST_ENUM>(){ Enum = REPORT_LIST_ENUM.REPORT_LIST_NDIR_HC, Trans = LanguageManager.Instance.GetTranslation ("2732") }, rsm, aData));
			res.Add (UpdateDescription (new EnumTrans<REPORT_LIST_ENUM>(){ Enum = REPORT_LIST_ENUM.REPORT_LIST_NOx, Trans = LanguageManager.Instance.GetTranslation ("2733") }, rsm, aData));
			res.Add (UpdateDescription (new EnumTrans<REPORT_LIST_ENUM>(){ Enum = REPORT_LIST_ENUM.REPORT_LIST_Gas1RefO2, Trans = LanguageManager.Instance.GetTranslation ("2734") }, rsm, aData));
			res.Add (UpdateDescription (new EnumTrans<REPORT_LIST_ENUM>(){ Enum = REPORT_LIST_ENUM.REPORT_LIST_Gas2RefO2, Trans = LanguageManager.Instance.GetTranslation ("2735") }, rsm, aData));
			res.Add (UpdateDescription (new EnumTrans<REPORT_LIST_ENUM>(){ Enum = REPORT_LIST_ENUM.REPORT_LIST_Gas3RefO2, Trans = LanguageManager.Instance.GetTranslation ("2736") }, rsm, aData));
			res.Add (UpdateDescription (new EnumTrans<REPORT_LIST_ENUM>(){ Enum = REPORT_LIST_ENUM.REPORT_LIST_Gas4RefO2, Trans = LanguageManager.Instance.GetTranslation ("2737") }, rsm, aData));
			res.Add (UpdateDescription (new EnumTrans<REPORT_LIST_ENUM>(){ Enum = REPORT_LIST_ENUM.REPORT_LIST_Gas5RefO2, Trans = LanguageManager.Instance.GetTranslation ("2738") }, rsm, aData));
			res.Add (UpdateDescription (new EnumTrans<REPORT_LIST_ENUM>(){ Enum = REPORT_LIST_ENUM.REPORT_LIST_Gas6RefO2, Trans = LanguageManager.Instance.GetTranslation ("2739") }, rsm, aData));
			res.Add (UpdateDescription (new EnumTrans<REPORT_LIST_ENUM>(){ Enum = REPORT_LIST_ENUM.REPORT_LIST_Gas7RefO2, Trans = LanguageManager.Instance.GetTranslation ("2740") }, rsm, aData));
			res.Add (UpdateDescription (new EnumTrans<REPORT_LIST_ENUM>(){ Enum = REPORT_LIST_ENUM.REPORT_LIST_Gas8RefO2, Trans = LanguageManager.Instance.GetTranslation ("2741") }, rsm, aData));
			res.Add (UpdateDescription (new EnumTrans<REPORT_LIST_ENUM>(){ Enum = REPORT_LIST_ENUM.REPORT_LIST_Gas9RefO2, Trans = LanguageManager.Instance.GetTranslation ("2742") }, rsm, aData));
			res.Add (UpdateDescription (new EnumTrans<REPORT_LIST_ENUM>(){ Enum = REPORT_LIST_ENUM.REPORT_LIST_NDIR_CO2RefO2, Trans = LanguageManager.Instance.GetTranslation ("2743") }, rsm, aData));
			res.Add (UpdateDescription (new EnumTrans<REPORT_LIST_ENUM>(){ Enum = REPORT_LIST_ENUM.REPORT_LIST_NDIR_CORefO2, Trans = LanguageManager.Instance.GetTranslation ("2744") }, rsm, aData));
			res.Add (UpdateDescription (new EnumTrans<REPORT_LIST_ENUM>(){ Enum = REPORT_LIST_ENUM.REPORT_LIST_NDIR_HCRefO2, Trans = LanguageManager.Instance.GetTranslation ("2745") }, rsm, aData));
			res.Add (UpdateDescription (new EnumTrans<REPORT_LIST_ENUM>(){ Enum = REPORT_LIST_ENUM.REPORT_LIST_NOxRefO2, Trans = LanguageManager.Instance.GetTranslation ("2746") }, rsm, aData));
			res.Add (UpdateDescription (new EnumTrans<REPORT_LIST_ENUM>(){ Enum = REPORT_LIST_ENUM.REPORT_LIST_Draft, Trans = LanguageManager.Instance.GetTranslation ("2747") }, rsm, aData));
			// Smoke, COmax, Tflow, Pgas, Pitot, ThermalPower and I_ion exist only in the report
			// list. All of them except Pitot are always valid under onlyValid.
			res.Add (UpdateDescription (new EnumTrans<REPORT_LIST_ENUM>(){ Enum = REPORT_LIST_ENUM.REPORT_LIST_Smoke, Trans = LanguageManager.Instance.GetTranslation ("2748") }, rsm, aData));
			res.Add (UpdateDescription (new EnumTrans<REPORT_LIST_ENUM>(){ Enum = REPORT_LIST_ENUM.REPORT_LIST_COmax, Trans = LanguageManager.Instance.GetTranslation ("2749") }, rsm, aData));
			res.Add (UpdateDescription (new EnumTrans<REPORT_LIST_ENUM>(){ Enum = REPORT_LIST_ENUM.REPORT_LIST_Tflow, Trans = LanguageManager.Instance.GetTranslation ("2750") }, rsm, aData));
			res.Add (UpdateDescription (new EnumTrans<REPORT_LIST_ENUM>(){ Enum = REPORT_LIST_ENUM.REPORT_LIST_Pgas, Trans = LanguageManager.Instance.GetTranslation ("2751") }, rsm, aData));
			// Pitot is kept under onlyValid only when aData.Configuration2 exists and its Pitot
			// value is exactly 1.
			res.Add (UpdateDescription (new EnumTrans<REPORT_LIST_ENUM>(){ Enum = REPORT_LIST_ENUM.REPORT_LIST_Pitot, Trans = LanguageManager.Instance.GetTranslation ("2752") }, rsm, aData));
			res.Add (UpdateDescription (new EnumTrans<REPORT_LIST_ENUM>(){ Enum = REPORT_LIST_ENUM.REPORT_LIST_ThermalPower, Trans = LanguageManager.Instance.GetTranslation ("2753") }, rsm, aData));
			res.Add (UpdateDescription (new EnumTrans<REPORT_LIST_ENUM>(){ Enum = REPORT_LIST_ENUM.REPORT_LIST_I_ion, Trans = LanguageManager.Instance.GetTranslation ("2754") }, rsm, aData));
			res.Add (UpdateDescription (new EnumTrans<REPORT_LIST_ENUM>(){ Enum = REPORT_LIST_ENUM.REPORT_LIST_Tsen, Trans = LanguageManager.Instance.GetTranslation ("2760") }, rsm, aData));
			res.Add (UpdateDescription (new EnumTrans<REPORT_LIST_ENUM>(){ Enum = REPORT_LIST_ENUM.REPORT_LIST_COAUTO, Trans = LanguageManager.Instance.GetTranslation ("2761") }, rsm, aData));
			res.Add (UpdateDescription (new EnumTrans<REPORT_LIST_ENUM>(){ Enum = REPORT_LIST_ENUM.REPORT_LIST_COAUTORefO2, Trans = LanguageManager.Instance.GetTranslation ("2762") }, rsm, aData));
			res.Add (UpdateDescription (new EnumTrans<REPORT_LIST_ENUM>(){ Enum = REPORT_LIST_ENUM.REPORT_LIST_FlowRate, Trans = LanguageManager.Instance.GetTranslation ("2763") }, rsm, aData));
			// PI uses key 1134, like ProcInf, and is left out under H2; when present it is always
			// valid.
			if (!H2) {
				res.Add (UpdateDescription (new EnumTrans<REPORT_LIST_ENUM>(){ Enum = REPORT_LIST_ENUM.REPORT_LIST_PI, Trans = LanguageManager.Instance.GetTranslation ("1134") }, rsm, aData));
			}
			// P takes key 0482, the same key as Pamb in the analysis list, and is always valid.
			res.Add (UpdateDescription (new EnumTrans<REPORT_LIST_ENUM>(){ Enum = REPORT_LIST_ENUM.REPORT_LIST_P, Trans = LanguageManager.Instance.GetTranslation ("0482") }, rsm, aData));
			res.Add (UpdateDescription (new EnumTrans<REPORT_LIST_ENUM>(){ Enum = REPORT_LIST_ENUM.REPORT_LIST_NOx_ppm, Trans = LanguageManager.Instance.GetTranslation ("2764") }, rsm, aData));
			res.Add (UpdateDescription (new EnumTrans<REPORT_LIST_ENUM>(){ Enum = REPORT_LIST_ENUM.REPORT_LIST_NOxRefO2_ppm, Trans = LanguageManager.Instance.GetTranslation ("2765") }, rsm, aData));
			res.Add (UpdateDescription (new EnumTrans<REPORT_LIST_ENUM>(){ Enum = REPORT_LIST_ENUM.REPORT_LIST_Gas1_ppm, Trans = LanguageManager.Instance.GetTranslation ("2977") }, rsm, aData));
			res.Add (UpdateDescription (new EnumTrans<REPORT_LIST_ENUM>(){ Enum = REPORT_LIST_ENUM.REPORT_LIST_Gas2_ppm, Trans = LanguageManager.Instance.GetTranslation ("2978") }, rsm, aData));
			res.Add (UpdateDescription (new EnumTrans<REPORT_LIST_ENUM>(){ Enum = REPORT_LIST_ENUM.REPORT_LIST_Gas3_ppm, Trans = LanguageManager.Instance.GetTranslation ("2979") }, rsm, aData));
			res.Add (UpdateDescription (new EnumTrans<REPORT_LIST_ENUM>(){ Enum = REPORT_LIST_ENUM.REPORT_LIST_Gas4_ppm, Trans = LanguageManager.Instance.GetTranslation ("2980") }, rsm, aData));
			res.Add (UpdateDescription (new EnumTrans<REPORT_LIST_ENUM>(){ Enum = REPORT_LIST_ENUM.REPORT_LIST_Gas5_ppm, Trans = LanguageManager.Instance.GetTranslation ("2981") }, rsm, aData));
			res.Add (UpdateDescription (new EnumTrans<REPORT_LIST_ENUM>(){ Enum = REPORT_LIST_ENUM.REPORT_LIST_Gas6_ppm, Trans = LanguageManager.Instance.GetTranslation ("2982") }, rsm, aData));
			res.Add (UpdateDescription (new EnumTrans<REPORT_LIST_ENUM>(){ Enum = REPORT_LIST_ENUM.REPORT_LIST_Gas7_ppm, Trans = LanguageManager.Instance.GetTranslation ("2983") }, rsm, aData));
			res.Add (UpdateDescription (new EnumTrans<REPORT_LIST_ENUM>(){ Enum = REPORT_LIST_ENUM.REPORT_LIST_Gas8_ppm, Trans = LanguageManager.Instance.GetTranslation ("2984") }, rsm, aData));
			res.Add (UpdateDescription (new EnumTrans<REPORT_LIST_ENUM>(){ Enum = REPORT_LIST_ENUM.REPORT_LIST_Gas9_ppm, Trans = LanguageManager.Instance.GetTranslation ("2985") }, rsm, aData));
			res.Add (UpdateDescription (new EnumTrans<REPORT_LIST_ENUM>(){ Enum = REPORT_LIST_ENUM.REPORT_LIST_NDIR_CO_ppm, Trans = LanguageManager.Instance.GetTranslation ("2986") }, rsm, aData));
			res.Add (UpdateDescription (new EnumTrans<REPORT_LIST_ENUM>(){ Enum = REPORT_LIST_ENUM.REPORT_LIST_NDIR_HC_ppm, Trans = LanguageManager.Instance.GetTranslation ("2987") }, rsm, aData));
			res.Add (UpdateDescription (new EnumTrans<REPORT_LIST_ENUM>(){ Enum = REPORT_LIST_ENUM.REPORT_LIST_Gas1RefO2_ppm, Trans = LanguageManager.Instance.GetTranslation ("2988") }, rsm, aData));
			res.Add (UpdateDescription (new EnumTrans<REPORT_LIST_ENUM>(){ Enum = REPORT_LIST_ENUM.REPORT_LIST_Gas2RefO2_ppm, Trans = LanguageManager.Instance.GetTranslation ("2989") }, rsm, aData));
			res.Add (UpdateDescription (new EnumTrans<REPORT_LIST_ENUM>(){ Enum = REPORT_LIST_ENUM.REPORT_LIST_Gas3RefO2_ppm, Trans = LanguageManager.Instance.GetTranslation ("2990") }, rsm, aData));
			res.Add (UpdateDescription (new EnumTrans<REPORT_LIST_ENUM>(){ Enum = REPORT_LIST_ENUM.REPORT_LIST_Gas4RefO2_ppm, Trans = LanguageManager.Instance.GetTranslation ("2991") }, rsm, aData));
			res.Add (UpdateDescription (new EnumTrans<REPORT_LIST_ENUM>(){ Enum = REPORT_LIST_ENUM.REPORT_LIST_Gas5RefO2_ppm, Trans = LanguageManager.Instance.GetTranslation ("2992") }, rsm, aData));
			res.Add (UpdateDescription (new EnumTrans<REPORT_LIST_ENUM>(){ Enum = REPORT_LIST_ENUM.REPORT_LIST_Gas6RefO2_ppm, Trans = LanguageManager.Instance.GetTranslation ("2993") }, rsm, aData));
			res.Add (UpdateDescription (new EnumTrans<REPORT_LIST_ENUM>(){ Enum = REPORT_LIST_ENUM.REPORT_LIST_Gas7RefO2_ppm, Trans = LanguageManager.Instance.GetTranslation ("2994") }, rsm, aData));
			res.Add (UpdateDescription (new EnumTrans<REPORT_LIST_ENUM>(){ Enum = REPORT_LIST_ENUM.REPORT_LIST_Gas8RefO2_ppm, Trans = LanguageManager.Instance.GetTranslation ("2995") }, rsm, aData));
			res.Add (UpdateDescription (new EnumTrans<REPORT_LIST_ENUM>(){ Enum = REPORT_LIST_ENUM.REPORT_LIST_Gas9RefO2_ppm, Trans = LanguageManager.Instance.GetTranslation ("2996") }, rsm, aData));
			res.Add (UpdateDescription (new EnumTrans<REPORT_LIST_ENUM>(){ Enum = REPORT_LIST_ENUM.REPORT_LIST_NDIR_CORefO2_ppm, Trans = LanguageManager.Instance.GetTranslation ("2997") }, rsm, aData));
			res.Add (UpdateDescription (new EnumTrans<REPORT_LIST_ENUM>(){ Enum = REPORT_LIST_ENUM.REPORT_LIST_NDIR_HCRefO2_ppm, Trans = LanguageManager.Instance.GetTranslation ("2998") }, rsm, aData));
			// Carbon_Content shares key 2785 with CarbonContent and is filtered by the same
			// COTenorAvailable test.
			res.Add (UpdateDescription (new EnumTrans<REPORT_LIST_ENUM>(){ Enum = REPORT_LIST_ENUM.REPORT_LIST_Carbon_Content, Trans = LanguageManager.Instance.GetTranslation ("2785") }, rsm, aData));
			res.Add (UpdateDescription (new EnumTrans<REPORT_LIST_ENUM>(){ Enum = REPORT_LIST_ENUM.REPORT_LIST_NDIR_CO2_1, Trans = LanguageManager.Instance.GetTranslation ("3034") }, rsm, aData));
			res.Add (UpdateDescription (new EnumTrans<REPORT_LIST_ENUM>(){ Enum = REPORT_LIST_ENUM.REPORT_LIST_NDIR_CO2_2, Trans = LanguageManager.Instance.GetTranslation ("3035") }, rsm, aData));
			res.Add (UpdateDescription (new EnumTrans<REPORT_LIST_ENUM>(){ Enum = REPORT_LIST_ENUM.REPORT_LIST_MassFlow_Gas1, Trans = LanguageManager.Instance.GetTranslation ("3010") }, rsm, aData));
			res.Add (UpdateDescription (new EnumTrans<REPORT_LIST_ENUM>(){ Enum = REPORT_LIST_ENUM.REPORT_LIST_MassFlow_Gas2, Trans = LanguageManager.Instance.GetTranslation ("3011") }, rsm, aData));
			res.Add (UpdateDescription (new EnumTrans<REPORT_LIST_ENUM>(){ Enum = REPORT_LIST_ENUM.REPORT_LIST_MassFlow_Gas3, Trans = LanguageManager.Instance.GetTranslation ("3012") }, rsm, aData));
			res.Add (UpdateDescription (new EnumTrans<REPORT_LIST_ENUM>(){ Enum = REPORT_LIST_ENUM.REPORT_LIST_MassFlow_Gas4, Trans = LanguageManager.Instance.GetTranslation ("3013") }, rsm, aData));
			res.Add (UpdateDescription (new EnumTrans<REPORT_LIST_ENUM>(){ Enum = REPORT_LIST_ENUM.REPORT_LIST_MassFlow_Gas5, Trans = LanguageManager.Instance.GetTranslation ("3014") }, rsm, aData));
			res.Add (UpdateDescription (new EnumTrans<REPORT_LIST_ENUM>(){ Enum = REPORT_LIST_ENUM.REPORT_LIST_MassFlow_Gas6, Trans = LanguageManager.Instance.GetTranslation ("3015") }, rsm, aData));
			res.Add (UpdateDescription (new EnumTrans<REPORT_LIST_ENUM>(){ Enum = REPORT_LIST_ENUM.REPORT_LIST_MassFlow_Gas7, Trans = LanguageManager.Instance.GetTranslation ("3016") }, rsm, aData));
			res.Add (UpdateDescription (new EnumTrans<REPORT_LIST_ENUM>(){ Enum = REPORT_LIST_ENUM.REPORT_LIST_MassFlow_Gas8, Trans = LanguageManager.Instance.GetTranslation ("3017") }, rsm, aData));
			res.Add (UpdateDescription (new EnumTrans<REPORT_LIST_ENUM>(){ Enum = REPORT_LIST_ENUM.REPORT_LIST_MassFlow_Gas9, Trans = LanguageManager.Instance.GetTranslation ("3018") }, rsm, aData));
			// The NDIR mass flows reuse keys 3019 to 3021, which label the Gas10 to Gas12 mass
			// flows in the analysis list. UpdateDescription replaces these labels through rsm
			// anyway.
			res.Add (UpdateDescription (new EnumTrans<REPORT_LIST_ENUM>(){ Enum = REPORT_LIST_ENUM.REPORT_LIST_MassFlow_NDIR_CO2, Trans = LanguageManager.Instance.GetTranslation ("3019") }, rsm, aData));
			res.Add (UpdateDescription (new EnumTrans<REPORT_LIST_ENUM>(){ Enum = REPORT_LIST_ENUM.REPORT_LIST_MassFlow_NDIR_CO, Trans = LanguageManager.Instance.GetTranslation ("3020") }, rsm, aData));
			res.Add (UpdateDescription (new EnumTrans<REPORT_LIST_ENUM>(){ Enum = REPORT_LIST_ENUM.REPORT_LIST_MassFlow_NDIR_HC, Trans = LanguageManager.Instance.GetTranslation ("3021") }, rsm, aData));
			res.Add (UpdateDescription (new EnumTrans<REPORT_LIST_ENUM>(){ Enum = REPORT_LIST_ENUM.REPORT_LIST_VolumeFlow_Gas1, Trans = LanguageManager.Instance.GetTranslation ("3022") }, rsm, aData));
			res.Add (UpdateDescription (new EnumTrans<REPORT_LIST_ENUM>(){ Enum = REPORT_LIST_ENUM.REPORT_LIST_VolumeFlow_Gas2, Trans = LanguageManager.Instance.GetTranslation ("3023") }, rsm, aData));
			res.Add (UpdateDescription (new EnumTrans<REPORT_LIST_ENUM>(){ Enum = REPORT_LIST_ENUM.REPORT_LIST_VolumeFlow_Gas3, Trans = LanguageManager.Instance.GetTranslation ("3024") }, rsm, aData));
			res.Add (UpdateDescription (new EnumTrans<REPORT_LIST_ENUM>(){ Enum = REPORT_LIST_ENUM.REPORT_LIST_VolumeFlow_Gas4, Trans = LanguageManager.Instance.GetTranslation ("3025") }, rsm, aData));
			res.Add (UpdateDescription (new EnumTrans<REPORT_LIST_ENUM>(){ Enum = REPORT_LIST_ENUM.REPORT_LIST_VolumeFlow_Gas5, Trans = LanguageManager.Instance.GetTranslation ("3026") }, rsm, aData));
			res.Add (UpdateDescription (new EnumTrans<REPORT_LIST_ENUM>(){ Enum = REPORT_LIST_ENUM.REPORT_LIST_VolumeFlow_Gas6, Trans = LanguageManager.Instance.GetTranslation ("3027") }, rsm, aData));
			res.Add (UpdateDescription (new EnumTrans<REPORT_LIST_ENUM>(){ Enum = REPORT_LIST_ENUM.REPORT_LIST_VolumeFlow_Gas7, Trans = LanguageManager.Instance.GetTranslation ("3028") }, rsm, aData));
			res.Add (UpdateDescription (new EnumTrans<REPORT_LIST_ENUM>(){ Enum = REPORT_LIST_ENUM.REPORT_LIST_VolumeFlow_Gas8, Trans = LanguageManager.Instance.GetTranslation ("3029") }, rsm, aData));
			res.Add (UpdateDescription (new EnumTrans<REPORT_LIST_ENUM>(){ Enum = REPORT_LIST_ENUM.REPORT_LIST_VolumeFlow_Gas9, Trans = LanguageManager.Instance.GetTranslation ("3030") }, rsm, aData));
			// The NDIR volume flows likewise reuse keys 3031 to 3033, and their labels are also
			// replaced through rsm.
			res.Add (UpdateDescription (new EnumTrans<REPORT_LIST_ENUM>(){ Enum = REPORT_LIST_ENUM.REPORT_LIST_VolumeFlow_NDIR_CO2, Trans = LanguageManager.Instance.GetTranslation ("3031") }, rsm, aData));
			res.Add (UpdateDescription (new EnumTrans<REPORT_LIST_ENUM>(){ Enum = REPORT_LIST_ENUM.REPORT_LIST_VolumeFlow_NDIR_CO, Trans = LanguageManager.Instance.GetTranslation ("3032") }, rsm, aData));
			res.Add (UpdateDescription (new EnumTrans<REPORT_LIST_ENUM>(){ Enum = REPORT_LIST_ENUM.REPORT_LIST_VolumeFlow_NDIR_HC, Trans = LanguageManager.Instance.GetTranslation ("3033") }, rsm, aData));
			// MAX and DUMMY share key 0699, and neither survives onlyValid. MAX fails the
			// at-or-above-MAX test, and DUMMY, named in no case, ends in the default branch even
			// if it lies below MAX.
			res.Add (UpdateDescription (new EnumTrans<REPORT_LIST_ENUM>(){ Enum = REPORT_LIST_ENUM.REPORT_LIST_MAX, Trans = LanguageManager.Instance.GetTranslation ("0699") }, rsm, aData));
			res.Add (UpdateDescription (new EnumTrans<REPORT_LIST_ENUM>(){ Enum = REPORT_LIST_ENUM.REPORT_LIST_DUMMY, Trans = LanguageManager.Instance.GetTranslation ("0699") }, rsm, aData));
			// Lazy filtering, as in AnalysisListTrans. The report overload of IsValid is chosen
			// because the lambda casts each item to EnumTrans<REPORT_LIST_ENUM>.
			if (onlyValid)
				return res.Where (d => IsValid (showEmptyAnalysis, ((EnumTrans<REPORT_LIST_ENUM>)d).Enum, aData));
			else
				return res;
		}

		/// <summary>
		/// Adjusts one analysis entry's label and returns the entry, so callers can wrap the call
		/// around the initializer inside res.Add. Codes not named in any case fall through the
		/// switch with their label unchanged.
		/// </summary>
		private static EnumTrans<ANALYSIS_LIST_ENUM> UpdateDescription(EnumTrans<ANALYSIS_LIST_ENUM> et, K2ReportStringsManager rsm, AnalyzerData aData) {
			switch (et.Enum) {
				case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Qs :
				case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Es :
				case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Ec :
				case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Et :
					// The plain heat and efficiency codes get the text of key 2821 appended in
					// parentheses. For example, a base label L and suffix text S give "L (S)".
					et.Trans = et.Trans + " (" + LanguageManager.Instance.GetTranslation ("2821") + ")";
					break;
				case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Qs_HHV :
				case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Qt_HHV :
				case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Es_HHV :
				case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Ec_HHV :
				case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Et_HHV :
					// The HHV variants get the text of key 2822 in parentheses instead. That
					// suffix is what tells the two families of otherwise parallel entries apart in
					// the built list.
					et.Trans = et.Trans + " (" + LanguageManager.Instance.GetTranslation ("2822") + ")";
					break;
				// For every gas, NDIR, NOx, ppm, RefO2 and flow code in this group, the translated
				// label is discarded and replaced by the one rsm builds.
				case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas1 :
				case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas2 :
				case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas3 :
				case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas4 :
				case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas5 :
				case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas6 :
				case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas7 :
				case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas8 :
				case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas9 :
				case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_NDIR_CO2 :
				case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_NDIR_CO :
				case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_NDIR_HC :
				case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_NOx :
				case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas1RefO2 :
				case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas2RefO2 :
				case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas3RefO2 :
				case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas4RefO2 :
				case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas5RefO2 :
				case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas6RefO2 :
				case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas7RefO2 :
				case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas8RefO2 :
				case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas9RefO2 :
				case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_NDIR_CO2RefO2 :
				case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_NDIR_CORefO2 :
				case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_NDIR_HCRefO2 :
				case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_NOxRefO2 :
				case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_NOx_ppm :
				case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_NOxRefO2_ppm :
				case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas1_ppm :
				case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas2_ppm :
				case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas3_ppm :
				case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas4_ppm :
				case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas5_ppm :
				case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas6_ppm :
				case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas7_ppm :
				case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas8_ppm :
				case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas9_ppm :
				case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_NDIR_CO_ppm :
				case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_NDIR_HC_ppm :
				case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas1RefO2_ppm :
				case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas2RefO2_ppm :
				case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas3RefO2_ppm :
				case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas4RefO2_ppm :
				case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas5RefO2_ppm :
				case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas6RefO2_ppm :
				case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas7RefO2_ppm :
				case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas8RefO2_ppm :
				case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas9RefO2_ppm :
				case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_NDIR_CORefO2_ppm :
				case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_NDIR_HCRefO2_ppm :
				// Gas10 to Gas12 flows appear only in this analysis group. Analysis2Report decides
				// which report code, and so which label, each of them gets.
				case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas1MassFlow :
 				case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas2MassFlow :
				case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas3MassFlow :
				case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas4MassFlow :
				case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas5MassFlow :
				case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas6MassFlow :
				case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas7MassFlow :
				case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas8MassFlow :
				case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas9MassFlow :
				case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas10MassFlow :
				case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas11MassFlow :
				case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas12MassFlow :
				case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas1VolumeFlow :
 				case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas2VolumeFlow :
				case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas3VolumeFlow :
				case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas4VolumeFlow :
				case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas5VolumeFlow :
				case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas6VolumeFlow :
				case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas7VolumeFlow :
				case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas8VolumeFlow :
				case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas9VolumeFlow :
				case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas10VolumeFlow :
				case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas11VolumeFlow :
				case ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas12VolumeFlow :
					// The analysis code is first mapped to a report code by Analysis2Report and
					// then narrowed to a byte for GetLabel. The label also depends on
					// aData.Configuration5 and aData.Sensors, so it follows the current sensor
					// setup; the last two arguments are passed as null.
					et.Trans = rsm.GetLabel ((byte)(K2DataStructsFunctions.Analysis2Report (et.Enum)), aData.Configuration5, aData.Sensors, null, null);
					break;
			}
			// The same entry is returned after the edit, whether or not a case matched.
			return et;
		}

		/// <summary>
		/// Report counterpart of the method above, with the same three groups and the same suffix
		/// keys, but with no mapping step before GetLabel.
		/// </summary>
		private static EnumTrans<REPORT_LIST_ENUM> UpdateDescription(EnumTrans<REPORT_LIST_ENUM> et, K2ReportStringsManager rsm, AnalyzerData aData) {
			switch (et.Enum) {
				case REPORT_LIST_ENUM.REPORT_LIST_Qs :
				case REPORT_LIST_ENUM.REPORT_LIST_Es :
				case REPORT_LIST_ENUM.REPORT_LIST_Ec :
				case REPORT_LIST_ENUM.REPORT_LIST_Et :
					// The key 2821 suffix goes on the plain heat and efficiency report codes.
					et.Trans = et.Trans + " (" + LanguageManager.Instance.GetTranslation ("2821") + ")";
					break;
				case REPORT_LIST_ENUM.REPORT_LIST_Qs_HHV :
				case REPORT_LIST_ENUM.REPORT_LIST_Qt_HHV :
				case REPORT_LIST_ENUM.REPORT_LIST_Es_HHV :
				case REPORT_LIST_ENUM.REPORT_LIST_Ec_HHV :
				case REPORT_LIST_ENUM.REPORT_LIST_Et_HHV :
					// The key 2822 suffix goes on the HHV report codes.
					et.Trans = et.Trans + " (" + LanguageManager.Instance.GetTranslation ("2822") + ")";
					break;
				// This replacement group holds the NDIR mass and volume flow codes where the
				// analysis overload has the Gas10 to Gas12 flows.
				case REPORT_LIST_ENUM.REPORT_LIST_Gas1 :
				case REPORT_LIST_ENUM.REPORT_LIST_Gas2 :
				case REPORT_LIST_ENUM.REPORT_LIST_Gas3 :
				case REPORT_LIST_ENUM.REPORT_LIST_Gas4 :
				case REPORT_LIST_ENUM.REPORT_LIST_Gas5 :
				case REPORT_LIST_ENUM.REPORT_LIST_Gas6 :
				case REPORT_LIST_ENUM.REPORT_LIST_Gas7 :
				case REPORT_LIST_ENUM.REPORT_LIST_Gas8 :
				case REPORT_LIST_ENUM.REPORT_LIST_Gas9 :
				case REPORT_LIST_ENUM.REPORT_LIST_NDIR_CO2 :
				case REPORT_LIST_ENUM.REPORT_LIST_NDIR_CO :
				case REPORT_LIST_ENUM.REPORT_LIST_NDIR_HC :
				case REPORT_LIST_ENUM.REPORT_LIST_NOx :
				case REPORT_LIST_ENUM.REPORT_LIST_Gas1RefO2 :
				case REPORT_LIST_ENUM.REPORT_LIST_Gas2RefO2 :
				case REPORT_LIST_ENUM.REPORT_LIST_Gas3RefO2 :
				case REPORT_LIST_ENUM.REPORT_LIST_Gas4RefO2 :
				case REPORT_LIST_ENUM.REPORT_LIST_Gas5RefO2 :
				case REPORT_LIST_ENUM.REPORT_LIST_Gas6RefO2 :
				case REPORT_LIST_ENUM.REPORT_LIST_Gas7RefO2 :
				case REPORT_LIST_ENUM.REPORT_LIST_Gas8RefO2 :
				case REPORT_LIST_ENUM.REPORT_LIST_Gas9RefO2 :
				case REPORT_LIST_ENUM.REPORT_LIST_NDIR_CO2RefO2 :
				case REPORT_LIST_ENUM.REPORT_LIST_NDIR_CORefO2 :
				case REPORT_LIST_ENUM.REPORT_LIST_NDIR_HCRefO2 :
				case REPORT_LIST_ENUM.REPORT_LIST_NOxRefO2 :
				case REPORT_LIST_ENUM.REPORT_LIST_NOx_ppm :
				case REPORT_LIST_ENUM.REPORT_LIST_NOxRefO2_ppm :
				case REPORT_LIST_ENUM.REPORT_LIST_Gas1_ppm :
				case REPORT_LIST_ENUM.REPORT_LIST_Gas2_ppm :
				case REPORT_LIST_ENUM.REPORT_LIST_Gas3_ppm :
				case REPORT_LIST_ENUM.REPORT_LIST_Gas4_ppm :
				case REPORT_LIST_ENUM.REPORT_LIST_Gas5_ppm :
				case REPORT_LIST_ENUM.REPORT_LIST_Gas6_ppm :
				case REPORT_LIST_ENUM.REPORT_LIST_Gas7_ppm :
				case REPORT_LIST_ENUM.REPORT_LIST_Gas8_ppm :
				case REPORT_LIST_ENUM.REPORT_LIST_Gas9_ppm :
				case REPORT_LIST_ENUM.REPORT_LIST_NDIR_CO_ppm :
				case REPORT_LIST_ENUM.REPORT_LIST_NDIR_HC_ppm :
				case REPORT_LIST_ENUM.REPORT_LIST_Gas1RefO2_ppm :
				case REPORT_LIST_ENUM.REPORT_LIST_Gas2RefO2_ppm :
				case REPORT_LIST_ENUM.REPORT_LIST_Gas3RefO2_ppm :
				case REPORT_LIST_ENUM.REPORT_LIST_Gas4RefO2_ppm :
				case REPORT_LIST_ENUM.REPORT_LIST_Gas5RefO2_ppm :
				case REPORT_LIST_ENUM.REPORT_LIST_Gas6RefO2_ppm :
				case REPORT_LIST_ENUM.REPORT_LIST_Gas7RefO2_ppm :
				case REPORT_LIST_ENUM.REPORT_LIST_Gas8RefO2_ppm :
				case REPORT_LIST_ENUM.REPORT_LIST_Gas9RefO2_ppm :
				case REPORT_LIST_ENUM.REPORT_LIST_NDIR_CORefO2_ppm :
				case REPORT_LIST_ENUM.REPORT_LIST_NDIR_HCRefO2_ppm :
				case REPORT_LIST_ENUM.REPORT_LIST_MassFlow_Gas1 :
 				case REPORT_LIST_ENUM.REPORT_LIST_MassFlow_Gas2 :
				case REPORT_LIST_ENUM.REPORT_LIST_MassFlow_Gas3 :
				case REPORT_LIST_ENUM.REPORT_LIST_MassFlow_Gas4 :
				case REPORT_LIST_ENUM.REPORT_LIST_MassFlow_Gas5 :
				case REPORT_LIST_ENUM.REPORT_LIST_MassFlow_Gas6 :
				case REPORT_LIST_ENUM.REPORT_LIST_MassFlow_Gas7 :
				case REPORT_LIST_ENUM.REPORT_LIST_MassFlow_Gas8 :
				case REPORT_LIST_ENUM.REPORT_LIST_MassFlow_Gas9 :
				case REPORT_LIST_ENUM.REPORT_LIST_MassFlow_NDIR_CO2 :
				case REPORT_LIST_ENUM.REPORT_LIST_MassFlow_NDIR_CO :
				case REPORT_LIST_ENUM.REPORT_LIST_MassFlow_NDIR_HC :
				case REPORT_LIST_ENUM.REPORT_LIST_VolumeFlow_Gas1 :
 				case REPORT_LIST_ENUM.REPORT_LIST_VolumeFlow_Gas2 :
				case REPORT_LIST_ENUM.REPORT_LIST_VolumeFlow_Gas3 :
				case REPORT_LIST_ENUM.REPORT_LIST_VolumeFlow_Gas4 :
				case REPORT_LIST_ENUM.REPORT_LIST_VolumeFlow_Gas5 :
				case REPORT_LIST_ENUM.REPORT_LIST_VolumeFlow_Gas6 :
				case REPORT_LIST_ENUM.REPORT_LIST_VolumeFlow_Gas7 :
				case REPORT_LIST_ENUM.REPORT_LIST_VolumeFlow_Gas8 :
				case REPORT_LIST_ENUM.REPORT_LIST_VolumeFlow_Gas9 :
				case REPORT_LIST_ENUM.REPORT_LIST_VolumeFlow_NDIR_CO2 :
				case REPORT_LIST_ENUM.REPORT_LIST_VolumeFlow_NDIR_CO :
				case REPORT_LIST_ENUM.REPORT_LIST_VolumeFlow_NDIR_HC :
					// The report code is cast to a byte directly, because it is already the kind
					// of code GetLabel receives in the analysis overload after mapping.
					et.Trans = rsm.GetLabel ((byte)et.Enum, aData.Configuration5, aData.Sensors, null, null);
					break;
			}
			return et;
		}
		
		/// <summary>
		/// Determines whether the specified analysis entry is valid for the analyzer.
		/// </summary>
		/// <returns><c>true</c> if the entry is valid; otherwise, <c>false</c>.</returns>
		/// <param name="showEmpty">If set to <c>true</c> show empty.</param>
		/// <param name="rle">Rle.</param>
		/// <param name="aData">A data.</param>
		private static bool IsValid(bool showEmpty, ANALYSIS_LIST_ENUM rle, AnalyzerData aData) {
			// EMPTY bypasses every sensor rule and depends only on the caller's showEmpty flag.
			if (rle == ANALYSIS_LIST_ENUM.ANALYSIS_LIST_EMPTY)
				return showEmpty;
			// The Peltier rule applies only when Configuration2 is a K2Configuration2. A null or
			// differently typed Configuration2 skips it, and the three Peltier temperatures then
			// fall through to the later tests.
			K2Configuration2 _config2 = aData.Configuration2 as K2Configuration2;
			// A Peltier value of 0 rejects Tpeltier, Thead and Those before the range tests below
			// could accept them. Any non-zero value leaves them to those tests.
			if (_config2 != null && _config2.Peltier == 0) {
				if (rle == ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Tpeltier || rle == ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Thead || rle == ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Those)
					return false;
			}
			// COAUTO and its RefO2 variant depend only on aData.COHasMultipleSensors, and no
			// sensor slot is consulted for them.
			if (rle == ANALYSIS_LIST_ENUM.ANALYSIS_LIST_COAUTO || rle == ANALYSIS_LIST_ENUM.ANALYSIS_LIST_COAUTORefO2) {
				return aData.COHasMultipleSensors;
			} else if (rle == ANALYSIS_LIST_ENUM.ANALYSIS_LIST_CarbonContent) {
				// Carbon content depends only on aData.COTenorAvailable.
				return aData.COTenorAvailable;
			} else if (rle == ANALYSIS_LIST_ENUM.ANALYSIS_LIST_GasCO2) {
				// GasCO2 is valid only when CO2Installed is false. This test comes before the
				// below-Gas1 range test, so that range cannot accept GasCO2 even if its value lies
				// in it.
				return aData.CO2Installed == false;
			} else if (rle < ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas1 ||
				(rle >= ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Draft && rle <= ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Tsen) ||
				(rle >= ANALYSIS_LIST_ENUM.ANALYSIS_LIST_FlowRate && rle <= ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Pamb) ||
				rle == ANALYSIS_LIST_ENUM.ANALYSIS_LIST_VPitot) {
				// Accepted without any sensor check: every code ordered before Gas1, the inclusive
				// Draft-to-Tsen and FlowRate-to-Pamb ranges, and VPitot. These tests compare enum
				// values numerically, so any code whose value falls inside these ranges is
				// accepted without being named.
				return true;
			} else if (
				(rle == ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas1 && aData.SensorEnabled(Configuration5.GAS1_INDEX, true)) ||
				(rle == ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas1MassFlow && aData.SensorEnabled(Configuration5.GAS1_INDEX, false)) ||
				(rle == ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas1VolumeFlow && aData.SensorEnabled(Configuration5.GAS1_INDEX, false)) ||
				(rle == ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas2 && aData.SensorEnabled(Configuration5.GAS2_INDEX, true)) ||
				(rle == ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas2MassFlow && aData.SensorEnabled(Configuration5.GAS2_INDEX, false)) ||
				(rle == ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas2VolumeFlow && aData.SensorEnabled(Configuration5.GAS2_INDEX, false)) ||
				(rle == ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas3 && aData.SensorEnabled(Configuration5.GAS3_INDEX, true)) ||
				(rle == ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas3MassFlow && aData.SensorEnabled(Configuration5.GAS3_INDEX, false)) ||
				(rle == ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas3VolumeFlow && aData.SensorEnabled(Configuration5.GAS3_INDEX, false)) ||
				(rle == ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas4 && aData.SensorEnabled(Configuration5.GAS4_INDEX, true)) ||
				(rle == ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas4MassFlow && aData.SensorEnabled(Configuration5.GAS4_INDEX, false)) ||
				(rle == ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas4VolumeFlow && aData.SensorEnabled(Configuration5.GAS4_INDEX, false)) ||
				(rle == ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas5 && aData.SensorEnabled(Configuration5.GAS5_INDEX, true)) ||
				(rle == ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas5MassFlow && aData.SensorEnabled(Configuration5.GAS5_INDEX, false)) ||
				(rle == ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas5VolumeFlow && aData.SensorEnabled(Configuration5.GAS5_INDEX, false)) ||
				(rle == ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas6 && aData.SensorEnabled(Configuration5.GAS6_INDEX, true)) ||
				(rle == ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas6MassFlow && aData.SensorEnabled(Configuration5.GAS6_INDEX, false)) ||
				(rle == ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas6VolumeFlow && aData.SensorEnabled(Configuration5.GAS6_INDEX, false)) ||
				(rle == ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas7 && aData.SensorEnabled(Configuration5.GAS7_INDEX, true)) ||
				(rle == ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas7MassFlow && aData.SensorEnabled(Configuration5.GAS7_INDEX, false)) ||
				(rle == ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas7VolumeFlow && aData.SensorEnabled(Configuration5.GAS7_INDEX, false)) ||
				(rle == ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas8 && aData.SensorEnabled(Configuration5.GAS8_INDEX, true)) ||
				(rle == ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas8MassFlow && aData.SensorEnabled(Configuration5.GAS8_INDEX, false)) ||
				(rle == ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas8VolumeFlow && aData.SensorEnabled(Configuration5.GAS8_INDEX, false)) ||
				(rle == ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas9 && aData.SensorEnabled(Configuration5.GAS9_INDEX, true)) ||
				(rle == ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas9MassFlow && aData.SensorEnabled(Configuration5.GAS9_INDEX, false)) ||
				(rle == ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas9VolumeFlow && aData.SensorEnabled(Configuration5.GAS9_INDEX, false)) ||
				(rle == ANALYSIS_LIST_ENUM.ANALYSIS_LIST_NDIR_CO2 && aData.SensorEnabled(Configuration5.NDIR_CO2IR_INDEX, true)) ||
				(rle == ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas10MassFlow && aData.SensorEnabled(Configuration5.NDIR_CO2IR_INDEX, false)) ||
				(rle == ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas10VolumeFlow && aData.SensorEnabled(Configuration5.NDIR_CO2IR_INDEX, false)) ||
				(rle == ANALYSIS_LIST_ENUM.ANALYSIS_LIST_NDIR_CO2_1 && aData.SensorEnabled(Configuration5.NDIR_CO2IR_INDEX, true)) ||
				(rle == ANALYSIS_LIST_ENUM.ANALYSIS_LIST_NDIR_CO2_2 && aData.SensorEnabled(Configuration5.NDIR_CO2IR_INDEX, true)) ||
				(rle == ANALYSIS_LIST_ENUM.ANALYSIS_LIST_NDIR_CO && aData.SensorEnabled(Configuration5.NDIR_COIR_INDEX, true)) ||
				(rle == ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas11MassFlow && aData.SensorEnabled(Configuration5.NDIR_COIR_INDEX, false)) ||
				(rle == ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas11VolumeFlow && aData.SensorEnabled(Configuration5.NDIR_COIR_INDEX, false)) ||
				(rle == ANALYSIS_LIST_ENUM.ANALYSIS_LIST_NDIR_HC && aData.SensorEnabled(Configuration5.NDIR_HCIR_INDEX, true)) ||
				(rle == ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas12MassFlow && aData.SensorEnabled(Configuration5.NDIR_HCIR_INDEX, false)) ||
				(rle == ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas12VolumeFlow && aData.SensorEnabled(Configuration5.NDIR_HCIR_INDEX, false)) ||
				(rle == ANALYSIS_LIST_ENUM.ANALYSIS_LIST_NOx && aData.SensorEnabled(K2Configuration5.GASNOx_INDEX, true)) ||
				(rle == ANALYSIS_LIST_ENUM.ANALYSIS_LIST_NOx_ppm && aData.SensorEnabled(K2Configuration5.GASNOx_INDEX, true)) ||
				(rle == ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas1RefO2 && aData.SensorEnabled(Configuration5.GAS1_INDEX, true)) ||
				(rle == ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas2RefO2 && aData.SensorEnabled(Configuration5.GAS2_INDEX, true)) ||
				(rle == ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas3RefO2 && aData.SensorEnabled(Configuration5.GAS3_INDEX, true)) ||
				(rle == ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas4RefO2 && aData.SensorEnabled(Configuration5.GAS4_INDEX, true)) ||
				(rle == ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas5RefO2 && aData.SensorEnabled(Configuration5.GAS5_INDEX, true)) ||
				(rle == ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas6RefO2 && aData.SensorEnabled(Configuration5.GAS6_INDEX, true)) ||
				(rle == ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas7RefO2 && aData.SensorEnabled(Configuration5.GAS7_INDEX, true)) ||
				(rle == ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas8RefO2 && aData.SensorEnabled(Configuration5.GAS8_INDEX, true)) ||
				(rle == ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas9RefO2 && aData.SensorEnabled(Configuration5.GAS9_INDEX, true)) ||
				(rle == ANALYSIS_LIST_ENUM.ANALYSIS_LIST_NDIR_CO2RefO2 && aData.SensorEnabled(Configuration5.NDIR_CO2IR_INDEX, true)) ||
				(rle == ANALYSIS_LIST_ENUM.ANALYSIS_LIST_NDIR_CORefO2 && aData.SensorEnabled(Configuration5.NDIR_COIR_INDEX, true)) ||
				(rle == ANALYSIS_LIST_ENUM.ANALYSIS_LIST_NDIR_HCRefO2 && aData.SensorEnabled(Configuration5.NDIR_HCIR_INDEX, true)) ||
				(rle == ANALYSIS_LIST_ENUM.ANALYSIS_LIST_NOxRefO2 && aData.SensorEnabled(K2Configuration5.GASNOx_INDEX, true)) ||
				(rle == ANALYSIS_LIST_ENUM.ANALYSIS_LIST_NOxRefO2_ppm && aData.SensorEnabled(K2Configuration5.GASNOx_INDEX, true)) ||
				(rle == ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas1_ppm && aData.SensorEnabled(Configuration5.GAS1_INDEX, true)) ||
				(rle == ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas2_ppm && aData.SensorEnabled(Configuration5.GAS2_INDEX, true)) ||
				(rle == ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas3_ppm && aData.SensorEnabled(Configuration5.GAS3_INDEX, true)) ||
				(rle == ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas4_ppm && aData.SensorEnabled(Configuration5.GAS4_INDEX, true)) ||
				(rle == ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas5_ppm && aData.SensorEnabled(Configuration5.GAS5_INDEX, true)) ||
				(rle == ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas6_ppm && aData.SensorEnabled(Configuration5.GAS6_INDEX, true)) ||
				(rle == ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas7_ppm && aData.SensorEnabled(Configuration5.GAS7_INDEX, true)) ||
				(rle == ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas8_ppm && aData.SensorEnabled(Configuration5.GAS8_INDEX, true)) ||
				(rle == ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas9_ppm && aData.SensorEnabled(Configuration5.GAS9_INDEX, true)) ||
				(rle == ANALYSIS_LIST_ENUM.ANALYSIS_LIST_NDIR_CO_ppm && aData.SensorEnabled(Configuration5.NDIR_COIR_INDEX, true)) ||
				(rle == ANALYSIS_LIST_ENUM.ANALYSIS_LIST_NDIR_HC_ppm && aData.SensorEnabled(Configuration5.NDIR_HCIR_INDEX, true)) ||
				(rle == ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas1RefO2_ppm && aData.SensorEnabled(Configuration5.GAS1_INDEX, true)) ||
				(rle == ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas2RefO2_ppm && aData.SensorEnabled(Configuration5.GAS2_INDEX, true)) ||
				(rle == ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas3RefO2_ppm && aData.SensorEnabled(Configuration5.GAS3_INDEX, true)) ||
				(rle == ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas4RefO2_ppm && aData.SensorEnabled(Configuration5.GAS4_INDEX, true)) ||
				(rle == ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas5RefO2_ppm && aData.SensorEnabled(Configuration5.GAS5_INDEX, true)) ||
				(rle == ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas6RefO2_ppm && aData.SensorEnabled(Configuration5.GAS6_INDEX, true)) ||
				(rle == ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas7RefO2_ppm && aData.SensorEnabled(Configuration5.GAS7_INDEX, true)) ||
				(rle == ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas8RefO2_ppm && aData.SensorEnabled(Configuration5.GAS8_INDEX, true)) ||
				(rle == ANALYSIS_LIST_ENUM.ANALYSIS_LIST_Gas9RefO2_ppm && aData.SensorEnabled(Configuration5.GAS9_INDEX, true)) ||
				(rle == ANALYSIS_LIST_ENUM.ANALYSIS_LIST_NDIR_CORefO2_ppm && aData.SensorEnabled(Configuration5.NDIR_COIR_INDEX, true)) ||
				(rle == ANALYSIS_LIST_ENUM.ANALYSIS_LIST_NDIR_HCRefO2_ppm && aData.SensorEnabled(Configuration5.NDIR_HCIR_INDEX, true))
			) {
				// Each term pairs one code with one sensor slot. Plain, RefO2 and ppm readings
				// call SensorEnabled with true, while mass and volume flows call it with false.
				// Gas10, Gas11 and Gas12 flows test the NDIR CO2, CO and HC slots, and the NOx
				// codes use K2Configuration5.GASNOx_INDEX. For example, Gas3MassFlow is accepted
				// here only if SensorEnabled(GAS3_INDEX, false) returns true.
				return true;
			}
			// A code that no test accepted is invalid. This includes MAX and DUMMY unless a range
			// above covers them, and sensor-backed codes whose slot check failed.
			return false;
		}

		/// <summary>
		/// Unlike the analysis overload, every sensor-backed code here calls SensorEnabled with
		/// false, and GasCO2 is always valid. The rules are a switch over named codes rather than
		/// numeric ranges, so a code that no case names is invalid.
		/// </summary>
		private static bool IsValid(bool showEmpty, REPORT_LIST_ENUM rle, AnalyzerData aData) {
			// EMPTY is decided by showEmpty alone.
			if (rle == REPORT_LIST_ENUM.REPORT_LIST_EMPTY)
				return showEmpty;
			// Codes at or above REPORT_LIST_MAX, including MAX itself, are rejected before the
			// switch.
			if (rle >= REPORT_LIST_ENUM.REPORT_LIST_MAX)
				return false;
			switch (rle) {
			// These codes are valid without any condition. Taux and the heat and efficiency codes
			// are here even though the list builder omits or relabels them by H2 and dealer.
			case REPORT_LIST_ENUM.REPORT_LIST_GasO2 :
			case REPORT_LIST_ENUM.REPORT_LIST_GasCO2 :
			case REPORT_LIST_ENUM.REPORT_LIST_Lambda :
			case REPORT_LIST_ENUM.REPORT_LIST_ExcAir :
			case REPORT_LIST_ENUM.REPORT_LIST_Tflue :
			case REPORT_LIST_ENUM.REPORT_LIST_Tair :
			case REPORT_LIST_ENUM.REPORT_LIST_Taux :
			case REPORT_LIST_ENUM.REPORT_LIST_dT :
			case REPORT_LIST_ENUM.REPORT_LIST_Qs :
			case REPORT_LIST_ENUM.REPORT_LIST_Es :
			case REPORT_LIST_ENUM.REPORT_LIST_Ec :
			case REPORT_LIST_ENUM.REPORT_LIST_Et :
			case REPORT_LIST_ENUM.REPORT_LIST_Qs_HHV :
			case REPORT_LIST_ENUM.REPORT_LIST_Qt_HHV :
			case REPORT_LIST_ENUM.REPORT_LIST_Es_HHV :
			case REPORT_LIST_ENUM.REPORT_LIST_Ec_HHV :
			case REPORT_LIST_ENUM.REPORT_LIST_Et_HHV :
			case REPORT_LIST_ENUM.REPORT_LIST_Draft :
			case REPORT_LIST_ENUM.REPORT_LIST_Smoke :
			case REPORT_LIST_ENUM.REPORT_LIST_COmax :
			case REPORT_LIST_ENUM.REPORT_LIST_Tflow :
			case REPORT_LIST_ENUM.REPORT_LIST_Pgas :
			case REPORT_LIST_ENUM.REPORT_LIST_ThermalPower :
			case REPORT_LIST_ENUM.REPORT_LIST_I_ion :
			case REPORT_LIST_ENUM.REPORT_LIST_Tsen :
			case REPORT_LIST_ENUM.REPORT_LIST_FlowRate :
			case REPORT_LIST_ENUM.REPORT_LIST_PI :
			case REPORT_LIST_ENUM.REPORT_LIST_P :
				return true;
			// The Peltier temperatures are valid only when Configuration2K2 reports a non-zero
			// Peltier value. This overload reads Configuration2K2 directly instead of type-testing
			// Configuration2.
			case REPORT_LIST_ENUM.REPORT_LIST_Tpeltier :
			case REPORT_LIST_ENUM.REPORT_LIST_Thead :
			case REPORT_LIST_ENUM.REPORT_LIST_Those :
				return aData.Configuration2K2.Peltier != 0;
			// Each gas slot covers six codes: the reading, RefO2, ppm, RefO2 ppm, mass flow and
			// volume flow. One SensorEnabled call on that slot decides all six.
			case REPORT_LIST_ENUM.REPORT_LIST_Gas1 :
			case REPORT_LIST_ENUM.REPORT_LIST_Gas1RefO2 :
			case REPORT_LIST_ENUM.REPORT_LIST_Gas1_ppm :
			case REPORT_LIST_ENUM.REPORT_LIST_Gas1RefO2_ppm :
			case REPORT_LIST_ENUM.REPORT_LIST_MassFlow_Gas1 :
			case REPORT_LIST_ENUM.REPORT_LIST_VolumeFlow_Gas1 :
				return aData.SensorEnabled(Configuration5.GAS1_INDEX, false);
			case REPORT_LIST_ENUM.REPORT_LIST_Gas2 :
			case REPORT_LIST_ENUM.REPORT_LIST_Gas2RefO2 :
			case REPORT_LIST_ENUM.REPORT_LIST_Gas2_ppm :
			case REPORT_LIST_ENUM.REPORT_LIST_Gas2RefO2_ppm :
			case REPORT_LIST_ENUM.REPORT_LIST_MassFlow_Gas2 :
			case REPORT_LIST_ENUM.REPORT_LIST_VolumeFlow_Gas2 :
				return aData.SensorEnabled(Configuration5.GAS2_INDEX, false);
			case REPORT_LIST_ENUM.REPORT_LIST_Gas3 :
			case REPORT_LIST_ENUM.REPORT_LIST_Gas3RefO2 :
			case REPORT_LIST_ENUM.REPORT_LIST_Gas3_ppm :
			case REPORT_LIST_ENUM.REPORT_LIST_Gas3RefO2_ppm :
			case REPORT_LIST_ENUM.REPORT_LIST_MassFlow_Gas3 :
			case REPORT_LIST_ENUM.REPORT_LIST_VolumeFlow_Gas3 :
				return aData.SensorEnabled(Configuration5.GAS3_INDEX, false);
			case REPORT_LIST_ENUM.REPORT_LIST_Gas4 :
			case REPORT_LIST_ENUM.REPORT_LIST_Gas4RefO2 :
			case REPORT_LIST_ENUM.REPORT_LIST_Gas4_ppm :
			case REPORT_LIST_ENUM.REPORT_LIST_Gas4RefO2_ppm :
			case REPORT_LIST_ENUM.REPORT_LIST_MassFlow_Gas4 :
			case REPORT_LIST_ENUM.REPORT_LIST_VolumeFlow_Gas4 :
				return aData.SensorEnabled(Configuration5.GAS4_INDEX, false);
			case REPORT_LIST_ENUM.REPORT_LIST_Gas5 :
			case REPORT_LIST_ENUM.REPORT_LIST_Gas5RefO2 :
			case REPORT_LIST_ENUM.REPORT_LIST_Gas5_ppm :
			case REPORT_LIST_ENUM.REPORT_LIST_Gas5RefO2_ppm :
			case REPORT_LIST_ENUM.REPORT_LIST_MassFlow_Gas5 :
			case REPORT_LIST_ENUM.REPORT_LIST_VolumeFlow_Gas5 :
				return aData.SensorEnabled(Configuration5.GAS5_INDEX, false);
			case REPORT_LIST_ENUM.REPORT_LIST_Gas6 :
			case REPORT_LIST_ENUM.REPORT_LIST_Gas6RefO2 :
			case REPORT_LIST_ENUM.REPORT_LIST_Gas6_ppm :
			case REPORT_LIST_ENUM.REPORT_LIST_Gas6RefO2_ppm :
			case REPORT_LIST_ENUM.REPORT_LIST_MassFlow_Gas6 :
			case REPORT_LIST_ENUM.REPORT_LIST_VolumeFlow_Gas6 :
				return aData.SensorEnabled(Configuration5.GAS6_INDEX, false);
			case REPORT_LIST_ENUM.REPORT_LIST_Gas7 :
			case REPORT_LIST_ENUM.REPORT_LIST_Gas7RefO2 :
			case REPORT_LIST_ENUM.REPORT_LIST_Gas7_ppm :
			case REPORT_LIST_ENUM.REPORT_LIST_Gas7RefO2_ppm :
			case REPORT_LIST_ENUM.REPORT_LIST_MassFlow_Gas7 :
			case REPORT_LIST_ENUM.REPORT_LIST_VolumeFlow_Gas7 :
				return aData.SensorEnabled(Configuration5.GAS7_INDEX, false);
			case REPORT_LIST_ENUM.REPORT_LIST_Gas8 :
			case REPORT_LIST_ENUM.REPORT_LIST_Gas8RefO2 :
			case REPORT_LIST_ENUM.REPORT_LIST_Gas8_ppm :
			case REPORT_LIST_ENUM.REPORT_LIST_Gas8RefO2_ppm :
			case REPORT_LIST_ENUM.REPORT_LIST_MassFlow_Gas8 :
			case REPORT_LIST_ENUM.REPORT_LIST_VolumeFlow_Gas8 :
				return aData.SensorEnabled(Configuration5.GAS8_INDEX, false);
			case REPORT_LIST_ENUM.REPORT_LIST_Gas9 :
			case REPORT_LIST_ENUM.REPORT_LIST_Gas9RefO2 :
			case REPORT_LIST_ENUM.REPORT_LIST_Gas9_ppm :
			case REPORT_LIST_ENUM.REPORT_LIST_Gas9RefO2_ppm :
			case REPORT_LIST_ENUM.REPORT_LIST_MassFlow_Gas9 :
			case REPORT_LIST_ENUM.REPORT_LIST_VolumeFlow_Gas9 :
				return aData.SensorEnabled(Configuration5.GAS9_INDEX, false);
			// The NDIR CO2 group includes NDIR_CO2_1 and NDIR_CO2_2 but has no ppm codes, matching
			// the list built above.
			case REPORT_LIST_ENUM.REPORT_LIST_NDIR_CO2 :
			case REPORT_LIST_ENUM.REPORT_LIST_NDIR_CO2RefO2 :
			case REPORT_LIST_ENUM.REPORT_LIST_NDIR_CO2_1 :
			case REPORT_LIST_ENUM.REPORT_LIST_NDIR_CO2_2 :
			case REPORT_LIST_ENUM.REPORT_LIST_MassFlow_NDIR_CO2 :
			case REPORT_LIST_ENUM.REPORT_LIST_VolumeFlow_NDIR_CO2 :
				return aData.SensorEnabled(Configuration5.NDIR_CO2IR_INDEX, false);
			case REPORT_LIST_ENUM.REPORT_LIST_NDIR_CO :
			case REPORT_LIST_ENUM.REPORT_LIST_NDIR_CORefO2 :
			case REPORT_LIST_ENUM.REPORT_LIST_NDIR_CO_ppm :
			case REPORT_LIST_ENUM.REPORT_LIST_NDIR_CORefO2_ppm :
			case REPORT_LIST_ENUM.REPORT_LIST_MassFlow_NDIR_CO :
			case REPORT_LIST_ENUM.REPORT_LIST_VolumeFlow_NDIR_CO :
				return aData.SensorEnabled(Configuration5.NDIR_COIR_INDEX, false);
			case REPORT_LIST_ENUM.REPORT_LIST_NDIR_HC :
			case REPORT_LIST_ENUM.REPORT_LIST_NDIR_HCRefO2 :
			case REPORT_LIST_ENUM.REPORT_LIST_NDIR_HC_ppm :
			case REPORT_LIST_ENUM.REPORT_LIST_NDIR_HCRefO2_ppm :
			case REPORT_LIST_ENUM.REPORT_LIST_MassFlow_NDIR_HC :
			case REPORT_LIST_ENUM.REPORT_LIST_VolumeFlow_NDIR_HC :
				return aData.SensorEnabled(Configuration5.NDIR_HCIR_INDEX, false);
			// NOx covers four codes and no flows, all checked against the NOx slot index from
			// K2Configuration5.
			case REPORT_LIST_ENUM.REPORT_LIST_NOx :
			case REPORT_LIST_ENUM.REPORT_LIST_NOxRefO2 :
			case REPORT_LIST_ENUM.REPORT_LIST_NOx_ppm :
			case REPORT_LIST_ENUM.REPORT_LIST_NOxRefO2_ppm :
				return aData.SensorEnabled(K2Configuration5.GASNOx_INDEX, false);
			// With the null-conditional, a missing Configuration2 makes the comparison null == 1,
			// which is false; only a Pitot value of exactly 1 passes.
			case REPORT_LIST_ENUM.REPORT_LIST_Pitot: return aData.Configuration2?.Pitot == 1;
			// Same multiple-sensor rule for CO as in the analysis overload.
			case REPORT_LIST_ENUM.REPORT_LIST_COAUTO:
			case REPORT_LIST_ENUM.REPORT_LIST_COAUTORefO2:
				return aData.COHasMultipleSensors;
			// Same COTenorAvailable rule as for CarbonContent in the analysis overload.
			case REPORT_LIST_ENUM.REPORT_LIST_Carbon_Content:
				return aData.COTenorAvailable;			
			// Any code below MAX that no case names, DUMMY among them, is invalid.
			default :
				return false;
			}
		}
		#endregion Translations

		#endregion Miscelleanous
	}
}
