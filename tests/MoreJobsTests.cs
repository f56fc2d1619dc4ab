using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using AASW15.Functions;
using AASW15.Models;
using AASW15.Services;
using AASW15.ViewModels;
using AASW15.ViewModels.J1;
using AASW15.ViewModels.WPF;
using AASW17.Interfaces;
using CommunityToolkit.Mvvm.Messaging;
using EllaLio.Core.Data.Analyzer;
using EllaLio.Core.K2.Data.Analyzer;
using J1Analyzer;
using MITEVEX.ACL;
using MITEVEX.Lang.Core;
using MITEVEX.Utility.Core;
using Xunit;

using static AASW17.Tests.JobsHarness;

namespace AASW17.Tests
{
    /// <summary>
    /// Live analysis, J1 customers, dealer settings, J1 update and app settings: each screen opened
    /// as the menus open it, on the program as JobsHarness starts it.
    /// </summary>
    public class MoreJobsTests : IDisposable
    {
        readonly IMemoriesService _Memories = JobsHarness.NewRun();
        static IMessenger _Messenger => Resolve<IMessenger>();
        static IPrefService _Prefs => Resolve<IPrefService>();

        public void Dispose() => End();

        // Live analysis ---------------------------------------------------------------------------

        /// <summary>
        /// Paired K2 analyzer, the analysis screen opened with the PC data logger on: started, the
        /// samples go into the real-time CSV (the PC data logger's save), paused, the file holds the
        /// rows and grows no more; the print reaches the analyzer. With the PC data logger off, each
        /// save keeps the analyzer's live reading in its memory, which the import reads back.
        /// </summary>
        [Fact]
        public async Task LiveAnalysisCsvRowsPausePrintSave()
        {
            Assert.True((await Home()).IsBootstrapped);
            _Prefs.Set<Prefs.APP_DATALOGGER_PC>(true);
            int snaps = 0;
            _Messenger.Register<MessageSnapResponse>(this, (r, m) => snaps++);
            var vm = await Open<AnalysisViewModel>(new AnalysisViewModelParameter(null, null));
            await Until(() => snaps > 1);
            string dir = Directory.CreateTempSubdirectory().FullName;
            var settings = new CSVClientSettings { CompletePath = Path.Combine(dir, "live.csv"), Notes = "job4" };
            await vm.StartPauseAnalysisCommand.ExecuteAsync(settings);
            Assert.True(Session.CsvRealTime);
            // The rows go to the first part of the split file (live_1.csv), one a sample.
            Func<string[]> rows = () => Directory.GetFiles(dir, "live*.csv").SelectMany(f => File.ReadAllLines(f)).ToArray();
            await Until(() => rows().Length > 3);
            await vm.StartPauseAnalysisCommand.ExecuteAsync(settings);
            Assert.False(Session.CsvRealTime);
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

            _Prefs.Set<Prefs.APP_DATALOGGER_PC>(false);
            var live = Utility.FromRawByte<K2DataStructs.DATA_OUTPUT>(Analyzer.State.DataOutput);
            live.analysis.Tflue = new DataStructs.M64RAW(1234, 0);
            Analyzer.State.DataOutput = Utility.ToRawByte(live);
            await vm.StartPauseAnalysisCommand.ExecuteAsync(settings);
            await vm.StartPauseAnalysisCommand.ExecuteAsync(settings);
            await vm.ImportAnalysisCommand.ExecuteAsync(null);
            var saved = await _Memories.GetMemoryAndSamples(Assert.Single(await _Memories.GetAllMemories()).Id.Value);
            Assert.Equal(new uint[] { 1, 2 }, saved.Samples.Select(x => x.Number));
            Assert.All(saved.Samples, x => Assert.Equal(1234, x.SampleLib.Analysis.Tflue.value));
        }

        // J1 customer, site and intervention -----------------------------------------------------

