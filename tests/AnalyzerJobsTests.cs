using System;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using AASW15.Functions;
using AASW15.Interfaces;
using AASW15.Models;
using AASW15.Services;
using AASW15.ViewModels;
using AASW15.ViewModels.WPF;
using AnalyzerDevice;
using CommunityToolkit.Mvvm.Messaging;
using EllaLio.Core.Data.Analyzer;
using EllaLio.Core.K0.Data.Analyzer;
using EllaLio.Core.K2.Data.Analyzer;
using EllaLio.Core.K6.Data.Analyzer;
using MvvmCross.ViewModels;
using Xunit;

using static AASW17.Tests.JobsHarness;

namespace AASW17.Tests
{
    /// <summary>
    /// The analyzer jobs (pairing, home, download, fuels, alarms, operators, lists, sensors, H2), each
    /// through its screen's view model, on a K2 analyzer stand-in that the session pairs and
    /// bootstraps as the home screen does.
    /// </summary>
    public class AnalyzerJobsTests : IDisposable
    {
        /// <summary>
        /// NewRun runs before each test body. The three properties below read the harness's current
        /// statics, so they follow any replacement, such as the Analyzer swapped in for K0 and K6.
        /// </summary>
        readonly IMemoriesService _Memories = JobsHarness.NewRun();
        static AnalyzerDeviceVCom _Device => JobsHarness.Analyzer;
        static ISessionService _Session => JobsHarness.Session;
        static Dialog _Dialog => JobsHarness.Dialog;

        public void Dispose() => End();

        // Find, scan, pair ------------------------------------------------------------------------

        [Fact]
        public async Task FindScanAndPairAK2Analyzer()
        {
            var find = await Open<FindViewModel>();
            // "USB" is passed to FindCommand. Shown waits for the ScanViewModel that this action
            // opens.
            var scan = await Shown<ScanViewModel>(async () => find.FindCommand.Execute("USB"));
            // The wait ends only when the single entry is a real device and not the empty
            // placeholder.
            await Until(() => scan.Devices.Count == 1 && !scan.Devices[0].AnalyzerEmptyPlaceHolder);
            var pair = await Shown<PairViewModel>(async () => scan.SelectedDeviceChanged(scan, scan.Devices[0]));
            await Until(() => pair.Bootstrapped);
            Assert.Equal(12345678u, pair.Analyzer.Serial);

            pair.PairCommand.Execute(null);
            // Pairing is stored in the preferences. The stored scan name must equal the analyzer's
            // connection ID.
            Assert.True(_Session.IsPairedPrefs(out string scanName));
            Assert.Equal(pair.Analyzer.ConnectionId, scanName);
        }

        /// <summary>A K2 whose firmware ("1.05") is older than the program supports (above 1.09) is refused.</summary>
        [Fact]
        public async Task K2WithOlderFirmwareIsRefused()
        {
            // The firmware is changed before any bootstrap, so this session's bootstrap sees
            // "1.05".
            _Device.State.Firmware = "1.05";
            // Bootstrap runs on a device built from the scan info "COM7" with both flags false.
            // For the old firmware it must return (true, false).
            Assert.Equal((true, false), await _Session.Bootstrap(AASW15.Models.Device.CreateFromScanInfo("COM7"), false, false));
        }

        // Download all analyses ------------------------------------------------------------

