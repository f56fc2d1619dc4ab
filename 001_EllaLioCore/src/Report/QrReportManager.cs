using EllaLio.Core.Data.Analyzer;
using EllaLio.Core.K1.Data.Analyzer;
using MITEVEX.Lang.Core;
using Newtonsoft.Json.Linq;
using sw.j1grpc;
using System;
using System.Collections.Generic;

namespace EllaLio.Core.Report;

/// <summary>
/// Builds the report of an analysis read from the QR code an analyzer prints: the QR text is a JSON
/// object of named values ({"FW":"1.08","MOD":"...","SN":"..."}), a nested object being a group.
/// The header holds the customer, appliance and operator rows (QR_HEADER_* ranges: tag, label,
/// value); the data holds one row per QR value (name, value, unit), a group giving a title row with
/// empty value and unit before its values.
/// </summary>
public class QrReportManager : ReportManager
{
    public QrReportManager(DEALER_ENUM? dealer) : base(dealer, e_AnalyzerType.UNKNOWN)
    {
    }

    /// <summary>
    /// A QR report is not bound from a memory slot: see the other GetReportData.
    /// </summary>
    protected override ReportData BindReportData(MemorySlotLib record, byte[] kxMeasListSelected, bool usingPrintList,
        string model, string serialNum, List<SensorLib> sensors, Configuration5 cfg5,
        FuelLib fuel, byte altitudeMu, ANALYSIS_AVAIL_ENUM fraAnalysisAvailable, bool H2,
        K1AnalyzerData k1Adata,
        string recordNotes, Dictionary<uint, string> notes1based, IEnumerable<AnalysisDataElement> j1MeasListSelected = null)
    {
        return null;
    }

    public ReportData GetReportData(string site, string name, string surname, string address, string phone, string email,
        string burner, string burnerAddress, string burnerPhone,
        string operatorName, string operatorAddress, string operatorPhone, string operatorEmail, string qrRaw)
    {
        ReportData rd = new ReportData(LanguageManager.Instance.Culture.Name, true, family);

        string[,] header = new string[ReportData.QR_HEADER_ROWS_LENGTH, 3];
        int i = 0;
        // Customer
        setHeaderRow(header, i++, ReportStringsManager.TAG_LOCATION, LanguageManager.Instance[1343], site);
        setHeaderRow(header, i++, ReportStringsManager.TAG_NAME, LangConsts.Name, name);
        setHeaderRow(header, i++, ReportStringsManager.TAG_SURNAME, LangConsts.Surname, surname);
        setHeaderRow(header, i++, ReportStringsManager.TAG_ADDRESS, LanguageManager.Instance[268], address);
        setHeaderRow(header, i++, ReportStringsManager.TAG_PHONE, LanguageManager.Instance[269], phone);
        setHeaderRow(header, i++, ReportStringsManager.TAG_EMAIL, "Email", email);
        // Appliance
        setHeaderRow(header, i++, ReportStringsManager.TAG_BURNER, LangConsts.Burner((byte?)dealer), burner);
        setHeaderRow(header, i++, ReportStringsManager.TAG_BURNER_ADDRESS_1, LangConsts.BurnerAddress((byte?)dealer), burnerAddress);
        setHeaderRow(header, i++, ReportStringsManager.TAG_BURNER_PHONE, LanguageManager.Instance[269], burnerPhone);
        // Operator
        setHeaderRow(header, i++, ReportStringsManager.TAG_OPERATOR, LanguageManager.Instance[265], operatorName);
        setHeaderRow(header, i++, ReportStringsManager.TAG_OPERATOR_ADDRESS, LanguageManager.Instance[268], operatorAddress);
        setHeaderRow(header, i++, ReportStringsManager.TAG_OPERATOR_PHONE, LanguageManager.Instance[269], operatorPhone);
        setHeaderRow(header, i++, ReportStringsManager.TAG_OPERATOR_EMAIL, "Email", operatorEmail);
        rd.HeaderMatrix = header;

        List<string[]> rows = new List<string[]>();
        try
        {
            addRows(JObject.Parse(qrRaw ?? ""), rows);
        }
        catch (Exception ex)
        {
            RPTMAN_E("QR content is not readable: " + ex.Message);
        }
        if (rows.Count > 0)
        {
            string[,] data = new string[rows.Count, 3];
            for (int r = 0; r < rows.Count; r++)
                for (int c = 0; c < 3; c++)
                    data[r, c] = rows[r][c];
            rd.DataMatrix = data;
        }
        return rd;
    }

    private static void setHeaderRow(string[,] header, int row, string tag, string label, string value)
    {
        header[row, 0] = tag;
        header[row, 1] = label;
        header[row, 2] = value ?? "";
    }

    private static void addRows(JObject obj, List<string[]> rows)
    {
        foreach (JProperty p in obj.Properties())
        {
            if (p.Value is JObject group)
            {
                rows.Add(new[] { p.Name, "", "" });
                addRows(group, rows);
            }
            else
            {
                rows.Add(new[] { p.Name, p.Value.ToString(), "" });
            }
        }
    }
}
