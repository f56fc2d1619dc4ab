/*
 * Drives the screen for editing one intervention: it shows the intervention's details, its
 * editable notes and a paged list of its samples, and lets the user save, print, edit or delete
 * samples. Prepare only stores the navigation parameter. Initialize and OnAppearing then copy the
 * notes and samples into bindable state, and OnAppearing also subscribes to toast and
 * print-progress messages. Editing the notes sets IsChanged. Leaving the page, editing, printing
 * or deleting a sample first goes through CheckIsChangedOnClosing, which offers to save. Print
 * progress messages are matched to a listed sample and move its progress indicator.
 */
using EllaLio.Core.Data.Analyzer;
using EllaLio.Core.Report;
using EllaLio.Extensions;
using AASW15.Extensions;
using AASW15.Functions;
using AASW15.Interfaces;
using AASW15.Models;
using AASW15.Services;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Extensions.Logging;
using Microsoft.Maui.Controls;
using MITEVEX.Lang.Core;
using MITEVEX.Utility.Core;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using AASW15.Localization;
using EllaLio.Resources;

namespace AASW15.ViewModels.J1
{
    public partial class InterEditViewModel : BaseContentViewModel<InterEditInfo>
    {
        /// <summary>
        /// Used by Save to persist the intervention and by the delete command to remove a sample
        /// together with its average.
        /// </summary>
        private readonly IMemoriesService _MemoriesService;
        /// <summary>
        /// Read once at construction; its ReportExportAvgSample flag decides whether average-type
        /// samples are added to the list.
        /// </summary>
        private readonly ReportSettings _ReportSettings;

        /// <summary>
        /// Navigation parameter set by Prepare; until then it is null despite the initializer,
        /// which is why most members read it with null-conditional access.
        /// </summary>
        private InterEditInfo _Parameter = null!;

        /// <summary>
        /// Full sample list for the intervention, rebuilt by LoadMemorySettingsToViewExternal; the
        /// view pages through it via VisibleSamples.
        /// </summary>
        public ObservableCollection<TabSample> Samples { get; } = [];
        /// <summary>
        /// Editable copy of the intervention's notes; it only reaches the intervention when Save
        /// passes it to UpdateFields.
        /// </summary>
        private string? _InterNotes;

        /// <summary>
        /// Zero-based index of the shown page; PageText and CurrentPage display it plus one.
        /// </summary>
        private int _Page = 0;
        private bool _PageEdit = false;
        /// <summary>
        /// Page size, static and therefore shared by every instance; with 250 samples the valid
        /// page indexes are 0, 1 and 2.
        /// </summary>
        private static int _SamplesPerPage = 100;

        public InterEditViewModel(ILoggerFactory logP, IShellNavigationService navigation, IUtilInfo util, IMessenger messenger, IPrefService prefs,
            IUIService uiService, IUIDialog dialog, IVComService vcomService, IMemoriesService memoriesService
        ) : base(logP, navigation, util, messenger, prefs, uiService, dialog, vcomService, true)
        {
            // Sets up the header and hides the footer; no data is loaded until Prepare and
            // Initialize run.
            _MemoriesService = memoriesService;
            _ReportSettings = PrefProvider.Instance.ReportSettings(_UtilInfo);
            HeaderText = LanguageManager.Instance[3710];
            FooterVisibled = false;
        }

        /// <summary>
        /// Only stores the parameter, so the bindings stay empty until Initialize or OnAppearing
        /// loads data.
        /// </summary>
        public override void Prepare(InterEditInfo parameter)
        {
            try
            {
                INT_I($"Preparing inter #{parameter?.Intervento?.Id}");

                _Parameter = parameter;
            }
            catch (Exception ex) { INT_E("Generic", ex); }
        }

        public override async Task Initialize()
        {
            try
            {
                // The base initialization runs before loading; Busy is reset in finally even if
                // loading throws.
                await base.Initialize();
                INT_I($"Initing inter #{_Parameter?.Intervento?.Id}");

                Busy = true;

                LoadMemorySettingsToView(_Parameter?.Intervento);
            }
            catch (Exception ex) { INT_E("Generic", ex); }
            finally { Busy = false; }
        }

