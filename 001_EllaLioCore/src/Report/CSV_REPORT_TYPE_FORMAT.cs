namespace EllaLio.Core.Report
{
    /// <summary>
    /// Serves two settings, as its callers use it: the export mode passed to IReportCreator
    /// (ANALYZER records, PC real-time rows, QR reports; the app passes Automatic for analyzer and
    /// QR exports alike) and the CSV layout of analyzer records kept in ReportSettings.CsvReportFlow
    /// (MULTILINE1 is the unified layout, one column per sample; MULTILINE2, and OFF when never
    /// chosen, the split layout, one line per sample).
    /// </summary>
    public enum CSV_REPORT_TYPE_FORMAT
    {
        ANALYZER = 0,
        Automatic = ANALYZER,
        REPORT_TYPE_QR_CODE = ANALYZER,
        PC = 3,

        OFF = 0,
        MULTILINE1 = 1,
        UNIFIED = MULTILINE1,
        MULTILINE2 = 2,
        SPLIT = MULTILINE2,
    }
}