        [Fact]
        public async Task DownloadAllAnalysesIntoTheArchive()
        {
            // Rossi is added with 2 as the last argument and Bianchi with 1. The end of the test
            // expects Rossi's archived copy to hold 2 samples.
            _Device.State.AddMemory(1, "Rossi", 2);
            _Device.State.AddMemory(2, "Bianchi", 1);
            await Home();

            var import = await Open<AnalysesImportViewModel>();
            // The import screen reads the analyzer's memory list in the background, so the test
            // waits until both records are listed.
            await Until(() => import.Recs.Count == 2);
            foreach (var rec in import.Recs)
                import.MemoriesSelected.Add(rec);
            import.ImportCommand.Execute(null);

            // The poll also stops on any prompt, so an import error ends the wait early. The
            // assert below then reports the error instead of a timeout.
            await Until(() => _Memories.GetAllMemories().Result.Count == 2 || _Dialog.Prompts.Length > 0);
            Assert.Empty(_Dialog.Prompts);
            var archive = await _Memories.GetAllMemories();
            // The names are sorted before the comparison, so the order of the import does not
            // matter.
            Assert.Equal(new[] { "Bianchi", "Rossi" }, archive.Select(c => c.Name).OrderBy(n => n));
            Assert.Equal(2, (await _Memories.GetMemoryAndSamples(archive.Single(c => c.Name == "Rossi").Id.Value)).Samples.Count);
        }

        // Fuels -------------------------------------------------------------------------------

        Fuel UserFuel(int index) => new Fuel(_Device.State.UserFuels[index]);

        [Fact]
        public async Task FuelsAddEditDeleteExportImport()
        {
            await Home();
            var fuels = await Open<FuelsViewModel>();
            var edit = await Shown<FuelEditViewModel>(fuels.AddFuel);
            edit.FuelSelected.Name = "Biogas";
            edit.SaveCommand.Execute(null);
            // The save must show in two places: as the last entry of the screen's list and in the
            // analyzer's first user fuel slot.
            await Until(() => fuels.Fuels.Last().Name == "Biogas" && UserFuel(0).Name == "Biogas");
            await Task.Delay(1000);  // the page takes the next tap a second after the last

            edit = await Shown<FuelEditViewModel>(() => fuels.Edit(fuels.Fuels.Last()));
            edit.FuelSelected.Name = "Biogas 2";
            edit.SaveCommand.Execute(null);
            await Until(() => fuels.Fuels.Last().Name == "Biogas 2" && UserFuel(0).Name == "Biogas 2");

            // The export runs before the delete, so the shared file still holds "Biogas 2" for the
            // import at the end.
            await fuels.ExportCustomFuels();
            await fuels.Delete(fuels.Fuels.Last());
            Assert.True(UserFuel(0).IsEmpty);
            Assert.DoesNotContain(fuels.Fuels, f => f.Name == "Biogas 2");

            // The file the export just shared is fed back as the import source. This must restore
            // slot 0 and the list entry.
            fuels.FuelsToImport = JobsHarness.Sharer.Shared;
            await fuels.ImportCustomFuels();
            Assert.Equal("Biogas 2", UserFuel(0).Name);
            Assert.Equal("Biogas 2", fuels.Fuels.Last().Name);
            Assert.Empty(_Dialog.Prompts);
        }

        // Alarms ------------------------------------------------------------------------------

        [Fact]
        public async Task AlarmAddedThenDeletedOnTheAnalyzer()
        {
            await Home();
            var alarms = await Open<AlarmsViewModel>();
            var edit = await Shown<AlarmEditViewModel>(async () => alarms.AddAlarmCommand.Execute(null));
            // The last offered mode is picked. The threshold is set in the units the screen shows.
            edit.Mode = edit.Modes.Last().Enum;
            edit.ThresholdForHumans = 150;
            edit.SaveCommand.Execute(null);
            await Until(() => alarms.Alarms.Count == 1);
            // The stored alarm is found as the single entry with a non-zero type. The raw
            // threshold is only checked to be non-zero, not compared with 150.
            var stored = new Alarms(_Device.State.Alarms).Number.Single(a => a.type != 0);
            Assert.Equal(edit.Measure, stored.type);
            Assert.Equal(edit.Mode, stored.mode);
            Assert.NotEqual(0, stored.thres);

            await alarms.Delete(alarms.Alarms[0]);
            await Until(() => alarms.Alarms.Count == 0);
            // After the delete, every alarm entry on the analyzer must have type 0.
            Assert.All(new Alarms(_Device.State.Alarms).Number, a => Assert.Equal(0, a.type));
            Assert.Empty(_Dialog.Prompts);
        }

