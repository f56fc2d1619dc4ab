/*
 * Drives a page that edits one site's tag, manufacturer, model, serial and notes, and lists that
 * site's interventions with actions to share, print, delete and add them. Prepare stores the
 * SiteEditInfo parameter. Initialize and OnAppearing copy the site and its interventions into
 * bindable properties, and the field setters raise IsChanged when a value differs from the stored
 * site. The flags _WaitingSiteSelected and _ReceivedExternalSite stop reloads while the user picks
 * another site from the site list, whose choice arrives on a messenger channel and replaces or
 * refreshes the current site. Save writes the fields back through the memories service, and when a
 * different site was picked it moves interventions off the first site shown and deletes that site.
 * Leaving the page or starting another action first offers to save pending edits through
 * CheckIsChangedOnClosing.
 */
using MITEVEX.Utility.Core;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.Generic;
using System;
using EllaLio.Core.Report;
using AASW15.Extensions;
using AASW15.Functions;
using AASW15.Interfaces;
using AASW15.Models;
using AASW15.Report;
using AASW15.Services;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Extensions.Logging;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;

namespace AASW15.ViewModels.J1
{

    public partial class SiteEditViewModel : BaseContentViewModel<SiteEditInfo>
    {
        #region privates...

        private readonly IMemoriesService _MemoriesService;
        private readonly IAppLifecycle _App;
        private readonly IShareService _ShareService;
        private readonly ReportSettings _ReportSettings;
        /// <summary>
        /// Resolved on every access, so each text lookup goes through the current LanguageManager
        /// instance.
        /// </summary>
        private static MITEVEX.Lang.Core.LanguageManager _LM => MITEVEX.Lang.Core.LanguageManager.Instance;
        #endregion
        #region privates partials...
        /// <summary>
        /// Null until Prepare runs; the bindings and commands read it with null-conditional access
        /// and fall back to defaults.
        /// </summary>
        private SiteEditInfo? _Parameter = null;
        /// <summary>
        /// Captured only on a fresh entry with the site list button visible. If the user later
        /// swaps to a site with a different id, Save moves this site's interventions to the new
        /// site and deletes it.
        /// </summary>
        private TabSito? _SitoTabToDelete = null;
        /// <summary>
        /// True from SiteList navigation until ReceiveExistingSite runs. It blocks a second
        /// SiteList call, the reloads in Initialize and OnAppearing, and the save prompt in
        /// OnDisappearing.
        /// </summary>
        private bool _WaitingSiteSelected = false;
        /// <summary>
        /// Set to false only in the constructor in the shown code. Once a site has been received,
        /// Initialize and OnAppearing stop reloading, so the values loaded by ReceiveExistingSite
        /// stay in place.
        /// </summary>
        private bool _ReceivedExternalSite = false;

        /// <summary>
        /// Backing fields for the bindings. The site fields keep edited text until Save or SiteList
        /// pushes it into the site with UpdateFields.
        /// </summary>
        private string? _SlotDate;
        private string? _SlotAnalyserSN;
        private string? _SiteTag;
        private string? _SiteManuf;
        private string? _SiteModel;
        private string? _SiteSerial;
        private string? _SiteNotes;
        #endregion
        #region properties...

        /// <summary>
        /// Rebuilt by LoadMemorySettingsToViewExternal as the site's interventions, newest first,
        /// plus a trailing placeholder flagged FakeForAddNew that opens a new analysis.
        /// </summary>
        public ObservableCollection<TabIntervento> Interventi { get; } = [];
        #endregion

