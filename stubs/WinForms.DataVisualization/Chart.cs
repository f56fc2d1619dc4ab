// Stand-in for the WinForms DataVisualization Chart (not in .NET 10): a WinForms control that
// draws its chart areas (background, grids, axis labels) and series, zooms by mouse selection,
// saves itself as an image and prints. Only the members 004's chart code uses.
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.IO;
using System.Linq;

namespace System.Windows.Forms.DataVisualization.Charting
{
    public class Chart : Control
    {
        /// <summary>
        /// Series colours come from this fixed list in this stub. The real Chart takes them from
        /// its Palette property, which defaults to BrightPastel.
        /// </summary>
        private static readonly Color[] Palette = new Color[]
        {
            Color.RoyalBlue, Color.OrangeRed, Color.ForestGreen, Color.Goldenrod, Color.MediumOrchid,
            Color.Teal, Color.Crimson, Color.SaddleBrown, Color.SlateGray, Color.DeepPink,
        };

        private Point? _SelectionStart;
        private Point _SelectionEnd;

        public Chart()
        {
            ChartAreas = new ChartAreaCollection(this);
            Series = new SeriesCollection(this);
            Printing = new PrintingManager(this);
            DoubleBuffered = true;
            SetStyle(ControlStyles.ResizeRedraw, true);
        }

        public ChartAreaCollection ChartAreas { get; }
        public SeriesCollection Series { get; }
        public PrintingManager Printing { get; }

        /// <summary>Raised after the user selected a range with the mouse on an axis whose cursor allows it.</summary>
        public event EventHandler<CursorEventArgs> SelectionRangeChanged;

        /// <summary>Gives every series that has no colour one from the palette, by its position.</summary>
        public void ApplyPaletteColors()
        {
            for (int i = 0; i < Series.Count; i++)
            {
                if (Series[i].Color.IsEmpty)
                    Series[i].Color = Palette[i % Palette.Length];
            }
            Invalidate();
        }

        public void SaveImage(string imageFileName, ImageFormat format)
        {
            using (var bitmap = Render())
                bitmap.Save(imageFileName, format);
        }

        public void SaveImage(Stream imageStream, ImageFormat format)
        {
            using (var bitmap = Render())
                bitmap.Save(imageStream, format);
            imageStream.Position = 0;
        }

        private Bitmap Render()
        {
            var bitmap = new Bitmap(Width > 0 ? Width : 640, Height > 0 ? Height : 480);
            using (var g = Graphics.FromImage(bitmap))
                Draw(g, new Rectangle(0, 0, bitmap.Width, bitmap.Height));
            return bitmap;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Draw(e.Graphics, ClientRectangle);
            if (_SelectionStart.HasValue)
            {
                var r = Rectangle.FromLTRB(Math.Min(_SelectionStart.Value.X, _SelectionEnd.X), Math.Min(_SelectionStart.Value.Y, _SelectionEnd.Y),
                    Math.Max(_SelectionStart.Value.X, _SelectionEnd.X), Math.Max(_SelectionStart.Value.Y, _SelectionEnd.Y));
                using (var brush = new SolidBrush(Color.FromArgb(60, Color.SteelBlue)))
                    e.Graphics.FillRectangle(brush, r);
            }
        }

        // ---- layout and drawing ----

        private static Rectangle PlotRectangle(Rectangle bounds, int index, int count)
        {
            int h = bounds.Height / Math.Max(count, 1);
            var area = new Rectangle(bounds.X, bounds.Y + index * h, bounds.Width, h);
            return Rectangle.FromLTRB(area.Left + 60, area.Top + 10, Math.Max(area.Left + 61, area.Right - 60), Math.Max(area.Top + 11, area.Bottom - 30));
        }

        private static float Map(double value, double min, double max, float from, float to)
        {
            if (max <= min)
                return from;
            return (float)(from + (value - min) / (max - min) * (to - from));
        }

        private static double Unmap(float pos, float from, float to, double min, double max)
        {
            if (to == from)
                return min;
            return min + (pos - from) / (to - from) * (max - min);
        }

        private bool XIsDate => Series.Any(s => s.XValueType == ChartValueType.DateTime);

