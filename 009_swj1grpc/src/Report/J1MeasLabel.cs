using sw.j1grpc;

namespace EllaLio.Core.Report
{
    /// <summary>
    /// A J1 measure as a report row names it: its type and position (several measures of one type
    /// differ by position), where the user wants it shown, its unit and the text that tells it
    /// apart in labels and tags. It is built from the analyzer's messages (sw.j1grpc ToMeasLabel),
    /// which is why it lives beside them.
    /// </summary>
    public class J1MeasLabel
    {
        public MeasureType Measure { get; set; }

        public int Position { get; set; }

        public int DisplayPos { get; set; }

        /// <summary>
        /// When positive, the 1-based index of the measure in the sample, taking the place of the
        /// type and position match.
        /// </summary>
        public int IncrementalCounter { get; set; }

        public MeasureUnitType MU { get; set; }

        public string Suffix { get; set; } = "";
    }
}
