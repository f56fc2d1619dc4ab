/*
 * Drives a page that lists the memory slots held by the session's analyzer service and imports the
 * chosen ones into the local archive. When the page appears it either starts a full download from
 * the device or copies the slots it already holds. A download's result comes back as a
 * MessageRecordsDownloaded message, which refills both lists. Recs is the visible, filtered view
 * of RecsAll and is rebuilt whenever SearchTerm changes. ImportCommand takes the current selection
 * and, depending on J1, either merges downloaded customer trees into stored customers or saves
 * each record as a new archive entry; Busy and Progress follow commands and messenger
 * notifications.
 */
using System.Collections.Generic;
using Microsoft.Maui.Controls;
using System.Linq;
using System.Threading;
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using EllaLio.Core.Data.Analyzer;
using EllaLio.Core.Data.Utils;
using EllaLio.Core.Utils;
using AASW15.Extensions;
using AASW15.Functions;
using AASW15.Interfaces;
using AASW15.Models;
using AASW15.Services;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Extensions.Logging;
using Microsoft.Maui.Storage;
using MITEVEX.J1Comm.Data;
using MITEVEX.Lang.Core;
using AASW15.Localization;
using Logger = MITEVEX.Utility.Core.Logger;

namespace AASW15.ViewModels;

/// <summary>
/// Page view model for importing analyzer memories, parameterised by AnalysesImportInfo, which says
/// whether the page was opened from the archive and may carry the app's customer list.
/// </summary>
public class AnalysesImportViewModel : BaseContentViewModel<AnalysesImportInfo>
{
    #region Init

    private IMemoriesService _MemoriesService;

    /// <summary>
    /// Filtered list bound to the view; SearchItemsCommand rebuilds it from _RecsAll.
    /// </summary>
    private ObservableCollection<MemorySlotLib> _Recs;
    /// <summary>
    /// Unfiltered copy of the loaded slots, used as the source for every search.
    /// </summary>
    private ObservableCollection<MemorySlotLib> _RecsAll;
    /// <summary>
    /// Slots chosen for import; its CollectionChanged handler keeps the selection count properties
    /// notified.
    /// </summary>
    private ObservableCollection<MemorySlotLib> _MemorySlotsSelected;
    private string _SearchTerm;
    private MemorySlotLib _MemorySelected;

    /// <summary>
    /// Replaced before each import and cancelled when the page disappears, so a customer download
    /// still running for the last import is aborted.
    /// </summary>
    private CancellationTokenSource _CancelToken;

    private AnalysesImportInfo _Parameter;
    /// <summary>
    /// Guards the archive-driven load so it runs once per Prepare; Prepare sets it back to false.
    /// </summary>
    private bool _LoadExecuted = false;

    public AnalysesImportViewModel(ILoggerFactory logP, IUtilInfo util, IMessenger messenger, IPrefService prefs,
        IUIService uiService,
        IUIDialog dialog, IShellNavigationService navigation, IMemoriesService memoriesService, IVComService vcomService) :
        base(logP, navigation, util, messenger, prefs, uiService, dialog, vcomService, true)
    {
        // Header built from two localized strings looked up by numeric id and joined with a space.
        HeaderText = $"{LanguageManager.Instance[3144]} {LanguageManager.Instance[30]}";

        _MemoriesService = memoriesService;

        _Recs = new ObservableCollection<MemorySlotLib>();
        _RecsAll = new ObservableCollection<MemorySlotLib>();
        _MemorySlotsSelected = new ObservableCollection<MemorySlotLib>();
        // Subscribed once here, so every Add or Clear on the selection raises SomethingSelected
        // and AnalysesSelectedCount.
        _MemorySlotsSelected.CollectionChanged += _MemorySlotsSelected_CollectionChanged;

        _CancelToken = new CancellationTokenSource();
    }

    /// <summary>
    /// Called before the page shows; keeps the navigation parameter for OnAppearing and
    /// ImportCommand.
    /// </summary>
    public override void Prepare(AnalysesImportInfo parameter)
    {
        IMP_I($"Preparing: fromArchive={parameter.FromArchive}");
        _Parameter = parameter;

        // Resetting here lets a new navigation from the archive trigger the download again in
        // OnAppearing.
        _LoadExecuted = false; // 20260220 reset
    }

