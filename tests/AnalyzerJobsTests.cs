using System;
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
using AASW15.ViewModels.WPF;
using AASW17.Interfaces;
using AnalyzerDevice;
using CommunityToolkit.Mvvm.Messaging;
using EllaLio.Core.Data.Analyzer;
using EllaLio.Core.K2.Data.Analyzer;
using EllaLio.Core.K6.Data.Analyzer;
using Microsoft.Extensions.Logging;
using Microsoft.Maui.Controls;
using MITEVEX.Lang.Core;
using MITEVEX.VCom;
using MvvmCross.IoC;
using MvvmCross.ViewModels;
using Newtonsoft.Json;
using Xunit;
using Device = AASW15.Models.Device;

namespace AASW17.Tests
{
    /// <summary>
    /// The analyzer jobs of issue 13 (2, 3, 6, 12-17), each through its screen's view model, on a K2
    /// analyzer stand-in that the session pairs and bootstraps as the home screen does.
    /// </summary>
    public class AnalyzerJobsTests : IDisposable
    {
        /// <summary>The serial link's factory hands the analyzer stand-in in place of the port.</summary>
        class StandInFactory : IVComFactory
        {
            public AnalyzerDeviceVCom Device;
            public IVCom BuildVCom(e_VComLayer layer) => Device;
            public AnalyzerService BuildAnalyzerService(SessionService sessionService, IVCom vcom) => null;
        }

        /// <summary>The WPF-bound dialog: no window, every prompt answered yes, no network.</summary>
        class Dialog : IUIDialog
        {
            public readonly List<string> Prompts = new List<string>();
            public void SetPopup(IBasePopup pop) { }
            public void PromptToast(string message) { }
            public Task<bool> PromptDisplayOnMainThread(AlertMessage message) { Prompts.Add(message.Message); return Task.FromResult(true); }
            public void PromptDisplayNonBlocking(AlertMessage message) => Prompts.Add(message.Message);
            public Task OpenBrowserAsync(string url) => Task.CompletedTask;
            public Task<UIDialogPermissionResult> CheckPermissions(bool ble, bool storage, bool camera) => Task.FromResult(new UIDialogPermissionResult());
            public bool LoginOrRegister() => false;
            public void HideMasterMenu(IShellNavigationService navigation, string toggle = null) { }
            public Task NavigateFromMaster<TViewModel>(IShellNavigationService navigation) where TViewModel : BaseContentViewModel => Task.CompletedTask;
            public Task NavigateFromMaster<TViewModel, TParameter>(TParameter par, IShellNavigationService navigation) where TViewModel : BaseContentViewModel<TParameter> where TParameter : class => Task.CompletedTask;
            public void OpenPopup<TPopup, TViewModel>(TViewModel vm, Action callback) where TPopup : BasePopupViewModel where TViewModel : BaseContentViewModel { }
            public void PopupReturnAction() { }
            public void ClosePopup() { }
            public bool CheckNetworkConnection() => false;
            public int GetGooglePlayServicesStatus() => 0;
            public void Vibrate(TimeSpan timeSpan) { }
            public void InitApiService(IDevicePh devPh = null) { }
            public void TopPageHasNoHistorySet(bool hasNoHistory) { }
            public Task Main(IShellNavigationService navi, Device dev) => Task.CompletedTask;
            public void GoToHomePage(ISessionService session, IShellNavigationService navi) { }
        }

        /// <summary>
        /// Navigation as 004's MvxBridgeNavigationService and the MvvmCross loader do it: the route
        /// names the view model, each parameter travels as JSON; the view model is built through the
        /// IoC and appears. No view.
        /// </summary>
        class Navigation : IShellNavigationService
        {
            public MvxIoCProvider IoC;
            public IMvxViewModel Shown;
            public Task NavigateToAsync(string route, IDictionary<string, object> routeParameters = null)
            {
                Type type = typeof(BaseContentViewModel).Assembly.GetTypes().First(t => t.FullName.EndsWith("." + route.Replace('/', '.')));
                Shown = Load(IoC, type, routeParameters?.ToDictionary(p => p.Key, p => JsonConvert.SerializeObject(p.Value)));
                return Task.CompletedTask;
            }
            public Task PopAsync() => Task.CompletedTask;
            public Task PopToRootAsync() => Task.CompletedTask;
        }

        class Sharer : IShare
        {
            public string Shared;
            public Task Share(string filePath, string contentType) { Shared = filePath; return Task.CompletedTask; }
        }

        class TempSave : ISave
        {
            public TempSave(string dir) { DatabasePath = dir; LogDirectory = dir; }
            public string DatabasePath { get; }
            public string LogDirectory { get; }
            public string ShareablePath() => DatabasePath;
        }

