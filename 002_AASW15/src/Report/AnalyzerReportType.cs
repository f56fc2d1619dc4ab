namespace EllaLio.Core.Report
{
    /// <summary>
    /// Report file formats the app exports. The first name of each value is its file extension
    /// (ToString of a value gives its first declared name); the names after it are the ones other
    /// callers use for the same format.
    /// </summary>
    public enum AnalyzerReportType
    {
        PDF,
        CSV,
        XML,
        AdE,

        Pdf = PDF,
        Format = PDF,
        FormatPDF = PDF,
        Excel = PDF,
        FormatCSV = CSV,
        Text = CSV,
        FormatXML = XML,
        ADE = AdE,
        WORD = AdE,
        Office08 = AdE,
        FormatРСА = AdE,
    }
}