        public SiteEditViewModel(ILoggerFactory logP, IUtilInfo util, IShellNavigationService navigation,
                                 IMessenger messenger, IMemoriesService memoriesService, IPrefService prefs,
                                 IUIService uiService, IUIDialog dialog, IVComService vcomService,
                                 IAppLifecycle app, IShareService shareService) : base(logP, navigation, util, messenger, prefs, uiService, dialog, vcomService, true)
        {
            _MemoriesService = memoriesService;
            _App = app;
            _ShareService = shareService;
            // Read once here. ShowAvgIsEnabled and every Share call use this instance.
            _ReportSettings = PrefProvider.Instance.ReportSettings(_UtilInfo);
            _ReceivedExternalSite = false;

            HeaderText = _LM[263];
            FooterVisibled = false;
        }
        /// <summary>
        /// Stores the parameter first, because SiteListButtonVisible reads _Parameter and decides
        /// whether the site is captured for deletion.
        /// </summary>
        public override void Prepare(SiteEditInfo parameter)
        {
            try
            {
                SIT_I($"Preparing sito #{parameter?.Sito?.Id}");

                _Parameter = parameter;
                // Skipped while a selection is pending or after one arrived, so the site captured
                // on first entry is kept when Prepare runs again.
                if (SiteListButtonVisible && !_ReceivedExternalSite && !_WaitingSiteSelected)
                {
                    _SitoTabToDelete = parameter?.Sito;
                }

            }
            catch (Exception ex) { SIT_E("Generic", ex); }
        }
        /// <summary>
        /// Copies the customer and site fields into the view unless a site selection is pending or
        /// done. Busy is notified explicitly in finally.
        /// </summary>
        public override async Task Initialize()
        {
            try
            {
                await base.Initialize();

                SIT_I($"Initing sito #{_Parameter?.Sito?.Id}");
                Busy = true;
                if (!_WaitingSiteSelected && !_ReceivedExternalSite)
                    LoadMemorySettingsToView(_Parameter?.Customer, _Parameter?.Sito);

            }
            catch (Exception ex) { SIT_E("Generic", ex); }
            finally { Busy = false; OnPropertyChanged(nameof(Busy)); }
        }
        public override void OnAppearing()
        {
            try
            {
                // Prepare has to run before base.OnAppearing and the loads below, because they
                // read _Parameter.
                if (_Parameter == null && yk != null)
                    Prepare(yk); //per pagina aperta dopo sharing

                base.OnAppearing();

                SIT_I($"Appearing sito #{_Parameter?.Sito?.Id}");

                // Only the intervention list is rebuilt here. Returning from an intervention shows
                // the current list without overwriting unsaved field edits.
                if (!_WaitingSiteSelected && !_ReceivedExternalSite)
                    LoadMemorySettingsToViewExternal(_Parameter?.Sito);

                // With ShowNext the page starts marked as changed, so leaving or opening another
                // action prompts to save. Otherwise it starts clean, which also clears any
                // IsChanged raised while loading.
                IsChanged = _Parameter?.ShowNext ?? false;
                OnPropertyChanged(nameof(IsChanged));

                this.SubscribeOnMainThread<MessageTranslation>((msg) =>
                {
                    PromptToast(msg.MessageStr);

                }, this.ToString());

                // Subscribed under the token "SiteEdit"; PrintProgress ignores messages for other
                // customers.
                this.SubscribeOnMainThread<MessageProgressPrinting>(PrintProgress, "SiteEdit");

                // A TabSito sent on the channel derived from this type's name is handed to
                // ReceiveExistingSite.
                _messenger.Register<SiteEditViewModel, TabSito, int>(this,
                                Constants.MessengerChannel(GetType().Name),
                                (r, m) => { ReceiveExistingSite(m); });

            }
            catch (Exception ex) { SIT_E("Generic", ex); }
        }
        /// <summary>
        /// async void override. The save prompt is skipped while waiting for a site selection,
        /// because the page is then only covered by the site list.
        /// </summary>
        public async override void OnDisappearing()
        {           
            try
            {
                _messenger.Unregister<MessageTranslation>(this);
                _messenger.Unregister<MessageProgressPrinting>(this);

                if (!_WaitingSiteSelected)
                {
                    SIT_I($"Disappearing sito #{_Parameter?.Sito?.Id}. IsChanged:{IsChanged}");

                    await CheckIsChangedOnClosing();
                }
                else SIT_I("Waiting site selection");
            }
            catch (Exception ex) { SIT_E("Generic", ex); }
        }
        /// <summary>
        /// SiteAddAnalysisEnable depends on Connected, so it is re-notified whenever the session
        /// stage changes.
        /// </summary>
        protected override void SessionChangedBase(MessageSessionStageChanged m)
        {
            try
            {
                base.SessionChangedBase(m);
                OnPropertyChanged(nameof(SiteAddAnalysisEnable));
            }
            catch (Exception ex) { SIT_E("Generic", ex); }
        }
        /// <summary>
        /// Drops messages whose memory database id differs from the current customer id.
        /// </summary>
        private void PrintProgress(MessageProgressPrinting printMsg)
        {
            try
            {
                if (_Parameter?.Customer?.Id != printMsg.MemoryDatabaseId)
                    return;

                SIT_I($"Printo progresss={printMsg}, stage={_SessionService.Stage}");

                // && binds tighter than ||, so this reads (stage is Print and progress in 0..100)
                // or progress is 100. A 100 passes in any stage, while 50 outside the Print stage
                // is dropped.
                if (_SessionService.Stage == e_SessionStage.Print && printMsg.Progress >= 0 && printMsg.Progress <= 100 ||
                    printMsg.Progress == 100)
                {
                    PrintProgressUpdater(printMsg.Progress, printMsg.J1InterventoId);
                }
            }
            catch (Exception ex) { SIT_E("Generic", ex); }
        }
        /// <summary>
        /// Updates the first intervention whose id matches and notifies Interventi. A warning is
        /// logged when none matches, and any exception is swallowed.
        /// </summary>
        private void PrintProgressUpdater(int progress, uint? interId)
        {
            try
            {
                if (!interId.HasValue)
                    return;

                if (!(Interventi?.Count > 0))
                    return;

                foreach (var inter in Interventi)
                {
                    if (inter.Id == interId)
                    {
                        SIT_I($"Print inter progresss={progress}% for Inter {interId}, stage={_SessionService.Stage}");

                        inter.ProgressUpdate(progress);
                        OnPropertyChanged(nameof(Interventi));
                        return;
                    }
                }
                SIT_W($"Print inter progresss={progress}% can't finde InterId={interId}, stage={_SessionService.Stage}");
            }
            catch { }
        }
        #region binds
        /// <summary>
        /// Falls back to a localized label when the customer name is blank, then passes the text to
        /// Logger.Trim with a limit of 15.
        /// </summary>
        public string SlotCustomerNav { get => Logger.Trim(string.IsNullOrWhiteSpace(_Parameter?.Customer?.Name) ? _LM[262] : _Parameter?.Customer?.Name, 15); }
        public string SiteTagNav { get => Logger.Trim(string.IsNullOrWhiteSpace(SiteTag) ? _LM[263] : SiteTag, 15); }
        public bool SiteListButtonVisible { get => _Parameter?.ShowSiteListButton ?? false; }
        public string SelectSiteTitle { get => string.Format(_LM[3714], _LM[263]); }
        /// <summary>
        /// True only when connected and the page was not opened in archive mode.
        /// </summary>
        public bool SiteAddAnalysisEnable { get => Connected ? !(_Parameter?.GotoArchive ?? false) : false; }
        /// <summary>
        /// Picks the button label from ShowNext, matching Save, which opens the next intervention
        /// in that case.
        /// </summary>
        public string SaveCommandText => (_Parameter?.ShowNext ?? false) ? _LM[3715] : _LM[47];

