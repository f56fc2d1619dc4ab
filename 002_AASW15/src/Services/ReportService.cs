/*
 * Turns a list of memories into one report file in the chosen format: PDF, CSV, XML or AdE. Each
 * memory is first turned into ReportData entries. QR memories, J1 memories and the other families
 * each have their own generation call. The whole list is then exported in one call, either as QR
 * data or as normal data. When the export yields several files, they are packed into one zip and
 * the loose files are deleted.
 */
using EllaLio.Core.Report;
using AASW15.Functions;
using AASW15.Models;
using AASW15.Report;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace AASW15.Services
{
    public class ReportService : IReportService
    {
        /// <summary>
        /// Resolved from the DependencyService on every access instead of being cached.
        /// </summary>
        private IReportCreator _PdfReportCreator
        {
            get
            {
                return Microsoft.Maui.Controls.DependencyService.Get<IReportCreator>();
            }
        }

        /// <summary>
        /// Returns the path of the written file, or null when there is no data or no file. mime is
        /// set from the format, or to application/zip when files were zipped.
        /// </summary>
        public string GenerateReport(List<TabCustomer> memories, string completePath, AnalyzerReportType reportFormat, ReportSettings reportSettings, out string mime)
        {
            IReportCreator repCreator = null;
            switch (reportFormat)
            {
                case AnalyzerReportType.PDF:
                    repCreator = _PdfReportCreator;
                    mime = "application/pdf";
                    break;
                case AnalyzerReportType.CSV:
                    repCreator = CSVReportCreator.Instance;
                    mime = "text/csv";
                    break;
                case AnalyzerReportType.XML:
                    repCreator = XMLReportCreator.Instance;
                    mime = "application/xml";
                    break;
                case AnalyzerReportType.AdE:
                    repCreator = new AdEReportCreator(Constants.AdeTemplateGenerate);
                    mime = "application/vnd.openxmlformats-officedocument.wordprocessingml.document";
                    break;
                default:
                    throw new Exception("Unkonwn format " + reportFormat.ToString());
            }
            var list = new List<ReportData>();
            var serv = Microsoft.Maui.Controls.DependencyService.Get<ISessionService>();
            // The print measure list is applied only when the setting is on and the session
            // service reports a paired device.
            bool usePrintList = reportSettings.UsePrintMeasureList && (serv?.IsPaired ?? false);
            foreach (var m in memories)
            {
                // QR memories use the QR report manager and skip the family branches below.
                if (m.HasQrSample)
                {
                    using (var rman = ReportManager.QrFactory(PrefProvider.Instance.DealerLastRemember))
                    {
                        // QR PRINT HANDLER
                        list.AddRange(m.PrintGenerationChemist(rman, usePrintList ? serv?.AnaSrv?.ReportsListSelected : null));
                    }
                    continue;
                }

                // Ka case
                if (m.Family == EllaLio.Core.Data.Analyzer.e_AnalyzerType.J1)
                {
                    // Only the first site, its first intervento and that intervento's samples feed
                    // the J1 report.
                    list.AddRange(m.PrintGenerationJ1(
                            m.Sites.First(),
                        m.Sites.First().Interventi.First(),
                        m.Sites.First().Interventi.First().Samples,
                        usePrintList ? serv?.AnaSrv?.J1ReportsListSelected : null
                        )
                    );
                }
                else
                {
                    using (var rman = ReportManager.Factory(m.Family, PrefProvider.Instance.DealerLastRemember))
                    {
                        list.AddRange(m.PrintGenerationChemist(rman, usePrintList ? serv?.AnaSrv?.ReportsListSelected : null));
                    }
                }
            }
            List<string> pathResults = null;
            // If any entry is a QR entry, the whole list is exported through ExportDataQr.
            if (list.Count(r => r.Qr) > 0)
            {
                // QR PRINT HANDLER
                using (ReportManager rman = ReportManager.QrFactory(PrefProvider.Instance.DealerLastRemember))
                {
                    if (list?.Count > 0)
                        pathResults = repCreator.ExportDataQr(list, completePath, reportSettings, CSV_REPORT_TYPE_FORMAT.Automatic);
                    else
                        return null;
                }
                // Several result files are packed into a zip next to completePath. For example,
                // out/report.pdf becomes out/report.zip. An existing zip is replaced, and each
                // packed file is then deleted.
                if (pathResults?.Count > 1)
                {
                    var zipFile = Path.ChangeExtension(completePath, "zip");
                    if (File.Exists(zipFile))
                        File.Delete(zipFile);
                    using (var zip = ZipFile.Open(zipFile, ZipArchiveMode.Create))
                    {
                        foreach (var res in pathResults)
                        {
                            zip.CreateEntryFromFile(res, Path.GetFileName(res), CompressionLevel.Optimal);
                        }
                    }
                    foreach (var res in pathResults)
                    {
                        if (File.Exists(res))
                            File.Delete(res);
                    }
                    // The mime is set to application/zip for the zip, whatever format was chosen.
                    mime = "application/zip";
                    return zipFile;
                }
                else if (pathResults?.Count == 0)
                {
                    return null;
                }
                else
                {
                    return pathResults[0];
                }
            }
            else
            {
                // Non-QR path: same steps as above, with ExportData. An empty list returns null
                // before any export.
                if (list?.Count > 0)
                    pathResults = repCreator.ExportData(list, completePath, reportSettings, CSV_REPORT_TYPE_FORMAT.Automatic);
                else
                    return null;
                if (pathResults?.Count > 1)
                {
                    var zipFile = Path.ChangeExtension(completePath, "zip");
                    if (File.Exists(zipFile))
                        File.Delete(zipFile);
                    using (var zip = ZipFile.Open(zipFile, ZipArchiveMode.Create))
                    {
                        foreach (var res in pathResults)
                        {
                            zip.CreateEntryFromFile(res, Path.GetFileName(res), CompressionLevel.Optimal);
                        }
                    }
                    foreach (var res in pathResults)
                    {
                        if (File.Exists(res))
                            File.Delete(res);
                    }
                    // As in the QR branch, a zipped result always reports application/zip.
                    mime = "application/zip";
                    return zipFile;
                }
                else if (pathResults?.Count == 0)
                {
                    return null;
                }
                else
                {
                    return pathResults[0];
                }
            }
        }
    }
}
