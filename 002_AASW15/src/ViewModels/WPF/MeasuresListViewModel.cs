/*
 * Backs a settings page where the user builds two ordered lists, measures and reports, by copying
 * items from subclass-supplied available lists and then reordering or deleting them, and edits a
 * report header either as one string or as six rows. Both loaded collections set IsChanged through
 * one shared CollectionChanged handler, and the header setters do the same through
 * IsScontrinoChanged, which compares a working header copy with the one the session service holds.
 * Initialize reads the headers when none are cached and builds that working copy. Save writes the
 * header if it differs, sends the subclass's analyses and reports lists as a new configuration,
 * and clears IsChanged. OnDisappearing offers to run Save while changes remain unsaved.
 */
using System.Threading.Tasks;
using System.Collections.Generic;
using System;
using AASW15.Models;
using Microsoft.Extensions.Logging;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using EllaLio.Core.Data.Analyzer;
using EllaLio.Core.Data.Models;
using AASW15.Functions;
using AASW15.Interfaces;
using AASW15.Services;
using MITEVEX.Lang.Core;
using System.Collections.Specialized;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Microsoft.Maui.Controls;
using MITEVEX.Utility.Core;
using System.Collections.ObjectModel;
namespace AASW15.ViewModels.WPF
{
    /// <summary>
    /// Base class for pages that handle lists of measurement/report types (user measurements and user reports).
    /// Manages loaded and available lists, selection, reordering, scontrino (report header) editing and persisting configuration.
    /// </summary>

    public abstract partial class MeasuresListViewModel : BaseContentViewModel
    {
        protected bool _IsChanged;
        /// <summary>
        /// Loaded lists hold the same object references that come from AvailableMeasures and
        /// AvailableMeasuresReport, so IndexOf and selection work by reference or by the items' own
        /// equality.
        /// </summary>
        protected ObservableCollection<object> _LoadedMeasures;
        protected ObservableCollection<object> _LoadedMeasuresReport;
        /// <summary>
        /// Selection backing fields; the public properties below raise a matching ...IsSelected
        /// notification whenever a value actually changes.
        /// </summary>
        protected object _AvailableMeasureSelected;
        protected object _AvailableMeasureReportSelected;
        protected object _LoadedMeasureSelected;
        protected object _LoadedMeasureReportSelected;

        // scontrino header state
        private EllaLio.Core.Data.Analyzer.Headers _ScontrinoHeaders;
        /// <summary>
        /// True while the header is being read from the session service during Initialize; the
        /// finally block there always resets it.
        /// </summary>
        private bool _ScontrinoBusy;

        /// <summary>
        /// Maximum number of measures allowed in MeasuresValue (excluding no-measure option).
        /// </summary>
        public abstract int MaxSizeMeasures { get; }
        /// <summary>
        /// Maximum number of reports allowed in CentralWeighing (excluding no-measure options).
        /// </summary>
        public abstract int MaxSizeReport { get; }
        /// <summary>
        /// The list of available measures to display in the "ListAvailable".
        /// </summary>
        public abstract List<object> AvailableMeasures { get; }
        /// <summary>
        /// The list of available measures reports to display in the "ListAvailableReport".
        /// </summary>
        public abstract List<object> AvailableMeasuresReport { get; }

        /// <summary>
        /// Both collections share one handler, so any add, remove or move in either list marks the
        /// page as changed.
        /// </summary>
        public MeasuresListViewModel(ILoggerFactory logP,
             IUtilInfo util, IMessenger messenger, IPrefService prefs, IUIService uiService, IUIDialog dialog,
             IShellNavigationService navigation, IVComService vcomService) : base(logP, navigation, util, messenger, prefs, uiService, dialog, vcomService, true)
        {
            _IsChanged = false;
            _LoadedMeasures = new ObservableCollection<object>();
            _LoadedMeasuresReport = new ObservableCollection<object>();
            _LoadedMeasures.CollectionChanged += LoadedMeasures_CollectionChanged;
            _LoadedMeasuresReport.CollectionChanged += LoadedMeasures_CollectionChanged;
        }