        private string FormatLabel(Axis axis, double value)
        {
            // A date axis without a format falls back to the long time pattern here. The real
            // Chart picks a date or time format automatically from the axis interval.
            if (axis.IsX && XIsDate)
                return DateTime.FromOADate(value).ToString(string.IsNullOrEmpty(axis.LabelStyle.Format) ? "T" : axis.LabelStyle.Format);
            return value.ToString(axis.LabelStyle.Format);
        }

        private static double StepOf(double interval, double min, double max)
        {
            if (!double.IsNaN(interval) && interval > 0 && (max - min) / interval <= 200)
                return interval;
            // When no usable interval is set, the range is cut into five equal steps, so a range
            // of 0 to 7 gives steps of 1.4. The real Chart rounds its automatic interval to a tidy
            // value.
            return (max - min) / 5.0;
        }

        internal void Draw(Graphics g, Rectangle bounds)
        {
            using (var back = new SolidBrush(BackColor.IsEmpty ? Color.White : BackColor))
                g.FillRectangle(back, bounds);

            // All series are drawn in the first chart area only. The real Chart draws each series
            // in the area named by its ChartArea property.
            for (int i = 0; i < ChartAreas.Count; i++)
                DrawArea(g, ChartAreas[i], PlotRectangle(bounds, i, ChartAreas.Count), i == 0);
        }

        private void DrawArea(Graphics g, ChartArea area, Rectangle plot, bool withSeries)
        {
            // Background, hatched when a pattern is chosen.
            Brush background;
            if (area.BackHatchStyle != ChartHatchStyle.None && Enum.TryParse(area.BackHatchStyle.ToString(), out HatchStyle hatch))
                background = new HatchBrush(hatch, area.BackSecondaryColor.IsEmpty ? Color.Black : area.BackSecondaryColor, area.BackColor);
            else
                background = new SolidBrush(area.BackColor);
            using (background)
                g.FillRectangle(background, plot);

            double xMin = area.AxisX.ScaleView.ViewMinimum, xMax = area.AxisX.ScaleView.ViewMaximum;
            double yMin = area.AxisY.ScaleView.ViewMinimum, yMax = area.AxisY.ScaleView.ViewMaximum;
            double y2Min = area.AxisY2.ScaleView.ViewMinimum, y2Max = area.AxisY2.ScaleView.ViewMaximum;

            DrawGrid(g, area.AxisX, plot, xMin, xMax, true);
            DrawGrid(g, area.AxisY, plot, yMin, yMax, false);
            if (Series.Any(s => s.Enabled && s.YAxisType == AxisType.Secondary))
                DrawGrid(g, area.AxisY2, plot, y2Min, y2Max, false);

            using (var pen = new Pen(area.AxisX.LineColor))
                g.DrawLine(pen, plot.Left, plot.Bottom, plot.Right, plot.Bottom);
            using (var pen = new Pen(area.AxisY.LineColor))
                g.DrawLine(pen, plot.Left, plot.Top, plot.Left, plot.Bottom);
            // The secondary Y axis line is drawn on the right edge even when no series uses it.
            // The real Chart shows AxisY2 only when a series is plotted on it.
            using (var pen = new Pen(area.AxisY2.LineColor))
                g.DrawLine(pen, plot.Right, plot.Top, plot.Right, plot.Bottom);

            if (!withSeries)
                return;

            var state = g.Save();
            g.SetClip(plot);
            g.SmoothingMode = SmoothingMode.AntiAlias;
            foreach (var series in Series.Where(s => s.Enabled && s.Points.Count > 0))
            {
                double min = series.YAxisType == AxisType.Secondary ? y2Min : yMin;
                double max = series.YAxisType == AxisType.Secondary ? y2Max : yMax;
                var points = series.Points.Where(p => p.YValues.Length > 0)
                    .Select(p => new PointF(Map(p.XValue, xMin, xMax, plot.Left, plot.Right), Map(p.YValues[0], min, max, plot.Bottom, plot.Top)))
                    .ToArray();
                if (points.Length == 0)
                    continue;
                var color = series.Color.IsEmpty ? Color.Black : series.Color;
                using (var pen = new Pen(color, Math.Max(series.BorderWidth, 1)))
                using (var brush = new SolidBrush(color))
                {
                    switch (series.ChartType)
                    {
                        case SeriesChartType.Point:
                        case SeriesChartType.FastPoint:
                            foreach (var p in points)
                                g.FillEllipse(brush, p.X - 3, p.Y - 3, 6, 6);
                            break;
                        // Bar series are drawn as vertical columns from the zero line here. In the
                        // real Chart, Bar draws horizontal bars, and Column is the vertical kind.
                        case SeriesChartType.Bar:
                            float baseline = Map(Math.Max(min, Math.Min(0, max)), min, max, plot.Bottom, plot.Top);
                            foreach (var p in points)
                                g.FillRectangle(brush, p.X - 2, Math.Min(p.Y, baseline), 4, Math.Abs(baseline - p.Y));
                            break;
                        case SeriesChartType.StepLine:
                            if (points.Length > 1)
                            {
                                var steps = new PointF[points.Length * 2 - 1];
                                for (int i = 0; i < points.Length; i++)
                                {
                                    steps[i * 2] = points[i];
                                    if (i + 1 < points.Length)
                                        steps[i * 2 + 1] = new PointF(points[i + 1].X, points[i].Y);
                                }
                                g.DrawLines(pen, steps);
                            }
                            break;
                        case SeriesChartType.Spline:
                            if (points.Length > 1)
                                g.DrawCurve(pen, points);
                            break;
                        default:
                            if (points.Length > 1)
                                g.DrawLines(pen, points);
                            break;
                    }
                    // Only circle markers are drawn, and every other marker style shows none. The
                    // real Chart also draws square, diamond, triangle, cross and star markers.
                    if (series.MarkerStyle == MarkerStyle.Circle)
                        foreach (var p in points)
                            g.FillEllipse(brush, p.X - 3, p.Y - 3, 6, 6);
                }
            }
            g.Restore(state);
        }

