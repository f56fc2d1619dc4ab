/*
 * Drives the app's start-up routing and the commands of the master menu. On appearing it
 * subscribes to error and pairing messages, initialises the app lifecycle with the session, and
 * then picks one first page from the presentation flag, login state, stored pairing and platform.
 * Each GoTo method navigates through the shell service inside its own try/catch and is started
 * with Task.Run, so OnAppearing never waits for navigation. On Windows the master page and the
 * left-menu page are pushed on the main thread before the target page. Logon-change messages send
 * the user back to login on logout and refresh the computed user properties, and error messages
 * are shown as a blocking prompt, a non-blocking prompt or a toast, depending on their stage.
 */
using AASW15.Functions;
using AASW15.Interfaces;
using AASW15.Models;
using AASW15.Services;
using AASW15.ViewModels.WPF;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Extensions.Logging;
using Microsoft.Maui.Controls;
using MvvmCross;
using MvvmCross.Base;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using static AASW15.Functions.Prefs;
using Logger = MITEVEX.Utility.Core.Logger;
using Device = AASW15.Models.Device;

namespace AASW15.ViewModels
{
    public class RootViewModel : BaseContentViewModel
    {
        /// <summary>
        /// Static, so the DependencyService lookup runs once for the type and is shared by every
        /// instance; GoToLogin and GoToHome read the platform from here, while the other members
        /// use the injected _UtilInfo.
        /// </summary>
        private readonly static IUtilInfo _UtilInfoStatic = DependencyService.Get<IUtilInfo>();

#pragma warning disable IDE1006 // Naming Styles
        /// <summary>
        /// Kept from the constructor; OnAppearing calls Init with the session service and then asks
        /// it whether the screen is kept on, so Init is repeated each time the page appears.
        /// </summary>
        private readonly IAppLifecycle _App;
#pragma warning restore IDE1006 // Naming Styles

        /// <summary>
        /// These two fields back the UpdateAvailable properties; SetProperty writes them and raises
        /// change notification only when the value differs.
        /// </summary>
        private bool _UpdateAvailable;
        private string _UpdateAvailablePath;
        /// <summary>
        /// Created together with the view model and cancelled in OnDisappearing.
        /// </summary>
        private CancellationTokenSource _CancelTokenSource = new CancellationTokenSource();

        /// <summary>
        /// The injected util info reaches the base class, which exposes it as _UtilInfo; the
        /// literal true is passed to the base constructor unchanged.
        /// </summary>
        public RootViewModel(ILoggerFactory logP, IShellNavigationService navigationService,
                                IMessenger messenger, IAppLifecycle appLifecycle, IPrefService prefs, IUIService uiService, IUIDialog dialog,
                                                IUtilInfo util, IVComService vcomService)
            : base(logP, navigationService, util, messenger, prefs, uiService, dialog, vcomService, true)
        {
            Logger.D($"##6 RootVM", ".ctor");
            _App = appLifecycle;
        }

