/*
 * Loads a CSV, XLS or XLSX file into a DataTable. The table's first two columns are a Boolean
 * "Select" flag and an int "Number", followed by one string column per source column.
 * DataLoaderTask first reads every row into a list of string lists, storing null for a row that
 * failed. It then builds the table from that list and reports progress, per-row errors and
 * completion through ProgressNotifier, passing along the shared cancellation source that its read
 * loops poll. A separate constructor instead opens a workbook for WriteSample, WriteCell and
 * WriteUnitTest, which edit one sheet and save it to another path.
 */
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using MITEVEX.Utility.Core;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace MITEVEX.WPF.CSV
{
    public class CsvExcelLoader
    {
        /// <summary>
        /// Signature of every notification: the row counter so far, an exception for a failed row
        /// or a failed load (otherwise null), the last computed percent, the finished table
        /// (non-null only on the successful final call), the running error count, done set true on
        /// the last call whether it succeeded or failed, and the cancellation source the receiver
        /// may cancel.
        /// </summary>
        public delegate void ProgressNotifierDelegate(Boolean previewMode, int rowIndex1based, Exception pex, int progressPercent, DataTable table, int rowErrorsCounter, Boolean done, CancellationTokenSource cancelToken);
        /// <summary>
        /// Polled by both read loops and handed to the receiver in each notification. Cancelling it
        /// stops reading, after which the table is still built from the rows read so far. It is
        /// replaced in the finally block once cancelled, so a later run starts uncancelled.
        /// </summary>
        private CancellationTokenSource _CancelToken = null;
        public string FileCompletePath { get; private set; }
        public char Separator { get; }
        public Char? TextQualifier { get; private set; }
        public Boolean PreviewMode { get; set; }
        public Boolean FirstRowHeader { get; set; }
        public DataTable Table { get; set; }
        public ProgressNotifierDelegate ProgressNotifier { get; }

        /// <summary>
        /// With previewMode the load runs synchronously, so Table is set and every notification has
        /// fired before the constructor returns. Otherwise it runs through Task.Run, and the
        /// notifier is invoked from a thread-pool thread while the caller continues.
        /// </summary>
        public CsvExcelLoader(string fileCompletePath, char separator, char? textQualifier, Boolean previewMode, Boolean firstRowHeader, ProgressNotifierDelegate progressNotifier)
        {
            this.FileCompletePath = fileCompletePath;
            this.Separator = separator;
            this.TextQualifier = textQualifier;
            this.PreviewMode = previewMode;
            this.FirstRowHeader = firstRowHeader;
            this.ProgressNotifier = progressNotifier;

            this._CancelToken = new CancellationTokenSource();

            if (previewMode)
                DataLoaderTask();
            else
                Task.Run(DataLoaderTask);
        }   
        
        /// <summary>
        /// Uses a comma separator, no text qualifier and the first row as header, and loads
        /// synchronously with no notifier. Failures are then only logged, and Table stays unset.
        /// </summary>
        public CsvExcelLoader(string fileCompletePath)
        {
            this.FileCompletePath = fileCompletePath;
            Separator = ',';
            TextQualifier = null;
            PreviewMode = false;
            FirstRowHeader = true;
            ProgressNotifier = null;

            this._CancelToken = new CancellationTokenSource();
            DataLoaderTask();
        }
        
        /// <summary>
        /// Loads no data; it only opens the workbook used by WriteSample, WriteCell and
        /// WriteUnitTest. The uni1 flag only selects this overload.
        /// </summary>
        public CsvExcelLoader(string unitTesterCompletePath, Boolean uni1)
        {
            this.FileCompletePath = unitTesterCompletePath;
            Separator = ',';
            TextQualifier = null;
            PreviewMode = false;
            FirstRowHeader = true;
            ProgressNotifier = null;

            this._CancelToken = new CancellationTokenSource();

            using (FileStream fileStream = new FileStream(FileCompletePath, FileMode.Open, FileAccess.Read))
            {
                // .XLS in any letter case opens in the binary HSSF format; every other extension
                // is opened as XSSF.
                if (Path.GetExtension(FileCompletePath).ToUpperInvariant() == ".XLS")
                    this.hssfworkbook = new HSSFWorkbook(fileStream);
                else
                    this.hssfworkbook = new XSSFWorkbook(fileStream);
            }
            // GetSheetAt is zero-based, so this picks the sixth sheet, which every later write
            // targets.
            this.sheet = this.hssfworkbook.GetSheetAt(5);
        }
        
        private void DataLoaderTask()
        {
            // Progress params
            int rowProgressIndex = 0;
            // Kept outside the try so the outer catch can report how far the load got.
            int rowProgressPercent = 0;
            int errorsCounter = 0;
            // Widest row seen. It fixes how many data columns the table gets, since CSV rows may
            // differ in length and Excel rows may have gaps.
            int columnsMax = 0;

            // Table rows
            List<List<String>> tableData = new List<List<string>>();

            // Any exception that escapes from here reaches the outer catch, which logs it and
            // sends a final done notification with the exception and no table. This covers a
            // missing or empty file, an unsupported extension, an unreadable workbook or a failure
            // while building the table.
            try
            {
                // Input file exist?
                if (!File.Exists(FileCompletePath))
                    throw new FileNotFoundException();

                // Input file not empty?
                Int64 totalRead = 0;
                FileInfo fileInfo = new FileInfo(FileCompletePath);
                // An empty file is reported with the same exception type as a missing one.
                if (fileInfo.Length == 0)
                    throw new FileNotFoundException();

                // Detect the file format
                if (Path.GetExtension(FileCompletePath).ToUpperInvariant() == ".CSV")
                {
                    // Read csv
                    using (StreamReader streamReader = new StreamReader(FileCompletePath))
                    {
                        // Skip first row?
                        if (FirstRowHeader)
                            rowProgressIndex = -1;

                        // Read cycle
                        while (!streamReader.EndOfStream && !this._CancelToken.IsCancellationRequested)
                        {
                            // Stop for preview mode
                            if (PreviewMode && rowProgressIndex > 5)
                                break;

                            // Read a line
                            string line = streamReader.ReadLine();
                            // When FirstRowHeader is set the counter starts at -1, so the header
                            // line reports 0 and data lines count from 1; blank lines are counted
                            // too. The preview check stops once the counter passes 5: with a
                            // header, 7 lines are read (the header plus 6), without one, 6.
                            rowProgressIndex++;
                            if (!string.IsNullOrWhiteSpace(line))
                            {
                                try
                                {
                                    // Progress
                                    rowProgressPercent = (int)(100 * totalRead / fileInfo.Length);
                                    // The percent is taken before the current line's bytes are
                                    // added, so the first line always computes 0; the floor keeps
                                    // it at 1. For example, 500 of 2000 bytes counted gives 25.
                                    if (rowProgressPercent < 1)
                                        rowProgressPercent = 1;
                                    // Adds the line's UTF-8 byte length to the running total that
                                    // is compared against the file size.
                                    totalRead += System.Text.Encoding.UTF8.GetByteCount(line);
                                    ProgressNotifier?.Invoke(
                                        PreviewMode,
                                        rowProgressIndex,
                                        null,
                                        rowProgressPercent,
                                        null,
                                        errorsCounter,
                                        false,
                                        this._CancelToken
                                    );

                                    // Columns
                                    string[] strColumns = line.Split(Separator);
                                    if (strColumns.Length == 0)
                                        continue;

                                    // Columns max : for csv the rows can have different cols
                                    if (strColumns.Length > columnsMax)
                                        columnsMax = strColumns.Length;

                                    // The row 
                                    List<string> rowCurrent = new List<string>();

                                    for (int colIndex = 0; colIndex < strColumns.Length; colIndex++)
                                    {
                                        // Trim text qualifier
                                        if (this.TextQualifier != null)
                                        {
                                            char textQualifier = (Char)this.TextQualifier;
                                            // Trim removes every leading and trailing qualifier
                                            // character, not just one pair, so with '"' the field
                                            // ""a"" becomes a.
                                            strColumns[colIndex] = strColumns[colIndex].Trim(textQualifier);
                                        }
                                        rowCurrent.Add(strColumns[colIndex]);
                                    }
                                    // Rows are kept in file order, and their position in tableData
                                    // later becomes the Number column.
                                    tableData.Add(rowCurrent);
                                }
                                catch (Exception ex)
                                {
                                    errorsCounter++;
                                    // The null entry keeps the row's position and marks it as
                                    // failed; table building turns it into a row with Select false
                                    // and no data.
                                    tableData.Add(null);
                                    // Reports the failing row with its exception, then continues
                                    // with the next line; done stays false.
                                    ProgressNotifier?.Invoke(
                                        PreviewMode,
                                        rowProgressIndex,
                                        ex,
                                        rowProgressPercent,
                                        null,
                                        errorsCounter,
                                        false,
                                        this._CancelToken
                                    );
                                }
                            }
                        }
                    }
                }
                else if (
                    Path.GetExtension(FileCompletePath).ToUpperInvariant() == ".XLS" ||
                    Path.GetExtension(FileCompletePath).ToUpperInvariant() == ".XLSX") // For excel
                {
                    // Read excel    
                    IWorkbook excelFile;
                    // Same extension rule as the test constructor: .XLS uses HSSF and .XLSX uses
                    // XSSF.
                    using (FileStream fstream = new FileStream(FileCompletePath, FileMode.Open, FileAccess.Read))
                    {
                        if (Path.GetExtension(FileCompletePath).ToUpperInvariant() == ".XLS")
                            excelFile = new HSSFWorkbook(fstream);
                        else
                            excelFile = new XSSFWorkbook(fstream);
                    }

                    // Only the first sheet is read.
                    ISheet sheet = excelFile.GetSheetAt(0);
                    // PhysicalNumberOfRows counts the rows actually defined in the sheet, which
                    // are the rows the enumerator yields, so it serves as the progress
                    // denominator.
                    int totalRows = sheet.PhysicalNumberOfRows;
                    IEnumerator rows = sheet.GetRowEnumerator();

                    if (totalRows > 0) // Check if sheet is empty
                        while (rows.MoveNext() &&
                        !this._CancelToken.IsCancellationRequested)
                        {
                            // Per-row try: a failing row is logged, counted and stored as null,
                            // and reading continues. Here the counter starts at 0 even when
                            // FirstRowHeader is set, so preview stops after 6 rows including the
                            // header.
                            try
                            {
                                // Stop for preview mode
                                if (PreviewMode && rowProgressIndex > 5)
                                    break;

                                // Standard reading
                                IRow row = (IRow)rows.Current;
                                rowProgressIndex++;
                                // Integer percent by row count: row 50 of 200 gives 25, while row
                                // 1 of 200 gives 0, which is raised to 1 below.
                                rowProgressPercent = (100 * rowProgressIndex) / totalRows;
                                if (rowProgressPercent < 1)
                                    rowProgressPercent = 1;
                                ProgressNotifier?.Invoke(
                                    PreviewMode,
                                    rowProgressIndex,
                                    null,
                                    rowProgressPercent,
                                    null,
                                    errorsCounter,
                                    false,
                                    this._CancelToken
                                );

                                // Columns
                                if (row.LastCellNum > columnsMax)
                                    columnsMax = row.LastCellNum;

                                // The row 
                                List<string> rowCurrent = new List<string>();
                                // LastCellNum is one more than the last cell's zero-based index,
                                // so this walks every position up to the last used cell. A row
                                // with no cells reports -1 and yields an empty list.
                                for (int colIndex = 0; colIndex < row.LastCellNum; colIndex++)
                                {
                                    ICell cell = row.GetCell(colIndex);
                                    // GetCell returns null where a row has no cell; a null string
                                    // is added instead, so later cells keep their column
                                    // positions.
                                    string cellText = null;
                                    if (cell != null)
                                    {
                                        // ToString gives the cell's text form; for a formula cell
                                        // this is the formula text, not its value.
                                        cellText = cell.ToString();

                                        // Trim text qualifier
                                        if (this.TextQualifier != null)
                                        {
                                            char textQualifier = (Char)this.TextQualifier;
                                            cellText = cellText.Trim(textQualifier);
                                        }
                                    }
                                    rowCurrent.Add(cellText);
                                }
                                tableData.Add(rowCurrent);
                            }
                            catch (Exception ex)
                            {
                                Logger.E(ex, "CSVExcelLoade.Row#{Row}", rowProgressIndex);
                                errorsCounter++;
                                tableData.Add(null);
                                ProgressNotifier?.Invoke(
                                    PreviewMode,
                                    rowProgressIndex,
                                    ex,
                                    rowProgressPercent,
                                    null,
                                    errorsCounter,
                                    false,
                                    this._CancelToken
                                );
                            }
                        }
                }
                else
                    throw new FileFormatException();

                // Build data table
                this.Table = new DataTable("csv");

                // Add Columns
                this.Table.Columns.Add("Select", typeof(Boolean));
                // Columns 0 and 1 are fixed, which is why row values are written at colIndex + 2
                // below.
                this.Table.Columns.Add("Number", typeof(int));
                
                // With a header, tableData[0] supplies the column names and is not added as a row.
                // Each later entry becomes a row whose Number is its index, so the first data row
                // is numbered 1.
                if (FirstRowHeader)
                {
                    // Detect dynamically the number of columns
                    for (int rowIndex = 0; rowIndex < tableData.Count; rowIndex++)
                    {
                        // Add columns headers from first row
                        if (rowIndex == 0)
                        {
                            // Header to skip
                            if (tableData[0] == null)
                            {
                                // A header row that failed to read yields plain numbered names
                                // "1", "2" and so on up to columnsMax.
                                for (int colIndex = 0; colIndex < columnsMax; colIndex++)
                                    this.Table.Columns.Add((colIndex + 1).ToString(), typeof(string));
                            }
                            else
                            {
                                for (int colIndex = 0; colIndex < columnsMax; colIndex++)
                                {
                                    // Positions beyond the header's length, and blank header
                                    // cells, fall back to the plain number.
                                    if (colIndex < tableData[0].Count &&
                                        !string.IsNullOrWhiteSpace(tableData[0][colIndex]))
                                    {
                                        // The position prefix makes the text passed to
                                        // SafeASCIIName differ per column even when header texts
                                        // repeat. For example, "Temp" in column 2 gives "_2_Temp";
                                        // DataTable rejects duplicate column names.
                                        this.Table.Columns.Add(MITEVEX.Utility.Core.Utility.SafeASCIIName(
                                            "_" + 
                                            (colIndex + 1).ToString() + 
                                            "_" + 
                                            tableData[0][colIndex]), typeof(string));
                                    }
                                    else
                                        this.Table.Columns.Add((colIndex + 1).ToString(), typeof(string));
                                }
                            }
                        }
                        else
                        {
                            // Populate visual rows table
                            DataRow dataRow = this.Table.NewRow();

                            // if row skip?
                            if (tableData[rowIndex] == null)
                            {
                                // A failed row is kept but unselected, with only Number filled.
                                dataRow[0] = false;
                                dataRow[1] = rowIndex;
                            }
                            else
                            {
                                dataRow[0] = true;
                                dataRow[1] = rowIndex;
                                // Writes only as many cells as this row has; a shorter row leaves
                                // its remaining columns as DBNull.
                                for (int colIndex = 0; colIndex < tableData[rowIndex].Count; colIndex++)
                                    dataRow[colIndex + 2] = tableData[rowIndex][colIndex];
                            }
                            this.Table.Rows.Add(dataRow);
                        }
                    }
                }
                else
                {
                    // Detect dynamically the number of columns
                    for (int colIndex = 0; colIndex < columnsMax; colIndex++)
                        this.Table.Columns.Add((colIndex + 1).ToString(), typeof(string));

                    // Populate visual rows table
                    for (int rowIndex = 0; rowIndex < tableData.Count; rowIndex++)
                    {
                        // Without a header every entry is a data row, so Number starts at 0 here.
                        DataRow dataRow = this.Table.NewRow();

                        // if row skip?
                        if (tableData[rowIndex] == null)
                        {
                            dataRow[0] = false;
                            dataRow[1] = rowIndex;
                        }
                        else
                        {
                            dataRow[0] = true;
                            dataRow[1] = rowIndex;

                            // Column number
                            for (int colIndex = 0; colIndex < tableData[rowIndex].Count; colIndex++)
                                dataRow[colIndex + 2] = tableData[rowIndex][colIndex];
                        }
                        this.Table.Rows.Add(dataRow);
                    }
                }
                
                // Load completed
                ProgressNotifier?.Invoke(
                    PreviewMode,
                    rowProgressIndex,
                    null,
                    100,
                    this.Table,
                    errorsCounter,
                    true,
                    this._CancelToken
                );
            }
            catch (Exception ex)
            {
                // Whole-load failure: the final call carries done true with the exception and no
                // table. The percent is the last one computed, which is 0 if no row was read.
                Logger.E(ex, "CSVExcelLoade.Generic");
                ProgressNotifier?.Invoke(
                    PreviewMode,
                    rowProgressIndex,
                    ex,
                    rowProgressPercent,
                    null,
                    errorsCounter,
                    true,
                    this._CancelToken
                );
            }
            finally
            {
                // Reset cancel state
                if (this._CancelToken.IsCancellationRequested)
                    this._CancelToken = new CancellationTokenSource();
            }
        }

        /// <summary>
        /// Zero-based cell indexes that WriteSample uses to pick the column; for example, O2 writes
        /// to the third cell of the row.
        /// </summary>
        public enum e_CSVCol
        {
            Tflue = 1,
            O2 = 2,
            COppm = 3,
            COrif = 4,
            DeltaT = 8,
            NOppm = 9,
            NOrif = 10,
            Lambda = 13,
            Tair = 16,
            Et_EU_LHV = 17,
            Et_USA_HHV = 20,
            Ec = 23,
            NOx = 25,
            NOxRif = 28,
            NO2ppm = 68
        }

        #region Unit tester

        /// <summary>
        /// Workbook opened by the test constructor, HSSF or XSSF depending on the file extension.
        /// </summary>
        IWorkbook hssfworkbook;
        /// <summary>
        /// Sheet at index 5 of that workbook; it is the target of WriteSample and WriteCell.
        /// </summary>
        ISheet sheet;
        /// <summary>
        /// Usable only after the test constructor, since sheet is null otherwise. The row index is
        /// 9 + sampleNum1based, so sample 1 lands in zero-based row 10. That row and cell must
        /// already exist, because GetRow and GetCell return null for undefined ones. A null value
        /// writes the text ABSENT instead of a number.
        /// </summary>
        public void WriteSample(uint sampleNum1based, e_CSVCol column, double? valNullable)
        {
            ICell cell = this.sheet.GetRow((int)(9 + sampleNum1based)).GetCell((int)column);
            if (valNullable != null)
            {
                double value = (Double)valNullable;
                cell.SetCellValue(value);
            }
            else
                cell.SetCellValue("ABSENT");
        }

        /// <summary>
        /// Call after the writes: formulas are recalculated so their cached results reflect the new
        /// samples, then the whole workbook is saved to path, replacing any existing file there.
        /// </summary>
        public void WriteUnitTest(string path)
        {
            // This will evaluate all Cell 'formula', so the value updates to the latest.
            XSSFFormulaEvaluator.EvaluateAllFormulaCells(this.hssfworkbook);

            // Wrtie file on HD
            using (FileStream fileStream = new FileStream(path, FileMode.Create, FileAccess.Write))
            {
                this.hssfworkbook.Write(fileStream);
            }
        }

        /// <summary>
        /// x is the zero-based column and y the zero-based row; both must already exist, and the
        /// value is stored as text.
        /// </summary>
        public void WriteCell(int x, int y, string val)
        {
            this.sheet.GetRow(y).GetCell(x).SetCellValue(val);
        }
        #endregion
    }
}
