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
using AASW15.ViewModels.J1;
using AASW15.ViewModels.WPF;
using AASW17.Interfaces;
using CommunityToolkit.Mvvm.Messaging;
using EllaLio.Core.Data.Analyzer;
using Microsoft.Extensions.Logging;
using Microsoft.Maui.Controls;
using MITEVEX.ACL;
using MITEVEX.Lang;
using MITEVEX.Lang.Core;
using MvvmCross.IoC;
using MvvmCross.ViewModels;
using Xunit;

namespace AASW17.Tests
{
    /// <summary>
    /// Issue 13 jobs 4, 9, 18, 19, 20: each screen's view model built by the IoC as navigation
    /// builds it, with the services 004 Setup.InitializeFirstChance registers.
    /// </summary>
    public class MoreJobsTests
    {
        class TempSave : ISave
        {
            public TempSave(string dir) { DatabasePath = dir; LogDirectory = dir; }
            public string DatabasePath { get; }
            public string LogDirectory { get; }
            public string ShareablePath() => DatabasePath;
        }

        /// <summary>The dialog's WPF-bound members: prompts are recorded and answered yes.</summary>
        public class Dialog : DispatchProxy
        {
            public readonly List<string> Prompts = new List<string>();

            protected override object Invoke(MethodInfo method, object[] args)
            {
                if (method.Name.StartsWith("Prompt"))
                    Prompts.Add(args[0] is AlertMessage a ? a.Message : (string)args[0]);
                Type t = method.ReturnType;
                return t == typeof(Task) ? Task.CompletedTask : t == typeof(Task<bool>) ? Task.FromResult(true) : t.IsValueType && t != typeof(void) ? Activator.CreateInstance(t) : null;
            }
        }

        readonly IMessenger _Messenger = new WeakReferenceMessenger();
        readonly IPrefService _Prefs = new PrefService();
        readonly IUIDialog _Dialog = DispatchProxy.Create<IUIDialog, Dialog>();
        readonly MvxIoCProvider _IoC = new MvxIoCProvider();
        readonly IMemoriesService _Memories;

        public MoreJobsTests()
        {
            JobsHarness.Start();
            StartLanguages();
            _Memories = new MemoriesService(new MemoriesRepository(new TempSave(Directory.CreateTempSubdirectory().FullName)), _Prefs);
            IUtilInfo util = new UtilInfo();
            IVComService vcom = new VComService();
            // As Setup: each service in DependencyService and in the MvvmCross container.
            DependencyService.RegisterSingleton(util);
            DependencyService.RegisterSingleton(_Prefs);
            DependencyService.RegisterSingleton(_Messenger);
            DependencyService.RegisterSingleton(_Memories);
            DependencyService.RegisterSingleton(_Dialog);
            DependencyService.RegisterSingleton(vcom);
            _IoC.RegisterSingleton<ILoggerFactory>(new LoggerFactory());
            _IoC.RegisterSingleton(_Messenger);
            _IoC.RegisterSingleton(_Prefs);
            _IoC.RegisterSingleton(util);
            _IoC.RegisterSingleton(vcom);
            _IoC.RegisterSingleton(_Memories);
            _IoC.RegisterSingleton(_Dialog);
            _IoC.RegisterSingleton(typeof(IShellNavigationService), (object)null);
            _IoC.RegisterSingleton(typeof(IUIService), (object)null);
            _IoC.RegisterSingleton(typeof(IBugReporterService), (object)null);
            _IoC.RegisterSingleton(typeof(IAppLifecycle), (object)null);
            _IoC.RegisterSingleton(typeof(AASW15.Report.IShareService), (object)null);
        }

        T Load<T>() where T : IMvxViewModel
        {
            return (T)new MvxViewModelLoader(_IoC).LoadViewModel(new MvxViewModelRequest(typeof(T), null, null), null);
        }

        /// <summary>A screen opened as the navigation bridge opens it (its parameter as JSON under "extra"), then shown.</summary>
        async Task<T> Load<T>(object parameter) where T : IMvxViewModel
        {
            var bundle = new MvxBundle(new Dictionary<string, string> { ["extra"] = Newtonsoft.Json.JsonConvert.SerializeObject(parameter) });
            var vm = (T)new MvxViewModelLoader(_IoC).LoadViewModel(new MvxViewModelRequest(typeof(T), bundle, null), null);
            await vm.InitializeTask.Task;
            vm.ViewAppearing();
            return vm;
        }

        // 4. Live analysis ---------------------------------------------------------------------------

