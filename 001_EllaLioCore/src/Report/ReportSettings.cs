/*
 * Holds the options for exporting analyzer reports and tracks whether any of them has changed. The
 * options cover banner, separator, samples per file, date range, company block, file splitting,
 * CSV flow and the export toggles. Each tracked setter raises IsChanged only when the new value
 * differs. Only the constructor lowers the flag: it assigns through the setters, then resets
 * IsChanged so a new instance reads as unchanged. FileCreationModes supplies translated choices
 * for the file split strategy.
 */
using EllaLio.Core.Data.Analyzer;
using EllaLio.Core.K0.Report;
using EllaLio.Core.K1.Data.Analyzer;
using EllaLio.Core.K1.Report;
using EllaLio.Core.K2.Report;
using EllaLio.Core.K6.Report;
using MITEVEX.Lang;
using MITEVEX.Lang.Core;
using MITEVEX.Utility.Core;
using System;
using System.Collections.Generic;

namespace EllaLio.Core.Report;

public class ReportSettings
{
    /// <summary>
    /// Backing fields. Writing one directly, as the constructor does for _UsePrintMeasureList,
    /// bypasses change tracking.
    /// </summary>
    private string _BannerFilePath;
    private string _ReportDataSeparator;
    private int _SamplesPerFile;
    private int _TickTimeSeconds;
    private DateTime? _StartDate;
    private DateTime? _EndDate;
    private bool _PrintCompanyData;
    private string _Company;
    private string _CompanyAddress1;
    private string _CompanyAddress2;
    private string _CompanyAddress3;
    private string _CompanyPhone;
    private AnalyzerReportFileCreationType _FileSplitStrategy;
    private bool _ReportAnalyzerTimestamp;
    private bool _ReportAnalyzerExportAnalyzerData;
    private bool _ReportAnalyzerExportPlantData;
    private bool _ReportAnalyzerExportSamples;
    private bool _ReportAnalyzerExportPlantMeasures;
    private bool _ReportExportAvgSample;
    private CSV_REPORT_TYPE_FORMAT _CsvReportFlow;
    private bool _H2AutoZeroSkip;
    private bool _UsePrintMeasureList;

    /// <summary>
    /// Raised by any tracked setter given a different value. The setter is private and only the
    /// constructor sets it back to false, so once raised it stays true for the life of the object.
    /// </summary>
    public bool IsChanged { get; private set; }
    /// <summary>
    /// Plain auto-property without change tracking: setting it never raises IsChanged. The
    /// constructor sets it to true.
    /// </summary>
    public bool VolatileColumnsNameCSV { get; set; }

    /// <summary>
    /// Every tracked property uses the same pattern: compare, flag, then store. Storing a value
    /// equal to the current one leaves IsChanged as it was and never clears it.
    /// </summary>
    public bool ReportAnalyzerTimestamp
    {
        get { return _ReportAnalyzerTimestamp; }
        set { if (_ReportAnalyzerTimestamp != value) IsChanged = true; _ReportAnalyzerTimestamp = value; }
    }

    public bool ReportAnalyzerExportAnalyzerData
    {
        get { return _ReportAnalyzerExportAnalyzerData; }
        set { if (_ReportAnalyzerExportAnalyzerData != value) IsChanged = true; _ReportAnalyzerExportAnalyzerData = value; }
    }

    public bool ReportAnalyzerExportPlantData
    {
        get { return _ReportAnalyzerExportPlantData; }
        set { if (_ReportAnalyzerExportPlantData != value) IsChanged = true; _ReportAnalyzerExportPlantData = value; }
    }

    public bool ReportAnalyzerExportSamples
    {
        get { return _ReportAnalyzerExportSamples; }
        set { if (_ReportAnalyzerExportSamples != value) IsChanged = true; _ReportAnalyzerExportSamples = value; }
    }

    public bool ReportAnalyzerExportPlantMeasures
    {
        get { return _ReportAnalyzerExportPlantMeasures; }
        set { if (_ReportAnalyzerExportPlantMeasures != value) IsChanged = true; _ReportAnalyzerExportPlantMeasures = value; }
    }

    public bool ReportExportAvgSample
    {
        get { return _ReportExportAvgSample; }
        set { if (_ReportExportAvgSample != value) IsChanged = true; _ReportExportAvgSample = value; }
    }

    public AnalyzerReportFileCreationType FileSplitStrategy
    {
        get { return _FileSplitStrategy; }
        set { if (_FileSplitStrategy != value) IsChanged = true; _FileSplitStrategy = value; }
    }

    public bool PrintCompanyData
    {
        get { return _PrintCompanyData; }
        set { if (_PrintCompanyData != value) IsChanged = true; _PrintCompanyData = value; }
    }

    /// <summary>
    /// String properties compare by value with !=, so an equal string held in a different instance
    /// is not a change, while going from null to an empty string is.
    /// </summary>
    public string Company
    {
        get { return _Company; }
        set { if (_Company != value) IsChanged = true; _Company = value; }
    }

    public string CompanyPhone
    {
        get { return _CompanyPhone; }
        set { if (_CompanyPhone != value) IsChanged = true; _CompanyPhone = value; }
    }

    public string CompanyAddress1
    {
        get { return _CompanyAddress1; }
        set { if (_CompanyAddress1 != value) IsChanged = true; _CompanyAddress1 = value; }
    }

