/*
 * Drives a CSV import screen that turns CSV rows into customer records and saves the chosen ones.
 * LoadCSV stores the file path and parsing settings, and ProgressNotifier receives each progress
 * report with any parsed table. For every CSV row, ExamplesReload substitutes the row's values
 * into each mapping expression, evaluates it, and builds an Examples row carrying a TabCustomer
 * and a TabSito. Setting FamilyChoose rebuilds Mappings and the Examples columns, so it has to
 * happen before any rows are remapped. ImportData saves the selected rows through the memories
 * service, and a shared CancellationTokenSource lets leaving the page or StopImportCommand halt
 * either phase.
 */
using EllaLio.Core.Data.Analyzer;
using EllaLio.Core.Data.Attributes;
using EllaLio.Core.Data.Models;
using AASW15.Interfaces;
using AASW15.Models;
using AASW15.Models.J1;
using AASW15.Services;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Extensions.Logging;
using Microsoft.Maui.Controls;
using MITEVEX.Lang.Core;
using MITEVEX.Utility.Core;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Threading;
using System.Text;
using System.Threading.Tasks;
using System.IO;
using System.Windows.Input;
using AASW15.Localization;

namespace AASW15.ViewModels.WPF
{
    public partial class CSVMappingViewModel : BaseContentViewModel
    {



        /// <summary>
        /// Store that ImportData uses to save each selected customer and, in Novo mode, its site.
        /// </summary>
        private IMemoriesService _Memo;

        /// <summary>
        /// Full path of the CSV file. It is null whenever the path last passed to LoadCSV did not
        /// exist.
        /// </summary>
        private string _CSVFile;
        private string _ImportLog;
        private bool _ImportDataEnabled = false;
        private bool _Mapping = true;
        private bool _MappingConfirmed = false;
        private int _ErrorsCounter = 0;
        private int _RowsCounter = 0;

        /// <summary>
        /// Shared cancellation source. ProgressNotifier adopts the caller's source on the first
        /// row, and ImportData replaces it with a fresh one; OnDisappearing and StopImportCommand
        /// cancel whichever source is current.
        /// </summary>
        private CancellationTokenSource _CancelToken;
        private bool _Importing = false;

        private bool _CSVPreviewMode = false;

        /// <summary>
        /// The integer values are the ones stored in FamilyChoose, which starts at -1 while no
        /// family is chosen.
        /// </summary>
        public enum e_CSVArchiveMode
        {
            Chemist = 0,
            Novo = 1
        }

        public CSVMappingViewModel(ILoggerFactory logP, IUtilInfo util, IMessenger messenger, IPrefService prefs, IUIService uiService, IUIDialog dialog, IShellNavigationService navigation, IMemoriesService memo, IVComService vcomService, bool showToolbar = true) :
            base(logP, navigation, util, messenger, prefs, uiService, dialog, vcomService, showToolbar)
        {
            // The memories service is kept for ImportData; everything else is handed to the base
            // view model.
            _Memo = memo;

            HeaderText = "CSV"; // unlocalizable header text

            Mappings = new ObservableCollection<CSVMap>();
            Mapping = true;
            _Importing = false;
            Progress = 0;
            CSVFieldsForBullets = new List<string>();
            // Examples starts with no columns; the FamilyChoose setter adds the fixed and mapping
            // columns once a family is picked.
            Examples = new DataTable("examples");

        }

        public override void OnDisappearing()
        {
            base.OnDisappearing();

            // Cancelling here stops a running remap or import at its next per-row check.
            _CancelToken?.Cancel();

        }

        /// <summary>
        /// Active CSV table mappings
        /// </summary>
        public ObservableCollection<CSVMap> Mappings { get; }

        /// <summary>
        /// Colonne presenti nella tabella CSV 
        /// Usate per il bullet delle colonne disponibli da usare con la sintassi {colonna}
        /// </summary>
        public List<string> CSVFieldsForBullets { get; }

        /// <summary>
        /// Sample stream examples to determine mapping
        /// </summary>
        public DataTable Examples { get; private set; }

