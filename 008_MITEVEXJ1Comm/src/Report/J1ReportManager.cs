/*
 * Turns one stored J1 record into the text matrices of a generic report. BindReportData first
 * fills a header matrix, which holds record, instrument, customer, site and intervention fields in
 * a single value column. It then fills a data matrix with one column per combustion sample. Each
 * column holds the sample's number or average label, its date and time, one value per measure, and
 * a note. For an AdE record, AdeFilter narrows the measure rows, and the shared strings helper is
 * switched to AdE mode before any value is read from it.
 */
using EllaLio.Core;
using EllaLio.Core.Data;
using EllaLio.Core.Data.Analyzer;
using EllaLio.Core.K1.Data.Analyzer;
using EllaLio.Core.Report;
using MITEVEX.J1Comm.Data;
using MITEVEX.J1Comm.Extensions;
using MITEVEX.Lang.Core;
using MITEVEX.Utility.Core;
using sw.j1grpc;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;


namespace MITEVEX.J1Comm.Report
{
    public class J1ReportManager : ReportManager
    {
        /// <summary>
        /// The dealer is left at its default value. The strings helper built from the country
        /// formats every value and alarm tag that BindReportData writes.
        /// </summary>
        public J1ReportManager(J1Country country) : base(default(DEALER_ENUM), e_AnalyzerType.J1)
        {
            reportStringsManager = new J1ReportStringsManager(country);
        }