    public string CompanyAddress2
    {
        get { return _CompanyAddress2; }
        set { if (_CompanyAddress2 != value) IsChanged = true; _CompanyAddress2 = value; }
    }

    public string CompanyAddress3
    {
        get { return _CompanyAddress3; }
        set { if (_CompanyAddress3 != value) IsChanged = true; _CompanyAddress3 = value; }
    }

    public string BannerFilePath
    {
        get { return _BannerFilePath; }
        set { if (_BannerFilePath != value) IsChanged = true; _BannerFilePath = value; }
    }

    public string ReportDataSeparator
    {
        get { return _ReportDataSeparator; }
        set { if (_ReportDataSeparator != value) IsChanged = true; _ReportDataSeparator = value; }
    }

    public int SamplesPerFile
    {
        get { return _SamplesPerFile; }
        set { if (_SamplesPerFile != value) IsChanged = true; _SamplesPerFile = value; }
    }

    public int TickTimeSeconds
    {
        get { return _TickTimeSeconds; }
        set { if (_TickTimeSeconds != value) IsChanged = true; _TickTimeSeconds = value; }
    }

    /// <summary>
    /// For the nullable dates, going from null to a date or back counts as a change, as does any
    /// differing date.
    /// </summary>
    public DateTime? StartDate
    {
        get { return _StartDate; }
        set { if (_StartDate != value) IsChanged = true; _StartDate = value; }
    }

    public DateTime? EndDate
    {
        get { return _EndDate; }
        set { if (_EndDate != value) IsChanged = true; _EndDate = value; }
    }

    public CSV_REPORT_TYPE_FORMAT CsvReportFlow
    {
        get { return _CsvReportFlow; }
        set { if (_CsvReportFlow != value) IsChanged = true; _CsvReportFlow = value; }
    }

    public bool H2AutoZeroSkip
    {
        get { return _H2AutoZeroSkip; }
        set { if (_H2AutoZeroSkip != value) IsChanged = true; _H2AutoZeroSkip = value; }
    }

    public bool UsePrintMeasureList
    {
        get { return _UsePrintMeasureList; }
        set { if (_UsePrintMeasureList != value) IsChanged = true; _UsePrintMeasureList = value; }
    }

    /// <summary>
    /// Assigns each tracked setting through its setter, which may raise IsChanged, then clears the
    /// flag so that construction itself never counts as a change.
    /// </summary>
    public ReportSettings(string bannerFilePath, int samplesPerFile, int tickTimeS, string separator,
        DateTime? startDate, DateTime? endDate, bool printCompanyData, string company, string companyAdd1, string companyAdd2,
        string companyAdd3, string companyPhone, AnalyzerReportFileCreationType splitStrategy, bool addTimestamp,
        bool reportAnalyzerExportAnalyzerData, bool reportAnalyzerExportPlantData, bool reportAnalyzerExportSamples, bool reportAnalyzerExportPlantMeasures, bool reportExportAvgSample, CSV_REPORT_TYPE_FORMAT csvFlowDirection, bool h2AutoZeroSkip, bool usePrintMeasureList)
    {
        VolatileColumnsNameCSV = true;
        BannerFilePath = bannerFilePath;
        ReportDataSeparator = separator;
        SamplesPerFile = samplesPerFile;
        TickTimeSeconds = tickTimeS;
        StartDate = startDate;
        EndDate = endDate;
        PrintCompanyData = printCompanyData;
        Company = company;
        CompanyAddress1 = companyAdd1;
        CompanyAddress2 = companyAdd2;
        CompanyAddress3 = companyAdd3;
        CompanyPhone = companyPhone;
        FileSplitStrategy = splitStrategy;
        ReportAnalyzerTimestamp = addTimestamp;
        ReportAnalyzerExportAnalyzerData = reportAnalyzerExportAnalyzerData;
        ReportAnalyzerExportPlantData = reportAnalyzerExportPlantData;
        ReportAnalyzerExportSamples = reportAnalyzerExportSamples;
        ReportAnalyzerExportPlantMeasures = reportAnalyzerExportPlantMeasures;
        ReportExportAvgSample = reportExportAvgSample;
        CsvReportFlow = csvFlowDirection;
        H2AutoZeroSkip = h2AutoZeroSkip;
        // Must follow all setter calls here; any setter call moved below it would leave a new
        // instance reporting IsChanged as true.
        IsChanged = false;
        // Written to the backing field without the setter, so it would not raise IsChanged even if
        // it were placed earlier.
        _UsePrintMeasureList = usePrintMeasureList;
    }

    /// <summary>
    /// Builds a new two-entry list, ONE_FILE and SEPARATE_FILES, on every access. Labels are looked
    /// up from LanguageManager at that moment, so they follow the current language, and callers get
    /// a different instance each time.
    /// </summary>
    public static List<EnumTrans<AnalyzerReportFileCreationType>> FileCreationModes
    {
        get
        {
            return new List<EnumTrans<AnalyzerReportFileCreationType>>()
            {
                new EnumTrans<AnalyzerReportFileCreationType> { Enum = AnalyzerReportFileCreationType.ONE_FILE, Trans = LanguageManager.Instance[LangTagWords.ONE_FILE_FOR_ALL_SAMPLES] },
                new EnumTrans<AnalyzerReportFileCreationType> { Enum = AnalyzerReportFileCreationType.SEPARATE_FILES, Trans = LanguageManager.Instance[LangTagWords.ONE_FILE_FOR_EACH_SAMPLE] }
            };
        }
    }
}
