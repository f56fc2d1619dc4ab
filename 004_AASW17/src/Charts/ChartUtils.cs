/*
 * Static helpers that set up a Windows Forms DataVisualization chart from WPF-side settings. They
 * convert WPF colors and fonts to System.Drawing ones, apply a ChartConfig's colors, hatch pattern
 * and Y-axis settings, and reset axes, cursors, scrollbars and series. ChartReset runs
 * ChartConfigApply, then ChartResetY on both Y axes, then adds a series and styles it through
 * ReloadSerieVisualsConfig, which finds the series again by the name it was added under. Every
 * method works on ChartAreas[0], so the chart needs at least one chart area.
 */
using AASW15.Models.Charts;
using System;
using System.Drawing;
using System.Runtime.Versioning;
using System.Windows;
using System.Windows.Forms.DataVisualization.Charting;
using System.Windows.Input;

namespace AASW17.Charts
{
    [SupportedOSPlatform("windows")]
    public class ChartUtils
    {
        /// <summary>
        /// Copies each channel as is, alpha included, so transparency carries over;
        /// ColorToMediaColor does the reverse.
        /// </summary>
        public static Color ColorFromMediaColor(System.Windows.Media.Color color) => Color.FromArgb(color.A, color.R, color.G, color.B);

        public static System.Windows.Media.Color ColorToMediaColor(Color color) => System.Windows.Media.Color.FromArgb(color.A, color.R, color.G, color.B);

        /// <summary>
        /// The font name is the family name plus the weight name, e.g. a family "Segoe UI" with
        /// Bold gives "Segoe UI Bold". The size converts WPF units (1/96 inch) to points (1/72
        /// inch), so 16 becomes 12. A null family leaves only a space and the weight name.
        /// </summary>
        public static Font FontFromWPF(System.Windows.Media.FontFamily fontFamily, FontWeight fontWeight, double fontSize) => new Font(fontFamily?.ToString() + " " + fontWeight.ToString(), (float)(fontSize * 72.0 / 96.0));

        /// <summary>
        /// Casts the config's range and interval values to double and copies them onto one axis,
        /// along with the minor grid switch, interval and color.
        /// </summary>
        public static void ChartConfigApplyYAxis(YAxisRangeConfig fy, Axis axe)
        {
            axe.Interval = (double)fy.Interval;
            axe.Minimum = (double)fy.Minimum;
            axe.Maximum = (double)fy.Maximum;
            axe.MinorGrid.Enabled = fy.MinorGridEnabled;
            axe.MinorGrid.Interval = (double)fy.MinorGridInterval;
            axe.MinorGrid.LineColor = fy.MinorGridColor;
        }

        /// <summary>
        /// One GridColor is used for the grid lines, tick marks and axis lines of all four axes.
        /// Label text is always white, whatever the config says.
        /// </summary>
        public static void ChartConfigApply(Chart chart, ChartConfig config, System.Windows.Media.FontFamily fontFamily, FontWeight fontWeight, double fontSize)
        {
            chart.ChartAreas[0].BackColor = config.BackColor;
            chart.ChartAreas[0].AxisX.MajorGrid.LineColor =
                chart.ChartAreas[0].AxisX.MinorGrid.LineColor =
                chart.ChartAreas[0].AxisX2.MajorGrid.LineColor =
                chart.ChartAreas[0].AxisX2.MinorGrid.LineColor =
                chart.ChartAreas[0].AxisY.MajorGrid.LineColor =
                chart.ChartAreas[0].AxisY.MinorGrid.LineColor =
                chart.ChartAreas[0].AxisY2.MajorGrid.LineColor =
                chart.ChartAreas[0].AxisY2.MinorGrid.LineColor =
                    chart.ChartAreas[0].AxisX.MajorTickMark.LineColor =
                    chart.ChartAreas[0].AxisX.MinorTickMark.LineColor =
                    chart.ChartAreas[0].AxisX2.MajorTickMark.LineColor =
                    chart.ChartAreas[0].AxisX2.MinorTickMark.LineColor =
                    chart.ChartAreas[0].AxisY.MajorTickMark.LineColor =
                    chart.ChartAreas[0].AxisY.MinorTickMark.LineColor =
                    chart.ChartAreas[0].AxisY2.MajorTickMark.LineColor =
                    chart.ChartAreas[0].AxisY2.MinorTickMark.LineColor =
                    config.GridColor;
            chart.ChartAreas[0].AxisX.LineColor = chart.ChartAreas[0].AxisX2.LineColor = chart.ChartAreas[0].AxisY.LineColor = chart.ChartAreas[0].AxisY2.LineColor = config.GridColor;
            chart.ChartAreas[0].AxisX.LabelStyle.ForeColor = chart.ChartAreas[0].AxisX2.LabelStyle.ForeColor = chart.ChartAreas[0].AxisY.LabelStyle.ForeColor = chart.ChartAreas[0].AxisY2.LabelStyle.ForeColor = System.Drawing.Color.White;
            chart.ChartAreas[0].AxisY.LabelStyle.Font =
                chart.ChartAreas[0].AxisY2.LabelStyle.Font = chart.ChartAreas[0].AxisX2.LabelStyle.Font = chart.ChartAreas[0].AxisX.LabelStyle.Font = FontFromWPF(fontFamily, fontWeight, fontSize);
            chart.ChartAreas[0].BackSecondaryColor = config.PatternColor;
            // The hatch style changes only when PatternString parses as a ChartHatchStyle.
            // Otherwise the area keeps its earlier hatch.
            if (Enum.TryParse(config.PatternString, out ChartHatchStyle result))
            {
                chart.ChartAreas[0].BackHatchStyle = result;
            }
            chart.ChartAreas[0].AxisX.LabelStyle.Format = config.DateFormatX;
            // The primary Y axis takes YAxisConfig and the secondary takes YAxisConfig2.
            ChartConfigApplyYAxis(config.YAxisConfig, chart.ChartAreas[0].AxisY);
            ChartConfigApplyYAxis(config.YAxisConfig2, chart.ChartAreas[0].AxisY2);
        }

