/*
 * Builds and maintains the app shell's side flyout menu, and exposes the paired analyzer's details
 * and the app version text for the master pane. The constructor fills MenuItems in a fixed order,
 * and each item carries one of the navigation commands below. Selecting an item through
 * MenuSelected executes its command and then clears the selection. Pairing, session-stage and
 * logon messages arrive in PairedChanged, SessionChangedBase and UserLogonChangedBase. These
 * rebuild the first menu entry, move the archive and tutorial entries, retitle the login entry,
 * and raise property changes so the analyzer header refreshes. All logging goes through the
 * MASTER_ helpers, which prefix the calling member name.
 */
using AASW15.Functions;
using AASW15.Models;
using AASW15.Services;
using AASW15.ViewModels.WPF;
using MITEVEX.Lang.Core;
using Google.Protobuf.WellKnownTypes;
using Microsoft.Extensions.Logging;
using Microsoft.Maui.Controls;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Messaging;
using AASW15.Interfaces;
using EllaLio.Core.Data.Analyzer;
using EllaLio.Core;
using MITEVEX.VCom;
using MITEVEX.Utility.Core;
using AASW15.Localization;

namespace AASW15.ViewModels
{
    public class MainMasterViewModel : BaseContentViewModel
    {
        /// <summary>
        /// Used only by BugReportCommand to start a bug report.
        /// </summary>
        private readonly IBugReporterService _BugService;
        /// <summary>
        /// Menu items kept in fields so UpdateAnalyzer can remove and reinsert the same instances
        /// by reference.
        /// </summary>
        private MainMasterPageMenuItem _AnalyzerSettingsMenuItem;
        private MainMasterPageMenuItem _AnalyzerImportExportMenuItem;
        private MainMasterPageMenuItem _WindowsJ1AnalyzerSwUpdate;
        /// <summary>
        /// Created in the constructor but not added there; only UpdateAnalyzer puts it into
        /// MenuItems.
        /// </summary>
        private MainMasterPageMenuItem _ArchiveAnalyzer;
        private MainMasterPageMenuItem _FindUs;
        private MainMasterPageMenuItem _Tutorial;
        /// <summary>
        /// Backing field for MenuSelected; it is null between selections because the setter clears
        /// it after running the command.
        /// </summary>
        private MainMasterPageMenuItem _MenuSelected;
        /// <summary>
        /// Route name of the current home entry, kept in step with whichever command item 0
        /// carries.
        /// </summary>
        private string _HomePage;

        // navigational menu items as required
        // do not build a full complex MVVM menu binding pattern for a single
        // simple menu page; views can subscribe to the
        // viewModel.PropertyChanged Event to respond to described property changes.

        public ObservableCollection<MainMasterPageMenuItem> MenuItems { get; set; } = new ObservableCollection<MainMasterPageMenuItem>();

