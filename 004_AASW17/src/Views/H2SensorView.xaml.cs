/*
 * View for H2SensorViewModel that loads linearization points from a user-chosen spreadsheet or CSV
 * file into the view model. The browse handler stores the path, reads the points through LoadExcel
 * and writes both the point array and the count of valid points back. LoadExcel sizes its result
 * from the view model's current LinearCoords array, so that array must already exist. The help
 * picture shows the view model's LinearDump text.
 */
using AASW15.ViewModels.WPF.H2;
using AASW17.Mvvm;
using MvvmCross.Platforms.Wpf.Views;
using MvvmCross.ViewModels;
using MITEVEX.WPF.CSV;
using System;
using System.Windows;
using System.Windows.Input;
using Microsoft.Win32;
using EllaLio.Core.Data.Analyzer;
using System.Runtime;
using static EllaLio.Core.Data.Analyzer.DataStructs;

namespace AASW17.Views
{
    [MvxRegion("PageContent")]
    [MvxViewFor(typeof(H2SensorViewModel))]
    public partial class H2SensorView : MvxWpfView
    {
        private H2SensorViewModel? VM
        {
            get
            {
                return this.DataContext as H2SensorViewModel;
            }
        }

        public H2SensorView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Path, count and coordinates are written to the view model in that order after a file is
        /// chosen; a cancelled dialog changes nothing.
        /// </summary>
        private void cmdBrowse_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var _dlg = new OpenFileDialog();

                Nullable<bool> dialogSucceded = _dlg.ShowDialog();
                if (dialogSucceded == true)
                {
                    this.VM.LinearPath = _dlg.FileName;
                    int count;
                    var resolvedCoords = LoadExcel(_dlg.FileName, out count);
                    VM.LinearCount = count;
                    VM.LinearCoords = resolvedCoords;

                }
                
            }
            catch(NullReferenceException ex)
            {
                // A NullReferenceException is reported as the file being open in Excel; any other
                // exception shows its full text.
                MessageBox.Show("Please close Excel and retry. The file seems to be open in Excel", "Warning");
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error loading point: " + ex);
            }
        }

        /// <summary>
        /// Fills one slot per row from the third and fourth columns, stopping at the first missing
        /// row or the first value that will not parse as a number.
        /// </summary>
        private CORRECTION_TYPE[] LoadExcel(string path, out int count)
        {
            var csvLoader = new CsvExcelLoader(path);

            // The result keeps the length of the existing LinearCoords, so extra rows in the file
            // are ignored.
            var coords = new CORRECTION_TYPE[VM.LinearCoords.Length];
            for (int i = 0; i < coords.Length; i++)
            {
                // ushort.MaxValue marks slots that receive no point; they keep it when reading
                // stops early.
                coords[i].x = coords[i].y = ushort.MaxValue;
            }

            int pointCount = 0;

            for (pointCount = 0; pointCount < coords.Length; pointCount++)
            {
                if (csvLoader.Table.Rows.Count > pointCount)
                {
                    var row = csvLoader.Table.Rows[pointCount];

                    // Commas become dots so that 12,5 parses as 12.5 under the invariant culture;
                    // a value with thousands separators such as 1,234.5 becomes 1.234.5, fails,
                    // and ends reading.
                    var xResult = double.TryParse(row[2].ToString().Replace(',', '.'), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var xraw);
                    var yResult = double.TryParse(row[3].ToString().Replace(',', '.'), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var yraw);

                    if (!xResult || !yResult)
                    {
                        break;
                    }
                    coords[pointCount].x = DataStructsFunctions.ToThousandthsOfPercentage(xraw);
                    coords[pointCount].y = DataStructsFunctions.ToThousandthsOfPercentage(yraw);
                }
                else
                {
                    break;
                }
            }

            // The count is the number of slots filled: with 10 slots and 4 good rows it is 4, and
            // slots 4 to 9 keep the marker.
            count = pointCount;
            return coords;
        }

        /// <summary>
        /// Any failure, including a missing view model, is shown as a plain message.
        /// </summary>
        private void pctHelp_MouseUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                MessageBox.Show(VM.LinearDump, "LINEARIZATION POINTS");
            }
            catch(Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
    }
}