        AnalyzerDeviceVCom _Device = new AnalyzerDeviceVCom(AnalyzerState.K2(12345678));
        readonly StandInFactory _Factory = new StandInFactory();
        readonly Dialog _Dialog = new Dialog();
        readonly Navigation _Navigation = new Navigation();
        readonly Sharer _Share = new Sharer();
        readonly string _Dir = Directory.CreateTempSubdirectory().FullName;
        readonly MvxIoCProvider _IoC = new MvxIoCProvider();
        readonly SessionService _Session;
        readonly IMemoriesService _Memories;

        /// <summary>The services as 004 Setup registers them, and the session as CoreApp's IoC builds it.</summary>
        public AnalyzerJobsTests()
        {
            JobsHarness.Start();
            // CoreApp.Initialize's languages.
            LanguageManager.Instance.Init("en-US", new List<Language> { new Language(e_Languages.English), new Language(e_Languages.Italian) }, "");
            ISave saver = new TempSave(_Dir);
            PrefService prefs = new PrefService();
            _Memories = new MemoriesService(new MemoriesRepository(saver), prefs);
            IUtilInfo util = new UtilInfo();
            IMessenger messenger = new WeakReferenceMessenger();
            _Factory.Device = _Device;
            IVComFactory factory = _Factory;
            IVComService vcom = new VComService();
            DependencyService.RegisterSingleton(util);
            DependencyService.RegisterSingleton(saver);
            DependencyService.RegisterSingleton<IShare>(_Share);
            DependencyService.RegisterSingleton<IUIDialog>(_Dialog);
            DependencyService.RegisterSingleton<IPrefService>(prefs);
            DependencyService.RegisterSingleton(messenger);
            DependencyService.RegisterSingleton(_Memories);
            DependencyService.RegisterSingleton(factory);
            DependencyService.RegisterSingleton(vcom);
            _IoC.RegisterSingleton<ILoggerFactory>(new LoggerFactory());
            _IoC.RegisterSingleton(util);
            _IoC.RegisterSingleton(saver);
            _IoC.RegisterSingleton<IShare>(_Share);
            _IoC.RegisterSingleton<IUIDialog>(_Dialog);
            _IoC.RegisterSingleton<IPrefService>(prefs);
            _IoC.RegisterSingleton(messenger);
            _IoC.RegisterSingleton(_Memories);
            _IoC.RegisterSingleton(factory);
            _IoC.RegisterSingleton(vcom);
            _Navigation.IoC = _IoC;
            _IoC.RegisterSingleton<IShellNavigationService>(_Navigation);
            _IoC.RegisterSingleton(typeof(IUIService), (object)null);
            _Session = _IoC.IoCConstruct<SessionService>();
            _IoC.RegisterSingleton<ISessionService>(_Session);
            DependencyService.RegisterSingleton<ISessionService>(_Session);
        }

        public void Dispose()
        {
            _Session.Stop(nameof(AnalyzerJobsTests), true);
        }

        static IMvxViewModel Load(MvxIoCProvider ioc, Type type, IDictionary<string, string> parameters)
        {
            var vm = new MvxViewModelLoader(ioc).LoadViewModel(new MvxViewModelRequest(type, new MvxBundle(parameters), null), null);
            vm.ViewAppearing();
            return vm;
        }

        T Load<T>(IDictionary<string, string> parameters = null) where T : class, IMvxViewModel => (T)Load(_IoC, typeof(T), parameters);

        static async Task Until(Func<bool> done)
        {
            for (int i = 0; i < 300 && !done(); i++)
                await Task.Delay(100);
            Assert.True(done());
        }

        /// <summary>
        /// Signed in with the analyzer paired: home (MainDetail, opened with the paired device)
        /// bootstraps it; done when the session pings it.
        /// </summary>
        async Task<MainDetailViewModel> Home()
        {
            IPrefService prefs = _IoC.Resolve<IPrefService>();
            prefs.Set<Prefs.API_LOGIN_TOKEN_ACC>("id-token");
            prefs.Set<Prefs.API_LOGIN_TOKEN_REF>("refresh-token");
            prefs.Set<Prefs.PAIRED_DEVICE_SCAN_NAME>("COM7");
            var home = Load<MainDetailViewModel>(new Dictionary<string, string>() { { "extra", JsonConvert.SerializeObject(Device.CreateFromScanInfo("COM7")) } });
            await Until(() => _Session.Stage == e_SessionStage.Pinging);
            return home;
        }

        // 2. Find, scan, pair ------------------------------------------------------------------------

