/*
 * Shows a modal editor for a chart's colours, hatch pattern, time frame and the ranges and grid
 * intervals of two Y axes. On Loaded, ConfigToForm copies the ChartConfig given to the constructor
 * into the controls; on OK, FormToConfig writes the controls back into that same object and only
 * then exposes it through Config. The min/max handlers keep each axis pair ordered while the user
 * edits, and FormToConfig again skips any pair whose minimum is not below its maximum. Load and
 * save errors are shown with frmPrompt.DisplayError instead of being thrown.
 */
using AASW15.Models.Charts;
using MITEVEX.WPF.UI;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace AASW17.Charts.UI
{
    /// <summary>
    /// Interactionlogic.cs for frmChartConfig.xaml
    /// </summary>
    public partial class frmChartConfig : Window
    {
        /// <summary>
        /// The caller's own object, edited in place: FormToConfig writes into it directly, so the
        /// caller sees the changes even without reading Config.
        /// </summary>
        private ChartConfig _Config = null;
        /// <summary>
        /// Stays null unless OK is pressed, then refers to the same object as _Config, which lets
        /// the caller tell an accepted dialog apart.
        /// </summary>
        public ChartConfig Config = null;

        /// <summary>
        /// Seeded by the constructor, shown in numTimeFrame and read back on OK; it is not part of
        /// ChartConfig, so the caller reads it from here.
        /// </summary>
        public int RealTimeFrameMinutes
        {
            get;
            private set;
        }

        public frmChartConfig(ChartConfig config, int realTimeFrameMinutes)
        {
            InitializeComponent();

            _Config = config;
            RealTimeFrameMinutes = realTimeFrameMinutes;
        }

        private void FrmChartConfig_Loaded(object sender, RoutedEventArgs e)
        {
            ConfigToForm();
        }

        private void ChkMinorGrid_Checked(object sender, RoutedEventArgs e)
        {
            numSecondaryInterval.IsEnabled = chkMinorGrid.IsChecked.GetValueOrDefault();
        }

        private void ChkMinorGrid2_Checked(object sender, RoutedEventArgs e)
        {
            numSecondaryInterval2.IsEnabled = chkMinorGrid2.IsChecked.GetValueOrDefault();
        }

        private void CmdOk_Click(object sender, RoutedEventArgs e)
        {
            // FormToConfig catches its own errors, so Config is still assigned when saving stopped
            // part way, holding the fields written up to that point.
            DialogResult = true;
            FormToConfig();
            Config = _Config;
            this.Close();
        }

        private void ConfigToForm()
        {
            try
            {
                // Axe X
                txtColorBack.SelectedColor = ChartUtils.ColorToMediaColor(_Config.BackColor);
                txtColorPattern.SelectedColor = ChartUtils.ColorToMediaColor(_Config.PatternColor);
                txtGridColor.SelectedColor = ChartUtils.ColorToMediaColor(_Config.GridColor);
                // Lists every ChartHatchStyle value; a PatternString that does not parse to one
                // leaves the combo with no selection.
                cmbPatternStyles.ItemsSource = Enum.GetValues(typeof(System.Windows.Forms.DataVisualization.Charting.ChartHatchStyle));
                if (Enum.TryParse(_Config.PatternString, out System.Windows.Forms.DataVisualization.Charting.ChartHatchStyle pattern))
                {
                    cmbPatternStyles.SelectedItem = pattern;
                }
                numTimeFrame.Value = RealTimeFrameMinutes;

                // Axe Y1
                numMajorInterval.Value = _Config.YAxisConfig.Interval;
                numMin.Value = _Config.YAxisConfig.Minimum;
                numMax.Value = _Config.YAxisConfig.Maximum;
                chkMinorGrid.IsChecked = _Config.YAxisConfig.MinorGridEnabled;
                numSecondaryInterval.Value = _Config.YAxisConfig.MinorGridInterval;

                // Axe Y2
                numMajorInterval2.Value = _Config.YAxisConfig2.Interval;
                numMin2.Value = _Config.YAxisConfig2.Minimum;
                numMax2.Value = _Config.YAxisConfig2.Maximum;
                chkMinorGrid2.IsChecked = _Config.YAxisConfig2.MinorGridEnabled;
                numSecondaryInterval2.Value = _Config.YAxisConfig2.MinorGridInterval;
            }
            catch (Exception ex)
            {
                // Any exception, for example a null YAxisConfig, skips the remaining assignments,
                // so those controls keep their initial values.
                frmPrompt.DisplayError("frmChartConfig", ex, "Errore caricamento configurazione", true);
            }
        }

        private void FormToConfig()
        {
            try
            {
                // Axe X
                _Config.BackColor = ChartUtils.ColorFromMediaColor(txtColorBack.SelectedColor.Value);
                // SelectedColor.Value throws when a picker has no colour, which ends the save in
                // the catch with later fields unchanged.
                _Config.GridColor = ChartUtils.ColorFromMediaColor(txtGridColor.SelectedColor.Value);
                _Config.PatternColor = ChartUtils.ColorFromMediaColor(txtColorPattern.SelectedColor.Value);
                object oPattern = cmbPatternStyles.SelectedItem;
                // With no selection PatternString keeps its previous value.
                if (oPattern is System.Windows.Forms.DataVisualization.Charting.ChartHatchStyle)
                {
                    System.Windows.Forms.DataVisualization.Charting.ChartHatchStyle pattern = (System.Windows.Forms.DataVisualization.Charting.ChartHatchStyle)oPattern;
                    _Config.PatternString = pattern.ToString(); ;
                }
                // The cast drops any fraction, e.g. 2.7 becomes 2.
                RealTimeFrameMinutes = (int)numTimeFrame.Value;

                // Axe Y1
                _Config.YAxisConfig.Interval = numMajorInterval.Value;
                // Bounds are saved only as a pair with min strictly below max: min 5 and max 5
                // keep both old bounds, while interval and minor grid are saved regardless.
                if (numMin.Value < numMax.Value)
                {
                    _Config.YAxisConfig.Minimum = numMin.Value;
                    _Config.YAxisConfig.Maximum = numMax.Value;
                }
                _Config.YAxisConfig.MinorGridEnabled = chkMinorGrid.IsChecked.GetValueOrDefault();
                _Config.YAxisConfig.MinorGridInterval = numSecondaryInterval.Value;

                // Axe Y2
                _Config.YAxisConfig2.Interval = numMajorInterval2.Value;
                if (numMin2.Value < numMax2.Value)
                {
                    _Config.YAxisConfig2.Minimum = numMin2.Value;
                    _Config.YAxisConfig2.Maximum = numMax2.Value;
                }
                _Config.YAxisConfig2.MinorGridEnabled = chkMinorGrid2.IsChecked.GetValueOrDefault();
                _Config.YAxisConfig2.MinorGridInterval = numSecondaryInterval2.Value;
            }
            catch (Exception ex)
            {
                frmPrompt.DisplayError("frmChartConfig", ex, "Errore salvataggio configurazione", true);
            }
        }

        private void NumMajorInterval_NumChanged(object sender, EventArgs e)
        {

        }

        private void NumMin_NumChanged(object sender, EventArgs e)
        {
            // Raising min above max moves max just past it: min 10 with max 8 sets max to 11; if
            // that fires NumMax_NumChanged, its check sees 11 ≥ 10 and does nothing.
            if (numMin.Value > numMax.Value)
            {
                numMax.Value = numMin.Value + 1M;
            }
        }

        private void NumMax_NumChanged(object sender, EventArgs e)
        {
            // Mirror case: max 3 with min 5 sets min to 2, so each edit keeps min below max.
            if (numMax.Value < numMin.Value)
            {
                numMin.Value = numMax.Value - 1M;
            }
        }

        private void NumMin2_NumChanged(object sender, EventArgs e)
        {
            // Same ordering rule for the secondary Y axis pair.
            if (numMin2.Value > numMax2.Value)
            {
                numMax2.Value = numMin2.Value + 1M;
            }
        }

        private void NumMax2_NumChanged(object sender, EventArgs e)
        {
            if (numMax2.Value < numMin2.Value)
            {
                numMin2.Value = numMax2.Value - 1M;
            }
        }
    }

}