        public string? SlotDate { get => _SlotDate; set => SetProperty(ref _SlotDate, value); }
        public string? SlotAnalyserSN { get => _SlotAnalyserSN; set => SetProperty(ref _SlotAnalyserSN, value); }

        public string? SiteTag
        {
            get => _SiteTag;
            set
            {
                // IsChanged becomes true only for a non-null value while a site is loaded and the
                // value differs from the stored field. For example, with Tag "A", typing "B" sets
                // it, and typing "A" again leaves it true. This setter never clears it. The same
                // rule holds for the four setters below.
                if (value != null)
                    if (_Parameter?.Sito != null)
                        if (_Parameter?.Sito?.Tag != value)
                            IsChanged = true;
                SetProperty(ref _SiteTag, value);
            }
        }
        public string? SiteManuf
        {
            get => _SiteManuf;
            set
            {
                if (value != null)
                    if (_Parameter?.Sito != null)
                        if (_Parameter?.Sito?.Manufacturer != value)
                            IsChanged = true;
                SetProperty(ref _SiteManuf, value);
            }
        }
        public string? SiteModel
        {
            get => _SiteModel;
            set
            {
                if (value != null)
                    if (_Parameter?.Sito != null)
                        if (_Parameter?.Sito?.Model != value)
                            IsChanged = true;
                SetProperty(ref _SiteModel, value);
            }
        }
        public string? SiteSerial
        {
            get => _SiteSerial;
            set
            {
                if (value != null)
                    if (_Parameter?.Sito != null)
                        if (_Parameter?.Sito?.SerialNumber != value)
                            IsChanged = true;
                SetProperty(ref _SiteSerial, value);
            }
        }
        public string? SiteNotes
        {
            get => _SiteNotes;
            set
            {
                if (value != null)
                    if (_Parameter?.Sito != null)
                        if (_Parameter?.Sito?.Notes != value)
                            IsChanged = true;
                SetProperty(ref _SiteNotes, value);
            }
        }