    public override void OnAppearing()
    {
        try
        {
            base.OnAppearing();

            // Subscriptions are made on each appearance and marshal handlers to the main thread,
            // so the handlers may touch the bound collections directly.
            SubscribeOnMainThread<MessageRecordsDownloaded>(RecordsDownloaded, "Import");
            SubscribeOnMainThread<MessageProgressMemory>(ProgressMemoryChanged, "Import");
            SubscribeOnMainThread<MessageSessionStageChanged>(SessionChanged, "Import");

            // Because && binds tighter than ||, this reads (from archive, not yet loaded, J1) OR
            // (no slots held); an empty or null slot list therefore always forces a download,
            // whatever the parameter says.
            if ((_Parameter?.FromArchive ?? false) &&
                !_LoadExecuted // 20260220 just once
                && J1
                || (_SessionService.AnaSrv.MemorySlots?.Count ?? 0) <= 0) //Or no memories
            {
                // The command only starts the download; the list is filled later by
                // RecordsDownloaded when the message arrives.
                LoadCommand.Execute(null);
                _LoadExecuted = true; // 20260220 just once
            }
            else
            {
                // Slots already held are shown without a download; both lists are cleared first so
                // repeated appearances do not duplicate entries.
                _Recs.Clear();
                _RecsAll.Clear();
                foreach (var item in _SessionService.AnaSrv.MemorySlots)
                {
                    _Recs.Add(item);
                    _RecsAll.Add(item);
                }
            }
        }
        catch (Exception ex)
        {
            IMP_E("Generic", ex);
        }
    }

    public override void OnDisappeared()
    {
        base.OnDisappeared();

        // Cancels any customer download started by ImportCommand that is still running when the
        // page goes away.
        _CancelToken?.Cancel();
    }

    #endregion

    #region Props

    public ObservableCollection<MemorySlotLib> Recs => _Recs;
    public ObservableCollection<MemorySlotLib> MemoriesSelected => _MemorySlotsSelected;

    public MemorySlotLib MemorySelected
    {
        // Single-selection setter: a real change replaces the whole selection with the new value,
        // and null leaves it empty.
        get => _MemorySelected; set
        {
            if (SetProperty(ref _MemorySelected, value))
            {
                MemoriesSelected.Clear();
                if (value != null)
                    MemoriesSelected.Add(value);
            }
        }
    }

    /// <summary>
    /// Both values are raised from the selection's CollectionChanged handler rather than from their
    /// own setters.
    /// </summary>
    public bool SomethingSelected => MemoriesSelected.Count > 0;
    public int AnalysesSelectedCount => MemoriesSelected.Count;

    /// <summary>
    /// Falls back to Constants.Kx when there is no paired device or it has no IconCut value.
    /// </summary>
    public string Kx => _SessionService?.PairedDevice?.IconCut ?? Constants.Kx;
    public string SearchTerm
    {
        get => _SearchTerm;
        set
        {
            SetProperty(ref _SearchTerm, value);
            // Every assignment re-filters Recs, including the empty assignment made inside
            // SearchItemsCommand itself.
            SearchItemsCommand();
        }
    }
    #endregion

    #region Cmds

    /// <summary>
    /// Null when the session's analyzer service is not a JAnalyzerService.
    /// </summary>
    public JAnalyzerService JSERVICEDEBUG => _SessionService.AnaSrv as JAnalyzerService;

    public ICommand LoadCommand
    {
        // Each get builds a new Command; the command keeps no state of its own, so this does not
        // matter.
        get
        {
            return new Command(() =>
            {
                try
                {
                    // Progress is reset and Busy raised here; RecordsDownloaded clears Busy again
                    // when the download message arrives.
                    Progress = 0;
                    Busy = true;
                    OnPropertyChanged(nameof(Busy));

                    IMP_I("No memories ADP. Loading...");
                    // Requests the full memory list rather than a single record; RecordsDownloaded
                    // refreshes the lists only for full downloads.
                    _SessionService.AnalysisDownloadAll(false);
                }
                catch (Exception ex)
                {
                    IMP_E("Generic", ex);
                }
            });
        }
    }

    public ICommand ImportSingleCommand
    {
        get
        {
            // Imports one row directly: it becomes the only selection, then the shared import
            // command runs.
            return new Command<MemorySlotLib>(async singleAnalysis =>
            {
                try
                {
                    IMP_I($"Importing single #{singleAnalysis.Number} Date:{singleAnalysis.DateAndTime}");
                    MemorySelected = singleAnalysis;
                    // ImportCommand's body is async and catches its own errors, so a failure
                    // during the import itself does not reach this catch.
                    ImportCommand.Execute(null);
                }
                catch (Exception ex)
                {
                    IMP_E("Generic single", ex);
                    await PromptDisplayOnMainThread(AlertMessage.ErrorNotice(ex.Message));
                }
            });
        }
    }

