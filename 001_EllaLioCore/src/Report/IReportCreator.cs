using System.Collections.Generic;

namespace EllaLio.Core.Report
{
    /// <summary>
    /// A report writer (CSV, XML, PDF...): writes the given reports to files at the path and returns
    /// the paths written.
    /// </summary>
    public interface IReportCreator
    {
        List<string> ExportData(List<ReportData> toExport, string fullFilePath, ReportSettings settings, CSV_REPORT_TYPE_FORMAT csvMode);

        /// <summary>
        /// The same for reports built from a QR code (ReportData.Qr).
        /// </summary>
        List<string> ExportDataQr(List<ReportData> toExport, string fullFilePath, ReportSettings settings, CSV_REPORT_TYPE_FORMAT csvMode);
    }
}