        protected override ReportData BindReportData(MemorySlotLib record, byte[] bogus1, bool usingPrintList, string model,
                                                    string serialNum, List<SensorLib> sensors, Configuration5 bogus,
                                                    FuelLib fuel, byte altitudeMu, ANALYSIS_AVAIL_ENUM fraAnalysisAvailable, bool bogusH2, K1AnalyzerData bogusK1,
                                                    string notesForRecord,
                                                    Dictionary<uint, string> notes1based, IEnumerable<AnalysisDataElement> j1MeasList)
        {
            // Only J1 records can be bound. Any other record type is logged and gives null instead
            // of a report.
            var ri = record as J1Record;
            if (ri == null)
            {
                RPTMAN_E($"Can't convert {record} to record {ri}", "BindReportData");
                return null;
            }

            var result = new ReportData(LanguageManager.Instance.Culture.Name, record.Datetime, record.Number, family, record.IsAdE);


            // Keeps only the measures from j1MeasList that the record really holds, in order; each
            // one becomes one data row.
            List<J1MeasLabel> measList = ri.FilterMeasuresAndMUsReallyPresentOrdered(j1MeasList);

            // Gotta take the number of average samples (1) and so before starting the counter. Another +1 as because the samples
            // matrix index is counting from 1 and have the 0 as reserved
            var sampleMatrixColsCoumter = ReportData.MU_COLUMN_INDEX + 1 +
                record.Samples.Count(s => Record.IsCombustion(s.Type));

            int rowIndex = 0;
            int colIndex = ReportData.MU_COLUMN_INDEX; // col of the  "MU:" and then "1","2",..."9"
            // Besides the measures there are four rows: rows 0 to 2 hold the sample number, date
            // and time, and the last row holds the note. For example, 5 measures give 9 rows, with
            // the note on row 8.
            int firstDynamicRow = 4;
            int rowsCount = firstDynamicRow + measList.Count;
            // AdE records keep at most four measures, so the row count is recomputed from the
            // filtered list. The AdE flag on the strings helper must be set before GetValue runs
            // below.
            if (ri.IsAdE)
            {
                measList = AdeFilter(measList);
                rowsCount = firstDynamicRow + measList.Count;
                reportStringsManager.AdE = true;
            }
            else reportStringsManager.AdE = false;


            result.DataMatrix = new string[rowsCount, sampleMatrixColsCoumter];
            // The header has only one value column, at MU_COLUMN_INDEX + 1, beside the label
            // column.
            result.HeaderMatrix = new string[ReportData.HEADER_ROWS_TOTAL, ReportData.MU_COLUMN_INDEX + 2];

            // The altitude unit passed here comes from the same altitudeMu that converts the
            // altitude value below, so the label and the number agree.
            initMatrixValues(result.HeaderMatrix, result.DataMatrix, measList.Select(m => (byte)m.Measure).ToArray(),
                rowsCount - firstDynamicRow, sensors, null, DataStructsFunctions.AltitudeUnitS(altitudeMu), false, null, measList);


            // Header rows are filled in a fixed order through the post-incremented rowIndex, 20
            // rows in all, so inserting or moving a line shifts every row after it. Customer, site
            // and intervention texts are decoded from their byte form as UTF-8.
            result.HeaderMatrix[rowIndex++, colIndex + 1] = record.Number.ToString();
            result.HeaderMatrix[rowIndex++, colIndex + 1] = model;
            result.HeaderMatrix[rowIndex++, colIndex + 1] = serialNum;

            result.HeaderMatrix[rowIndex++, colIndex + 1] = Encoding.UTF8.GetString(ri.Customer.Ragionesociale.ToByteArray());
            result.HeaderMatrix[rowIndex++, colIndex + 1] = Encoding.UTF8.GetString(ri.Customer.Referente.ToByteArray());
            result.HeaderMatrix[rowIndex++, colIndex + 1] = Encoding.UTF8.GetString(ri.Customer.Telefono.ToByteArray());
            result.HeaderMatrix[rowIndex++, colIndex + 1] = Encoding.UTF8.GetString(ri.Customer.Email.ToByteArray());
            result.HeaderMatrix[rowIndex++, colIndex + 1] = Encoding.UTF8.GetString(ri.Customer.Note.ToByteArray());

            result.HeaderMatrix[rowIndex++, colIndex + 1] = Encoding.UTF8.GetString(ri.Site.Nomegeneratore.ToByteArray());
            result.HeaderMatrix[rowIndex++, colIndex + 1] = Encoding.UTF8.GetString(ri.Site.ManufacturerEquip.ToByteArray());
            result.HeaderMatrix[rowIndex++, colIndex + 1] = Encoding.UTF8.GetString(ri.Site.ModelEquip.ToByteArray());
            result.HeaderMatrix[rowIndex++, colIndex + 1] = Encoding.UTF8.GetString(ri.Site.SerialEquip.ToByteArray());
            result.HeaderMatrix[rowIndex++, colIndex + 1] = Encoding.UTF8.GetString(ri.Site.Note.ToByteArray());

            result.HeaderMatrix[rowIndex++, colIndex + 1] = Encoding.UTF8.GetString(ri.Intervento.Nomeoperatore.ToByteArray());
            result.HeaderMatrix[rowIndex++, colIndex + 1] = DataStructsFunctions.UnitConv_Altitude((float)ri.Intervento.Altitude, altitudeMu).ToString();
            result.HeaderMatrix[rowIndex++, colIndex + 1] = ri.Intervento.Rhair.ToString();
            result.HeaderMatrix[rowIndex++, colIndex + 1] = fuel.Name ?? LangConsts.DEFAULT_VALUE;
            result.HeaderMatrix[rowIndex++, colIndex + 1] = Encoding.UTF8.GetString(ri.Intervento.Note.ToByteArray());
            result.HeaderMatrix[rowIndex++, colIndex + 1] = ((byte)fuel.Phase).ToString() ?? "3";
            result.HeaderMatrix[rowIndex++, colIndex + 1] = ri.Customer.ToAddress();

            // Any header value left null or empty, such as a blank customer phone, is replaced
            // with translation "1000".
            for (int r = 0; r < ReportData.HEADER_ROWS_TOTAL; r++)
            {
                if (string.IsNullOrEmpty(result.HeaderMatrix[r, colIndex + 1]))
                {
                    result.HeaderMatrix[r, colIndex + 1] = LanguageManager.Instance.GetTranslation("1000");
                }
            }

            // Only combustion samples get a column, which matches the count used to size the
            // matrix. The first sample goes to MU_COLUMN_INDEX + 1, and each later one moves one
            // column to the right.
            foreach (var record2 in record.Samples.Where(s => Record.IsCombustion(s.Type)))
            {

                // Each sample starts again at row 0 of its own column.
                rowIndex = 0;

                // An average sample shows translation 1132 instead of its number.
                result.DataMatrix[rowIndex++, colIndex + 1] = record2.IsAverage ? LanguageManager.Instance[1132, false] : record2.Number.ToString();
                result.DataMatrix[rowIndex++, colIndex + 1] = record2.Date;
                result.DataMatrix[rowIndex++, colIndex + 1] = record2.Time;


                // data
                for (int o = 0; o < measList.Count && rowIndex < result.DataMatrix.GetLength(0) - 1; o++)
                {
                    // For an AdE record, a sample that fails IsAdEValid gets an empty cell for
                    // each measure, with one log entry per measure, so the rows stay aligned. The
                    // loop above stops one row short of the end, so the note row is never used by
                    // a measure.
                    if (record.IsAdE && !record.IsAdEValid(record2.Number))
                    {
                        RPTMAN_E($"Invalid ADE record #{record?.Number}: '{record?.Client}'", "BindReportData");
                        result.DataMatrix[rowIndex, colIndex + 1] = "";
                        rowIndex++;
                    }
                    else
                    {
                        try
                        {
                            bool alarmed;
                            // The index rowIndex++ is evaluated before GetValue runs. If GetValue
                            // throws, the row is still used up and the cell stays unwritten, so
                            // later measures keep their own rows.
                            result.DataMatrix[rowIndex++, colIndex + 1] = reportStringsManager.GetValue((byte)measList[o].Measure, record2, fuel, null, measList[o], out alarmed);
                            // The alarm flag from GetValue is stored under the measure's tag by
                            // TryAdd.
                            result.AlarmsVolatile.TryAdd(reportStringsManager.GetTag((byte)measList[o].Measure, measList[o]), alarmed);
                        }
                        catch (Exception e)
                        {
                            RPTMAN_E("Sample error " + e, "BindReportData");
                        }
                    }
                }
                // The note is looked up by the sample's Number. A null dictionary, a missing key
                // or a null note all give an empty cell in the last row.
                if (notes1based?.ContainsKey(record2.Number) == true)
                    result.DataMatrix[rowIndex++, colIndex + 1] = notes1based[record2.Number] ?? "";
                else
                    result.DataMatrix[rowIndex++, colIndex + 1] = "";


                colIndex++;
            }


            return result;
        }