        /// <summary>
        /// Fixed limits of 40 characters exposed to the view for each input field.
        /// </summary>
        public int MaxLengthTag { get => 40; }
        public int MaxLengthManuf { get => 40; }
        public int MaxLengthModel { get => 40; }
        public int MaxLengthSerial { get => 40; }
        public int MaxLengthPower { get => 40; }
        public int MaxLengthType { get => 40; }
        public int MaxLengthNotes { get => 40; }
        /// <summary>
        /// Counts the placeholder row too, so it is true whenever the list was built outside
        /// archive mode.
        /// </summary>
        public bool InterventiAreVisibles { get => Interventi?.Count > 0; }

        public bool ShowAvgIsEnabled { get => _ReportSettings.ReportExportAvgSample; }
        #endregion

        /// <summary>
        /// Requires both the current and the received site to have an id. The finally block clears
        /// the wait flag and marks a site as received in every outcome, including null or a
        /// failure.
        /// </summary>
        private void ReceiveExistingSite(TabSito? site)
        {
            try
            {
                if (site != null)
                {
                    if (_Parameter?.Sito?.Id is uint oldSite)
                        if (site?.Id is uint newSite)
                        {
                            SIT_I($"Loaded from archive {newSite}, replacing {oldSite}");

                            // The else pairs with the inner if. A different id replaces the site
                            // object, while the same id refreshes the existing object's fields in
                            // place.
                            if (_Parameter != null)
                                if(oldSite != newSite)
                                    _Parameter.Sito = site!;
                                else _Parameter.Sito.UpdateFields(site);

                            LoadMemorySettingsToView(_Parameter?.Customer, _Parameter?.Sito);
                            return;
                        }

                    SIT_W($"Failed loading sito {site?.Id} for {_Parameter?.Sito?.Id}");
                }
                else SIT_W("No site selected");
            }
            catch (Exception)
            {
                SIT_W($"Failed loading sito {site?.Id} for {_Parameter?.Sito?.Id}");
            }
            finally
            {
                _WaitingSiteSelected = false;
                _ReceivedExternalSite = true;
            }
        }

        #region commands
        /// <summary>
        /// Guarded by _WaitingSiteSelected, so repeated taps navigate once. Pending edits are only
        /// copied into the in-memory site, not saved, so they survive the trip through the site
        /// list.
        /// </summary>
        [RelayCommand]
        public async Task SiteList()
        {
            try
            {
                if (_WaitingSiteSelected)
                    return;

                _WaitingSiteSelected = true;

                //salvo modifiche a memoria
                if (IsChanged)
                    _Parameter?.Sito?.UpdateFields(SiteTag, SiteManuf, SiteModel, SiteSerial, SiteNotes);

                await NavigateTo<SiteListViewModel, SiteListViewModelParameter>(new(_Parameter!.Customer?.Id,
                                                                                    _Parameter!.Customer?.Name,
                                                                                    _Parameter!.Sito?.Id));

            }
            catch (Exception ex) { SIT_E("Site list error", ex); }
        }
        /// <summary>
        /// Returns a new command on each get that runs Save with onlySave false, so navigation
        /// follows the save.
        /// </summary>
        public ICommand SaveWpfCommand => new Microsoft.Maui.Controls.Command(async () => await SaveCommand.ExecuteAsync(false));