        /// <summary>
        /// Restyles the first chart area and clears its zoom. It optionally removes all series, and
        /// if sConfig is given it returns a new empty series built from it; otherwise it returns
        /// null.
        /// </summary>
        public static Series? ChartReset(Chart chart, ChartConfig config, bool clearSeries, double minX, double maxX, ChartSeriesConfig? sConfig, System.Windows.Media.FontFamily fontFamily, FontWeight fontWeight, double fontSize)
        {
            // Must run first. The ChartResetY calls below set both Y axes' Minimum and Maximum
            // back to NaN, so after a reset only the interval and minor grid from the Y configs
            // stay in effect.
            ChartConfigApply(chart, config, fontFamily, fontWeight, fontSize);
            chart.ChartAreas[0].AxisX.ScrollBar.Size = 20.0;
            chart.ChartAreas[0].AxisX.ScrollBar.ButtonStyle = ScrollBarButtonStyles.SmallScroll;
            chart.ChartAreas[0].AxisX.ScrollBar.IsPositionedInside = false;
            chart.ChartAreas[0].AxisX.ScrollBar.Enabled = true;
            // Undoes any X zoom before the range is reset, so the new bounds are not hidden behind
            // an old view.
            if (chart.ChartAreas[0].AxisX.ScaleView.IsZoomed)
            {
                chart.ChartAreas[0].AxisX.ScaleView.ZoomReset();
            }
            chart.ChartAreas[0].AxisX.IsStartedFromZero = false;
            chart.ChartAreas[0].AxisX.ScaleView.SmallScrollMinSize = 0.005;
            // NaN lets the axis pick its range from the data, unless minX or maxX below replace
            // it.
            chart.ChartAreas[0].AxisX.Minimum = double.NaN;
            chart.ChartAreas[0].AxisX.Maximum = double.NaN;
            chart.ChartAreas[0].CursorX.IsUserEnabled = true;
            chart.ChartAreas[0].CursorX.IsUserSelectionEnabled = true;
            // With DateTime X values, the cursor and selection snap in steps of one second.
            chart.ChartAreas[0].CursorX.IntervalType = DateTimeIntervalType.Seconds;
            chart.ChartAreas[0].CursorX.Interval = 1.0;
            chart.ChartAreas[0].CursorX.IntervalType = DateTimeIntervalType.Seconds;
            chart.ChartAreas[0].CursorX.LineColor = Color.DarkGray;
            chart.ChartAreas[0].CursorX.LineDashStyle = ChartDashStyle.Solid;
            ChartResetY(chart.ChartAreas[0].AxisY);
            ChartResetY(chart.ChartAreas[0].AxisY2);
            chart.ChartAreas[0].CursorY.IsUserEnabled = true;
            chart.ChartAreas[0].CursorY.IsUserSelectionEnabled = true;
            chart.ChartAreas[0].CursorY.Interval = 0.2;
            chart.ChartAreas[0].CursorY.LineColor = Color.DarkGray;
            chart.ChartAreas[0].CursorY.LineDashStyle = ChartDashStyle.Solid;
            // Zero means "no bound", so a caller can't pin the axis to exactly 0. With minX = 0
            // and maxX = 5 only the maximum is fixed.
            if (minX != 0.0)
            {
                chart.ChartAreas[0].AxisX.Minimum = minX;
            }
            if (maxX != 0.0)
            {
                chart.ChartAreas[0].AxisX.Maximum = maxX;
            }
            if (clearSeries)
            {
                chart.Series.Clear();
            }
            if (sConfig != null)
            {
                // The series is named after sConfig.Tag, and the config object itself is kept in
                // Tag. ReloadSerieVisualsConfig looks the series up by that name.
                Series result = chart.Series.Add(sConfig.Tag);
                result.Tag = sConfig;
                // X values are read as DateTime, matching the second-based cursor interval above.
                result.XValueType = ChartValueType.DateTime;
                ReloadSerieVisualsConfig(chart, sConfig);
                return result;
            }
            return null;
        }

