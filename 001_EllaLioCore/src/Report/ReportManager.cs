/*
 * Builds report data for an analyzer record in two stages. A static factory picks the subclass for
 * the analyzer family, and GetReportData asks that subclass's BindReportData for the core
 * ReportData. It then has the shared ReportStringsManager add auxiliary measures to the same
 * object. initMatrixValues is a helper for subclasses that lays out the tag, label and unit
 * columns of two string matrices: a fixed header block, and a data block sized by the selected
 * measure list. The reportStringsManager field is used by GetReportData, ConvertSnapToMemory and
 * initMatrixValues, must be set before any of them runs, and is dropped by Dispose.
 */
using EllaLio.Core.Data.Analyzer;
using EllaLio.Core.J1;
using EllaLio.Core.K0.Report;
using EllaLio.Core.K1;
using EllaLio.Core.K1.Data.Analyzer;
using EllaLio.Core.K1.Report;
using EllaLio.Core.K2.Report;
using EllaLio.Core.K6.Report;
using MITEVEX.Lang.Core;
using MITEVEX.Utility.Core;
using sw.j1grpc;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace EllaLio.Core.Report;

public abstract partial class ReportManager : IDisposable
{
    /// <summary>
    /// Nullable dealer, passed on by the factories and cast to byte? to pick dealer-specific burner
    /// labels in initMatrixValues.
    /// </summary>
    protected DEALER_ENUM? dealer;
    /// <summary>
    /// Analyzer family, kept so that the fallback ReportData built in GetReportData still carries
    /// it.
    /// </summary>
    protected e_AnalyzerType family;
    /// <summary>
    /// Shared helper for tags, labels, units and auxiliary measures. The constructor does not set
    /// it, so it must be assigned before GetReportData, ConvertSnapToMemory or initMatrixValues is
    /// called, and it is null again after Dispose.
    /// </summary>
    protected ReportStringsManager reportStringsManager;

    /// <summary>
    /// Subclass hook producing the family-specific ReportData. A null result is tolerated:
    /// GetReportData logs it and substitutes an empty report. j1MeasListSelected defaults to null
    /// when there is no J1 measure list.
    /// </summary>
    protected abstract ReportData BindReportData(MemorySlotLib record, byte[] kxMeasListSelected, bool usingPrintList,
        string model, string serialNum, List<SensorLib> sensors, Configuration5 cfg5, 
        FuelLib fuel, byte altitudeMu, ANALYSIS_AVAIL_ENUM fraAnalysisAvailable, bool H2,
        K1AnalyzerData k1Adata,
        string recordNotes, Dictionary<uint, string> notes1based, IEnumerable<AnalysisDataElement> j1MeasListSelected = null);

    /// <summary>
    /// Maps an analyzer family to its report manager. Any family not listed here yields null rather
    /// than an exception, so callers must check the result before use.
    /// </summary>
    public static ReportManager Factory(e_AnalyzerType family, DEALER_ENUM? dealer)
    {
        return family switch
        {
            e_AnalyzerType.K0 => new K0ReportManager(dealer),
            e_AnalyzerType.K2 => new K2ReportManager(dealer),
            e_AnalyzerType.K6 => new K6ReportManager(dealer),
            e_AnalyzerType.K1 => new K1ReportManager(dealer),
            _ => null,
        };
    }

    /// <summary>
    /// Returns the QR report manager whatever the analyzer family; only the dealer is passed in.
    /// </summary>
    public static ReportManager QrFactory(DEALER_ENUM? dealer)
    {
        return new QrReportManager(dealer);
    }

    public ReportManager(DEALER_ENUM? dealer, e_AnalyzerType family)
    {
        this.dealer = dealer;
        this.family = family;
    }