        public override void OnAppearing()
        {
            const string called = nameof(OnAppearing);

            try
            {
                Logger.D($"RootVM.appearing", called);
                base.OnAppearing();

                NavBarText = null;
                NavBarIcon = null;

                // Both handlers are registered on the main thread with this instance's ToString()
                // as the second argument; they run after the page has appeared, whichever route is
                // taken below.
                SubscribeOnMainThread<MessageErrors>(GlobalMessageErrorsReceived, ToString(), false);
                SubscribeOnMainThread<MessageDevicePairedChanged>(PairedChanged, ToString(), false);

                // Init must run before the routing below, because the branches read
                // _SessionService state such as IsLogged and the stored pairing.
                _App.Init(_SessionService);
                Logger.D($"RootVM.Appearing: Keep display on={_App.KeepScreenOn()}", called);

                // ORing the READ_PRESENTATION bit into the stored flags keeps any other init-step
                // bits and marks the presentation as already seen, so the check below treats it as
                // done.
                if (Constants.SKIP_PRESENTATION())
                {
                    _Prefs.Set<APP_INIT_STEPS>(_Prefs.Get<APP_INIT_STEPS>(0) | APP_INIT_STEPS.READ_PRESENTATION);
                }

                // The presentation is shown only off Windows and only while the READ_PRESENTATION
                // bit is clear. For example, on a phone with stored flags 0 it goes to the
                // presentation even if the user is logged in, whereas on Windows the presentation
                // step is never taken.
                if (_UtilInfo.RuntimePlatform != e_RuntimePlatform.Windows &&
                    (_Prefs.Get<APP_INIT_STEPS>(0) & Prefs.APP_INIT_STEPS.READ_PRESENTATION) == 0)
                {
                    // Task.Run starts navigation without awaiting it, so OnAppearing returns at
                    // once; failures are logged by the try/catch inside each GoTo method, not by
                    // the catch here.
                    Task.Run(async () => await GoToPresentation());
                }
                else if (_SessionService.IsLogged)
                {
                    // if already paired go to home
                    if (_SessionService.IsPairedPrefs(out var scanName))
                    {
                        Logger.I($"RootVM.Appearing: Paired to '{scanName}'. Checking permission asking. QrMode={QrMode}", called);
                        _Dialog.CheckPermissions(!QrMode, true, true);
                        // The device passed to GoToHome is rebuilt from the scan name stored with
                        // the pairing.
                        Task.Run(async () => await GoToHome(Device.CreateFromScanInfo(scanName)));
                    }
                    // else only for mobile devices, go to order menu
                    else if (_UtilInfo.RuntimePlatform != e_RuntimePlatform.Windows)
                    {
                        Logger.I($"RootVM.Appearing: Not paired. Checking mobile permission asking. QrMode={QrMode}", called);
                        _Dialog.CheckPermissions(!QrMode, true, true);
                        Task.Run(async () => await GoToSummary());
                    }
                    else if (_UtilInfo.RuntimePlatform == e_RuntimePlatform.Windows)
                    {
                        Logger.I($"RootVM.Appearing: Not paired. Going Windows pairing", called);
                        Task.Run(async () => await GoToPairing());
                    }
                }
                else
                {
                    Logger.I($"RootVM.Appearing: Not loggerd. Going login", called);
                    Task.Run(async () => await GoToLogin());
                }
            }
            catch (System.Exception e)
            {
                Logger.E("RootVM.appearing", e, called);
            }
        }

        public override void OnAppeared()
        {
            const string called = nameof(OnAppeared);
            try
            {
                Logger.D($"RootVM.appeared", called);
                base.OnAppeared();

                // Updates are checked only for a logged-in session; UserLogonChangedBase does the
                // same check when the user logs in later.
                if (_SessionService.IsLogged)
                {
                    CheckUpdates();
                }
            }
            catch (System.Exception e)
            {
                Logger.E("RootVM.appeared", e, called);
            }
        }

        public override void OnDisappearing()
        {
            try
            {
                // Cancel runs before the base call, and the empty catch discards an exception from
                // either of them.
                _CancelTokenSource?.Cancel();

                base.OnDisappearing();
            }
            catch { }
        }

        #region navigation

        /// <summary>
        /// Only for inspection, shows presentation
        /// </summary>
        /// <returns></returns>
        public async Task GoToPresentation()
        {
            try
            {
                await _shellNavigationService.NavigateToAsync(typeof(PresentationViewModel).Name, null);
            }
            catch (System.Exception e)
            {
                Logger.E("RootVM.presnet", e, nameof(GoToPresentation));
            }
        }

        /// <summary>
        /// Main page on login
        /// </summary>
        /// <returns></returns>
        public async Task GoToLogin()
        {
            try
            {
                // The master page is pushed before the left-menu page, and both are awaited on the
                // main thread before the login page is opened; on other platforms only the login
                // page is pushed.
                if (_UtilInfoStatic.RuntimePlatform == e_RuntimePlatform.Windows)
                {
                    // Shell background to black for preventing white flashes on desktop
                    var mainThreadAsyncDispatcher = Mvx.IoCProvider.Resolve<IMvxMainThreadAsyncDispatcher>();
                    await mainThreadAsyncDispatcher.ExecuteOnMainThreadAsync(async () => await _shellNavigationService.NavigateToAsync(typeof(MainMasterViewModel).Name, null), true);
                    await mainThreadAsyncDispatcher.ExecuteOnMainThreadAsync(async () => await _shellNavigationService.NavigateToAsync(typeof(LeftMenuViewModel).Name, null), true);
                }

                await _shellNavigationService.NavigateToAsync(typeof(UserLoginViewModel).Name, null);
            }
            catch (System.Exception e)
            {
                Logger.E("RootVM.login", e, nameof(GoToLogin));
            }
        }