        /// <summary>
        /// Complete filePath of csv file without editing
        /// </summary>
        public string CSVFileCompletePath => _CSVFile;

        public string CSVFile
        {
            get
            {
                // Only the file name is shown; a localized placeholder appears when no file is
                // loaded.
                if (!string.IsNullOrWhiteSpace(_CSVFile))
                    return System.IO.Path.GetFileName(_CSVFile);
                return LanguageManager.Instance[792, false];
            }
        }

        public char CSVSeparator { get; private set; }
        public char? CSVTextQualifier { get; private set; }
        public bool CSVFirstRowHeader { get; private set; }
        public string CSVTokenizer { get; private set; }

        public string CSVTokenizerOpen
        {
            get
            {
                // The token is split at Length / 2: for "{{}}" the opening half is "{{" and the
                // closing half is "}}". These halves wrap a CSV column name inside a mapping
                // expression.
                return CSVTokenizer.Substring(0, CSVTokenizer.Length / 2);
            }
        }

        public string CSVTokenizerClose
        {
            get
            {
                return CSVTokenizer.Substring(CSVTokenizer.Length / 2, CSVTokenizer.Length / 2);
            }
        }

        /// <summary>
        /// Indica se è stata selezionata una famiglia attraverso il Picker
        /// invocato come primo step 
        /// </summary>
        public bool CsvFamilyChoosed =>
            FamilyChoose >= 0;

        /// <summary>
        /// True once LoadCSV has kept a path that existed on disk.
        /// </summary>
        public bool CsvFileLoaded =>
            !string.IsNullOrWhiteSpace(_CSVFile);

        #region Databinding

        public bool CSVPreviewMode
        {
            get => _CSVPreviewMode;
            set => SetProperty(ref _CSVPreviewMode, value);
        }

        public bool Mapping
        {
            get => _Mapping;
            set => SetProperty(ref _Mapping, value);
        }

        public bool MappingConfirmed
        {
            get => _MappingConfirmed;
            set => SetProperty(ref _MappingConfirmed, value);
        }

        /// <summary>
        /// indica se la funzione di importazione è attiva
        /// </summary>
        public bool Importing
        {
            get => _Importing;
            set => SetProperty(ref _Importing, value);
        }


        public string ImportLog
        {
            get => _ImportLog;
            set => SetProperty(ref _ImportLog, value);
        }

        /// <summary>
        /// Computed from ErrorsCounter; the ErrorsCounter setter raises its change notification.
        /// </summary>
        public bool ImportLogVisible => ErrorsCounter > 0;

        public bool ImportDataEnabled
        {
            get => _ImportDataEnabled;
            set => SetProperty(ref _ImportDataEnabled, value);
        }

        public int ErrorsCounter
        {
            get => _ErrorsCounter;
            set
            {
                // SetProperty returns true only when the value actually changes, so
                // ImportLogVisible is re-notified only then.
                if (SetProperty(ref _ErrorsCounter, value))
                    OnPropertyChanged(nameof(ImportLogVisible));
            }
        }

        public int RowsCounter
        {
            get => _RowsCounter;
            set => SetProperty(ref _RowsCounter, value);
        }

        /// <summary>
        /// Depends on CsvFileLoaded, so LoadCSV raises this property's change together with it.
        /// </summary>
        public string BrowseFileTooltip =>
            CsvFileLoaded ? LanguageManager.Instance[3322, false] : LanguageManager.Instance[792, false];

        #endregion Databinding



        /// <summary>
        /// Stores the file and parsing settings without reading the file. The path is kept only if
        /// the file exists, while the separator, qualifier, header flag and tokenizer are stored
        /// either way.
        /// </summary>
        public void LoadCSV(string csvFile, char csvSeparator, char? csvTextqualifier, bool csvFirstRowHeader, string csvTokenizer)
        {
            try
            {
                // The path is reset first, so a path that does not exist also clears a file loaded
                // earlier.
                _CSVFile = null;
                if (File.Exists(csvFile))
                {
                    _CSVFile = csvFile;
                }

                CSVSeparator = csvSeparator;
                CSVTextQualifier = csvTextqualifier;
                CSVFirstRowHeader = csvFirstRowHeader;
                CSVTokenizer = csvTokenizer;

                // CSVFile, CsvFileLoaded and BrowseFileTooltip are computed from _CSVFile, so they
                // need explicit change notifications.
                OnPropertyChanged(nameof(CSVFile));
                OnPropertyChanged(nameof(CsvFileLoaded));
                OnPropertyChanged(nameof(BrowseFileTooltip));
                ImportLog = "";



            }
            catch (Exception ex)
            {
                Logger.E(ex.Message, ex);
            }
        }

