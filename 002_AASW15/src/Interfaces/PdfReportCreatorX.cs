/*
 * Builds PDF reports from ReportData records and writes each one to its own file, returning the
 * list of written paths. The export methods choose a file name per record, then call GetReport.
 * GetReport draws a shared header form (banner image and company lines) and optional model and
 * serial lines straight onto the page with XGraphics. It then lays out the info, analysis and
 * plant-measure tables in a MigraDoc section whose top margin starts below that drawn content.
 * Once MigraDoc has formatted the section, each formatted page is rendered onto a PDF page, adding
 * pages and redrawing the header as needed. The fonts and brushes are set once, in the private
 * constructor of the single lazily created instance, and every report shares them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Runtime.CompilerServices;
using EllaLio.Core.Report;
using Microsoft.Maui.Graphics;
using MigraDoc.DocumentObjectModel;
using MigraDoc.DocumentObjectModel.Tables;
using MigraDoc.Rendering;
using PdfSharp.Drawing;
using PdfSharp.Fonts;
using PdfSharp.Pdf;
using MITEVEX.Lang.Core;
using MITEVEX.Utility.Core;

namespace AASW15.Interfaces {
    /// <summary>
    /// PdfReportCreator generic and analyzer pdf creator implementation
    /// </summary>
    public class PdfReportCreatorX : IReportCreator {

        #region singleton

        private static PdfReportCreatorX instance;
        /// <summary>
        /// Created on first read. The constructor sets the global font resolver and builds the
        /// fonts, so that work happens once, on first access.
        /// </summary>
        public static PdfReportCreatorX Instance {
            get {
                if (instance == null) {
                    instance = new PdfReportCreatorX();
                }

                return instance;
            }
        }

        private PdfReportCreatorX() {
            InitReportTemplate();
        }
        #endregion

        #region properties
        /// <summary>
        /// Set in InitReportTemplate. FontSubTitle's size and bold flag are also copied onto the
        /// MigraDoc heading paragraphs, so the fonts must exist before any report is built.
        /// </summary>
        private XFont Font { get; set; }
        private XFont FontSmall { get; set; }
        private XFont FontBold { get; set; }
        private XFont FontTitle { get; set; }
        private XFont FontSubTitle { get; set; }
        private XBrush TextColorBrush { get; set; }
        private XBrush TableLineColorBrush { get; set; }
        /// <summary>
        /// Layout values in points for the direct drawing, except DOCUMENT_MARGIN, which AddPage
        /// reads as millimetres. HEADER_HEIGHT + ELEMENT_MARGIN = 75 is both the header form height
        /// and the first free y position.
        /// </summary>
        private static float DOCUMENT_MARGIN = 20;
        private static float ELEMENT_MARGIN = 10;
        private static float HEADER_HEIGHT = 65f;
        private static float SUBTITLES_HEIGHT = 15f;
        private static float TEXT_HEIGHT = 10f;
        /// <summary>
        /// Sample columns per analysis table: GetDefTable builds 6 columns, 2 for label and unit
        /// plus 4 for samples.
        /// </summary>
        private static int SAMPLES_PER_PAGE = 4;
        #endregion

        #region public export methods

        /// <summary>
        /// Returns the paths that were written, or an empty list when toExport is null or pdf is
        /// blank. Failures are logged rather than thrown, so callers only ever see the files that
        /// were actually created.
        /// </summary>
        public List<string> ExportData(List<ReportData> toExport, string pdf, ReportSettings settings, CSV_REPORT_TYPE_FORMAT csvMode) {
            List<string> paths = new List<string>();
            if (toExport != null && !string.IsNullOrWhiteSpace(pdf)) {
                try {
                    // OnePerSample goes through mergeAnalyzerRecords, which names files by record
                    // date. Any other strategy goes through separateAnalyzerRecords, which names
                    // files by record number or date prefix.
                    if(settings.FileSplitStrategy == AnalyzerReportFileCreationType.OnePerSample) {
                        mergeAnalyzerRecords(false, toExport, pdf, settings, ref paths);
                    } else {
                        separateAnalyzerRecords(toExport, pdf, settings, ref paths);
                    }
                } catch (Exception e) {
                    RC_PDFX_E($"Generic {toExport?.Count} reportDatas to export on path:'{pdf}': {e}");
                }
            }

            return paths;
        }

        /// <summary>
        /// Same per-record output as the merge path, but every record is rendered with the QR
        /// layout: a two-column analysis table and no plant measures.
        /// </summary>
        public List<string> ExportDataQr(List<ReportData> toExport, string pdf, ReportSettings settings, CSV_REPORT_TYPE_FORMAT csvMode) {
            List<string> paths = new List<string>();
            if (toExport != null && !string.IsNullOrWhiteSpace(pdf)) {
                mergeAnalyzerRecords(true, toExport, pdf, settings, ref paths);
            }

            return paths;
        }

        /// <summary>
        /// Writes one PDF per record and appends each written path to the caller's list. The null
        /// and empty check is repeated here because this is also the direct path for ExportDataQr.
        /// </summary>
        private void mergeAnalyzerRecords(bool qr, List<ReportData> toExport, string pdf, ReportSettings settings, ref List<string> paths) {
            RC_PDFX_I($"Exporting {toExport?.Count} reportDatas to export on path:'{pdf}'");
            if (toExport == null || toExport.Count == 0 || string.IsNullOrEmpty(pdf)) {
                RC_PDFX_E($"Error exporting {toExport?.Count} reportDatas to export on path:'{pdf}'");
                return;
            }

            // The timestamp prefix comes from the record's own RecDate only for a single non-QR
            // record. In every other case it comes from the current time. For example, out.pdf
            // becomes <yyyyMMdd_HHmmss>_out.pdf.
            if (settings.ReportAnalyzerTimestamp) {
                // add datetime at export time
                if (!qr && toExport.Count == 1) {
                    pdf = Path.Combine(Path.GetDirectoryName(pdf), toExport[0].RecDate.ToString("yyyyMMdd_HHmmss") + "_" + Path.GetFileName(pdf));
                } else if(qr || toExport.Count > 1){
                    pdf = Path.Combine(Path.GetDirectoryName(pdf), DateTime.Now.ToString("yyyyMMdd_HHmmss") + "_" + Path.GetFileName(pdf));
                }
            }

            // Each record has its own try block, so one failing record is logged and the loop
            // moves on to the next.
            foreach(var reportData in toExport) {
                try {
                    using(PdfDocument document = GetReport(qr, reportData, settings)) {
                        using (var workStream = new MemoryStream()) {
                            // Saving into memory first means the target file is opened, and
                            // truncated, only after the PDF has been produced. Passing false keeps
                            // the stream open so it can be rewound and copied.
                            document.Save(workStream, false);

                            string archivePdf = pdf;
                            // With several records, each record's RecDate goes before the
                            // extension so the names differ. Records sharing the same second map
                            // to the same name, and FileMode.Create makes the later one replace
                            // the earlier file.
                            if (toExport.Count > 1) {
                                archivePdf = Path.Combine(Path.GetDirectoryName(archivePdf), Path.GetFileNameWithoutExtension(archivePdf) + "_" + reportData.RecDate.ToString("yyyyMMdd_HHmmss") + Path.GetExtension(pdf));
                            }
                            using (var fileStream = File.Open(archivePdf, FileMode.Create)) {
                                workStream.Position = 0;
                                workStream.CopyTo(fileStream);
                            }
                            paths.Add(archivePdf);
                        }
                    }
                } catch (Exception e) {
                    RC_PDFX_E($"Generic skipping {toExport?.Count} reportDatas to export on path:'{pdf}': {e}");
                }
            }
        }

        /// <summary>
        /// Writes one PDF per record like the merge path, but bases the names on Recnumber or on a
        /// date prefix, and always uses the non-QR layout.
        /// </summary>
        private void separateAnalyzerRecords(List<ReportData> toExport, string pdf, ReportSettings settings, ref List<string> paths) {
            RC_PDFX_I($"Exporting {toExport?.Count} reportDatas to export on path:'{pdf}'");
            if (toExport == null || toExport.Count == 0 || string.IsNullOrEmpty(pdf)) {
                RC_PDFX_E($"Error exporting {toExport?.Count} reportDatas to export on path:'{pdf}'");
                return;
            }

            // archivePdf is reassigned only inside the branches below. A single record without the
            // timestamp setting is therefore written to pdf unchanged.
            string archivePdf = pdf;
            foreach (var reportData in toExport) {
                try {
                    // The sample count is used here only to decide whether an ADE record gets the
                    // extra name postfix.
                    int samplesCount = reportData.GetSamplesCount(settings.ReportExportAvgSample);
                    string adeMuPostfix = "";

                    // For example, with three records, Recnumber 7 and no timestamp, out.pdf
                    // becomes out_7.pdf. An ADE record with exactly one sample adds the first
                    // sample value of the DATA_NUMBER_ROW_INDEX row, giving out_7_<value>.pdf.
                    if (toExport.Count > 1 && !settings.ReportAnalyzerTimestamp) {
                        if (reportData.IsAde && samplesCount == 1) {
                            adeMuPostfix = "_" + reportData.DataMatrix[ReportData.DATA_NUMBER_ROW_INDEX, ReportData.MU_COLUMN_INDEX + 1];
                        }

                        archivePdf = Path.Combine(Path.GetDirectoryName(pdf), Path.GetFileNameWithoutExtension(pdf) + "_" + reportData.Recnumber.ToString() + adeMuPostfix + ".pdf");
                    } else if (settings.ReportAnalyzerTimestamp) {
                        if (reportData.IsAde && samplesCount == 1) {
                            adeMuPostfix = "_" + reportData.DataMatrix[ReportData.DATA_NUMBER_ROW_INDEX, ReportData.MU_COLUMN_INDEX + 1];
                        }

                        archivePdf = Path.Combine(Path.GetDirectoryName(pdf), reportData.RecDate.ToString("yyyyMMdd_HHmmss") + adeMuPostfix +"_" + Path.GetFileName(pdf));
                    }

                    using (PdfDocument document = GetReport(false, reportData, settings)) {
                        using (var workStream = new MemoryStream()) {
                            document.Save(workStream, false);

                            using (var fileStream = File.Open(archivePdf, FileMode.Create)) {
                                workStream.Position = 0;
                                workStream.CopyTo(fileStream);
                            }
                            paths.Add(archivePdf);
                        }
                    }
                } catch (Exception e) {
                    RC_PDFX_E($"Generic skipping {toExport?.Count} reportDatas to export on path:'{pdf}': {e}");
                }
            }
        }
        #endregion

        #region private implementation

        /// <summary>
        /// GetReport method to scan the report data and build the cell contents based on the required section type
        /// </summary>
        /// <returns>The report.</returns>
        private PdfDocument GetReport(bool qr, ReportData rd, ReportSettings settings) {
            // Mixes two drawing paths on the same pages: direct XGraphics drawing for the header
            // and analyzer lines, and a MigraDoc layout for the tables, which is rendered
            // afterwards into the same graphics.
            PdfDocument document = new PdfDocument();
            // The first page starts with yPosition = 75, just below the header form.
            AddPage(document, settings, out PdfPage page, out XGraphics graphics, out float yPosition);

            int pagesCount = 1;
            // The header form is built once per document and drawn at the origin of every page,
            // including pages added in the render loop below.
            var reportHeader = GetReportHeaderCompanyDataAndLogo(document, page, settings);
            graphics.DrawImage(reportHeader, 0, 0);

            // The analyzer text ends with "\n", so Split yields a trailing empty entry that still
            // advances yPosition. With two lines, yPosition goes 75 → 85 (subtitle) → 100 → 130,
            // and the MigraDoc top margin becomes 140.
            var reportHeaderAnalyzer = GetAnalyzerString(rd);
            if (!string.IsNullOrEmpty(reportHeaderAnalyzer)) {
                yPosition += ELEMENT_MARGIN;
                var serialLines = reportHeaderAnalyzer.Split('\n');
                graphics.DrawString(LanguageManager.Instance[450] + ":", FontSubTitle, TextColorBrush, 0, yPosition);
                yPosition += SUBTITLES_HEIGHT;
                foreach (var sl in serialLines) {
                    graphics.DrawString(sl, Font, TextColorBrush, new XPoint(0, yPosition + SUBTITLES_HEIGHT));
                    yPosition += TEXT_HEIGHT;
                }
            }

            // TopMargin applies to every page of the section, so table content starts below the
            // header and analyzer block on the first page and at the same offset on later pages.
            Document migraDocument = new Document();
            Section section = migraDocument.AddSection();

            // Zero side margins let tables use the full page width, which is passed in as
            // sectionWidth.
            section.PageSetup.LeftMargin = 0;
            section.PageSetup.RightMargin = 0;
            section.PageSetup.TopMargin = Unit.FromPoint(yPosition + ELEMENT_MARGIN);

            if (rd.HeaderMatrix != null) {
                Paragraph headerParagraph = section.AddParagraph(LanguageManager.Instance[20] + ":");
                headerParagraph.Format.Font.Size = FontSubTitle.Size;
                headerParagraph.Format.Font.Bold = FontSubTitle.Bold;
                headerParagraph.Format.Font.Color = MigraDoc.DocumentObjectModel.Color.FromRgb(0, 0, 0);
                Table infoTable = section.AddTable();
                float sectionWidth = (float)page.Width.Point;
                GetInfoTable(infoTable, qr, rd, sectionWidth);

                // The empty paragraphs after each table add vertical space before the next
                // heading.
                section.AddParagraph("");
            }

            if (rd.DataMatrix != null) {
                if (qr) {
                    Paragraph headerParagraphAnalysis = section.AddParagraph(LanguageManager.Instance[30] + ":");
                    headerParagraphAnalysis.Format.Font.Size = FontSubTitle.Size;
                    headerParagraphAnalysis.Format.Font.Bold = FontSubTitle.Bold;
                    headerParagraphAnalysis.Format.Font.Color = MigraDoc.DocumentObjectModel.Color.FromRgb(0, 0, 0);
                    Table analysisTable = section.AddTable();
                    float sectionWidth = (float)page.Width.Point;
                    GetQrAnalysisTable(analysisTable,rd, sectionWidth);
                    section.AddParagraph("");
                } else {
                    int samplesCount = rd.GetSamplesCount(settings.ReportExportAvgSample);
                    // For example, 10 samples give firstSample 1, 5 and 9, which produce tables
                    // for samples 1–4, 5–8 and 9–10. With 0 samples the loop does not run and no
                    // analysis table is added.
                    for (int firstSample = 1; firstSample <= samplesCount; firstSample += SAMPLES_PER_PAGE) {
                        // A break goes before every chunk after the first, so each group of four
                        // samples starts on a new page.
                        if (firstSample > SAMPLES_PER_PAGE) {
                            section.AddPageBreak();
                            // pagesCount counts the manual breaks only. It is replaced below by the
                            // number of pages MigraDoc lays out, so pages that content flows onto
                            // are drawn as well.
                            pagesCount++;
                        }

                        Paragraph headerParagraphAnalysis = section.AddParagraph(LanguageManager.Instance[30] + ":");
                        headerParagraphAnalysis.Format.Font.Size = FontSubTitle.Size;
                        headerParagraphAnalysis.Format.Font.Bold = FontSubTitle.Bold;
                        headerParagraphAnalysis.Format.Font.Color = MigraDoc.DocumentObjectModel.Color.FromRgb(0, 0, 0);
                        Table analysisTable = section.AddTable();
                        float sectionWidth = (float)page.Width.Point;
                        GetAnalysisTable(analysisTable, rd, firstSample, Math.Min(firstSample + SAMPLES_PER_PAGE - 1, samplesCount), sectionWidth);
                        section.AddParagraph("");
                    }
                }
            }

            if (!qr) {
                // The null-conditional Count is false for a null list, so plant measures need both
                // data and the setting.
                if (rd.PlantMeasures?.Count > 0 && settings.ReportAnalyzerExportPlantMeasures) {
                    Paragraph headerParagraphPlantMeasures = section.AddParagraph(LanguageManager.Instance[258] + ":");
                    headerParagraphPlantMeasures.Format.Font.Size = FontSubTitle.Size;
                    headerParagraphPlantMeasures.Format.Font.Bold = FontSubTitle.Bold;
                    headerParagraphPlantMeasures.Format.Font.Color = MigraDoc.DocumentObjectModel.Color.FromRgb(0, 0, 0);
                    Table plantMeasuresTable = section.AddTable();
                    float sectionWidth = (float)page.Width.Point;
                    GetPlantMeasuresTable(plantMeasuresTable, rd.PlantMeasures, sectionWidth);
                    section.AddParagraph("");
                }
            }

            DocumentRenderer renderer = new DocumentRenderer(migraDocument);
            Logger.I($"PdfService.Migradoc: Sections {migraDocument.Sections.Count}");
            // PrepareDocument lays out the whole section, and its page count replaces the manual
            // count so that overflow pages are also rendered.
            renderer.PrepareDocument();
            pagesCount = renderer.FormattedDocument.PageCount;

            // RenderPage takes 1-based page numbers and draws into the current graphics. A new
            // page is added only between rendered pages, so no empty page is left at the end.
            for (int pageIndex = 1; pageIndex <= pagesCount; pageIndex++) {
                renderer.RenderPage(graphics, pageIndex, PageRenderOptions.RenderContent);
                if (pageIndex < pagesCount) {
                    AddPage(document, settings, out PdfPage newPage, out XGraphics newGraphics, out float newYPosition);
                    page = newPage;
                    graphics = newGraphics;
                    yPosition = newYPosition;
                    graphics.DrawImage(reportHeader, 0, 0);
                }
            }

            // The caller owns the returned document; both export paths dispose of it with using.
            return document;
        }

        /// <summary>
        /// InitReportTemplate method to initialize PDF style and settings.
        /// </summary>
        private void InitReportTemplate() {
            // Init unicode support
            GlobalFontSettings.FontResolver = new FontProvider();

            // The font resolver is set before any XFont is created. If creating OpenSans throws,
            // Font stays null and the Helvetica set below is used instead.
            try {
                string fontName = "OpenSans";
                Font = new XFont(fontName, 9);
                FontSmall = new XFont(fontName, 7);
                FontBold = new XFont(fontName, 9, XFontStyleEx.Bold);
                FontTitle = new XFont(fontName, 16, XFontStyleEx.Bold);
                FontSubTitle = new XFont(fontName, 12, XFontStyleEx.Bold);
            } catch (Exception e) {
                Logger.E($"error loading pdf font for unicode", e);
            }

            if (Font == null) {
                Font = new XFont("Helvetica", 9);
                FontSmall = new XFont("Helvetica", 7);
                FontBold = new XFont("Helvetica", 9, XFontStyleEx.Bold);
                FontTitle = new XFont("Helvetica", 16, XFontStyleEx.Bold);
                FontSubTitle = new XFont("Helvetica", 12, XFontStyleEx.Bold);
            }
            // Text is drawn in solid black; table lines use a light grey brush.
            TextColorBrush = new XSolidBrush(XColor.FromArgb(Colors.Black.ToInt()));
            TableLineColorBrush = new XSolidBrush(XColor.FromArgb(170, 170, 170));
        }

        /// <summary>
        /// AddPage method to Add Page with margins and header
        /// </summary>
        private void AddPage(PdfDocument document, ReportSettings settings, out PdfPage pdfPage, out XGraphics pdfGraphics, out float yPosition) {
            // TrimMargins is given in millimetres (20 mm), unlike the point-based constants.
            // yPosition is returned so that callers start below the header area.
            pdfPage = document.Pages.Add();
            pdfGraphics = XGraphics.FromPdfPage(pdfPage);
            pdfPage.TrimMargins.All = XUnit.FromMillimeter(DOCUMENT_MARGIN);
            yPosition = HEADER_HEIGHT + ELEMENT_MARGIN;
        }

        /// <summary>
        /// The form is the page width wide and 75 points high. The banner comes from an embedded
        /// resource when BannerFilePath equals the platform default, from disk when the file
        /// exists, and is left out otherwise.
        /// </summary>
        private XForm GetReportHeaderCompanyDataAndLogo(PdfDocument document, PdfPage page, ReportSettings settings) {
            float reportHeaderHeight = HEADER_HEIGHT + ELEMENT_MARGIN;
            XForm reportHeader = new XForm(document, (XUnit)page.Width.Point, reportHeaderHeight);
            XGraphics reportHeaderGfx = XGraphics.FromForm(reportHeader);
            XImage img = null;

            if(settings.BannerFilePath == Functions.Prefs.APP_REPORT_BANNER_PATH.PlatformDefault(Microsoft.Maui.Controls.DependencyService.Get<IUtilInfo>())) {
                // The resource is looked up in the assembly that contains IShareService, using
                // BannerFilePath as the manifest resource name.
                using (Stream str = IntrospectionExtensions.GetTypeInfo(typeof(Report.IShareService)).Assembly.GetManifestResourceStream(settings.BannerFilePath)) {
                    img = XImage.FromStream(str);
                }
                Logger.I($"PdfService.GetReportHeader: using default logo {img.PixelWidth}x{img.PixelHeight} '{settings.BannerFilePath}'");
            } else if (File.Exists(settings.BannerFilePath)) {
                using (FileStream fileStream = new FileStream(settings.BannerFilePath, System.IO.FileMode.Open, System.IO.FileAccess.Read)) {
                    using (StreamReader reader = new StreamReader(fileStream)) {
                        img = XImage.FromStream(reader.BaseStream);
                    }
                }
                Logger.I($"PdfService.GetReportHeader: using custom logo {img.PixelWidth}x{img.PixelHeight} '{settings.BannerFilePath}'");
            }

            if(img != null) {
                // Pixel dimensions are used directly as point sizes, then scaled down to fit
                // without changing the aspect ratio.
                float x = img.PixelWidth;
                float y = img.PixelHeight;

                Logger.I($"PdfService.GetReportHeader: ratio correction {1}: {img.PixelWidth}x{img.PixelHeight}-->{x}x{y}");
                // For example, a 300×150 image has ratio 2, so it is drawn 65 high and 130 wide.
                if(y > HEADER_HEIGHT) {
                    float ratio = x / y;
                    Logger.I($"PdfService.GetReportHeader: ratio={ratio}. Resizing height {y}-->{HEADER_HEIGHT} and width {x}-->{y * ratio}");

                    y = HEADER_HEIGHT;
                    x = y * ratio;
                    Logger.I($"PdfService.GetReportHeader: correction ratio={ratio}. Width new={x}");
                }

                // A second fit for wide images: a 2000×60 image on a page 595 points wide has
                // ratio about 33.3, so it is drawn about 595×17.9.
                if (x > page.Width.Point) {
                    float ratio = x / y;
                    Logger.I($"PdfService.GetReportHeader: ratio={ratio}. Resizing width {x}-->{page.Width.Point} and height {y}-->{x / ratio}");

                    x = (float)page.Width.Point;
                    y = x / ratio;
                }

                Logger.I($"PdfService.GetReportHeader: pageheader={page.Width.Point}x{reportHeaderHeight}, img={x}x{y}");
                reportHeaderGfx.DrawImage(img, 0, 0, x, y);
            }

            // The company lines are drawn at x = 400 and y = 10, 20, 30, 40 and 50, on top of
            // whatever the banner covers.
            float r_y = ELEMENT_MARGIN;
            reportHeaderGfx.DrawString(settings.Company, Font, TextColorBrush, 400, r_y);
            r_y += TEXT_HEIGHT;
            reportHeaderGfx.DrawString(settings.CompanyAddress1, Font, TextColorBrush, 400, r_y);
            r_y += TEXT_HEIGHT;
            reportHeaderGfx.DrawString(settings.CompanyAddress2, Font, TextColorBrush, 400, r_y);
            r_y += TEXT_HEIGHT;
            reportHeaderGfx.DrawString(settings.CompanyAddress3, Font, TextColorBrush, 400, r_y);
            r_y += TEXT_HEIGHT;
            reportHeaderGfx.DrawString(settings.CompanyPhone, Font, TextColorBrush, 400, r_y);
            // Disposing the form's graphics finishes its content before GetReport draws the form
            // onto pages.
            reportHeaderGfx.Dispose();
            return reportHeader;
        }

        /// <summary>
        /// Returns "" when the record has no model and serial number, which makes GetReport skip
        /// the analyzer block. Otherwise it returns two "label: value" lines, each ending in "\n".
        /// </summary>
        private string GetAnalyzerString(ReportData rd) {
            string ret = "";
            if (rd.HasModelAndSerialNumber()) {
                ret += rd.HeaderMatrix[ReportData.HEADER_MODEL_ROW_INDEX, ReportData.LABEL_COLUMN_INDEX] + ": " + rd.HeaderMatrix[ReportData.HEADER_MODEL_ROW_INDEX, ReportData.VALUE_COLUMN_INDEX] + "\n";
                ret += rd.HeaderMatrix[ReportData.HEADER_SERIAL_NUMBER_ROW_INDEX, ReportData.LABEL_COLUMN_INDEX] + ": " + rd.HeaderMatrix[ReportData.HEADER_SERIAL_NUMBER_ROW_INDEX, ReportData.VALUE_COLUMN_INDEX] + "\n";
            }
            return ret;
        }

        /// <summary>
        /// Fills one row of three cells from consecutive HeaderMatrix row ranges. The QR layout
        /// reads labels from column 1 and values from column 2; the other layout uses the LABEL and
        /// VALUE column indexes.
        /// </summary>
        private void GetInfoTable(Table table, bool qr, ReportData rd, float sectionWidth) {
            if (qr) {
                GetDefTable(table, 3, VerticalAlignment.Top, sectionWidth);
                Row row = table.AddRow();
                string cell_1 = "";
                for (int j = ReportData.QR_HEADER_CLIENT_START_INDEX; j < ReportData.QR_HEADER_BURNER_START_INDEX; j++) {
                    cell_1 += rd.HeaderMatrix[j, 1] + ": " + rd.HeaderMatrix[j, 2] + "\n";
                }
                row.Cells[0].AddParagraph(cell_1);

                string cell_2 = "";
                for (int j = ReportData.QR_HEADER_BURNER_START_INDEX; j < ReportData.QR_HEADER_OPERATOR_START_INDEX; j++) {
                    cell_2 += rd.HeaderMatrix[j, 1] + ": " + rd.HeaderMatrix[j, 2] + "\n";
                }
                row.Cells[1].AddParagraph(cell_2);

                string cell_3 = "";
                for (int j = ReportData.QR_HEADER_OPERATOR_START_INDEX; j < ReportData.QR_HEADER_ROWS_LENGTH; j++) {
                    cell_3 += rd.HeaderMatrix[j, 1] + ": " + rd.HeaderMatrix[j, 2] + "\n";
                }
                row.Cells[2].AddParagraph(cell_3);
            } else {
                GetDefTable(table, 3, VerticalAlignment.Top, sectionWidth);
                Row row = table.AddRow();
                // When the matrix has no value column, the row is added but left empty.
                if (rd.HeaderMatrix.GetLength(1) > ReportData.VALUE_COLUMN_INDEX) {
                    string cell_1 = "";
                    for (int j = ReportData.HEADER_SERIAL_NUMBER_ROW_INDEX+1; j <= ReportData.HEADER_CUSTOMER_PHONE_ROW_INDEX; j++) {
                        string label = rd.HeaderMatrix[j, ReportData.LABEL_COLUMN_INDEX];
                        // A blank label gets no ": " separator in the first two cells. The third
                        // cell always adds one.
                        if (!string.IsNullOrWhiteSpace(label)) label += ": ";
                        cell_1 += label + rd.HeaderMatrix[j, ReportData.VALUE_COLUMN_INDEX] + "\n";
                    }
                    row.Cells[0].AddParagraph(cell_1);

                    string cell_2 = "";
                    for (int j = ReportData.HEADER_CUSTOMER_PHONE_ROW_INDEX+1; j <= ReportData.HEADER_BURNER_PHONE_ROW_INDEX; j++) {
                        string label = rd.HeaderMatrix[j, ReportData.LABEL_COLUMN_INDEX];
                        if (!string.IsNullOrWhiteSpace(label)) label += ": ";
                        cell_2 += label + rd.HeaderMatrix[j, ReportData.VALUE_COLUMN_INDEX] + "\n";
                    }
                    row.Cells[1].AddParagraph(cell_2);

                    string cell_3 = "";
                    for (int j = ReportData.HEADER_BURNER_PHONE_ROW_INDEX+1; j <= ReportData.HEADER_CONDITIONS_PHONE_ROW_INDEX_LAST; j++) {
                        cell_3 += rd.HeaderMatrix[j, ReportData.LABEL_COLUMN_INDEX] + ": " + rd.HeaderMatrix[j, ReportData.VALUE_COLUMN_INDEX] + "\n";
                    }
                    row.Cells[2].AddParagraph(cell_3);
                }
            }
        }

        /// <summary>
        /// Ceiling division that matches the chunking loop in GetReport: 10 samples give 3 tables,
        /// and the QR layout always gives 1.
        /// </summary>
        private int GetNumberOfAnalysisTable(bool qr, ReportData rd, ReportSettings settings) {
            if(qr) return 1;
            else return (int)Math.Ceiling(rd.GetSamplesCount(settings.ReportExportAvgSample)/(double)SAMPLES_PER_PAGE);
        }

        /// <summary>
        /// One row per DataMatrix row: the label with colons removed, then value and unit joined.
        /// Trim drops the trailing space when the unit is empty.
        /// </summary>
        private void GetQrAnalysisTable(Table table, ReportData rd, float sectionWidth) {
            GetDefTable(table, 2, VerticalAlignment.Center, sectionWidth);
            for (int i = 0; i < rd.DataMatrix.GetLength(0); i++) {
                Row row = table.AddRow();
                row.Cells[0].AddParagraph(GetValidDesc(rd.DataMatrix[i, 0]));
                row.Cells[1].AddParagraph((rd.DataMatrix[i, 1] + " " + rd.DataMatrix[i, 2]).Trim());
            }
        }

        /// <summary>
        /// Sample n of the record is read from DataMatrix column MU_COLUMN_INDEX + n. For
        /// firstSample 5 and 4 samples, columns MU+5 to MU+8 fill cells 2 to 5.
        /// </summary>
        private void GetAnalysisTable(Table table, ReportData rd, int firstSample, int lastSample, float sectionWidth) {
            GetDefTable(table, 6, VerticalAlignment.Center, sectionWidth);

            int samples = lastSample - firstSample + 1;
            // Outside 1 to 4 samples, the table keeps its columns but gets no rows.
            if (samples > 0 && samples <= SAMPLES_PER_PAGE) {
                for (int i = 0; i < rd.GetMeasuresCount(); i++) {
                    Row row = table.AddRow();

                    row.Cells[0].AddParagraph(ReportStringsManager.ReduceFontMobile(rd.DataMatrix[i, ReportData.LABEL_COLUMN_INDEX]));

                    if (!string.IsNullOrEmpty(rd.DataMatrix[i, ReportData.MU_COLUMN_INDEX])) {
                        row.Cells[1].AddParagraph(ReportStringsManager.ReduceFontMobile(rd.DataMatrix[i, ReportData.MU_COLUMN_INDEX]));
                    }

                    for (int j = 0; j < samples; j++) {
                        // Note values longer than 100 characters are cut to 100 and followed by
                        // "...". A null note passes through the null-conditional length check
                        // unchanged.
                        if(rd.DataMatrix[i, ReportData.TAG_COLUMN_INDEX] == "note") {
                            string note = rd.DataMatrix[i, ReportData.MU_COLUMN_INDEX + firstSample + j];
                            if (note?.Length > 100) note = note.Substring(0, 100) + "...";
                            row.Cells[2 + j].AddParagraph(note);
                        } else {
                            row.Cells[2 + j].AddParagraph(rd.DataMatrix[i, ReportData.MU_COLUMN_INDEX + firstSample + j]);
                        }
                    }

                }
            }
        }

        /// <summary>
        /// Adds one row for each row with a non-empty label, across all the plant-measure arrays.
        /// The value comes from the column right after the unit column. It returns the same table
        /// it was given.
        /// </summary>
        private Table GetPlantMeasuresTable(Table table, List<string[,]> plantMeasures, float sectionWidth) {
            GetDefTable(table, 6, VerticalAlignment.Center, sectionWidth);

            foreach (var plantMeasure in plantMeasures) {
                if (plantMeasure.GetLength(0) > 0) {
                    for (int j = 0; j < plantMeasure.GetLength(0); j++) {
                        if (!string.IsNullOrEmpty(plantMeasure[j, ReportData.LABEL_COLUMN_INDEX])) {
                            Row row = table.AddRow();

                            row.Cells[0].AddParagraph(ReportStringsManager.ReduceFontMobile(plantMeasure[j, ReportData.LABEL_COLUMN_INDEX]));

                            if (!string.IsNullOrEmpty(plantMeasure[j, ReportData.MU_COLUMN_INDEX])) {
                                row.Cells[1].AddParagraph(ReportStringsManager.ReduceFontMobile(plantMeasure[j, ReportData.MU_COLUMN_INDEX]));
                            }

                            if (!string.IsNullOrEmpty(plantMeasure[j, ReportData.MU_COLUMN_INDEX + 1])) {
                                row.Cells[2].AddParagraph(plantMeasure[j, ReportData.MU_COLUMN_INDEX + 1]);
                            }

                        }
                    }

                }
            }

            return table;
        }

        /// <summary>
        /// A one-column, one-row table holding the whole notes text in a single cell.
        /// </summary>
        private void GetNoteTable(Table table, string notes, float sectionWidth) {
            GetDefTable(table, 1, VerticalAlignment.Center, sectionWidth);

            Row row = table.AddRow();
            row.Cells[0].AddParagraph(notes);
        }

        /// <summary>
        /// Splits sectionWidth equally across the columns, so six columns on a 595-point page are
        /// about 99.2 points each. With sectionWidth 0, MigraDoc's default column width is used.
        /// </summary>
        private Table GetDefTable(Table table, int columnsCount, VerticalAlignment verticalAlignment, float sectionWidth = 0f) {
            table.LeftPadding = 2;
            table.RightPadding = 1;
            table.TopPadding = 1;
            table.BottomPadding = 1;
            table.Borders = new MigraDoc.DocumentObjectModel.Borders();
            table.Borders.Color = MigraDoc.DocumentObjectModel.Color.FromRgb(0, 0, 0);
            table.Borders.Visible = true;
            table.Borders.Width = 1;

            for (int colIndex = 0; colIndex < columnsCount; colIndex++) {
                if (sectionWidth > 0) {
                    table.AddColumn(Unit.FromPoint(sectionWidth / columnsCount));
                } else {
                    table.AddColumn();
                }

                ParagraphFormat format = new ParagraphFormat();
                format.Alignment = ParagraphAlignment.Left;
                table.Columns[colIndex].Format = format;
            }

            return table;
        }

        /// <summary>
        /// Removes every colon and then trims, so "Temp: " becomes "Temp".
        /// </summary>
        private string GetValidDesc(string desc) {
            desc = desc.Replace(":", "");
            desc = desc.Trim();
            return desc;
        }


        /// <summary>
        /// CallerMemberName fills caller with the calling method's name, so log lines read like
        /// "mergeAnalyzerRecords: Exporting …".
        /// </summary>
        private void RC_PDFX_I(string message, [CallerMemberName] string caller = "RC_PDFX_I") {
            Logger.I(caller + ": " + message);
        }

        private void RC_PDFX_E(string message, [CallerMemberName] string caller = "RC_PDFX_E") {
            Logger.E(caller + ": " + message);
        }
        #endregion
    }
}
