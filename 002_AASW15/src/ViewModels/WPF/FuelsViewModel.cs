/*
 * Shows the analyzer's fuel list and lets the user add, edit, delete, export and import custom
 * fuels. The fuels come from _SessionService.AnaSrv, and changes go back through
 * _SessionService.UpdateFuel. Every refresh goes through UpdateGrid, which rebuilds the shared
 * _Fuels collection the view binds to. It runs at construction, on each OnAppearing, after a
 * successful delete or a fully successful import, and when a MessagePrefsChanged with status
 * FuelUpdated arrives. Edit and AddFuel do not save anything themselves: they hand a fuel to
 * FuelEditViewModel through navigation. Export and import clear ImportExport while they run and
 * always set it back.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using EllaLio.Core.Data.Analyzer;
using AASW15.Functions;
using AASW15.Interfaces;
using AASW15.Services;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Extensions.Logging;
using MITEVEX.J1Comm.Data;
using MITEVEX.Lang.Core;
using MITEVEX.Utility.Core;
using AASW15.Localization;

namespace AASW15.ViewModels.WPF;

public partial class FuelsViewModel : BaseContentViewModel
{    
    /// <summary>
    /// Wires the base view model and keeps the share and save services needed for export, then
    /// fills the grid once.
    /// </summary>
    public FuelsViewModel(ILoggerFactory
                          logP, IUtilInfo util, IMessenger messenger, 
                          IPrefService prefs, IUIService uiService, 
                          IUIDialog dialog, IShellNavigationService navigation,
                          IShare share, ISave saver, IVComService vcomService)
                          : base(logP, navigation, util, messenger, prefs, 
                          uiService, dialog, vcomService, true)
    {
        try
        {
            HeaderText = LanguageManager.Instance[560, false];
            // Must be created before UpdateGrid, which clears and refills this collection.
            _Fuels = new ObservableCollection<FuelLib>();
            _Share = share;
            _Saver = saver;
            // Starts with import and export available; the two file commands clear this flag only
            // while they run.
            ImportExport = true;
            UpdateGrid();
        }
        catch (Exception ex)
        {
            // A failure is logged and not rethrown, so the view model is still built with whatever
            // the grid held when the exception was thrown.
            FUEL_E("Generic", ex, ".ctor");
        }
    }

    /// <summary>
    /// Rebuilds _Fuels in place rather than replacing it, so bindings on Fuels keep the same
    /// collection instance; the rebuild runs through the base UISafe helper.
    /// </summary>
    private void UpdateGrid()
    {
        UISafe(new Action(() => 
        {
            _Fuels.Clear();
            // When the base J1 flag is set, the list is taken as-is from FuelsValid; otherwise the
            // numbered slots are scanned.
            if (J1)
            {
                foreach (var fuel in _SessionService.AnaSrv.FuelsValid)
                {
                    _Fuels.Add(fuel);
                }
            }
            else
            {
                // Scans slots 0 to 63. For example, slot 5 with Pattern 0xFF or a blank Name is
                // swapped for Fuel.FromEmpty(5), and then IsEmpty decides whether it is listed.
                for (byte i = 0; i < 64; i++)
                {
                    var fl = _SessionService.AnaSrv.FuelByNumber(i);
                    // Same free-slot test as in AddFuel. A fuel blanked by Delete, with an empty
                    // Name and Pattern 0xFF, matches it.
                    if (fl == null || fl.Pattern == 0xFF || string.IsNullOrWhiteSpace(fl.Name))
                    {
                        fl = Fuel.FromEmpty(i);
                    }
                    if (!fl.IsEmpty)
                    {
                        _Fuels.Add(fl);
                    }
                }
            }
        }), false);
        // Logs the count as read right after UISafe returns.
        FUEL_I("Loaded " + _Fuels.Count + " fuels", "UpdateGrid");
    }

    /// <summary>
    /// Reloads on every appearance so edits made on the edit page show up, then listens for
    /// preference-change messages.
    /// </summary>
    public override void OnAppearing()
    {
        try
        {
            base.OnAppearing();
            UpdateGrid();
            // Subscribes with this.ToString() as the subscription key; FuelUpdated filters the
            // messages.
            SubscribeOnMainThread<MessagePrefsChanged>(
                FuelUpdated, this.ToString(), true);
        }
        catch (Exception ex)
        {
            FUEL_E("Generic", ex, "OnAppearing");
        }
    }

    private void FuelUpdated(MessagePrefsChanged obj)
    {
        try
        {
            // Other MessagePrefsChanged statuses are ignored, so only fuel changes trigger a
            // reload.
            if (obj.Status == MessagePrefsChanged.e_PrefStatus.FuelUpdated)
            {
                FUEL_I("Fuel-updated message. Reloading...", "FuelUpdated");
                UpdateGrid();
            }
        }
        catch (Exception ex)
        {
            FUEL_E("Generic", ex, "FuelUpdated");
        }
    }

    /// <summary>
    /// Owned by this view model; only UpdateGrid changes its contents.
    /// </summary>
    ObservableCollection<FuelLib> _Fuels;
    public ObservableCollection<FuelLib> Fuels 
    {
        get { return _Fuels; }
    }

    private IShare _Share;
    private ISave _Saver;    

    FuelLib _FuelSelected;
    public FuelLib FuelSelected
    {
        get { return _FuelSelected; }
        set { SetProperty(ref _FuelSelected, value); }
    }

    /// <summary>
    /// Path of the JSON file read by ImportCustomFuels; it must be set before that command runs,
    /// and setting it raises no change notification.
    /// </summary>
    private string _FuelsToImport;
    public string FuelsToImport
    {
        get => _FuelsToImport; 
        set => _FuelsToImport = value;
    }

    /// <summary>
    /// Bound flag that is false while an export or import is running.
    /// </summary>
    private bool _ImportExport;
    public bool ImportExport
    {
        get => _ImportExport;
        set => SetProperty(ref _ImportExport, value);
    }


    [RelayCommand]
    public async System.Threading.Tasks.Task Edit(FuelLib? fuelClicked)
    {
        try
        {
            // A null fuelClicked is passed on unchanged; any navigation error is logged and shown
            // in an alert.
            await NavigateTo<FuelEditViewModel, FuelLib?>(fuelClicked);
        }
        catch (Exception ex)
        {
            FUEL_E("Generic", ex, "Edit");
            await PromptDisplayOnMainThread(new Models.AlertMessage(
                                            LanguageManager.Instance[702, false],
                                            ex.Message, 
                                            LanguageManager.Instance[LangID.OK, false], false));
        }
    }

    [RelayCommand]
    public async System.Threading.Tasks.Task Delete(FuelLib? fuelClicked)
    {
        try
        {
            // A null argument becomes an exception, so the user sees the catch block's alert
            // instead of a crash.
            if (fuelClicked == null)
            {
                throw new Exception("Null fuel");
            }
            // Works on a copy, so the listed item stays unchanged if the device rejects the
            // update.
            var copy = fuelClicked.Copy();
            copy.Name = "";
            copy.Pattern = 0xFF;
            FUEL_I("deleting fuel " + copy.Number, "Delete");
            // The blanked copy is sent with Pattern 0xFF; only when UpdateFuel reports success are
            // a toast shown and the grid reloaded, otherwise a failure alert is shown.
            if (await _SessionService.UpdateFuel(copy, copy.Pattern))
            {
                PromptToast(LanguageManager.Instance[76, false]);
                UpdateGrid();
            }
            else
            {
                await PromptDisplayOnMainThread(new Models.AlertMessage(
                                                LanguageManager.Instance[702, false],
                                                LanguageManager.Instance[61, false],
                                                LanguageManager.Instance[LangID.OK, false], false));
            }
        }
        catch (Exception ex)
        {
            FUEL_E("Generic", ex, "Delete");
            await PromptDisplayOnMainThread(new Models.AlertMessage(
                                            LanguageManager.Instance[702, false],
                                            ex.Message, 
                                            LanguageManager.Instance[LangID.OK, false], false));
        }
    }

    [RelayCommand]
    public async System.Threading.Tasks.Task AddFuel()
    {
        try
        {
            // Stays null when no slot is free; that null is what leads to the toast below.
            FuelLib? el = null;
            if (J1)
            {
                // In J1 mode a blank J1 fuel is created with no slot number.
                el = J1Fuel.FromEmpty();
            }
            else
            {
                // Searches only slots 32 to 63 and picks the first one that passes the same free
                // test as UpdateGrid. For example, if 32 to 34 are used and 35 is free, the result
                // is Fuel.FromEmpty(35).
                for (byte i = 32; i < 64; i++)
                {
                    var fl = _SessionService.AnaSrv.FuelByNumber(i);
                    if (fl == null || fl.Pattern == 0xFF || string.IsNullOrWhiteSpace(fl.Name))
                    {
                        el = Fuel.FromEmpty(i);
                        break;
                    }
                }
            }
            if (el != null)
            {
                // Opens the editor on the blank fuel; saving happens there.
                await NavigateTo<FuelEditViewModel, FuelLib?>(el);
            }
            else
            {
                PromptToast(LanguageManager.Instance[3259, false]);  
            }
        }
        catch (Exception ex)
        {
            FUEL_E("Generic", ex, "AddFuel");
            await PromptDisplayOnMainThread(new Models.AlertMessage(
                                            LanguageManager.Instance[702, false],
                                            ex.Message,
                                            LanguageManager.Instance[LangID.OK, false], false));
        }
    }

    [RelayCommand]
    public async System.Threading.Tasks.Task ExportCustomFuels()
    {
        try
        {
            // no export while ongoing
            ImportExport = false;
            // Collects the editable J1 defaults when in J1 mode, plus any non-empty fuel in slots
            // 32 to 63.
            var fuelStorage = new System.Collections.Generic.List<EllaLio.Core.Data.Analyzer.FuelLib>();
            if (J1)
            {
                // start with j1 default fuels which are editable
                fuelStorage.AddRange(_SessionService.AnaSrv.FuelsValid.Where(
                    f => f.Editable));
            }
            // skip fuels 0-31 which are read-only
            for (byte i = 32; i < 64; i++)
            {
                var fl = _SessionService.AnaSrv.FuelByNumber(i);
                if (fl != null && !fl.IsEmpty)
                {
                    FUEL_I("Exporting " + fl, "ExportCustomFuels");
                    fuelStorage.Add(fl);
                }
            }
            // An empty selection writes no file and only shows a toast.
            if (fuelStorage.Count > 0)
            {
                // The name is a localized prefix, an underscore, the current date-time in the UI
                // culture and ".json", passed through SafeFileName before use.
                string path = MITEVEX.Utility.Core.Utility.SafeFileName(
                              LanguageManager.Instance[42, false]
                              + "_" + MITEVEX.Lang.DateTimeUtils.ToDateTimeString(
                                        DateTime.Now, LanguageManager.Instance.Culture.Name, " ") + ".json");
                // Written under the saver's shareable folder so the share service can reach the
                // file.
                path = System.IO.Path.Combine(_Saver.ShareablePath(), path);
                // Serialized as a list of FuelLib; ImportCustomFuels reads the same shape back as
                // a list of Fuel.
                System.IO.File.WriteAllText(path, 
                            MITEVEX.Utility.Core.Utility.SerializeObject(fuelStorage));
                await _Share.Share(path, "Application/Json");
            }
            else
            {
                PromptToast(LanguageManager.Instance[4135, false]);
            }
        }
        catch (Exception ex)
        {
            FUEL_E("Generic", ex, "ExportCustomFuels");
            await PromptDisplayOnMainThread(new Models.AlertMessage(
                                            LanguageManager.Instance[702, false],
                                            ex.Message,
                                            LanguageManager.Instance[LangID.OK, false], false));
        }
        finally
        {
            // Runs on success, on an empty selection and on error, so the buttons never stay
            // disabled.
            ImportExport = true;
        }
    }

    [RelayCommand]
    public async System.Threading.Tasks.Task ImportCustomFuels()
    {
        try
        {
            // no import while ongoing
            ImportExport = false;
            // Reading or parsing the file at FuelsToImport throws into the catch block, which
            // shows the message in an alert.
            var fuels = MITEVEX.Utility.Core.Utility.DeserializeObject<System.Collections.Generic.List<Fuel>>(System.IO.File.ReadAllText(_FuelsToImport));
            bool allsaved = true;
            // Sends every fuel even after a failure, so a partial import can leave some fuels
            // stored while others were rejected.
            foreach (var fuel in fuels)
            {
               
                var fuelNak = await _SessionService.UpdateFuel(fuel, fuel.Pattern);
                FUEL_I("Imported OK=" + fuelNak + ": " + fuel, "ImportCustomFuels");
                if (!fuelNak)
                {
                    allsaved = false;
                }
            }
            // The grid is reloaded only when every UpdateFuel call succeeded; otherwise a failure
            // alert is shown and the grid is left as it was.
            if (allsaved)
            {
                UpdateGrid();
            }
            else
            {
                await PromptDisplayOnMainThread(new Models.AlertMessage(
                                            LanguageManager.Instance[702, false],
                                            LanguageManager.Instance[61, false],
                                            LanguageManager.Instance[LangID.OK, false], false));
            }
        }
        catch (Exception ex)
        {
            await PromptDisplayOnMainThread(new Models.AlertMessage(
                                            LanguageManager.Instance[702, false],
                                            ex.Message,
                                            LanguageManager.Instance[LangID.OK, false], false));
        }
        finally
        {
            ImportExport = true;
        }
    }

    /// <summary>
    /// Writes an info line as "caller: message". The callers here pass their own method name
    /// explicitly.
    /// </summary>
    private void FUEL_I(string message, [CallerMemberName]
                         string caller = "FUEL_I")
        => MITEVEX.Utility.Core.Logger.I(caller + ": " +
                                message, "FUEL_I");

    /// <summary>
    /// Writes an error line as "caller.message" with the optional exception.
    /// </summary>
    private void FUEL_E(string message, Exception ex = null,
                        [CallerMemberName] string caller =
                        "FUEL_E") => MITEVEX.Utility.Core.Logger.E(
                    caller + "." + message, ex, "FUEL_E");
}