        /// <summary>
        /// Constructor
        /// </summary>
        public MainMasterViewModel(ILoggerFactory logP, IUtilInfo util, IShellNavigationService navigation,
            IMessenger messenger, IPrefService prefs, IUIService uiService, IUIDialog dialog, IBugReporterService bugService,IVComService vcomService) :
            base(logP, navigation, util, messenger, prefs, uiService, dialog, vcomService, true)
        {
            _BugService = bugService;
            // Construct the menu selections 
            if (_SessionService.IsPairedPrefs(out _))
            {
                // When the saved preferences already record a paired device, the home entry opens
                // the paired detail page; otherwise it opens the summary menu. UpdateAnalyzer
                // later swaps this entry whenever pairing changes, keeping its title.
                MenuItems.Add(new MainMasterPageMenuItem(0, LanguageManager.Instance[3102], nameof(MainDetailViewModel), PairedPageCommand, null));
                _HomePage = nameof(MainDetailViewModel);
            }
            else
            {
                MenuItems.Add(new MainMasterPageMenuItem(0, LanguageManager.Instance[3102], nameof(SummaryMenuViewModel), HomePageCommand, null));
                _HomePage = nameof(SummaryMenuViewModel);
            }

            // The login entry exists only when auto login is off, and UserLogonChangedBase relies
            // on that same check before reading MenuItems[1] as the login item.
            if (!Constants.AUTOLOGIN(util.Windows7TLSBug))
            {
                // The title reflects LoggedIn at construction time; UserLogonChangedBase retitles
                // it when the logon state changes.
                MenuItems.Add(new MainMasterPageMenuItem(1, LoggedIn ? LanguageManager.Instance[3149] : LanguageManager.Instance[3162], nameof(UserLoginViewModel), LoginRegisterCommand, null));
            }

            // Order values follow the order items are added, so list position matches Order until
            // items are removed or reinserted. Example: on Windows with auto login off the list is
            // home, login, settings, import/export, update, find-us, tutorial.
            _AnalyzerSettingsMenuItem = new MainMasterPageMenuItem(2, LanguageManager.Instance[17], nameof(SettingsViewModel), SettingsCommand, null);
            MenuItems.Add(_AnalyzerSettingsMenuItem);
            _AnalyzerImportExportMenuItem = new MainMasterPageMenuItem(3, LanguageManager.Instance[354], nameof(ImportExportViewModel), ImportExportCommand, null);
            MenuItems.Add(_AnalyzerImportExportMenuItem);
            // The software-update entry is only offered on Windows.
            if (_UtilInfo.RuntimePlatform == e_RuntimePlatform.Windows)
            {
                _WindowsJ1AnalyzerSwUpdate = new MainMasterPageMenuItem(4, LanguageManager.Instance[3500], nameof(J1SoftwareUpdateViewModel), SwUpdateCommand, null);
                MenuItems.Add(_WindowsJ1AnalyzerSwUpdate);
            }
            _ArchiveAnalyzer = new MainMasterPageMenuItem(5, LanguageManager.Instance[3314], nameof(AnalysesImportViewModel), ArchiveAnalyzerCommand, null);
            // Find-us and tutorial have an empty route because their commands open a browser
            // instead of navigating.
            _FindUs = new MainMasterPageMenuItem(6, LanguageManager.Instance[3239], "", FindUsCommand, null);
            MenuItems.Add(_FindUs);
            _Tutorial= new MainMasterPageMenuItem(7, Constants.TUTORIAL_TEXT(), "", TutorialCommand, null);
            MenuItems.Add(_Tutorial);
            // The master pane shows no navigation bar text or icon.
            this.NavBarText = null;
            this.NavBarIcon = null;
            // Pairing changes arrive by two paths, and both end in PairedChanged. The first is the
            // main-thread subscription keyed by this object's string form. The second is a
            // messenger registration whose int token is the channel for this type's name.
            this.SubscribeOnMainThread<MessageDevicePairedChanged>(PairedChanged, this.ToString());
            _messenger.Register<MessageDevicePairedChanged,int>(
                this,
                Constants.MessengerChannel(this.GetType().Name), (r, m) =>
                {
                    PairedChanged(m);
                });
            // Starting with no selection makes the first pick always count as a change.
            _MenuSelected = null;
        }

        public override void OnAppearing()
        {
            base.OnAppearing();
        }

        /// <summary>
        /// Event for menu selection
        /// </summary>
        public MainMasterPageMenuItem MenuSelected
        {
            get { return _MenuSelected; }
            set
            {
                // SetProperty reports true only when the value differs, and the inner null check
                // ignores the reset below, so only a real item selection runs its command.
                try
                {
                    // set and trigger event
                    if (SetProperty(ref _MenuSelected, value, nameof(MenuSelected)) && _MenuSelected != null)
                    {
                        try
                        {
                            //fix MenuSelected is reset to null otherwise Shell.Current.GoToAsync does not navigate if invocation is not executed.
                            if (MenuSelected.Command != null)
                            {
                                MASTER_I("MENUMASTER.SELECT=" + MenuSelected.Command?.ToString());
                                // Commands run with no parameter. Each item's command is the
                                // instance captured when the item was built, either in the
                                // constructor or by UpdateAnalyzer.
                                MenuSelected.Command.Execute(null);
                            }
                        }
                        catch (Exception ex)
                        {
                            MASTER_E("MENUMASTER.SELECT=" + MenuSelected?.ToString(), ex);
                        }
                        finally
                        {
                            // reset so same event fires again if required
                            _MenuSelected = null;
                            // The backing field is cleared directly rather than through the
                            // setter, so no command runs again; raising the change pushes null
                            // back to the bound view.
                            OnPropertyChanged(nameof(MenuSelected));
                        }
                    }
                }
                catch (Exception ex)
                {
                    // The outer catch covers failures in SetProperty or the change notification
                    // itself. Exceptions are logged, never rethrown, so a failing item does not
                    // escape the setter.
                    MASTER_E("MENUMASTER.Generic", ex);
                }

            }
        }

