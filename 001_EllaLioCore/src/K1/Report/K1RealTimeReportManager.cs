/*
 * Real-time report manager for the K1 family: reports `K1` and builds K1-specific report and
 * string managers for the given dealer, while the base class keeps the settings and sample memory
 * limit.
 */
using EllaLio.Core.Data.Analyzer;
using EllaLio.Core.Report;
using EllaLio.Core.K1.Data.Analyzer;
using EllaLio.Core.Utils;
using MITEVEX.Lang.Core;

namespace EllaLio.Core.K1.Report
{
    public class K1RealTimeReportManager : RealTimeReportManager
    {
        public override e_AnalyzerType Family => e_AnalyzerType.K1;

        internal K1RealTimeReportManager(DEALER_ENUM? dealer, ReportSettings settings, int samplesLimitMemory)
            : base(settings, samplesLimitMemory)
        {
            _ReportManager = new K1ReportManager(dealer);
            reportStringsManager = new K1ReportStringsManager(dealer);

        }
    }
}