        /// <summary>
        /// Builds the working header copy before the base initialization runs; a failure is logged
        /// and shown as a toast, and base.Initialize still runs because the exception is caught.
        /// </summary>
        public override async Task Initialize()
        {
            try
            {
                // read scontrino headers (if not already read)
                if (_SessionService.AnaSrv.ReportHeaders == null)
                {
                    // MEAS_E logs through Logger.E, so this progress message is written at error
                    // level, prefixed with the caller name "Initialize".
                    MEAS_E("Loading scontrino headers");
                    ScontrinoBusy = true;
                    bool ret = await _SessionService.ScontrinoHeaderRead();
                    MEAS_E($"Loaded={ret} scontrino headers: {_SessionService.AnaSrv?.ReportHeaders?.FullHeader}");
                }

                // Headers can still be null here if the read above returned false, in which case
                // _ScontrinoHeaders stays null and all header getters return "".
                if (_SessionService.AnaSrv?.ReportHeaders != null)
                {
                    // When J1 is true the working copy is built from the whole header string and
                    // only ScontrinoFull is refreshed; otherwise a Copy of the session headers is
                    // edited row by row.
                    if (J1)
                    {
                        _ScontrinoHeaders = new Headers(_SessionService.AnaSrv.ReportHeaders.FullHeader!);
                        OnPropertyChanged(nameof(ScontrinoFull));
                    }
                    else
                    {
                        // Edits go into this copy and not into the session's ReportHeaders, which
                        // is what lets IsScontrinoChanged detect a difference by comparing the
                        // two.
                        _ScontrinoHeaders = _SessionService.AnaSrv.ReportHeaders.Copy();
                        OnPropertyChanged(nameof(Scontrino1)); OnPropertyChanged(nameof(Scontrino2)); OnPropertyChanged(nameof(Scontrino3)); OnPropertyChanged(nameof(Scontrino4));
                        OnPropertyChanged(nameof(Scontrino5)); OnPropertyChanged(nameof(Scontrino6));
                    }
                }
            }
            catch (Exception ex)
            {
                MEAS_E("Init", ex);
                PromptToast(LanguageManager.Instance[FEC.CentralWeighingCommunicationFailure]);
            }
            finally
            {
                ScontrinoBusy = false;
            }


            // Runs after the header work, whether it succeeded or not.
            await base.Initialize();
        }

        /// <summary>
        /// Declared async void as an override, so the prompt and any save it triggers run after the
        /// caller has already returned; errors are only logged.
        /// </summary>
        public override async void OnDisappearing()
        {
            try
            {
                base.OnDisappearing();
                // IsChanged is set by list changes and by header edits, and cleared only at the
                // end of Save.
                if (IsChanged)
                {
                    if (await PromptDisplayOnMainThread(new AlertMessage(LanguageManager.Instance[LAB.FUNCTIONS_AND_CALIBRATIONS],
                        LanguageManager.Instance[LAB.THERE_ARE_UNSAVED_CHANGES_DO_YOU_WANT_TO_SAVE],
                        LanguageManager.Instance[LAB.SAVE],
                        LanguageManager.Instance[LAB.SETTINGS], false)))
                    {
                        // Starts the command generated from Save without awaiting it; Save takes
                        // no parameter, so the false argument has no effect on it.
                        this.SaveCommand.Execute(false);
                    }
                }
            }
            catch(Exception ex)
            {
                Logger.E("MLVM.Disapp.Generic", ex);
            }
        }

        #region Public Properties
        /// <summary>
        /// These flags let the view enable buttons; each one is refreshed by the setter of its
        /// matching selection property.
        /// </summary>
        public bool AvailableMeasureIsSelected => AvailableMeasureSelected != null;
        public bool AvailableMeasureReportIsSelected => AvailableMeasureReportSelected != null;
        public bool LoadedMeasureIsSelected => LoadedMeasureSelected != null;
        public bool LoadedMeasureReportIsSelected => LoadedMeasureReportSelected != null;
        public ObservableCollection<object> LoadedMeasures => _LoadedMeasures;
        public ObservableCollection<object> LoadedMeasuresReport => _LoadedMeasuresReport;


