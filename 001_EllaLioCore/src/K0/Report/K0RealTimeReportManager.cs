/*
 * Provides the K0 family's real-time report manager: it passes the settings and the sample memory
 * limit to the base class and supplies dealer-specific K0 report and string managers.
 */
using EllaLio.Core.Data.Analyzer;
using EllaLio.Core.Report;

namespace EllaLio.Core.K0.Report;

public class K0RealTimeReportManager : RealTimeReportManager
{
    public override e_AnalyzerType Family
    {
        get { return e_AnalyzerType.K0; }
    }

    internal K0RealTimeReportManager(DEALER_ENUM? dealer, ReportSettings settings, int samplesLimitMemory) : base(settings, samplesLimitMemory)
    {
        _ReportManager = new K0ReportManager(dealer);
        reportStringsManager = new K0ReportStringsManager(dealer);
    }
}