        [Fact]
        public async Task Job02_FindScanAndPairAK2Analyzer()
        {
            Load<FindViewModel>().FindCommand.Execute("USB");
            var scan = (ScanViewModel)_Navigation.Shown;
            await Until(() => scan.Devices.Count == 1 && !scan.Devices[0].AnalyzerEmptyPlaceHolder);
            scan.SelectedDeviceChanged(scan, scan.Devices[0]);
            await Until(() => _Navigation.Shown is PairViewModel);
            var pair = (PairViewModel)_Navigation.Shown;
            pair.ViewAppeared();
            await Until(() => pair.Bootstrapped);
            Assert.Equal(12345678u, pair.Analyzer.Serial);

            pair.PairCommand.Execute(null);
            Assert.True(_Session.IsPairedPrefs(out string scanName));
            Assert.Equal(pair.Analyzer.ConnectionId, scanName);
        }

        // 6. Download all analyses ------------------------------------------------------------

        [Fact]
        public async Task Job06_DownloadAllAnalysesIntoTheArchive()
        {
            _Device.State.AddMemory(1, "Rossi", 2);
            _Device.State.AddMemory(2, "Bianchi", 1);
            await Home();

            var import = Load<AnalysesImportViewModel>();
            await Until(() => import.Recs.Count == 2);
            foreach (var rec in import.Recs)
                import.MemoriesSelected.Add(rec);
            import.ImportCommand.Execute(null);

            await Until(() => _Memories.GetAllMemories().Result.Count == 2 || _Dialog.Prompts.Count > 0);
            Assert.Empty(_Dialog.Prompts);
            var archive = await _Memories.GetAllMemories();
            Assert.Equal(new[] { "Bianchi", "Rossi" }, archive.Select(c => c.Name).OrderBy(n => n));
            Assert.Equal(2, (await _Memories.GetMemoryAndSamples(archive.Single(c => c.Name == "Rossi").Id.Value)).Samples.Count);
        }

        // 12. Fuels -------------------------------------------------------------------------------

        Fuel UserFuel(int index) => new Fuel(_Device.State.UserFuels[index]);

        [Fact]
        public async Task Job12_FuelsAddEditDeleteExportImport()
        {
            await Home();
            var fuels = Load<FuelsViewModel>();
            await fuels.AddFuel();
            var edit = (FuelEditViewModel)_Navigation.Shown;
            edit.FuelSelected.Name = "Biogas";
            edit.SaveCommand.Execute(null);
            await Until(() => fuels.Fuels.Last().Name == "Biogas" && UserFuel(0).Name == "Biogas");

            await fuels.Edit(fuels.Fuels.Last());
            edit = (FuelEditViewModel)_Navigation.Shown;
            edit.FuelSelected.Name = "Biogas 2";
            edit.SaveCommand.Execute(null);
            await Until(() => fuels.Fuels.Last().Name == "Biogas 2" && UserFuel(0).Name == "Biogas 2");

            await fuels.ExportCustomFuels();
            await fuels.Delete(fuels.Fuels.Last());
            Assert.True(UserFuel(0).IsEmpty);
            Assert.DoesNotContain(fuels.Fuels, f => f.Name == "Biogas 2");

            fuels.FuelsToImport = _Share.Shared;
            await fuels.ImportCustomFuels();
            Assert.Equal("Biogas 2", UserFuel(0).Name);
            Assert.Equal("Biogas 2", fuels.Fuels.Last().Name);
            Assert.Empty(_Dialog.Prompts);
        }

        // 13. Alarms ------------------------------------------------------------------------------

        [Fact]
        public async Task Job13_AlarmAddedThenDeletedOnTheAnalyzer()
        {
            await Home();
            var alarms = Load<AlarmsViewModel>();
            alarms.AddAlarmCommand.Execute(null);
            var edit = (AlarmEditViewModel)_Navigation.Shown;
            edit.Mode = edit.Modes.Last().Enum;
            edit.ThresholdForHumans = 150;
            edit.SaveCommand.Execute(null);
            await Until(() => alarms.Alarms.Count == 1);
            var stored = new Alarms(_Device.State.Alarms).Number.Single(a => a.type != 0);
            Assert.Equal(edit.Measure, stored.type);
            Assert.Equal(edit.Mode, stored.mode);
            Assert.NotEqual(0, stored.thres);

            await alarms.Delete(alarms.Alarms[0]);
            await Until(() => alarms.Alarms.Count == 0);
            Assert.All(new Alarms(_Device.State.Alarms).Number, a => Assert.Equal(0, a.type));
            Assert.Empty(_Dialog.Prompts);
        }

        // 14. Operators ---------------------------------------------------------------------------

