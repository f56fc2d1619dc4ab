/*
 * Tests the services layer against real storage and settings: PrefService keeps values keyed by
 * marker types, MemoriesService writes and reads memories through MemoriesRepository in a
 * temporary folder, and ReportService writes a stored analysis out as CSV and XML. A static
 * constructor installs the platform layer before any test here runs. The report test also needs
 * the language manager and a DependencyService registration in place before the report is
 * generated.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using AASW15.Interfaces;
using AASW15.Repositories;
using AASW15.Services;
using Xunit;

namespace AASW17.Tests
{
    public class ServicesTests
    {
        /// <summary>
        /// A static constructor runs before this class is first used, so the install happens once,
        /// with JobsHarness.AppData as its folder, ahead of every test.
        /// </summary>
        static ServicesTests()
        {
            // The program's start installs MAUI's platform layer once; the tests do the same.
            MauiPlatform.WindowsPlatform.Install(JobsHarness.AppData);
        }

        /// <summary>
        /// These empty classes are only type arguments for Set and Get, so each one names a
        /// separate stored value.
        /// </summary>
        class PrefText { }
        class PrefFlag { }
        class PrefCount { }
        class PrefTicks { }
        class PrefBlank { }

        [Fact]
        public void PrefServiceStoresEachTypeAndSkipsBlankWhenAsked()
        {
            var prefs = new PrefService();
            prefs.Set<PrefText>("abc");
            prefs.Set<PrefFlag>(true);
            prefs.Set<PrefCount>(42);
            // 1L << 40 is 1099511627776, above the int range, so the long must come back without
            // being cut down.
            prefs.Set<PrefTicks>(1L << 40);
            prefs.Set<PrefBlank>("  ");

            // The argument to Get is the fallback; here a stored value exists, so it is returned
            // instead.
            Assert.Equal("abc", prefs.Get<PrefText>("x"));
            Assert.True(prefs.Get<PrefFlag>(false));
            Assert.Equal(42, prefs.Get<PrefCount>(0));
            Assert.Equal(1L << 40, prefs.Get<PrefTicks>(0L));
            // By default a whitespace-only string is returned as stored; with allowEmptyValue
            // false the fallback "def" is returned instead.
            Assert.Equal("  ", prefs.Get<PrefBlank>("def"));
            Assert.Equal("def", prefs.Get<PrefBlank>("def", allowEmptyValue: false));
            // Storing a double throws NotImplementedException.
            Assert.Throws<NotImplementedException>(() => prefs.Set<PrefText>(1.5));
        }

        /// <summary>
        /// The database path and the log directory both point at the test's folder, and
        /// ShareablePath returns that same path.
        /// </summary>
        class TempSave : ISave
        {
            public TempSave(string dir) { DatabasePath = dir; LogDirectory = dir; }
            public string DatabasePath { get; }
            public string LogDirectory { get; }
            public string ShareablePath() => DatabasePath;
        }

        [Fact]
        public async Task MemoriesServiceSavesReadsAndDeletesInSqlite()
        {
            // A new temporary subdirectory per test keeps data from other runs out.
            var dir = Directory.CreateTempSubdirectory().FullName;
            var memories = new MemoriesService(new MemoriesRepository(new TempSave(dir)), new PrefService());

            var first = await memories.AddNewMemoryQR("{\"FW\":\"1.08\"}", name: "Alpha");
            var second = await memories.AddNewMemoryQR("{\"FW\":\"2.00\"}", name: "Beta");

            // A second repository on the same folder reads what the first wrote.
            var reread = new MemoriesService(new MemoriesRepository(new TempSave(dir)), new PrefService());
            // Sorting by Id before comparing means the test expects Ids to follow insertion order,
            // so Alpha comes before Beta.
            Assert.Equal(new[] { "Alpha", "Beta" }, (await reread.GetAllMemories()).OrderBy(c => c.Id).Select(c => c.Name));
            var back = await reread.GetMemoryAndSamples(second.Id.Value);
            // The single sample keeps the raw QR text exactly as it was passed in.
            Assert.Equal("{\"FW\":\"2.00\"}", Assert.Single(back.Samples).QrRaw);
            Assert.True(back.HasQrSample);

            // After the delete, only the first memory is left.
            await reread.DeleteCustomer(back);
            Assert.Equal(first.Id, Assert.Single(await reread.GetAllMemories()).Id);
        }

        /// <summary>
        /// Fixed values describing a Windows desktop, which ReportSettings is given.
        /// </summary>
        class DesktopInfo : IUtilInfo
        {
            public string GetVersionNumber() => "1.0";
            public string GetBuildNumber() => "1";
            public int NavigationBarHeight => 0;
            public e_RuntimePlatform RuntimePlatform => e_RuntimePlatform.Windows;
            public string RuntimePlatformVersion => "10";
            public bool Windows7TLSBug => false;
        }

        [Fact]
        public async Task ReportServiceWritesCsvAndXmlOfAStoredAnalysis()
        {
            MITEVEX.Lang.Core.LanguageManager.Instance.Init("en-US", new System.Collections.Generic.List<MITEVEX.Lang.Core.Language> { new MITEVEX.Lang.Core.Language(MITEVEX.Lang.Core.e_Languages.English) }, "");
            // Puts a PrefService into MAUI's DependencyService, so that any lookup of IPrefService
            // through it finds an instance.
            Microsoft.Maui.Controls.DependencyService.RegisterSingleton<IPrefService>(new PrefService());
            var dir = Directory.CreateTempSubdirectory().FullName;
            var memories = new MemoriesService(new MemoriesRepository(new TempSave(dir)), new PrefService());
            var stored = await memories.AddNewMemoryQR("{\"FW\":\"1.08\",\"CO\":\"12\"}", name: "Alpha");
            var analysis = await memories.GetMemoryAndSamples(stored.Id.Value);
            var settings = AASW15.Functions.PrefProvider.Instance.ReportSettings(new DesktopInfo());

            var reports = new ReportService();
            // GenerateReport returns the path of the written file, which is read back below, and
            // gives the MIME type through the out argument.
            string csv = reports.GenerateReport(new() { analysis }, Path.Combine(dir, "report.csv"), EllaLio.Core.Report.AnalyzerReportType.CSV, settings, out string csvMime);
            string xml = reports.GenerateReport(new() { analysis }, Path.Combine(dir, "report.xml"), EllaLio.Core.Report.AnalyzerReportType.XML, settings, out string xmlMime);

            Assert.Equal("text/csv", csvMime);
            // The CSV must carry the firmware value from the QR text, and the XML must carry the
            // memory's name.
            Assert.Contains("1.08", File.ReadAllText(csv));
            Assert.Equal("application/xml", xmlMime);
            Assert.Contains("Alpha", File.ReadAllText(xml));
        }
}
}
