/*
 * Code-behind for the view bound to CSVMappingViewModel, where columns of a loaded CSV file are
 * mapped to fields in the grdMappings grid and previewed in grdExample. Loading goes through the
 * frmCsvLoader dialog, which hands file name, separator, qualifier, header flag and tokenizer to
 * the view model; later actions read those settings back from the view model to build a
 * CsvExcelLoader. The add button appends picked CSV field names to the selected mapping's
 * CSVColumn, each wrapped in the view model's open and close tokenizer strings. Every handler
 * catches exceptions and shows them with frmPrompt.DisplayError.
 */
using AASW15.Models;
using AASW15.Models.Charts;
using AASW15.ViewModels;
using AASW15.ViewModels.WPF;
using AASW17.Charts.UI;
using AASW17.Mvvm;
using AASW17.Properties;
using EllaLio.Core.Data.Models;
using MvvmCross.Platforms.Wpf.Views;
using MvvmCross.ViewModels;
using MITEVEX.Lang.Core;
using MITEVEX.WPF.CSV;
using MITEVEX.WPF.UI;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;


namespace AASW17.Views
{
    [MvxRegion("PageContent")]
    [MvxViewFor(typeof(CSVMappingViewModel))]
    public partial class CSVMappingView : MvxWpfView
    {
        /// <summary>
        /// Cast on every access from DataContext; null when another type is bound.
        /// </summary>
        private CSVMappingViewModel CsvVM
        {
            get
            {
                return this.DataContext as CSVMappingViewModel;
            }
        }

        public CSVMappingView()
        {
            InitializeComponent();
        }

        private void CmdAdd_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Only the first selected mapping is edited; without a selection the click does
                // nothing.
                var selectedMapping = this.grdMappings.SelectedItems.Count > 0 ? this.grdMappings.SelectedItems[0] as CSVMap : null;

                if (selectedMapping == null)
                {
                    return;
                }

                // Every field name the view model offers for bullets is wrapped as a CSVMap so
                // frmChartSeriesAdder can list it.
                var bullets = new ObservableCollection<IBullet>();

                foreach (var fieldName in this.CsvVM.CSVFieldsForBullets)
                {
                    bullets.Add(new CSVMap(this.CsvVM.DealerOrLocale, e_DatabaseMappableFields.DateTime, fieldName)); // Any DatabaseMappableFields, not relevant
                }
                var _dlg = new frmChartSeriesAdder(bullets, true);

                // A dialog closed without a true result counts as cancelled and changes nothing.
                if (_dlg.ShowDialog().GetValueOrDefault())
                {
                    foreach (var addedMap in _dlg.AddedBullets)
                    {
                        // Each added bullet's Description is appended in dialog order, wrapped in
                        // the tokenizer strings; with a column of A, markers { and }, and added X
                        // then Y, CSVColumn becomes A{X}{Y}.
                        selectedMapping.CSVColumn = selectedMapping.CSVColumn + this.CsvVM.CSVTokenizerOpen + addedMap.Description + this.CsvVM.CSVTokenizerClose;
                    }
                    if (_dlg.AddedBullets.Count > 0)
                    {
                        // A loader is built only when at least one bullet was added, using the
                        // view model's current file settings.
                        CsvExcelLoader _csvLoader = new CsvExcelLoader(this.CsvVM.CSVFileCompletePath, this.CsvVM.CSVSeparator, this.CsvVM.CSVTextQualifier, true, this.CsvVM.CSVFirstRowHeader, this.CsvVM.ProgressNotifier);

                    }
                }
            }
            catch (Exception ex)
            {
                frmPrompt.DisplayError("CSVMapping", ex, LanguageManager.Instance[702, false] + ": " + ex.Message, true);

            }

        }

        private void cmdBrowseCsv_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.LoadCSV(this.CsvVM.CSVFileCompletePath);
            }
            catch (Exception ex)
            {
                frmPrompt.DisplayError("CSVMapping", ex, LanguageManager.Instance[702, false] + ": " + ex.Message, true);

            }
        }

        /// <summary>
        /// The dialog opens on the given file; on a true result the view model takes its settings
        /// first, so the loader built next reads the updated path, separator, qualifier and header
        /// flag.
        /// </summary>
        private void LoadCSV(string file)
        {

            var _dlg = new frmCsvLoader(file);

            if (_dlg.ShowDialog().GetValueOrDefault())
            {
                this.CsvVM.LoadCSV(_dlg.FileName, _dlg.Separator, _dlg.Textqualifier, _dlg.FirstRowHeader, _dlg.Tokenizer);
                CsvExcelLoader _csvLoader = new CsvExcelLoader(this.CsvVM.CSVFileCompletePath, this.CsvVM.CSVSeparator, this.CsvVM.CSVTextQualifier, true, this.CsvVM.CSVFirstRowHeader, this.CsvVM.ProgressNotifier);

            }
        }

        private void cmdCheckData_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Unlike the other handlers, this passes false as the fourth loader argument.
                CsvExcelLoader _csvLoader = new CsvExcelLoader(this.CsvVM.CSVFileCompletePath, this.CsvVM.CSVSeparator, this.CsvVM.CSVTextQualifier, false, this.CsvVM.CSVFirstRowHeader, this.CsvVM.ProgressNotifier);
                // Shows the first preview column again, which grdExample_AutoGeneratedColumns
                // hides in preview mode.
                if (grdExample != null && grdExample.Columns.Count > 0)
                {
                    this.grdExample.Columns[0].Visibility = Visibility.Visible;
                }


            }
            catch (Exception ex)
            {
                frmPrompt.DisplayError("ImportData", ex, LanguageManager.Instance[702, false] + ": " + ex.Message, true);

            }

        }

        private void grdMappings_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            try
            {
                // Only committed edits build a loader; cancelled edits are ignored.
                if (e.EditAction == DataGridEditAction.Commit)
                {
                    CsvExcelLoader _csvLoader = new CsvExcelLoader(this.CsvVM.CSVFileCompletePath, this.CsvVM.CSVSeparator, this.CsvVM.CSVTextQualifier, true, this.CsvVM.CSVFirstRowHeader, this.CsvVM.ProgressNotifier);

                }
            }
            catch (Exception ex)
            {
                frmPrompt.DisplayError("ImportData", ex, LanguageManager.Instance[702, false] + ": " + ex.Message, true);

            }
        }

        private void cmdConfirmMapping_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The click just sets MappingConfirmed on the view model.
                this.CsvVM.MappingConfirmed = true;
            }
            catch (Exception ex)
            {
                frmPrompt.DisplayError("ImportData", ex, LanguageManager.Instance[702, false] + ": " + ex.Message, true);

            }
        }

        /// <summary>
        /// Runs each time grdExample regenerates its columns, so the hiding below is applied again
        /// after every reload.
        /// </summary>
        private void grdExample_AutoGeneratedColumns(object sender, EventArgs e)
        {
            try
            {
                if (grdExample != null && grdExample.Columns.Count > 0)
                {
                    // Needs at least four generated columns: the third and fourth are always
                    // hidden, and the first also in preview mode.
                    grdExample.Columns[2].Visibility = Visibility.Collapsed;
                    grdExample.Columns[3].Visibility = Visibility.Collapsed;
                    if (this.CsvVM.CSVPreviewMode)
                    {
                        grdExample.Columns[0].Visibility = Visibility.Collapsed;
                    }
                }
            }
            catch (Exception ex)
            {
                frmPrompt.DisplayError("ImportData", ex, LanguageManager.Instance[702, false] + ": " + ex.Message, true);

            }

        }

    }

}