        /// <summary>
        /// Builds a new list with the first Cd, C2ott, C2h6 and Csv entries, in that fixed order
        /// whatever the input order. Types that are absent are skipped, and duplicates after the
        /// first are dropped. For example, [Csv, X, Cd, Cd] gives [Cd, Csv].
        /// </summary>
        private List<J1MeasLabel> AdeFilter(List<J1MeasLabel> j1MeasList)
        {
            var j1MeasList1 = new List<J1MeasLabel>();
            for (int i = 0; i < j1MeasList.Count; i++)
            {
                if (j1MeasList[i].Measure == MeasureType.Cd)
                {
                    j1MeasList1.Add(j1MeasList[i]);
                    break;
                }
            }
            for (int i = 0; i < j1MeasList.Count; i++)
            {
                if (j1MeasList[i].Measure == MeasureType.C2ott)
                {
                    j1MeasList1.Add(j1MeasList[i]);
                    break;
                }
            }
            for (int i = 0; i < j1MeasList.Count; i++)
            {
                if (j1MeasList[i].Measure == MeasureType.C2h6)
                {
                    j1MeasList1.Add(j1MeasList[i]);
                    break;
                }
            }
            for (int i = 0; i < j1MeasList.Count; i++)
            {
                if (j1MeasList[i].Measure == MeasureType.Csv)
                {
                    j1MeasList1.Add(j1MeasList[i]);
                    break;
                }
            }
            return j1MeasList1;
        }
    }
}