        /// <summary>
        /// Gives labels two decimals, puts the scrollbar outside the plot, returns to an auto range
        /// and allows zooming. It is used both by ChartReset and by ZoomReset.
        /// </summary>
        public static void ChartResetY(Axis axisY)
        {
            axisY.LabelStyle.Format = "0.00";
            axisY.ScrollBar.Size = 20.0;
            axisY.ScrollBar.ButtonStyle = ScrollBarButtonStyles.SmallScroll;
            axisY.ScrollBar.IsPositionedInside = false;
            axisY.ScrollBar.Enabled = true;
            if (axisY.ScaleView.IsZoomed)
            {
                axisY.ScaleView.ZoomReset();
            }
            axisY.IsStartedFromZero = false;
            axisY.Minimum = double.NaN;
            axisY.Maximum = double.NaN;
            axisY.ScaleView.Zoomable = true;
        }

        /// <summary>
        /// Restyles the series whose name matches sConfig.Tag. If no series has that name, it
        /// returns without doing anything.
        /// </summary>
        public static void ReloadSerieVisualsConfig(Chart chart, ChartSeriesConfig sConfig)
        {
            Series series = chart.Series.FindByName(sConfig.Tag);
            if (series == null)
            {
                return;
            }
            // Set when the series moves between the primary and secondary Y axis, which the code
            // must check before YAxisType is overwritten.
            bool _reloadLineInAxisY = false;
            series.Enabled = sConfig.Enabled;
            series.Name = sConfig.Tag;
            if (Enum.TryParse<SeriesChartType>(sConfig.ChartTypeString, out var result))
            {
                series.ChartType = result;
            }
            series.BorderWidth = sConfig.LineThickness;
            if (series.YAxisType != (sConfig.SecondaryYAxe ? AxisType.Secondary : AxisType.Primary))
            {
                _reloadLineInAxisY = true;
            }
            series.YAxisType = sConfig.SecondaryYAxe ? AxisType.Secondary : AxisType.Primary;
            // A user color takes priority over the automatic one. If neither is set, the series
            // keeps its current color.
            if (sConfig.ForeColorUser is Color)
            {
                series.Color = sConfig.ForeColorUser.Value;
            }
            else if (sConfig.ForeColorAuto is Color)
            {
                series.Color = sConfig.ForeColorAuto.Value;
            }
            series.IsValueShownAsLabel = false;
            series.SmartLabelStyle.Enabled = true;
            series["LabelStyle"] = "Top";
            series.LabelForeColor = Color.Black;
            series.LabelBackColor = Color.White;
            series.LabelBorderColor = Color.Gray;
            series.LabelBorderWidth = 1;
            series.MarkerStyle = MarkerStyle.None;
            // After an axis switch, a copy of the last point (same X, first Y value) is added to
            // the end, so the point count grows by one each time.
            if (_reloadLineInAxisY && series.Points.Count > 0)
            {
                DataPoint dataPoint = series.Points[series.Points.Count - 1];
                DataPoint item = new DataPoint(dataPoint.XValue, dataPoint.YValues[0]);
                series.Points.Add(item);
            }
        }

