using EllaLio.Core.Data.Analyzer;
using MITEVEX.J1Comm.Report;
using sw.j1grpc;

namespace MITEVEX.J1Comm.Report
{
    /// <summary>
    /// Real-time report manager for the J1 family; both helpers it creates are built from
    /// the same country so their strings agree.
    /// </summary>
    public class J1RealTimeReportManager : EllaLio.Core.Report.RealTimeReportManager
    {
        public override e_AnalyzerType Family => e_AnalyzerType.J1;

        public J1RealTimeReportManager(J1Country country, EllaLio.Core.Report.ReportSettings settings, int samplesLimitMemory) : base(settings, samplesLimitMemory)
        {
            // Record binding is delegated to J1ReportManager, which owns its own strings manager.
            _ReportManager = new J1ReportManager(country);
            reportStringsManager = new J1ReportStringsManager(country);
        }
    }
}