        /// <summary>
        /// Applies one progress report to the bound state. A row index of 1 or less marks the start
        /// of a run, and done marks the last report. A non-null pex is logged against its row, and
        /// a non-null table triggers a full remap into Examples. On the final report of a real
        /// import, a summary or error dialog is shown.
        /// </summary>
        public void ProgressNotifier(bool previewMode, int rowIndex1based, Exception pex, int progressPercent, DataTable table, int rowErrorsCounter, bool done, CancellationTokenSource cancelToken)
        {
            try
            {
                /* per evitare di aspettare il refresh della schermata dopo aver cliccato sul pulsante X di preview */
                CSVPreviewMode = previewMode;
                // The first report switches on Importing, clears the log and adopts the caller's
                // cancel source so that stop and page-leave reach that run.
                if (rowIndex1based <= 1)
                {
                    Importing = true;
                    ImportLog = "";
                    _CancelToken = cancelToken;
                }

                // Import becomes possible only after a finished, error-free run outside preview. A
                // finished preview yields false, and a finished non-preview run without pex yields
                // true.
                ImportDataEnabled = (pex == null && !previewMode) && done;
                // Preview keeps the mapping editor open and drops any earlier confirmation; a real
                // run hides the editor.
                Mapping = previewMode ? true : false;
                if (previewMode) MappingConfirmed = false;

                Progress = progressPercent;
                ErrorsCounter = rowErrorsCounter;

                if (pex != null)
                {
                    // The row number is padded to width 5 so log lines align; row 42 becomes "
                    // 42".
                    ImportLog += $"{LanguageManager.Instance[3303, false]} #{rowIndex1based.ToString().PadLeft(5)}|{LanguageManager.Instance[702, false]}: {Utility.Linefy(pex.Message)}{Environment.NewLine}";

                }

                // RowsCounter is set from the report's row index only on the final report.
                if (done)
                    RowsCounter = rowIndex1based;


                // The column names are refreshed for the {column} bullet list before remapping, so
                // both reflect the same table.
                if (table != null)
                {
                    CSVFieldsForBullets.Clear();
                    foreach (DataColumn col in table.Columns)
                        CSVFieldsForBullets.Add(col.ColumnName);

                    ExamplesReload(table, previewMode);
                }

                if (!previewMode && done)
                {
                    if (pex != null)
                        _Dialog.PromptDisplayOnMainThread(
                            AlertMessage.ErrorNotice($"{LanguageManager.Instance[702, false]}: {pex.Message}"));
                    else
                        _Dialog.PromptDisplayOnMainThread(
                            AlertMessage.InfoNotice(
                                $"{LanguageManager.Instance[3319, false]}.{Environment.NewLine}{LanguageManager.Instance[3304, false]}: {RowsCounter.ToString()}{Environment.NewLine}{LanguageManager.Instance[3302, false]}: {ErrorsCounter.ToString()}"));
                }

                if (done)
                    Importing = false;


            }
            catch (Exception e)
            {
                // Any failure here, including the OperationCanceledException thrown by
                // ExamplesReload on cancel, ends the import state, disables import and shows an
                // error.
                Logger.E(e.Message, e);
                ImportDataEnabled = false;
                Importing = false;
                ImportLog += $"{LanguageManager.Instance[702, false]}: {Utility.Linefy(e.Message)}{Environment.NewLine}";
                _Dialog.PromptDisplayOnMainThread(
                    AlertMessage.ErrorNotice($"{LanguageManager.Instance[702, false]}: {e.Message}"));

            }
        }

