using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using AASW15.Functions;
using AASW15.Interfaces;
using AASW15.Models;
using AASW15.Repositories;
using AASW15.Services;
using AASW15.ViewModels;
using AASW17.Interfaces;
using AASW17.Mvvm;
using AccountServer;
using AnalyzerDevice;
using ApiService.Utility;
using CommunityToolkit.Mvvm.Messaging;
using EllaLio.Core.Data.Analyzer;
using EllaLio.Core.Report;
using J1Analyzer;
using Microsoft.Maui.Controls;
using MITEVEX.ACL;
using MITEVEX.Lang.Core;
using MITEVEX.Utility.Core;
using MITEVEX.VCom;
using MvvmCross;
using MvvmCross.Base;
using MvvmCross.Core;
using MvvmCross.IoC;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using MvvmCross.Views;
using SW.Log.W10;
using Xunit;

// The jobs run on the program's shared state (DependencyService, Mvx.IoCProvider, the analyzer data,
// the API root setting): test classes must not run side by side.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AASW17.Tests
{
    /// <summary>
    /// The program as 004 App, Setup, CoreApp and AppStart join it, with 004's own non-WPF classes:
    /// Setup.InitializeFirstChance's registrations, CoreApp.Initialize, AppStart to RootViewModel. In
    /// place of what needs WPF: the presenter (the shown view models, appearing as a view shows
    /// them), UIDialog's prompts (answered with Answer) and the share dialogs (Sharer). The analyzer
    /// stand-in is handed out by the IVComFactory; the sign-in stand-in runs on 127.0.0.1 and the
    /// API root points at it. Each test class starts each test with NewRun and ends it with End.
    /// </summary>
    static class JobsHarness
    {
        static readonly object _Lock = new object();
        static AccountService _Accounts;
        static IMvxIoCProvider _Ioc;

        public static AccountService Accounts { get { Start(); return _Accounts; } }

        /// <summary>The view models the presenter was handed, in order.</summary>
        public static readonly Screen Screen = new Screen();

        public static readonly Dialog Dialog = new Dialog();

        public static readonly Sharer Sharer = new Sharer();

        public const uint SERIAL_NUMBER = 12345678;

        /// <summary>The preferences' folder, one a test run, so runs side by side don't share it.</summary>
        public static readonly string AppData = Path.Combine(Path.GetTempPath(), "AASW17.Tests", Environment.ProcessId.ToString(), "AppData");

        /// <summary>The analyzer on the link the program opens next.</summary>
        public static AnalyzerDeviceVCom Analyzer { get; set; } = new AnalyzerDeviceVCom(AnalyzerState.K2(SERIAL_NUMBER));

        /// <summary>A J1 analyzer on the USB network (a device) while set: the address lookup finds it.</summary>
        public static J1AnalyzerServer J1 { get; set; }

        public static T Resolve<T>() where T : class => Mvx.IoCProvider.Resolve<T>();

        /// <summary>
        /// The program started as App, Setup, CoreApp and AppStart start it; again when another test
        /// class put doubles of its own in the program's containers.
        /// </summary>
        public static void StartProgram()
        {
            Start();
            lock (_Lock)
            {
                if (_Ioc != null && Mvx.IoCProvider == _Ioc && DependencyService.Get<IUIDialog>() == Dialog)
                    return;
                var setup = new JobsSetup();
                setup.InitializePrimary();
                setup.InitializeSecondary();
                _Ioc = Mvx.IoCProvider;
                var start = Mvx.IoCProvider.Resolve<IMvxAppStart>();
                NewSession();
                start.StartAsync().GetAwaiter().GetResult();
            }
        }

        /// <summary>The session the view models share.</summary>
        public static ISessionService Session => DependencyService.Get<ISessionService>();

        /// <summary>
        /// The session the view models build on first use (BaseContentViewModel), built here on the
        /// archive registered last, because DependencyService keeps the one of the test before.
        /// </summary>
        static void NewSession()
        {
            DependencyService.RegisterSingleton<ISessionService>(new SessionService(DependencyService.Get<IMessenger>(), DependencyService.Get<IMemoriesService>(),
                DependencyService.Get<IPrefService>(), DependencyService.Get<IUtilInfo>(), DependencyService.Get<IUIDialog>(), DependencyService.Get<IVComService>(), DependencyService.Get<IVComFactory>()));
        }

        /// <summary>
        /// A test's own run of the started program: what the test before left ended (End), an empty
        /// archive in a folder of its own (002's SaveSelected where SaveW10 keeps the user's), a new
        /// session on it, a K2 analyzer stand-in on the link, the languages as CoreApp starts them,
        /// no prompt and nothing shared yet. Gives the archive.
        /// </summary>
        public static IMemoriesService NewRun()
        {
            StartProgram();
            End();
            Analyzer = new AnalyzerDeviceVCom(AnalyzerState.K2(SERIAL_NUMBER));
            J1 = null;
            var archive = NewArchive();
            NewSession();
            StartLanguages();
            Dialog.Clear();
            Sharer.Clear();
            return archive;
        }

        /// <summary>An empty archive in a folder of its own, where Setup registers the archive.</summary>
        public static IMemoriesService NewArchive()
        {
            ISave saver = new SaveSelected(Directory.CreateTempSubdirectory().FullName);
            IMemoriesService memories = new MemoriesService(new MemoriesRepository(saver), Resolve<IPrefService>());
            DependencyService.RegisterSingleton(saver);
            DependencyService.RegisterSingleton(memories);
            Mvx.IoCProvider.RegisterSingleton(saver);
            Mvx.IoCProvider.RegisterSingleton(memories);
            return memories;
        }

        /// <summary>Pages closed, signed out, the analyzer unpaired, its link closed and its data gone, so nothing of a test runs on into the next.</summary>
        public static void End()
        {
            Screen.CloseAll();
            Session?.Unpair();
            Session?.Logout(true);
            Resolve<IVComService>().AnalyzerServiceStop(0, true).GetAwaiter().GetResult();
            AnalyzerDataProvider.AnalyzerData = null;
        }

        /// <summary>CoreApp.Initialize's languages, on the stored language.</summary>
        public static void StartLanguages()
        {
            var langs = new[] { e_Languages.Italian, e_Languages.English, e_Languages.French, e_Languages.German, e_Languages.Russian, e_Languages.Spanish, e_Languages.Portoguese };
            LanguageManager.Instance.Init(Resolve<IPrefService>().Get<Prefs.APP_LANGUAGE_OVERRIDE>(System.Globalization.CultureInfo.CurrentCulture.Name, false), langs.Select(l => new Language(l)).ToList(), "");
        }

        /// <summary>Opens a page the way the menus do (by its view model's route, the parameter as "extra") and gives its view model once initialized.</summary>
        public static async Task<T> Open<T>(object extra = null, string route = null) where T : class, IMvxViewModel
        {
            var parameters = extra == null ? null : new Dictionary<string, object> { { "extra", extra } };
            var vm = await Shown<T>(() => Resolve<IShellNavigationService>().NavigateToAsync(route ?? typeof(T).Name, parameters));
            await vm.InitializeTask.Task;
            return vm;
        }

        /// <summary>
        /// The page of that view model that `act` shows, once it loaded again as its view appeared
        /// (BaseContentViewModel.OnAppeared), as a user finds it.
        /// </summary>
        public static async Task<T> Shown<T>(Func<Task> act) where T : class, IMvxViewModel
        {
            int before = Screen.Shown.Length;
            await act();
            var vm = await Screen.Next<T>(before);
            await Task.Delay(200);
            return vm;
        }

        /// <summary>
        /// Signed in with the analyzer paired (COM7): home (MainDetail, opened with the paired device)
        /// bootstraps it; done when the session pings it.
        /// </summary>
        public static async Task<MainDetailViewModel> Home()
        {
            var prefs = Resolve<IPrefService>();
            prefs.Set<Prefs.API_LOGIN_TOKEN_ACC>("id-token");
            prefs.Set<Prefs.API_LOGIN_TOKEN_REF>("refresh-token");
            prefs.Set<Prefs.PAIRED_DEVICE_SCAN_NAME>("COM7");
            var home = await Open<MainDetailViewModel>(AASW15.Models.Device.CreateFromScanInfo("COM7"));
            await Until(() => Session.Stage == e_SessionStage.Pinging, "analyzer pinged");
            return home;
        }

        public static async Task Until(Func<bool> done, string what = null)
        {
            for (int i = 0; i < 600 && !done(); i++)
                await Task.Delay(50);
            Assert.True(done(), what);
        }

        /// <summary>
        /// The MAUI platform layer, the sign-in stand-in and the API service as the program's start
        /// sets them up (once), with the API root pointed at the stand-in.
        /// </summary>
        public static void Start()
        {
            lock (_Lock)
            {
                if (_Accounts == null)
                {
                    MauiPlatform.WindowsPlatform.Install(JobsHarness.AppData);
                    _Accounts = new AccountService();
                    _Accounts.Start();
                    ApiService.Manager.Init(ApiService.e_AppProjectId.DEVICE_SUPPORT);
                }
                Environment.SetEnvironmentVariable(ApiConstants.API_ROOT_SETTING, _Accounts.Root);
            }
        }
    }

    /// <summary>
    /// Setup (its base is WPF) without the WPF parts: the same InitializeFirstChance, with App's
    /// logger and lifecycle as App builds them.
    /// </summary>
    sealed class JobsSetup : MvxSetup<CoreApp>
    {
        readonly SeriloggerW10 _Logger;

        public JobsSetup()
        {
            MauiPlatform.WindowsPlatform.Install(JobsHarness.AppData);
            var saver = new SaveW10();
            _Logger = new SeriloggerW10("AASW17.Tests", saver.LogDirectory, "AASW17.Tests.log", "AASW17.Tests.logcom",
                Serilog.Events.LogEventLevel.Information, Serilog.Events.LogEventLevel.Information, Path.Combine(saver.DatabasePath, AASW15.Functions.Constants.DB_FILE), false);
            Logger.Init(_Logger, false);
        }

        protected override Microsoft.Extensions.Logging.ILoggerProvider CreateLogProvider() => _Logger.Provider();

        protected override Microsoft.Extensions.Logging.ILoggerFactory CreateLogFactory() => _Logger.Factory();

        protected override void InitializeFirstChance(IMvxIoCProvider iocProvider)
        {
            ISave oSaver = new SaveW10();
            PrefService oPrefService = new PrefService();
            IMemoriesService oMemoriesService = new MemoriesService(new MemoriesRepository(oSaver), oPrefService);
            ISystemInfo oSystemInfo = new SystemInfo();
            IUtilInfo oUtilInfo = new Windows10UtilInfo();
            IShare oShare = JobsHarness.Sharer;
            IUIDialog oUIDialog = JobsHarness.Dialog;
            AASW15.Report.IShareService oShareW10 = JobsHarness.Sharer;
            IMvxMessenger oMessenger = new MvxMessengerHub();
            IMessenger oCommunityMessenger = new WeakReferenceMessenger();
            MvxPresentationHint oPresentationHint = new MvxHamburgerTogglePresentationHint();
            IVComFactory oVComFactory = new AnalyzerVComFactory();
            IVComService oVComService = new VComService();
            IBugReporterService oBugManager = new BugManager();
            IMainThreadFinder oMainThreadMvxFinder = new MainThreadMvxFinder();
            IReportService oReportService = new ReportService();
            IAppLifecycle oAppLifecycle = new AASW17.Interfaces.AppLifecycle();
            ISerilogCreator oLogger = _Logger;

            DependencyService.RegisterSingleton(oSystemInfo);
            DependencyService.RegisterSingleton(oUtilInfo);
            DependencyService.RegisterSingleton(oSaver);
            DependencyService.RegisterSingleton(oShare);
            DependencyService.RegisterSingleton(oAppLifecycle);
            DependencyService.RegisterSingleton(oUIDialog);
            DependencyService.RegisterSingleton(oShareW10);
            DependencyService.RegisterSingleton(oLogger);
            DependencyService.RegisterSingleton<IPrefService>(oPrefService);
            DependencyService.RegisterSingleton(oMessenger);
            DependencyService.RegisterSingleton(oCommunityMessenger);
            DependencyService.RegisterSingleton(oMemoriesService);
            DependencyService.RegisterSingleton(oMainThreadMvxFinder);
            DependencyService.RegisterSingleton(oPresentationHint);
            DependencyService.RegisterSingleton(oVComFactory);
            DependencyService.RegisterSingleton(oVComService);
            DependencyService.RegisterSingleton<IReportCreator>(PDFReportCreatorW10.Instance);
            DependencyService.RegisterSingleton(oBugManager);
            DependencyService.RegisterSingleton(oReportService);

            iocProvider.RegisterSingleton(oSystemInfo);
            iocProvider.RegisterSingleton(oUtilInfo);
            iocProvider.RegisterSingleton(oSaver);
            iocProvider.RegisterSingleton(oShare);
            iocProvider.RegisterSingleton(oAppLifecycle);
            iocProvider.RegisterSingleton(oUIDialog);
            iocProvider.RegisterSingleton(oShareW10);
            iocProvider.RegisterSingleton(oLogger);
            iocProvider.RegisterSingleton<IPrefService>(oPrefService);
            iocProvider.RegisterSingleton(oMessenger);
            iocProvider.RegisterSingleton(oCommunityMessenger);
            iocProvider.RegisterSingleton(oMemoriesService);
            iocProvider.RegisterSingleton(oPresentationHint);
            iocProvider.RegisterSingleton(oVComFactory);
            iocProvider.RegisterSingleton(oVComService);
            iocProvider.RegisterSingleton<IReportCreator>(PDFReportCreatorW10.Instance);
            iocProvider.RegisterSingleton(oBugManager);
            iocProvider.RegisterSingleton(oMainThreadMvxFinder);
            iocProvider.RegisterSingleton(oReportService);

            // A first start: nobody signed in, no analyzer paired; the user reads English.
            oPrefService.Set<AASW15.Functions.Prefs.APP_LANGUAGE_OVERRIDE>("en-US");
            oPrefService.Set<AASW15.Functions.Prefs.API_LOGIN_TOKEN_ACC>("");
            oPrefService.Set<AASW15.Functions.Prefs.API_LOGIN_TOKEN_REF>("");
            oPrefService.Set<AASW15.Functions.Prefs.PAIRED_DEVICE_SCAN_NAME>("");
        }

        protected override IMvxViewsContainer CreateViewsContainer(IMvxIoCProvider iocProvider) => new Views();

        protected override IMvxViewDispatcher CreateViewDispatcher() => JobsHarness.Screen;

        protected override IEnumerable<Assembly> GetViewModelAssemblies() => MvxAssemblies.WithReferences(typeof(CoreApp).Assembly);

        /// <summary>The views are WPF: none is looked up.</summary>
        protected override IDictionary<Type, Type> GetViewModelViewLookup() => new Dictionary<Type, Type>();

        sealed class Views : MvxViewsContainer { }
    }

    /// <summary>
    /// 004's UtilInfo on a Windows 10 host: the test host's OS version (Linux) would read as Windows 7
    /// and turn on the automatic sign-in meant for Windows 7's TLS bug.
    /// </summary>
    sealed class Windows10UtilInfo : IUtilInfo
    {
        readonly UtilInfo _Program = new UtilInfo();

        public string GetVersionNumber() => _Program.GetVersionNumber();
        public string GetBuildNumber() => _Program.GetBuildNumber();
        public int NavigationBarHeight => _Program.NavigationBarHeight;
        public e_RuntimePlatform RuntimePlatform => _Program.RuntimePlatform;
        public string RuntimePlatformVersion => _Program.RuntimePlatformVersion;
        public bool Windows7TLSBug => false;
    }

    /// <summary>
    /// The program's IVComFactory with the analyzer stand-in on the serial link (004's VComFactory builds
    /// WPF-free links too, but a real port); VComService builds its K service. The J1 on the USB network
    /// is 004's VComFactory's (gRPC ping and update) but for its address, which the program looks up
    /// among the RNDIS adapters through Windows' WMI: the J1 stand-in's while J1 is set.
    /// </summary>
    sealed class AnalyzerVComFactory : IVComFactory
    {
        readonly VComFactory _Program = new VComFactory();

        public IVCom BuildVCom(e_VComLayer layer) => layer == e_VComLayer.SERIAL ? JobsHarness.Analyzer : null;

        public AnalyzerService BuildAnalyzerService(SessionService sessionService, IVCom vcom) => null;

        public string GetJ1AnalyzerIPFirstOrDefault() => JobsHarness.J1 == null ? null : J1AnalyzerServer.ADDRESS;
        public Task<bool> J1AnalyzerIsConnectedViaGrpc(string ipJ1) => _Program.J1AnalyzerIsConnectedViaGrpc(ipJ1);
        public Task<bool> J1AnalyzerSoftwareUpdate(string ipJ1) => _Program.J1AnalyzerSoftwareUpdate(ipJ1);
    }

    /// <summary>
    /// 004's ShareW10 (shows the file in Explorer) and ShareServiceW10 (asks where to save in a
    /// dialog): the file shared last is kept; a report goes into Dir under the name it offers.
    /// </summary>
    sealed class Sharer : IShare, AASW15.Report.IShareService
    {
        public string Shared { get; private set; }
        public string Dir { get; private set; }

        public void Clear() { Shared = null; Dir = Directory.CreateTempSubdirectory().FullName; }

        public Task Share(string filePath, string contentType) { Shared = filePath; return Task.CompletedTask; }

        public Task<int> ShareReportAsync(List<TabCustomer> memories, AnalyzerReportType fmt, ReportSettings settings)
        {
            string path = Path.Combine(Dir, memories[0].ToFileName() + "." + fmt.ToString().ToLowerInvariant());
            return Task.FromResult(string.IsNullOrEmpty(DependencyService.Get<IReportService>().GenerateReport(memories, path, fmt, settings, out _)) ? 3 : 0);
        }
    }

    /// <summary>
    /// The presenter: takes each view model shown and tells it it appears, as a view does when loaded.
    /// </summary>
    sealed class Screen : MvxMainThreadAsyncDispatcher, IMvxViewDispatcher
    {
        readonly List<IMvxViewModel> _Shown = new List<IMvxViewModel>();

        public override bool IsOnMainThread => true;

        public override bool RequestMainThreadAction(Action action, bool maskExceptions = true)
        {
            action();
            return true;
        }

        public IMvxViewModel[] Shown { get { lock (_Shown) return _Shown.ToArray(); } }

        /// <summary>
        /// The view appears once its view model is loaded: the view model loads again then
        /// (BaseContentViewModel.OnAppeared), after the first load as on the one UI thread.
        /// </summary>
        public async Task<bool> ShowViewModel(MvxViewModelRequest request)
        {
            var vm = ((MvxViewModelInstanceRequest)request).ViewModelInstance;
            lock (_Shown) _Shown.Add(vm);
            vm.ViewAppearing();
            await (vm.InitializeTask?.Task ?? Task.CompletedTask);
            vm.ViewAppeared();
            return true;
        }

        public Task<bool> ChangePresentation(MvxPresentationHint hint) => Task.FromResult(true);

        /// <summary>The pages shown so far go away (their views unload), as when the window closes.</summary>
        public void CloseAll()
        {
            IMvxViewModel[] shown;
            lock (_Shown)
            {
                shown = _Shown.ToArray();
                _Shown.Clear();
            }
            foreach (var vm in shown)
            {
                vm.ViewDisappearing();
                vm.ViewDisappeared();
            }
        }

        /// <summary>Waits for the next view model of that type shown after `after` were.</summary>
        public async Task<T> Next<T>(int after) where T : class, IMvxViewModel
        {
            for (int i = 0; i < 300; i++)
            {
                var vm = Shown.Skip(after).OfType<T>().FirstOrDefault();
                if (vm != null)
                    return vm;
                await Task.Delay(50);
            }
            throw new TimeoutException(typeof(T).Name + " not shown");
        }
    }

    /// <summary>
    /// 004's UIDialog; its prompts and toasts (WPF windows) are recorded and answered with Answer.
    /// </summary>
    sealed class Dialog : IUIDialog
    {
        readonly UIDialog _Program = new UIDialog();
        readonly ConcurrentQueue<string> _Prompts = new ConcurrentQueue<string>(), _Toasts = new ConcurrentQueue<string>();

        /// <summary>What the user presses on a prompt (true: accept).</summary>
        public bool Answer { get; set; } = true;

        /// <summary>Messages shown so far: prompts, toasts.</summary>
        public string[] Prompts => _Prompts.ToArray();
        public string[] Toasts => _Toasts.ToArray();

        public void Clear() { _Prompts.Clear(); _Toasts.Clear(); }

        public Task<bool> PromptDisplayOnMainThread(AlertMessage message) { _Prompts.Enqueue(message.Message); return Task.FromResult(Answer); }
        public void PromptDisplayNonBlocking(AlertMessage message) => _Prompts.Enqueue(message.Message);
        public void PromptToast(string message) => _Toasts.Enqueue(message);

        public void SetPopup(IBasePopup pop) => _Program.SetPopup(pop);
        public Task OpenBrowserAsync(string url) => Task.CompletedTask;
        public Task<UIDialogPermissionResult> CheckPermissions(bool ble, bool storage, bool camera) => _Program.CheckPermissions(ble, storage, camera);
        public bool LoginOrRegister() => _Program.LoginOrRegister();
        public void HideMasterMenu(IShellNavigationService navigation, string toggle = null) => _Program.HideMasterMenu(navigation, toggle);
        public Task NavigateFromMaster<TViewModel>(IShellNavigationService navigation) where TViewModel : BaseContentViewModel => _Program.NavigateFromMaster<TViewModel>(navigation);
        public Task NavigateFromMaster<TViewModel, TParameter>(TParameter par, IShellNavigationService navigation) where TViewModel : BaseContentViewModel<TParameter> where TParameter : class => _Program.NavigateFromMaster<TViewModel, TParameter>(par, navigation);
        public void OpenPopup<TPopup, TViewModel>(TViewModel vm, Action callback) where TPopup : BasePopupViewModel where TViewModel : BaseContentViewModel => _Program.OpenPopup<TPopup, TViewModel>(vm, callback);
        public void PopupReturnAction() => _Program.PopupReturnAction();
        public void ClosePopup() => _Program.ClosePopup();
        public bool CheckNetworkConnection() => _Program.CheckNetworkConnection();
        public int GetGooglePlayServicesStatus() => _Program.GetGooglePlayServicesStatus();
        public void Vibrate(TimeSpan timeSpan) => _Program.Vibrate(timeSpan);
        public void InitApiService(IDevicePh devPh = null) => _Program.InitApiService(devPh);
        public void TopPageHasNoHistorySet(bool hasNoHistory) => _Program.TopPageHasNoHistorySet(hasNoHistory);
        public Task Main(IShellNavigationService navi, AASW15.Models.Device dev) => _Program.Main(navi, dev);
        public void GoToHomePage(ISessionService session, IShellNavigationService navi) => _Program.GoToHomePage(session, navi);
    }
}
