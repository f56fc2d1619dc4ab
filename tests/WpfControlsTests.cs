/*
 * Tests CsvExcelLoader, which reads a CSV or Excel file into a DataTable and reports through a
 * callback; the tests only watch the done flag, the exception and the table. With both flags true
 * the load finishes inside the constructor, so asserts can follow at once. With both false it runs
 * on another thread, and the test waits for the done signal. Each table gets Select and Number
 * columns ahead of the data columns.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using MITEVEX.WPF.CSV;
using NPOI.XSSF.UserModel;
using Xunit;

namespace AASW17.Tests
{
    // 015's CSV/Excel loader (no WPF type is touched): the table the CSV mapping screen previews and imports.
    public class WpfControlsTests
    {
        /// <summary>
        /// Each call makes its own temporary directory, so files from different tests never clash.
        /// </summary>
        static string TempFile(string extension) => Path.Combine(Directory.CreateTempSubdirectory().FullName, "data" + extension);

        [Fact]
        public void CsvWithHeaderAndQualifierLoadsIntoTable()
        {
            var path = TempFile(".csv");
            // A header row, one data row, a blank line and a row with a third field that has no
            // header.
            File.WriteAllLines(path, new[] { "\"Tflue\";\"O2 %\"", "\"120.5\";\"3.2\"", "", "\"118\";\"3.4\";\"x\"" });
            DataTable done = null;
            var loader = new CsvExcelLoader(path, ';', '"', true, true, (preview, row, ex, pct, table, errors, isDone, cancel) => { if (isDone) done = table; });

            Assert.Same(loader.Table, done);
            // Header names get their position as a prefix, "O2 %" is cut to "O2", and the unnamed
            // third field gets the column "3".
            Assert.Equal(new[] { "Select", "Number", "_1_Tflue", "_2_O2", "3" }, loader.Table.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
            // The blank line yields no row.
            Assert.Equal(2, loader.Table.Rows.Count);
            // With a header, Number counts from 1, and a short row leaves DBNull in its missing
            // cell.
            Assert.Equal(new object[] { true, 1, "120.5", "3.2", DBNull.Value }, loader.Table.Rows[0].ItemArray);
            Assert.Equal(new object[] { true, 2, "118", "3.4", "x" }, loader.Table.Rows[1].ItemArray);
        }

        [Fact]
        public void ExcelFirstSheetLoadsWithoutHeader()
        {
            var path = TempFile(".xlsx");
            var workbook = new XSSFWorkbook();
            var sheet = workbook.CreateSheet("s");
            sheet.CreateRow(0).CreateCell(0).SetCellValue("A1");
            var row = sheet.CreateRow(1);
            row.CreateCell(0).SetCellValue("A2");
            row.CreateCell(1).SetCellValue(7);
            using (var fs = File.Create(path))
                workbook.Write(fs);

            // Not a preview: it loads on a worker thread and tells when done.
            using var loaded = new System.Threading.ManualResetEventSlim();
            var loader = new CsvExcelLoader(path, ',', null, false, false, (preview, r, ex, pct, table, errors, isDone, cancel) => { if (isDone) loaded.Set(); });
            // Waits up to ten seconds; the test fails if the done callback never fires.
            Assert.True(loaded.Wait(10000));

            // Select and Number plus two data columns, because the widest row has two cells.
            Assert.Equal(4, loader.Table.Columns.Count);
            Assert.Equal(new object[] { true, 0, "A1", DBNull.Value }, loader.Table.Rows[0].ItemArray);
            // Without a header, Number counts from 0, and the numeric cell 7 comes back as the
            // string "7".
            Assert.Equal(new object[] { true, 1, "A2", "7" }, loader.Table.Rows[1].ItemArray);
        }

        [Fact]
        public void EmptyFileIsReportedAsDoneWithErrorAndNoTable()
        {
            var path = TempFile(".csv");
            File.WriteAllText(path, "");
            Exception error = null;
            bool finished = false;
            // An empty file still ends with isDone set, but the callback carries a
            // FileNotFoundException and no table is built.
            var loader = new CsvExcelLoader(path, ';', null, true, true, (preview, row, ex, pct, table, errors, isDone, cancel) => { finished = isDone; error = ex; });

            Assert.True(finished);
            Assert.IsType<FileNotFoundException>(error);
            Assert.Null(loader.Table);
        }
    }
}
