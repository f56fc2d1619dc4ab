/*
 * Exports the app database through a bug-reporter service, and imports customer records from a
 * backup file into the live store. Import opens the backup through its own temporary repository
 * and service pair. It reads every backup customer in id order, reloads each one with its children
 * and clears the child ids. It then checks the id against a snapshot of live customers and
 * inserts, skips, overwrites or duplicates each customer. Both commands hold Busy while they run
 * and clear it in finally blocks; once a backup path is known, import always ends by counting live
 * records and removing the temporary unzipped file.
 */
using EllaLio.Core.Data.Analyzer;
using EllaLio.Core.Data;
using AASW15.Functions;
using AASW15.Interfaces;
using AASW15.Models;
using AASW15.Repositories;
using AASW15.Services;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Platform;
using Microsoft.Maui.Storage;
using Microsoft.VisualBasic.FileIO;
using Newtonsoft.Json;
using MITEVEX.J1Comm;
using MITEVEX.Lang.Core;
using MITEVEX.Utility.Core;
using System;
using System.ComponentModel.Design;
using System.IO;
using System.Linq;
using System.Reflection.Metadata.Ecma335;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Extensions.Logging;
using AASW15.Models;

namespace AASW15.ViewModels
{
    /// <summary>
    /// Builds on BaseContentViewModel, which supplies logging, navigation, dialogs, preferences and
    /// the Busy flag; this class adds the live memories service as the import target and the bug
    /// reporter used for export.
    /// </summary>
    public class  ImportExportViewModel : BaseContentViewModel
    {


        private e_ImportStrategy _ImportStrategy;


        /// <summary>
        /// Live customer store: import compares backup ids against its list and writes every
        /// imported customer through it.
        /// </summary>
        private readonly IMemoriesService _MemoriesService;

        /// <summary>
        /// Export delegates to this service; when it is null the export command does nothing.
        /// </summary>
        private readonly IBugReporterService _BugReporter;


        /// <summary>
        /// Passes the shared services to the base class and keeps the memories service and the
        /// reporter given as bugReport for this class.
        /// </summary>
        public ImportExportViewModel(ILoggerFactory logP,
                                   IUtilInfo util, IMessenger messenger, IPrefService prefs, IUIService uiService, IUIDialog dialog,
                                   IShellNavigationService navigation,  IBugReporterService bugReporter, 
                                    IVComService vcomService, IMemoriesService memories, IBugReporterService bugReport) :
                    base( logP,  navigation, util,  messenger,  prefs, uiService, 
                         dialog, vcomService, true)
        {
      
            this._MemoriesService = memories;
            this._BugReporter = bugReport;
            this. _ImportStrategy = e_ImportStrategy.Duplicate;
        }

        /// <summary>
        /// Parameter value for the view to bind to the import command: a migration keeps both
        /// copies of a customer whose id clashes.
        /// </summary>
        public e_ImportStrategy MigrationStrategy => e_ImportStrategy.Duplicate;

        /// <summary>
        /// Parameter value for a restore, which replaces a live customer that has the same id once
        /// the user confirms.
        /// </summary>
        public e_ImportStrategy RestoreStrategy => e_ImportStrategy.Overwrite;



        /// <summary>
        /// Backup path used on platforms other than Android and iOS, where no file picker is shown;
        /// it must be set before the import command runs.
        /// </summary>
        public string ImportPathWin { get; set; }

        /// <summary>
        /// This picks which child collection is saved along with the customer. J1 customers
        /// carry Sites, while other families carry Samples directly.
        /// </summary>
        private Task SavingTask(TabCustomer cliente)
        {
            Task t;
           

                if (cliente.Family == e_AnalyzerType.J1)
                {
                    // The returned task is the save itself, and callers await it, so customers are
                    // written one at a time in id order.
                    t = _MemoriesService.SaveCustomer(cliente, cliente.Sites);
                    }
                else
                {
                    t = _MemoriesService.SaveCustomer(cliente, cliente.Samples);

                }

                return t;
          




        }



