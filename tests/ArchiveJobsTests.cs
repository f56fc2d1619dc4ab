using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System;
using AASW15.Interfaces;
using AASW15.Models;
using AASW15.Report;
using AASW15.Repositories;
using AASW15.Services;
using AASW15.ViewModels.WPF;
using AASW15.ViewModels;
using AASW17.Interfaces;
using AASW17.Mvvm;
using CommunityToolkit.Mvvm.Messaging;
using EllaLio.Core.Data.Analyzer;
using EllaLio.Core.Data.Models;
using EllaLio.Core.K2.Data.Analyzer;
using EllaLio.Core.Report;
using MITEVEX.Utility.Core;
using MITEVEX.WPF.CSV;
using Microsoft.Extensions.Logging;
using Microsoft.Maui.Controls;
using MvvmCross.Base;
using MvvmCross.IoC;
using MvvmCross.ViewModels;
using MvvmCross;
using SW.Log.W10;
using Serilog.Events;
using Xunit;
using Record = EllaLio.Core.Data.Analyzer.Record;

namespace AASW17.Tests
{
    /// <summary>
    /// Issue 13 jobs 5, 8, 10, 11: the archive screens, built by the loader as navigation does, on
    /// the services 004 Setup.InitializeFirstChance registers. The archive is a temporary folder
    /// (002 SaveSelected) where SaveW10 would use the user's app data.
    /// </summary>
    [Collection("LanguageManager")]
    public class ArchiveJobsTests
    {
        /// <summary>The WPF-bound members (dialogs, pages, navigation): every question answered yes.</summary>
        public class Yes : DispatchProxy
        {
            public static T Of<T>() => DispatchProxy.Create<T, Yes>();

            /// <summary>The last page asked for: route and parameters, as MvxBridgeNavigationService receives them.</summary>
            public static object[] LastNavigation;

            protected override object Invoke(MethodInfo m, object[] args)
            {
                if (m.Name == "NavigateToAsync") LastNavigation = args;
                if (m.ReturnType == typeof(Task<bool>)) return Task.FromResult(true);
                if (m.ReturnType == typeof(Task)) return Task.CompletedTask;
                if (m.ReturnType == typeof(bool)) return true;
                return m.ReturnType.IsValueType && m.ReturnType != typeof(void) ? Activator.CreateInstance(m.ReturnType) : null;
            }
        }

        /// <summary>The UI thread of the WPF setup: here the caller's thread.</summary>
        class InlineDispatcher : MvxMainThreadAsyncDispatcher
        {
            public override bool IsOnMainThread => true;
            public override bool RequestMainThreadAction(Action action, bool maskExceptions = true) { action(); return true; }
        }

        /// <summary>ShareServiceW10 without its save-file dialog: the report goes into a folder the test names.</summary>
        class FolderShare : IShareService
        {
            public readonly string Dir = Directory.CreateTempSubdirectory().FullName;
            public Task<int> ShareReportAsync(List<TabCustomer> memories, AnalyzerReportType fmt, ReportSettings settings)
            {
                string path = Path.Combine(Dir, memories[0].ToFileName() + "." + fmt.ToString().ToLowerInvariant());
                return Task.FromResult(string.IsNullOrEmpty(DependencyService.Get<IReportService>().GenerateReport(memories, path, fmt, settings, out _)) ? 3 : 0);
            }
        }

        readonly string _Dir = Directory.CreateTempSubdirectory().FullName;
        readonly IMemoriesService _Memories;
        readonly FolderShare _Share = new FolderShare();
        readonly MvxViewModelLoader _Loader;
        readonly MvxIoCProvider _IoC = new MvxIoCProvider();

        /// <summary>What Setup.InitializeFirstChance registers, in DependencyService and in the container.</summary>
        public ArchiveJobsTests()
        {
            JobsHarness.Start();
            MITEVEX.Lang.Core.LanguageManager.Instance.Init("en-US", new List<MITEVEX.Lang.Core.Language> { new MITEVEX.Lang.Core.Language(MITEVEX.Lang.Core.e_Languages.English) }, "");
            var ioc = _IoC;
            ISave saver = new SaveSelected(_Dir);
            IPrefService prefs = new PrefService();
            _Memories = new MemoriesService(new MemoriesRepository(saver), prefs);
            var services = new (Type, object)[]
            {
                (typeof(IUtilInfo), new UtilInfo()), (typeof(ISave), saver), (typeof(IUIDialog), Yes.Of<IUIDialog>()),
                (typeof(IShareService), _Share), (typeof(IPrefService), prefs), (typeof(IMessenger), new WeakReferenceMessenger()),
                (typeof(IMemoriesService), _Memories), (typeof(IMainThreadFinder), new MainThreadMvxFinder()),
                (typeof(IVComService), new VComService()), (typeof(IReportCreator), PDFReportCreatorW10.Instance),
                (typeof(IReportService), new ReportService()), (typeof(IAppLifecycle), Yes.Of<IAppLifecycle>()),
            };
            foreach (var (type, service) in services)
            {
                typeof(DependencyService).GetMethods().First(m => m.Name == "RegisterSingleton" && m.IsGenericMethod).MakeGenericMethod(type).Invoke(null, new[] { service });
                ioc.RegisterSingleton(type, service);
            }
            ioc.RegisterSingleton<ILoggerFactory>(new LoggerFactory());
            ioc.RegisterSingleton(typeof(IShellNavigationService), Yes.Of<IShellNavigationService>());
            ioc.RegisterSingleton(typeof(IUIService), Yes.Of<IUIService>());
            ioc.RegisterSingleton<IMvxMainThreadAsyncDispatcher>(new InlineDispatcher());
            Mvx.IoCProvider = ioc;
            _Loader = new MvxViewModelLoader(ioc);
        }