        /// <summary>
        /// Populate datatable examples using current user file and mappings
        /// </summary>
        private void ExamplesReload(DataTable csvTable, bool preview)
        {
            // Clears Examples, then builds one example row per CSV row. Clearing and each row add
            // go through UISafe.
            UISafe(
                () =>
                {
                    Examples.Clear();
                }, true);

            Logger.I("REMAPPING DATA...", nameof(ExamplesReload));


            // During a real import, progress restarts at 0 and advances per row; a preview leaves
            // Progress untouched.
            if (!preview)
                Progress = 0;

            int curimported = 0;
            foreach (DataRow csvrow in csvTable.Rows)
            {

                // Cancellation is checked once per CSV row and surfaces as an exception to the
                // caller.
                if (_CancelToken.IsCancellationRequested)
                    throw new OperationCanceledException();

                curimported++;

                // The new row follows the Examples schema: Select, Number, MemorySlot and TabSito,
                // then one column per mapping.
                DataRow dbrow = Examples.NewRow();

                // Each CSV row gets its own customer with one default site. The site's generator
                // name is a localized label followed by "#1", converted from the protobuf message
                // by ToTabSito.
                TabCustomer customer = new TabCustomer();

                var site = new sw.j1grpc.Sito()
                {
                    Nomegeneratore = Google.Protobuf.ByteString.CopyFrom(Encoding.UTF8.GetBytes($"{LanguageManager.Instance[263, false]} #1"))
                }.ToTabSito();

                customer.Sites.Add(site);

                // Select and Number take the first two CSV fields by position.
                dbrow[0] = csvrow[0];
                dbrow[1] = csvrow[1];

                if (!preview)
                {
                    // Integer percent of rows done; for example, row 3 of 8 gives 300 / 8 = 37.
                    // Progress and RowsCounter are updated only when that percent changes.
                    var progress = curimported * 100 / csvTable.Rows.Count;
                    if (progress != Progress)
                    {
                        Progress = progress;
                        RowsCounter = curimported;
                    }
                }

                // Mapping columns start at index 4, after the four fixed columns. Each column's
                // "map" extended property holds its CSVMap.
                for (int c = 4; c < Examples.Columns.Count; c++)
                {
                    var map = Examples.Columns[c].ExtendedProperties["map"] as CSVMap;
                    string toEval = map?.CSVColumn;

                    foreach (DataColumn dbcol in csvTable.Columns)
                    {
                        // Every {column} token is replaced by that row's value. For example, with
                        // tokenizer "{}", the expression "{Code}-{City}" and the values 7 and
                        // Rome, the result is "7-Rome". Names not wrapped in the tokenizer stay
                        // literal.
                        toEval = toEval?.Replace(CSVTokenizerOpen + dbcol.ColumnName + CSVTokenizerClose, csvrow[dbcol].ToString());
                    }

                    string errorMessage;


                    // Eval turns the substituted text into the cell value and reports an error
                    // number and message.
                    dbrow[c] = map.Eval(toEval, out int errorNumber, out errorMessage);

                    // A positive error number selects a localized prefix for the message.
                    if (errorNumber > 0)
                        errorMessage = $"{LanguageManager.Instance[errorNumber, false]}: {errorMessage}";

                    // The evaluated cell is copied into the customer or site according to the
                    // chosen family; any family other than Chemist goes to MapJ1.
                    if (FamilyChoose == (int)e_CSVArchiveMode.Chemist)
                        MapChemist(customer, dbrow, map.DatabaseColumn, c);
                    else
                        MapJ1(customer, site, dbrow, map.DatabaseColumn, c);


                    // Any error increments ErrorsCounter, clears Select so ImportData skips the
                    // row, and logs the row number and target field.
                    if (!string.IsNullOrEmpty(errorMessage))
                    {
                        ErrorsCounter++;
                        dbrow[0] = false; // deselect all row columns when found error
                        ImportLog += $"{LanguageManager.Instance[3303, false]} #{curimported.ToString().PadLeft(5)}|{LanguageManager.Instance[702, false]} [{map.DatabaseColumn.ToString()}] {errorMessage}{Environment.NewLine}";
                    }
                }

                // The built objects ride in the row's hidden columns so that ImportData can save
                // them without re-evaluating.
                dbrow["MemorySlot"] = customer;
                dbrow["TabSito"] = site;
                UISafe(() => { Examples.Rows.Add(dbrow); }, true);


            }


            // The final count equals the number of CSV rows processed, whether or not any had
            // errors.
            RowsCounter = curimported;

            Logger.I("REMAPPING DONE", nameof(ExamplesReload));
        }

