/*
 * Turns report data held as string matrices (a header matrix, a data matrix and optional
 * plant-measure matrices) into delimited text files, with the separator taken from
 * settings.ReportDataSeparator, and returns the paths it wrote. ExportData chooses a layout from
 * the format mode and the settings. In the analyzer unified flow, the reports are merged into one
 * file or written one file per report; the analyzer split flow and PC mode write a single report
 * in a transposed layout. ExportDataQr writes one file per report using fixed header row ranges.
 * All analyzer layouts share the header writer, and all writers finish by either replacing or
 * appending to a file.
 */
using CsvHelper;
using CsvHelper.Configuration;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using MITEVEX.Utility.Core;
using AnalyzerReportCsvFlowType = EllaLio.Core.Report.CSV_REPORT_TYPE_FORMAT;

namespace EllaLio.Core.Report
{
    /// <summary>
    /// CSV formatted export
    /// </summary>
    public class CSVReportCreator : IReportCreator
    {
        #region Singleton
        /// <summary>
        /// Holds the single shared creator, built on the first read of Instance and reused after
        /// that.
        /// </summary>
        private static CSVReportCreator instance;

        /// <summary>
        /// Private so that the only way to get an instance is through Instance.
        /// </summary>
        private CSVReportCreator() { }

        public static CSVReportCreator Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new CSVReportCreator();
                }
                return instance;
            }
        }
        #endregion

        /// <summary>
        /// Returns the paths written. The list is empty when toExport is null, the path is blank,
        /// nothing qualified, or an exception was caught and logged. PC mode returns null when the
        /// list is empty or the first report has no DataMatrix, so callers must handle both null
        /// and empty.
        /// </summary>
        public List<string> ExportData(List<ReportData> toExport, string fullFilePath, ReportSettings settings, CSV_REPORT_TYPE_FORMAT csvMode)
        {
            List<string> exportedFiles = new List<string>();
            if (toExport != null && (!string.IsNullOrWhiteSpace(fullFilePath)))
            {
                try
                {
                    switch (csvMode)
                    {
                        case CSV_REPORT_TYPE_FORMAT.ANALYZER:
                            // In the unified flow, FileSplitStrategy decides between one file for
                            // all reports and one file per report. Each branch ends with its own
                            // break, so control never falls into the PC case.
                            if (settings.CsvReportFlow == AnalyzerReportCsvFlowType.UNIFIED)
                            {
                                if (settings.FileSplitStrategy == AnalyzerReportFileCreationType.ONE_FILE)
                                    mergeAnalyzerRecords(toExport, fullFilePath, settings, ref exportedFiles);
                                else
                                    separateAnalyzerRecords(toExport, fullFilePath, settings, ref exportedFiles);
                                break;
                            }
                            else
                            {
                                // Split flow: a single report is exported in the transposed table layout
                                if (toExport != null && toExport.Count == 1 && toExport[0].DataMatrix != null && !string.IsNullOrEmpty(fullFilePath))
                                {
                                    // Wipe existing file to prevent appending to old sessions
                                    try { if (System.IO.File.Exists(fullFilePath)) System.IO.File.Delete(fullFilePath); } catch { }

                                    // Split flow does something only when exactly one report with
                                    // a DataMatrix is given. With zero reports, or two or more,
                                    // nothing is written and the returned list stays empty. The
                                    // file was deleted just above, so the append below starts a
                                    // new file. If that delete failed silently, the append adds to
                                    // the old content.
                                    StringBuilder sb = new StringBuilder();

                                    // 1. Write Header Start (Metadata)
                                    if (toExport[0].HeaderMatrix != null)
                                    {
                                        // The header is optional here, unlike in csvAnalyzer. When
                                        // it is present, two blank lines separate it from the
                                        // transposed data.
                                        WriteHeader(toExport[0].HeaderMatrix, sb, settings);
                                        sb.AppendLine();
                                        sb.AppendLine();
                                    }

                                    // 2. Write Data
                                    csvPC(toExport[0], settings, sb, true); // Pass true for analyzerMode
                                    System.IO.File.AppendAllText(fullFilePath, sb.ToString(), Encoding.UTF8);
                                    exportedFiles.Add(fullFilePath);
                                }
                                break;
                            }
                        case CSV_REPORT_TYPE_FORMAT.PC:
                            // toExport is already known to be non-null from the outer check. This
                            // test adds the empty-list and missing-matrix cases, which return null
                            // rather than an empty list.
                            if (toExport == null || toExport.Count == 0 || toExport[0]?.DataMatrix == null)
                            {
                                return null;
                            }

                            System.Text.StringBuilder sbPc = new System.Text.StringBuilder();
                            // With analyzerMode false, the label column produces no line. The unit
                            // column produces the combined "Label/MU" line only when
                            // VolatileColumnsNameCSV is set.
                            csvPC(toExport[0], settings, sbPc, false); // Pass false

                            // This appends and never deletes first, so repeated PC exports to the
                            // same path keep adding to the same file.
                            AppendToFile(fullFilePath, sbPc);
                            exportedFiles.Add(fullFilePath);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    // The log records the exception. Any paths added before the failure stay in
                    // the returned list.
                    RC_CSV_E($"Generic skipping {toExport?.Count} reportDatas to export on path:'{fullFilePath}': {ex}");
                }
            }
            return exportedFiles;
        }

        /// <summary>
        /// Only ANALYZER mode produces files; any other mode returns an empty list. Exceptions
        /// outside qrAnalyzerRecords' own per-report handling are swallowed without logging.
        /// </summary>
        public List<string> ExportDataQr(List<ReportData> toExport, string fullFilePath, ReportSettings settings, CSV_REPORT_TYPE_FORMAT csvMode)
        {
            List<string> exportedFiles = new List<string>();
            if (toExport != null && (!string.IsNullOrWhiteSpace(fullFilePath)))
            {
                try
                {
                    switch (csvMode)
                    {
                        case CSV_REPORT_TYPE_FORMAT.ANALYZER:
                            // Always one file per report
                            qrAnalyzerRecords(toExport, fullFilePath, settings, ref exportedFiles);
                            break;
                    }
                }
                catch { }
            }
            return exportedFiles;
        }

        /// <summary>
        /// Builds one file holding every report, with three blank lines between reports. The path
        /// is passed by value, so the timestamp renaming below changes only this method's copy. The
        /// final path is added to paths.
        /// </summary>
        private void mergeAnalyzerRecords(List<ReportData> toExport, string csv, ReportSettings settings, ref List<string> paths)
        {
            RC_CSV_I($"Exporting {toExport?.Count} reportDatas to export on path:'{csv}'");
            if (toExport == null || toExport.Count == 0 || string.IsNullOrEmpty(csv))
            {
                RC_CSV_E($"Error exporting {toExport?.Count} reportDatas to export on path:'{csv}'");
                return;
            }
            StringBuilder sb = new StringBuilder();

            #region Name with timestamp
            // The prefix uses the pattern yyyyMMdd_HHmmss. It takes the report's own RecDate when
            // there is a single report and the current time otherwise. For example, "report.csv"
            // becomes "yyyyMMdd_HHmmss_report.csv" in the same folder.
            if (settings.ReportAnalyzerTimestamp)
            {
                if (toExport.Count == 1)
                    csv = Path.Combine(Path.GetDirectoryName(csv), toExport[0].RecDate.ToString("yyyyMMdd_HHmmss") + "_" + Path.GetFileName(csv));
                else
                    csv = Path.Combine(Path.GetDirectoryName(csv), DateTime.Now.ToString("yyyyMMdd_HHmmss") + "_" + Path.GetFileName(csv));
            }
            #endregion

            #region Wipe existing file (Start Fresh)
            try
            {
                if (File.Exists(csv)) File.Delete(csv);
            }
            catch { }
            #endregion

            // The gap check compares references. If the last report object also appears earlier in
            // the list, that earlier occurrence gets no gap after it.
            foreach (ReportData reportData in toExport)
            {
                // A report with a null header or data matrix adds nothing here, but the blank
                // separator lines are still appended around it.
                csvAnalyzer(reportData, sb, settings);

                if (toExport.Count > 1)
                    if (reportData != toExport[toExport.Count - 1])
                    {
                        sb.AppendLine();
                        sb.AppendLine();
                        sb.AppendLine();
                    }
            }

            writeToFile(csv, sb);
            paths.Add(csv);
        }

        /// <summary>
        /// Writes one file per report. Reports missing either matrix are logged and skipped. Each
        /// file name is derived from the same base path csv, and every path written is added to
        /// paths.
        /// </summary>
        private void separateAnalyzerRecords(List<ReportData> toExport, string csv, ReportSettings settings, ref List<string> paths)
        {
            RC_CSV_I($"Exporting {toExport?.Count} reportDatas to export on path:'{csv}'");

            if (toExport == null || toExport.Count == 0 || string.IsNullOrEmpty(csv))
            {
                RC_CSV_E($"Error exporting {toExport?.Count} reportDatas to export on path:'{csv}'");
                return;
            }
            string originalCVS = csv;
            foreach (ReportData reportData in toExport)
            {
                if (reportData.HeaderMatrix == null || reportData.DataMatrix == null)
                {
                    RC_CSV_E($"Skipping null RD exporting {toExport?.Count} reportDatas to export on path:'{csv}'");
                    continue;
                }

                // Resetting to the base path each iteration keeps one report's name from carrying
                // into the next.
                originalCVS = csv;

                StringBuilder sb = new StringBuilder();

                csvAnalyzer(reportData, sb, settings);

                string special_file_name = "";
                // An ADE report with exactly one sample gets a suffix taken from the data-number
                // row in the first sample column (MU_COLUMN_INDEX + 1). That suffix is used only
                // by the timestamp naming below.
                if (reportData.IsAde && reportData.GetSamplesCount(settings.ReportExportAvgSample) == 1)
                    special_file_name = "_" + reportData.DataMatrix[ReportData.DATA_NUMBER_ROW_INDEX, ReportData.MU_COLUMN_INDEX + 1];

                #region Name with timestamp
                if (settings.ReportAnalyzerTimestamp)
                {
                    if (toExport.Count == 1)
                        originalCVS = Path.Combine(Path.GetDirectoryName(csv), toExport[0].RecDate.ToString("yyyyMMdd_HHmmss") + "_" + Path.GetFileNameWithoutExtension(csv) + special_file_name + Path.GetExtension(csv));
                    else
                        originalCVS = Path.Combine(Path.GetDirectoryName(csv), DateTime.Now.ToString("yyyyMMdd_HHmmss") + "_" + Path.GetFileNameWithoutExtension(csv) + special_file_name + Path.GetExtension(csv));
                }
                #endregion

                #region Name with progressive counter
                // With several reports, each report's RecDate is appended to the name. For
                // example, with timestamp naming on, "out.csv" becomes "<now>_out_<RecDate>.csv".
                // Two reports with the same RecDate and the same current-second prefix produce the
                // same path, and the later write replaces the earlier one.
                if (toExport.Count > 1)
                    originalCVS = Path.Combine(Path.GetDirectoryName(originalCVS), Path.GetFileNameWithoutExtension(originalCVS) + "_" + reportData.RecDate.ToString("yyyyMMdd_HHmmss") + Path.GetExtension(originalCVS));
                #endregion

                writeToFile(originalCVS, sb);
                paths.Add(originalCVS);
            }
        }

        /// <summary>
        /// QR Mode: Always generates N files (1 per ReportData)
        /// </summary>
        private void qrAnalyzerRecords(List<ReportData> toExport, string csv, ReportSettings settings, ref List<string> paths)
        {
            // Writes one file per report, whatever the settings. The first report gets the base
            // name and later ones get "_index": for a base "qr.csv" and three reports, the files
            // are qr.csv, qr_1.csv and qr_2.csv. The index keeps names distinct even when the
            // timestamp prefix is the same second.
            for (int i = 0; i < toExport.Count; i++)
            {
                ReportData report = toExport[i];

                // Suffix logic: first file has none, the following ones get their index
                string suffix = (i > 0) ? "_" + i.ToString() : ""; // e.g. _1, _2

                string finalPath;
                if (settings.ReportAnalyzerTimestamp)
                {
                    // Timestamp + Counter
                    finalPath = Path.Combine(Path.GetDirectoryName(csv), DateTime.Now.ToString("yyyyMMdd_HHmmss") + "_" + Path.GetFileNameWithoutExtension(csv) + suffix + Path.GetExtension(csv));
                }
                else
                {
                    finalPath = Path.Combine(Path.GetDirectoryName(csv), Path.GetFileNameWithoutExtension(csv) + suffix + Path.GetExtension(csv));
                }

                // Failures are handled per report. A report that throws is logged, its path is not
                // added, and the loop moves on to the next report.
                try
                {
                    string separator = settings.ReportDataSeparator;
                    StringBuilder sb = new StringBuilder();

                    // 1. Client Data
                    if (report.HeaderMatrix != null)
                    {
                        // Client rows run from QR_HEADER_CLIENT_START_INDEX up to, but not
                        // including, the burner start. Columns 1 and 2 are written as name and
                        // value with the separator stripped from both, so a value can never add an
                        // extra column. A null cell throws here and is caught below.
                        for (int k = ReportData.QR_HEADER_CLIENT_START_INDEX; k < ReportData.QR_HEADER_BURNER_START_INDEX; k++)
                        {
                            string line = report.HeaderMatrix[k, 1].Replace(separator, "") + separator + report.HeaderMatrix[k, 2].Replace(separator, "") + separator;
                            sb.AppendLine(line);
                        }

                        sb.AppendLine(); //SPACE

                        // 2. Burner Data
                        for (int k = ReportData.QR_HEADER_BURNER_START_INDEX; k < ReportData.QR_HEADER_OPERATOR_START_INDEX; k++)
                        {
                            // Burner rows cover the half-open range from the burner start to the
                            // operator start, in the same two-cell format.
                            string line = report.HeaderMatrix[k, 1].Replace(separator, "") + separator + report.HeaderMatrix[k, 2].Replace(separator, "") + separator;
                            sb.AppendLine(line);
                        }

                        sb.AppendLine(); //SPACE

                        // 3. Operator Data
                        for (int k = ReportData.QR_HEADER_OPERATOR_START_INDEX; k < ReportData.QR_HEADER_ROWS_LENGTH; k++)
                        {
                            // Operator rows run up to QR_HEADER_ROWS_LENGTH, which is assumed to
                            // be within HeaderMatrix's row count.
                            string line = report.HeaderMatrix[k, 1].Replace(separator, "") + separator + report.HeaderMatrix[k, 2].Replace(separator, "") + separator;
                            sb.AppendLine(line);
                        }
                    }

                    // 4. Analyzer Content (Samples) - Only if DataMatrix exists (Full Analysis)
                    if (report.DataMatrix != null)
                    {
                        sb.AppendLine(); //SPACE

                        // Columns 0, 1 and 2 of every data row are taken as label, value and unit.
                        // Only the label is cleaned by getValidDesc; the value and unit are
                        // written as they are.
                        for (int k = 0; k < report.DataMatrix.GetLength(0); k++)
                        {
                            string label = getValidDesc(report.DataMatrix[k, 0], separator);
                            string val = report.DataMatrix[k, 1];
                            string mu = report.DataMatrix[k, 2];

                            string currentLine = label + separator + val + separator + mu + separator;
                            sb.AppendLine(currentLine);
                        }
                    }

                    writeToFile(finalPath, sb);
                    paths.Add(finalPath);
                }
                catch (Exception ex)
                {
                    Logger.E("Csv qr error", ex);
                    continue;
                }
            }
        }

        /// <summary>
        /// Writes one report in analyzer layout: header rows, then sample rows, then plant
        /// measures. If the report, either matrix, or sb is null, nothing is written.
        /// </summary>
        private void csvAnalyzer(ReportData rd, StringBuilder sb, ReportSettings settings)
        {
            if (rd == null || rd.HeaderMatrix == null || rd.DataMatrix == null || sb == null)
            {
                return;
            }

            string currentLine;
            string separator = settings.ReportDataSeparator;

            WriteHeader(rd.HeaderMatrix, sb, settings);

            // Samples are written only when enabled and GetSamplesCount, called with
            // ReportExportAvgSample, returns a positive count.
            if (settings.ReportAnalyzerExportSamples)
            {
                int samplesCount = rd.GetSamplesCount(settings.ReportExportAvgSample);

                if (samplesCount > 0)
                {
                    // The blank gap is added only when WriteHeader could have written rows, which
                    // needs one of these two flags.
                    if (settings.ReportAnalyzerExportAnalyzerData || settings.ReportAnalyzerExportPlantData)
                    {
                        sb.AppendLine();
                        sb.AppendLine();
                    }

                    for (int i = 0; i < rd.DataMatrix.GetLength(0); i++)
                    {
                        currentLine = "";

                        // Each row is cut off after the samples. For example, with samplesCount 3
                        // it covers LABEL_COLUMN_INDEX through MU_COLUMN_INDEX + 3. Every cell,
                        // including the last, is followed by the separator.
                        for (int j = ReportData.LABEL_COLUMN_INDEX; j < ReportData.MU_COLUMN_INDEX + 1 + samplesCount; j++)
                        {
                            currentLine += rd.DataMatrix[i, j] + separator;
                        }
                        sb.AppendLine(currentLine);
                    }
                }
            }

            if (settings.ReportAnalyzerExportPlantMeasures && rd.PlantMeasures != null && rd.PlantMeasures.Count > 0)
            {
                // This gap is added whenever a preceding section was enabled, even if that section
                // ended up writing nothing.
                if (settings.ReportAnalyzerExportAnalyzerData || settings.ReportAnalyzerExportPlantData || settings.ReportAnalyzerExportSamples)
                {
                    sb.AppendLine();
                    sb.AppendLine();
                }

                foreach (string[,] measure in rd.PlantMeasures)
                {
                    for (int i = 0; i < measure.GetLength(0); i++)
                    {
                        currentLine = "";

                        // Rows with an empty label are dropped entirely.
                        if (!string.IsNullOrEmpty(measure[i, ReportData.LABEL_COLUMN_INDEX]))
                        {
                            currentLine += measure[i, ReportData.LABEL_COLUMN_INDEX] + separator;

                            // An empty unit still writes an empty cell, so the value stays in the
                            // same column. With ";" as the separator, this gives "Label;;Value;"
                            // rather than "Label;Value;".
                            if (!string.IsNullOrEmpty(measure[i, ReportData.MU_COLUMN_INDEX]))
                                currentLine += measure[i, ReportData.MU_COLUMN_INDEX] + separator + measure[i, ReportData.MU_COLUMN_INDEX + 1] + separator;
                            else
                                currentLine += separator + measure[i, ReportData.MU_COLUMN_INDEX + 1] + separator;

                            sb.AppendLine(currentLine);
                        }
                    }
                    // A single blank line separates measure matrices. The last matrix is found by
                    // reference, so it gets none.
                    if (measure != rd.PlantMeasures[rd.PlantMeasures.Count - 1]) sb.AppendLine();
                }
            }
        }

        /// <summary>
        /// Rows up to and including HEADER_SERIAL_NUMBER_ROW_INDEX are written only when
        /// ReportAnalyzerExportAnalyzerData is set, and later rows only when
        /// ReportAnalyzerExportPlantData is set. With both flags off, nothing is written. Each row
        /// becomes label, unit and value cells, each followed by the separator.
        /// </summary>
        private static void WriteHeader(string[,] HeaderMatrix, StringBuilder sb, ReportSettings settings)
        {
            string separator = settings.ReportDataSeparator;

            for (int rdh_i = 0; rdh_i < HeaderMatrix.GetLength(0); rdh_i++)
            {
                if ((settings.ReportAnalyzerExportAnalyzerData && rdh_i <= ReportData.HEADER_SERIAL_NUMBER_ROW_INDEX) ||
                    ((settings.ReportAnalyzerExportPlantData) && rdh_i > ReportData.HEADER_SERIAL_NUMBER_ROW_INDEX))
                {
                    string currentLine = "";

                    // An empty label still writes its separator, so the unit and value stay
                    // aligned under the other rows' columns.
                    if (!string.IsNullOrEmpty(HeaderMatrix[rdh_i, ReportData.LABEL_COLUMN_INDEX]))
                    {
                        currentLine += HeaderMatrix[rdh_i, ReportData.LABEL_COLUMN_INDEX] + separator;
                    }
                    else
                    {
                        currentLine += separator;
                    }

                    // For example, with ";" as the separator, a label "Temp", unit "C" and value
                    // "20" give "Temp;C;20;". An empty unit gives "Temp;;20;".
                    if (!string.IsNullOrEmpty(HeaderMatrix[rdh_i, ReportData.MU_COLUMN_INDEX]))
                        currentLine += HeaderMatrix[rdh_i, ReportData.MU_COLUMN_INDEX] + separator + HeaderMatrix[rdh_i, ReportData.MU_COLUMN_INDEX + 1] + separator;
                    else
                        currentLine += separator + HeaderMatrix[rdh_i, ReportData.MU_COLUMN_INDEX + 1] + separator;


                    sb.AppendLine(currentLine);
                }
            }
        }

        /// <summary>
        /// Replaces the file with the builder's content. A failed delete is ignored because
        /// WriteAllText overwrites an existing file anyway. Exceptions from the write go to the
        /// caller.
        /// </summary>
        private void writeToFile(string csv, StringBuilder sb)
        {
            if (!string.IsNullOrEmpty(csv) && sb != null)
            {
                if (File.Exists(csv))
                    try { File.Delete(csv); }
                    catch { }
                File.WriteAllText(csv, sb.ToString(), Encoding.UTF8);
            }
        }

        /// <summary>
        /// Creates the file if it is missing, or adds to its end if it exists.
        /// </summary>
        private void AppendToFile(string csv, StringBuilder sb)
        {
            if (!string.IsNullOrEmpty(csv) && sb != null)
            {
                File.AppendAllText(csv, sb.ToString(), Encoding.UTF8);
            }
        }

        /// <summary>
        /// Transposed table export: each DataMatrix column becomes one line.
        /// The start and end date rows are joined in a single cell.
        /// </summary>
        private void csvPC(ReportData rd, ReportSettings settings, StringBuilder sb, bool analyzerMode)
        {
            string currentLine;
            // Transposes the data matrix so that each column from LABEL_COLUMN_INDEX to the last
            // becomes one output line, with one cell per row. Columns before LABEL_COLUMN_INDEX
            // are never written.
            string separator = settings.ReportDataSeparator;

            for (int j = ReportData.LABEL_COLUMN_INDEX; j < rd.DataMatrix.GetLength(1); j++)
            {
                currentLine = "";

                // If j > MU, it is a data column.
                // The Date Column spans 2 rows (Start and End).

                for (int i = 0; i < rd.DataMatrix.GetLength(0); i++)
                {
                    // Columns up to MU_COLUMN_INDEX hold names and units. Later columns are sample
                    // values.
                    if (j <= ReportData.MU_COLUMN_INDEX)
                    {
                        // Header columns (Label, MU)
                        if (analyzerMode)
                        {
                            // Analyzer: Label and MU columns are written separately
                            if (j == ReportData.LABEL_COLUMN_INDEX)
                            {
                                // The date row and the row after it are joined into one cell. For
                                // example, start "08:00" and end "09:00" become "08:00 - 09:00;".
                                // The check on the row count keeps this from reading past the last
                                // row.
                                if (i == ReportData.DATA_DATE_ROW_INDEX && rd.DataMatrix.GetLength(0) > i + 1)
                                {
                                    // Body[i] is Start, [i+1] is End. Joined in one cell.
                                    currentLine += rd.DataMatrix[i, j] + " - ";
                                    // The extra increment consumes the end row, so the loop does
                                    // not write it again as a separate cell.
                                    i++;
                                    currentLine += rd.DataMatrix[i, j] + separator;
                                }
                                else
                                {
                                    currentLine += rd.DataMatrix[i, j] + separator;
                                }
                            }
                            else if (j == ReportData.MU_COLUMN_INDEX)
                            {
                                if (i == ReportData.DATA_DATE_ROW_INDEX && rd.DataMatrix.GetLength(0) > i + 1)
                                {
                                    // Body[i] is Start, [i+1] is End. Joined in one cell.
                                    currentLine += rd.DataMatrix[i, j] + " - ";
                                    i++;
                                    currentLine += rd.DataMatrix[i, j] + separator;
                                }
                                else
                                {
                                    // Regular MU
                                    currentLine += rd.DataMatrix[i, j] + separator;
                                }
                            }
                        }
                        else
                        {
                            // PC: Label and MU are combined into a single "Label/MU" line
                            if (j == ReportData.MU_COLUMN_INDEX && settings.VolatileColumnsNameCSV)
                            {
                                // MU empty -> label only
                                if (string.IsNullOrEmpty(rd.DataMatrix[i, j]))
                                {
                                    // The start-end join happens only when the date row's unit is
                                    // empty. A date row with a unit falls to the "Label/MU" form
                                    // and is not joined.
                                    if (i == ReportData.DATA_DATE_ROW_INDEX && rd.DataMatrix.GetLength(0) > i + 1)
                                    {
                                        // Body[i] is Start, [i+1] is End. Joined in one cell.
                                        currentLine += rd.DataMatrix[i, j - 1] + " - ";
                                        i++;
                                        currentLine += rd.DataMatrix[i, j - 1] + separator;
                                    }
                                    else
                                    {
                                        currentLine += rd.DataMatrix[i, j - 1] + separator;
                                    }
                                }
                                else
                                {
                                    // The label is read from the column just before the unit
                                    // column, giving cells such as "Name/Unit;".
                                    currentLine += rd.DataMatrix[i, j - 1] + "/" + rd.DataMatrix[i, j] + separator;
                                }
                            }
                        }
                    }
                    else
                    {
                        // Data Columns (Samples)
                        if (i == ReportData.DATA_DATE_ROW_INDEX && rd.DataMatrix.GetLength(0) > i + 1)
                        {
                            // Body[i] is Start, [i+1] is End. Joined in one cell.
                            currentLine += rd.DataMatrix[i, j] + " - ";
                            // This join and skip also apply to sample columns, so every line has
                            // the same number of cells.
                            i++;
                            currentLine += rd.DataMatrix[i, j] + separator;
                        }
                        else
                        {
                            currentLine += rd.DataMatrix[i, j] + separator;
                        }
                    }
                }
                // Write line only if it has content
                if (!string.IsNullOrEmpty(currentLine))
                {
                    // In PC mode, the label column, and the unit column when
                    // VolatileColumnsNameCSV is off, collect nothing and are dropped here. In the
                    // other cases, each row appends at least a separator.
                    sb.AppendLine(currentLine);
                }
            }
        }

        /// <summary>
        /// Removes colons and separator occurrences, then trims. For example, "Flow: " becomes
        /// "Flow". A null desc throws.
        /// </summary>
        private string getValidDesc(string desc, string separator)
        {
            desc = desc.Replace(":", "");
            desc = desc.Replace(separator, "");
            desc = desc.Trim();

            return desc;
        }

        #region Log
        /// <summary>
        /// Prefixes each message with the calling member's name, which is filled in by
        /// CallerMemberName, before handing it to Logger.
        /// </summary>
        private void RC_CSV_I(string message, [System.Runtime.CompilerServices.CallerMemberName] string caller = "RC_CSV_I")
        {
            Logger.I(caller + ": " + message);
        }

        private void RC_CSV_E(string message, [System.Runtime.CompilerServices.CallerMemberName] string caller = "RC_CSV_E")
        {
            Logger.E(caller + ": " + message);
        }
        #endregion
    }
}