        /// <summary>
        /// A new customer saved, a site added and edited, an intervention (as a J1 analysis stores
        /// it) edited, then intervention and site deleted: each step read back from the archive.
        /// </summary>
        [Fact]
        public async Task J1CustomerSiteInterventionCreateEditDelete()
        {
            var customerVm = await Open<CustomerEditViewModel>(new CustomerEditInfo(null, null, null, false, false, false, false));
            customerVm.SlotCustomer = "Rossi";
            await customerVm.SaveCommand.ExecuteAsync(true);
            uint id = Assert.Single(await _Memories.GetAllMemories()).Id.Value;
            await customerVm.AddSiteCommand.ExecuteAsync(null);
            var customer = await _Memories.GetMemoryAndSamples(id);
            Assert.Equal("Rossi", customer.Name);

            var siteVm = await Open<SiteEditViewModel>(new SiteEditInfo(customer, Assert.Single(customer.Sites), null, false, false, false, false));
            siteVm.SiteManuf = "Acme";
            await siteVm.SaveCommand.ExecuteAsync(true);
            await _Memories.SaveIntervento(new TabIntervento { Site = customer.Sites[0].Id.Value, Date = DateTime.Now });
            customer = await _Memories.GetMemoryAndSamples(id);
            var interVm = await Open<InterEditViewModel>(new InterEditInfo(customer, customer.Sites[0], customer.Sites[0].Interventi[0], false, false, false));
            interVm.InterNotes = "CO ok";
            await interVm.SaveCommand.ExecuteAsync(true);

            customer = await _Memories.GetMemoryAndSamples(id);
            Assert.Equal("Acme", customer.Sites[0].Manufacturer);
            Assert.Equal("CO ok", Assert.Single(customer.Sites[0].Interventi).Notes);

            siteVm = await Open<SiteEditViewModel>(new SiteEditInfo(customer, customer.Sites[0], null, false, false, false, false));
            siteVm.DeleteInterventoCommand.Execute(siteVm.Interventi.First(i => !i.FakeForAddNew));
            for (int i = 0; i < 100 && (await _Memories.GetMemoryAndSamples(id)).Sites[0].Interventi.Count > 0; i++)
                await Task.Delay(50);
            Assert.Empty((await _Memories.GetMemoryAndSamples(id)).Sites[0].Interventi);
            customerVm = await Open<CustomerEditViewModel>(new CustomerEditInfo(id, null, null, false, false, false, false));
            await customerVm.DeleteSiteCommand.ExecuteAsync(customerVm.Sites.First(s => !s.FakeForAddNew));
            Assert.Empty((await _Memories.GetMemoryAndSamples(id)).Sites);
        }

        // Dealer settings and maintenance reminder --------------------------------------------

        /// <summary>
        /// With no licence key that verifies, the level stays below Retailer: the connected
        /// analyzer's menu gets its sensors item but not dealer settings or maintenance, and both
        /// screens keep their retailer parts shut.
        /// </summary>
        [Fact]
        public async Task DealerAndMaintenanceRefusedBelowRetailer()
        {
            Assert.False(LicenseLevelManager.Instance.Init(new SystemInfo(), "AAAA" + Guid.NewGuid().ToString("N"), "J"));
            AnalyzerDataProvider.AnalyzerData = new EllaLio.Core.K2.Data.Analyzer.K2AnalyzerData();
            var menu = await Open<LeftMenuViewModel>();
            _Messenger.Send(new MessageSessionStageChanged(this, e_SessionStage.Pinging, null, e_SessionStage.Idle), 0);
            _Messenger.Send(new MessageLicenseChanged(this), 0);

            var icons = menu.MenuItems.Select(i => Path.GetFileName(i.Icon)).ToList();
            Assert.Contains("sensors.png", icons);
            Assert.DoesNotContain("key96.png", icons);
            Assert.DoesNotContain("maintenance.png", icons);
            Assert.False((await Open<DealerManufViewModel>()).Retailer);
            Assert.False((await Open<MaintenanceViewModel>()).RemainderEnableVisible);
        }