    public ICommand ImportCommand
    {
        get
        {
            return new Command(async () =>
            {
                try
                {
                    try
                    {
                        Busy = true;
                        OnPropertyChanged(nameof(Busy));

                        Progress = 0;

                        // The previous token is cancelled, not just replaced, so a download from
                        // an earlier import cannot keep running under a stale token.
                        _CancelToken.Cancel();
                        _CancelToken = new CancellationTokenSource();

                        Progress = 0;

                        // This return still passes through the outer finally, so Busy is cleared
                        // and the completion message is sent even with nothing selected.
                        if (_MemorySlotsSelected.Count == 0)
                        {
                            _Dialog.PromptToast(LanguageManager.Instance[259]);
                            return;
                        }

                        // Set to false as soon as anything is imported or reconciled; the page
                        // then navigates to the archive at the end.
                        bool stayInImportPage = true;
                        // Copies the selection so later changes to the bound collection cannot
                        // affect the loop below.
                        List<MemorySlotLib> selection = new List<MemorySlotLib>();
                        for (int i = 0; i < _MemorySlotsSelected.Count; i++)
                            selection.Add(_MemorySlotsSelected[i]);

                        IMP_I($"Importing {selection.Count} items. DataLoggerMode={_SessionService.AnaSrv?.DataLoggerMode} ");

                        #region J1
                        if (J1)
                        {
                            // Existing customers come from the parameter when it supplies them;
                            // otherwise they are read from storage, keeping only those with a
                            // non-zero J1IdCliente.
                            var appAllCustomers = _Parameter?.AppJ1Clients ?? (await _MemoriesService.GetAllMemories()).J1Customers().Where(c => c.J1IdCliente != 0);
                            var analysesCustomers = selection.Select(m => (m as J1Record).Customer).ToList();
                            // Downloads the full customer trees for the selected records,
                            // honouring the fresh cancellation token.
                            var downloadedCustomers = await _SessionService.AnaSrv.AnaJ1DownloadClientiFull(analysesCustomers, _CancelToken.Token);
                            foreach (var customer in downloadedCustomers)
                            {
                                if (string.IsNullOrWhiteSpace(customer.Name))
                                    customer.Name = LanguageManager.Instance[262] + " #" + customer.J1IdCliente;

                                IMP_I($"Downloaded full customer[{customer.Id}] {customer.Name} with {customer.Sites.Count} sites");

                                // On every platform except Windows, the user confirms each
                                // customer and a refusal skips it entirely.
                                if (_UtilInfo.RuntimePlatform != e_RuntimePlatform.Windows)
                                {
                                    if (!await PromptDisplayOnMainThread(new AlertMessage(LanguageManager.Instance[2900], LanguageManager.Instance[3144] + $" '{customer.FriendlyName()}'?", LanguageManager.Instance[LangID.OK], LanguageManager.Instance[LangID.CANCEL])))
                                        continue;
                                }

                                bool import = true;

                                // Only a positive J1IdCliente is matched against stored customers;
                                // zero or negative ids fall through to a plain import with a
                                // warning.
                                if (customer.J1IdCliente > 0)
                                {
                                    TabCustomer appCustomer = null;
                                    var sameCustomers = appAllCustomers.Where(c => c.J1IdCliente == customer.J1IdCliente).ToList();

                                    // When several stored customers share the id, the first after
                                    // DateAsc ordering is the one reconciled.
                                    appCustomer = sameCustomers.ToOrderedItems(null, e_AnalysisArchiveOrder.DateAsc).FirstOrDefault();

                                    // If a match exists and the user confirms, the stored customer
                                    // is updated in place; if the user declines, import stays true
                                    // and the downloaded customer is saved as a duplicate.
                                    if (appCustomer != null && await PromptDisplayOnMainThread(new AlertMessage(LanguageManager.Instance[2900], String.Format(LanguageManager.Instance[3513], "'" + customer.FriendlyName() + "'"), LanguageManager.Instance[957], LanguageManager.Instance[660])))
                                    {
                                        import = false;
                                        stayInImportPage = false;

                                        IMP_I($"Reconciliation of customer {appCustomer.Id} and J1 customer {customer.J1IdCliente}");
                                        // Reloads the stored customer with its samples so the
                                        // nested site and intervention lists below are populated.
                                        appCustomer = await _MemoriesService.GetMemoryAndSamples(appCustomer.Id.Value);
                                        appCustomer.UpdateFields(customer);
                                        await _MemoriesService.SaveCustomer(appCustomer);

                                        // Merges level by level (site, intervention, sample),
                                        // matching children by their J1 ids; matched children get
                                        // updated fields, unmatched ones are saved under the
                                        // stored parent.
                                        foreach (var sito in customer.Sites)
                                        {
                                            var appSito = appCustomer.Sites.FirstOrDefault(s => s.J1IdSito == sito.J1IdSito);

                                            if (appSito != null)
                                            {
                                                appSito.UpdateFields(sito);
                                                await _MemoriesService.SaveSito(appSito);

                                                foreach (var intervento in sito.Interventi)
                                                {
                                                    var appIntervento = appSito.Interventi.FirstOrDefault(i => i.J1IdIntervento == intervento.J1IdIntervento);

                                                    if (appIntervento != null)
                                                    {
                                                        appIntervento.UpdateFields(intervento.Notes);
                                                        await _MemoriesService.SaveIntervento(appIntervento);

                                                        foreach (var sample in intervento.Samples)
                                                        {
                                                            var appSample = appIntervento.Samples.FirstOrDefault(a => a.J1IdAnalysis == sample.J1IdAnalysis);

                                                            if (appSample != null)
                                                            {
                                                                appSample.UpdateFields(sample.Notes);
                                                                await _MemoriesService.SaveSample(appSample);
                                                            }
                                                            else
                                                            {
                                                                // A new sample is detached from any memory and
                                                                // attached to the stored intervention before saving.
                                                                sample.MemoryId = null;
                                                                sample.InterventoId = appIntervento.Id;
                                                                await _MemoriesService.SaveSample(sample);
                                                            }
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // An unmatched intervention is saved with all its
                                                        // samples under the stored site.
                                                        intervento.Site = appSito.Id.Value;
                                                        await _MemoriesService.SaveIntervento(intervento, intervento.Samples);
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                // An unmatched site is saved with all its
                                                // interventions under the stored customer.
                                                sito.Customer = appCustomer.Id.Value;
                                                await _MemoriesService.SaveSito(sito, sito.Interventi);
                                            }
                                        }
                                    }
                                    else if (appCustomer != null)
                                    {
                                        IMP_I($"Duplication of J1 customer {customer.J1IdCliente}");
                                    }
                                }
                                else
                                {
                                    IMP_W($"Import anyway but with wrong J1 id... {customer.J1IdCliente}");
                                }

                                if (import)
                                {
                                    stayInImportPage = false;
                                    IMP_I($"Archiving J1 customer {customer.J1IdCliente}");
                                    // Saves the downloaded customer with all its sites as a new
                                    // archive entry.
                                    await _MemoriesService.SaveCustomer(customer, customer.Sites);
                                }
                            }
                        }
                        #endregion
                        else
                        {
                            int cur = 0;
                            foreach (Record rec in selection)
                            {
                                stayInImportPage = false;
                                // cur++ runs inside the log string, so the log shows the index
                                // before the increment while Progress uses the value after it.
                                IMP_I($"Import chemist rec #{rec.Number}. [{cur++}/{selection.Count}] DataLoggerMode={_SessionService.AnaSrv?.DataLoggerMode} memoryDownloading={rec} with {rec.AnalysesCountWithoutAverage} samples");
                                // Integer percentage after each record, for example 4 records give
                                // 25, 50, 75 and 100.
                                Progress = (int)(100 * cur / selection.Count);

                                string name = rec.Client;
                                // A blank client name is replaced with a localized label plus the
                                // record number, for example label " #12".
                                if (string.IsNullOrWhiteSpace(name))
                                    name = LanguageManager.Instance[262] + " #" + rec.Number;

                                var prefs = DependencyService.Get<IPrefService>();
                                // Creates a new archive entry from the record's client and burner
                                // fields, with addresses joined from their three parts by
                                // HexUtils.AddressToMemory; the print-list preference defaults to
                                // false.
                                var cust = await _MemoriesService.AddNewRecord(_SessionService.AnaSrv.Family,
                                        _SessionService.PairedDevice.Model, _SessionService.PairedDevice.Serial,
                                        "", name, "",
                                        HexUtils.AddressToMemory(rec.ClientAddr1, rec.ClientAddr2, rec.ClientAddr3), rec.ClientTel, "",

                                        rec.Burner, HexUtils.AddressToMemory(rec.BurnerAddr1, rec.BurnerAddr2, rec.BurnerAddr3), rec.BurnerTel,
                                        "", rec.Operator, "", "", "", null, rec, AnalyzerDataProvider.AnalyzerData, null, _SessionService?.AnaSrv?.Sensors, prefs.Get<Functions.Prefs.APP_REPORT_USE_PRINT_LIST>(false));

                                IMP_I($"DB saved {name} ID:{cust.Id}");
                            }
                        }

                        if (selection.Count > 0)
                        {
                            AppCenterUtils.TrackEvent("AnalysesImportCommand", new Dictionary<string, string> { { "Count", $"{selection.Count}" } });
                        }

                        // Navigates only if something was imported and the page was not opened
                        // from the archive.
                        if (!stayInImportPage && (_Parameter?.FromArchive ?? false) == false)
                            NavigateTo<AnalysisArchiveViewModel>();
                    }
                    catch (Exception ex)
                    {
                        IMP_E("Generic", ex);
                        await PromptDisplayOnMainThread(AlertMessage.ErrorNotice(ex.Message));
                    }
                }
                finally
                {
                    // Runs on every exit path, including the empty-selection return and errors, so
                    // the page never stays busy after an import attempt.
                    Busy = false;
                    OnPropertyChanged(nameof(Busy));

                    // Sends a completed progress message of type Memory when the import ends.
                    _Messenger.Send(new MessageProgressMemory(this, e_ProgressType.Memory, 100, null, null), 0);

                    IMP_I("Import done");
                }
            });
        }
    }

    public ICommand BackupRestoreCommand
    {
        get
        {
            // Opens the backup list page; errors are logged and shown to the user.
            return new Command(async () =>
            {
                try
                {
                    IMP_I("Opening restore backup list");
                    await NavigateTo<BackupListViewModel>();
                }
                catch (Exception ex)
                {
                    IMP_E("Generic restore backup", ex);
                    await PromptDisplayOnMainThread(AlertMessage.ErrorNotice(ex.Message));
                }
            });
        }
    }

    /// <summary>
    /// Rebuilds _Recs from _RecsAll using a trimmed, upper-cased term, so matching is
    /// case-insensitive substring matching.
    /// </summary>
    private void SearchItemsCommand()
    {
        try
        {
            string term = SearchTerm?.Trim()?.ToUpperInvariant();
            _Recs.Clear();

            // An empty or whitespace term restores the full list.
            if (string.IsNullOrWhiteSpace(term)) //If no search show all
            {
                foreach (var rt in _RecsAll)
                    _Recs.Add(rt);
            }
            else
            {
                // The record type is chosen from the whole list: if any Record is present, only
                // Records are searched and other kinds are left out.
                if (_RecsAll.Any(re => re is Record))
                {
                    // Matches the term in the client, the burner, or either address joined from
                    // its three parts.
                    foreach (Record rr in _RecsAll.Where(re => re is Record).ToList()) // Create enumerable copy
                        if (rr.Client.ToUpperInvariant().Contains(term)                                         //Client
                            || rr.Burner.ToUpperInvariant().Contains(term)                                      //Burner
                            || HexUtils.AddressToMemory(rr.BurnerAddr1, rr.BurnerAddr2, rr.BurnerAddr3).ToUpperInvariant().Contains(term)  //Burner address
                            || HexUtils.AddressToMemory(rr.ClientAddr1, rr.ClientAddr2, rr.ClientAddr3).ToUpperInvariant().Contains(term)) //Client address
                            _Recs.Add(rr);
                }
                else if (_RecsAll.Any(re => re is J1Record))
                {
                    // For these records each customer field is turned into bytes and decoded as
                    // UTF-8 before matching; a null customer or field counts as no match through
                    // the ?? false.
                    foreach (J1Record rr in _RecsAll.Where(re => re is J1Record).ToList()) // Create enumerable copy
                                                                                           //J1 record 
                        if ((System.Text.Encoding.UTF8.GetString(rr.Customer?.Ragionesociale?.ToByteArray())?.ToUpperInvariant()?.Contains(term) ?? false)  // Name
                            || (System.Text.Encoding.UTF8.GetString(rr.Customer?.Address?.ToByteArray())?.ToUpperInvariant()?.Contains(term) ?? false)        //Address
                            || (System.Text.Encoding.UTF8.GetString(rr.Customer?.Referente?.ToByteArray())?.ToUpperInvariant()?.Contains(term) ?? false)      //Referente
                            || (System.Text.Encoding.UTF8.GetString(rr.Customer?.Email?.ToByteArray())?.ToUpperInvariant()?.Contains(term) ?? false)          //Email
                            || (System.Text.Encoding.UTF8.GetString(rr.Customer?.City?.ToByteArray())?.ToUpperInvariant()?.Contains(term) ?? false))         //City
                            _Recs.Add(rr);
                }
                else
                    SearchTerm = "";
            }
        }
        catch (Exception ex)
        {
            IMP_E("Generic", ex);
        }
    }
    #endregion

    #region Methods

    /// <summary>
    /// Raised by every change to the selection, including the Clear and Add made by the
    /// MemorySelected setter.
    /// </summary>
    private void _MemorySlotsSelected_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        try
        {
            OnPropertyChanged(nameof(SomethingSelected));
            OnPropertyChanged(nameof(AnalysesSelectedCount));
        }
        catch (Exception ex)
        {
            IMP_E("Generic", ex);
        }
    }

    private void ProgressMemoryChanged(MessageProgressMemory m)
    {
        try
        {
            // Only download and memory progress types update the bar; any other type is ignored.
            if (m.Type == e_ProgressType.Download || m.Type == e_ProgressType.Memory)
            {
                Progress = m.Progress;
            }
        }
        catch (Exception ex)
        {
            IMP_E("Generic", ex);
        }
    }

    /// <summary>
    /// Handles the end of a device download; only a successful full download (Record1 false)
    /// replaces both lists, and anything else shows an error.
    /// </summary>
    private void RecordsDownloaded(MessageRecordsDownloaded m)
    {
        try
        {
            IMP_I($"Downloaded {_SessionService.AnaSrv?.MemorySlots?.Count} records. Success={m.Success} all={!m.Record1}");
            if (m.Success && !m.Record1)
            {
                // Both lists are rebuilt from the service's current slots on the UI thread, so the
                // visible list shows everything again and any active search filter is no longer
                // applied.
                UISafe(() =>
                {
                    _Recs.Clear();
                    _RecsAll.Clear();
                    if (_SessionService.AnaSrv.MemorySlots != null)
                        foreach (var item in _SessionService.AnaSrv.MemorySlots)
                        {
                            IMP_I("Added " + item);
                            _Recs.Add(item);
                            _RecsAll.Add(item);
                        }
                }, true);
            }
            else
            {
                PromptDisplayOnMainThread(AlertMessage.ErrorNotice(LanguageManager.Instance[3313]));
            }
        }
        catch (Exception ex)
        {
            IMP_E("Generic", ex);
            PromptDisplayOnMainThread(new AlertMessage(LanguageManager.Instance[702], LanguageManager.Instance[61], LanguageManager.Instance[LangID.OK], false));
        }
        finally
        {
            // Always sends a completed download progress message and clears Busy, including after
            // an error.
            _Messenger.Send(new MessageProgressMemory(this, e_ProgressType.Download, 100, null, null), 0);
            Busy = false;
            OnPropertyChanged(nameof(Busy));
            IMP_I("Download done");
        }
    }

    /// <summary>
    /// Only the Pinging stage clears Busy; every other stage marks the page busy.
    /// </summary>
    private void SessionChanged(MessageSessionStageChanged msgStage)
    {
        try
        {
            try
            {
                IMP_I("Recap Stage changed=" + msgStage.Stage);
                if (msgStage?.Stage == e_SessionStage.Pinging)
                {
                    Busy = false;
                }
                else
                {
                    Busy = true;
                }
                OnPropertyChanged(nameof(Busy));
            }
            catch (Exception ex)
            {
                IMP_E("Generic", ex);
            }
        }
        catch (Exception ex)
        {
            IMP_E("Generic", ex);
        }
    }

    #endregion

    #region logging

    /// <summary>
    /// CallerMemberName puts the calling member's name in front of the message; the default applies
    /// only when no caller name is supplied.
    /// </summary>
    private void IMP_I(string message, [CallerMemberName] string caller = "IMP_I") => Logger.I(caller + ": " + message, "IMP_I");
    private void IMP_W(string message, [CallerMemberName] string caller = "IMP_W") => Logger.W(caller + ": " + message, "IMP_W");
    /// <summary>
    /// Error variant: caller and message are joined with a dot and the exception is passed to the
    /// logger.
    /// </summary>
    private void IMP_E(string message, Exception ex = null, [CallerMemberName] string caller = "IMP_E") => Logger.E(caller + "." + message, ex, "IMP_E");

    #endregion
}