        // Operators ---------------------------------------------------------------------------

        [Fact]
        public async Task OperatorsNamedAndDeletedOnTheAnalyzer()
        {
            await Home();
            int saved = 0;
            // This counts the OperatorsUpdated messages. There should be one per save: 1 after the
            // first save, 2 after the delete and save, and 3 after leaving the screen.
            Resolve<IMessenger>().Register<MessagePrefsChanged, int>(this, 0, (r, m) => saved += m.Status == MessagePrefsChanged.e_PrefStatus.OperatorsUpdated ? 1 : 0);
            var operators = await Open<OperatorsViewModel>();
            operators.Operators[0].Name = "Verdi";
            operators.Operators[1].Name = "Neri";
            operators.SaveCommand.Execute(null);
            // Operator rows are written in order, so the second name, "Neri", lands in Row1.
            await Until(() => new Operators(_Device.State.Operators).Row1 == "Neri");
            Assert.Equal("Verdi", new Operators(_Device.State.Operators).Row0);

            // Deleting "Verdi" moves "Neri" up. After the next save, the analyzer's Row0 must be
            // "Neri".
            await operators.Delete(operators.Operators[0]);
            operators.SaveCommand.Execute(null);
            await Until(() => new Operators(_Device.State.Operators).Row0 == "Neri" && saved == 2);
            // Leaving the screen saves it again: the analyzer keeps the screen's names, none lost, none doubled.
            operators.ViewDisappearing();
            await Until(() => saved == 3);
            // Empty slots are dropped before the analyzer's names are compared with the screen's
            // list, in the same order.
            var names = new Operators(_Device.State.Operators).List.Select(o => o.Name).Where(n => n != "").ToList();
            Assert.Equal(operators.Operators.Select(o => o.Name), names);
            Assert.Equal("Neri", names[0]);
            Assert.Equal(names.Distinct(), names);
            Assert.Empty(_Dialog.Prompts);
        }

        // Measure lists and ticket header ---------------------------------------------------

        [Theory]
        [InlineData("K0")]
        [InlineData("K2")]
        [InlineData("K6")]
        public async Task MeasureAndTicketHeaderListsWrittenToTheAnalyzer(string family)
        {
            if (family != "K2")
                JobsHarness.Analyzer = new AnalyzerDeviceVCom(family == "K0" ? AnalyzerState.K0(87654321) : AnalyzerState.K6(87654321));
            await Home();
            // The route is built from the family name, so each family gets its own measures-list
            // screen.
            var lists = await Open<AASW15.ViewModels.WPF.MeasuresListViewModel>(route: family + "/MeasuresListViewModel");
            // Measure index 1 and report index 2 are appended. The asserts below look for these
            // same entries on the analyzer.
            lists.AvailableMeasureSelected = lists.AvailableMeasures[1];
            lists.AddMeasureCommand.Execute(null);
            lists.AvailableMeasureReportSelected = lists.AvailableMeasuresReport[2];
            lists.AddMeasureReportCommand.Execute(null);
            lists.Scontrino1 = "Rossi srl";
            await lists.Save();

            Assert.Equal("Rossi srl", new Headers(_Device.State.ReceiptHeaders).Row0);
            byte[] page = _Device.State.ConfigPages[6];
            // Configuration page 6 is decoded with the wrapper for each family. The cast to
            // Configuration6 gives the conditional expression one common type.
            var stored = family == "K0" ? new K0Configuration6(page) : family == "K2" ? (Configuration6)new K2Configuration6(page) : new K6Configuration6(page);
            // Trailing 0xFF bytes are skipped, so the last remaining byte is the measure just
            // appended. Its Enum is read through dynamic and compared as a byte.
            Assert.Equal(Convert.ToByte(((dynamic)lists.AvailableMeasures[1]).Enum), stored.AnalysisList.Last(b => b != 0xFF));
            Assert.Equal(Convert.ToByte(((dynamic)lists.AvailableMeasuresReport[2]).Enum), stored.ReportList.Last(b => b != 0xFF));
            Assert.Empty(_Dialog.Prompts);
        }