        public override void OnAppearing()
        {
            try
            {
                // The view can appear without Prepare being called; then the parameter is taken
                // from yk and every binding is refreshed.
                if (_Parameter == null && yk is not null)
                {
                    Prepare(yk);
                    OnPropertyChanged(string.Empty);
                }

                base.OnAppearing();
                INT_I($"Appearing inter #{_Parameter?.Intervento?.Id}");

                // Rebuilds the sample list every time the page appears, so it follows the
                // intervention's current Samples.
                LoadMemorySettingsToViewExternal(_Parameter?.Intervento);

                // IsChanged starts from ShowNext, so with ShowNext true the save prompt appears on
                // leaving even without edits.
                IsChanged = _Parameter?.ShowNext ?? false;
                OnPropertyChanged(nameof(IsChanged));

                // Translation messages become toasts, keyed by this instance's ToString; print
                // progress is routed to PrintProgress under the key "InterEdit".
                this.SubscribeOnMainThread<MessageTranslation>(msg =>
                {
                    // Toast
                    PromptToast(msg.MessageStr);
                }, ToString(), false);

                this.SubscribeOnMainThread<MessageProgressPrinting>(PrintProgress, "InterEdit", false);
            }
            catch (Exception ex) { INT_E("Generic", ex); }
        }

        /// <summary>
        /// Declared async void, so the try block is the only place where errors from the awaited
        /// save prompt are handled.
        /// </summary>
        public override async void OnDisappearing()
        {
            try
            {
                base.OnDisappearing();
                INT_I($"Disappearing inter #{_Parameter?.Intervento?.Id}. IsChanged:{IsChanged}");

                // Runs after base.OnDisappearing, so unsaved notes are offered for saving as the
                // page goes away.
                await CheckIsChangedOnClosing();
            }
            catch (Exception ex) { INT_E("Generic", ex); }
        }

        /// <summary>
        /// Ignores messages whose MemoryDatabaseId differs from the current customer id, so
        /// progress for other customers never touches this list.
        /// </summary>
        private void PrintProgress(MessageProgressPrinting printMsg)
        {
            try
            {
                // Controllo materia
                if (printMsg.MemoryDatabaseId != _Parameter?.Customer?.Id) return;

                INT_I($"Printo progresss={printMsg}, stage={_SessionService.Stage}");

                // Grafico
                if ((_SessionService.Stage == e_SessionStage.Print) && ((printMsg.Progress >= 0) && (printMsg.Progress <= 100)) || (printMsg.Progress == 100))
                {
                    PrintProgressUpdater(printMsg.Progress, printMsg.SampleNumber);
                }
            }
            catch (Exception ex) { INT_E("Generic", ex); }
        }

        /// <summary>
        /// A null sample number means the average: the first average-type sample is chosen, or the
        /// first sample if none exists; otherwise the sample is matched by Number. Exceptions are
        /// swallowed silently.
        /// </summary>
        private void PrintProgressUpdater(int progress, uint? sampleNumOrNullForAvg)
        {
            try
            {
                if (Samples?.Count > 0)
                {
                    TabSample? selectedItem = null;
                    if (sampleNumOrNullForAvg == null)
                    {
                        selectedItem = Samples?.FirstOrDefault(s => Record.IsAverage(s.Type));
                        if (selectedItem == null)
                        {
                            selectedItem = Samples?.First();
                        }
                    }
                    else
                    {
                        selectedItem = Samples?.FirstOrDefault(s => s.Number == sampleNumOrNullForAvg);
                    }

                    if (selectedItem != null)
                    {
                        INT_I($"Print sample progress={progress}% for sample ID={selectedItem?.Id} #{selectedItem?.Number}, stage={_SessionService.Stage}");
                        selectedItem?.ProgressUpdate(progress);
                        // Raising Samples makes the bindings re-read the progress of the updated
                        // item.
                        OnPropertyChanged(nameof(Samples));
                    }
                    else
                    {
                        INT_W($"Print sample progress={progress}% can't find sample #{sampleNumOrNullForAvg}, stage={_SessionService.Stage}");
                    }
                }
            }
            catch { /* Nothing to do */ }
        }

        /// <summary>
        /// Shows a localized placeholder when the customer name is blank, and Logger.Trim keeps it
        /// to 15 characters; SiteTagNav does the same with the site tag.
        /// </summary>
        public string SlotCustomerNav => Logger.Trim(string.IsNullOrWhiteSpace(_Parameter?.Customer?.Name) ? LanguageManager.Instance[262] : $"{_Parameter?.Customer?.Name}", 15);

        public string SiteTagNav => Logger.Trim(string.IsNullOrWhiteSpace(_Parameter?.Sito?.Tag) ? LanguageManager.Instance[263] : $"{_Parameter?.Sito?.Tag}", 15);

        public string InterDate => _Parameter?.Intervento?.DateFormatted ?? "";

        public string InterDateOnly => _Parameter?.Intervento?.DateOnlyFormatted ?? "";

