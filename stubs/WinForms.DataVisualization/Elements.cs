// Stand-in for the WinForms DataVisualization Chart (not in .NET 10): chart areas, axes, grids,
// cursors, series and points, with the members 004's chart code uses.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Linq;

namespace System.Windows.Forms.DataVisualization.Charting
{
    public class Grid
    {
        public bool Enabled { get; set; } = true;
        /// <summary>NaN: the axis interval is used.</summary>
        public double Interval { get; set; } = double.NaN;
        public Color LineColor { get; set; } = Color.Black;
    }

    public class TickMark : Grid
    {
    }

    public class LabelStyle
    {
        public Color ForeColor { get; set; } = Color.Black;
        public Font Font { get; set; } = SystemFonts.DefaultFont;
        public string Format { get; set; } = "";
    }

    public class AxisScrollBar
    {
        public double Size { get; set; } = 14.0;
        public ScrollBarButtonStyles ButtonStyle { get; set; } = ScrollBarButtonStyles.SmallScroll;
        public bool IsPositionedInside { get; set; } = true;
        public bool Enabled { get; set; } = true;
    }

    /// <summary>The visible part of an axis: the whole axis range until zoomed; each zoom is kept so it can be undone.</summary>
    public class AxisScaleView
    {
        private readonly Axis _Axis;
        private readonly Stack<Tuple<double, double>> _History = new Stack<Tuple<double, double>>();
        private Tuple<double, double> _View;

        internal AxisScaleView(Axis axis)
        {
            _Axis = axis;
        }

        public bool Zoomable { get; set; } = true;
        public double SmallScrollMinSize { get; set; } = 1.0;
        public bool IsZoomed => _View != null;
        public double ViewMinimum => _View?.Item1 ?? _Axis.ActualMinimum;
        public double ViewMaximum => _View?.Item2 ?? _Axis.ActualMaximum;

        public void Zoom(double viewStart, double viewEnd)
        {
            if (_View != null)
                _History.Push(_View);
            _View = Tuple.Create(Math.Min(viewStart, viewEnd), Math.Max(viewStart, viewEnd));
            _Axis.Invalidate();
        }

        /// <summary>Undoes the last zoom step.</summary>
        public void ZoomReset()
        {
            ZoomReset(1);
        }

        /// <summary>Undoes that many zoom steps; 0 undoes them all.</summary>
        public void ZoomReset(int numberOfViews)
        {
            if (numberOfViews <= 0)
            {
                _History.Clear();
                _View = null;
            }
            else
            {
                for (int i = 0; i < numberOfViews && _View != null; i++)
                    _View = _History.Count > 0 ? _History.Pop() : null;
            }
            _Axis.Invalidate();
        }
    }

    public class Axis
    {
        internal ChartArea Area { get; set; }
        internal bool IsX { get; }
        internal AxisType Type { get; }

        internal Axis(bool isX, AxisType type)
        {
            IsX = isX;
            Type = type;
            ScaleView = new AxisScaleView(this);
        }

        /// <summary>NaN: chosen from the range.</summary>
        public double Interval { get; set; } = double.NaN;
        /// <summary>NaN: taken from the data.</summary>
        public double Minimum { get; set; } = double.NaN;
        public double Maximum { get; set; } = double.NaN;
        public bool IsStartedFromZero { get; set; } = true;
        public Color LineColor { get; set; } = Color.Black;
        public Grid MajorGrid { get; } = new Grid();
        public Grid MinorGrid { get; } = new Grid() { Enabled = false };
        public TickMark MajorTickMark { get; } = new TickMark();
        public TickMark MinorTickMark { get; } = new TickMark() { Enabled = false };
        public LabelStyle LabelStyle { get; } = new LabelStyle();
        public AxisScrollBar ScrollBar { get; } = new AxisScrollBar();
        public AxisScaleView ScaleView { get; }

        private IEnumerable<double> DataValues()
        {
            var chart = Area?.Chart;
            if (chart == null)
                return Enumerable.Empty<double>();
            var series = chart.Series.Where(s => s.Enabled);
            if (IsX)
                return series.SelectMany(s => s.Points.Select(p => p.XValue));
            return series.Where(s => s.YAxisType == Type).SelectMany(s => s.Points.Where(p => p.YValues.Length > 0).Select(p => p.YValues[0]));
        }