        /// <summary>As navigation does: the parameter travels as JSON under "extra" (MvxBridgeNavigationService).</summary>
        T Open<T>(object extra = null) where T : BaseContentViewModel
        {
            var bundle = extra == null ? null : new MvxBundle(new Dictionary<string, string> { { "extra", Newtonsoft.Json.JsonConvert.SerializeObject(extra) } });
            var vm = (T)_Loader.LoadViewModel(new MvxViewModelRequest(typeof(T), bundle, null), null);
            vm.ViewAppearing();
            return vm;
        }

        static async Task Until(Func<bool> done)
        {
            for (int i = 0; i < 400 && !done(); i++)
                await Task.Delay(25);
            Assert.True(done());
        }

        /// <summary>A K2 analysis with one sample, stored as a live analysis saves it.</summary>
        async Task<TabCustomer> Store(string name)
        {
            var rec = (K2Record)Record.FromEmpty(e_AnalyzerType.K2, 1);
            rec.Client = name;
            var sample = new K2Sample(new byte[EllaLio.Core.LibSessionManager.NODE_SIZE]) { Calculation = new K2Calculation(new byte[K2DataStructs.STRUCT_CALCULATION_LENGTH]) };
            sample.Number = 1;
            rec.Samples.Add(sample);
            var analysis = await _Memories.AddNewRecord(e_AnalyzerType.K2, "K2", 123, "", name, "", "", "", "", "", "", "", "", "", "", "", "", null, rec, null, null, null, false);
            analysis.RawDataConfig5 = new byte[Marshal.SizeOf<K2DataStructs.CONFIGURATION_5>()];
            analysis.RawDataFuels = new byte[256];
            analysis.RawDataSensors = new byte[204];
            analysis.AnalysesList = new[] { (byte)REPORT_LIST_ENUM.REPORT_LIST_Tflue };
            await _Memories.SaveCustomer(analysis);
            return analysis;
        }

        // 5. PC archive ----------------------------------------------------------------------------

        [Fact]
        public async Task Job05_ArchiveOrdersDeletesAndSharesOneAnalysisAsCsvAndXml()
        {
            await Store("Alpha");
            await Store("Beta");
            var vm = Open<AnalysisArchiveViewModel>();
            await Until(() => vm.Analyses.Count == 2 && !vm.Busy);

            vm.OrderCommand.Execute(((int)e_AnalysisArchiveOrder.NameAsc).ToString());
            Assert.Equal(new[] { "Alpha", "Beta" }, vm.Analyses.Select(a => a.Name));
            vm.OrderCommand.Execute(((int)e_AnalysisArchiveOrder.NameAsc).ToString());
            Assert.Equal(new[] { "Beta", "Alpha" }, vm.Analyses.Select(a => a.Name));

            var alpha = vm.Analyses.Single(a => a.Name == "Alpha");
            // PDF: PDFReportCreatorW10's fonts (AASW15_VM.Assets.OpenSans-*.ttf) are not in the first commit.
            vm.ShareCommandCSV.Execute(alpha);
            vm.ShareCommandXML.Execute(alpha);
            await Until(() => Directory.GetFiles(_Share.Dir).Length == 2 && !vm.Busy);
            Assert.Contains("Customer;;Alpha;", File.ReadAllText(Directory.GetFiles(_Share.Dir, "*.csv").Single()));
            Assert.Contains("Alpha", File.ReadAllText(Directory.GetFiles(_Share.Dir, "*.xml").Single()));

            await vm.DeleteCommand.ExecuteAsync(alpha);
            Assert.Equal("Beta", Assert.Single(vm.Analyses).Name);
            Assert.Equal("Beta", Assert.Single(await _Memories.GetAllMemories()).Name);
        }

        // 8. Edit a stored analysis and a sample -------------------------------------------------