        /// <summary>The serial link opens the K2 analyzer stand-in.</summary>
        class KLink : IVComFactory
        {
            public readonly AnalyzerDevice.AnalyzerDeviceVCom Device = new AnalyzerDevice.AnalyzerDeviceVCom(AnalyzerDevice.AnalyzerState.K2(4321));
            public MITEVEX.VCom.IVCom BuildVCom(MITEVEX.VCom.e_VComLayer layer) => Device;
        }

        static async Task Until(Func<bool> done)
        {
            for (int i = 0; i < 300 && !done(); i++)
                await Task.Delay(100);
            Assert.True(done());
        }

        /// <summary>
        /// Paired K2 analyzer, the analysis screen opened with the PC data logger on: started, the
        /// samples go into the real-time CSV (the PC data logger's save), paused, the file holds the
        /// rows and grows no more; the print reaches the analyzer.
        /// </summary>
        [Fact]
        public async Task Job04_LiveAnalysisCsvRowsPausePrint()
        {
            var link = new KLink();
            DependencyService.RegisterSingleton<IVComFactory>(link);
            var session = new SessionService(_Messenger, _Memories, _Prefs, DependencyService.Get<IUtilInfo>(), _Dialog, DependencyService.Get<IVComService>(), link);
            DependencyService.RegisterSingleton<ISessionService>(session);
            _Prefs.Set<Prefs.APP_DATALOGGER_PC>(true);
            // A signed-in user (the session pings only then).
            string idToken = _Prefs.Get<Prefs.API_LOGIN_TOKEN_ACC>(""), refreshToken = _Prefs.Get<Prefs.API_LOGIN_TOKEN_REF>("");
            _Prefs.Set<Prefs.API_LOGIN_TOKEN_ACC>("id-token");
            _Prefs.Set<Prefs.API_LOGIN_TOKEN_REF>("refresh-token");
            try
            {
                Assert.True((await session.Bootstrap(AASW15.Models.Device.CreateFromScanInfo("COM7"), false, false)).bootertapped);
                await Until(() => session.Stage == e_SessionStage.Pinging);

                int snaps = 0;
                _Messenger.Register<MessageSnapResponse>(this, (r, m) => snaps++);
                var vm = await Load<AnalysisViewModel>(new AnalysisViewModelParameter(null, null));
                await Until(() => snaps > 1);
                string dir = Directory.CreateTempSubdirectory().FullName;
                var settings = new CSVClientSettings { CompletePath = Path.Combine(dir, "live.csv"), Notes = "job4" };
                await vm.StartPauseAnalysisCommand.ExecuteAsync(settings);
                Assert.True(session.CsvRealTime);
                // The rows go to the first part of the split file (live_1.csv), one a sample.
                Func<string[]> rows = () => Directory.GetFiles(dir, "live*.csv").SelectMany(f => File.ReadAllLines(f)).ToArray();
                await Until(() => rows().Length > 3);
                await vm.StartPauseAnalysisCommand.ExecuteAsync(settings);
                Assert.False(session.CsvRealTime);
                int paused = rows().Length;
                await Task.Delay(1500);
                Assert.Equal(paused, rows().Length);
                Assert.Contains("job4", rows()[1]);

                // Print: the ticket goes to the analyzer's printer (41 once the analyzer answered).
                var printing = new List<int>();
                _Messenger.Register<MessageProgressPrinting>(this, (r, m) => { lock (printing) printing.Add(m.Progress); });
                vm.PrintCommand.Execute(null);
                await Until(() => { lock (printing) return printing.LastOrDefault() == 100; });
                Assert.Contains(41, printing);
            }
            finally
            {
                session.Stop("job 4", true);
                _Prefs.Set<Prefs.APP_DATALOGGER_PC>(false);
                _Prefs.Set<Prefs.API_LOGIN_TOKEN_ACC>(idToken);
                _Prefs.Set<Prefs.API_LOGIN_TOKEN_REF>(refreshToken);
            }
        }

        // 9. J1 customer, site and intervention -----------------------------------------------------

