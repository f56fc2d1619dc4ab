/*
 * Lets the user pick which analyses and reports a K0 analyzer stores. The constructor rebuilds the
 * current selections from the byte codes in the analyzer's Configuration6, matching each code
 * against the catalogs of available entries. It then clears IsChanged. GetAnalysesList and
 * GetReportsList turn the selections back into lists of (code, -1) pairs padded with 0xFF up to
 * MaxSizeMeasures (32) and MaxSizeReport (64). Both catalog properties build a new list on every
 * read from the current preferences and analyzer data.
 */
using EllaLio.Core.Data.Analyzer;
using EllaLio.Core.K0.Data.Analyzer;
using EllaLio.Core.K0.Report;
using AASW15.Functions;
using AASW15.Interfaces;
using AASW15.Models;
using AASW15.Services;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Extensions.Logging;
using MITEVEX.Lang;
using MITEVEX.Lang.Core;
using System;
using System.Collections.Generic;
using System.Linq;

namespace AASW15.ViewModels.WPF.K0
{
	public partial class MeasuresListViewModel : ViewModels.WPF.MeasuresListViewModel
	{
		public MeasuresListViewModel(
			ILoggerFactory logP,
			IUtilInfo util,
			IMessenger messenger,
			IPrefService prefs,
			IUIService uiService,
			IUIDialog dialog,
			IShellNavigationService navigation,
			IVComService vcomService)
			: base(logP, util, messenger, prefs, uiService, dialog, navigation, vcomService)
		{
			// The null-conditional chain gives null when AnalyzerData or Configuration6 is
			// missing, so loading is skipped and the selection stays empty.
			byte[] analysisList = AnalyzerDataProvider.AnalyzerData?.Configuration6?.AnalysisList;
			if (analysisList != null && analysisList.Length > 0)
			{
				foreach (byte item in analysisList)
				{
					// Matches each stored byte against the entry's enum value cast to byte. Codes
					// with no catalog entry are dropped, stored order is kept, and a repeated code
					// adds the same entry again. AvailableMeasures is rebuilt on each read, so it
					// is rebuilt once per stored code.
					if (AvailableMeasures.FirstOrDefault(d => (byte)((EnumTrans<ANALYSIS_LIST_ENUM>)d).Enum == item) is EnumTrans<ANALYSIS_LIST_ENUM> found)
					{
						_LoadedMeasures.Add(found);
					}
				}
			}

			byte[] reportsList = AnalyzerDataProvider.AnalyzerData?.Configuration6?.ReportList;
			if (reportsList != null && reportsList.Length > 0)
			{
				foreach (byte b in reportsList)
				{
					if (AvailableMeasuresReport.FirstOrDefault(d => (byte)((EnumTrans<REPORT_LIST_ENUM>)d).Enum == b) is EnumTrans<REPORT_LIST_ENUM> found)
					{
						_LoadedMeasuresReport.Add(found);
					}
				}
			}

			// Cleared last so that the state just read from the device starts as unmodified.
			IsChanged = false;
		}

		/// <summary>
		/// K0 allows 32 analysis slots, while K2 and K6 use 64.
		/// </summary>
		public override int MaxSizeMeasures => 32;
		public override int MaxSizeReport => 64;

		/// <summary>
		/// Unlike the constructor's null-conditional reads, this dereferences AnalyzerData
		/// directly.
		/// </summary>
		public override List<object> AvailableMeasures => K0Configuration6.AnalysisListTrans(PrefProvider.Instance.DealerLastRemember, new K0ReportStringsManager(PrefProvider.Instance.DealerLastRemember), AnalyzerDataProvider.AnalyzerData.Configuration5, AnalyzerDataProvider.AnalyzerData.Sensors, true).ToList();
		public override List<object> AvailableMeasuresReport => K0Configuration6.ReportsListTrans(PrefProvider.Instance.DealerLastRemember, new K0ReportStringsManager(PrefProvider.Instance.DealerLastRemember), AnalyzerDataProvider.AnalyzerData.Configuration2, AnalyzerDataProvider.AnalyzerData.Configuration5, AnalyzerDataProvider.AnalyzerData.Sensors, true).ToList();

		protected override List<(byte analWord, short woPosData)> GetAnalysesList()
		{
			List<(byte analWord, short woPosData)> ret = new List<(byte analWord, short woPosData)>();

			// i carries the count of selected entries into the padding loop. Example: 5 selections
			// give 5 codes plus 27 entries of 0xFF, 32 in all. With 32 or more selections, nothing
			// is padded and nothing is cut.
			int i = 0;
			foreach (EnumTrans<ANALYSIS_LIST_ENUM> item in LoadedMeasures)
			{
				ret.Add(((byte)item.Enum, -1));
				i++;
			}

			// mandiamo AnalysisList_0xFF fino all'N-esima misura abilitata, non dobbiamo rispettare le posizioni (da quello che ho visto anche dalle app delle macchine)
			for (; i < MaxSizeMeasures; i++)
			{
				ret.Add((0xFF, -1));
			}

			return ret;
		}

		protected override List<(byte analWord, short woPosData)> GetReportsList()
		{
			List<(byte analWord, short woPosData)> ret = new List<(byte analWord, short woPosData)>();

			// Same padding against 64. Example: 10 reports give 10 codes and 54 fillers.
			int i = 0;
			foreach (EnumTrans<REPORT_LIST_ENUM> item in LoadedMeasuresReport)
			{
				ret.Add(((byte)item.Enum, -1));
				i++;
			}

			// mandiamo ReportList_0xFF fino all'N-esima misura abilitata, non dobbiamo rispettare le posizioni (da quello che ho visto anche dalle app delle macchine)
			for (; i < MaxSizeReport; i++)
			{
				ret.Add((0xFF, -1));
			}

			return ret;
		}
	}
}
