/*
 * Shows a modal editor for one chart series: enabled flag, name, colour, min and max markers, line
 * type, thickness and secondary-axis use. On Loaded, ConfigToForm fills the controls from the
 * ChartSeriesConfig passed in; on OK, FormToConfig writes them back into that same object, so the
 * caller sees the changes in place. The line-type combo offers only the types from
 * GetAllowedLineType, and a stored type outside that list is shown as no selection. Load and save
 * errors are reported through frmPrompt.DisplayError rather than thrown.
 */
using AASW15.Models.Charts;
using MITEVEX.WPF.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Shapes;

namespace AASW17.Charts.UI
{
    /// <summary>
    /// Interationlogic.cs for frmChartSeriesConfig.xaml
    /// </summary>
    public partial class frmChartSeriesConfig : Window
    {
        private ChartSeriesConfig _Config = null;

        public frmChartSeriesConfig(ChartSeriesConfig config)
        {
            InitializeComponent();

            _Config = config;
        }

        private void FrmChartSeriesConfig_Loaded(object sender, RoutedEventArgs e)
        {
            ConfigToForm();
        }

        private void CmdOk_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            FormToConfig();
            this.Close();
        }

        private void ConfigToForm()
        {
            try
            {
                chkEnabled.IsChecked = _Config.Enabled;
                txtName.Text = _Config.Description;
                // Nullable colour: the picker is set only when a user colour exists, otherwise it
                // starts empty.
                if (_Config.ForeColorUser is System.Drawing.Color)
                {
                    txtColor.SelectedColor = ChartUtils.ColorToMediaColor(_Config.ForeColorUser.Value);
                }
                chkMin.IsChecked = _Config.Min;
                chkMax.IsChecked = _Config.Max;
                cmbLine.ItemsSource = GetAllowedLineType();
                // A ChartTypeString that fails to parse, or names a type not in the allowed list,
                // leaves cmbLine unselected.
                if (Enum.TryParse(_Config.ChartTypeString, out System.Windows.Forms.DataVisualization.Charting.SeriesChartType chartType))
                {
                    if (GetAllowedLineType().Contains(chartType))
                    {
                        cmbLine.SelectedItem = chartType;
                    }
                }
                numLineThickness.Value = _Config.LineThickness;
                chkSecondaryYAxe.IsChecked = _Config.SecondaryYAxe;
            }
            catch (Exception ex)
            {
                frmPrompt.DisplayError("frmGraphConfig", ex, "Errore caricamento configurazione", true);
            }
        }

        private void FormToConfig()
        {
            try
            {
                _Config.Enabled = chkEnabled.IsChecked.GetValueOrDefault();
                _Config.Description = txtName.Text;
                // An empty picker leaves ForeColorUser as it was, so a series without a user
                // colour stays without one.
                if (txtColor.SelectedColor.HasValue)
                {
                    _Config.ForeColorUser = ChartUtils.ColorFromMediaColor(txtColor.SelectedColor.Value);
                }
                _Config.Min = chkMin.IsChecked.GetValueOrDefault();
                _Config.Max = chkMax.IsChecked.GetValueOrDefault();
                // With nothing selected ChartTypeString keeps its previous value, so an
                // unsupported stored type survives saving.
                if (cmbLine.SelectedItem is System.Windows.Forms.DataVisualization.Charting.SeriesChartType)
                {
                    _Config.ChartTypeString = ((System.Windows.Forms.DataVisualization.Charting.SeriesChartType)cmbLine.SelectedItem).ToString();
                }
                // The cast drops any fraction, e.g. 2.5 gives thickness 2.
                _Config.LineThickness = (int)numLineThickness.Value;
                _Config.SecondaryYAxe = chkSecondaryYAxe.IsChecked.GetValueOrDefault();
            }
            catch (Exception ex)
            {
                frmPrompt.DisplayError("frmGraphSeriesConfig", ex, "Errore salvataggio configurazione", true);
            }
        }

        /// <summary>
        /// Builds a new list on each call; ConfigToForm calls it twice, once as the combo source
        /// and once to check the parsed type.
        /// </summary>
        private List<System.Windows.Forms.DataVisualization.Charting.SeriesChartType> GetAllowedLineType()
        {
            return new List<System.Windows.Forms.DataVisualization.Charting.SeriesChartType>()
            {
                System.Windows.Forms.DataVisualization.Charting.SeriesChartType.StepLine,
                System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Point,
                System.Windows.Forms.DataVisualization.Charting.SeriesChartType.FastPoint,
                System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line,
                System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Spline,
                System.Windows.Forms.DataVisualization.Charting.SeriesChartType.StepLine == 0 ? 0 : System.Windows.Forms.DataVisualization.Charting.SeriesChartType.FastLine,
                System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Bar,
                System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Radar,
            };
        }
    }
}