        public string InterOperator => _Parameter?.Intervento?.Operator ?? "";

        /// <summary>
        /// The mode is translated using the J1Americas constant, and translation problems are
        /// logged through INT_E.
        /// </summary>
        public string InterMode => _Parameter?.Intervento?.DataloggerMode.ToTrans(Constants.J1Americas, l => INT_E(l))
            ?? "";

        public string InterFuel => _Parameter?.Intervento?.FuelName() ?? "";

        public string InterAltitude => _Parameter?.Intervento?.InterAltitude ?? "";

        /// <summary>
        /// Falls back to "---" only when the parameter or intervention is null; the percent sign is
        /// always appended.
        /// </summary>
        public string InterRhAir => (_Parameter?.Intervento?.RhAir.ToString() ?? "---") + " %";

        public string InterNotes
        {
            get { return _InterNotes!; }
            // Flags a change only for a non-null value that differs from the stored Notes while an
            // intervention exists. Typing the original text back does not clear IsChanged.
            // Initialize assigns Notes itself, so loading raises no flag.
            set
            {
                if (value != null && _Parameter?.Intervento != null && _Parameter?.Intervento.Notes != value)
                { 
                    IsChanged = true;
                }
                SetProperty(ref _InterNotes, value!);
            }
        }
        public int MaxLengthNotes => 40;

        /// <summary>
        /// Returns a new collection on every read; for page index 1 it skips 100 and takes the next
        /// 100.
        /// </summary>
        public ObservableCollection<TabSample> VisibleSamples => new(Samples?.Skip(_Page * _SamplesPerPage).Take(_SamplesPerPage) ?? []);
        /// <summary>
        /// True only when there are more samples than one page holds, i.e. above 100.
        /// </summary>
        public bool NeedsPagination => (Samples?.Count) > _SamplesPerPage;
        /// <summary>
        /// Total pages is Count / 100 + 1 using integer division; 250 samples give 250 / 100 + 1 =
        /// 3, shown as "1/3".
        /// </summary>
        public string PageText => (_Page + 1) + "/" + (Samples?.Count / _SamplesPerPage + 1);

        public bool PageEdit
        {
            get => _PageEdit;
            set => SetProperty(ref _PageEdit, value);
        }

        public string CurrentPage
        {
            get => (_Page + 1).ToString();
            // Accepts whole numbers from 1 to Count / 100 + 1; other input leaves the page
            // unchanged. Edit mode always ends and the page text and list are refreshed either
            // way; with 250 samples, "3" selects index 2 and "4" is ignored.
            set
            {
                if (int.TryParse(value, out int cur) && (cur >= 1))
                {
                    if (cur <= (Samples?.Count / _SamplesPerPage + 1))
                    {
                        _Page = cur - 1;
                    }
                }

                PageEdit = false;
                OnPropertyChanged(nameof(PageEdit));
                OnPropertyChanged(nameof(PageText));
                OnPropertyChanged(nameof(VisibleSamples));
            }
        }

        public bool SamplesAreVisibles => Samples?.Count > 0;

        public ICommand IncPage
        {
            // A new Command is built on each get. The upper bound Count / 100 matches the highest
            // page CurrentPage accepts.
            get => new Command
            (
                () =>
                {
                    int numPages = (Samples?.Count ?? 0) / _SamplesPerPage;
                    if (_Page < numPages) { _Page++; }
                    OnPropertyChanged(nameof(VisibleSamples));
                    OnPropertyChanged(nameof(PageText));
                }
            );
        }

        public ICommand DecPage
        {
            get => new Command
            (
                () =>
                {
                    if (_Page > 0) { _Page--; }
                    OnPropertyChanged(nameof(VisibleSamples));
                    OnPropertyChanged(nameof(PageText));
                }
            );
        }

        public ICommand SaveWpfCommand
        {
            // Runs Save with onlySave false, so a successful save also navigates away.
            get => new Command
            (
                async () => await SaveCommand.ExecuteAsync(false)
            );
        }

