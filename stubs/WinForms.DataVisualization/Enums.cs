// Stand-in for the WinForms DataVisualization Chart (not in .NET 10): the enums 004's chart code
// names, with the members it uses.
namespace System.Windows.Forms.DataVisualization.Charting
{
    /// <summary>How a series is drawn (the types the chart forms offer).</summary>
    public enum SeriesChartType
    {
        Point,
        FastPoint,
        Line,
        Spline,
        StepLine,
        FastLine,
        Bar,
        Radar,
    }

    /// <summary>Background pattern of a chart area; the names other than None are System.Drawing hatch styles.</summary>
    public enum ChartHatchStyle
    {
        None,
        Horizontal,
        Vertical,
        ForwardDiagonal,
        BackwardDiagonal,
        Cross,
        DiagonalCross,
        Percent05,
        Percent10,
        Percent25,
        Percent50,
        SmallGrid,
        LargeGrid,
        DottedGrid,
    }

    public enum ChartDashStyle { NotSet, Solid, Dash, Dot }

    public enum ChartValueType { Auto, Double, DateTime }

    public enum DateTimeIntervalType { Auto, Seconds }

    public enum ScrollBarButtonStyles { None, SmallScroll }

    public enum AxisType { Primary, Secondary }

    public enum MarkerStyle { None, Circle }
}