        /// <summary>
        /// The automatic minimum is the smallest non-NaN value of the enabled series on this axis.
        /// When IsStartedFromZero holds and that value is positive, it drops to 0, so values 5 to
        /// 20 start at 0. With no data it is 0. The library's automatic scaling also widens the
        /// range to round multiples of its interval, which this stub does not do.
        /// </summary>
        internal double ActualMinimum
        {
            get
            {
                if (!double.IsNaN(Minimum))
                    return Minimum;
                var values = DataValues().Where(v => !double.IsNaN(v)).ToList();
                if (values.Count == 0)
                    return 0;
                var min = values.Min();
                return IsStartedFromZero && min > 0 ? 0 : min;
            }
        }

        /// <summary>
        /// The automatic maximum is the largest non-NaN value, or 100 with no data. When it does
        /// not exceed the minimum it becomes the minimum plus 1, so all-zero values give 0 to 1.
        /// Unlike the library, nothing here rounds it up to the interval.
        /// </summary>
        internal double ActualMaximum
        {
            get
            {
                if (!double.IsNaN(Maximum))
                    return Maximum;
                var values = DataValues().Where(v => !double.IsNaN(v)).ToList();
                if (values.Count == 0)
                    return 100;
                var max = values.Max();
                return max > ActualMinimum ? max : ActualMinimum + 1;
            }
        }

        internal void Invalidate()
        {
            Area?.Chart?.Invalidate();
        }
    }

    /// <summary>The cursor and range selection of an axis (named apart from the WPF Cursor that callers also import).</summary>
    public class ChartCursor
    {
        public bool IsUserEnabled { get; set; }
        public bool IsUserSelectionEnabled { get; set; }
        public DateTimeIntervalType IntervalType { get; set; } = DateTimeIntervalType.Auto;
        /// <summary>Selections snap to multiples of this (0: no snapping); with Seconds, in seconds of an OLE date.</summary>
        public double Interval { get; set; } = 1.0;
        public Color LineColor { get; set; } = Color.Red;
        public ChartDashStyle LineDashStyle { get; set; } = ChartDashStyle.Solid;

        internal double Snap(double value)
        {
            double step = IntervalType == DateTimeIntervalType.Seconds ? Interval / 86400.0 : Interval;
            return step > 0 ? Math.Round(value / step) * step : value;
        }
    }

    public class ChartArea
    {
        internal Chart Chart { get; set; }

        public ChartArea()
        {
            AxisX = new Axis(true, AxisType.Primary) { Area = this };
            AxisX2 = new Axis(true, AxisType.Secondary) { Area = this };
            AxisY = new Axis(false, AxisType.Primary) { Area = this };
            AxisY2 = new Axis(false, AxisType.Secondary) { Area = this };
        }

        public ChartArea(string name) : this()
        {
            Name = name;
        }

        public string Name { get; set; }
        public Color BackColor { get; set; } = Color.White;
        public Color BackSecondaryColor { get; set; } = Color.Empty;
        public ChartHatchStyle BackHatchStyle { get; set; } = ChartHatchStyle.None;
        public Axis AxisX { get; }
        public Axis AxisX2 { get; }
        public Axis AxisY { get; }
        public Axis AxisY2 { get; }
        public ChartCursor CursorX { get; } = new ChartCursor();
        public ChartCursor CursorY { get; } = new ChartCursor();
    }

    public class DataPoint
    {
        public DataPoint()
        {
            YValues = new double[] { 0 };
        }

        public DataPoint(double xValue, double yValue)
        {
            XValue = xValue;
            YValues = new double[] { yValue };
        }

        public double XValue { get; set; }
        public double[] YValues { get; set; }
    }

    public class DataPointCollection : Collection<DataPoint>
    {
        private readonly Series _Series;

        internal DataPointCollection(Series series)
        {
            _Series = series;
        }

        /// <summary>DateTime values are stored as OLE dates, other values as double; returns the new point's index.</summary>
        public int AddXY(object xValue, params object[] yValue)
        {
            var point = new DataPoint(ToDouble(xValue), yValue.Length > 0 ? ToDouble(yValue[0]) : 0);
            if (yValue.Length > 1)
                point.YValues = yValue.Select(ToDouble).ToArray();
            Add(point);
            return Count - 1;
        }