        /// <summary>
        /// Generazione <see cref="SaveCommand"/>: sorgente vm <see cref="InterEditViewModel.Save(bool)"/>
        /// </summary>
        /// <param name="onlySave">Cosa fare dopo il salvataggio: false torno indietro, stando al prompt, true niente d'ulteriore</param> 
        [RelayCommand]
        public async Task Save(bool onlySave)
        {
            try
            {
                Busy = true;

                // Update dati
                _Parameter?.Intervento?.UpdateFields(InterNotes);

                // Salvataggio dati
                await _MemoriesService?.SaveIntervento(_Parameter?.Intervento);
                INT_I($"Saved intervento #{_Parameter?.Intervento?.Id}");

                // Cleared only after a successful save; on an exception IsChanged stays set and
                // the error toast is shown instead.
                IsChanged = false;

                // Toast
                PromptToast(string.Format(LanguageManager.Instance[3717], LanguageManager.Instance[3710]));

                // Ritorno indietro
                if (onlySave) 
                { 
                    INT_I($"Saving inter #{_Parameter?.Intervento?.Id} OK. No further navigation required");
                }
                else if (_Parameter?.GotoArchive ?? false)
                {
                    // When the page was opened with GotoArchive, saving returns to the analysis
                    // archive rather than the previous page.
                    await _Dialog.NavigateFromMaster<AnalysisArchiveViewModel>(_shellNavigationService);
                }
                else
                {
                    GoBackContentPageCommand.Execute(null);
                }
            }
            catch (Exception ex)
            {
                INT_E("Save error", ex);
                PromptToast(LanguageManager.Instance[3359]);
            }
            finally { Busy = false; }
        }

        [RelayCommand]
        public async Task EditSample(TabSample sample)
        {
            try
            {
                INT_I($"Editing sample #{sample?.Id}");

                // Offers to save edited notes before leaving for the sample editor.
                await CheckIsChangedOnClosing();

                // Builds report data for this sample alone and takes its first entry; null means
                // nothing could be generated.
                ReportData? reportData = (_Parameter?.Customer?.PrintGenerationJ1(_Parameter?.Sito, _Parameter?.Intervento,
                    [sample]))!
                    .FirstOrDefault();

                if (reportData == null)
                {
                    INT_E("Null ReportData");
                    PromptToast(LanguageManager.Instance[61]);
                }
                else
                {
                    // Average samples are looked up by the localized average label, and others by
                    // their number as text, before the measures are attached to the sample.
                    sample.SetVolatileMeasures(reportData
                        .GetValidPrintMeasuresForSampleNumber(Record.IsAverage(sample.Type)
                            ? LanguageManager.Instance[ID.STAMPA_AVGDAMEMORIA] : $"{sample?.Number}", sample.Type));

                    await NavigateTo<AnalysisEditSampleViewModel, AnalysisEditSampleViewModelParameter>(
                        new (
                            _Parameter?.Customer,
                            _Parameter?.Sito,
                            _Parameter?.Intervento,
                            sample,
                            false));
                }
            }
            catch (Exception ex)
            {
                INT_E($"Failed opening #{sample?.Id}", ex);
                PromptToast(LanguageManager.Instance[61]);
            }
        }

        // Override gestione refresh tastiera
        public override ICommand GoBackContentPageCommand
        {
            get => new Command<int?>
            (async (int? depth) =>
                {
                    try
                    {
                        INT_I($"Go back editing inter #{_Parameter?.Intervento?.Id}, depth:{depth}");

                        // Torno indietro
                        if (depth == 3 && (_Parameter?.GotoArchive ?? false))
                        {
                            await _Dialog.NavigateFromMaster<AnalysisArchiveViewModel>(_shellNavigationService);
                        }
                        // Caso generale
                        else
                        {
                            base.GoBackContentPageCommand.Execute(depth);
                        }
                    }
                    catch (Exception ex)
                    {
                        INT_E("Back error", ex);
                    }
                }
            );
        }

        public ICommand PrintCommand
        {
            get => new Command<TabSample>(async singleSample =>
            {
                try
                {
                    INT_I($"Print sample #{singleSample?.Id}");

                    await CheckIsChangedOnClosing();

                    uint? num = singleSample?.Number;
                    // Average samples are printed with a null number, which PrintProgressUpdater
                    // maps back to the average row.
                    if (Record.IsAverage(singleSample?.Type)) { num = null; }

                    INT_I($"Print customer #{_Parameter?.Customer?.Id}, sito #{_Parameter?.Sito?.Id}, inter #{_Parameter?.Intervento?.Id}, sample #{num}");

                    // Passes the ids of all the intervention's samples; a missing customer id
                    // makes .Value throw, which the catch turns into the print-error toast, as it
                    // does a false result.
                    if (!_SessionService.PrintDbStart(
                        (_Parameter?.Customer?.Id)!.Value,
                        _Parameter?.Intervento?.Id,
                        num,
                        _Parameter?.Intervento?.Samples?.Select(s => s.Id).ToList()
                    ))
                    {
                        throw new Exception("Print false");
                    }
                }
                catch (Exception ex)
                {
                    INT_E("Print error", ex);
                    PromptToast(LanguageManager.Instance[3165]);
                }
            });
        }

