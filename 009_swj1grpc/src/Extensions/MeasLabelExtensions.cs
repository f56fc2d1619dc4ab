using EllaLio.Core.Report;

namespace sw.j1grpc
{
    public static class MeasLabelExtensions
    {
        /// <summary>A second or later measure of a type (position above 0) gets its position as suffix: "T 2".</summary>
        static string PositionSuffix(int position) => position > 0 ? " " + position : "";

        public static J1MeasLabel ToMeasLabel(this AnalysisDataElement e) => new J1MeasLabel
        {
            Measure = e.Id,
            Position = e.Pos,
            DisplayPos = e.DisplayPos,
            MU = (MeasureUnitType)e.Unit,
            Suffix = PositionSuffix(e.Pos),
        };

        public static J1MeasLabel ToMeasLabel(this MeasureStrct m, int displayPos) => new J1MeasLabel
        {
            Measure = m.Type,
            Position = m.Position,
            DisplayPos = displayPos,
            MU = m.Unit,
            Suffix = PositionSuffix(m.Position),
        };

        /// <summary>
        /// A measure of an auxiliary analysis table: the analysis and the row it is printed on
        /// make its suffix, so that tags stay apart across tables and rows.
        /// </summary>
        public static J1MeasLabel ToMeasLabel(this MeasureStrct m, int displayPos, int labelPosition, AnalysisType analysisType)
        {
            J1MeasLabel label = m.ToMeasLabel(displayPos);
            label.Suffix = $" {analysisType} {labelPosition}";
            return label;
        }
    }
}