        /// <summary>
        /// Example: the site captured first has id 5 and the current one 8. Site 5's
        /// non-placeholder interventions missing from site 8 get Site = 8, are saved and added to
        /// site 8. Site 5's list is cleared and saved, the memory is reloaded, and its site 5 is
        /// deleted. Then the fields are pushed into site 8 and it is saved.
        /// </summary>
        [RelayCommand]
        public async Task Save(bool onlySave)
        {
            try
            {
                Busy = true;

                if (_SitoTabToDelete?.Id is uint id1 && _Parameter?.Sito?.Id is uint id2 && id1 != id2)
                {
                    // Where is lazy. Count and the foreach each enumerate it, and both run before
                    // the Clear below, so they see the full list.
                    var newInterventi = _SitoTabToDelete!.Interventi.Where(i => !i.FakeForAddNew);

                    SIT_I($"Deleting site {id1} and saving site {id2} moving {newInterventi.Count()} interventi");

                    foreach (var intervento in newInterventi)
                        if (!(_Parameter?.Sito?.Interventi?.Any(i => i.Id == intervento.Id) ?? false))
                        {
                            intervento!.Site = (uint)_Parameter?.Sito?.Id!;
                            await _MemoriesService.SaveIntervento(intervento!);
                            _Parameter?.Sito?.Interventi?.Add(intervento!);
                        }

                    //del Fake
                    _Parameter!.Intervento!.Site = (uint)_Parameter?.Sito?.Id!;

                    _SitoTabToDelete!.Interventi!.Clear();
                    // The emptied site is saved, then the site object with the same id is looked
                    // up in the freshly loaded customer memory and passed to DeleteSito.
                    await _MemoriesService.SaveSito(_SitoTabToDelete);

                    var mem = await _MemoriesService.GetMemoryAndSamples(_Parameter!.Customer!.Id.GetValueOrDefault());
                    await _MemoriesService.DeleteSito(mem, mem.Sites!.Where(s => s.Id == _SitoTabToDelete.Id).FirstOrDefault());
                    SIT_I($"Deleted sito {_SitoTabToDelete?.Id}");
                }
                else SIT_I($"Saving site {_Parameter?.Sito?.Id}");

                _Parameter?.Sito?.UpdateFields(SiteTag, SiteManuf, SiteModel, SiteSerial, SiteNotes);

                await _MemoriesService.SaveSito(_Parameter?.Sito!);

                SIT_I($"Saved sito {_Parameter?.Sito?.Id}");
                IsChanged = false;
                PromptToast(string.Format(_LM[3717], _LM[263]));

                // onlySave is true when called from CheckIsChangedOnClosing, so a save confirmed
                // in the prompt never navigates on its own.
                if (onlySave)
                    SIT_I($"Saving sito #{_Parameter?.Sito?.Id} OK. No further navigation required");
                else if (_Parameter?.ShowNext ?? false)
                    EditInterCommand.Execute(_Parameter!.Intervento);
                else GoBackContentPageCommand.Execute(null);
            }
            catch (Exception ex)
            {
                SIT_E("Save error", ex);
                PromptToast(_LM[3359]);
            }
            finally { Busy = false; }
        }
        /// <summary>
        /// The placeholder row starts a new analysis. Any other row first offers to save edits,
        /// then opens the intervention editor with the current customer, site and mode flags.
        /// </summary>
        [RelayCommand]
        public async Task EditInter(TabIntervento? inter)
        {
            try
            {
                SIT_I($"Editing inter #{inter?.Id}. AddNew={inter?.FakeForAddNew}");

                if (inter?.FakeForAddNew ?? false)
                    AddInterventoCommand.Execute(null);
                else
                {
                    await CheckIsChangedOnClosing();
                    await NavigateTo<InterEditViewModel, InterEditInfo>(new(_Parameter?.Customer,
                                                                            _Parameter?.Sito,
                                                                            inter,
                                                                            true,
                                                                            _Parameter?.GotoArchive ?? false,
                                                                            _Parameter?.ShowNext ?? false));
                }
            }
            catch (Exception ex)
            {
                SIT_E($"Failed opening inter #{inter?.Id}", ex);
                PromptToast(_LM[61]);
            }
        }
        /// <summary>
        /// A new command on each get. At depth 2 in archive mode it goes to the main view through
        /// _Dialog and then to the analysis archive; any other case uses the base back behaviour.
        /// </summary>
        public override ICommand GoBackContentPageCommand => new Microsoft.Maui.Controls.Command<int?>(async (depth) =>
                                                            {
                                                                try
                                                                {
                                                                    SIT_I($"Go back editing sito #{_Parameter?.Sito?.Id}, depth:{depth}");
                                                                    if (depth == 2 && (_Parameter?.GotoArchive ?? false))
                                                                    {
                                                                        await _Dialog.Main(_shellNavigationService, _SessionService.PairedDevice); 
                                                                        await NavigateTo<AnalysisArchiveViewModel>();
                                                                    }
                                                                    else base.GoBackContentPageCommand.Execute(depth);
                                                                }
                                                                catch (Exception ex) { SIT_E("Back error", ex); }
                                                            });