        /// <summary>
        /// Turns zoom and cursor selection on or off for X and for Y, and the Y flag also covers
        /// AxisY2 zoom. It returns Arrow when both are on, ScrollWE for X only and ScrollNS for Y
        /// only. With both off it returns the cursor passed in, unchanged.
        /// </summary>
        public static System.Windows.Input.Cursor ResetXYZoomConstraints(Chart chartOne, bool x, bool y, System.Windows.Input.Cursor cursor)
        {
            chartOne.ChartAreas[0].AxisX.ScaleView.Zoomable = x;
            chartOne.ChartAreas[0].CursorX.IsUserEnabled = x;
            chartOne.ChartAreas[0].CursorX.IsUserSelectionEnabled = x;
            chartOne.ChartAreas[0].AxisY.ScaleView.Zoomable = y;
            chartOne.ChartAreas[0].CursorY.IsUserEnabled = y;
            chartOne.ChartAreas[0].CursorY.IsUserSelectionEnabled = y;
            chartOne.ChartAreas[0].AxisY2.ScaleView.Zoomable = y;
            if (x & y)
            {
                cursor = System.Windows.Input.Cursors.Arrow;
            }
            else if (x)
            {
                cursor = System.Windows.Input.Cursors.ScrollWE;
            }
            else if (y)
            {
                cursor = System.Windows.Input.Cursors.ScrollNS;
            }
            return cursor;
        }

        /// <summary>
        /// ZoomReset(0) undoes all stacked zoom levels at once. ChartResetY then puts both Y axes
        /// back on an auto range.
        /// </summary>
        public static void ZoomReset(Chart chartOne)
        {
            chartOne.ChartAreas[0].AxisX.ScaleView.ZoomReset(0);
            chartOne.ChartAreas[0].AxisY.ScaleView.ZoomReset(0);
            chartOne.ChartAreas[0].AxisY2.ScaleView.ZoomReset(0);
            ChartResetY(chartOne.ChartAreas[0].AxisY);
            ChartResetY(chartOne.ChartAreas[0].AxisY2);
        }

        /// <summary>
        /// Trims 10% of the visible span from each side of X and of Y (AxisY2 is untouched). A view
        /// of 0..100 becomes 10..90. The check skips an axis whose span is zero or negative.
        /// </summary>
        public static void ZoomPlus(Chart chartOne)
        {
            double num = (chartOne.ChartAreas[0].AxisX.ScaleView.ViewMaximum - chartOne.ChartAreas[0].AxisX.ScaleView.ViewMinimum) * 0.1;
            if (chartOne.ChartAreas[0].AxisX.ScaleView.ViewMinimum + num < chartOne.ChartAreas[0].AxisX.ScaleView.ViewMaximum - num)
            {
                chartOne.ChartAreas[0].AxisX.ScaleView.Zoom(chartOne.ChartAreas[0].AxisX.ScaleView.ViewMinimum + num, chartOne.ChartAreas[0].AxisX.ScaleView.ViewMaximum - num);
            }
            // Recomputes the step from the Y span, because X and Y spans are independent.
            num = (chartOne.ChartAreas[0].AxisY.ScaleView.ViewMaximum - chartOne.ChartAreas[0].AxisY.ScaleView.ViewMinimum) * 0.1;
            if (chartOne.ChartAreas[0].AxisY.ScaleView.ViewMinimum + num < chartOne.ChartAreas[0].AxisY.ScaleView.ViewMaximum - num)
            {
                chartOne.ChartAreas[0].AxisY.ScaleView.Zoom(chartOne.ChartAreas[0].AxisY.ScaleView.ViewMinimum + num, chartOne.ChartAreas[0].AxisY.ScaleView.ViewMaximum - num);
            }
        }

        /// <summary>
        /// Widens each side by 10% of the current span, with no bounds check. This is not the exact
        /// inverse of ZoomPlus: 10..90 (span 80) widens to 2..98, not back to 0..100.
        /// </summary>
        public static void ZoomMinus(Chart chartOne)
        {
            double num = (chartOne.ChartAreas[0].AxisX.ScaleView.ViewMaximum - chartOne.ChartAreas[0].AxisX.ScaleView.ViewMinimum) * 0.1;
            chartOne.ChartAreas[0].AxisX.ScaleView.Zoom(chartOne.ChartAreas[0].AxisX.ScaleView.ViewMinimum - num, chartOne.ChartAreas[0].AxisX.ScaleView.ViewMaximum + num);
            num = (chartOne.ChartAreas[0].AxisY.ScaleView.ViewMaximum - chartOne.ChartAreas[0].AxisY.ScaleView.ViewMinimum) * 0.1;
            chartOne.ChartAreas[0].AxisY.ScaleView.Zoom(chartOne.ChartAreas[0].AxisY.ScaleView.ViewMinimum - num, chartOne.ChartAreas[0].AxisY.ScaleView.ViewMaximum + num);
        }
    }
}
