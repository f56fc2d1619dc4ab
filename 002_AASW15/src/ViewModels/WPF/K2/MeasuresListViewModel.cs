/*
 * Lets the user pick which analyses and reports a K2 analyzer stores. The analysis catalog is
 * built once in the constructor, with the whole AnalyzerData and H2AnyKind. The constructor then
 * rebuilds the current analysis and report selections from the byte codes in Configuration6 and
 * clears IsChanged. GetAnalysesList and GetReportsList return the selections as (code, -1) pairs
 * padded with 0xFF to 64 entries each. The report catalog, unlike the analysis one, is rebuilt on
 * every read.
 */
using EllaLio.Core.Data.Analyzer;
using EllaLio.Core.K2.Data.Analyzer;
using EllaLio.Core.K2.Report;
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

namespace AASW15.ViewModels.WPF.K2
{
	public partial class MeasuresListViewModel : ViewModels.WPF.MeasuresListViewModel
	{
		/// <summary>
		/// Holds the analysis catalog built during construction; AvailableMeasures returns this
		/// same list instance each time.
		/// </summary>
		List<object> _availableMeasures;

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
			// we load all available species only on view creation, firmware upgrades need a device restart
			_availableMeasures = K2Configuration6.AnalysisListTrans(PrefProvider.Instance.DealerLastRemember, new K2ReportStringsManager(PrefProvider.Instance.DealerLastRemember), AnalyzerDataProvider.AnalyzerData, true, false, H2AnyKind).ToList();

			// Stays null when AnalyzerData or Configuration6 is absent, which leaves the analysis
			// selection empty.
			byte[] analysisList = AnalyzerDataProvider.AnalyzerData?.Configuration6?.AnalysisList;
			if (analysisList != null && analysisList.Length > 0)
			{
				foreach (byte item in analysisList)
				{
					// Compares as int, with the byte promoted, so only enum values from 0 to 255
					// can match. Unknown codes are skipped, and a repeated code adds the entry
					// twice.
					if (AvailableMeasures.FirstOrDefault(d => (int)((EnumTrans<ANALYSIS_LIST_ENUM>)d).Enum == item) is EnumTrans<ANALYSIS_LIST_ENUM> found)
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
					// Report codes compare through a byte cast, and each read of
					// AvailableMeasuresReport rebuilds that catalog.
					if (AvailableMeasuresReport.FirstOrDefault(d => (byte)((EnumTrans<REPORT_LIST_ENUM>)d).Enum == b) is EnumTrans<REPORT_LIST_ENUM> found)
					{
						_LoadedMeasuresReport.Add(found);
					}
				}
			}

			// Reset after loading so the device's stored selection counts as unmodified.
			IsChanged = false;
		}

		public override int MaxSizeMeasures => 64;
		public override int MaxSizeReport => 64;

		public override List<object> AvailableMeasures => _availableMeasures;
		/// <summary>
		/// Rebuilt from the current preferences and analyzer data on every access.
		/// </summary>
		public override List<object> AvailableMeasuresReport => K2Configuration6.ReportsListTrans(PrefProvider.Instance.DealerLastRemember, new K2ReportStringsManager(PrefProvider.Instance.DealerLastRemember), AnalyzerDataProvider.AnalyzerData, true, false, H2AnyKind).ToList();

		protected override List<(byte analWord, short woPosData)> GetAnalysesList()
		{
			List<(byte analWord, short woPosData)> ret = new List<(byte analWord, short woPosData)>();

			// Example: 12 selected analyses give 12 codes followed by 52 entries of 0xFF. A
			// selection of 64 or more gets no padding and is not truncated.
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

			// Same scheme for reports: the selected codes in order, then 0xFF up to MaxSizeReport.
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
