/*
 * Turns a list of ReportData records into PDF files with MigraDocCore and PdfSharpCore, and
 * returns the paths it saved. ExportData first rewrites every cell of each record's data matrix
 * and plant measure matrices in place through ReportStringsManager.ReduceFontWindows. It then
 * either merges all records into one document or writes one file per record. CreateDocument gives
 * each record its own section: a banner and company header, a page-number footer, the analyzer and
 * plant header tables, sample tables in groups of four columns per page, and plant measure tables.
 * The font resolver and image source are installed only when Instance is first read, so creating
 * the class directly skips that setup. Errors are logged and not rethrown, so callers see failures
 * only as missing paths.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using EllaLio.Core.Report;
using AASW15.Interfaces;
using PdfSharpCore.Fonts;
using MITEVEX.Lang.Core;
using MITEVEX.Utility.Core;

namespace AASW17.Interfaces
{
    /// <summary>
    /// Implements IReportCreator for PDF output. It holds no per-export state, so each call builds
    /// its documents only from its arguments.
    /// </summary>
    public class PDFReportCreatorW10 : IReportCreator
    {
        /// <summary>
        /// Filled lazily by the first read of Instance and reused afterwards.
        /// </summary>
        private static PDFReportCreatorW10 instance = null;


        /// <summary>
        /// The first access creates the instance and, in the same step, sets PdfSharpCore's global
        /// font resolver to a FontProvider. Later accesses return the same object without touching
        /// the global settings again.
        /// </summary>
        public static PDFReportCreatorW10 Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new PDFReportCreatorW10();
                    // GlobalFontSettings is process-wide, so this resolver serves every
                    // PdfSharpCore document rendered in the process, not only these reports.
                    PdfSharpCore.Fonts.GlobalFontSettings.FontResolver = new FontProvider();
                    // MigraDocCore reads image files (the report banner) through this image source.
                    if (MigraDocCore.DocumentObjectModel.MigraDoc.DocumentObjectModel.Shapes.ImageSource.ImageSourceImpl == null)
                        MigraDocCore.DocumentObjectModel.MigraDoc.DocumentObjectModel.Shapes.ImageSource.ImageSourceImpl = new PdfSharpCore.Utils.ImageSharpImageSource<SixLabors.ImageSharp.PixelFormats.Rgba32>();
                }

                return instance;
            }
        }

        /// <summary>
        /// Number of sample columns shown per table in addData. getPages divides the sample column
        /// count by it, so 10 sample columns give 3 pages.
        /// </summary>
        private static int SAMPLES_PER_PAGE = 4;
        /// <summary>
        /// Six table columns hold three label/value pairs per row in both header tables of
        /// addDataHeader. At 87 pt each, they span 522 pt.
        /// </summary>
        private static int HEADER_DATA_COLUMNS = 6;
        /// <summary>
        /// Run length of characters after which insertSoftHyphen adds a space, so long words can
        /// wrap inside the narrow table cells.
        /// </summary>
        private static int STRING_HYPHEN = 12;

        /// <summary>
        /// Returns the full paths of the PDFs that were saved. The list is empty when toExport is
        /// null, the path is blank, or the merge path throws. csvMode does not affect the output.
        /// </summary>
        public List<string> ExportData(List<ReportData> toExport, string fullFilePath, ReportSettings settings, CSV_REPORT_TYPE_FORMAT csvMode)
        {
            List<string> ret = new List<string>();

            if(toExport != null && !string.IsNullOrWhiteSpace(fullFilePath))
            {
                //Try to remove non windows chars
                try
                {
                    // Times only the character reduction below, for the debug log line.
                    var sw = Stopwatch.StartNew();

                    // The reduction writes back into the caller's arrays, so the ReportData
                    // objects stay changed after the call. A record with a null DataMatrix or
                    // PlantMeasures throws here, and the outer catch then ends the export before
                    // any file is written.
                    foreach (var rec in toExport)
                    {
                        for (var ri = 0; ri < rec.DataMatrix.GetLength(0); ri++)
                        {
                            for (var ci = 0; ci < rec.DataMatrix.GetLength(1); ci++)
                                rec.DataMatrix[ri, ci] = ReportStringsManager.ReduceFontWindows(rec.DataMatrix[ri, ci]);
                        }

                        foreach (var dataPoint in rec.PlantMeasures)
                        {
                            for (var ri = 0; ri < dataPoint.GetLength(0); ri++)
                            {
                                for (var ci = 0; ci < dataPoint.GetLength(1); ci++)
                                    dataPoint[ri, ci] = ReportStringsManager.ReduceFontWindows(dataPoint[ri, ci]);
                            }
                        }
                    }

                    sw.Stop();
                    Logger.D($"Reduced font in {sw.ElapsedMilliseconds:f0}ms for {fullFilePath}", "PDF.W10");


                    // FILE_MERGE_RECORDS gives one file for all records. Any other strategy gives
                    // one file per record.
                    if (settings.FileSplitStrategy == AnalyzerReportFileCreationType.FILE_MERGE_RECORDS)
                        mergeAnalyzerRecords(toExport, fullFilePath, settings, ref ret);
                    else
                        separateAnalyzerRecords(toExport, fullFilePath, settings, ref ret);
                }
                catch (Exception ex) { Logger.E("PDFREport", ex, "ExportData"); }
            }

            // In the per-record strategy, this can hold fewer paths than there were records,
            // because failed records are skipped.
            return ret;
        }

        public List<string> ExportDataQr(List<ReportData> toExport, string fullFilePath, ReportSettings settings, CSV_REPORT_TYPE_FORMAT csvMode)
        {
            return new List<string>();
        }

        #region private methods
        /// <summary>
        /// Builds one Document with one section per record and saves it once, so paths gains at
        /// most one entry. Any exception from rendering or saving propagates to ExportData's catch.
        /// </summary>
        private void mergeAnalyzerRecords(List<ReportData> toExport, string pdf, ReportSettings settings, ref List<string> paths)
        {
            RC_XMLW_I($"Exporting {toExport?.Count} reportDatas to export on path:'{pdf}'", "mergeAnalyzerRecords");

            if(toExport == null || toExport.Count == 0 ||
               string.IsNullOrEmpty(pdf))
            {
                RC_XMLW_E($"Error exporting {toExport?.Count} reportDatas to export on path:'{pdf}'", "mergeAnalyzerRecords");
                return;
            }

            // With timestamps on, the file name is prefixed with yyyyMMdd_HHmmss and an
            // underscore. A single record uses its own RecDate. Several records have no single
            // date, so the current local time is used instead.
            if (settings.ReportAnalyzerTimestamp)
            {
                if(toExport.Count == 1)
                {
                    pdf = Path.Combine(Path.GetDirectoryName(pdf),
                                             $"{toExport[0].RecDate.ToString("yyyyMMdd_HHmmss")}_{Path.GetFileName(pdf)}");
                }
                else
                {
                    pdf = Path.Combine(Path.GetDirectoryName(pdf),
                                             $"{DateTime.Now.ToString("yyyyMMdd_HHmmss")}_{Path.GetFileName(pdf)}");
                }
            }

            RC_XMLW_I($"Ready to export {toExport?.Count} reportDatas to export on path:'{pdf}'", "mergeAnalyzerRecords");

            // The old file is deleted before rendering starts. If rendering then fails, no file is
            // left at that path.
            if (File.Exists(pdf))
            {
                RC_XMLW_E($"File exists, deleting for {toExport?.Count} reportDatas to export on path:'{pdf}'", "mergeAnalyzerRecords");
                File.Delete(pdf);
            }

            var document = new MigraDocCore.DocumentObjectModel.Document();
            // CreateDocument appends a new section each time, so record order in toExport is page
            // order in the merged PDF.
            for (var i = 0; i < toExport.Count; i++)
            {
                CreateDocument(document, toExport[i], settings);
            }
            // Set after all sections are built and before rendering, so the whole document is
            // rendered with CMYK colours.
            document.UseCmykColor = true;
            // The true argument selects Unicode text encoding in the renderer, which the reduced
            // strings are written with.
            var printer = new MigraDocCore.Rendering.PdfDocumentRenderer(true)
            {
                Document = document
            };
            printer.RenderDocument();
            printer.PdfDocument.Save(pdf);
            paths.Add(pdf);
        }

        /// <summary>
        /// Writes one PDF per record. A failure in one record is logged and the loop moves on to
        /// the next, so earlier and later files are still produced.
        /// </summary>
        private void separateAnalyzerRecords(List<ReportData> toExport, string pdf, ReportSettings settings, ref List<string> paths)
        {
            RC_XMLW_I($"Exporting {toExport?.Count} reportDatas to export on path:'{pdf}'", "separateAnalyzerRecords");
            if (toExport == null || toExport.Count == 0 ||
               string.IsNullOrEmpty(pdf))
            {
                RC_XMLW_E($"Error exporting {toExport?.Count} reportDatas to export on path:'{pdf}'", "separateAnalyzerRecords");
                return;
            }

            // Keeps the caller's path when there is a single record and timestamps are off. In
            // every other case it is rebuilt inside the loop.
            var sPdf = pdf;
            foreach (var reportDataToExport in toExport)
            {
                try
                {
                    // Counts the columns after the unit column. With MU_COLUMN_INDEX = k, a matrix
                    // of k + 2 columns gives 1, meaning exactly one value column.
                    var serialFieldIndex = reportDataToExport.DataMatrix.GetLength(1) - (ReportData.MU_COLUMN_INDEX + 1);
                    var serialNumber = "";

                    // For several records without timestamps, the name becomes base + "_" +
                    // Recnumber, plus "_" + serial for single-column IsAde records, plus ".pdf".
                    // For example, "report.pdf", record 7, serial S1 gives "report_7_S1.pdf".
                    // Records that map to the same name overwrite each other: the later one
                    // deletes the earlier file, and the path is listed twice.
                    if (toExport.Count > 1 && !settings.ReportAnalyzerTimestamp)
                    {
                        // The serial comes from the data number row of the first value column, and
                        // only for IsAde records with a single value column.
                        if (reportDataToExport.IsAde && serialFieldIndex == 1) //One serial number only
                            serialNumber = "_" + reportDataToExport.DataMatrix[ReportData.DATA_NUMBER_ROW_INDEX, ReportData.MU_COLUMN_INDEX + 1];

                        sPdf = Path.Combine(Path.GetDirectoryName(pdf),
                                             Path.GetFileNameWithoutExtension(pdf) + "_" + reportDataToExport.Recnumber.ToString() + serialNumber + ".pdf");
                    }
                    else if (settings.ReportAnalyzerTimestamp)
                    {
                        if (reportDataToExport.IsAde && serialFieldIndex == 1) //One serial number only
                            serialNumber = reportDataToExport.DataMatrix[ReportData.DATA_NUMBER_ROW_INDEX, ReportData.MU_COLUMN_INDEX + 1] + "_";

                        sPdf = Path.Combine(Path.GetDirectoryName(pdf),
                                             $"{reportDataToExport.RecDate.ToString("yyyyMMdd_HHmmss")}_" + serialNumber + Path.GetFileName(pdf));
                    }

                    if (File.Exists(sPdf))
                        File.Delete(sPdf);

                    // Each record gets a fresh Document, so its page numbering and total page
                    // count in the footer cover only that record.
                    var document = new MigraDocCore.DocumentObjectModel.Document();
                    CreateDocument(document, reportDataToExport, settings);
                    document.UseCmykColor = true;
                    var printer = new MigraDocCore.Rendering.PdfDocumentRenderer(true)
                    {
                        Document = document
                    };
                    printer.RenderDocument();

                    printer.PdfDocument.Save(sPdf);

                    paths.Add(sPdf);
                }
                catch (Exception ex) { RC_XMLW_E($"Generic skipping  {toExport?.Count} reportDatas to export on path:'{pdf}': {ex}", "separateAnalyzerRecords"); }
            }
        }

        /// <summary>
        /// Appends one section for rd to doc. It does nothing when doc, rd, HeaderMatrix or
        /// DataMatrix is null. Every helper it calls writes into document.LastSection, so the
        /// section must be added before they run.
        /// </summary>
        private void CreateDocument(MigraDocCore.DocumentObjectModel.Document doc, ReportData rd, ReportSettings settings)
        {
            if (doc != null && rd != null && rd.HeaderMatrix != null && rd.DataMatrix != null)
            {
                // Zero pages means no export option is on. One or more pages means at least one
                // option is on, and the count is the number of four-column sample tables.
                var pages = getPages(rd.DataMatrix.GetLength(1), settings);

                var section = doc.AddSection();
                // The 90 pt top margin leaves room for the banner, which addHeader places 65 pt
                // above the margin.
                section.PageSetup.TopMargin = MigraDocCore.DocumentObjectModel.Unit.FromPoint(90);
                section.PageSetup.LeftMargin = MigraDocCore.DocumentObjectModel.Unit.FromPoint(40);
                section.PageSetup.RightMargin = MigraDocCore.DocumentObjectModel.Unit.FromPoint(40);
                addHeader(section, settings);
                addPageNumber(doc, section);

                // With every export option off, addDataHeader adds no tables. The section then
                // holds only its header and footer.
                if (pages == 0)
                {
                    addDataHeader(doc, rd.HeaderMatrix, settings);
                }
                else
                {
                    addDataHeader(doc, rd.HeaderMatrix, settings);
                    
                    // Each page index draws the next four sample columns. The break is added only
                    // between pages, so no empty page follows the last sample table.
                    for (int i = 0; i < pages; i++)
                    {
                        addData(doc, rd, i, settings);
                        if(i < pages - 1)
                            section.AddPageBreak();
                    }

                    // Plant measures come after all sample pages. addPlantMeasures adds its own
                    // page break when samples are exported.
                    addPlantMeasures(doc, rd.PlantMeasures, settings, rd.IsoCodeComplete);
                }
            }
        }

        /// <summary>
        /// Places the banner in the primary header and, if enabled, the company lines. Any
        /// exception is logged and ends the method, so if reading the banner throws, the company
        /// lines are not added.
        /// </summary>
        private void addHeader(MigraDocCore.DocumentObjectModel.Section section, ReportSettings settings)
        {
            try
            {
                // logo resource picture

                var imageResource = section.Headers.Primary.AddImage(MigraDocCore.DocumentObjectModel.MigraDoc.DocumentObjectModel.Shapes.ImageSource.FromFile(settings.BannerFilePath));
                imageResource.LockAspectRatio = true;
                imageResource.Left = MigraDocCore.DocumentObjectModel.Unit.FromPoint(-5);
                imageResource.RelativeHorizontal = MigraDocCore.DocumentObjectModel.Shapes.RelativeHorizontal.Margin;
                imageResource.RelativeVertical = MigraDocCore.DocumentObjectModel.Shapes.RelativeVertical.Margin;
                imageResource.Top = MigraDocCore.DocumentObjectModel.Unit.FromPoint(-65);

                // The file is opened a second time only to read its pixel size. Those pixel counts
                // are later assigned as point sizes.
                using (var image = System.Drawing.Image.FromFile(settings.BannerFilePath))
                {
                    int originalWidth = image.Width;
                    int originalHeight = image.Height;

                    // Cap on the banner height. A taller image is scaled down with its ratio kept:
                    // 400x100 gives ratio 4, so 50 high and 200 wide.
                    int imageHeight = 50; //Ok

                    if (originalHeight > imageHeight)
                    {
                        float originalRatio = (float)originalWidth / originalHeight;
                        Logger.I($"PdfService.GetReportHeader: ratio={originalRatio}. Resizing height {originalHeight}-->{imageHeight} and width {originalWidth}-->{(int)(originalHeight * originalRatio)}", "addHeader");
                        originalHeight = imageHeight;
                        originalWidth = (int)(originalHeight * originalRatio);
                    }

                    // 185 mm is about 524 pt. A wider banner is capped to that width with the
                    // ratio kept: 1200x50 gives ratio 24, so 524 wide and 21 high after
                    // truncation.
                    int a4WidthPoint = (int)MigraDocCore.DocumentObjectModel.Unit.FromMillimeter(185).Point;
                    if (originalWidth > a4WidthPoint)
                    {
                        float originalRatio = (float)originalWidth / originalHeight;
                        Logger.I($"PdfService.GetReportHeader: ratio={originalRatio}. Resizing width {originalWidth}-->{a4WidthPoint} and height {originalHeight}-->{(int)(originalWidth / originalRatio)}", "addHeader");
                        originalWidth = a4WidthPoint;
                        originalHeight = (int)(originalWidth / originalRatio);
                    }
                    Logger.I($"PdfService.GetReportHeader: new logo img={originalWidth}x{originalHeight}", "addHeader");

                    // The ints convert to point units, so one image pixel becomes one point on the
                    // page.
                    imageResource.Height = originalHeight;
                    imageResource.Width = originalWidth;
                }

                if (settings.PrintCompanyData)
                {
                    // The 351 pt left indent puts the 8 pt company block at the right side of the
                    // header. The -10 space before on the first line pulls the block up beside the
                    // banner.
                    var label_paragraph = section.Headers.Primary.AddParagraph(settings.Company);
                    label_paragraph.Format.Font.Size = 8;
                    label_paragraph.Format.LeftIndent = new MigraDocCore.DocumentObjectModel.Unit(351d, MigraDocCore.DocumentObjectModel.UnitType.Point);
                    label_paragraph.Format.SpaceBefore = -10;
                    var label_paragraph1 = section.Headers.Primary.AddParagraph(settings.CompanyAddress1);
                    label_paragraph1.Format.Font.Size = 8;
                    label_paragraph1.Format.LeftIndent = new MigraDocCore.DocumentObjectModel.Unit(351d, MigraDocCore.DocumentObjectModel.UnitType.Point);
                    var label_paragraph2 = section.Headers.Primary.AddParagraph(settings.CompanyAddress2);
                    label_paragraph2.Format.Font.Size = 8;
                    label_paragraph2.Format.LeftIndent = new MigraDocCore.DocumentObjectModel.Unit(351d, MigraDocCore.DocumentObjectModel.UnitType.Point);
                    var label_paragraph3 = section.Headers.Primary.AddParagraph(settings.CompanyAddress3);
                    label_paragraph3.Format.Font.Size = 8;
                    label_paragraph3.Format.LeftIndent = new MigraDocCore.DocumentObjectModel.Unit(351d, MigraDocCore.DocumentObjectModel.UnitType.Point);
                    var label_paragraph4 = section.Headers.Primary.AddParagraph(settings.CompanyPhone);
                    label_paragraph4.Format.Font.Size = 8;
                    label_paragraph4.Format.LeftIndent = new MigraDocCore.DocumentObjectModel.Unit(351d, MigraDocCore.DocumentObjectModel.UnitType.Point);
                }
            }
            catch (Exception ex)
            {
                Logger.E(ex, "AddHeader error");
            }
        }

        /// <summary>
        /// Builds up to two tables from the header matrix, each controlled by its own setting.
        /// Label cells use LABEL_COLUMN_INDEX. Value cells show the value column followed by the
        /// unit when one exists, e.g. "12.5 mg", in italics.
        /// </summary>
        private void addDataHeader(MigraDocCore.DocumentObjectModel.Document document, string[,] matrix, ReportSettings settings)
        {
            int i, ii;

            if (settings.ReportAnalyzerExportAnalyzerData)
            {
                document.LastSection.AddParagraph();
                // The right margin is a section page setting, so this 30 pt replaces the 40 pt
                // from CreateDocument for the whole section.
                document.LastSection.PageSetup.RightMargin = MigraDocCore.DocumentObjectModel.Unit.FromPoint(30);

                document.LastSection.LastParagraph.AddFormattedText(LanguageManager.Instance.GetTranslation("0450") + ":", MigraDocCore.DocumentObjectModel.TextFormat.Bold);
                document.LastSection.LastParagraph.Format.SpaceAfter = 5;

                var table = document.LastSection.AddTable();
                table.Borders.Visible = true;
                table.Borders.Color = MigraDocCore.DocumentObjectModel.Colors.Gainsboro;
                table.Borders.DistanceFromTop = MigraDocCore.DocumentObjectModel.Unit.FromPoint(10);
                table.TopPadding = 2;
                table.BottomPadding = 2;
                table.Columns.Width = MigraDocCore.DocumentObjectModel.Unit.FromPoint(87);

                for (i = 0; i < HEADER_DATA_COLUMNS; i++)
                    table.AddColumn().Format.Alignment = MigraDocCore.DocumentObjectModel.ParagraphAlignment.Left;

                var row = table.AddRow();

                try
                {
                    // ii walks the six cells and i the matrix rows. Even ii takes the label of row
                    // i, and odd ii takes its value and then advances i. One row therefore shows
                    // matrix rows 0, 1 and 2 as three pairs.
                    i = ii = 0;
                    while (ii < table.Columns.Count)
                    {
                        if (ii % 2 == 0) //il campo etichetta
                        {
                            if (!string.IsNullOrEmpty(matrix[i, ReportData.LABEL_COLUMN_INDEX]))
                            {
                                string s = insertSoftHyphen(matrix[i, ReportData.LABEL_COLUMN_INDEX]);
                                row.Cells[ii].AddParagraph(s);
                            }
                        }
                        else // il campo valore
                        {
                            if (!string.IsNullOrEmpty(matrix[i, ReportData.MU_COLUMN_INDEX]))
                            {
                                string s = insertSoftHyphen(matrix[i, ReportData.MU_COLUMN_INDEX + 1] + " " + matrix[i, ReportData.MU_COLUMN_INDEX]);
                                row.Cells[ii].AddParagraph().AddFormattedText(s, MigraDocCore.DocumentObjectModel.TextFormat.Italic);
                            }
                            else
                            {
                                string s = insertSoftHyphen(matrix[i, ReportData.MU_COLUMN_INDEX + 1]);
                                row.Cells[ii].AddParagraph().AddFormattedText(s, MigraDocCore.DocumentObjectModel.TextFormat.Italic);
                            }
                            i++;
                        }

                        ii++;
                    }
                }
                catch (Exception) { }
            }

            if (settings.ReportAnalyzerExportPlantData)
            {
                document.LastSection.AddParagraph();
                document.LastSection.LastParagraph.AddFormattedText(LanguageManager.Instance.GetTranslation("0256") + ":", MigraDocCore.DocumentObjectModel.TextFormat.Bold);
                // The extra space before this title is applied only when the analyzer table sits
                // above it.
                if (settings.ReportAnalyzerExportAnalyzerData)
                    document.LastSection.LastParagraph.Format.SpaceBefore = 15;
                document.LastSection.LastParagraph.Format.SpaceAfter = 5;
                document.LastSection.PageSetup.RightMargin = MigraDocCore.DocumentObjectModel.Unit.FromPoint(30);

                var table = document.LastSection.AddTable();
                table.Borders.Visible = true;
                table.Borders.Color = MigraDocCore.DocumentObjectModel.Colors.Gainsboro;
                table.Borders.DistanceFromTop = MigraDocCore.DocumentObjectModel.Unit.FromPoint(10);
                table.TopPadding = 2;
                table.BottomPadding = 2;
                table.Columns.Width = MigraDocCore.DocumentObjectModel.Unit.FromPoint(87);

                for (i = 0; i < HEADER_DATA_COLUMNS; i++)
                    table.AddColumn().Format.Alignment = MigraDocCore.DocumentObjectModel.ParagraphAlignment.Left;

                try
                {
                    // The plant table has five rows starting after the serial number row. With
                    // that start f, table row r shows matrix rows f+r, f+r+5 and f+r+10 in its
                    // three pairs, since ii/2 is 0, 1 and 2 for ii = 0–1, 2–3 and 4–5.
                    var rows = 5;
                    MigraDocCore.DocumentObjectModel.Tables.Row row;
                    int firstRowOffset = ReportData.HEADER_SERIAL_NUMBER_ROW_INDEX + 1;
                    for (i = firstRowOffset; i < rows + firstRowOffset; i++)
                    {
                        row = table.AddRow();
                        ii = 0;
                        // The bound on HEADER_ROWS_TOTAL stops a row early once the next mapped
                        // matrix row would be past the header. Later rows can therefore have fewer
                        // than three pairs.
                        while (ii < table.Columns.Count && i + ii / 2 * rows < ReportData.HEADER_ROWS_TOTAL)
                        {
                            if (i == 0)
                            {
                                string s = insertSoftHyphen(matrix[i + ii / 2 * rows, ReportData.LABEL_COLUMN_INDEX]);
                                row.Cells[ii].AddParagraph(s);
                            }

                            if (ii % 2 == 0) //il campo etichetta
                            {
                                if (!string.IsNullOrEmpty(matrix[i + ii / 2 * rows, ReportData.LABEL_COLUMN_INDEX]))
                                {
                                    string s = insertSoftHyphen(matrix[i + ii / 2 * rows, ReportData.LABEL_COLUMN_INDEX]);
                                    row.Cells[ii].AddParagraph(s);
                                }
                            }
                            else // il campo valore
                            {
                                if (!string.IsNullOrEmpty(matrix[i + ii / 2 * rows, ReportData.MU_COLUMN_INDEX]))
                                {
                                    string s = insertSoftHyphen(matrix[i + ii / 2 * rows, ReportData.MU_COLUMN_INDEX + 1] + " " + matrix[i + ii / 2 * rows, ReportData.MU_COLUMN_INDEX]);
                                    row.Cells[ii].AddParagraph().AddFormattedText(s, MigraDocCore.DocumentObjectModel.TextFormat.Italic);
                                }
                                else
                                {
                                    string s = insertSoftHyphen(matrix[i + ii / 2 * rows, ReportData.MU_COLUMN_INDEX + 1]);
                                    row.Cells[ii].AddParagraph().AddFormattedText(s, MigraDocCore.DocumentObjectModel.TextFormat.Italic);
                                }
                            }

                            ii++;
                        }
                    }
                }
                catch (Exception) { }
            }
        }

        private void addNotes( MigraDocCore.DocumentObjectModel.Document document, string notesValue)
        {
            document.LastSection.AddParagraph();
            document.LastSection.LastParagraph.Format.SpaceBefore = 15;
            document.LastSection.LastParagraph.Format.SpaceAfter = 5;
            document.LastSection.PageSetup.RightMargin = MigraDocCore.DocumentObjectModel.Unit.FromPoint(30);

            document.LastSection.LastParagraph.AddFormattedText(LanguageManager.Instance.GetTranslation("0277") + ":", MigraDocCore.DocumentObjectModel.TextFormat.Bold);
            document.LastSection.LastParagraph.Format.SpaceAfter = 5;
            document.LastSection.PageSetup.RightMargin = MigraDocCore.DocumentObjectModel.Unit.FromPoint(30);

            var table = document.LastSection.AddTable();
            table.Borders.Visible = true;
            table.Borders.Color = MigraDocCore.DocumentObjectModel.Colors.Gainsboro;
            table.Borders.DistanceFromTop = MigraDocCore.DocumentObjectModel.Unit.FromPoint(20);
            table.TopPadding = 2;
            table.BottomPadding = 2;
            table.Columns.Width = MigraDocCore.DocumentObjectModel.Unit.FromPoint(87);

            table.AddColumn().Format.Alignment = MigraDocCore.DocumentObjectModel.ParagraphAlignment.Left;
            var row = table.AddRow();
            row.Cells[0].AddParagraph().AddFormattedText(notesValue, MigraDocCore.DocumentObjectModel.TextFormat.Italic);
        }

        /// <summary>
        /// Adds the sample table for one page: a label and a unit column, then four sample columns
        /// starting at page * 4 after the unit column. Nothing is added when sample export is off
        /// or GetSamplesCount returns zero, although CreateDocument still adds its page breaks.
        /// </summary>
        private void addData(MigraDocCore.DocumentObjectModel.Document document, ReportData rd, int page, ReportSettings settings)
        {
            if (settings.ReportAnalyzerExportSamples)
            {
                var sampleCount = rd.GetSamplesCount(settings.ReportExportAvgSample);
                if (sampleCount > 0)
                {
                    document.LastSection.AddParagraph();

                    // Space before the title is added only when a header table precedes it.
                    if (settings.ReportAnalyzerExportAnalyzerData || settings.ReportAnalyzerExportPlantData)
                        document.LastSection.LastParagraph.Format.SpaceBefore = 15;
                    document.LastSection.LastParagraph.Format.SpaceAfter = 5;

                    document.LastSection.PageSetup.RightMargin = MigraDocCore.DocumentObjectModel.Unit.FromPoint(30);

                    document.LastSection.LastParagraph.AddFormattedText(LanguageManager.Instance.GetTranslation("0250") + ":", MigraDocCore.DocumentObjectModel.TextFormat.Bold);
                    document.LastSection.LastParagraph.Format.SpaceAfter = 5;
                    document.LastSection.PageSetup.RightMargin = MigraDocCore.DocumentObjectModel.Unit.FromPoint(30);

                    var table = document.LastSection.AddTable();
                    table.Borders.Visible = true;
                    table.Borders.Color = MigraDocCore.DocumentObjectModel.Colors.Gainsboro;
                    table.Borders.DistanceFromTop = MigraDocCore.DocumentObjectModel.Unit.FromPoint(20);
                    table.TopPadding = 2;
                    table.BottomPadding = 2;
                    table.Columns.Width = MigraDocCore.DocumentObjectModel.Unit.FromPoint(87);

                    table.AddColumn().Format.Alignment = MigraDocCore.DocumentObjectModel.ParagraphAlignment.Left;
                    table.AddColumn().Format.Alignment = MigraDocCore.DocumentObjectModel.ParagraphAlignment.Left;
                    table.AddColumn().Format.Alignment = MigraDocCore.DocumentObjectModel.ParagraphAlignment.Left;
                    table.AddColumn().Format.Alignment = MigraDocCore.DocumentObjectModel.ParagraphAlignment.Left;
                    table.AddColumn().Format.Alignment = MigraDocCore.DocumentObjectModel.ParagraphAlignment.Left;
                    table.AddColumn().Format.Alignment = MigraDocCore.DocumentObjectModel.ParagraphAlignment.Left;

                    try
                    {
                        for (int i = 0; i < rd.DataMatrix.GetLength(0); i++)
                        {
                            int c = 0;
                            var row = table.AddRow();
                            row.Cells[c++].AddParagraph(rd.DataMatrix[i, ReportData.LABEL_COLUMN_INDEX]);
                            row.Cells[c++].AddParagraph(rd.DataMatrix[i, ReportData.MU_COLUMN_INDEX].ToString());
                            // For page p, ii runs from p*4 + MU_COLUMN_INDEX + 1 over four
                            // columns. With 6 samples on page 1, the first two columns are filled
                            // and the last two are left blank, because ii must stay below
                            // MU_COLUMN_INDEX + 7.
                            for (int ii = page * SAMPLES_PER_PAGE + ReportData.MU_COLUMN_INDEX + 1; ii < page * SAMPLES_PER_PAGE + ReportData.MU_COLUMN_INDEX + 1 + SAMPLES_PER_PAGE; ii++)
                            {
                                if (ii < ReportData.MU_COLUMN_INDEX + 1 + sampleCount)
                                {
                                    string s = rd.DataMatrix[i, ii];
                                    row.Cells[c++].AddParagraph().AddFormattedText(s, MigraDocCore.DocumentObjectModel.TextFormat.Italic);
                                }
                                else
                                {
                                    // An empty cell keeps all six columns present in rows where
                                    // the samples run out.
                                    row.Cells[c++].AddParagraph("");
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // An index past the matrix width or a null unit cell throws. It is logged,
                        // and the rows already added stay in the table.
                        Logger.E("PDF.AddData", ex, "addData");
                    }
                }
            }
        }

        /// <summary>
        /// Adds a footer reading "current/total", e.g. "3/5", in 9 pt Gainsboro. Only the current
        /// page number is bold. MigraDoc fills both fields when it renders the document.
        /// </summary>
        private void addPageNumber(MigraDocCore.DocumentObjectModel.Document document, MigraDocCore.DocumentObjectModel.Section section)
        {
            MigraDocCore.DocumentObjectModel.Paragraph paragraph = section.Footers.Primary.AddTextFrame().AddParagraph();
            paragraph.Format.Alignment = MigraDocCore.DocumentObjectModel.ParagraphAlignment.Left;
            MigraDocCore.DocumentObjectModel.FormattedText ft = paragraph.AddFormattedText();
            ft.Font.Size = 9;
            ft.Font.Bold = true;
            ft.Color = MigraDocCore.DocumentObjectModel.Colors.Gainsboro;
            ft.AddPageField();
            MigraDocCore.DocumentObjectModel.FormattedText ft2 = paragraph.AddFormattedText("/");
            ft2.AddNumPagesField();
            ft2.Font.Size = 9;
            ft2.Color = MigraDocCore.DocumentObjectModel.Colors.Gainsboro;
        }

        /// <summary>
        /// Returns how many sample pages CreateDocument should draw, based on the matrix column
        /// count.
        /// </summary>
        private int getPages(int columns, ReportSettings settings)
        {
            var ret = 0;

            // All four export options off gives 0, so CreateDocument draws no sample pages or
            // plant measures.
            if (!settings.ReportAnalyzerExportAnalyzerData && !settings.ReportAnalyzerExportPlantData && !settings.ReportAnalyzerExportSamples && !settings.ReportAnalyzerExportPlantMeasures)
            {
                ret = 0;
            }
            else
            {
                // Without sample export, one page is enough for the header tables and plant
                // measures.
                if (!settings.ReportAnalyzerExportSamples)
                    ret = 1;
                else
                {
                    // A matrix that ends at the unit column has no samples and still gets one
                    // page.
                    if (columns == ReportData.MU_COLUMN_INDEX + 1)
                    {
                        ret = 1;
                    }
                    else
                    {
                        float res = 0;

                        // What is left is the number of sample columns. A matrix narrower than the
                        // unit column leaves this negative, and the method then returns 0.
                        columns -= ReportData.MU_COLUMN_INDEX + 1;  //Tolgo numero campo e unità misura

                        if (columns > 0)
                        {
                            ret++;
                            res = ((float)columns) / SAMPLES_PER_PAGE;

                            // This computes the ceiling of columns / 4. res stays fixed while ret
                            // rises: for 10 columns, res = 2.5, and ret goes 1, 2, 3 and stops
                            // when 2.5 - 3 is no longer positive.
                            while (res - ret > 0)
                            {
                                ret++;
                                res = ((float)columns) / SAMPLES_PER_PAGE;
                            }
                        }
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Adds every non-empty plant measure block, each as a bold title and a three-column table.
        /// It does nothing when the list is null or empty or the option is off.
        /// </summary>
        private void addPlantMeasures(MigraDocCore.DocumentObjectModel.Document document, List<string[,]> plantMeasures, ReportSettings settings, string isoCodeComplete)
        {
            if (document != null && plantMeasures != null && plantMeasures.Count > 0 && settings.ReportAnalyzerExportPlantMeasures)
            {
                // When samples are exported, the measures start on a fresh page after the last
                // sample table.
                if (settings.ReportAnalyzerExportSamples)
                {
                    document.LastSection.AddPageBreak();
                }

                document.LastSection.AddParagraph();

                if (settings.ReportAnalyzerExportAnalyzerData || settings.ReportAnalyzerExportPlantData)
                {
                    // Extra space before the title is needed only when a header table, not a page
                    // break, comes directly before it.
                    if (!settings.ReportAnalyzerExportSamples)
                        document.LastSection.LastParagraph.Format.SpaceBefore = 15;
                }

                document.LastSection.LastParagraph.Format.SpaceAfter = 5;

                document.LastSection.PageSetup.RightMargin = MigraDocCore.DocumentObjectModel.Unit.FromPoint(30);

                document.LastSection.LastParagraph.AddFormattedText(LanguageManager.Instance.GetTranslation("0258") + ":", MigraDocCore.DocumentObjectModel.TextFormat.Bold);
                document.LastSection.LastParagraph.Format.SpaceAfter = 5;
                document.LastSection.PageSetup.RightMargin = MigraDocCore.DocumentObjectModel.Unit.FromPoint(30);

                foreach (string[,] plantData in plantMeasures)
                {
                    if (plantData.GetLength(0) > 0)
                    {
                        int rowOffset;
                        // A single-row block uses that row both as its title and as its only table
                        // row. Longer blocks use row 0 only as the title and start the table at
                        // row 1.
                        if (plantData.GetLength(0) == 1)
                            rowOffset = 0;
                        else
                            rowOffset = 1;

                        document.LastSection.AddParagraph();
                        document.LastSection.LastParagraph.AddFormattedText(plantData[0, ReportData.LABEL_COLUMN_INDEX] + ":", MigraDocCore.DocumentObjectModel.TextFormat.Bold);
                        document.LastSection.LastParagraph.Format.SpaceAfter = 5;

                        var table = document.LastSection.AddTable();

                        SetPlantTable(table, plantData, rowOffset, isoCodeComplete);

                        // The empty paragraph after each table separates it from the next block's
                        // title.
                        document.LastSection.AddParagraph();
                    }
                }
            }
        }

        /// <summary>
        /// Fills a three-column table of label, unit and value from rowOffset onward. It does
        /// nothing when rowOffset is not below the row count.
        /// </summary>
        private void SetPlantTable(MigraDocCore.DocumentObjectModel.Tables.Table table, string[,] plantData, int rowOffset, string isoCodeComplete)
        {
            if (table != null && plantData != null && rowOffset < plantData.GetLength(0))
            {
                table.Format.SpaceAfter = 5;
                table.Borders.Visible = true;
                table.Borders.Color = MigraDocCore.DocumentObjectModel.Colors.Gainsboro;
                table.Borders.DistanceFromTop = MigraDocCore.DocumentObjectModel.Unit.FromPoint(20);
                table.TopPadding = 2;
                table.BottomPadding = 2;
                table.Columns.Width = MigraDocCore.DocumentObjectModel.Unit.FromPoint(87);
                table.AddColumn().Format.Alignment = MigraDocCore.DocumentObjectModel.ParagraphAlignment.Left;
                table.AddColumn().Format.Alignment = MigraDocCore.DocumentObjectModel.ParagraphAlignment.Left;
                table.AddColumn().Format.Alignment = MigraDocCore.DocumentObjectModel.ParagraphAlignment.Left;

                for (int i = rowOffset; i < plantData.GetLength(0); i++)
                {
                    // Rows with an empty label are skipped, so they add no blank rows.
                    if (!string.IsNullOrEmpty(plantData[i, ReportData.LABEL_COLUMN_INDEX]))
                    {
                        int c = 0;
                        var row = table.AddRow();

                        row.Cells[c++].AddParagraph(plantData[i, ReportData.LABEL_COLUMN_INDEX]);
                        if (!string.IsNullOrEmpty(plantData[i, ReportData.MU_COLUMN_INDEX]))
                        {
                            row.Cells[c++].AddParagraph(plantData[i, ReportData.MU_COLUMN_INDEX]);
                        }
                        else
                            c++;

                        // An empty value leaves the third cell blank.
                        if (!string.IsNullOrEmpty(plantData[i, ReportData.MU_COLUMN_INDEX + 1]))
                        {
                            var value = plantData[i, ReportData.MU_COLUMN_INDEX + 1];
                            row.Cells[c++].AddParagraph(value);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds a plain space before the character that follows a run of 12 without a space, so
        /// long words can wrap in narrow cells. Null or empty input is returned unchanged.
        /// "ABCDEFGHIJKLMNO" becomes "ABCDEFGHIJKL MNO".
        /// </summary>
        private string insertSoftHyphen(string s)
        {
            string ret = s;
            if (!string.IsNullOrEmpty(s))
            {
                ret = "";
                int c = 0;
                foreach (char ch in s)
                {
                    // The space itself is counted after this reset, so a word following a space
                    // breaks after 11 characters, while the first word breaks after 12.
                    if (ch == ' ')
                        c = 0;

                    if (c == STRING_HYPHEN)
                    {
                        ret += (" " + ch);
                        // The character placed after the inserted space is not counted, so the
                        // next piece can hold 13 characters before the next break.
                        c = 0;
                    }
                    else
                    {
                        ret += ch;
                        c++;
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Prefixes the message with the caller's name. Callers here pass their method name
        /// explicitly, which takes the place of the CallerMemberName value.
        /// </summary>
        private void RC_XMLW_I(string message, [CallerMemberName] string caller = "RC_PDFW_I")
        {
            Logger.I(caller + ": " + message);
        }
        /// <summary>
        /// Same prefixing as the info variant, logged as an error with no exception attached.
        /// </summary>
        private void RC_XMLW_E(string message, [CallerMemberName] string caller = "RC_PDFW_E")
        {
            Logger.E(caller + ": " + message, null);
        }
        #endregion
    }
}