        [Fact]
        public async Task Job08_EditAStoredAnalysisAndOneOfItsSamples()
        {
            var stored = await Store("Alpha");
            var edit = Open<AnalysisEditViewModel>(new AnalysisEditInfo(stored.Id, true, false, false));
            await edit.InitializeTask.Task;
            await Until(() => edit.SlotName == "Alpha" && edit.Samples.Count == 1);
            edit.SlotName = "Alpha 2";
            await edit.SaveCommand.ExecuteAsync(true);
            await Until(() => _Memories.GetMemoryAndSamples(stored.Id.Value).Result.Name == "Alpha 2");

            await edit.EditSampleCommand.ExecuteAsync(edit.Samples[0]);
            Assert.Equal(nameof(AnalysisEditSampleViewModel), Yes.LastNavigation[0]);
            var sample = Open<AnalysisEditSampleViewModel>(((IDictionary<string, object>)Yes.LastNavigation[1])["extra"]);
            await sample.InitializeTask.Task;
            sample.Notes = "flue pipe checked";
            await sample.SaveCommand.ExecuteAsync(true);
            Assert.Equal("flue pipe checked", (await _Memories.GetMemoryAndSamples(stored.Id.Value)).Samples.Single().Notes);
        }

        // 10. CSV import ---------------------------------------------------------------------------

        /// <summary>
        /// What CSVMappingView does: Chemist mode, the file loaded for preview, two mappings edited,
        /// the data checked (a full load on a worker thread), then Import.
        /// </summary>
        [Fact]
        public async Task Job10_CsvImportThroughTheMappingScreenFillsTheArchive()
        {
            string csv = Path.Combine(_Dir, "customers.csv");
            File.WriteAllText(csv, "Name;City\n\"Rossi\";Roma\nBianchi;Milano\n");
            var vm = Open<CSVMappingViewModel>();
            vm.FamilyChoose = (int)CSVMappingViewModel.e_CSVArchiveMode.Chemist;
            vm.LoadCSV(csv, ';', '"', true, "{}");
            new CsvExcelLoader(vm.CSVFileCompletePath, vm.CSVSeparator, vm.CSVTextQualifier, true, vm.CSVFirstRowHeader, vm.ProgressNotifier);
            // The bullets the mapping editor offers: the file's columns by the loader's names.
            string Field(string header) => vm.CSVTokenizerOpen + vm.CSVFieldsForBullets.Single(f => f.EndsWith(header)) + vm.CSVTokenizerClose;
            vm.Mappings.Single(m => m.DatabaseColumn == e_DatabaseMappableFields.ClientNameOrCompany).CSVColumn = Field("Name");
            vm.Mappings.Single(m => m.DatabaseColumn == e_DatabaseMappableFields.ClientAddress).CSVColumn = Field("City") + " centre";

            new CsvExcelLoader(vm.CSVFileCompletePath, vm.CSVSeparator, vm.CSVTextQualifier, false, vm.CSVFirstRowHeader, vm.ProgressNotifier);
            await Until(() => vm.ImportDataEnabled && !vm.Importing);
            await vm.ImportDataCommand.ExecuteAsync(null);

            var stored = (await _Memories.GetAllMemories()).OrderBy(c => c.Name).Select(c => c.Name + "/" + c.Address);
            Assert.Equal(new[] { "Bianchi/Milano centre", "Rossi/Roma centre" }, stored);
        }

        // 11. Database export, then import into an empty archive ----------------------------------

        [Fact]
        public async Task Job11_DatabaseExportedThenImportedIntoAnEmptyArchive()
        {
            // What App.RegisterSetup does first: the logger, whose folder receives the export.
            string logs = Directory.CreateTempSubdirectory().FullName;
            Logger.Init(new SeriloggerW10("AASW17", logs, "app.log", "app.logcom", LogEventLevel.Information, LogEventLevel.Information, Path.Combine(_Dir, AASW15.Functions.Constants.DB_FILE), false), false);
            await Store("Alpha");
            _IoC.RegisterSingleton<IBugReporterService>(new BugManager());
            var export = Open<ImportExportViewModel>();
            export.ExportDatabaseCommand.Execute(null);
            await Until(() => Directory.GetFiles(logs, "analyzer_*.zip").Length == 1 && !export.Busy);

            // The program on an empty archive.
            IMemoriesService empty = new MemoriesService(new MemoriesRepository(new SaveSelected(Directory.CreateTempSubdirectory().FullName)), new PrefService());
            DependencyService.RegisterSingleton(empty);
            _IoC.RegisterSingleton(empty);
            var import = Open<ImportExportViewModel>();
            import.ImportPathWin = Directory.GetFiles(logs, "analyzer_*.zip").Single();
            import.ImportDatabaseCommand.Execute(import.RestoreStrategy);
            await Until(() => !import.Busy && empty.GetAllMemories().Result.Count == 1);
            var restored = await empty.GetMemoryAndSamples(empty.GetAllMemories().Result.Single().Id.Value);
            Assert.Equal("Alpha", restored.Name);
            Assert.Single(restored.Samples);
        }
    }
}