        private void DrawGrid(Graphics g, Axis axis, Rectangle plot, double min, double max, bool vertical)
        {
            if (max <= min)
                return;
            double step = StepOf(axis.Interval, min, max);
            if (axis.MinorGrid.Enabled)
                DrawLines(g, axis.MinorGrid, plot, min, max, StepOf(axis.MinorGrid.Interval, min, max), vertical);
            if (axis.MajorGrid.Enabled)
                DrawLines(g, axis.MajorGrid, plot, min, max, double.IsNaN(axis.MajorGrid.Interval) ? step : StepOf(axis.MajorGrid.Interval, min, max), vertical);

            using (var brush = new SolidBrush(axis.LabelStyle.ForeColor))
            {
                var font = axis.LabelStyle.Font ?? Font;
                for (double v = Math.Ceiling(min / step) * step; v <= max + step / 1000; v += step)
                {
                    string text = FormatLabel(axis, v);
                    var size = g.MeasureString(text, font);
                    if (vertical)
                        g.DrawString(text, font, brush, Map(v, min, max, plot.Left, plot.Right) - size.Width / 2, plot.Bottom + 4);
                    else if (axis.Type == AxisType.Primary)
                        g.DrawString(text, font, brush, plot.Left - size.Width - 4, Map(v, min, max, plot.Bottom, plot.Top) - size.Height / 2);
                    else
                        g.DrawString(text, font, brush, plot.Right + 4, Map(v, min, max, plot.Bottom, plot.Top) - size.Height / 2);
                }
            }
        }

        private static void DrawLines(Graphics g, Grid grid, Rectangle plot, double min, double max, double step, bool vertical)
        {
            if (step <= 0 || double.IsNaN(step))
                return;
            using (var pen = new Pen(grid.LineColor))
            {
                for (double v = Math.Ceiling(min / step) * step; v <= max; v += step)
                {
                    if (vertical)
                    {
                        float x = Map(v, min, max, plot.Left, plot.Right);
                        g.DrawLine(pen, x, plot.Top, x, plot.Bottom);
                    }
                    else
                    {
                        float y = Map(v, min, max, plot.Bottom, plot.Top);
                        g.DrawLine(pen, plot.Left, y, plot.Right, y);
                    }
                }
            }
        }