        [Fact]
        public async Task Job14_OperatorsNamedAndDeletedOnTheAnalyzer()
        {
            await Home();
            var operators = Load<OperatorsViewModel>();
            operators.Operators[0].Name = "Verdi";
            operators.Operators[1].Name = "Neri";
            operators.SaveCommand.Execute(null);
            await Until(() => new Operators(_Device.State.Operators).Row1 == "Neri");
            Assert.Equal("Verdi", new Operators(_Device.State.Operators).Row0);

            await operators.Delete(operators.Operators[0]);
            operators.SaveCommand.Execute(null);
            await Until(() => new Operators(_Device.State.Operators).Row0 == "Neri");
            Assert.Empty(_Dialog.Prompts);
        }

        // 15. Measure lists and ticket header ---------------------------------------------------

        [Theory]
        [InlineData("K2")]
        [InlineData("K6")]
        public async Task Job15_MeasureAndTicketHeaderListsWrittenToTheAnalyzer(string family)
        {
            if (family == "K6")
                _Factory.Device = _Device = new AnalyzerDeviceVCom(AnalyzerState.K6(87654321));
            await Home();
            await _Navigation.NavigateToAsync(family + "/MeasuresListViewModel");
            var lists = (AASW15.ViewModels.WPF.MeasuresListViewModel)_Navigation.Shown;
            await lists.InitializeTask.Task;
            lists.AvailableMeasureSelected = lists.AvailableMeasures[1];
            lists.AddMeasureCommand.Execute(null);
            lists.AvailableMeasureReportSelected = lists.AvailableMeasuresReport[2];
            lists.AddMeasureReportCommand.Execute(null);
            lists.Scontrino1 = "Rossi srl";
            await lists.Save();

            Assert.Equal("Rossi srl", new Headers(_Device.State.ReceiptHeaders).Row0);
            var stored = family == "K2" ? (Configuration6)new K2Configuration6(_Device.State.ConfigPages[6]) : new K6Configuration6(_Device.State.ConfigPages[6]);
            Assert.Equal(Convert.ToByte(((dynamic)lists.AvailableMeasures[1]).Enum), stored.AnalysisList.Last(b => b != 0xFF));
            Assert.Equal(Convert.ToByte(((dynamic)lists.AvailableMeasuresReport[2]).Enum), stored.ReportList.Last(b => b != 0xFF));
            Assert.Empty(_Dialog.Prompts);
        }

        // 16. Sensors -----------------------------------------------------------------------------

        [Fact]
        public async Task Job16_SensorSwitchedOffWrittenToTheAnalyzerThenRebooted()
        {
            var cfg0 = new K2Configuration0(_Device.State.ConfigPages[0]) { GasPosition = 0b1011 };
            _Device.State.ConfigPages[0] = AnalyzerState.Fit(cfg0.ToRawByte(), AnalyzerState.PAGE_SIZE);
            await Home();
            // The key the analyzer shares with the program for dealer writes.
            _Device.CrcAddon = (string)typeof(SessionService).GetMethod("GetAddonD", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(_Session, null);
            var sensors = Load<SensorsViewModel>();
            Assert.Equal(new[] { 1, 2, 4 }, sensors.Sensors.Select(s => (int)s.PositionVolatile1Based));
            sensors.Sensors[1].Enabled = false;
            await sensors.SaveCommand.ExecuteAsync(true);
            Assert.Equal(0b1001, new K2Configuration2(_Device.State.ConfigPages[2]).GasPosition);
            // Rebooted: the session unpaired the analyzer.
            Assert.False(_Session.IsPairedPrefs(out _));
        }

        // 17. H2 configuration (its periodic settings stay in the program's preferences: ViewModelTests)

        [Fact]
        public async Task Job17_H2ConfigurationWrittenToTheAnalyzer()
        {
            await Home();
            var h2 = Load<AASW15.ViewModels.WPF.H2.H2ConfigViewModel>();
            h2.ModbusAddress = 17;
            h2.SaveCommand.Execute(null);
            await Until(() => new K2Configuration4(_Device.State.ConfigPages[4]).ModbusAddress == 17);
            Assert.Equal(17, ((K2Configuration4)AnalyzerDataProvider.AnalyzerData.Configuration4).ModbusAddress);
            Assert.Empty(_Dialog.Prompts);
        }

        // 3. Home ----------------------------------------------------------------------------------

        [Fact]
        public async Task Job03_HomeShowsThePairedAnalyzerAndItsSettingsAreWritten()
        {
            var home = await Home();
            Assert.True(home.IsBootstrapped);
            Assert.Equal(12345678u, _Session.PairedDevice.Serial);
            Assert.True(_Device.State.RemoteLocked);

            var settings = home.SettingsVM;
            settings.ViewAppearing();
            settings.ViewAppeared();
            await Until(() => settings.Operators.Count > 2 && !settings.Busy);
            settings.OperatorSelected = 2;
            await settings.SaveSettings("test");
            Assert.Equal(2, new K2Configuration4(_Device.State.ConfigPages[4]).Operator);
            Assert.Empty(_Dialog.Prompts);
        }
    }
}