        private void MapChemist(TabCustomer s, DataRow dataRow, e_DatabaseMappableFields databaseColumn, int c)
        {
            switch (databaseColumn)
            {
                case e_DatabaseMappableFields.DateTime:
                    s.Date = (DateTime)dataRow[c];
                    break;
                case e_DatabaseMappableFields.AnalyserModel:
                    s.AnalyserModel = dataRow[c]?.ToString();
                    break;
                case e_DatabaseMappableFields.AnalyserSN:
                    s.AnalyserSN = dataRow[c]?.ToString();
                    break;
                case e_DatabaseMappableFields.OperatorName:
                    s.Operator = dataRow[c]?.ToString();
                    break;
                case e_DatabaseMappableFields.OperatorAddress:
                    s.OperatorAddress = dataRow[c]?.ToString();
                    break;
                case e_DatabaseMappableFields.OperatorPhone:
                    s.OperatorPhone = dataRow[c]?.ToString();
                    break;
                case e_DatabaseMappableFields.OperatorEmail:
                    s.OperatorEmail = dataRow[c]?.ToString();
                    break;
                case e_DatabaseMappableFields.ClientNameOrCompany:
                    s.Name = dataRow[c]?.ToString();
                    break;
                case e_DatabaseMappableFields.ClientSurnameOrContact:
                    s.Surname = dataRow[c]?.ToString();
                    break;
                case e_DatabaseMappableFields.ClientAddress:
                    s.Address = dataRow[c]?.ToString();
                    break;
                case e_DatabaseMappableFields.ClientPhone:
                    s.Phone = dataRow[c]?.ToString();
                    break;
                case e_DatabaseMappableFields.ClientEmail:
                    s.Email = dataRow[c]?.ToString();
                    break;
                case e_DatabaseMappableFields.SiteName:
                    s.SiteName = dataRow[c]?.ToString();
                    break;
                case e_DatabaseMappableFields.BoilerModel:
                    s.Boiler = dataRow[c]?.ToString();
                    break;
                case e_DatabaseMappableFields.BoilerAddress:
                    s.BoilerAddress = dataRow[c]?.ToString();
                    break;
                case e_DatabaseMappableFields.BoilerPhone:
                    s.BoilerPhone = dataRow[c]?.ToString();
                    break;
                case e_DatabaseMappableFields.Notes:
                    s.Notes = dataRow[c]?.ToString();
                    break;
            }
        }