        /// <summary>
        /// SetProperty returns false when the new value equals the old one, so the IsSelected
        /// notification is raised only on a real change.
        /// </summary>
        public object AvailableMeasureSelected
        {
            get => _AvailableMeasureSelected;
            set
            {
                if (SetProperty(ref _AvailableMeasureSelected, value))
                {
                    OnPropertyChanged(nameof(AvailableMeasureIsSelected));
                }
            }
        }

        public object? AvailableMeasureReportSelected
        {
            get => _AvailableMeasureReportSelected;
            set
            {
                if (SetProperty(ref _AvailableMeasureReportSelected, value))
                {
                    OnPropertyChanged(nameof(AvailableMeasureReportIsSelected));
                }
            }
        }

        public object? LoadedMeasureSelected
        {
            get => _LoadedMeasureSelected;
            set
            {
                if (SetProperty(ref _LoadedMeasureSelected, value))
                {
                    OnPropertyChanged(nameof(LoadedMeasureIsSelected));
                }
            }
        }


        public object? LoadedMeasureReportSelected
        {
            get => _LoadedMeasureReportSelected;
            set
            {
                if (SetProperty(ref _LoadedMeasureReportSelected, value))
                {
                    OnPropertyChanged(nameof(LoadedMeasureReportIsSelected));
                }
            }
        }

        /// <summary>
        /// Shown to the view while the header read in Initialize is in progress.
        /// </summary>
        public bool ScontrinoBusy
        {
            get => _ScontrinoBusy;
            set => SetProperty(ref _ScontrinoBusy, value);
        }

        /// <summary>
        /// Evaluates to 24.
        /// </summary>
        public int MaxLengthScontrino => 6 * 4;

        // string full representation of scontrino
        public string ScontrinoFull
        {
            // Returns "" rather than null when no headers were loaded, so bindings always get a
            // string.
            get => _ScontrinoHeaders?.FullHeader ?? "";
            set
            {
                // A value typed while no headers are loaded is dropped; otherwise it is stored and
                // compared with the session copy to update IsChanged.
                if (_ScontrinoHeaders != null)
                {
                    _ScontrinoHeaders.FullHeader = value;
                    IsScontrinoChanged();
                }
            }
        }

        /// <summary>
        /// Scontrino1 to Scontrino6 map to Row0 to Row5 of the working copy; each setter rechecks
        /// for changes even when the copy is null, where IsScontrinoChanged just returns false.
        /// </summary>
        public string Scontrino1
        {
            get => _ScontrinoHeaders == null ? "" : _ScontrinoHeaders.Row0;
            set
            {
                if (_ScontrinoHeaders != null)
                    _ScontrinoHeaders.Row0 = value;
                IsScontrinoChanged();
            }
        }

        public string Scontrino2
        {
            get => _ScontrinoHeaders == null ? "" : _ScontrinoHeaders.Row1;
            set
            {
                if (_ScontrinoHeaders != null)
                    _ScontrinoHeaders.Row1 = value;
                IsScontrinoChanged();
            }
        }

        public string Scontrino3
        {
            get => _ScontrinoHeaders == null ? "" : _ScontrinoHeaders.Row2;
            set
            {
                if (_ScontrinoHeaders != null)
                    _ScontrinoHeaders.Row2 = value;
                IsScontrinoChanged();

            }
        }

        public string Scontrino4
        {
            get => _ScontrinoHeaders == null ? "" : _ScontrinoHeaders.Row3;
            set
            {
                if (_ScontrinoHeaders != null)
                    _ScontrinoHeaders.Row3 = value;
                IsScontrinoChanged();

            }
        }