        /// <summary>
        /// True when the session's saved preferences record a pairing; also false when the session
        /// service is missing.
        /// </summary>
        public bool AnalyzerConnected
        {
            // Analyzer Selected
            get { return _SessionService?.IsPairedPrefs(out _)??false; }
        }

        /// <summary>
        /// Null when nothing is paired, since the null-conditional chain stops at PairedDevice.
        /// </summary>
        public string AnalyzerName
        {
            // Analyzer
            get { return _SessionService?.PairedDevice?.Model; }
        }

        /// <summary>
        /// With no paired device the chain yields null, which string concatenation treats as empty,
        /// so the text ends with the label and ": ".
        /// </summary>
        public string AnalyzerSerial
        {
            // Serial      
            get { return LanguageManager.Instance[LangID.SN] + ": " + _SessionService?.PairedDevice?.Serial; }
        }

        public string AnalyzerFirmware
        {
            // Firmaware     
            get { return LanguageManager.Instance[LangID.FW] + ": " + _SessionService?.PairedDevice?.Firmware; }
        }

        /// <summary>
        /// Falls back to Constants.Kx when no device is paired.
        /// </summary>
        public string AnalyzerIcon
        {
            get
            {
                if (_SessionService?.PairedDevice == null)
                {
                    return Constants.Kx;
                }
                return _SessionService?.PairedDevice?.Icon; }
        }

        public string AppVersion
        {
            get
            {
                // Example: version "2.1" and build "45" give "V 2.1-45", followed by two spaces,
                // the localized label, the protocol number, and the SVN number in parentheses.
                return "V " + _UtilInfo?.GetVersionNumber() + "-" +
                _UtilInfo?.GetBuildNumber() +
                "  " + LanguageManager.Instance[803] +
                " " + Constants.PROTOCOL_NUMBER +
                " (" + Constants.SVN_NUMBER + ")";
            }
        }

        public string AppVersionFull
        {
            get
            {
                // Unlike AppVersion, this starts with the platform's product code and omits the
                // build number; a missing _UtilInfo maps the platform to 0.
                return Constants.PRODUCT_CODE(_UtilInfo?.RuntimePlatform??0) + " " +
                      LanguageManager.Instance[3007] +
                      " V " + _UtilInfo?.GetVersionNumber() + "  " +
                      LanguageManager.Instance[803] +
                      " " + Constants.PROTOCOL_NUMBER +
                      " (" + Constants.SVN_NUMBER + ")";
            }
        }

        public string AnalyzerLastBackup
        {
            get
            {                
                // Shows only the date part of the last backup in the current culture's short
                // format; with no session or no backup, the label is followed by ": " alone.
                return LanguageManager.Instance[2840] + ": " + _SessionService?.LastBackup?.Date.ToShortDateString();
            }
        }
        /// <summary>
        /// True only when the backup preference is on and the analyzer service's link layer is
        /// vCom; a missing preference provider, session or link counts as off.
        /// </summary>
        public bool BackupEnabled
        {
            get
            {
                if (AASW15.Functions.PrefProvider.Instance?.BackupEnabled??false)
                {
                    return _SessionService?.AnaSrv?.LibComm?.Layer == e_VComLayer.vCom;
                }
                return false;
            }
        }

        public string H2Kind
        {
            get 
            {
                // The flags are tested in this order, so the first one set wins; with none set the
                // result is the plain "H2".
                if (H20010)
                {
                    return "H20010";
                }
                else if (H20020)
                {
                    return "H20020";
                }
                else if (H20021)
                {
                    return "H20021";
                }
                return "H2";
            }
        }


