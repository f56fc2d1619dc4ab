/*
 * Specialises the real-time report manager for K2: it reports the K2 family and, at construction,
 * installs the dealer-specific K2 report and report-strings managers alongside the base settings
 * and sample memory limit.
 */
using EllaLio.Core.Data.Analyzer;
using EllaLio.Core.Report;

#pragma warning disable CS1591

namespace EllaLio.Core.K2.Report
{
    public class K2RealTimeReportManager : RealTimeReportManager
    {
        public override e_AnalyzerType Family { get { return e_AnalyzerType.K2; } }
        internal K2RealTimeReportManager(DEALER_ENUM? dealer, ReportSettings settings, int samplesLimitMemory) : base(settings, samplesLimitMemory)
        {
            _ReportManager = new K2ReportManager(dealer);
            reportStringsManager = new K2ReportStringsManager(dealer);
        }
    }
}
#pragma warning restore CS1591