        /// <summary>
        /// The format comes from the APP_REPORT_FORMAT preference, defaulting to the name of
        /// FormatPDF, and is parsed back into AnalyzerReportType by name.
        /// </summary>
        public ICommand ShareCommand => new Microsoft.Maui.Controls.Command<TabIntervento>(async (singleAnalysis) =>
                                                            {
                                                                var format = (AnalyzerReportType)Enum.Parse(typeof(AnalyzerReportType), 
                                                                                                            _Prefs.Get<Prefs.APP_REPORT_FORMAT>(AnalyzerReportType.FormatPDF.ToString(), true));
                                                                await Share([singleAnalysis], format);
                                                            });
        public ICommand ShareCommandPDF => new Microsoft.Maui.Controls.Command<TabIntervento>(async (singleAnalysis) => await Share([singleAnalysis], AnalyzerReportType.FormatPDF));
        public ICommand ShareCommandCSV => new Microsoft.Maui.Controls.Command<TabIntervento>(async (singleAnalysis) => await Share([singleAnalysis], AnalyzerReportType.FormatCSV));
        public ICommand ShareCommandXML => new Microsoft.Maui.Controls.Command<TabIntervento>(async (singleAnalysis) => await Share([singleAnalysis], AnalyzerReportType.FormatXML));
        public ICommand ShareCommandAdE => new Microsoft.Maui.Controls.Command<TabIntervento>(async (singleAnalysis) => await Share([singleAnalysis], AnalyzerReportType.FormatРСА));
        /// <summary>
        /// For each intervention the customer memory is reloaded, then pruned so it holds only the
        /// current site with just that intervention, and the pruned memories are shared together.
        /// Interventions without samples are skipped with a toast. If all are skipped, nothing is
        /// shared.
        /// </summary>
        private async Task Share(List<TabIntervento> interventi, AnalyzerReportType fmt)
        {
            try
            {
                // KeepAlive runs on every platform except Windows, before the empty check.
                if (_UtilInfo.RuntimePlatform != e_RuntimePlatform.Windows)
                    _App.KeepAlive();

                if (interventi.Count == 0)
                {
                    SIT_E("Sharing empty selection, bye bye");
                    return;
                }

                Busy = true;
                await CheckIsChangedOnClosing();

                var analysesWithSitoIntervento = new List<TabCustomer>();
                foreach (var inter in interventi)
                {
                    var mem = await _MemoriesService.GetMemoryAndSamples((uint)_Parameter?.Customer?.Id!);
                    // First throws when the site or intervention is missing; the outer catch logs
                    // it and shows the generic failure toast.
                    var sito = mem.Sites!.First(s => s.Id == _Parameter?.Sito?.Id!.Value);
                    var intervento = sito?.Interventi?.First(i => i.Id == inter.Id!.Value);

                    SIT_I($"Re-loaded memory #{mem?.Id} and added only site #{sito?.Id} and intervento #{intervento?.Id}");
                    if (!(intervento?.Samples?.Count > 0))
                    {
                        SIT_W("Empty intervento!");
                        PromptToast(_LM[3507] + ": " + mem?.FriendlyName(false, false) + " (" + sito?.FriendlyName(false) + ")");
                        continue;
                    }

                    mem?.Sites?.Clear();
                    mem?.Sites?.Add(sito);

                    sito?.Interventi?.Clear();
                    sito?.Interventi?.Add(intervento);
                    analysesWithSitoIntervento?.Add(mem!);
                }

                if (analysesWithSitoIntervento?.Count == 0)
                {
                    SIT_E("Sharing empty selection, bye bye");
                    return;
                }

                var result = await _ShareService.ShareReportAsync(analysesWithSitoIntervento!, fmt, _ReportSettings);
                SIT_I($"exported in format={fmt}, result: {result}");

                // Result 0 records a tracking event with the format, 1 and 2 show their own
                // messages, and any other value shows the generic failure text.
                switch (result)
                {
                    case 0:
                        AppCenterUtils.TrackEvent("SharedReportCommand", new Dictionary<string, string> { { "Format", fmt.ToString() } });
                        break;
                    case 1:
                        PromptToast(_LM[3700]);
                        break;
                    case 2:
                        PromptToast(_LM[3701]);
                        break;
                    default:
                        PromptToast(_LM[3177]);
                        break;
                }
            }
            catch (Exception ex)
            {
                SIT_E("Generic", ex);
                PromptToast(_LM[3177]);
            }
            finally
            {
                Busy = false;
            }
        }
        /// <summary>
        /// Sends the intervention's sample ids to PrintDbStart. A false return is turned into an
        /// exception so the same catch shows the print error toast. Progress then comes back
        /// through PrintProgress.
        /// </summary>
        public ICommand PrintCommand => new Microsoft.Maui.Controls.Command<TabIntervento>((inter) =>
                                                        {
                                                            try
                                                            {
                                                                var samples = inter.Samples.Select(s => s.Id).ToList();
                                                                SIT_I($"Print inter #{inter?.Id}, samples #{samples?.Count}");

                                                                if (!_SessionService.PrintDbStart((uint)_Parameter?.Customer?.Id!, inter.Id, null, samples))
                                                                    throw new Exception("Print false");
                                                            }
                                                            catch (Exception ex)
                                                            {
                                                                SIT_E("Print error", ex);
                                                                PromptToast(_LM[3165]);
                                                            }
                                                        });
        /// <summary>
        /// Offers to save site edits before asking for confirmation. Cancelling returns early, and
        /// finally still clears Busy. After deletion the intervention list is rebuilt from the
        /// site.
        /// </summary>
        public ICommand DeleteInterventoCommand => new Microsoft.Maui.Controls.Command<TabIntervento>(async (intervento) =>
                                                        {
                                                            try
                                                            {
                                                                SIT_I($"Delete intervento #{intervento?.Id}");
                                                                Busy = true;

                                                                await CheckIsChangedOnClosing();

                                                                if (!await _Dialog.PromptDisplayOnMainThread(AlertMessage.YesCancelQuestion(_LM[2931])))
                                                                {
                                                                    SIT_W($"User canceled deletion of {intervento?.Id}");
                                                                    return;
                                                                }

                                                                await _MemoriesService.DeleteIntervento(_Parameter?.Sito, intervento);
                                                                LoadMemorySettingsToViewExternal(_Parameter?.Sito);

                                                                SIT_I($"Deleted intervento #{intervento?.Id} from sito #{_Parameter?.Sito?.Id}");
                                                            }
                                                            catch (Exception ex)
                                                            {
                                                                SIT_E($"Delete intervento #{intervento?.Id} failed", ex);
                                                                PromptToast(_LM[61]);
                                                            }
                                                            finally { Busy = false; }
                                                        });
        /// <summary>
        /// Opens a new analysis for the current customer and site without checking for unsaved site
        /// edits.
        /// </summary>
        public ICommand AddInterventoCommand => new Microsoft.Maui.Controls.Command(async () =>
                                                        {
                                                            try
                                                            {
                                                                SIT_I("Add new intervento command");
                                                                AnalysisViewModelParameter p = new(_Parameter?.Customer, _Parameter?.Sito);
                                                                await NavigateTo<AnalysisViewModel, AnalysisViewModelParameter>(p);
                                                            }
                                                            catch (Exception ex) { SIT_E("Add new intervento failed", ex); }
                                                        });
        #endregion