        /// <summary>
        /// Each getter call returns a new Command, and so does every command property below; menu
        /// items hold the instances created when they were built.
        /// </summary>
        public ICommand PairCommand
        {
            get
            {
                return new Command(async () =>
                {
                    try
                    {
                        // Shell.Current can be null, so the flyout is closed only when a shell is
                        // present.
                        if (Shell.Current != null)
                        {
                            Shell.Current.FlyoutIsPresented=false;
                        }

                        // Acts as a toggle. A paired session is unpaired and the user is sent to
                        // the platform's root page: the summary menu on mobile, the find page on
                        // Windows. Otherwise the scan page opens with a scan parameter for the
                        // Grpc layer.
                        if (_SessionService.IsPaired)
                        {
                            _SessionService.Unpair();
                            if (_UtilInfo.RuntimePlatform != e_RuntimePlatform.Windows)
                            {
                                // The "//" prefix requests an absolute shell route, unlike the
                                // plain route names used for pushed pages such as settings.
                                await _shellNavigationService.NavigateToAsync("//" + nameof(SummaryMenuViewModel));
                            }
                            else
                            {
                                await _shellNavigationService.NavigateToAsync("//" + nameof(FindViewModel));
                            }
                        }
                        else
                        {
                            await _shellNavigationService.NavigateToAsync(nameof(ScanViewModel),
                        new ShellNavigationQueryParameters
                        {
                            { "extra", new ScanParameter(e_VComLayer.Grpc, null)
                        }
                    });
                        }
                        // Runs after either branch, so bindings re-read the pair button label for
                        // the new pairing state.
                        OnPropertyChanged(nameof(PairButtonText));
                    }
                    catch (Exception ex)
                    {
                        MASTER_E("PAIR:Generic", ex);
                    }
                });
            }
        }

        /// <summary>
        /// Used as the home entry when no device is paired; its platform-dependent destination
        /// matches the unpair branch of PairCommand.
        /// </summary>
        public ICommand HomePageCommand
        {
            get
            {
                return new Command(async () =>
                {
                    try
                    {
                        if (Shell.Current != null)
                        {
                            Shell.Current.FlyoutIsPresented = false;
                        }
                        MASTER_I("HomeCommand=LOGGED");            
                        if (_UtilInfo.RuntimePlatform != e_RuntimePlatform.Windows)
                        {
                            await _shellNavigationService.NavigateToAsync("//" + nameof(SummaryMenuViewModel));
                        }
                        else
                        {
                            await _shellNavigationService.NavigateToAsync("//" + nameof(FindViewModel));
                        }
                    }
                    catch (Exception ex)
                    {
                        MASTER_E("LoginRegisterCmd", ex);
                    } 
                 });
            }
        }
        /// <summary>
        /// Used as the home entry when a device is paired; it always goes to the detail page,
        /// whatever the platform.
        /// </summary>
        public ICommand PairedPageCommand
        {
            get
            {
                return new Command(async () =>
                {
                    try
                    {
                        if (Shell.Current != null)
                        {
                            Shell.Current.FlyoutIsPresented = false;
                        }
                        MASTER_I("HomeCommand=LOGGED");
                        await _shellNavigationService.NavigateToAsync("//" + nameof(MainDetailViewModel));

                    }
                    catch (Exception ex)
                    {
                        MASTER_E("LoginRegisterCmd", ex);
                    }
                });
            }
        }

