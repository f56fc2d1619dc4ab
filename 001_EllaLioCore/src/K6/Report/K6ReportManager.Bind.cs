using EllaLio.Core.Data.Analyzer;
using EllaLio.Core.K1.Data.Analyzer;
using EllaLio.Core.K6.Data.Analyzer;
using EllaLio.Core.Report;
using sw.j1grpc;
using System.Collections.Generic;
using System.Linq;

namespace EllaLio.Core.K6.Report
{
    public partial class K6ReportManager
    {
        /// <summary>
        /// An AdE record reports the fixed AdE list; otherwise the given list, which is the
        /// analyzer's report list when usingPrintList and its analysis list (converted) when not.
        /// </summary>
        protected override ReportData BindReportData(MemorySlotLib record, byte[] kxMeasListSelected, bool usingPrintList,
            string model, string serialNum, List<SensorLib> sensors, Configuration5 cfg5,
            FuelLib fuel, byte altitudeMu, ANALYSIS_AVAIL_ENUM fraAnalysisAvailable, bool H2,
            K1AnalyzerData k1Adata,
            string recordNotes, Dictionary<uint, string> notes1based, IEnumerable<AnalysisDataElement> j1MeasListSelected = null)
        {
            byte[] reportList;
            if (record != null && record.IsAdE)
                reportList = ReportListAdE(sensors).Select(r => (byte)r).ToArray();
            else if (usingPrintList)
                reportList = kxMeasListSelected;
            else
                reportList = K6DataStructsFunctions.Analysis2Reports(kxMeasListSelected ?? new byte[0]);

            return BindRecordReportData(record, reportList, (byte)REPORT_LIST_ENUM.REPORT_LIST_MAX, model, serialNum, sensors, cfg5, fuel, altitudeMu, H2, recordNotes, notes1based);
        }
    }
}