        private void MapJ1(TabCustomer customer, TabSito site, DataRow dataRow, e_DatabaseMappableFields databaseColumn, int c)
        {
            // Every call marks the customer as the J1 family, whichever field is being mapped.
            customer.Family = e_AnalyzerType.J1;
            // Client fields go to the customer, and Boiler* fields go to the site, which
            // ImportData saves separately in Novo mode.
            switch (databaseColumn)
            {
                case e_DatabaseMappableFields.DateTime:
                    customer.Date = (DateTime)dataRow[c];
                    break;
                case e_DatabaseMappableFields.AnalyserModel:
                    customer.AnalyserModel = dataRow[c]?.ToString();
                    break;
                case e_DatabaseMappableFields.AnalyserSN:
                    customer.AnalyserSN = dataRow[c]?.ToString();
                    break;
                case e_DatabaseMappableFields.ClientCompany:
                    customer.Name = dataRow[c]?.ToString();
                    break;
                case e_DatabaseMappableFields.ClientContact:
                    customer.Contact = dataRow[c]?.ToString();
                    break;
                case e_DatabaseMappableFields.ClientAddress:
                    customer.Address = dataRow[c]?.ToString();
                    break;
                case e_DatabaseMappableFields.ClientCity:
                    customer.City = dataRow[c]?.ToString();
                    break;
                case e_DatabaseMappableFields.ClientStateProvince:
                    customer.StateProvince = dataRow[c]?.ToString();
                    break;
                case e_DatabaseMappableFields.ClientZip:
                    customer.Zip = dataRow[c]?.ToString();
                    break;
                case e_DatabaseMappableFields.ClientCountry:
                    customer.Country = dataRow[c]?.ToString();
                    break;
                case e_DatabaseMappableFields.ClientPhone:
                    customer.Phone = dataRow[c]?.ToString();
                    break;
                case e_DatabaseMappableFields.ClientEmail:
                    customer.Email = dataRow[c]?.ToString();
                    break;
                case e_DatabaseMappableFields.Notes:
                    customer.Notes = dataRow[c]?.ToString();
                    break;
                case e_DatabaseMappableFields.BoilerTag:
                    site.Tag = dataRow[c]?.ToString();
                    break;
                case e_DatabaseMappableFields.BoilerManuf:
                    site.Manufacturer = dataRow[c]?.ToString();
                    break;
                case e_DatabaseMappableFields.BoilerModelJ1:
                    site.Model = dataRow[c]?.ToString();
                    break;
                case e_DatabaseMappableFields.BoilerSN:
                    site.SerialNumber = dataRow[c]?.ToString();
                    break;
                case e_DatabaseMappableFields.BoilerNotes:
                    site.Notes = dataRow[c]?.ToString();
                    break;
            }


        }

        /// <summary>
        /// Seleziona o deseleziona tutte le righe della colonna Select
        /// </summary>
        [RelayCommand]
        public async Task Select(int selectionMode)
        {
            try
            {
                // Any non-zero mode selects every row, and zero deselects every row, including
                // rows that were deselected because of errors.
                foreach (DataRow row in Examples.Rows)
                    row[0] = selectionMode != 0;

            }
            catch (Exception ex)
            {
                Logger.E(ex, "Generic");
                await PromptDisplayOnMainThread(new AlertMessage(LanguageManager.Instance[702, false], ex.Message, LanguageManager.Instance[LangID.OK, false], false));

            }
        }

        /// <summary>
        /// Import data in database and navigate back to archive page
        /// </summary>
        [RelayCommand]
        public async Task ImportData()
        {
            try
            {
                // A fresh source ensures that an earlier cancel does not abort this import.
                // StopImportCommand and OnDisappearing cancel this source.
                _CancelToken = new CancellationTokenSource();



                Importing = true;
                Mapping = false;
                ImportLog = "";
                Progress = 0;

                var imported = 0;

                Logger.I("IMPORTING TO DB....", nameof(ImportData));


                for (int r = 0; r < Examples.Rows.Count; r++)
                {
                    if (_CancelToken.IsCancellationRequested)
                        throw new OperationCanceledException();

                    // Percent of rows passed before this one, floored at 1. With 50 rows, r = 0
                    // gives 0, raised to 1, and r = 25 gives 50.
                    var progress = (int)((double)r * 100.0 / (double)Examples.Rows.Count);
                    if (progress < 1)
                        progress = 1;

                    if (progress != Progress)
                    {
                        Progress = progress;
                        RowsCounter = imported;
                        Logger.I($"Imported #{r} {Progress}%", nameof(ImportData));
                    }

                    var row = Examples.Rows[r][0];
                    // Only rows whose Select cell is a true bool are saved; ExamplesReload sets it
                    // to false on errors.
                    if (row is bool && (bool)row)
                    {
                        TabCustomer memorySlot = Examples.Rows[r]["MemorySlot"] as TabCustomer;


                        // The customer is saved first because the site needs its Id, which must
                        // have a value afterwards since .Value is read.
                        await _Memo?.SaveCustomer(memorySlot);
                        if (FamilyChoose == (int)e_CSVArchiveMode.Novo)
                        {
                            var tabSito = Examples.Rows[r]["TabSito"] as TabSito;
                            tabSito.Customer = memorySlot.Id.Value;
                            await _Memo.SaveSito(tabSito);
                        }

                        imported++;
                    }

                }

                Logger.I($"IMPORT OK. {imported.ToString()} RECORD ADDED", nameof(ImportData));
                // Success sets progress to 100, reports the saved count and navigates to the
                // archive.
                Progress = 100;
                RowsCounter = imported;
                await PromptDisplayOnMainThread(new AlertMessage(LanguageManager.Instance[2902, false], $"{LanguageManager.Instance[2914, false]}.{Environment.NewLine}{LanguageManager.Instance[3304, false]}: {imported.ToString()}", LanguageManager.Instance[LangID.OK, false], false));

                await NavigateTo<AnalysisArchiveViewModel>();



            }
            catch (OperationCanceledException)
            {
                // Cancellation logs a warning only. No dialog or navigation follows, and rows
                // saved before the cancel stay saved.
                Logger.W("Canceled by user", nameof(ImportDataCommand));
            }

            catch (Exception ex)
            {
                Logger.E(ex, "Generic");
                await PromptDisplayOnMainThread(new AlertMessage(LanguageManager.Instance[702, false], ex.Message, LanguageManager.Instance[LangID.OK, false], false));
            }
            finally
            {
                // Importing is cleared on every exit path, including cancel and error.
                Importing = false;
            }
        }