        // Sensors -----------------------------------------------------------------------------

        [Fact]
        public async Task SensorSwitchedOffWrittenToTheAnalyzerThenRebooted()
        {
            // 0b1011 sets bits 0, 1 and 3. The screen should show these as sensor positions 1, 2
            // and 4, which the assert below checks.
            var cfg0 = new K2Configuration0(_Device.State.ConfigPages[0]) { GasPosition = 0b1011 };
            _Device.State.ConfigPages[0] = AnalyzerState.Fit(cfg0.ToRawByte(), AnalyzerState.PAGE_SIZE);
            await Home();
            // The key the analyzer shares with the program for dealer writes.
            _Device.CrcAddon = (string)typeof(SessionService).GetMethod("GetAddonD", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(_Session, null);
            var sensors = await Open<SensorsViewModel>();
            // K2_OR_H2 is true because the analyzer is a K2.
            Assert.True(sensors.K2_OR_H2);   // the on/off column shows on a K2
            // Positions are 1-based. Bit 0 becomes position 1 and bit 3 becomes position 4.
            Assert.Equal(new[] { 1, 2, 4 }, sensors.Sensors.Select(s => (int)s.PositionVolatile1Based));
            // Switching off the second sensor, position 2, clears bit 1. 0b1011 becomes 0b1001,
            // and the test expects that value on configuration page 2.
            sensors.Sensors[1].Enabled = false;
            // The save is awaited directly, so the page write and the reboot have finished before
            // the asserts below.
            await sensors.SaveCommand.ExecuteAsync(true);
            Assert.Equal(0b1001, new K2Configuration2(_Device.State.ConfigPages[2]).GasPosition);
            // Rebooted: the session unpaired the analyzer.
            Assert.False(_Session.IsPairedPrefs(out _));
        }

        // H2 configuration (its periodic settings stay in the program's preferences: ViewModelTests)

        [Fact]
        public async Task H2ConfigurationWrittenToTheAnalyzer()
        {
            await Home();
            var h2 = await Open<AASW15.ViewModels.WPF.H2.H2ConfigViewModel>();
            // 17 must reach both the analyzer's configuration page 4 and the program's in-memory
            // Configuration4. The wait below checks both.
            h2.ModbusAddress = 17;
            h2.SaveCommand.Execute(null);
            // The program's copy takes the address once the analyzer's reply is back.
            await Until(() => new K2Configuration4(_Device.State.ConfigPages[4]).ModbusAddress == 17
                && ((K2Configuration4)AnalyzerDataProvider.AnalyzerData.Configuration4).ModbusAddress == 17);
            Assert.Empty(_Dialog.Prompts);
        }

        // Home ----------------------------------------------------------------------------------

        [Fact]
        public async Task HomeShowsThePairedAnalyzerAndItsSettingsAreWritten()
        {
            var home = await Home();
            Assert.True(home.IsBootstrapped);
            Assert.Equal(12345678u, _Session.PairedDevice.Serial);
            // Bootstrapping on the home screen leaves the analyzer remote-locked.
            Assert.True(_Device.State.RemoteLocked);

            var settings = home.SettingsVM;
            // ViewAppearing and ViewAppeared are called by hand, as the page would call them, to
            // start loading the settings.
            settings.ViewAppearing();
            settings.ViewAppeared();
            // The wait continues until the operator list has more than two entries, so index 2
            // exists, and the load is no longer busy.
            await Until(() => settings.Operators.Count > 2 && !settings.Busy);
            settings.OperatorSelected = 2;
            await settings.SaveSettings("test");
            // The selected index, 2, is written to the Operator field of configuration page 4.
            Assert.Equal(2, new K2Configuration4(_Device.State.ConfigPages[4]).Operator);
            Assert.Empty(_Dialog.Prompts);
        }
    }
}