        // J1 firmware update ------------------------------------------------------------------

        static string Package(string entry)
        {
            string zip = Path.Combine(Directory.CreateTempSubdirectory().FullName, "j1fw.zip");
            using (var archive = System.IO.Compression.ZipFile.Open(zip, System.IO.Compression.ZipArchiveMode.Create))
            using (var s = archive.CreateEntry(entry, System.IO.Compression.CompressionLevel.NoCompression).Open())
                s.Write(new byte[51000000]);
            return zip;
        }

        /// <summary>
        /// The J1 stand-in found on the USB network and pinged, a package without firmware image is
        /// refused with a prompt; with the package holding the .swu image the J1 is asked to reboot
        /// into the update.
        /// </summary>
        [Fact]
        public async Task J1FirmwarePackageRebootsTheJ1IntoUpdateWrongKindRefused()
        {
            await using var j1 = new J1AnalyzerServer(new J1AnalyzerState("20261213"));
            await j1.StartAsync();
            J1 = j1;
            var vm = await Open<J1SoftwareUpdateViewModel>();
            await Until(() => vm.FwFileEnabled);

            string wrong = Package("readme.txt"), package = Package("j1.swu");
            try
            {
                vm.LoadFwFile(wrong, true);
                await vm.StartFwUpdateCommand.ExecuteAsync(null);
                Assert.Single(JobsHarness.Dialog.Prompts);
                Assert.False(vm.FwUploadEnabled);

                vm.LoadFwFile(package, true);
                await vm.StartFwUpdateCommand.ExecuteAsync(null);
                await Until(() => j1.State.Reboot != null, "reboot asked");
                Assert.True(j1.State.Reboot.Update);
            }
            finally
            {
                File.Delete(wrong);
                File.Delete(package);
            }
        }

        // App settings -------------------------------------------------------------------------

        /// <summary>
        /// Language, report banner and backup path saved on the settings screen; the next start
        /// (CoreApp's LanguageManager.Init on the stored language) gives its texts in the new language.
        /// </summary>
        [Fact]
        public async Task SettingsSavedLanguageBannerBackupPath()
        {
            _Prefs.Set<Prefs.APP_LIVE_PRINT_MODE>(255);  // no live print mode chosen yet
            string language = _Prefs.Get<Prefs.APP_LANGUAGE_OVERRIDE>(""), oldBanner = _Prefs.Get<Prefs.APP_REPORT_BANNER_PATH>(""), oldBackup = PrefProvider.Instance.BackupFullPath;
            try
            {
                var settings = await Open<SettingsViewModel>();
                var target = settings.Languages.First(l => l.ISOCodeComplete != settings.Language.ISOCodeComplete && l.ID != e_Languages.English);
                string banner = Path.Combine(Path.GetTempPath(), "banner.png"), backup = Directory.CreateTempSubdirectory().FullName;
                settings.Language = target;
                settings.ReportBannerFile = banner;
                settings.BackupPath = backup;
                settings.SaveCommand.Execute(null);

                Assert.False(settings.IsChanged);
                var next = await Open<SettingsViewModel>();
                Assert.Equal(banner, next.ReportBannerFile);
                Assert.Equal(backup, next.BackupPath);

                StartLanguages();
                Assert.Equal(target.ISOCodeComplete, (await Open<SettingsViewModel>()).Language.ISOCodeComplete);
                Assert.Equal(LanguageManager.Instance.GetTranslation(17, target.ID), LanguageManager.Instance[17]);
                Assert.NotEqual(LanguageManager.Instance.GetTranslation(17, e_Languages.English), LanguageManager.Instance[17]);
            }
            finally
            {
                // The preferences outlive the test: the other jobs keep the language they had.
                _Prefs.Set<Prefs.APP_LANGUAGE_OVERRIDE>(language);
                _Prefs.Set<Prefs.APP_REPORT_BANNER_PATH>(oldBanner);
                PrefProvider.Instance.BackupFullPath = oldBackup;
            }
        }
    }
}
