/*
 * Lets the user pick a CSV or Excel file, choose the separator, text qualifier, header-row flag
 * and tokenizer, and see a live preview grid. Each setting change and each file picked in the
 * browse dialog goes through ExamplesReload, which rebuilds the preview with CsvExcelLoader using
 * the character from CmbSeparatorSelectedChar. That method takes the standard separator, or for
 * Custom the single character typed in the custom box, and shows an error and returns null when
 * neither gives a usable character. The OK button checks the file, the tokenizer and the separator
 * before setting DialogResult, after which the caller reads the public properties.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Shapes;

using MITEVEX.Lang;
using MITEVEX.Lang.Core;
using MITEVEX.Utility.Core;
using MITEVEX.WPF.CSV;


namespace MITEVEX.WPF.UI {
    /// <summary>
    /// Interaction logic for frmCsvLoader.xaml
    /// </summary>
    public partial class frmCsvLoader : Window {

        public string FileName { get { return lblPath.Text;} }
        /// <summary>
        /// Calls CmbSeparatorSelectedChar, so reading it can pop up the separator error, and .Value
        /// throws when no separator resolves; CmdOk_Click only closes with true once a separator
        /// resolved.
        /// </summary>
        public char Separator { get { return CmbSeparatorSelectedChar().Value; } }
        /// <summary>
        /// The empty first entry maps to null; otherwise the first character of the selected string
        /// is used, e.g. the entry "'" gives the char '\''.
        /// </summary>
        public char? Textqualifier { get { return string.IsNullOrEmpty(cmbQualifier.SelectedItem?.ToString()) ? (char?)null : cmbQualifier.SelectedItem.ToString()[0]; }  }
        /// <summary>
        /// IsChecked is a bool?, and the indeterminate null state counts as false.
        /// </summary>
        public bool FirstRowHeader { get { return chkFirstRowHeader.IsChecked.GetValueOrDefault(); } }
        public string Tokenizer { get { return txtTokenizer.Text; }  }


        /// <summary>
        /// Bound as the separator combo's ItemsSource; each entry pairs an enum value with its
        /// display text.
        /// </summary>
        private List<EnumTrans<e_CSVSeparator>> _CSVSeparators;
        /// <summary>
        /// The values are the separator characters themselves, so a cast to char yields the
        /// separator; Custom is 0, which CmbSeparatorSelectedChar takes to mean "use the custom
        /// text box".
        /// </summary>
        public enum e_CSVSeparator { Custom = 0, Semicolon = ';', Comma = ',', Tab = '\t' }

        public frmCsvLoader(string optionalPreselectedPath) {
            InitializeComponent();

            //CSV separators (note: use \t for tabular data)
            _CSVSeparators = new List<EnumTrans<e_CSVSeparator>>();

            _CSVSeparators.Add(new EnumTrans<e_CSVSeparator>() { Enum = e_CSVSeparator.Semicolon, Trans = ";" });
            _CSVSeparators.Add(new EnumTrans<e_CSVSeparator>() { Enum = e_CSVSeparator.Comma, Trans = "," });
            _CSVSeparators.Add(new EnumTrans<e_CSVSeparator>() { Enum = e_CSVSeparator.Tab, Trans = "TAB" });
            _CSVSeparators.Add(new EnumTrans<e_CSVSeparator>() { Enum = e_CSVSeparator.Custom, Trans = LanguageManager.Instance[3307] }); // Personalizzato ...

            cmbSeparator.ItemsSource = _CSVSeparators;
            // The first item is selected before the handler is attached, so building the window
            // does not trigger a preview load.
            cmbSeparator.SelectedIndex = 0;
            cmbSeparator.SelectionChanged += new SelectionChangedEventHandler(cmbSeparator_SelectionChanged);

            //Text qualifiers
            cmbQualifier.Items.Add("");
            cmbQualifier.Items.Add("\"");
            cmbQualifier.Items.Add("'");

            cmbQualifier.SelectedIndex = 0;
            // Qualifier changes reuse the separator handler, so they also update the custom box
            // visibility and reload the preview.
            cmbQualifier.SelectionChanged += new SelectionChangedEventHandler(cmbSeparator_SelectionChanged);

            //CSV first row column header
            chkFirstRowHeader.Checked += new RoutedEventHandler(chkFirstRowHeader_Checked);
            // Both states reload the preview so the header flag is applied at once.
            chkFirstRowHeader.Unchecked += new RoutedEventHandler(chkFirstRowHeader_Checked);

            //CSV tokenizer
            txtTokenizer.Text = "{}";

            //Custom separator
            txtCustomSeparator.Text = ";";
            // Attached after the default ";" is set, so that assignment does not reload the
            // preview.
            txtCustomSeparator.TextChanged += new TextChangedEventHandler(txtCustomSeparator_TextChanged);

            //OptionalParams
            if (!string.IsNullOrEmpty(optionalPreselectedPath)) lblPath.Text = optionalPreselectedPath;
        } //c'tor

        /// <summary>
        /// The file dialog sets the path and reloads the preview only when the user confirms, and
        /// exceptions are swallowed.
        /// </summary>
        private void CmdBrowse_Click(object sender, RoutedEventArgs e) {
            //Source file
            try {
                Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
                dlg.DefaultExt = "csv";
                // Excel files are accepted too; ExamplesReload hides the CSV-only options grid for
                // them.
                dlg.Filter = "File Excel/CSV|*.csv;*.xls;*.xlsx";
                if (dlg.ShowDialog() == true) {
                    lblPath.Text = dlg.FileName;
                    ExamplesReload();
                }//if

                //NOTE: must avoid the autocreate columns onfirst grid bind
                //DO NOT DELETE VISIBLE COLUMN GENERATION WILL LOST!!!
                if (grdExample?.Columns.Count > 0) grdExample.Columns[0].Visibility = Visibility.Hidden;
            } catch {
            }

        } //CmdBrowse_Click

        //SEPARATOR CHANGED
        void cmbSeparator_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            // The custom separator label and box are visible only while Custom is selected.
            lblCustomSeparator.Visibility = txtCustomSeparator.Visibility = (e_CSVSeparator)cmbSeparator.SelectedValue == e_CSVSeparator.Custom ? Visibility.Visible : Visibility.Collapsed;
            ExamplesReload();
        } //cmbSeparator_SelectionChanged

        //GENERATE EXAMPLE GRID
        private void ExamplesReload() {
            try {

                //Check CSV file extension
                if (!string.IsNullOrWhiteSpace(lblPath.Text) && System.IO.Path.GetExtension(lblPath.Text).ToUpperInvariant() == ".CSV") {
                    // The extension check ignores case, e.g. "data.CSV" shows the CSV options
                    // while "data.xlsx" hides them.
                    grdCSV.Visibility = Visibility.Visible;
                } else {
                    grdCSV.Visibility = Visibility.Collapsed;
                }

                //Reset Datasource
                grdExample.ItemsSource = null;

                //Get settings
                char? qualifier = Textqualifier;
                // This call may show the separator error; on null nothing is loaded and the grid
                // stays cleared.
                char? separator = CmbSeparatorSelectedChar();
                if (separator.HasValue) {
                    // CsvProgressNotifier is passed as the loader's callback; a null Table leaves
                    // the grid unbound.
                    DataTable tableExample = new CsvExcelLoader(lblPath.Text, separator.Value, qualifier, true, chkFirstRowHeader.IsChecked.GetValueOrDefault(), CsvProgressNotifier).Table;
                    grdExample.ItemsSource = tableExample?.DefaultView;
                } //if 

            } catch (Exception exc) {

                // The failure is both shown to the user and logged.
                frmPrompt.DisplayError("frmCsvLoader", exc, LanguageManager.Instance[702]);
                Logger.E(exc, $"frmCsvLoader.{nameof(ExamplesReload)}");
            }
        } //ExamplesReload

        /// <summary>
        /// Takes the enum value cast to char; for Custom ('\0') it uses the custom text when it is
        /// exactly one character, e.g. "|" gives '|' while "" or "||" stays '\0'. A null or '\0'
        /// result shows an error unless the custom box has focus, moves focus to the control to
        /// correct, and returns null.
        /// </summary>
        private char? CmbSeparatorSelectedChar() {
            char? result = null;

            //Get the standard?
            e_CSVSeparator? separator;
            object val = cmbSeparator.SelectedValue;
            if (val is e_CSVSeparator e) {
                separator = e;
                result = (char)separator.Value;
            }

            //Use custom?
            if (result?.CompareTo('\0') == 0 && txtCustomSeparator.Text?.Length == 1) {
                result = txtCustomSeparator.Text[0];
            }

            if (result == null || result.Value.CompareTo('\0') == 0) {
                // No prompt while the user is typing in the custom box, since every keystroke
                // reloads the preview.
                if (!txtCustomSeparator.IsFocused) {
                    //Errore separatore
                    frmPrompt.DisplayError("frmCSVLoader", null, LanguageManager.Instance[3301]);

                    //Move focus on custom or standard
                    if (result == null) 
                        cmbSeparator.Focus();
                    else 
                        txtCustomSeparator.Focus();
                }

                // '\0' is normalised to null so callers only need to test for null.
                result = null;
            }

            return result;
        }

        //PROGRESSIVE'S NOTIFIER
        private void CsvProgressNotifier(bool previewMode, int rowIndex1based, Exception pex, int progressPercent, DataTable table, int rowErrorsCounter, bool done, CancellationTokenSource cancelToken) {
            // Only a final report that carries an exception is shown; all other progress reports
            // are ignored.
            if (pex != null && done ) {
                frmPrompt.DisplayError("frmCsvLoader", pex, LanguageManager.Instance[702]);
            } //if

        } //CsvProgressNotifier

        /// <summary>
        /// Handles both Checked and Unchecked.
        /// </summary>
        private void chkFirstRowHeader_Checked(object sender, RoutedEventArgs e) {
            ExamplesReload();
        } //chkFirstRowHeader_Checked

        /// <summary>
        /// The checks run in order (file exists, tokenizer, separator), and the first failure shows
        /// a message, moves focus and returns without closing.
        /// </summary>
        private void CmdOk_Click(object sender, RoutedEventArgs e) {
            if (string.IsNullOrEmpty(FileName) || !File.Exists(FileName)) {
                //Nessun file csv selezionato
                frmPrompt.DisplayError("frmCSVLoader", null, LanguageManager.Instance[3300]);
                cmdBrowse.Focus();
                return;
            } //if

            // The tokenizer must have an even length of at least two: "{}" or "<<>>" pass, while
            // "{" or "{}[" fail. The empty branch is the accepting path.
            if (txtTokenizer.Text?.Length>1 && txtTokenizer.Text?.Length % 2 == 0) {
                //&& one char is correct and %2 is zero
            } else {
                //Tokenizatore non valido: deve essere una coppia di simboli
                frmPrompt.DisplayError("frmCSVLoader", null, $"{LanguageManager.Instance[3297]}: {LanguageManager.Instance[3299]}");
                txtTokenizer.Focus();
                return;
            }

            // The separator check shows its own error message, so this branch only returns.
            if (CmbSeparatorSelectedChar() == null) {
                return;
            } else {
                // Setting DialogResult true ends ShowDialog with true, telling the caller the
                // properties are ready to read.
                DialogResult = true;
                Close();
            } //if
        } //CmdOk_Click

        /// <summary>
        /// With no preset path the browse dialog opens at once, and the return skips the column
        /// hiding because CmdBrowse_Click does it itself.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e) {
            //csv grid hidden by default
            grdCSV.Visibility = Visibility.Collapsed;

            if (string.IsNullOrWhiteSpace(lblPath.Text)) {
                //Pre-select file csv
                CmdBrowse_Click(sender, e);
                return;
            } else {
                //Carica anteprima!
                ExamplesReload();
            } //if

            //NOTE: must avoid the autocreate columns onfirst grid bind
            //DO NOT DELETE VISIBLE COLUMN GENERATION WILL LOST!!!
            if (grdExample?.Columns.Count>0) grdExample.Columns[0].Visibility = Visibility.Hidden;
        } //Window_Loaded

        /// <summary>
        /// Every keystroke in the custom box reloads the preview.
        /// </summary>
        private void txtCustomSeparator_TextChanged(object sender, TextChangedEventArgs e) {
            ExamplesReload();
        } //txtCustomSeparator_TextChanged

        /// <summary>
        /// Once the grid has loaded, the first generated column is hidden.
        /// </summary>
        private void grdExample_Loaded(object sender, RoutedEventArgs e) {
            //NOTE: must avoid the autocreate columns on first grid bind
            //DO NOT DELETE VISIBLE COLUMN GENERATION WILL LOST!!!
            if (grdExample?.Columns.Count > 0) grdExample.Columns[0].Visibility = Visibility.Hidden;
        } //grdExample_Loaded

    }//class
} //namespace