    /// <summary>
    /// Builds the report in two steps: the subclass's BindReportData first, then auxiliary measures
    /// added to that same object. Parameter order differs from BindReportData (usingPrintList is
    /// last here but third there), so the arguments are reordered in the call below.
    /// </summary>
    public ReportData GetReportData(MemorySlotLib record, byte[] kxMeasListSelected, 
        string model, string serialNum, List<SensorLib> sensors, Configuration5 cfg5,
        FuelLib fuel, byte altitudeMu, ANALYSIS_AVAIL_ENUM fraAnalysisAvailable, bool H2, K1AnalyzerData k1Adata,
        string recordNotes, Dictionary<uint, string> notes1based, IEnumerable<AnalysisDataElement> j1MeasListSelected, bool usingPrintList)
    {
        ReportData res = BindReportData(record, kxMeasListSelected, usingPrintList, model, serialNum, sensors, cfg5, 
            fuel, altitudeMu, fraAnalysisAvailable, H2,
            k1Adata, recordNotes, notes1based, j1MeasListSelected);

        // On null, returns a placeholder stamped with the current UI culture name and the local
        // time, with 0 and false as its remaining arguments. In that case auxiliary measures are
        // skipped entirely.
        if (res == null)
        {
            RPTMAN_E("Null report data from BindReportData for " + model + ":" + serialNum);
            return new ReportData(LanguageManager.Instance.Culture.Name, DateTime.Now, 0, family, false);
        }
        // Turns the J1 selection into labels for BindAuxiliaryMeasures; a null selection stays
        // null rather than becoming an empty list.
        List<J1MeasLabel> analysesForJ1 = j1MeasListSelected?.Select(m => m.ToMeasLabel()).ToList();
        reportStringsManager.BindAuxiliaryMeasures(record, res, cfg5, fraAnalysisAvailable, altitudeMu, analysesForJ1);
        return res;
    }

    public MemorySlotLib ConvertSnapToMemory(DataOutput dt, DateTime sampleDate, ushort? sampleNumber, AnalyzerData aData)
    {
        return reportStringsManager.ConvertSnapToMemory(dt, sampleDate, sampleNumber, aData);
    }
    
