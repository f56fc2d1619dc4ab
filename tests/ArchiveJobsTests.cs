using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System;
using AASW15.Interfaces;
using AASW15.Models;
using AASW15.Services;
using AASW15.ViewModels.WPF;
using AASW15.ViewModels;
using EllaLio.Core.Data.Analyzer;
using EllaLio.Core.Data.Models;
using EllaLio.Core.K2.Data.Analyzer;
using MITEVEX.Utility.Core;
using MITEVEX.WPF.CSV;
using SW.Log.W10;
using Serilog.Events;
using Xunit;
using Record = EllaLio.Core.Data.Analyzer.Record;

using static AASW17.Tests.JobsHarness;

namespace AASW17.Tests
{
    /// <summary>
    /// The PC archive, analysis edit, CSV import and database export/import: the archive screens
    /// opened as the menus open them, each test on an empty archive of its own (JobsHarness.NewRun).
    /// </summary>
    public class ArchiveJobsTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so every test starts on its own empty
        /// archive.
        /// </summary>
        readonly IMemoriesService _Memories = JobsHarness.NewRun();
        /// <summary>
        /// The sharer's directory is where the share commands write their PDF, CSV and XML files.
        /// </summary>
        static string _Shared => JobsHarness.Sharer.Dir;

        public void Dispose() => End();

        /// <summary>A K2 analysis with one sample, stored as a live analysis saves it.</summary>
        async Task<TabCustomer> Store(string name)
        {
            // The record is an empty K2 record. The test's single sample is added to it below.
            var rec = (K2Record)Record.FromEmpty(e_AnalyzerType.K2, 1);
            rec.Client = name;
            // The node and the calculation are zero-filled buffers sized by the library's
            // constants. Only Number and, later, Notes carry test values.
            var sample = new K2Sample(new byte[EllaLio.Core.LibSessionManager.NODE_SIZE]) { Calculation = new K2Calculation(new byte[K2DataStructs.STRUCT_CALCULATION_LENGTH]) };
            sample.Number = 1;
            rec.Samples.Add(sample);
            // The analysis is added under the given name with analyzer serial 123, and the K2
            // record is passed in.
            var analysis = await _Memories.AddNewRecord(e_AnalyzerType.K2, "K2", 123, "", name, "", "", "", "", "", "", "", "", "", "", "", "", null, rec, null, null, null, false);
            // The raw configuration, fuel and sensor blocks are given zero-filled buffers of fixed
            // sizes. The report list holds a single Tflue entry.
            analysis.RawDataConfig5 = new byte[Marshal.SizeOf<K2DataStructs.CONFIGURATION_5>()];
            analysis.RawDataFuels = new byte[256];
            analysis.RawDataSensors = new byte[204];
            analysis.AnalysesList = new[] { (byte)REPORT_LIST_ENUM.REPORT_LIST_Tflue };
            // The record is saved again so that the raw blocks set after AddNewRecord are stored
            // as well.
            await _Memories.SaveCustomer(analysis);
            return analysis;
        }

        // PC archive ----------------------------------------------------------------------------

        [Fact]
        public async Task ArchiveOrdersDeletesAndSharesOneAnalysisAsPdfCsvAndXml()
        {
            await Store("Alpha");
            await Store("Beta");
            var vm = await Open<AnalysisArchiveViewModel>();
            await Until(() => vm.Analyses.Count == 2 && !vm.Busy);

            // The same order value is sent twice. The first call sorts A to Z, and the second
            // reverses the order to Beta, Alpha.
            vm.OrderCommand.Execute(((int)e_AnalysisArchiveOrder.NameAsc).ToString());
            Assert.Equal(new[] { "Alpha", "Beta" }, vm.Analyses.Select(a => a.Name));
            vm.OrderCommand.Execute(((int)e_AnalysisArchiveOrder.NameAsc).ToString());
            Assert.Equal(new[] { "Beta", "Alpha" }, vm.Analyses.Select(a => a.Name));

            var alpha = vm.Analyses.Single(a => a.Name == "Alpha");
            vm.ShareCommandCSV.Execute(alpha);
            vm.ShareCommandXML.Execute(alpha);
            // CSV and XML are shared first and awaited until two files exist. The PDF is shared
            // afterwards, so the count of 3 means exactly one file of each type.
            await Until(() => Directory.GetFiles(_Shared).Length == 2 && !vm.Busy);
            vm.ShareCommandPDF.Execute(alpha);
            await Until(() => Directory.GetFiles(_Shared).Length == 3 && !vm.Busy);
            Assert.StartsWith("%PDF", File.ReadAllText(Directory.GetFiles(_Shared, "*.pdf").Single()));
            // The CSV uses semicolons. The customer row is expected as "Customer;;Alpha;".
            Assert.Contains("Customer;;Alpha;", File.ReadAllText(Directory.GetFiles(_Shared, "*.csv").Single()));
            Assert.Contains("Alpha", File.ReadAllText(Directory.GetFiles(_Shared, "*.xml").Single()));

            // The delete must remove Alpha both from the screen's list and from the stored
            // archive.
            await vm.DeleteCommand.ExecuteAsync(alpha);
            Assert.Equal("Beta", Assert.Single(vm.Analyses).Name);
            Assert.Equal("Beta", Assert.Single(await _Memories.GetAllMemories()).Name);
        }