        /// <summary>
        /// Does nothing for a null site. When Tag is null or empty, TagUI is shown instead, and the
        /// SiteTag setter then sees a difference from the stored Tag and sets IsChanged.
        /// </summary>
        private void LoadMemorySettingsToView(TabCustomer? customer, TabSito? sito)
        {
            if (sito == null)
                return;

            SlotDate = customer?.DateFormatted;
            SlotAnalyserSN = customer?.AnalyserSN;


            SiteTag = sito?.Tag != null && sito?.Tag != string.Empty ? sito?.Tag : sito?.TagUI;
            SiteManuf = sito?.Manufacturer;
            SiteModel = sito?.Model;
            SiteSerial = sito?.SerialNumber;
            SiteNotes = sito?.Notes;
            // An empty property name notifies every binding, so derived values such as SiteTagNav
            // and SaveCommandText refresh too.
            OnPropertyChanged(string.Empty);

            LoadMemorySettingsToViewExternal(sito);
        }
        private void LoadMemorySettingsToViewExternal(TabSito? sito)
        {
            if (sito == null)
                return;

            // In archive mode the list stays empty, with no placeholder. Otherwise interventions
            // are ordered newest first, each is set to progress 100, and the placeholder is added
            // last.
            Interventi.Clear();
            if (!(_Parameter?.GotoArchive ?? false))
            {
                if (sito.Interventi?.Count > 0)
                {
                    var inters = sito.Interventi?.ToOrderedItems(e_AnalysisArchiveOrder.DateDes);
                    if (inters != null)
                        foreach (var inter in inters)
                        {
                            inter.ProgressUpdate(100);
                            Interventi.Add(inter);
                        }
                }

                Interventi.Add(new TabIntervento { FakeForAddNew = true });
            }
            OnPropertyChanged(nameof(Interventi));
            OnPropertyChanged(nameof(InterventiAreVisibles));
        }
        /// <summary>
        /// Prompts only when IsChanged is true. Confirming saves with onlySave true, so no
        /// navigation follows; declining leaves IsChanged unchanged.
        /// </summary>
        private async Task CheckIsChangedOnClosing()
        {
            if (IsChanged)
            {
                SIT_I($"Prompting sito #{_Parameter?.Sito?.Id}");
                if (await PromptDisplayOnMainThread(new AlertMessage(_LM[2900],
                                                                        string.Format(_LM[3716], _LM[263]),
                                                                        _LM[47], _LM[3143])))
                {
                    SIT_I("Saving sito");
                    await SaveCommand.ExecuteAsync(true);
                    SIT_I("Saved sito");
                }
                else SIT_W("User discaring changes to sito");
            }
        }

        /// <summary>
        /// Log helpers that prefix the message with the calling member's name. The info variant
        /// joins with ": " and the warning and error variants with ".".
        /// </summary>
        private void SIT_I(string message, [CallerMemberName] string caller = "SIT_I") { Logger.I(caller + ": " + message); }
        private void SIT_W(string message, [CallerMemberName] string caller = "SIT_W") { Logger.W(caller + "." + message); }
        private void SIT_E(string message, Exception? ex = null, [CallerMemberName] string caller = "SIT_E") { Logger.E(caller + "." + message, ex); }
    }
}
