namespace EllaLio.Core.Report
{
    /// <summary>
    /// How a report export spreads over files: all records in one file, or one file per record.
    /// The other names are the callers' names for the same two choices.
    /// </summary>
    public enum AnalyzerReportFileCreationType
    {
        ONE_FILE = 0,
        FILE_MERGE_RECORDS = ONE_FILE,
        ONE_REPORT_ALL_MEMORY = ONE_FILE,
        ONE_FILE_FOR_PRINTING_ALL_CHARTS = ONE_FILE,

        SEPARATE_FILES = 1,
        ONE_REPORT_PER_MEMORY = SEPARATE_FILES,
        ONE_FILE_FOR_PLANT_DATA = SEPARATE_FILES,
        OnePerSample = SEPARATE_FILES,
    }
}
