/*
 * Runs two end-to-end tests against a J1 analyzer served over gRPC by J1AnalyzerServer from an
 * in-memory J1AnalyzerState, inside the program JobsHarness starts. Each test calls
 * JobsHarness.NewRun first, then builds its own SessionService and registers it as the shared
 * ISessionService, so the pages opened later run on it. It pairs the session with Bootstrap before
 * opening any view model. The first test follows a backup from pairing to the backups page and
 * back into the emptied analyzer. The second checks that edits saved on the J1 measure lists page
 * land in the analyzer's state. The finally blocks stop the session and end the run, so nothing
 * carries into the next test.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using AASW15.Functions;
using AASW15.Interfaces;
using AASW15.Services;
using AASW15.ViewModels;
using AASW17.Interfaces;
using CommunityToolkit.Mvvm.Messaging;
using Google.Protobuf;
using J1Analyzer;
using Microsoft.Maui.Controls;
using sw.j1grpc;
using Xunit;

namespace AASW17.Tests
{
    /// <summary>
    /// Backups list and restore, and the measure lists on a J1: a J1 analyzer (stand-in) paired
    /// over gRPC through 004's VComFactory, VComGrpc and JGrpcAnalyzerService, in the program
    /// JobsHarness starts.
    /// </summary>
    public class BackupJobsTests
    {
        /// <summary>
        /// Record text fields in the gRPC messages are ByteStrings, so the tests write them as
        /// UTF-8 here and read them back with ToStringUtf8.
        /// </summary>
        static ByteString Text(string s) => ByteString.CopyFromUtf8(s);

        /// <summary>A session on 004's links, the one the pages share once registered.</summary>
        static SessionService J1Session() => new SessionService(DependencyService.Get<IMessenger>(), DependencyService.Get<IMemoriesService>(), DependencyService.Get<IPrefService>(),
            DependencyService.Get<IUtilInfo>(), DependencyService.Get<IUIDialog>(), new VComService(), new VComFactory());

        /// <summary>
        /// The full pairing backs the analyzer's archive up into the backup folder; the backups page
        /// lists it (not another analyzer's backup there) and restores it into the emptied analyzer,
        /// each record under its new parent.
        /// </summary>
        [Fact]
        public async Task PairingBacksUpTheJ1AndTheBackupsPageRestoresIt()
        {
            // NewRun goes first: it ends what the previous test left and registers a fresh
            // archive, which J1Session below reads.
            JobsHarness.NewRun();
            // Builds one record per level, each child pointing at the id its parent got from
            // Create; the checks after the restore follow the same chain.
            var state = new J1AnalyzerState("20261213");
            var cliente = state.Clienti.Create(new Cliente { Ragionesociale = Text("Rossi spa") });
            var sito = state.Siti.Create(new Sito { ClienteId = cliente.ClienteId, Nomegeneratore = Text("Boiler 1") });
            var test = state.Interventi.Create(new Intervento { SitoId = sito.SitoId, Note = Text("Yearly check") });
            state.Analyses.Create(new Analysis { InterventoId = test.InterventoId, Numero = 1, Strct = ByteString.CopyFrom(1, 2, 3) });
            // An empty file whose name carries a different number after "J1_" sits in the backup
            // folder beside the real one, so the page must list only the paired analyzer's backup.
            string folder = Directory.CreateTempSubdirectory().FullName;
            File.WriteAllBytes(Path.Combine(folder, "J1_99999999_20260101_120000_4.zip"), new byte[0]);

            // PrefProvider.Instance is process-wide: both values are kept here and put back in
            // finally.
            var (enabled, path) = (PrefProvider.Instance.BackupEnabled, PrefProvider.Instance.BackupFullPath);
            var session = J1Session();
            await using var analyzer = new J1AnalyzerServer(state);
            await analyzer.StartAsync();
            try
            {
                // Set before Bootstrap because the backup is written during pairing.
                PrefProvider.Instance.BackupEnabled = true;
                PrefProvider.Instance.BackupFullPath = folder;
                DependencyService.RegisterSingleton<ISessionService>(session);

                Assert.Equal((true, true), await session.Bootstrap(AASW15.Models.Device.CreateFromScanInfo(J1AnalyzerServer.ADDRESS), false, false));
                // Two zips: the empty one seeded above plus exactly one written by pairing, named
                // after the string the state was built with.
                Assert.Equal(2, Directory.GetFiles(folder, "*.zip").Length);
                Assert.Single(Directory.GetFiles(folder, "J1_20261213_*.zip"));

                // The list fills asynchronously after the page opens; Until polls every 50 ms, up
                // to 600 times (30 s), before failing.
                var page = await JobsHarness.Open<BackupListViewModel>();
                await JobsHarness.Until(() => page.Backups.Count > 0, "backups listed");
                // Single proves the seeded file from the other analyzer is not listed.
                var backup = Assert.Single(page.Backups);
                Assert.Equal(1, backup.ElementsCount);

                // Emptying the archive makes the restored records the only ones, which the Single
                // checks below rely on.
                state.ClearArchive();
                page.BackupSelected = backup;
                page.RestoreItemCommand.Execute(null);
                // The command returns before the restore finishes, so the test waits until an
                // analysis exists, then checks every level.
                await JobsHarness.Until(() => state.Analyses.All().Count > 0, "backup restored");

                // Restored records get new ids, so each level is found by the new id of its
                // parent, not by the ids created above.
                var c = Assert.Single(state.Clienti.All());
                Assert.Equal("Rossi spa", c.Ragionesociale.ToStringUtf8());
                var s = Assert.Single(state.Siti.Where(x => x.ClienteId == c.ClienteId));
                Assert.Equal("Boiler 1", s.Nomegeneratore.ToStringUtf8());
                var i = Assert.Single(state.Interventi.Where(x => x.SitoId == s.SitoId));
                Assert.Equal("Yearly check", i.Note.ToStringUtf8());
                var a = Assert.Single(state.Analyses.Where(x => x.InterventoId == i.InterventoId));
                Assert.Equal(new byte[] { 1, 2, 3 }, a.Strct.ToByteArray());
            }
            finally
            {
                // Stops the session before End, then restores the preferences and deletes the
                // temporary folder even when an assert failed.
                session.Stop(nameof(BackupJobsTests), true);
                JobsHarness.End();
                PrefProvider.Instance.BackupEnabled = enabled;
                PrefProvider.Instance.BackupFullPath = path;
                Directory.Delete(folder, true);
            }
        }

        /// <summary>
        /// The measure lists screen of the paired J1: a measure and the report left out and the
        /// ticket header saved are what the J1 keeps.
        /// </summary>
        [Fact]
        public async Task J1MeasureAndReportListsAndTicketHeaderKeptByTheJ1()
        {
            JobsHarness.NewRun();
            var state = new J1AnalyzerState("20261213");
            var session = J1Session();
            await using var analyzer = new J1AnalyzerServer(state);
            await analyzer.StartAsync();
            try
            {
                DependencyService.RegisterSingleton<ISessionService>(session);
                Assert.Equal((true, true), await session.Bootstrap(AASW15.Models.Device.CreateFromScanInfo(J1AnalyzerServer.ADDRESS), false, false));
                // The explicit route opens the J1 page; without it Open would navigate by the bare
                // type name.
                var lists = await JobsHarness.Open<AASW15.ViewModels.WPF.MeasuresListViewModel>(route: "J1/MeasuresListViewModel");
                // Removes the second loaded measure and the first report, then sets the ticket
                // header; Save writes all three to the analyzer.
                lists.LoadedMeasureSelected = lists.LoadedMeasures[1];
                lists.DeleteCommand.Execute(null);
                lists.LoadedMeasureReportSelected = lists.LoadedMeasuresReport[0];
                lists.DeleteReportCommand.Execute(null);
                lists.ScontrinoFull = "Rossi spa";
                await lists.Save();

                // After the deletion, O2 is the only measure the analyzer state still has enabled.
                Assert.Equal(new[] { MeasureType.O2 }, state.Measures.List.Where(m => m.Enable).Select(m => m.Id));
                Assert.DoesNotContain(state.Reports.List, r => r.Enable);
                Assert.Equal("Rossi spa", state.Config.PrinterConfig.Header);
                // Dialog records every prompt, so an empty list means the save completed without
                // asking the user anything.
                Assert.Empty(JobsHarness.Dialog.Prompts);
            }
            finally
            {
                session.Stop(nameof(BackupJobsTests), true);
                JobsHarness.End();
            }
        }
    }
}