        /// <summary>
        /// A stored analysis and a QR one uploaded to a K2 whose memory is not known yet: the upload
        /// waits for the full download, then writes only the analysis (QR records are skipped).
        /// </summary>
        [Fact]
        public async Task UploadAfterTheFullMemoryDownloadLeavesOutAQrRecord()
        {
            await Store("Alpha");
            // A QR memory is built from JSON and named "Qr". It is listed in the archive next to
            // Alpha.
            await _Memories.AddNewMemoryQR("{\"FW\":\"1.08\"}", name: "Qr");
            await Home();
            var vm = await Open<AnalysisArchiveViewModel>();
            await Until(() => vm.Analyses.Count == 2 && !vm.Busy);
            foreach (var a in vm.Analyses.ToList())
                vm.MemoriesSelected.Add(a);
            vm.UploadSelectedMemoriesCommand.Execute(null);

            // The wait ends on the success toast or on any prompt. The assert below turns a prompt
            // into a failure instead of a timeout.
            await Until(() => JobsHarness.Dialog.Toasts.Contains("Upload completed") || JobsHarness.Dialog.Prompts.Length > 0);
            Assert.Empty(JobsHarness.Dialog.Prompts);
            // The analyzer ends with one memory holding one sample: Alpha's. The QR record was not
            // written.
            Assert.Single(Assert.Single(JobsHarness.Analyzer.State.Memories).Samples);
        }

        // Edit a stored analysis and a sample -------------------------------------------------

        [Fact]
        public async Task EditAStoredAnalysisAndOneOfItsSamples()
        {
            var stored = await Store("Alpha");
            var edit = await Open<AnalysisEditViewModel>(new AnalysisEditInfo(stored.Id, true, false, false));
            // Both the name and the sample list are loaded before the edits start.
            await Until(() => edit.SlotName == "Alpha" && edit.Samples.Count == 1);
            edit.SlotName = "Alpha 2";
            await edit.SaveCommand.ExecuteAsync(true);
            // The save is checked through the store, which the poll reads until the new name is
            // there.
            await Until(() => _Memories.GetMemoryAndSamples(stored.Id.Value).Result.Name == "Alpha 2");

            var sample = await Shown<AnalysisEditSampleViewModel>(() => edit.EditSampleCommand.ExecuteAsync(edit.Samples[0]));
            // The sample screen's initialisation is awaited before Notes is changed.
            await sample.InitializeTask.Task;
            sample.Notes = "flue pipe checked";
            await sample.SaveCommand.ExecuteAsync(true);
            Assert.Equal("flue pipe checked", (await _Memories.GetMemoryAndSamples(stored.Id.Value)).Samples.Single().Notes);
        }

        // CSV import ---------------------------------------------------------------------------