        public string Scontrino5
        {
            get => _ScontrinoHeaders == null ? "" : _ScontrinoHeaders.Row4;
            set
            {
                if (_ScontrinoHeaders != null)
                    _ScontrinoHeaders.Row4 = value;
                IsScontrinoChanged();

            }
        }

        public string Scontrino6
        {
            get => _ScontrinoHeaders == null ? "" : _ScontrinoHeaders.Row5;
            set
            {
                if (_ScontrinoHeaders != null)
                    _ScontrinoHeaders.Row5 = value;
                IsScontrinoChanged();
            }
        }

        #endregion



        #region Commands
        /// <summary>
        /// RelayCommand generates SaveCommand from this method; OnDisappearing relies on that
        /// generated command.
        /// </summary>
        [RelayCommand]
        public async Task Save()
        {
            try
            {
                // Comparing against the session's header avoids a write when nothing was edited;
                // this call also sets IsChanged as a side effect.
                if (IsScontrinoChanged())
                {
                    MEAS_I("Saving scontrino");
                    // A failed header write only logs and shows a toast; saving the measure and
                    // report lists continues.
                    if (!await _SessionService.ScontrinoHeaderWrite(_ScontrinoHeaders))
                    {
                        MEAS_E("Saving scontrino error");
                        PromptToast(LanguageManager.Instance[FEC.CentralWeighingCommunicationFailure]);
                    }
                }

                // Sent to recipients registered for token 0 before the configuration update is
                // issued.
                _Messenger.Send<MessageSettingsSaving, int>(new MessageSettingsSaving(this, "MeasuresList.Save"), 0);

                // The subclass converts its loaded lists into (analWord, woPosData) pairs; any
                // exception thrown there reaches the catch below and is shown as an alert.
                AnalyzerConfiguration configuration = new AnalyzerConfiguration() {

                    AnalysesList = GetAnalysesList(),
                    ReportsList = GetReportsList()
                };

                await _SessionService.UpdateConfigurationMeasList(configuration);

            }
            catch (Exception ex)
            {
                await PromptDisplayOnMainThread(new AlertMessage(LanguageManager.Instance[LAB.ERRORS],
                     ex.Message,
                     LanguageManager.Instance[LAB.CLOSE], false));
            }
            finally
            {
                // Runs even when the save threw, so the page stops prompting for unsaved changes
                // after any attempt.
                IsChanged = false;

            }
        }

        /// <summary>
        /// Implemented by each concrete page to turn LoadedMeasures and LoadedMeasuresReport into
        /// the pairs that AnalyzerConfiguration expects.
        /// </summary>
        protected abstract List<(byte analWord, short woPosData)> GetAnalysesList();
        protected abstract List<(byte analWord, short woPosData)> GetReportsList();