        /// <summary>
        /// Main home after login, must be past a valid analyzer
        /// </summary>
        /// <param name="analyzer"></param>
        /// <returns></returns>
        public async Task GoToHome(Device analyzer)
        {
            try
            {
                if (_UtilInfoStatic.RuntimePlatform == e_RuntimePlatform.Windows)
                {
                    // Shell background to black for preventing white flashes on desktop
                    var mainThreadAsyncDispatcher = Mvx.IoCProvider.Resolve<IMvxMainThreadAsyncDispatcher>();
                    await mainThreadAsyncDispatcher.ExecuteOnMainThreadAsync(async () => await _shellNavigationService.NavigateToAsync(typeof(MainMasterViewModel).Name, null), true);
                    await mainThreadAsyncDispatcher.ExecuteOnMainThreadAsync(async () => await _shellNavigationService.NavigateToAsync(typeof(LeftMenuViewModel).Name, null), true);
                }
                // Navigation to home is delegated to the dialog service, which receives both the
                // shell navigation service and the analyzer.
                await _Dialog.Main(_shellNavigationService, analyzer);
            }
            catch (System.Exception e)
            {
                Logger.E("RootVM.home", e, nameof(GoToHome));
            }
        }

        /// <summary>
        /// Search devices
        /// </summary>
        /// <returns></returns>
        private async Task GoToPairing()
        {
            try
            {
                // This method is started only from the Windows branch of OnAppearing, so this
                // check holds there.
                if (_UtilInfo.RuntimePlatform == e_RuntimePlatform.Windows)
                {
                    // Shell background to black for preventing white flashes on desktop
                    var mainThreadAsyncDispatcher = Mvx.IoCProvider.Resolve<IMvxMainThreadAsyncDispatcher>();
                    await mainThreadAsyncDispatcher.ExecuteOnMainThreadAsync(async () => await _shellNavigationService.NavigateToAsync(typeof(MainMasterViewModel).Name, null), true);
                    await mainThreadAsyncDispatcher.ExecuteOnMainThreadAsync(async () => await _shellNavigationService.NavigateToAsync(typeof(LeftMenuViewModel).Name, null), true);
                }
                await _shellNavigationService.NavigateToAsync(typeof(FindViewModel).Name, null);
            }
            catch (System.Exception e)
            {
                Logger.E("RootVM.pairing", e, nameof(GoToPairing));
            }
        }

        /// <summary>
        /// Direct order menu skipping search/pairing.
        /// </summary>
        /// <returns></returns>
        public async Task GoToSummary()
        {
            try
            {
                await _shellNavigationService.NavigateToAsync(typeof(SummaryMenuViewModel).Name, null);
            }
            catch (System.Exception e)
            {
                Logger.E("RootVM.pairing", e, nameof(GoToSummary));
            }
        }

        #endregion navigation

        public override void UserLogonChangedBase(MessageUserLogonChanged m)
        {
            try
            {
                // The base handler runs first, then UserName and UserProfileEnabled are notified,
                // because they are computed from prefs and have no setters of their own to raise
                // change notification.
                base.UserLogonChangedBase(m);

                OnPropertyChanged(nameof(UserName));
                OnPropertyChanged(nameof(UserProfileEnabled));

                // A logout sends the user back to the login page, and a login triggers the update
                // check, mirroring the rule in OnAppeared.
                if (!_SessionService.IsLogged)
                {
                    Logger.W($"RootVM.Logon changed: disconnected", nameof(UserLogonChangedBase));
                    Task.Run(async () => await GoToLogin());
                }
                else
                {
                    CheckUpdates();
                }
            }
            catch (System.Exception e)
            {
                Logger.E("RootVM.logon", e, nameof(UserLogonChangedBase));
            }
        }

        #region properties widget

        /// <summary>
        /// Reads the stored login email with an empty default and returns null when _Prefs is null;
        /// the value is re-read from prefs on every access.
        /// </summary>
        public string UserName => _Prefs?.Get<API_LOGIN_EMAIL>("", true);

        /// <summary>
        /// False for null, empty or whitespace names, so the profile entry is disabled until a
        /// login email is stored.
        /// </summary>
        public bool UserProfileEnabled => !string.IsNullOrWhiteSpace(UserName);