    /// <summary>
    /// Fills the tag, label and unit columns of two matrices that the caller allocates. The header
    /// block is always 20 rows, from sample number to the J1 burner address row. The data block is
    /// 3 fixed rows (number, date, time), one per selected measure, one more if H2, then the note
    /// row: reportListCount 5 with H2 true gives 3 + 5 + 1 + 1 = 10 rows. Both need columns up to
    /// MU_COLUMN_INDEX + 1.
    /// </summary>
    protected void initMatrixValues(string[,] headerMatrix, string[,] dataMatrix, byte[] reportList, int reportListCount,
        List<SensorLib> sensors, Configuration5 cfg5, string altitudeUnitS, bool H2, K1AnalyzerData k1Adata,
        List<J1MeasLabel> analysesForJ1 = null)
    {
        // A null matrix or report list leaves both matrices untouched; analysesForJ1 alone may be
        // null.
        if (headerMatrix == null || dataMatrix == null || reportList == null)
        {
            return;
        }
        
        string altitudeTagS = "altitude";
        string relativeHumTagS = "relativeHum";
        string fuelTagS = ReportStringsManager.TAG_FUEL;
        string noteTagS = "note";
        // J1 mode depends only on the list being non-null, so an empty list still switches the
        // header labels to the J1 wording.
        bool usingJ1Analyses = analysesForJ1 != null;

        // Each row ends with index++ on its last assignment, which keeps rows contiguous; a new
        // row must end the same way or it will overwrite the next one.
        int index = 0;
        //First row in CSV, header indications
        headerMatrix[index, ReportData.TAG_COLUMN_INDEX] = ReportStringsManager.TAG_NUMBER;
        headerMatrix[index, ReportData.LABEL_COLUMN_INDEX] = LanguageManager.Instance[LangTagWords.SAMPLE_NUMBER];
        // Header rows put a default value in the column after the unit column; the data rows below
        // leave that column unset.
        headerMatrix[index++, ReportData.MU_COLUMN_INDEX + 1] = LangConsts.DEFAULT_VALUE;

        headerMatrix[index, ReportData.TAG_COLUMN_INDEX] = ReportStringsManager.TAG_MODEL;
        headerMatrix[index, ReportData.LABEL_COLUMN_INDEX] = LanguageManager.Instance[LangTagWords.ANALYZER_MODEL];
        headerMatrix[index++, ReportData.MU_COLUMN_INDEX + 1] = LangConsts.DEFAULT_VALUE;

        headerMatrix[index, ReportData.TAG_COLUMN_INDEX] = ReportStringsManager.TAG_SERIAL_NUMBER;
        headerMatrix[index, ReportData.LABEL_COLUMN_INDEX] = LanguageManager.Instance[LangTagWords.SERIAL_NUMBER];
        headerMatrix[index++, ReportData.MU_COLUMN_INDEX + 1] = LangConsts.DEFAULT_VALUE;

        headerMatrix[index, ReportData.TAG_COLUMN_INDEX] = ReportStringsManager.TAG_CLIENT;
        headerMatrix[index, ReportData.LABEL_COLUMN_INDEX] = LanguageManager.Instance[LangTagWords.CLIENT_NAME];
        headerMatrix[index++, ReportData.MU_COLUMN_INDEX + 1] = LangConsts.DEFAULT_VALUE;

        headerMatrix[index, ReportData.TAG_COLUMN_INDEX] = ReportStringsManager.TAG_CLIENT_ADDRESS_1;
        // From here on, several rows swap only their label in J1 mode and keep the same tag, so
        // tags stay stable across both modes.
        headerMatrix[index, ReportData.LABEL_COLUMN_INDEX] = usingJ1Analyses ? LanguageManager.Instance[LangTagWords.CLIENT_ADDRESS24] : LanguageManager.Instance[LangTagWords.CLIENT_ADDRESS];
        headerMatrix[index++, ReportData.MU_COLUMN_INDEX + 1] = LangConsts.DEFAULT_VALUE;

        headerMatrix[index, ReportData.TAG_COLUMN_INDEX] = ReportStringsManager.TAG_CLIENT_ADDRESS_2;
        headerMatrix[index, ReportData.LABEL_COLUMN_INDEX] = usingJ1Analyses ? LanguageManager.Instance[LangTagWords.CENTRE_ADDRESS24] : "";
        headerMatrix[index++, ReportData.MU_COLUMN_INDEX + 1] = LangConsts.DEFAULT_VALUE;

        headerMatrix[index, ReportData.TAG_COLUMN_INDEX] = ReportStringsManager.TAG_CLIENT_ADDRESS_3;
        headerMatrix[index, ReportData.LABEL_COLUMN_INDEX] = usingJ1Analyses ? LanguageManager.Instance[LangTagWords.DATE_OF_REPORT24] : "";
        headerMatrix[index++, ReportData.MU_COLUMN_INDEX + 1] = LangConsts.DEFAULT_VALUE;

        headerMatrix[index, ReportData.TAG_COLUMN_INDEX] = ReportStringsManager.TAG_CLIENT_PHONE;
        headerMatrix[index, ReportData.LABEL_COLUMN_INDEX] = usingJ1Analyses ? LanguageManager.Instance[LangTagWords.COMMENTS] : LanguageManager.Instance[LangTagWords.CLIENT_PHONE];
        headerMatrix[index++, ReportData.MU_COLUMN_INDEX + 1] = LangConsts.DEFAULT_VALUE;

        headerMatrix[index, ReportData.TAG_COLUMN_INDEX] = ReportStringsManager.TAG_BURNER;
        // Outside J1 mode the burner labels come from dealer-specific constants; a null dealer is
        // passed through as null.
        headerMatrix[index, ReportData.LABEL_COLUMN_INDEX] = usingJ1Analyses ? LanguageManager.Instance[LangTagWords.BURNER] : LangConsts.Burner((byte?)dealer);
        headerMatrix[index++, ReportData.MU_COLUMN_INDEX + 1] = LangConsts.DEFAULT_VALUE;

        headerMatrix[index, ReportData.TAG_COLUMN_INDEX] = ReportStringsManager.TAG_BURNER_ADDRESS_1;
        headerMatrix[index, ReportData.LABEL_COLUMN_INDEX] = usingJ1Analyses ? LanguageManager.Instance[LangTagWords.BURNER_ADDRESS24] : LangConsts.BurnerAddress((byte?)dealer);
        headerMatrix[index++, ReportData.MU_COLUMN_INDEX + 1] = LangConsts.DEFAULT_VALUE;

        headerMatrix[index, ReportData.TAG_COLUMN_INDEX] = ReportStringsManager.TAG_BURNER_ADDRESS_2;
        headerMatrix[index, ReportData.LABEL_COLUMN_INDEX] = usingJ1Analyses ? LanguageManager.Instance[LangTagWords.OPERATOR_NAME24] : "";
        headerMatrix[index++, ReportData.MU_COLUMN_INDEX + 1] = LangConsts.DEFAULT_VALUE;

        headerMatrix[index, ReportData.TAG_COLUMN_INDEX] = ReportStringsManager.TAG_BURNER_ADDRESS_3;
        headerMatrix[index, ReportData.LABEL_COLUMN_INDEX] = usingJ1Analyses ? LanguageManager.Instance[LangTagWords.SERIAL_NUMBER] : "";
        headerMatrix[index++, ReportData.MU_COLUMN_INDEX + 1] = LangConsts.DEFAULT_VALUE;

        headerMatrix[index, ReportData.TAG_COLUMN_INDEX] = ReportStringsManager.TAG_EMAIL;
        headerMatrix[index, ReportData.LABEL_COLUMN_INDEX] = usingJ1Analyses ? LanguageManager.Instance[LangTagWords.COMMENTS] : LanguageManager.Instance[LangTagWords.CENTRE_ADDRESS24];
        headerMatrix[index++, ReportData.MU_COLUMN_INDEX + 1] = LangConsts.DEFAULT_VALUE;

        headerMatrix[index, ReportData.TAG_COLUMN_INDEX] = ReportStringsManager.TAG_OPERATOR;
        headerMatrix[index, ReportData.LABEL_COLUMN_INDEX] = LanguageManager.Instance[LangTagWords.OPERATOR];
        headerMatrix[index++, ReportData.MU_COLUMN_INDEX + 1] = LangConsts.DEFAULT_VALUE;

        // Only the altitude, relative humidity, fuel, notes and combustion phase rows write the
        // unit column; altitude takes the caller's unit text.
        headerMatrix[index, ReportData.TAG_COLUMN_INDEX] = altitudeTagS;
        headerMatrix[index, ReportData.LABEL_COLUMN_INDEX] = LanguageManager.Instance[LangTagWords.ALTITUDE];
        headerMatrix[index, ReportData.MU_COLUMN_INDEX] = altitudeUnitS;
        headerMatrix[index++, ReportData.MU_COLUMN_INDEX + 1] = LangConsts.DEFAULT_VALUE;

        headerMatrix[index, ReportData.TAG_COLUMN_INDEX] = relativeHumTagS;
        headerMatrix[index, ReportData.LABEL_COLUMN_INDEX] = LanguageManager.Instance[LangTagWords.RELATIVE_HUM];
        headerMatrix[index, ReportData.MU_COLUMN_INDEX] = "%";
        headerMatrix[index++, ReportData.MU_COLUMN_INDEX + 1] = LangConsts.DEFAULT_VALUE;

        headerMatrix[index, ReportData.TAG_COLUMN_INDEX] = fuelTagS;
        headerMatrix[index, ReportData.LABEL_COLUMN_INDEX] = LanguageManager.Instance[LangTagWords.FUEL];
        headerMatrix[index, ReportData.MU_COLUMN_INDEX] = "";
        headerMatrix[index++, ReportData.MU_COLUMN_INDEX + 1] = LangConsts.DEFAULT_VALUE;

        headerMatrix[index, ReportData.TAG_COLUMN_INDEX] = "notesrecord";
        headerMatrix[index, ReportData.LABEL_COLUMN_INDEX] = LanguageManager.Instance[LangTagWords.COMMENTS];
        headerMatrix[index, ReportData.MU_COLUMN_INDEX] = "";
        headerMatrix[index++, ReportData.MU_COLUMN_INDEX + 1] = LangConsts.DEFAULT_VALUE;

        headerMatrix[index, ReportData.TAG_COLUMN_INDEX] = ReportStringsManager.TAG_FUEL_PHASE;
        headerMatrix[index, ReportData.LABEL_COLUMN_INDEX] = LanguageManager.Instance[LangTagWords.COMB_PHASE];
        headerMatrix[index, ReportData.MU_COLUMN_INDEX] = "";
        headerMatrix[index++, ReportData.MU_COLUMN_INDEX + 1] = LangConsts.DEFAULT_VALUE;

        // Last header row: its label is always dealer-specific, and its default column is empty
        // instead of DEFAULT_VALUE.
        headerMatrix[index, ReportData.TAG_COLUMN_INDEX] = ReportStringsManager.TAG_ADE_ADDRESS_FOR_J1;
        headerMatrix[index, ReportData.LABEL_COLUMN_INDEX] = LangConsts.BurnerAddress((byte?)dealer);
        headerMatrix[index, ReportData.MU_COLUMN_INDEX] = "";
        headerMatrix[index++, ReportData.MU_COLUMN_INDEX + 1] = "";
        

        // The data block restarts at row 0, because it goes into its own matrix.
        index = 0;
        dataMatrix[index, ReportData.TAG_COLUMN_INDEX] = ReportStringsManager.TAG_NUMBER;
        dataMatrix[index, ReportData.LABEL_COLUMN_INDEX] = LanguageManager.Instance[LangTagWords.OPMODE_SAMPLE];
        dataMatrix[index++, ReportData.MU_COLUMN_INDEX] = "";

        dataMatrix[index, ReportData.TAG_COLUMN_INDEX] = ReportStringsManager.TAG_DATE;
        dataMatrix[index, ReportData.LABEL_COLUMN_INDEX] = LanguageManager.Instance[LangTagWords.DATE];
        dataMatrix[index++, ReportData.MU_COLUMN_INDEX] = "";

        dataMatrix[index, ReportData.TAG_COLUMN_INDEX] = "time";
        dataMatrix[index, ReportData.LABEL_COLUMN_INDEX] = LanguageManager.Instance[LangTagWords.TIME];
        dataMatrix[index++, ReportData.MU_COLUMN_INDEX] = "";

        // The loop runs to reportListCount, not reportList.Length, so the count must not exceed
        // the array length. analysesForJ1 is matched by position: entry i describes reportList[i],
        // and positions past its end get null.
        for (int i = 0; i < reportListCount; i++)
        {
            J1MeasLabel analysis = null;
            // With a null list the lifted comparison is false, so analysis stays null.
            if (analysesForJ1?.Count > i)
            {
                analysis = analysesForJ1[i];
            }

            dataMatrix[index, ReportData.TAG_COLUMN_INDEX] = reportStringsManager.GetTag(reportList[i], analysis);
            dataMatrix[index, ReportData.LABEL_COLUMN_INDEX] = reportStringsManager.GetLabel(reportList[i], cfg5, sensors, k1Adata, analysis);
            // The unit lookup gets the J1 entry's unit as a byte, or 0 when no J1 entry exists at
            // this position.
            dataMatrix[index++, ReportData.MU_COLUMN_INDEX] = reportStringsManager.GetMU(reportList[i], cfg5, (byte?)(analysis != null ? (byte)analysis.MU : 0), k1Adata);
        }

        // The H2 row sits between the measures and the note row, which pushes the note row down by
        // one.
        if (H2)
        {
            dataMatrix[index, ReportData.TAG_COLUMN_INDEX] = "L1L2";
            dataMatrix[index, ReportData.LABEL_COLUMN_INDEX] = LanguageManager.Instance[LangTagWords.H2_L1_L2];
            dataMatrix[index++, ReportData.MU_COLUMN_INDEX] = "";
        }

        dataMatrix[index, ReportData.TAG_COLUMN_INDEX] = noteTagS;
        dataMatrix[index, ReportData.LABEL_COLUMN_INDEX] = LanguageManager.Instance[LangTagWords.COMMENTS];
        dataMatrix[index++, ReportData.MU_COLUMN_INDEX] = "";
    }

    /// <summary>
    /// Only releases the strings manager reference, after which GetReportData and
    /// ConvertSnapToMemory can no longer be used.
    /// </summary>
    public void Dispose()
    {
        reportStringsManager = null;
    }

    /// <summary>
    /// CallerMemberName fills caller with the invoking member. A call from GetReportData therefore
    /// logs "GetReportData: " followed by the message.
    /// </summary>
    protected void RPTMAN_I(string message, [CallerMemberName] string caller = "RPTMAN_I")
    {
        Logger.I(caller + ": " + message);
    }

    /// <summary>
    /// Error-level counterpart of RPTMAN_I, using the same caller prefix.
    /// </summary>
    protected void RPTMAN_E(string message, [CallerMemberName] string caller = "RPTMAN_E")
    {
        Logger.E(caller + ": " + message);
    }
}