        #region AddCommands
        /// <summary>
        /// Every read of this property builds a new Command; subclasses may override it to change
        /// how items are added.
        /// </summary>
        public virtual ICommand AddMeasureCommand
        {
            get
            {
                return new Command(() =>
                {
                    try
                    {
                        // The item is appended silently only while there is room; for example,
                        // with MaxSizeMeasures 5 and five items already loaded, the call does
                        // nothing, and no check stops the same item being added twice.
                        if (AvailableMeasureSelected != null && LoadedMeasures.Count < MaxSizeMeasures)
                        {
                            LoadedMeasures.Add(AvailableMeasureSelected);
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.E("Add.Generic", ex);
                    }

                });
            }
        }


        public virtual ICommand AddMeasureReportCommand
        {
            get
            {
                return new Command(() =>
                {
                    try
                    {
                        if (AvailableMeasureReportSelected != null && LoadedMeasuresReport.Count < MaxSizeReport)
                        {
                            LoadedMeasuresReport.Add(AvailableMeasureReportSelected);
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.E("AddReport.Generic", ex);
                    }

                });
            }
        }
        #endregion

        #region MoveCommands
        /// <summary>
        /// Moves the selected measure one place toward the top, as a remove followed by an insert,
        /// which fires two CollectionChanged events and so marks the page as changed.
        /// </summary>
        public ICommand MoveUpCommand
        {
            get
            {
                return new Command(() =>
                {
                    try
                    {
                        if (LoadedMeasureSelected == null)
                        {
                            return;
                        }
                        var current = LoadedMeasures.IndexOf(LoadedMeasureSelected);

                        // Index 0 is already the top and -1 means the selection is not in the
                        // list; both leave the list unchanged.
                        if (current <= 0)
                        {
                            return;
                        }
                        var item = LoadedMeasures[current];
                        LoadedMeasures.RemoveAt(current);
                        LoadedMeasures.Insert(current - 1, item);
                        // With [A, B, C] and B selected at index 1, B is removed and reinserted at
                        // 0, giving [B, A, C]; the moved item is assigned back so it stays
                        // selected.
                        LoadedMeasureSelected = item;
                    }
                    catch (Exception ex)
                    {
                        Logger.E("Up.Generic", ex);
                    }
                }
                );
            }
        }

        public ICommand MoveUpReportCommand
        {
            get
            {
                return new Command(() =>
                {
                    try
                    {
                        if (LoadedMeasureReportSelected == null)
                        {
                            return;
                        }
                        var current = LoadedMeasuresReport.IndexOf(LoadedMeasureReportSelected);

                        if (current <= 0)
                        {
                            return;
                        }
                        var item = LoadedMeasuresReport[current];
                        LoadedMeasuresReport.RemoveAt(current);
                        LoadedMeasuresReport.Insert(current - 1, item);
                        LoadedMeasureReportSelected = item;
                    }
                    catch (Exception ex)
                    {
                        Logger.E("UpReport.Generic", ex);

                    }
                }
                );
            }
        }

        /// <summary>
        /// Mirror of MoveUpCommand; the last index cannot move further, so the guard rejects
        /// current equal to Count - 1.
        /// </summary>
        public ICommand MoveDownCommand
        {
            get
            {
                return new Command(() =>
                {
                    try
                    {
                        if (LoadedMeasureSelected == null)
                        {
                            return;
                        }
                        var current = LoadedMeasures.IndexOf(LoadedMeasureSelected);

                        // For [A, B, C], index 2 is the last and is rejected; index 1 moves to 2,
                        // giving [A, C, B].
                        if (current < 0 || current >= LoadedMeasures.Count - 1)
                        {
                            return;
                        }
                        var item = LoadedMeasures[current];
                        LoadedMeasures.RemoveAt(current);
                        LoadedMeasures.Insert(current + 1, item);
                        LoadedMeasureSelected = item;
                    }
                    catch (Exception ex)
                    {
                        Logger.E("Down.Generic", ex);

                    }
                }
                );
            }
        }
        public ICommand MoveDownReportCommand
        {
            get
            {
                return new Command(() =>
                {
                    try
                    {
                        if (LoadedMeasureReportSelected == null)
                        {
                            return;
                        }
                        var current = LoadedMeasuresReport.IndexOf(LoadedMeasureReportSelected);

                        if (current < 0 || current >= LoadedMeasuresReport.Count - 1)
                        {
                            return;
                        }
                        var item = LoadedMeasuresReport[current];
                        LoadedMeasuresReport.RemoveAt(current);
                        LoadedMeasuresReport.Insert(current + 1, item);
                        LoadedMeasureReportSelected = item;
                    }
                    catch (Exception ex)
                    {
                        Logger.E("DownReport.Generic", ex);
                    }
                }
                );
            }
        }
        #endregion
        #region DeleteCommand
        /// <summary>
        /// Removes the selected measure and moves the selection to a neighbour, so repeated deletes
        /// can walk through the list.
        /// </summary>
        public ICommand DeleteCommand
        {
            get
            {
                return new Command(() =>
                {
                    try
                    {
                        if (LoadedMeasureSelected == null)
                        {
                            return;
                        }

                        var current = LoadedMeasures.IndexOf(LoadedMeasureSelected);
                        // Rejects a selection that is not found in the list, where IndexOf returns
                        // -1.
                        if (current < 0 || current > LoadedMeasures.Count - 1)
                        {
                            return;
                        }
                        LoadedMeasures.RemoveAt(current);
                        // Selection goes to the item that took the removed one's place, or to the
                        // new last item if the end was removed: deleting C from [A, B, C] leaves
                        // current 2, which is not below Count 2, so B at index 1 is selected. An
                        // emptied list leaves the old selection value as it was.
                        if (LoadedMeasures.Count > 0)
                        {
                            if (current < LoadedMeasures.Count)
                            {
                                LoadedMeasureSelected = LoadedMeasures[current];
                            }
                            else
                            {
                                LoadedMeasureSelected = LoadedMeasures[current - 1];
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.E("Delete.Generic", ex);
                    }
                }
                );
            }
        }

        public ICommand DeleteReportCommand
        {
            get
            {
                return new Command(() =>
                {
                    try
                    {
                        if (LoadedMeasureReportSelected == null)
                        {
                            return;
                        }

                        var current = LoadedMeasuresReport.IndexOf(LoadedMeasureReportSelected);
                        if (current < 0 || current > LoadedMeasuresReport.Count - 1)
                        {
                            return;
                        }
                        LoadedMeasuresReport.RemoveAt(current);
                        if (LoadedMeasuresReport.Count > 0)
                        {
                            if (current < LoadedMeasuresReport.Count)
                            {
                                LoadedMeasureReportSelected = LoadedMeasuresReport[current];
                            }
                            else
                            {
                                LoadedMeasureReportSelected = LoadedMeasuresReport[current - 1];
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.E("DeleteReport.Generic", ex);

                    }
                }
                );
            }
        }
        #endregion
        #endregion

        #region Private Methods
        /// <summary>
        /// Shared by both loaded collections; any kind of change, including the remove and insert
        /// done by a move, sets IsChanged.
        /// </summary>
        private void LoadedMeasures_CollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
        {
            IsChanged = true;
        }

        /// <summary>
        /// Returns true only when headers exist on both sides and differ, and sets IsChanged in
        /// that case; it never clears IsChanged when the two match again.
        /// </summary>
        private bool IsScontrinoChanged()
        {

            // Without both copies there is nothing to compare, so this reports no change.
            if (_ScontrinoHeaders == null || _SessionService.AnaSrv?.ReportHeaders == null)
                return false;
            // Follows the same J1 split as Initialize: full header strings are compared in one
            // mode, raw byte forms of the rows in the other.
            if (J1)
            {
                if (_ScontrinoHeaders.FullHeader != _SessionService.AnaSrv.ReportHeaders.FullHeader)
                {
                    IsChanged = true;
                    return true;
                }
            }
            else
            {
                // ByteArrayCompare returns true for equal arrays, so the negation detects an edit
                // in any of the six rows.
                if (!DataStructsFunctions.ByteArrayCompare(_ScontrinoHeaders.ToRawByte(), _SessionService.AnaSrv.ReportHeaders.ToRawByte()))
                {
                    IsChanged = true;
                    return true;
                }
            }
            return false;
        }
        #endregion

        #region Protected Methods
        /// <summary>
        /// CallerMemberName fills caller with the calling member's name, so a call from Save logs
        /// "Save: Saving scontrino".
        /// </summary>
        protected void MEAS_I(string message, [CallerMemberName] string caller = "MEAS_I")
        {
            Logger.I(caller + ": " + message);
        }

        /// <summary>
        /// Joins caller and message with a dot; MEAS_E("Init", ex) called from Initialize logs
        /// "Initialize.Init" together with the exception, which may be null.
        /// </summary>
        protected void MEAS_E(string message, Exception? ex = null, [CallerMemberName] string caller = "MEAS_E")
        {
            Logger.E(caller + "." + message, ex);
        }
        #endregion 
    }
}