        public bool UpdateAvailable
        {
            get => _UpdateAvailable;
            set => SetProperty(ref _UpdateAvailable, value);
        }

        public string UpdateAvailablePath
        {
            get => _UpdateAvailablePath;
            set => SetProperty(ref _UpdateAvailablePath, value);
        }

        public bool LoginVisible
        {
            get
            {
                // Hidden when AUTOLOGIN returns true for the platform's Windows7TLSBug value; this
                // getter raises no change notification, so bindings read it again only when they
                // refresh.
                if (Constants.AUTOLOGIN(_UtilInfo.Windows7TLSBug))
                    return false;
                else
                    return true;
            }
        }
        #endregion properties

        #region commands
        public ICommand MasterMenuCommand
        {
            // Every read of the property builds a new Command instance.
            get => new Command(() =>
            {
                try
                {
                    _Dialog.HideMasterMenu(_shellNavigationService);
                }
                catch (System.Exception e)
                {
                    Logger.E("RootVM.Master", e, nameof(MasterMenuCommand));
                }
            });
        }

        public ICommand PairCommand
        {
            get => new Command(async () =>
            {
                try
                {
                    // This follows the routing in OnAppearing: mobile platforms open the summary
                    // menu directly, and Windows opens the device search.
                    if (_UtilInfo.RuntimePlatform != e_RuntimePlatform.Windows)
                    {
                        await _Dialog.NavigateFromMaster<SummaryMenuViewModel>(_shellNavigationService);
                    }
                    else
                    {
                        await _Dialog.NavigateFromMaster<FindViewModel>(_shellNavigationService);
                    }
                }
                catch (System.Exception e)
                {
                    Logger.E("RootVM.Pair", e, nameof(PairCommand));
                }
            });
        }

        public ICommand UserProfileCommand
        {
            get => new Command(async () =>
            {
                try
                {
                    // EditingAccount mirrors the current login state, so a logged-in user opens
                    // the register page for the existing account.
                    await _Dialog.NavigateFromMaster<UserRegisterViewModel, RegisterParameter>(new RegisterParameter
                    {
                        EditingAccount = _SessionService.IsLogged
                    }, _shellNavigationService);
                }
                catch (System.Exception e)
                {
                    Logger.E("RootVM.profile", e, nameof(UserProfileCommand));
                }
            });
        }
        #endregion commands

        #region messages

        private void CheckUpdates()
        {
        }

        /// <summary>
        /// The handler is async void, so the try/catch is the only place where an exception thrown
        /// here, including one from the awaited prompt, is caught.
        /// </summary>
        private async void GlobalMessageErrorsReceived(MessageErrors obj)
        {
            try
            {
                switch (obj.ErrorStage)
                {
                    // A missing Bluetooth characteristic is the only stage whose prompt is
                    // awaited; SessionService errors use a non-blocking prompt and backup failures
                    // a toast with the translated text.
                    case MessageErrors.e_ErrorStage.BluetoothMissingCharacteristic:
                        await PromptDisplayOnMainThread(obj.GetAlertMessage());
                        break;

                    case MessageErrors.e_ErrorStage.SessionService:
                        PromptDisplayNonBlocking(obj.GetAlertMessage());
                        break; // toast only

                    case MessageErrors.e_ErrorStage.BackupFailed:
                        PromptToast(obj.ErrorTranslated);
                        break;

                    // DeviceNotCompatible, and any stage not listed here, produces no message.
                    case MessageErrors.e_ErrorStage.DeviceNotCompatible:
                        break;
                }
            }
            catch (System.Exception e)
            {
                Logger.E("ROOTVM.GlobalMsg.Generic", e, nameof(GlobalMessageErrorsReceived));
            }
        }

        /// <summary>
        /// Called when scan changes to update the page title
        /// </summary>
        /// <param name="m"></param>
        private void PairedChanged(MessageDevicePairedChanged m)
        {
            try
            {
                // Only the PairButtonText property is notified.
                OnPropertyChanged(nameof(PairButtonText));
            }
            catch (System.Exception e)
            {
                Logger.E("ROOTVM.PairedChg.Generic", e, nameof(PairedChanged));
            }
        }
        #endregion messages
    }
}
