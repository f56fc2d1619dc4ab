using EllaLio.Core.Commands;
using EllaLio.Core.Communication;
using EllaLio.Core.Data.Analyzer;
using EllaLio.Core.K1.Data.Analyzer;
using EllaLio.Core.Report;
using MITEVEX.Lang.Core;
using CsvHelper;
using CsvHelper.Configuration;
using MITEVEX.Utility.Core;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using EllaLio.Core.Utils;
using System.Collections.Concurrent;
using sw.j1grpc;
using Google.Protobuf.Reflection;
using MITEVEX.VCom.CoreCM;

namespace EllaLio.Core.K1.Report
{
    /// <summary>
    /// Builds K1 report tables from a stored memory slot.
    /// </summary>
    public class K1ReportManager : ReportManager
    {
        internal K1ReportManager(DEALER_ENUM? dealer)
            : base(dealer, e_AnalyzerType.K1)
        {

            reportStringsManager = new K1ReportStringsManager(dealer);
        }

        protected override ReportData BindReportData(MemorySlotLib memorySlot, byte[] analysesListAll, bool usePrintList, string model, string serialNum, List<SensorLib> bogusens, Configuration5 bogus,
            FuelLib fuel, byte altitudeMu, ANALYSIS_AVAIL_ENUM fraAnalysisAvail, bool H2, K1AnalyzerData k1Adata, string notesForRecord = null, Dictionary<uint, string> notes1based = null, IEnumerable<AnalysisDataElement> j1MeasList = null)
        {
            // Unsupported measure types are filtered out first, so the data row count below
            // depends on the filtered list, not the input.
            byte[] analysesList = K1DataStructsFunctions.Analysis2Reports(analysesListAll);
            int analysesRows = analysesList.Count();
            K1Memory k1mem = memorySlot as K1Memory;

            // A slot that is not a K1Memory gets this report back with no header or data matrices
            // assigned.
            ReportData reportData = new ReportData(LanguageManager.Instance.Culture.Name, memorySlot.Datetime, memorySlot.Number,
                EllaLio.Core.Data.Analyzer.e_AnalyzerType.K1, false);
            if (k1mem != null)
            {
                // Example: with MU_COLUMN_INDEX 1 and 3 samples, cols is 5 and samples fill
                // columns 2 to 4.
                int cols = ReportData.MU_COLUMN_INDEX + 1 + k1mem.Samples.Count; // Measure units + min col + sample columns
                int i = 0;

                // DATA POSITIONS
                int j = ReportData.MU_COLUMN_INDEX;
                // The four extra rows hold the measure index, date, time and note around the
                // analysis rows.
                int lineOffset = 4;
                int rows = lineOffset + analysesRows;

                reportData.DataMatrix = new string[rows, cols];

                // HEADER ROWS               
                reportData.HeaderMatrix = new string[ReportData.HEADER_ROWS_TOTAL, ReportData.MU_COLUMN_INDEX + 2];

                // Initialization runs before the value cells are written, so anything it places in
                // those cells is overwritten below.
                initMatrixValues(reportData.HeaderMatrix, reportData.DataMatrix, analysesList, rows - lineOffset, bogusens, bogus, K1DataStructsFunctions.MU((MeasUnitType)altitudeMu), H2, k1Adata);

                // Line 1 Model Info: Memory n | Model | Serial n°
                reportData.HeaderMatrix[i++, j + 1] = k1mem.Number.ToString();
                reportData.HeaderMatrix[i++, j + 1] = model;
                reportData.HeaderMatrix[i++, j + 1] = serialNum;

                // Not relevant
                reportData.HeaderMatrix[i++, j + 1] = "";
                reportData.HeaderMatrix[i++, j + 1] = "";
                reportData.HeaderMatrix[i++, j + 1] = "";
                reportData.HeaderMatrix[i++, j + 1] = "";
                reportData.HeaderMatrix[i++, j + 1] = "";
                reportData.HeaderMatrix[i++, j + 1] = "";
                reportData.HeaderMatrix[i++, j + 1] = "";
                reportData.HeaderMatrix[i++, j + 1] = "";
                reportData.HeaderMatrix[i++, j + 1] = "";
                reportData.HeaderMatrix[i++, j + 1] = "";
                // Header cells are filled strictly in row order; inserting or removing a line
                // shifts every later header row.
                reportData.HeaderMatrix[i++, j + 1] = "";

                // REPORT HEADER
                // Line xx: Altitude | Relative humidity | Fuel | FuelComment
                reportData.HeaderMatrix[i++, j + 1] = k1mem.Conditions.Altitude.ToString();
                reportData.HeaderMatrix[i++, j + 1] = k1mem.Conditions.RHair.ToString();
                reportData.HeaderMatrix[i++, j + 1] = fuel != null ? fuel.Name : LangConsts.DEFAULT_VALUE;
                reportData.HeaderMatrix[i++, j + 1] = notesForRecord;

                // Fuel Phase
                reportData.HeaderMatrix[i++, j + 1] = fuel != null ? ((byte)fuel.Phase).ToString() : ((byte)COMB_PHASE_ENUM.ANY).ToString();

                // HEADER CELL CHECK
                for (int h = 0; h < ReportData.HEADER_ROWS_TOTAL; h++)
                {
                    // Blank header cells, including the placeholder rows and a null note, get a
                    // localized default text.
                    if (string.IsNullOrWhiteSpace(reportData.HeaderMatrix[h, j + 1]))
                    {
                        reportData.HeaderMatrix[h, j + 1] = LanguageManager.Instance.GetTranslation("1000");
                    }
                }
                // DATA MATRIX
                foreach (var slot in k1mem.Samples)
                {
                    // Row index restarts for every sample; only the column advances between
                    // samples.
                    i = 0;

                    // Averaged samples show a localized label instead of their number in the first
                    // row.
                    if (slot.IsAverage == false)
                    {
                        // 1 Measure Index
                        reportData.DataMatrix[i++, j + 1] = slot.Number.ToString();
                    }
                    else
                    {
                        // 1 Measure Index
                        reportData.DataMatrix[i++, j + 1] = LanguageManager.Instance.GetTranslation("1132");
                    }

                    // 2 Date
                    reportData.DataMatrix[i++, j + 1] = slot.Date;
                    // 3 Time
                    reportData.DataMatrix[i++, j + 1] = slot.Time;

                    // The row bound keeps the last row free for the note, so analyses never
                    // overwrite it.
                    for (int analysis = 0; analysis < analysesList.Length && i < reportData.DataMatrix.GetLength(0) - 1; analysis++)
                    {
                        reportData.DataMatrix[i++, j + 1] = reportStringsManager.GetValue(analysesList[analysis], slot, null, str:null, null, out bool alarm);
                        // TryAdd keeps the alarm flag of the first sample seen for each tag; later
                        // samples do not replace it.
                        reportData.AlarmsVolatile.TryAdd(reportStringsManager.GetTag(analysesList[analysis], null), alarm);
                    }

                    // Note index
                    if ((notes1based!= null) && (notes1based.ContainsKey(slot.Number)))
                    {
                        // Notes are keyed by the sample's 1-based number; a null note is written
                        // as an empty cell.
                        reportData.DataMatrix[i++, j+1] = notes1based[slot.Number] ?? "";
                    }
                    else
                    {
                        reportData.DataMatrix[i++, j+1] = "";
                    }
                    j++;
                }
            }
            return reportData;
        }
    }
}