        /// <summary>
        /// A new customer saved, a site added and edited, an intervention (as a J1 analysis stores
        /// it) edited, then intervention and site deleted: each step read back from the archive.
        /// </summary>
        [Fact]
        public async Task Job09_J1CustomerSiteInterventionCreateEditDelete()
        {
            var customerVm = await Load<CustomerEditViewModel>(new CustomerEditInfo(null, null, null, false, false, false, false));
            customerVm.SlotCustomer = "Rossi";
            await customerVm.SaveCommand.ExecuteAsync(true);
            uint id = Assert.Single(await _Memories.GetAllMemories()).Id.Value;
            await customerVm.AddSiteCommand.ExecuteAsync(null);
            var customer = await _Memories.GetMemoryAndSamples(id);
            Assert.Equal("Rossi", customer.Name);

            var siteVm = await Load<SiteEditViewModel>(new SiteEditInfo(customer, Assert.Single(customer.Sites), null, false, false, false, false));
            siteVm.SiteManuf = "Acme";
            await siteVm.SaveCommand.ExecuteAsync(true);
            await _Memories.SaveIntervento(new TabIntervento { Site = customer.Sites[0].Id.Value, Date = DateTime.Now });
            customer = await _Memories.GetMemoryAndSamples(id);
            var interVm = await Load<InterEditViewModel>(new InterEditInfo(customer, customer.Sites[0], customer.Sites[0].Interventi[0], false, false, false));
            interVm.InterNotes = "CO ok";
            await interVm.SaveCommand.ExecuteAsync(true);

            customer = await _Memories.GetMemoryAndSamples(id);
            Assert.Equal("Acme", customer.Sites[0].Manufacturer);
            Assert.Equal("CO ok", Assert.Single(customer.Sites[0].Interventi).Notes);

            siteVm = await Load<SiteEditViewModel>(new SiteEditInfo(customer, customer.Sites[0], null, false, false, false, false));
            siteVm.DeleteInterventoCommand.Execute(siteVm.Interventi.First(i => !i.FakeForAddNew));
            for (int i = 0; i < 100 && (await _Memories.GetMemoryAndSamples(id)).Sites[0].Interventi.Count > 0; i++)
                await Task.Delay(50);
            Assert.Empty((await _Memories.GetMemoryAndSamples(id)).Sites[0].Interventi);
            customerVm = await Load<CustomerEditViewModel>(new CustomerEditInfo(id, null, null, false, false, false, false));
            await customerVm.DeleteSiteCommand.ExecuteAsync(customerVm.Sites.First(s => !s.FakeForAddNew));
            Assert.Empty((await _Memories.GetMemoryAndSamples(id)).Sites);
        }

        // 18. Dealer settings and maintenance reminder --------------------------------------------

        /// <summary>
        /// With no licence key that verifies, the level stays below Retailer: the connected
        /// analyzer's menu gets its sensors item but not dealer settings or maintenance, and both
        /// screens keep their retailer parts shut.
        /// </summary>
        [Fact]
        public void Job18_DealerAndMaintenanceRefusedBelowRetailer()
        {
            Assert.False(LicenseLevelManager.Instance.Init(new SystemInfo(), "AAAA" + Guid.NewGuid().ToString("N"), "J"));
            AnalyzerDataProvider.AnalyzerData = new EllaLio.Core.K2.Data.Analyzer.K2AnalyzerData();
            var menu = Load<LeftMenuViewModel>();
            menu.ViewAppearing();
            _Messenger.Send(new MessageSessionStageChanged(this, e_SessionStage.Pinging, null, e_SessionStage.Idle), 0);
            _Messenger.Send(new MessageLicenseChanged(this), 0);

            var icons = menu.MenuItems.Select(i => Path.GetFileName(i.Icon)).ToList();
            Assert.Contains("sensors.png", icons);
            Assert.DoesNotContain("key96.png", icons);
            Assert.DoesNotContain("maintenance.png", icons);
            Assert.False(Load<DealerManufViewModel>().Retailer);
            Assert.False(Load<MaintenanceViewModel>().RemainderEnableVisible);
        }

        // 19. J1 firmware update ------------------------------------------------------------------

        /// <summary>The J1 on the USB network (a device): found on this machine, takes the update.</summary>
        class J1Link : IVComFactory
        {
            public readonly TaskCompletionSource<byte[]> Updated = new TaskCompletionSource<byte[]>(TaskCreationOptions.RunContinuationsAsynchronously);
            public MITEVEX.VCom.IVCom BuildVCom(MITEVEX.VCom.e_VComLayer layer) => null;
            public AnalyzerService BuildAnalyzerService(SessionService sessionService, MITEVEX.VCom.IVCom vcom) => null;
            public string GetJ1AnalyzerIPFirstOrDefault() => "127.0.0.1";
            public Task<bool> J1AnalyzerIsConnectedViaGrpc(string ipJ1) => Task.FromResult(true);
            public Task<bool> J1AnalyzerSoftwareUpdate(string ipJ1)
            {
                var file = DependencyService.Get<ISessionService>().SoftwareUpdate.FwFile;
                using (var f = File.OpenRead(file))
                    Updated.TrySetResult(new[] { (byte)f.ReadByte(), (byte)(f.Length / 1000000), (byte)Path.GetExtension(file).Length });
                return Task.FromResult(true);
            }
        }

