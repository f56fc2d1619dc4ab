using EllaLio.Core.Data.Analyzer;
using EllaLio.Core.K0.Data.Analyzer;

namespace EllaLio.Core.K0.Report
{
    /// <summary>
    /// Tag, label, unit and value of each K0 REPORT_LIST_ENUM entry. Like the K6 list, the K0 list
    /// names its entries as the K2 one does (four gases, from Gas2) and its samples hold the same
    /// fields, so it reads them as the K6 manager does; only the entry names and the sample differ.
    /// </summary>
    public class K0ReportStringsManager : K6.Report.K6ReportStringsManager
    {
        public K0ReportStringsManager(DEALER_ENUM? dealer) : base(dealer) { }

        protected override string EntryName(byte rpt)
        {
            return ((REPORT_LIST_ENUM)rpt).ToString();
        }

        protected override Sample NewSample()
        {
            return new K0Sample(new byte[1024]);
        }
    }
}