        public ICommand LoginRegisterCommand
        {
            get
            {
                return new Command(async () =>
                {
                    try
                    {
                        if (Shell.Current != null)
                        {
                            Shell.Current.FlyoutIsPresented = false;
                        }
                        if (LoggedIn)
                        {
                            MASTER_I("LoginRegisterCommand=LOGGED");
                            // Logged-in users get the registration page in account-editing mode
                            // instead of the login page.
                            await _shellNavigationService.NavigateToAsync(nameof(UserRegisterViewModel),
                                new ShellNavigationQueryParameters
                                {
                                    { "extra", new RegisterParameter() {EditingAccount = true}}
                                });
                        }
                        else
                        {
                            MASTER_I("LoginRegisterCommand=NOT LOGGED. Already in=" + _Dialog.LoginOrRegister().ToString());
                            // On non-Windows platforms the login page always opens; on Windows it
                            // opens only when _Dialog.LoginOrRegister() returns false.
                            if (_UtilInfo.RuntimePlatform != e_RuntimePlatform.Windows ||
                                !_Dialog.LoginOrRegister())
                            {
                              await _shellNavigationService.NavigateToAsync("//" + nameof(UserLoginViewModel));
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        MASTER_E("LoginRegisterCmd", ex);
                    }
                });
            }
        }

        public ICommand SettingsCommand
        {
            get
            {
                return new Command(async () =>
                {
                    try
                    {
                        if (Shell.Current != null)
                        {
                            Shell.Current.FlyoutIsPresented = false;
                        }
                        MASTER_I("SettingsCommand");
                        // Records a tracking event before navigating; the settings page is pushed
                        // by its plain route name.
                        AppCenterUtils.TrackEvent("AppSettingsCommand");
                        await _shellNavigationService.NavigateToAsync(nameof(SettingsViewModel));
                    }
                    catch (Exception ex)
                    {
                        MASTER_E("SettingsCommand", ex);
                    }
                });
            }
        }

        public ICommand ImportExportCommand
        {
            get
            {
                return new Command(async () =>
                {
                    try
                    {
                        Shell.Current.FlyoutIsPresented = false;
                        MASTER_I("ImportExportCommand");
                        AppCenterUtils.TrackEvent("ImportExportCommand");
                        // Follows the same pattern as SettingsCommand: close the flyout, log,
                        // track, then push the page by route name.
                        await _shellNavigationService.NavigateToAsync(nameof(ImportExportViewModel));
                    }
                    catch (Exception ex)
                    {
                        MASTER_E("ImportExportCommand", ex);
                    }
                });
            }
        }

        public ICommand SwUpdateCommand
        {
            get
            {
                return new Command(async () =>
                {
                    try
                    {
                        if (Shell.Current != null)
                        {
                            Shell.Current.FlyoutIsPresented = false;
                        }
                        // The J1 check only chooses which tracking event is recorded; both cases
                        // open the same update page.
                        bool isJ1=J1IsPaired();
                        MASTER_I("SwUpdateCommand, J1=" + isJ1);
                        if (isJ1)
                        {
                            AppCenterUtils.TrackEvent("J1SwUpdateCommand");                         
                        }
                        else
                        {
                            AppCenterUtils.TrackEvent("SwUpdateCommand");
                        }
                        await _shellNavigationService.NavigateToAsync("//" + nameof(J1SoftwareUpdateViewModel));
                     }
                    catch (Exception ex)
                    {
                        MASTER_E("FwUpdateCmd", ex);
                    }
                });
            }
        }
        public ICommand FindUsCommand
        {
            get
            {
                return new Command(async () =>
                {
                    try
                    {
                        if (Shell.Current != null)
                        {
                            Shell.Current.FlyoutIsPresented = false;
                        }
                        // The assistance URL is built from DealerOrLocale, so it follows the
                        // stored dealer or locale, and it opens in a browser rather than in the
                        // shell.
                        string url=Constants.URL_ASSISTANCE(DealerOrLocale);
                        MASTER_I("FindUsCommand="+ url);
                        await _Dialog.OpenBrowserAsync(url);
                    }
                    catch (Exception ex)
                    {
                        MASTER_E("FindusCmd", ex);
                    }
                });
            }
        }

        public ICommand TutorialCommand
        {
            get
            {
                return new Command(async () =>
                {
                    try
                    {
                        if (Shell.Current != null)
                        {
                            Shell.Current.FlyoutIsPresented = false;
                        }
                        // Same flow as FindUsCommand, but with the tutorial URL.
                        string url = Constants.URL_TUTORIAL(DealerOrLocale);
                        MASTER_I("TutorialCommand=" + url);
                        await _Dialog.OpenBrowserAsync(url);
                    }
                    catch (Exception ex)
                    {
                        MASTER_E("TutorialCommand", ex);
                    }
                });
            }
        }

        public ICommand BugReportCommand
        {
            get
            {
                return new Command(async () =>
                {
                    try
                    {
                        if (Shell.Current != null)
                        {
                            Shell.Current.FlyoutIsPresented = false;
                        }
                        AppCenterUtils.TrackEvent("BugReport");
                        // Starts a report through the injected bug reporter with an empty first
                        // argument and true as the second.
                        await _BugService.ReportBug("", true);
                    }
                    catch (Exception ex)
                    {
                        MASTER_E("TutorialCommand", ex);
                    }
                });
            }
        }

        public ICommand ArchiveAnalyzerCommand
        {
            get
            {
                return new Command(async () =>
                {
                    try
                    {
                        if (Shell.Current != null)
                        {
                            Shell.Current.FlyoutIsPresented = false;
                        }
                        MASTER_I("ArchiveAnalyzerCommand");
                        AppCenterUtils.TrackEvent("ShowArchiveAnalyzerCommand");
                        await _shellNavigationService.NavigateToAsync("//" + nameof(AnalysesImportViewModel));
                       
                    }
                    catch (Exception ex)
                    {
                        // Logs directly through Logger.E with its own "LEFT." prefix, so the line
                        // carries no caller-name prefix from MASTER_E.
                        MITEVEX.Utility.Core.Logger.E("LEFT.ArchiveAnalyzerCommand", ex);
                    }
                });
            }
        }
        #region private


        protected override void SessionChangedBase(MessageSessionStageChanged m)
        {
            // Base handling runs first, then the menu is rebuilt from the new stage.
            base.SessionChangedBase(m);
            UpdateAnalyzer("SessionChanged["+m.Stage+"]",m);
        }

        private void PairedChanged(MessageDevicePairedChanged m)
        {
            // Refreshes the analyzer header bindings, since these getters read the paired device
            // on every call.
            OnPropertyChanged(nameof(PairButtonText));
            OnPropertyChanged(nameof(AnalyzerName));
            OnPropertyChanged(nameof(AnalyzerSerial));
            OnPropertyChanged(nameof(AnalyzerFirmware));
            OnPropertyChanged(nameof(AnalyzerIcon));
            // Wraps the current session stage (passed as both stages) and the message's analyzer
            // into a stage-changed message, so pairing changes and stage changes share one
            // menu-update path.
            UpdateAnalyzer("PairedChanged",new MessageSessionStageChanged(this,
                _SessionService.Stage,m.Analyzer, _SessionService.Stage));
        }
        /// <summary>
        /// Rebuilds the order-dependent parts of the menu: the home entry at index 0, the
        /// Windows-only archive entry, and the tutorial entry. It is called by SessionChangedBase
        /// and PairedChanged, and exceptions are logged, not thrown.
        /// </summary>
        public void UpdateAnalyzer(string caller,MessageSessionStageChanged m)
        {
            try
            {
                MASTER_I("["+caller+"]Updating analyzer " + AnalyzerName + " S/N=" + AnalyzerSerial);
                UISafe(() =>
                {
                    // MenuItems has a public setter, so it can be null; in that case the rebuild
                    // is skipped with a warning.
                    if (MenuItems == null)
                    {
                        MASTER_W("[" + caller + "]Early call!");
                        return;
                    }
                    // Index 0 is the home entry. It is replaced rather than changed, keeping its
                    // title but taking the command and route for the current pairing state. A null
                    // message, or one without PairedDevice, selects the summary page.
                    MainMasterPageMenuItem itemOld=MenuItems[0];
                    MenuItems.RemoveAt(0);
                    MainMasterPageMenuItem item;
                    if (m!=null&&m.PairedDevice!=null)
                    {
                        item = new MainMasterPageMenuItem(0, itemOld.Title, nameof(MainDetailViewModel),
                                                            PairedPageCommand, null);
                        _HomePage = nameof(MainDetailViewModel);

                    }
                    else
                    {
                        item = new MainMasterPageMenuItem(0, itemOld.Title, nameof(SummaryMenuViewModel), 
                                                            HomePageCommand, null);
                        _HomePage = nameof(SummaryMenuViewModel);
                    }
                    
                    MenuItems.Insert(0,item);
                    if (_UtilInfo.RuntimePlatform == e_RuntimePlatform.Windows)
                    {
                        if (m != null)
                        {
                            if (_ArchiveAnalyzer != null)
                            {
                                // The archive entry is removed first so it never appears twice. It
                                // is reinserted at index 2 only when the K1 white-list check fails
                                // and the stage is at least PairedReset but below Data. Example:
                                // with auto login off, index 2 puts it after login and before
                                // settings; with auto login on, it lands after settings.
                                MenuItems.Remove(_ArchiveAnalyzer);
                                if (!LibConstants.K1WhiteList(Dealer, Family==e_AnalyzerType.K1) && (m.Stage >=e_SessionStage.PairedReset) && (m.Stage < e_SessionStage.Data))
                                {
                                    MenuItems.Insert(2, _ArchiveAnalyzer);
                                }
                            }
                        }
                    }
                    // For these two remembered dealer values the tutorial entry is removed. The
                    // return leaves only this lambda, so the property-change and log lines after
                    // UISafe still run.
                    if (PrefProvider.Instance.DealerLastRemember==DEALER_ENUM.NORNERO_PLAIN ||
                        PrefProvider.Instance.DealerLastRemember == DEALER_ENUM.JOHN_WELVELIA)
                    {
                        MenuItems.Remove(_Tutorial);
                        return;
                    }
                    // Otherwise the tutorial is put back right after find-us if it is missing.
                    // Example: with find-us at index 5, the tutorial goes to index 6.
                    if (!MenuItems.Contains(_Tutorial))
                    {
                        int in_X = MenuItems.IndexOf(_FindUs);
                        MenuItems.Insert(in_X + 1, _Tutorial);
                    }
                });
                // An empty property name tells bindings that every property may have changed,
                // refreshing all analyzer and version text at once.
                OnPropertyChanged(string.Empty);
                MASTER_I("["+ caller + "]Updated analyzer " + AnalyzerName + " S/N=" + AnalyzerSerial);
            }
            catch (Exception ex)
            {
                MASTER_E("[" + caller + "]Generic", ex);
            }
        }

        public override void UserLogonChangedBase(MessageUserLogonChanged m)
        {
            try
            {
                // Handles a logon change in two steps: it navigates away, then retitles the login
                // entry.
                base.UserLogonChangedBase(m);
                MASTER_I("User logonm changed. Analyzer " + AnalyzerName + " S/N=" + AnalyzerSerial);                
                if (!_SessionService.IsLogged)
                {
                    Logger.W("RootVM.Logon changed: disconnected");
                    // Navigation runs on a thread-pool task that is not awaited. This handler
                    // returns before navigation completes, and navigation exceptions are not seen
                    // by the catch below.
                    Task.Run(async () =>
                    {
                        await _shellNavigationService.NavigateToAsync("//" + nameof(UserLoginViewModel));                       
                    });
                }
                else
                {
                    // Logged-in users go to the summary menu on every platform.
                    Task.Run(async () =>
                    {
                        await _shellNavigationService.NavigateToAsync("//" + nameof(SummaryMenuViewModel));
                    });
                }
                UISafe(() =>
                {
                    
                    // Index 1 is the login entry, which is only added when auto login is off;
                    // with auto login on there is no entry to retitle.
                    if (Constants.AUTOLOGIN(_UtilInfo.Windows7TLSBug))
                    {
                        return;
                    }
                    // The entry is removed and reinserted at the same index so the collection
                    // raises change events for the retitled item.
                    MainMasterPageMenuItem itemOld = MenuItems[1];
                    MenuItems.RemoveAt(1);
                    if (LoggedIn)
                    {
                        itemOld.Title = LanguageManager.Instance[3149];
                    }
                    else
                    {
                        itemOld.Title = LanguageManager.Instance[3162];
                    }
                    MenuItems.Insert(1, itemOld);
                });
               }
            catch (Exception ex)
            {
                MASTER_E("Generic", ex);
            }
        }        

        /// <summary>
        /// Inserts the item before the first entry whose Order is greater, keeping the list sorted
        /// by Order; if no entry has a greater Order, the loop ends without inserting. Example:
        /// Order 5 into 0,1,2,3,4,6,7 goes before 6.
        /// </summary>
        private void InsertMenu(MainMasterPageMenuItem item)
        {
            for (int i = 0; i < MenuItems.Count; i++)
            {
                if (MenuItems[i].Order > item.Order)
                {
                    MenuItems.Insert(i, item);
                    return;
                }
            }
        }

        /// <summary>
        /// True only when the user is logged in, a device is paired, the link uses vCom, and the
        /// family is J1.
        /// </summary>
        private bool J1IsPaired()
        {
            if (_SessionService.IsLogged)
            {
                if (_SessionService.IsPaired)
                {
                    // A missing VCom service or connection counts as not vCom, so the result is
                    // false.
                    if (_VComService?.VCom?.Layer == e_VComLayer.vCom)
                    {
                        return (Family == e_AnalyzerType.J1);
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Writes an info line prefixed with the calling member name. For example, the MenuSelected
        /// setter logs "MenuSelected: MENUMASTER.SELECT=...", and calls inside command lambdas get
        /// the enclosing property name.
        /// </summary>
        private void MASTER_I(string message, [CallerMemberName] string caller = nameof(MASTER_I))
        {
            Logger.I(caller + ": " + message);
        }

        /// <summary>
        /// Warning variant of MASTER_I, with the same caller prefix.
        /// </summary>
        private void MASTER_W(string message, [CallerMemberName] string caller = nameof(MASTER_W))
        {
            Logger.W(caller + ": " + message);
        }

        private void MASTER_E(string message, Exception ex = null, [CallerMemberName] string caller = nameof(MASTER_E))
        {
            // The error variant joins caller and message with a dot and passes the exception
            // along, which may be null.
            Logger.E(caller + "." + message, ex);
        }
        #endregion private
    }
}