        /// <summary>
        /// What CSVMappingView does: Chemist mode, the file loaded for preview, two mappings edited,
        /// the data checked (a full load on a worker thread), then Import.
        /// </summary>
        [Fact]
        public async Task CsvImportThroughTheMappingScreenFillsTheArchive()
        {
            string csv = Path.Combine(Directory.CreateTempSubdirectory().FullName, "customers.csv");
            // The file has a header row and two data rows. "Rossi" is in quotes, which the text
            // qualifier removes.
            File.WriteAllText(csv, "Name;City\n\"Rossi\";Roma\nBianchi;Milano\n");
            var vm = await Open<CSVMappingViewModel>();
            vm.FamilyChoose = (int)CSVMappingViewModel.e_CSVArchiveMode.Chemist;
            // The separator is ';', the qualifier is '"' and the first row is a header. These
            // values then feed the two loader calls below.
            vm.LoadCSV(csv, ';', '"', true, "{}");
            // The first loader call passes true. Its result is not kept, and the mappings are
            // edited after it.
            new CsvExcelLoader(vm.CSVFileCompletePath, vm.CSVSeparator, vm.CSVTextQualifier, true, vm.CSVFirstRowHeader, vm.ProgressNotifier);
            // The bullets the mapping editor offers: the file's columns by the loader's names.
            string Field(string header) => vm.CSVTokenizerOpen + vm.CSVFieldsForBullets.Single(f => f.EndsWith(header)) + vm.CSVTokenizerClose;
            vm.Mappings.Single(m => m.DatabaseColumn == e_DatabaseMappableFields.ClientNameOrCompany).CSVColumn = Field("Name");
            // The mapping can mix a field with literal text. " centre" is appended, so "Roma" is
            // stored as "Roma centre".
            vm.Mappings.Single(m => m.DatabaseColumn == e_DatabaseMappableFields.ClientAddress).CSVColumn = Field("City") + " centre";

            // The second loader call passes false for the full load. The wait below runs until
            // import is enabled and no import is running.
            new CsvExcelLoader(vm.CSVFileCompletePath, vm.CSVSeparator, vm.CSVTextQualifier, false, vm.CSVFirstRowHeader, vm.ProgressNotifier);
            await Until(() => vm.ImportDataEnabled && !vm.Importing);
            await vm.ImportDataCommand.ExecuteAsync(null);

            var stored = (await _Memories.GetAllMemories()).OrderBy(c => c.Name).Select(c => c.Name + "/" + c.Address);
            Assert.Equal(new[] { "Bianchi/Milano centre", "Rossi/Roma centre" }, stored);
        }

        // Database export, then import into an empty archive ----------------------------------

        [Fact]
        public async Task DatabaseExportedThenImportedIntoAnEmptyArchive()
        {
            // What App.RegisterSetup does first: the logger, whose folder receives the export.
            string logs = Directory.CreateTempSubdirectory().FullName;
            // The logger is given the temporary folder and the archive's database file. The export
            // zip is expected in that folder.
            Logger.Init(new SeriloggerW10("AASW17", logs, "app.log", "app.logcom", LogEventLevel.Information, LogEventLevel.Information, Path.Combine(Resolve<ISave>().DatabasePath, AASW15.Functions.Constants.DB_FILE), false), false);
            await Store("Alpha");
            var export = await Open<ImportExportViewModel>();
            export.ExportDatabaseCommand.Execute(null);
            // The export is a zip named analyzer_*. The test waits until one exists and the screen
            // is no longer busy.
            await Until(() => Directory.GetFiles(logs, "analyzer_*.zip").Length == 1 && !export.Busy);

            // The program on an empty archive.
            IMemoriesService empty = NewArchive();
            var import = await Open<ImportExportViewModel>();
            import.ImportPathWin = Directory.GetFiles(logs, "analyzer_*.zip").Single();
            import.ImportDatabaseCommand.Execute(import.RestoreStrategy);
            // The poll blocks on .Result inside the predicate until the empty archive holds the
            // one restored analysis.
            await Until(() => !import.Busy && empty.GetAllMemories().Result.Count == 1);
            var restored = await empty.GetMemoryAndSamples(empty.GetAllMemories().Result.Single().Id.Value);
            Assert.Equal("Alpha", restored.Name);
            Assert.Single(restored.Samples);
        }

        /// <summary>The database file of another archive, picked itself, imported into an empty archive.</summary>
        [Fact]
        public async Task DatabaseFileImportedIntoAnEmptyArchive()
        {
            await Store("Alpha");
            string file = Path.Combine(Directory.CreateTempSubdirectory().FullName, "other.db3");
            // The current archive's database file is copied before NewArchive, so the copy still
            // holds Alpha.
            File.Copy(Path.Combine(Resolve<ISave>().DatabasePath, AASW15.Functions.Constants.DB_FILE), file);

            IMemoriesService empty = NewArchive();
            var import = await Open<ImportExportViewModel>();
            import.ImportPathWin = file;
            import.ImportDatabaseCommand.Execute(import.RestoreStrategy);
            await Until(() => !import.Busy && empty.GetAllMemories().Result.Count == 1);
            Assert.Equal("Alpha", empty.GetAllMemories().Result.Single().Name);
        }

        [Fact]
        public async Task UnreadableBackupFileIsReportedAsAFailedRestore()
        {
            string file = Path.Combine(Directory.CreateTempSubdirectory().FullName, "analyzer_broken.zip");
            // The file has a zip name that matches the export pattern, but it holds plain text.
            File.WriteAllText(file, "not a zip");
            var import = await Open<ImportExportViewModel>();
            import.ImportPathWin = file;
            import.ImportDatabaseCommand.Execute(import.RestoreStrategy);
            // The failed restore shows up only as the "Restore failed!" toast after the screen
            // stops being busy.
            await Until(() => JobsHarness.Dialog.Toasts.Contains("Restore failed!") && !import.Busy);
        }
    }
}
