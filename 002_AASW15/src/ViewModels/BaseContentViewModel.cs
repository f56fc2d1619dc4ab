/*
 * Shared base for content-page view models: it holds the injected services, the bindable header,
 * busy, progress and navigation-bar state, and the device-derived flags that pages bind to. The
 * page lifecycle drives it. OnAppearing records the view model with the session service, replays
 * the current session stage into SessionChangedBase and subscribes to logon, session-stage and
 * progress messages, while OnDisappeared disposes the non-persistent subscription tokens. Each
 * subscription goes through SubscribeOnMainThread, which records a MessageToken in
 * _TokensMessenger so UnsubscribeMessengers can later drop tokens according to their persistence.
 * The navigation helpers share a one-second lock against repeated calls, and the session service
 * is resolved lazily from DependencyService and created on first use.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.Maui.Controls;
using MITEVEX.Utility.Core;
using EllaLio.Core;
using EllaLio.Core.Data.Analyzer;
using EllaLio.Core.Report;
using EllaLio.Core.Utils;
using AASW15.Functions;
using AASW15.Interfaces;
using AASW15.Models;
using AASW15.Services;
using AASW15.Resources;
using MITEVEX.Lang.Core;
using ApiService.Utility;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Extensions.Logging;
using AASW15.Localization;

namespace AASW15.ViewModels
{
    public class BaseContentViewModel : BaseObservableViewModel
    {
        /// <summary>
        /// A per-instance number taken from the static Constants.ID_GENERATOR counter in the
        /// constructor.
        /// </summary>
        public int OBJECTID;

        protected readonly IUtilInfo _UtilInfo;

        protected readonly IMessenger _Messenger;

        protected readonly IPrefService _Prefs;

        protected readonly IUIDialog _Dialog;

        protected readonly IVComService _VComService;

        protected readonly ILoggerFactory _Logs;

        private bool _ToolbarVisibled;

        private int _ToolbarHeight;

        private string _HeaderText;

        private bool _FooterVisibled;

        protected bool _Busy;

        protected int _Progress;

        protected string _ProgressMessage;

        private bool _IsChanged;

        private bool _AlertResponse;

        private string _DataLoggerStatistics;

        private bool _LogoVisible;

        private string _MultiPurposeHeaderIcon;

        private bool _MultiPurposeHeaderIconVisible;

        protected bool _LoginPages;

        private string? _NavBarIcon;

        private string? _NavBarText;

        /// <summary>
        /// Captured at construction; UISafe runs work through it synchronously, or inline when it
        /// is null.
        /// </summary>
        protected SynchronizationContext? _UiContext;

        /// <summary>
        /// Created lazily by SubscribeOnMainThread and set back to null when UnsubscribeMessengers
        /// also drops persistent tokens.
        /// </summary>
        private List<MessageToken>? _TokensMessenger = null;

        private bool _Connected = false;

        /// <summary>
        /// Set by the NavigateTo overloads and cleared one second later, on a failure, or in
        /// OnAppearing; while it is set, further NavigateTo calls do nothing.
        /// </summary>
        private bool _NagigationLocker;

        /// <summary>
        /// Static, so only one logout prompt can be open at a time across all view models.
        /// </summary>
        private static bool _Locker = false;

        protected ReportSettings _ReportSettings;

        /// <summary>
        /// Resolved on every access. It returns the registered service if there is one; otherwise
        /// it builds a SessionService from the other registered services and registers it as the
        /// singleton, so later accesses find it. If no IMessenger is registered either, the result
        /// is null.
        /// </summary>
        protected static ISessionService? _SessionService
        {
            get
            {
                ISessionService? result = DependencyService.Get<ISessionService>();
                if (result != null)
                {
                    return result;
                }
                if (DependencyService.Get<IMessenger>() != null)
                {
                    result = new SessionService(DependencyService.Get<IMessenger>(), DependencyService.Get<IMemoriesService>(), DependencyService.Get<IPrefService>(), DependencyService.Get<IUtilInfo>(), DependencyService.Get<IUIDialog>(), DependencyService.Get<IVComService>(), DependencyService.Get<IVComFactory>());
                    DependencyService.RegisterSingleton<ISessionService>(result);
                }
                return result;
            }
        }

        public BaseContentViewModel(ILoggerFactory logP, IShellNavigationService navigation, IUtilInfo util, IMessenger messenger, IPrefService prefs, IUIService uiService, IUIDialog dialog, IVComService vcomService, bool showToolbar = true)
            : base(messenger, navigation, uiService)
        {
            // Post-increment, so this instance takes the counter's current value and the counter
            // moves on by one for the next instance.
            OBJECTID = Constants.ID_GENERATOR++;
            try
            {
                // A view model built on the UI thread keeps the UI context here for UISafe; one
                // built on another thread may get null.
                _UiContext = SynchronizationContext.Current;
                _UtilInfo = util;
                _Messenger = messenger;
                _Prefs = prefs;
                _Dialog = dialog;
                _VComService = vcomService;
                _Logs = logP;
                _ToolbarVisibled = showToolbar;
                // Zero when no util service was passed.
                _ToolbarHeight = _UtilInfo?.NavigationBarHeight ?? 0;
                _HeaderText = "";
                _FooterVisibled = false;
                _Busy = false;
                _LogoVisible = true;
                _DataLoggerStatistics = "";
                _MultiPurposeHeaderIcon = null;
                _MultiPurposeHeaderIconVisible = false;
                _LoginPages = false;
                // Any exception here or above is swallowed, so later fields may stay unset and _ReportSettings
                // may be null; PrintSupportedByAna already tolerates a null _ReportSettings.
                _ReportSettings = PrefProvider.Instance.ReportSettings(_UtilInfo);
                _Dialog.TopPageHasNoHistorySet(false);
            }
            catch (Exception ex)
            {
                Logger.E("BASE_E: cstr error", ex, ".ctor");
            }
        }

        public bool Debugging => false;

        public bool Nortadex => false;

        public bool QrMode => Constants.QrMode;

        public bool ToolbarVisibled => _ToolbarVisibled;

        public int ToolbarHeight => _ToolbarHeight;

        public string HeaderText
        {
            get
            {
                return _HeaderText;
            }
            set
            {
                SetProperty(ref _HeaderText, value, "HeaderText");
            }
        }

        public bool FooterVisibled
        {
            get
            {
                return _FooterVisibled;
            }
            set
            {
                SetProperty(ref _FooterVisibled, value, "FooterVisibled");
            }
        }

        public bool Busy
        {
            get
            {
                return _Busy;
            }
            set
            {
                SetProperty(ref _Busy, value, "Busy");
            }
        }

        public int Progress
        {
            get
            {
                return _Progress;
            }
            set
            {
                // Values are clamped to 0..100, so -5 stores 0 and 130 stores 100.
                if (value < 0)
                {
                    value = 0;
                }
                if (value > 100)
                {
                    value = 100;
                }
                if (SetProperty(ref _Progress, value, "Progress"))
                {
                    // Progress0100 is derived from Progress, so it is announced whenever the
                    // stored value actually changes.
                    OnPropertyChanged("Progress");
                    OnPropertyChanged("Progress0100");
                }
            }
        }

        public string ProgressMessage
        {
            get
            {
                return _ProgressMessage;
            }
            set
            {
                SetProperty(ref _ProgressMessage, value, "ProgressMessage");
            }
        }

        /// <summary>
        /// True only strictly between the ends: 50 gives true, while 0 and 100 give false.
        /// </summary>
        public bool Progress0100 => Progress > 0 && Progress < 100;

        public virtual bool IsChanged
        {
            get
            {
                return _IsChanged;
            }
            set
            {
                SetProperty(ref _IsChanged, value, "IsChanged");
            }
        }

        public string FooterURL => Constants.URL_FOOTER(PrefProvider.Instance.DealerLast);

        public bool AlertResponse
        {
            get
            {
                return _AlertResponse;
            }
            set
            {
                SetProperty(ref _AlertResponse, value, "AlertResponse");
            }
        }

        public string DataLoggerStatistics
        {
            get
            {
                return _DataLoggerStatistics;
            }
            set
            {
                SetProperty(ref _DataLoggerStatistics, value, "DataLoggerStatistics");
            }
        }

        public string Logo => Constants.Logo(_UtilInfo.RuntimePlatform);

        public bool LogoVisible
        {
            get
            {
                return _LogoVisible;
            }
            set
            {
                SetProperty(ref _LogoVisible, value, "LogoVisible");
            }
        }

        public string MultiPurposeHeaderIcon
        {
            get
            {
                return _MultiPurposeHeaderIcon;
            }
            set
            {
                SetProperty(ref _MultiPurposeHeaderIcon, value, "MultiPurposeHeaderIcon");
            }
        }

        public bool MultiPurposeHeaderIconVisible
        {
            get
            {
                return _MultiPurposeHeaderIconVisible;
            }
            set
            {
                SetProperty(ref _MultiPurposeHeaderIconVisible, value, "MultiPurposeHeaderIconVisible");
            }
        }

        /// <summary>
        /// Login pages count as logged in whatever the session state.
        /// </summary>
        public bool LoggedIn => _LoginPages || _SessionService.IsLogged;

        public string? NavBarText
        {
            get
            {
                return _NavBarText;
            }
            set
            {
                if (_NavBarText != value)
                {
                    _NavBarText = value;
                    OnPropertyChanged("NavBarText");
                }
            }
        }

        public string? NavBarIcon
        {
            get
            {
                return _NavBarIcon;
            }
            set
            {
                if (_NavBarIcon != value)
                {
                    _NavBarIcon = value;
                    OnPropertyChanged("NavBarIcon");
                    // NavBarIconVisible depends on NavBarIcon, so it is announced along with it.
                    OnPropertyChanged("NavBarIconVisible");
                }
            }
        }

        /// <summary>
        /// Hidden when the icon is blank or the paired analyzer is of any H2 kind.
        /// </summary>
        public bool NavBarIconVisible => !string.IsNullOrWhiteSpace(NavBarIcon) && !H2AnyKind;

        public string PairButtonText
        {
            get
            {
                // A missing session service counts as not paired and gives text 3105.
                if (!(_SessionService?.IsPairedPrefs(out _) ?? false))
                {
                    return LanguageManager.Instance[3105];
                }
                return LanguageManager.Instance[3106];
            }
        }

        public DEALER_ENUM? Dealer => PrefProvider.Instance.DealerLast;

        public e_AnalyzerType FamilyRemember => PrefProvider.Instance.FamilyLastRemember;

        public DEALER_ENUM? DealerOrLocale
        {
            get
            {
                // An explicit dealer preference wins. Otherwise the current culture picks one:
                // en-US gives SEAC, pt-BR gives SEBR, and any other culture gives null.
                DEALER_ENUM? dealer = Dealer;
                if (dealer.HasValue)
                {
                    return Dealer;
                }
                if (CultureInfo.CurrentCulture.Name == "en-US")
                {
                    return DEALER_ENUM.SEAC;
                }
                if (CultureInfo.CurrentCulture.Name == "pt-BR")
                {
                    return DEALER_ENUM.SEBR;
                }
                return null;
            }
        }

        /// <summary>
        /// These flags read through AnaSrv and fall back to default or false when no analyzer
        /// service exists; several of them are re-announced by SessionChangedBase.
        /// </summary>
        public e_AnalyzerType Family => _SessionService.AnaSrv?.Family ?? default(e_AnalyzerType);

        public bool H20020 => _SessionService.AnaSrv?.H20020 ?? false;

        public bool H20010 => _SessionService.AnaSrv?.H20010 ?? false;

        public bool H20021 => _SessionService.AnaSrv?.H20021 ?? false;

        public bool H2AnyKind => _SessionService.AnaSrv?.H2AnyKind ?? false;

        public bool K2_OR_H2 => _SessionService.AnaSrv?.Family == e_AnalyzerType.K2;

        public bool J1 => _SessionService.AnaSrv?.J1 ?? false;

        public string J1Fw => _SessionService?.PairedDevice?.Firmware;

        public double MeasuresListViewHeight
        {
            get
            {
                // The value is 0.75 when LibConstants.K1WhiteList rejects the dealer together with
                // the K1-family check, and 1.0 otherwise.
                if (!LibConstants.K1WhiteList(Dealer, Family == e_AnalyzerType.K1))
                {
                    return 0.75;
                }
                return 1.0;
            }
        }

        public string BeGreenPoster
        {
            get
            {
                DEALER_ENUM? dealer = Dealer;
                DEALER_ENUM dEALER_ENUM = DEALER_ENUM.SECA;
                // Dealers SECA and SEKZ get begreen_ej.jpg; any other dealer, or none, gets
                // begreen.jpg. Both paths sit under Images in the current working directory.
                if (!(dealer.GetValueOrDefault() == dEALER_ENUM && dealer.HasValue))
                {
                    dealer = Dealer;
                    dEALER_ENUM = DEALER_ENUM.SEKZ;
                    if (!(dealer.GetValueOrDefault() == dEALER_ENUM && dealer.HasValue))
                    {
                        return Path.Combine(Directory.GetCurrentDirectory(), "Images\\begreen.jpg");
                    }
                }
                return Path.Combine(Directory.GetCurrentDirectory(), "Images\\begreen_ej.jpg");
            }
        }

        public bool Connected
        {
            get
            {
                return _Connected;
            }
            set
            {
                SetProperty(ref _Connected, value, "Connected");
            }
        }

        public virtual bool PrintSupportedByAna
        {
            get
            {
                // Needs a known analyzer family and neither QR mode. Then the session must report
                // print support, and the result is ReportExportAvgSample, or false when no report
                // settings were loaded.
                if (Family != default(e_AnalyzerType) && !QrMode && !Constants.QrAndDataloggerMode)
                {
                    if (_SessionService?.PrintSupportedByAna ?? false)
                    {
                        return _ReportSettings?.ReportExportAvgSample ?? false;
                    }
                    return false;
                }
                return false;
            }
        }

        public Action<string>? NavigationBarTitle { private get; set; }

        public Action<bool, string>? NavigationBarIcon { private get; set; }

        public ICommand GoBackFullScreenCommand => new Command(async delegate ()
        {
            try
            {
                // Does something only when the navigation service is also an
                // IMixedNavigationService; any exception is ignored.
                await (_shellNavigationService as IMixedNavigationService)?.GoBackFullScreen();
            }
            catch
            {
            }
        });

        public virtual ICommand GoBackContentPageCommand => new Command<int?>(async delegate (int? depthNullable)
        {
            try
            {
                // Null or 1 pops one page, and a larger depth n pops n times in turn, so 3
                // navigates ".." three times; 0 or a negative depth pops nothing.
                if (!depthNullable.HasValue || depthNullable == 1)
                {
                    await _shellNavigationService.NavigateToAsync("..");
                }
                else
                {
                    for (int i = 0; i < depthNullable; i++)
                    {
                        await _shellNavigationService.NavigateToAsync("..");
                    }
                }
            }
            catch
            {
                Logger.D("[[NAVI]] Back navigation failed", "GoBackContentPageCommand");
            }
        });

        public ICommand GoBackToRootContentPageCommand => new Command(async delegate ()
        {
            try
            {
                await _shellNavigationService.PopToRootAsync();
            }
            catch
            {
                Logger.D("[[NAVI]] Back navigation to root failed", "GoBackToRootContentPageCommand");
            }
        });

        public ICommand MultiPurposeHeaderCommand { get; set; }

        public virtual ICommand NavBarIconCommand => new Command(delegate ()
        {
        });

        protected System.Threading.Tasks.Task NavigateTo(Type type)
        {
            try
            {
                if (!_NagigationLocker)
                {
                    _NagigationLocker = true;
                    // The lock is released on a background task after one second, while the
                    // returned task is the navigation itself, so awaiting callers are not held by
                    // the delay.
                    Task.Run(async () =>
                    {
                        await Task.Delay(1000);
                        _NagigationLocker = false;
                    });
                    // The route used is the type's short Name.
                    return _shellNavigationService.NavigateToAsync(type.Name);
                }
            }
            catch
            {
                _NagigationLocker = false;
            }
            return Task.CompletedTask;
        }

        protected System.Threading.Tasks.Task NavigateTo(BaseObservableViewModel viewModel)
        {
            try
            {
                if (!_NagigationLocker)
                {
                    _NagigationLocker = true;
                    Task.Run(async () =>
                    {
                        await Task.Delay(1000);
                        _NagigationLocker = false;
                    });
                    // Routes by the runtime type of the given view model; the instance itself is
                    // not passed along.
                    return _shellNavigationService.NavigateToAsync(viewModel.GetType().Name);
                }
            }
            catch
            {
                _NagigationLocker = false;
            }
            return Task.CompletedTask;
        }

        protected static void ClearNavigationStack()
        {
            Page[] array = Shell.Current.Navigation.NavigationStack.ToArray();
            // Walks from the top down to index 1 and leaves index 0, the root page, so a stack of
            // four pages loses indices 3, 2 and 1.
            for (int num = array.Length - 1; num >= 1; num--)
            {
                Shell.Current.Navigation.RemovePage(array[num]);
            }
        }

        protected System.Threading.Tasks.Task NavigateTo<TViewModel>() where TViewModel : BaseObservableViewModel
        {
            try
            {
                if (!_NagigationLocker)
                {
                    _NagigationLocker = true;
                    Task.Run(async () =>
                    {
                        await Task.Delay(1000);
                        _NagigationLocker = false;
                    });
                    // Uses the same lock as the other overloads; this one also logs the failure
                    // message.
                    return _shellNavigationService.NavigateToAsync(typeof(TViewModel).Name);
                }
            }
            catch (Exception ex)
            {
                Logger.D(ex.Message, "NavigateTo");
                _NagigationLocker = false;
            }
            return Task.CompletedTask;
        }

        protected System.Threading.Tasks.Task NavigateTo<TViewModel, TParameter>(TParameter par) where TViewModel : BaseContentViewModel<TParameter> where TParameter : class
        {
            try
            {
                if (!_NagigationLocker)
                {
                    _NagigationLocker = true;
                    Task.Run(async () =>
                    {
                        await Task.Delay(1000);
                        _NagigationLocker = false;
                    });
                    // The parameter travels under the "extra" query key to the target
                    // BaseContentViewModel<TParameter>.
                    return _shellNavigationService.NavigateToAsync(typeof(TViewModel).Name, new ShellNavigationQueryParameters
                {
                    { "extra", par }
                });
                }
            }
            catch
            {
                _NagigationLocker = false;
            }
            return Task.CompletedTask;
        }

        public async System.Threading.Tasks.Task<bool> LogoutToRefreshSession(string translatedWarning, bool unpairing = true)
        {
            try
            {
                // Returns false without prompting while another prompt holds the static lock or
                // when no user is logged in.
                if (!_Locker && _SessionService.IsLogged)
                {
                    _Locker = true;
                    bool result = await PromptDisplayOnMainThread(new AlertMessage(LanguageManager.Instance[2900], translatedWarning, LanguageManager.Instance[LangID.OK], LanguageManager.Instance[LangID.CANCEL], false));
                    if (result)
                    {
                        Logger.D("BASE_E: Logout user...", "LogoutToRefreshSession");
                        // Logout runs only after a positive answer, and unpairing is passed
                        // through unchanged.
                        _SessionService.Logout(unpairing);
                    }
                    // The lock is held for one more second after the prompt, so a second call made
                    // right after it closes is skipped.
                    await Task.Delay(1000);
                    _Locker = false;
                    return result;
                }
            }
            catch
            {
                // Releases the lock so that a failed prompt does not block later logouts.
                _Locker = false;
            }
            return false;
        }

        public TaskCompletionSource<object> CloseCompletionSource { get; set; }

        public override void OnAppearing()
        {
            try
            {
                base.OnAppearing();
                StoreTopStacked(this);
                // Replays the current stage as a message, so the nav bar and Connected match the
                // session before any new stage message arrives.
                MessageSessionStageChanged message = new MessageSessionStageChanged(this, _SessionService.Stage, _SessionService.PairedDevice, e_SessionStage.PowerOff);
                SessionChangedBase(message);
                // Starts from the session's progress, not from the last value this view model
                // held.
                Progress = _SessionService.Progress;
                // The logon and stage subscriptions are persistent and survive OnDisappeared,
                // while the MessageProgress subscription is dropped when the page disappears.
                SubscribeOnMainThread<MessageUserLogonChanged>(UserLogonChangedBase, "BaseContent", persistent: true);
                // The stage handler is registered only if this recipient is not already registered
                // for the message, because the same view model can appear many times.
                if (!_Messenger.IsRegistered<MessageSessionStageChanged>(this))
                {
                    SubscribeOnMainThread<MessageSessionStageChanged>(SessionChangedBase, "BaseContent", persistent: true);
                }
                SubscribeOnMainThread<MessageProgress>(ProgressChangedBase, "Archive", persistent: false);
                // A fresh appearance releases any navigation lock left from the last page change.
                _NagigationLocker = false;
            }
            catch (Exception ex)
            {
                Logger.E("BASE_E: appearing error", ex, "OnAppearing");
            }
        }

        public override void OnAppeared()
        {
            try
            {
                base.OnAppeared();
                // Initialize runs only after base.OnAppeared has finished.
                Initialize();
            }
            catch (Exception ex)
            {
                Logger.E("BASE_E: appeared error", ex, "OnAppeared");
            }
        }

        public override void OnDisappeared()
        {
            try
            {
                Logger.V("BASE_E: ViewDestroy Task.Status=" + CloseCompletionSource?.Task.Status);
                base.OnDisappeared();
                // Keeps the persistent subscriptions, so logon and stage updates still reach this
                // view model while it is off screen.
                UnsubscribeMessengers(keepPersistent: true);
            }
            catch (Exception ex)
            {
                Logger.E("BASE_E: disappeared error", ex, "OnDisappeared");
            }
        }

        public void UnsubscribeMessengers(bool keepPersistent)
        {
            try
            {
                if ((_TokensMessenger?.Count ?? 0) <= 0)
                {
                    return;
                }
                for (int i = 0; i < _TokensMessenger.Count; i++)
                {
                    // A token is removed when it is non-persistent, or whatever its kind when
                    // keepPersistent is false.
                    if (!_TokensMessenger[i].Persistent || !keepPersistent)
                    {
                        if (_TokensMessenger[i].Persistent && !keepPersistent)
                        {
                            Logger.W("BASE_E: disposing persistant token " + _TokensMessenger[i].TargetViewModel, "UnsubscribeMessengers");
                        }
                        Logger.V("BASE_E: disposing message token " + _TokensMessenger[i].TargetViewModel);
                        _TokensMessenger[i].Dispose();
                        // The post-decrement keeps i on the element that slid into the removed
                        // slot, so no token is skipped.
                        _TokensMessenger.RemoveAt(i--);
                    }
                }
                // Dropping the list entirely lets the next SubscribeOnMainThread start a new one.
                if (!keepPersistent)
                {
                    _TokensMessenger = null;
                }
            }
            catch
            {
            }
        }

        public void PromptToast(string message)
        {
            try
            {
                _Dialog.PromptToast(message);
            }
            catch (Exception ex)
            {
                Logger.E("BASE_E: PromptToast '" + message + "'", ex, "PromptToast");
            }
        }

        public System.Threading.Tasks.Task<bool>? PromptDisplayOnMainThread(AlertMessage message)
        {
            // Returns null instead of a task when no dialog service was supplied.
            return _Dialog?.PromptDisplayOnMainThread(message);
        }

        public void PromptDisplayNonBlocking(AlertMessage message)
        {
            _Dialog?.PromptDisplayNonBlocking(message);
        }

        protected bool SubscribeOnMainThread<TMessage>(Action<TMessage> deliveryAction, string callerVM, bool persistent = false) where TMessage : class
        {
            try
            {
                _TokensMessenger = _TokensMessenger ?? new List<MessageToken>();
                if (_Messenger != null)
                {
                    bool flag = true;
                    // The duplicate check applies only to persistent subscriptions.
                    // deliveryAction.ToString() gives the delegate's type name, which is the same
                    // for any Action<MessageUserLogonChanged>, so in effect a persistent
                    // subscription is skipped when one for the same callerVM and message type is
                    // already stored.
                    if (persistent)
                    {
                        foreach (MessageToken item in _TokensMessenger)
                        {
                            if (item.TargetViewModel == callerVM && item.MessageType == deliveryAction.ToString())
                            {
                                flag = false;
                            }
                        }
                    }
                    if (flag)
                    {
                        // The token number is read before registering and stored in the new
                        // MessageToken.
                        int lastToken = MessageToken.LastToken;
                        try
                        {
                            // Channel 0 matches the Send<TMessage, int>(..., 0) calls the view
                            // models make.
                            _Messenger.Register<TMessage, int>(this, 0, delegate(object r, TMessage m)
                            {
                                deliveryAction(m);
                            });
                            // The services send most messages on the messenger's default channel.
                            _Messenger.Register<TMessage>(this, delegate(object r, TMessage m) { deliveryAction(m); });
                        }
                        catch (InvalidOperationException)
                        {
                            // The messenger throws this when the recipient is already registered
                            // for the message type and channel. The method then reports success
                            // but stores no new token.
                            Logger.I("BASE_I: " + callerVM + " viewmodel already registered for message " + typeof(TMessage).Name, "SubscribeOnMainThread");
                            return true;
                        }
                        _TokensMessenger.Add(new MessageToken(lastToken, persistent, callerVM, deliveryAction.ToString() ?? string.Empty));
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.E("BASE_E: SubscribeOnMainThread", ex, "SubscribeOnMainThread");
            }
            // False when no messenger exists, when a matching persistent subscription already
            // exists, or when an unexpected error was logged.
            return false;
        }

        public virtual void UserLogonChangedBase(MessageUserLogonChanged m)
        {
            // Only re-announces LoggedIn, which reads the session again on each get.
            OnPropertyChanged("LoggedIn");
        }

        protected virtual void SessionChangedBase(MessageSessionStageChanged m)
        {
            try
            {
                // At AnalyzerVersion and Ping the nav bar shows the paired model name when one is
                // known; every other case shows the translated stage name.
                switch (m.Stage)
                {
                case e_SessionStage.AnalyzerVersion:
                case e_SessionStage.Ping:
                    if (!string.IsNullOrEmpty(m.PairedDevice?.Model))
                    {
                        NavBarText = m.PairedDevice.Model;
                    }
                    else
                    {
                        NavBarText = TranslateSessionStage.TranslateSession(m.Stage);
                    }
                    break;
                default:
                    NavBarText = TranslateSessionStage.TranslateSession(m.Stage);
                    break;
                }
                // Connected is true only at Pinging, at Snap, or at Print with a non-BLE printer,
                // and then the battery icon is shown. Otherwise the icon is cleared, which also
                // makes NavBarIconVisible false.
                if (m.Stage == e_SessionStage.Pinging || m.Stage == e_SessionStage.Snap || (m.Stage == e_SessionStage.Print && !_SessionService.AnaSrv.PrinterIsBle))
                {
                    NavBarIcon = m.PairedDevice?.BatteryIcon;
                    Connected = true;
                }
                else
                {
                    NavBarIcon = null;
                    Connected = false;
                }
                // Forwards the paired device on the channel named after MainMasterViewModel, once
                // for each stage change handled here.
                _messenger.Send(new MessageDevicePairedChanged(this, m.PairedDevice), Constants.MessengerChannel(typeof(MainMasterViewModel).Name));
                // These properties read preferences or the analyzer service and raise no change
                // notice of their own, so they are refreshed on every stage change.
                OnPropertyChanged("FooterURL");
                OnPropertyChanged("Dealer");
                OnPropertyChanged("BeGreenPoster");
                OnPropertyChanged("MeasuresListViewHeight");
                OnPropertyChanged("H20020");
                OnPropertyChanged("H20010");
                OnPropertyChanged("H20021");
                OnPropertyChanged("PrintSupportedByAna");
            }
            catch (Exception ex)
            {
                Logger.E(ex, "BASE_E: generic");
            }
        }

        protected virtual void ProgressChangedBase(MessageProgress m)
        {
            // Messages with the default progress type leave Progress and ProgressMessage
            // untouched.
            if (m.Type != default(e_ProgressType))
            {
                Progress = m.Progress;
                ProgressMessage = m.Message;
            }
        }

        protected string ApiExceptionMessage(ApiException ex)
        {
            // An HTTP error raised while the network check fails is shown as localized text 3362;
            // anything else shows the exception's own message.
            if (!string.IsNullOrEmpty(ex.HttpErrorDescription) && !_Dialog.CheckNetworkConnection())
            {
                return LanguageManager.Instance[3362];
            }
            return ex.Message;
        }

        protected void UISafe(Action run, bool throwExceptions = false)
        {
            try
            {
                if (_UiContext != null)
                {
                    // Send runs the action synchronously on the captured context and blocks the
                    // caller until it finishes; with no context, the action runs on the current
                    // thread.
                    _UiContext.Send(delegate
                    {
                        run();
                    }, null);
                }
                else
                {
                    run();
                }
            }
            catch (Exception ex)
            {
                // With throwExceptions false, failures are only logged.
                if (throwExceptions)
                {
                    throw ex;
                }
                Logger.E(ex, "BASE_E: UISafe");
            }
        }

        private void StoreTopStacked(object viewModel)
        {
            try
            {
                // Tells the session service which view model is on top; failures are logged and
                // ignored.
                _SessionService.StoreTopStackedViewModel(viewModel);
            }
            catch (Exception ex)
            {
                Logger.E("BASE_E: store top view model error", ex, "StoreTopStacked");
            }
        }
    }
}
