/*
 * Rebuilds the J1 analysis and report selections from the session and turns them back into (byte,
 * short) pairs. The constructor looks up each stored entry by Id and Pos in the translated
 * available lists and fills the two loaded lists. The add commands copy the current available
 * selection into a loaded list. GetAnalysesList and GetReportsList then read those loaded lists
 * back. All list data comes from the session's AnaSrv.
 */
using AASW15.Services;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Extensions.Logging;
using MITEVEX.J1Comm;
using MITEVEX.J1Comm.Data;
using MITEVEX.J1Comm.Extensions;
using MITEVEX.J1Comm.Report;
using MITEVEX.Lang;
using MITEVEX.Utility.Core;
using sw.j1grpc;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

namespace AASW15.ViewModels.WPF.J1
{
    public class MeasuresListViewModel : ViewModels.WPF.MeasuresListViewModel
    {
        public MeasuresListViewModel(ILoggerFactory logP, AASW15.Interfaces.IUtilInfo util, IMessenger messenger, IPrefService prefs
            , IUIService uiService, AASW15.Interfaces.IUIDialog dialog, IShellNavigationService navigation, IVComService vcomService)
            : base(logP, util, messenger, prefs, uiService, dialog, navigation, vcomService)
        {
            // Load AnalysisList
            var Selected = BaseContentViewModel._SessionService.AnaSrv?.J1MeasuresListSelected;
            // Selected is null when AnaSrv is null. A stored entry whose Id and Pos match no
            // available item is skipped, so only items still offered get loaded.
            if (Selected != null && Selected.Count() > 0)
            {
                foreach (var item in Selected)
                {
                    // AvailableMeasures builds a fresh translated list on every access, so each
                    // iteration translates the available list again.
                    var loaded = AvailableMeasures.J1EnumFind(item.Id, (short)item.Pos);
                    if (loaded != null)
                    {
                        this._LoadedMeasures.Add(loaded);
                    }
                }
            }

            // Load ReportList
            Selected = BaseContentViewModel._SessionService.AnaSrv?.J1ReportsListSelected;
            if (Selected != null && Selected.Count() > 0)
            {
                foreach (var item in Selected)
                {
                    var loaded = AvailableMeasuresReport.J1EnumFind(item.Id, (short)item.Pos);
                    if (loaded != null)
                    {
                        this._LoadedMeasuresReport.Add(loaded);
                    }
                }
            }

            IsChanged = false;  // Zurücksetzen
        }

        #region Commands and Properties
        public override int MaxSizeMeasures => 100;
        public override int MaxSizeReport => 100;
        /// <summary>
        /// Both available lists are rebuilt from the session's J1Country and available lists on
        /// each get; nothing is cached.
        /// </summary>
        public override List<object> AvailableMeasures => J1TranslateManager.AnalysisListTrans(new J1ReportStringsManager(_SessionService.AnaSrv.J1Country), _SessionService.AnaSrv.J1MeasuresListAvailable).ToList();
        public override List<object> AvailableMeasuresReport => J1TranslateManager.AnalysisListTrans(new J1ReportStringsManager(_SessionService.AnaSrv.J1Country), _SessionService.AnaSrv.J1ReportsListAvailable).ToList();

        /// <summary>
        /// A new Command is created on every get. The selection is added only if it is a
        /// J1EnumTrans, is not already loaded and the list holds fewer than MaxSizeMeasures; with
        /// 100 items loaded, nothing is added. Exceptions are logged, not rethrown.
        /// </summary>
        public override ICommand AddMeasureCommand => new Microsoft.Maui.Controls.Command(() =>
        {
            try
            {
                if (AvailableMeasureSelected is J1EnumTrans selected && !LoadedMeasures.J1EnumAny(selected) && LoadedMeasures.Count < MaxSizeMeasures)
                {
                    LoadedMeasures.Add(AvailableMeasureSelected);
                }
            }
            catch (Exception ex)
            {
                Logger.E("Add.Generic", ex, nameof(AddMeasureCommand));
            }
        });

        /// <summary>
        /// Same rules as AddMeasureCommand, applied to the report list and MaxSizeReport.
        /// </summary>
        public override ICommand AddMeasureReportCommand => new Microsoft.Maui.Controls.Command(() =>
        {
            try
            {
                if (AvailableMeasureReportSelected is J1EnumTrans selected && !LoadedMeasuresReport.J1EnumAny(selected) && LoadedMeasuresReport.Count < MaxSizeReport)
                {
                    LoadedMeasuresReport.Add(AvailableMeasureReportSelected);
                }
            }
            catch (Exception ex)
            {
                Logger.E("AddReport.Generic", ex, nameof(AddMeasureReportCommand));
            }
        });

        protected override List<(byte analWord, short woPosData)> GetAnalysesList()
        {
            var ret = new List<(byte, short)>();
            foreach (J1EnumTrans meas in this.LoadedMeasures)
            {
                // Each loaded item must be a J1EnumTrans that is also an EnumTrans<MeasureType>.
                // Its enum value is narrowed to a byte and paired with its position.
                ret.Add(((byte)((EnumTrans<MeasureType>)meas).Enum, meas.Pos));
            }
            return ret;
        }

        protected override List<(byte analWord, short woPosData)> GetReportsList()
        {
            var ret = new List<(byte, short)>();
            foreach (J1EnumTrans meas in this.LoadedMeasuresReport)
            {
                // Mirrors GetAnalysesList for the report list.
                ret.Add(((byte)((EnumTrans<MeasureType>)meas).Enum, meas.Pos));
            }
            return ret;
        }
        #endregion
    }
}