        public ICommand DeleteSampleCommand
        {
            get => new Command<TabSample>(async singleSample =>
            {
                try
                {
                    INT_I($"Delete sample #{singleSample?.Id}");

                    // Busy is set before the confirmation; cancelling returns early but still
                    // passes through finally, which clears it.
                    Busy = true;

                    await CheckIsChangedOnClosing();

                    if (!await _Dialog.PromptDisplayOnMainThread(AlertMessage.YesCancelQuestion($"{LanguageManager.Instance[2931]}{Environment.NewLine}{LanguageManager.Instance[2824]}")))
                    {
                        INT_W($"User canceled deletion of sample #{singleSample?.Id}");
                        return;
                    }

                    await _MemoriesService
                        .DeleteSampleAndAverage(_Parameter?.Intervento, singleSample);
                    
                    // Reloads the list so the removed sample, and an average deleted with it,
                    // disappear from the view.
                    LoadMemorySettingsToViewExternal(_Parameter?.Intervento);

                    INT_I($"Deleted sample #{singleSample?.Id} from intervento #{_Parameter?.Intervento?.Id}");
                }
                catch (Exception ex)
                {
                    INT_E($"Delete sample #{singleSample?.Id} failed", ex);
                    PromptToast(LanguageManager.Instance[61]);
                }
                finally { Busy = false; }
            });
        }

        private void LoadMemorySettingsToView(TabIntervento? intervento)
        {
            if (intervento == null) { return; }

            InterNotes = intervento.Notes;
            // An empty property name tells the bindings that every property changed, after the
            // notes are loaded.
            OnPropertyChanged(string.Empty);

            // Aggiorno anche samples
            LoadMemorySettingsToViewExternal(intervento);
        }

        private void LoadMemorySettingsToViewExternal(TabIntervento? intervento)
        {
            if (intervento == null) { return; }

            Samples.Clear();

            // I dati arrivano da archivio? Gestione per inibire 
            if (!_Parameter.GotoArchive)
            {
                if (intervento.Samples?.Count > 0)
                {
                    foreach (TabSample s in intervento.Samples)
                    {
                        // Non-average samples are always listed; average ones only when the report
                        // settings allow exporting them. Each listed sample starts at progress
                        // 100.
                        if (!Record.IsAverage(s.Type) || _ReportSettings.ReportExportAvgSample)
                        {
                            // In archivio non visualizzo icona stampanti   
                            s.ProgressUpdate(100);
                            Samples.Add(s);
                        }
                    }
                }
            }

            // Notifies every sample-derived property, because VisibleSamples, NeedsPagination and
            // PageText are computed from Samples.
            OnPropertyChanged(nameof(Samples));
            OnPropertyChanged(nameof(SamplesAreVisibles));
            OnPropertyChanged(nameof(VisibleSamples));
            OnPropertyChanged(nameof(NeedsPagination));
            OnPropertyChanged(nameof(PageText));
        }

        /// <summary>
        /// Calls Save with onlySave true, so confirming saves without navigating; cancelling leaves
        /// IsChanged set, so the prompt can appear again later.
        /// </summary>
        private async Task CheckIsChangedOnClosing()
        {
            if (IsChanged)
            {
                INT_I($"Prompting inter #{_Parameter?.Intervento?.Id}");

                if (await PromptDisplayOnMainThread(
                        new AlertMessage(
                            LanguageManager.Instance[2900]
                            , string.Format(LanguageManager.Instance[3716], LanguageManager.Instance[3710])
                            , LanguageManager.Instance[47] // OK
                            , LanguageManager.Instance[LangID.CANCEL] // ANNULLA
                            , false)))
                {
                    INT_I($"Saving inter");
                    await SaveCommand.ExecuteAsync(true);
                    INT_I($"Saved inter");
                }
                else
                {
                    INT_W($"User discaring changes to inter");
                }
            }
        }

        /// <summary>
        /// Logging helpers put the calling member name in front of the message; the error variant
        /// separates the two with a dot and passes the exception along.
        /// </summary>
        private void INT_I(string message, [CallerMemberName] string caller = "INT_I") => Logger.I($"{caller}: {message}");
        private void INT_W(string message, [CallerMemberName] string caller = "INT_W") => Logger.W($"{caller}: {message}");
        private void INT_E(string message, Exception? ex = null, [CallerMemberName] string caller = "INT_E") => Logger.E($"{caller}.{message}", ex);
    }
}
