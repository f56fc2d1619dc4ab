using EllaLio.Core.Data.Analyzer;
using EllaLio.Core.Report;

namespace EllaLio.Core.K6.Report
{
    /// <summary>
    /// Real-time reporting for the K6 family, with report text chosen per dealer.
    /// </summary>
    public class K6RealTimeReportManager : RealTimeReportManager
    {
        public override e_AnalyzerType Family { get { return e_AnalyzerType.K6; } }

        internal K6RealTimeReportManager(DEALER_ENUM? dealer, ReportSettings settings, int samplesLimitMemory) : base(settings, samplesLimitMemory)
        {
            _ReportManager = new K6ReportManager(dealer);
            reportStringsManager = new K6ReportStringsManager(dealer);
        }
    }
}