        // ---- zoom by mouse selection ----

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (e.Button != MouseButtons.Left || ChartAreas.Count == 0)
                return;
            // Mouse selection is taken only in the first chart area. The real Chart lets the user
            // select in any area whose cursor allows it.
            var area = ChartAreas[0];
            if ((area.CursorX.IsUserEnabled && area.CursorX.IsUserSelectionEnabled) || (area.CursorY.IsUserEnabled && area.CursorY.IsUserSelectionEnabled))
            {
                _SelectionStart = e.Location;
                _SelectionEnd = e.Location;
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (_SelectionStart.HasValue)
            {
                _SelectionEnd = e.Location;
                Invalidate();
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (!_SelectionStart.HasValue)
                return;
            var start = _SelectionStart.Value;
            _SelectionStart = null;
            Invalidate();

            var area = ChartAreas[0];
            var plot = PlotRectangle(ClientRectangle, 0, ChartAreas.Count);
            if (area.CursorX.IsUserSelectionEnabled && area.AxisX.ScaleView.Zoomable && Math.Abs(e.X - start.X) > 2)
            {
                double a = area.CursorX.Snap(Unmap(start.X, plot.Left, plot.Right, area.AxisX.ScaleView.ViewMinimum, area.AxisX.ScaleView.ViewMaximum));
                double b = area.CursorX.Snap(Unmap(e.X, plot.Left, plot.Right, area.AxisX.ScaleView.ViewMinimum, area.AxisX.ScaleView.ViewMaximum));
                if (a != b)
                {
                    area.AxisX.ScaleView.Zoom(a, b);
                    SelectionRangeChanged?.Invoke(this, new CursorEventArgs(area, area.AxisX, a, b));
                }
            }
            if (area.CursorY.IsUserSelectionEnabled && area.AxisY.ScaleView.Zoomable && Math.Abs(e.Y - start.Y) > 2)
            {
                double a = area.CursorY.Snap(Unmap(start.Y, plot.Bottom, plot.Top, area.AxisY.ScaleView.ViewMinimum, area.AxisY.ScaleView.ViewMaximum));
                double b = area.CursorY.Snap(Unmap(e.Y, plot.Bottom, plot.Top, area.AxisY.ScaleView.ViewMinimum, area.AxisY.ScaleView.ViewMaximum));
                if (a != b)
                {
                    if (area.AxisY2.ScaleView.Zoomable)
                        area.AxisY2.ScaleView.Zoom(Unmap(start.Y, plot.Bottom, plot.Top, area.AxisY2.ScaleView.ViewMinimum, area.AxisY2.ScaleView.ViewMaximum),
                            Unmap(e.Y, plot.Bottom, plot.Top, area.AxisY2.ScaleView.ViewMinimum, area.AxisY2.ScaleView.ViewMaximum));
                    area.AxisY.ScaleView.Zoom(a, b);
                    SelectionRangeChanged?.Invoke(this, new CursorEventArgs(area, area.AxisY, a, b));
                }
            }
        }
    }

    /// <summary>Prints the chart on one page, within the page margins.</summary>
    public class PrintingManager
    {
        private readonly Chart _Chart;

        internal PrintingManager(Chart chart)
        {
            _Chart = chart;
            PrintDocument = new PrintDocument();
            PrintDocument.PrintPage += (s, e) => _Chart.Draw(e.Graphics, e.MarginBounds);
        }

        public PrintDocument PrintDocument { get; set; }

        public void PageSetup()
        {
            using (var dialog = new PageSetupDialog() { Document = PrintDocument })
                dialog.ShowDialog();
        }

        public void PrintPreview()
        {
            using (var dialog = new PrintPreviewDialog() { Document = PrintDocument })
                dialog.ShowDialog();
        }

        public void Print(bool showPrintDialog)
        {
            if (showPrintDialog)
            {
                using (var dialog = new PrintDialog() { Document = PrintDocument })
                {
                    if (dialog.ShowDialog() != DialogResult.OK)
                        return;
                }
            }
            PrintDocument.Print();
        }
    }
}