        private static double ToDouble(object value)
        {
            if (value is DateTime date)
                return date.ToOADate();
            // A string that is not a number throws here, unlike the library, whose AddXY accepts
            // such strings and shows them as axis labels.
            return Convert.ToDouble(value, Globalization.CultureInfo.InvariantCulture);
        }

        protected override void InsertItem(int index, DataPoint item)
        {
            base.InsertItem(index, item);
            _Series.Invalidate();
        }

        protected override void RemoveItem(int index)
        {
            base.RemoveItem(index);
            _Series.Invalidate();
        }

        protected override void ClearItems()
        {
            base.ClearItems();
            _Series.Invalidate();
        }
    }

    public class SmartLabelStyle
    {
        public bool Enabled { get; set; } = true;
    }

    public class Series
    {
        private readonly Dictionary<string, string> _CustomProperties = new Dictionary<string, string>();
        internal Chart Chart { get; set; }

        public Series()
        {
            Points = new DataPointCollection(this);
        }

        public Series(string name) : this()
        {
            Name = name;
        }

        public string Name { get; set; }
        public object Tag { get; set; }
        public bool Enabled { get; set; } = true;
        public SeriesChartType ChartType { get; set; } = SeriesChartType.Line;
        public int BorderWidth { get; set; } = 1;
        public AxisType YAxisType { get; set; } = AxisType.Primary;
        public ChartValueType XValueType { get; set; } = ChartValueType.Auto;
        /// <summary>Empty until set or given by the chart's palette.</summary>
        public Color Color { get; set; } = Color.Empty;
        public bool IsValueShownAsLabel { get; set; }
        public SmartLabelStyle SmartLabelStyle { get; } = new SmartLabelStyle();
        public Color LabelForeColor { get; set; } = Color.Black;
        public Color LabelBackColor { get; set; } = Color.Empty;
        public Color LabelBorderColor { get; set; } = Color.Empty;
        public int LabelBorderWidth { get; set; } = 1;
        public MarkerStyle MarkerStyle { get; set; } = MarkerStyle.None;
        public DataPointCollection Points { get; }

        /// <summary>Custom properties by name (e.g. "LabelStyle").</summary>
        public string this[string name]
        {
            get { return _CustomProperties.TryGetValue(name, out var value) ? value : null; }
            set { _CustomProperties[name] = value; }
        }

        internal void Invalidate()
        {
            Chart?.Invalidate();
        }
    }

    public class SeriesCollection : Collection<Series>
    {
        private readonly Chart _Chart;

        internal SeriesCollection(Chart chart)
        {
            _Chart = chart;
        }

        public Series Add(string name)
        {
            var series = new Series(name);
            Add(series);
            return series;
        }

        /// <summary>The series of that name, or null.</summary>
        public Series FindByName(string name)
        {
            return this.FirstOrDefault(s => s.Name == name);
        }

        protected override void InsertItem(int index, Series item)
        {
            item.Chart = _Chart;
            base.InsertItem(index, item);
            _Chart.Invalidate();
        }

        protected override void RemoveItem(int index)
        {
            this[index].Chart = null;
            base.RemoveItem(index);
            _Chart.Invalidate();
        }

        protected override void ClearItems()
        {
            foreach (var series in this)
                series.Chart = null;
            base.ClearItems();
            _Chart.Invalidate();
        }
    }

    public class ChartAreaCollection : Collection<ChartArea>
    {
        private readonly Chart _Chart;

        internal ChartAreaCollection(Chart chart)
        {
            _Chart = chart;
        }

        protected override void InsertItem(int index, ChartArea item)
        {
            item.Chart = _Chart;
            base.InsertItem(index, item);
            _Chart.Invalidate();
        }
    }

    public class CursorEventArgs : EventArgs
    {
        public CursorEventArgs(ChartArea chartArea, Axis axis, double newSelectionStart, double newSelectionEnd)
        {
            ChartArea = chartArea;
            Axis = axis;
            NewSelectionStart = newSelectionStart;
            NewSelectionEnd = newSelectionEnd;
        }

        public ChartArea ChartArea { get; }
        public Axis Axis { get; }
        public double NewSelectionStart { get; }
        public double NewSelectionEnd { get; }
    }
}
