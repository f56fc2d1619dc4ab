/*
 * Generates analyzer reports for a list of customer memories and then reveals the result on
 * Windows. ShareReportAsync builds file names from each memory, adding its site and intervention
 * only when there is exactly one of each. It asks the user for a destination through a WinForms
 * folder browser or a WPF save dialog, calls the resolved report service, and finally hands the
 * last report path to the resolved sharer. The integer result is 0 on success, 1 when a combined
 * report would mix analyzer families, 2 when the user cancels a dialog, 3 when a single output
 * file comes back without a path, and 256 for an unknown split strategy.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Runtime.CompilerServices;

using MITEVEX.Lang.Core;

using Microsoft.Win32;

using AASW15.Interfaces;
using AASW15.Models;
using AASW15.Report;
using AASW15.Services;

using ModelDevice = AASW15.Models.Device;
using EllaLio.Core.Data.Analyzer;
using EllaLio.Core.Report;
using MITEVEX.Utility.Core;

namespace AASW17.Interfaces
{
    public class ShareServiceW10 : IShareService
    {
        /// <summary>
        /// Resolved from the MAUI dependency service on every access rather than stored, so the
        /// registration only has to exist by the time a report is shared.
        /// </summary>
        private IReportService _ReportService => Microsoft.Maui.Controls.DependencyService.Resolve<IReportService>();

        private IShare _Sharer => Microsoft.Maui.Controls.DependencyService.Resolve<IShare>();

        public async Task<int> ShareReportAsync(List<TabCustomer> memories, AnalyzerReportType reportFormat, ReportSettings reportSettings)
        {
            string outputPath;
            // The extension is the enum name in lower case; only WORD is remapped, to docx, since
            // its name alone would give word.
            string _format = reportFormat.ToString().ToLowerInvariant();
            if (reportFormat == AnalyzerReportType.WORD)
                _format = "docx";

            string reportPath, error;
            // First() throws on an empty list, so callers must pass at least one memory; its
            // family is the reference for the mixed-family check in the combined case.
            e_AnalyzerType fam_mem1 = memories.First().Family;
            SHAREW_I($"Sharing {memories.Count} memories, first family {fam_mem1}, with split strategy {reportSettings.FileSplitStrategy}");
            string filename;
            switch (reportSettings.FileSplitStrategy)
            {
                case AnalyzerReportFileCreationType.ONE_REPORT_PER_MEMORY:
                    // Several memories go into one chosen folder with one file each, while a
                    // single memory gets a save dialog so the user can pick the exact file name.
                    if (memories.Count > 1)
                    {
                        string? folderName = OpenFolderBrowser();
                        if (string.IsNullOrEmpty(folderName))
                        {
                            SHAREW_E("User didn't select any folder");
                            return 2;
                        }
                        reportPath = string.Empty;
                        foreach (var mem in memories)
                        {
                            // A site or intervention reaches the file name only when it is the
                            // only one; otherwise null keeps the name at customer level, and a
                            // null site also makes the intervention test false.
                            TabSito site1 = mem.Sites.Count == 1 ? mem.Sites.First() : null;
                            TabIntervento inter1 = site1?.Interventi.Count == 1 ? site1.Interventi.First() : null;
                            filename = mem.ToFileName(site1, inter1);
                            outputPath = Path.Combine(folderName, filename + "." + _format);
                            // Each memory is generated as its own one-element list; reportPath
                            // keeps only the latest result, and that is the path shown at the end.
                            reportPath = _ReportService.GenerateReport(new List<TabCustomer>() { mem }, outputPath, reportFormat, reportSettings, out error);
                            if (string.IsNullOrEmpty(reportPath))
                            {
                                // A failed file is logged and the loop continues with the
                                // remaining memories instead of returning.
                                SHAREW_E("Null report on " + outputPath);
                            }

                        }
                    }
                    else
                    {
                        TabCustomer mem0 = memories.First();
                        TabSito site0 = mem0.Sites.Count == 1 ? mem0.Sites.First() : null;
                        TabIntervento inter0 = site0?.Interventi.Count == 1 ? site0.Interventi.First() : null;
                        filename = mem0.ToFileName(site0, inter0);
                        outputPath = OpenSaveFileDialog(filename, _format);
                        if (string.IsNullOrEmpty(outputPath))
                        {
                            SHAREW_E("User didn't select any file");
                            return 2;
                        }
                        reportPath = _ReportService.GenerateReport(new List<TabCustomer>() { memories.First() }, outputPath, reportFormat, reportSettings, out error);
                        if (string.IsNullOrEmpty(reportPath))
                        {
                            SHAREW_E("Null report on " + outputPath);
                            return 3;
                        }
                    }
                    break;
                case AnalyzerReportFileCreationType.ONE_REPORT_ALL_MEMORY:
                    // A combined report must hold a single analyzer family, so any memory
                    // differing from the first returns 1 before any dialog opens.
                    foreach (TabCustomer mem in memories)
                    {
                        if (mem.Family != fam_mem1)
                        {
                            SHAREW_E("Sharing different families, bye bye");
                            return 1;
                        }
                    }
                    if (memories.Count == 1)
                    {
                        TabCustomer mem0 = memories[0];
                        TabSito site0 = mem0.Sites.Count == 1 ? mem0.Sites[0] : null;
                        TabIntervento inter0 = site0?.Interventi.Count == 1 ? site0.Interventi.First() : null;
                        filename = mem0.ToFileName(site0, inter0);
                        outputPath = OpenSaveFileDialog(filename, _format);
                        if (string.IsNullOrEmpty(outputPath))
                        {
                            SHAREW_E("User didn't select any file");
                            return 2;
                        }
                    }
                    else
                    {
                        // The site-level name is used only if every memory has the first one's
                        // customer Id and, when the first has exactly one site, each other's first
                        // site has that Id. Example: three memories of customer 7 with site 4 give
                        // a site name; adding a memory of customer 8 gives the multi name.
                        bool tutti_same_site = true;
                        TabCustomer mem0 = memories[0];
                        TabSito site0 = mem0.Sites.Count == 1 ? mem0.Sites[0] : null;
                        for (int i = 1; i < memories.Count; i++) //sono sicuro che è >1
                        {
                            if (mem0.Id == memories[i].Id)
                            {
                                if (site0 == null)
                                    continue;
                                else if (site0.Id == memories[i].Sites.FirstOrDefault()?.Id)
                                    continue;
                            }
                            tutti_same_site = false;
                            break;
                        }
                        if (tutti_same_site)
                        {
                            // When the first memory has no single site, site0 is null here and the
                            // name stays at customer level.
                            filename = mem0.ToFileName(site0);
                        }
                        else
                        {
                            // Mixed selection: the first memory's customer name, a _Multi- suffix
                            // and a localized text from the language manager.
                            filename = mem0.ToFileName() + "_Multi-" + LanguageManager.Instance[229];
                        }
                        string? folderName = OpenFolderBrowser();
                        if (string.IsNullOrEmpty(folderName))
                        {
                            SHAREW_E("User didn't select any folder");
                            return 2;
                        }
                        outputPath = Path.Combine(folderName, filename + "." + _format);
                    }
                    // Every path that reaches this point has set outputPath, and all memories go
                    // into this one file.
                    reportPath = _ReportService.GenerateReport(memories, outputPath, reportFormat, reportSettings, out error);
                    if (string.IsNullOrEmpty(reportPath))
                    {
                        SHAREW_E("Null report on " + outputPath);
                        return 3;
                    }
                    break;
                default:
                    SHAREW_E($"Missing file split strategy {reportSettings.FileSplitStrategy}");
                    return 256;
            }
            // The per-memory loop can end with an empty path because its failures don't return, so
            // the sharer is called only with a real path.
            if (!string.IsNullOrWhiteSpace(reportPath))
                await _Sharer.Share(reportPath, null);
            return 0;
        }

        private string? OpenFolderBrowser()
        {
            // The using block disposes the dialog; only an OK result yields a path, and any other
            // close returns null, which the caller treats as a cancel.
            using (System.Windows.Forms.FolderBrowserDialog sfd = new System.Windows.Forms.FolderBrowserDialog() { })
            {
                System.Windows.Forms.DialogResult result = sfd.ShowDialog();
                if (result == System.Windows.Forms.DialogResult.OK)
                    return sfd.SelectedPath;
            }
            return null;
        }

        private string? OpenSaveFileDialog(string preselection, string ext)
        {
            // The filter has one entry labelled with the upper-case extension, e.g. docx gives
            // DOCX|*.docx, and the proposed name is passed through SafeFileName before the
            // extension is appended.
            SaveFileDialog saveFileDialog = new()
            {
                Filter = ext.ToUpperInvariant() + "|*." + ext,
                FileName = MITEVEX.Utility.Core.Utility.SafeFileName(preselection) + "." + ext
            };
            // The WPF dialog returns a nullable bool, so both false and null mean no file was
            // chosen.
            if (saveFileDialog.ShowDialog() == true)
                return saveFileDialog.FileName;
            return null;
        }

        /// <summary>
        /// CallerMemberName fills in the calling method, so entries read like ShareReportAsync:
        /// followed by the message.
        /// </summary>
        private void SHAREW_I(string message, [CallerMemberName] string caller = "SHAREW_I")
        {
            Logger.I(caller + ": " + message);
        }

        private void SHAREW_E(string message, [CallerMemberName] string caller = "SHAREW_I")
        {
            Logger.E(caller + ": " + message);
        }
    }
}