        static string Package(string entry)
        {
            string zip = Path.Combine(Directory.CreateTempSubdirectory().FullName, "j1fw.zip");
            using (var archive = System.IO.Compression.ZipFile.Open(zip, System.IO.Compression.ZipArchiveMode.Create))
            using (var s = archive.CreateEntry(entry, System.IO.Compression.CompressionLevel.NoCompression).Open())
            {
                s.WriteByte(0x5A);
                s.Write(new byte[51000000 - 1]);
            }
            return zip;
        }

        /// <summary>
        /// The analyzer found, a package without firmware image is refused with a prompt; the
        /// package holding the .swu image reaches the update call.
        /// </summary>
        [Fact]
        public async Task Job19_J1FirmwarePackageReachesUpdateWrongKindRefused()
        {
            var link = new J1Link();
            DependencyService.RegisterSingleton<IVComFactory>(link);
            var vm = Load<J1SoftwareUpdateViewModel>();
            vm.ViewAppearing();
            for (int i = 0; i < 100 && !vm.FwFileEnabled; i++)
                await Task.Delay(50);
            Assert.True(vm.FwFileEnabled);

            string wrong = Package("readme.txt"), package = Package("j1.swu");
            try
            {
                vm.LoadFwFile(wrong, true);
                await vm.StartFwUpdateCommand.ExecuteAsync(null);
                Assert.Single(((Dialog)(object)_Dialog).Prompts);
                Assert.False(vm.FwUploadEnabled);

                vm.LoadFwFile(package, true);
                await vm.StartFwUpdateCommand.ExecuteAsync(null);
                Assert.Equal(new byte[] { 0x5A, 51, 4 }, await link.Updated.Task.WaitAsync(TimeSpan.FromSeconds(30)));
            }
            finally
            {
                File.Delete(wrong);
                File.Delete(package);
            }
        }

        // 20. App settings -------------------------------------------------------------------------

        /// <summary>
        /// Language, report banner and backup path saved on the settings screen; the next start
        /// (CoreApp's LanguageManager.Init on the stored language) gives its texts in the new language.
        /// </summary>
        [Fact]
        public void Job20_SettingsSavedLanguageBannerBackupPath()
        {
            _Prefs.Set<Prefs.APP_LIVE_PRINT_MODE>(255);  // no live print mode chosen yet
            string language = _Prefs.Get<Prefs.APP_LANGUAGE_OVERRIDE>(""), oldBanner = _Prefs.Get<Prefs.APP_REPORT_BANNER_PATH>(""), oldBackup = PrefProvider.Instance.BackupFullPath;
            try
            {
                var settings = Load<SettingsViewModel>();
                var target = settings.Languages.First(l => l.ISOCodeComplete != settings.Language.ISOCodeComplete && l.ID != e_Languages.English);
                string banner = Path.Combine(Path.GetTempPath(), "banner.png"), backup = Directory.CreateTempSubdirectory().FullName;
                settings.Language = target;
                settings.ReportBannerFile = banner;
                settings.BackupPath = backup;
                settings.SaveCommand.Execute(null);

                Assert.False(settings.IsChanged);
                var next = Load<SettingsViewModel>();
                Assert.Equal(banner, next.ReportBannerFile);
                Assert.Equal(backup, next.BackupPath);

                StartLanguages();
                Assert.Equal(target.ISOCodeComplete, Load<SettingsViewModel>().Language.ISOCodeComplete);
                Assert.Equal(LanguageManager.Instance.GetTranslation(17, target.ID), LanguageManager.Instance[17]);
                Assert.NotEqual(LanguageManager.Instance.GetTranslation(17, e_Languages.English), LanguageManager.Instance[17]);
            }
            finally
            {
                // The preferences outlive the test: the other jobs keep the language they had.
                _Prefs.Set<Prefs.APP_LANGUAGE_OVERRIDE>(language);
                _Prefs.Set<Prefs.APP_REPORT_BANNER_PATH>(oldBanner);
                PrefProvider.Instance.BackupFullPath = oldBackup;
                StartLanguages();
            }
        }

        /// <summary>CoreApp.Initialize's languages, on the stored language.</summary>
        void StartLanguages()
        {
            var langs = new[] { e_Languages.Italian, e_Languages.English, e_Languages.French, e_Languages.German, e_Languages.Russian, e_Languages.Spanish, e_Languages.Portoguese };
            LanguageManager.Instance.Init(_Prefs.Get<Prefs.APP_LANGUAGE_OVERRIDE>(System.Globalization.CultureInfo.CurrentCulture.Name, false), langs.Select(l => new Language(l)).ToList(), "");
        }
    }
}