        public ICommand ExportDatabaseCommand
        {
            get
            {
                // Each get returns a new Command; the work is skipped while Busy is set, so a
                // second tap during an export does nothing.
                return new Command(async () =>
                {
                    bool rc = false;

                    try
                    {
                        // The telemetry event is recorded before the Busy check, so taps that are
                        // ignored are still counted.
                        AppCenterUtils.TrackEvent("ExportDB", null);

                        if (_BugReporter != null && !Busy)
                        {

                            try
                            {
                                IEVM_I("Generating db export...");
                                Busy = true;

                               
                                // rc only reports the service's success flag to the log, so a
                                // false result shows the user no message.
                                rc = await _BugReporter.ExportDb();

                                IEVM_I("export succeeded=" + rc);

                            }
                            catch (Exception ex)
                            {
                                IEVM_E("Db export error",ex);
                            }
                            finally
                            {
                                // Reset in finally so an export error does not leave the page
                                // stuck in the busy state.
                                Busy = false;

                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // The outer catch covers the telemetry call, which runs outside the inner
                        // try.
                        IEVM_E("Generic", ex);
                    }
                });
            }
        }

        public ICommand ImportDatabaseCommand
        {
            get
            {
                // The parameter chooses how clashing customer ids are handled; during a run it can
                // change to Duplicate if the user declines overwriting.
                return new Command<e_ImportStrategy>(async (strategy) =>
                {
                    var resPath = "";


                    // Mobile platforms ask the user for a file; a cancelled picker gives a null
                    // result, so resPath becomes null and nothing is imported.
                    if (DeviceInfo.Platform == DevicePlatform.Android || DeviceInfo.Platform == DevicePlatform.iOS)
                    {
                        var res = await FilePicker.Default.PickAsync();
                         resPath = res?.FullPath;
                    }
                    else
                        resPath = ImportPathWin;

                        if (resPath != null)
                            {


                        // Declared outside the try so the finally block can remove the temporary
                        // unzipped file even after an error.
                        IMemoriesRepository repoLocal = null;



                            CancellationToken cancelToken = new CancellationToken();



                            try
                            {
                                Busy = true;
                                OnPropertyChanged("Busy");

                        // The backup file gets its own SaveSelected-backed repository and service,
                        // separate from the live store, so every read in this pair comes from the
                        // backup.
                        ISave savesel = new SaveSelected(resPath);
                        repoLocal = new MemoriesRepository(savesel);
                        IMemoriesService memoriesLocal = new MemoriesService(repoLocal, _Prefs);

                        var backupRecon = await memoriesLocal.GetAllMemories();
                          

                            // The live list is read once before the loop, so customers inserted
                            // during this import are not in it when later backup entries are
                            // checked.
                            var clienti = await _MemoriesService.GetAllMemories();


                            // Makes the overwrite confirmation appear at most once per import,
                            // however many duplicates there are.
                            bool askedAboutOverwriting = false;

                                // Customers are processed in ascending backup id order; for
                                // example, backup ids 5, 2 and 9 are restored as 2, 5, 9.
                                foreach (var clienteRecon in backupRecon.OrderBy(c=>c.Id))
                                {
                                
                                // Reloads the full customer with its children from the backup; a
                                // null list entry asks for id 0.
                                var cliente = await memoriesLocal.GetMemoryAndSamples(clienteRecon?.Id ?? 0);

                                    // Tags each imported customer with the current time in
                                    // universal sortable format followed by the backup file name,
                                    // so one run's records can be told apart.
                                    cliente.ImportBatch= $"{System.DateTime.Now:u} {Path.GetFileName(resPath)}";
                                // A deferred query: any match means the backup customer's id
                                // already exists in the live snapshot.
                                var sarebbeDup = clienti.Where(c => c.Id == cliente.Id);


                                     if (cancelToken.IsCancellationRequested)
                                     {
                                         throw new TaskCanceledException();
                                     }


                                    // Child ids are cleared so that saving inserts new rows. If a
                                    // backup id were kept, it could match an unrelated row in the
                                    // live database and overwrite it. J1 customers keep a Site,
                                    // Intervention and Sample hierarchy, so every level is
                                    // cleared; the other families only hold a flat list of
                                    // samples.
                                    if (cliente.Family == e_AnalyzerType.J1)
                                    {
                                        foreach (var s in cliente.Sites)
                                        {
                                            s.Id = null;
                                            foreach (var i in s.Interventi)
                                            {
                                                i.Id = null;
                                                foreach (var sa in i.Samples)
                                                {
                                                    sa.Id = null;
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        foreach (var s in cliente.Samples)
                                        {
                                            s.Id = null;

                                        }
                                    }


                                // No live customer has this id, so the customer id is cleared too
                                // and the whole customer is inserted as new rows.
                                if (sarebbeDup.Count() == 0)
                                    {
                                            cliente.Id = null;
                                            await SavingTask(cliente);  //no dup, no brainer
                                    }
                                    else  //dup
                                    {

                                            //chiedo se vogliono sovrascrivere?
                                            if (!askedAboutOverwriting && strategy == e_ImportStrategy.Overwrite)
                                            {
                                                // Shown only for Overwrite. Declining switches this
                                                // duplicate and every later one to Duplicate,
                                                // because strategy is the lambda's own variable and
                                                // keeps the new value for the rest of the loop.
                                                if (!await _Dialog.PromptDisplayOnMainThread(new AlertMessage(LanguageManager.Instance[4228], 
                                                LanguageManager.Instance[357], 
                                                LanguageManager.Instance[355], 
                                                LanguageManager.Instance[356], false)))
                                                {
                                                    strategy = e_ImportStrategy.Duplicate;
                                                }

                                                askedAboutOverwriting = true;
                                            }


                                        // Skip leaves the live customer untouched and writes no
                                        // log line, because continue bypasses the log at the end
                                        // of the loop.
                                        if (strategy == e_ImportStrategy.Skip)
                                        {
                                            continue;
                                        }
                                        else  if (strategy == e_ImportStrategy.Overwrite) 
                                        {
                                            // Equals cliente.Id, since only matching ids reach
                                            // this branch; the fallback of 0 applies only if the
                                            // snapshot had no match.
                                            var oldID = clienti.Where(c => c.Id == cliente.Id).FirstOrDefault()?.Id ?? 0;

                                            // The live customer is loaded together with its
                                            // samples before it is passed for deletion.
                                            TabCustomer old = await _MemoriesService.GetMemoryAndSamples((uint)oldID);


                                            // The backup customer takes the live id, so after the
                                            // old record is deleted the replacement is saved under
                                            // the same id.
                                            cliente.Id = oldID;

                                            await _MemoriesService.DeleteCustomer(old);


                                            // Each site is pointed at the kept customer id before
                                            // the customer is saved.
                                            foreach (var s in cliente.Sites)
                                                {
                                                    s.Customer = (uint)oldID;
                                                }

                                            await SavingTask(cliente);


                                        }
                                        else if (strategy == e_ImportStrategy.Duplicate)
                                        {
                                            // Clearing the id makes the save insert a second
                                            // customer and leaves the live one as it was.
                                            cliente.Id = null;


                                            await SavingTask(cliente);

                                        }
                                        else if (strategy == e_ImportStrategy.Merge)    //Exact duplicate strike off, oppure tutto merge
                                        {
                                        // Merge adds backup children that have no counterpart in
                                        // the live customer. It matches sites by id, interventions
                                        // by date and samples by number and date, and it logs a
                                        // warning first.
                                        IEVM_W("Warning: Merge strategy discontinued; should not see me");


                                        var oldCustomer = await _MemoriesService.GetMemoryAndSamples((uint)(clienti.Where(c => c.Id == cliente.Id).FirstOrDefault()?.Id ?? 0));

                                            // When the live customer cannot be loaded there is
                                            // nothing to merge into, and the log line for this
                                            // entry is skipped.
                                            if (oldCustomer == null)
                                            {
                                                continue;
                                            }

                                            if (cliente.Family == e_AnalyzerType.J1)
                                            {
                                                cliente.Sites.ForEach(async s =>
                                                {
                                                    // A site with no live match is attached whole, with
                                                    // its interventions, and the rest of that site's
                                                    // handling is skipped.
                                                    if (oldCustomer?.Sites?.Where(c => c.Id == s.Id).Count() == 0)
                                                    {
                                                        s.Customer = oldCustomer.Id ?? 0;
                                                        oldCustomer.Sites.Add(s);

                                                        await _MemoriesService.SaveSito(s, s.Interventi);
                                                        return;
                                                    }

                                                    var oldSite = oldCustomer?.Sites?.Where(c => c.Id == s.Id).FirstOrDefault();

                                                    s.Interventi.ForEach(async i =>
                                                    {
                                                        // Interventions are matched on Date; an unmatched
                                                        // one is saved with its samples under the live site.
                                                        if (oldSite?.Interventi?.Where(c => c.Date == i.Date).Count() == 0)
                                                        {
                                                            i.Site = oldSite?.Id ?? 0;
                                                            oldSite?.Interventi?.Add(i);

                                                            await _MemoriesService.SaveIntervento(i, i.Samples);
                                                            return;
                                                        }

                                                        var oldIntervention = oldSite?.Interventi?.Where(c => c.Date == i.Date).FirstOrDefault();

                                                        i.Samples.ForEach(async sa =>
                                                        {
                                                            // A sample is added only when the live intervention
                                                            // has none with the same Number and Date; samples
                                                            // that match are left as they are.
                                                            if (oldIntervention?.Samples?.Where(c => c.Number == sa.Number && c.Date == sa.Date).Count() == 0)
                                                            {
                                                                sa.InterventoId = oldIntervention.Id ?? 0;
                                                                oldIntervention.Samples.Add(sa);

                                                                await _MemoriesService.SaveSample(sa);
                                                            }
                                                        });
                                                    });
                                                });
                                            }
                                            else
                                            {
                                                cliente.Samples.ForEach(async s =>
                                                {
                                                    // Other families match samples on Date alone; each
                                                    // new sample is attached and the whole live customer
                                                    // is saved again.
                                                    if (oldCustomer?.Samples?.Where(c => c.Date == s.Date).Count() == 0)
                                                    {
                                                        s.MemoryId = oldCustomer.Id;
                                                        oldCustomer?.Samples?.Add(s);

                                                        await _MemoriesService.SaveCustomer(oldCustomer);
                                                    }
                                                });
                                            }
                                        }
                                    }

                                // The id logged is whatever the chosen strategy left in cliente.Id
                                // at this point.
                                IEVM_I($"Backup recovery Cliente id:{cliente.Id} nome:{cliente.Name}");
                            }



                                // The summary count covers every customer in the backup, skipped
                                // ones included; after it, navigation moves to the archive page,
                                // which does not happen on error.
                                await _Dialog.PromptDisplayOnMainThread(new AlertMessage(LanguageManager.Instance[6263],
                                       string.Format( LanguageManager.Instance[358],backupRecon.Count), LanguageManager.Instance[6008], false));


                                await this._shellNavigationService.NavigateToAsync(typeof(AnalysisArchiveViewModel).Name);


                            }
                            catch (TaskCanceledException ex)
                            {
                                // Cancellation is caught before the general handler, so it gets
                                // its own toast.
                                IEVM_E($"Backup recovery: cancelled from " + resPath,ex);
                                PromptToast("Operation cancelled by user");
                            }
                            catch (Exception ex)
                            {
                                // Any other failure stops the loop at that customer; customers
                                // already saved before it stay in the live store because each save
                                // was awaited.
                                IEVM_E($"Backup recovery: error from " + resPath, ex);
                                PromptToast("Restore failed!");
                            }
                            finally
                            {

                            // Runs after success and after failure, logging how many live
                            // customers exist once the import ends.
                            var cc= await _MemoriesService.GetAllMemories();

                            IEVM_I($"Loaded {cc?.Count} records");
                            Busy = false;
                                OnPropertyChanged("Busy");

                            // repoLocal is null only when the error came before the repository was
                            // built.
                            if (repoLocal != null)
                                await repoLocal.CleanTempUnzippedFile();

                            }

                        }
                });
            }
        }

        private void IEVM_I(string message, [System.Runtime.CompilerServices.CallerMemberName] string caller = "ARCH_I")
        {
            // The compiler fills caller with the calling member's name, which prefixes the
            // message; this method's own name is passed as the log tag.
            Logger.I(caller + ": " + message, nameof(IEVM_I));
        }
        private void IEVM_W(string message, [System.Runtime.CompilerServices.CallerMemberName] string caller = "ARCH_W")
        {
            Logger.W(caller + ": " + message, nameof(IEVM_W));
        }

        private void IEVM_E(string message, Exception ex = null, [System.Runtime.CompilerServices.CallerMemberName] string caller = "ARCH_E")
        {
            // Errors join caller and message with a dot rather than a colon, and the exception is
            // passed through to the logger.
            Logger.E(caller + "." + message, ex, nameof(IEVM_E));
        }

    }

}