        /// <summary>
        /// Each read of the property creates a new command that cancels whatever source is current
        /// when it runs.
        /// </summary>
        public ICommand StopImportCommand =>
            new Command(() =>
            {
                try
                {
                    _CancelToken?.Cancel();
                }
                catch (Exception ex)
                {
                    Logger.E(ex, "Generic");
                }
            });

        public string FamilyChooseTooltip => LanguageManager.Instance[3720, false];





        public string FamilyChooseLabel
        {
            // The labels match the e_CSVArchiveMode values; any other value, such as the initial
            // -1, gives an empty label.
            get => FamilyChoose switch
            {
                0 => "Chemist",
                1 => "Novo",
                _ => ""
            };
        }

        /// <summary>
        /// -1 means no family is chosen, so CsvFamilyChoosed stays false.
        /// </summary>
        private int _FamilyChoose = -1;


        public int FamilyChoose
        {
            get
            {
                return _FamilyChoose;
            }
            set
            {
                // The rebuild runs only when the value changes to Chemist or Novo; other values
                // are stored but rebuild nothing.
                if (SetProperty(ref _FamilyChoose, value))
                {
                    if (FamilyChoose == (int)e_CSVArchiveMode.Chemist ||
                        FamilyChoose == (int)e_CSVArchiveMode.Novo)
                    {
                        OnPropertyChanged(nameof(CsvFamilyChoosed));
                        OnPropertyChanged(nameof(FamilyChooseLabel));

                        // Switching family discards all existing mappings and example columns.
                        Mappings.Clear();



                        /* tabelle di destinazione */
                        Examples.Columns.Clear();
                        // These four fixed columns occupy indexes 0–3, which ExamplesReload,
                        // Select and ImportData rely on by position or name.
                        Examples.Columns.Add("Select", typeof(bool));
                        Examples.Columns.Add("Number", typeof(int));

                        var c3 = Examples.Columns.Add("MemorySlot", typeof(TabCustomer));
                        c3.ColumnMapping = MappingType.Hidden;
                        Examples.Columns.Add("TabSito", typeof(TabSito));


                        // Each mappable field flagged for the chosen family gets a CSVMap with an
                        // empty expression, plus a matching Examples column from
                        // GetColumnDefinition.
                        foreach (e_DatabaseMappableFields mappable in System.Enum.GetValues(typeof(e_DatabaseMappableFields)))
                            if ((mappable.ChemistMode() && FamilyChoose == (int)e_CSVArchiveMode.Chemist) || (mappable.J1Mode() && FamilyChoose == (int)e_CSVArchiveMode.Novo))
                            {
                                var nmap = new CSVMap(DealerOrLocale, mappable, "");
                                Mappings.Add(nmap);
                                Examples.Columns.Add(nmap.GetColumnDefinition());
                            }
                    }
                }
            }
        }
    }


}
