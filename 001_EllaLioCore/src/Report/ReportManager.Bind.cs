using EllaLio.Core.Data.Analyzer;
using MITEVEX.Lang.Core;
using System.Collections.Generic;
using System.Linq;

namespace EllaLio.Core.Report;

public abstract partial class ReportManager
{
    /// <summary>
    /// The report of a K0, K2 or K6 record: the header rows in initMatrixValues order, then one
    /// column per combustion sample (the average included) with the measures of reportList, the
    /// probe line when H2 and the sample's note. reportList holds the family's REPORT_LIST_ENUM
    /// values; empty entries (0) and those at or above reportListMax are left out.
    /// </summary>
    protected ReportData BindRecordReportData(MemorySlotLib record, byte[] reportList, byte reportListMax, string model, string serialNum,
        List<SensorLib> sensors, Configuration5 cfg5, FuelLib fuel, byte altitudeMu, bool H2, string recordNotes, Dictionary<uint, string> notes1based)
    {
        Record rec = record as Record;
        if (rec == null)
        {
            RPTMAN_E("Not a record: " + record);
            return null;
        }

        byte[] list = (reportList ?? new byte[0]).Where(b => b != 0 && b < reportListMax).ToArray();
        List<MemorySlotSampleLib> samples = rec.Samples.Where(s => Record.IsCombustion(s.Type)).ToList();

        ReportData reportData = new ReportData(LanguageManager.Instance.Culture.Name, rec.Datetime, rec.Number, family, rec.IsAdE);

        int j = ReportData.MU_COLUMN_INDEX;
        // Number, date, time, the measures, the probe line (H2) and the note
        int rows = 3 + list.Length + (H2 ? 1 : 0) + 1;
        reportData.DataMatrix = new string[rows, ReportData.MU_COLUMN_INDEX + 1 + samples.Count];
        reportData.HeaderMatrix = new string[ReportData.HEADER_ROWS_TOTAL, ReportData.MU_COLUMN_INDEX + 2];

        initMatrixValues(reportData.HeaderMatrix, reportData.DataMatrix, list, list.Length, sensors, cfg5, DataStructsFunctions.AltitudeUnitS(altitudeMu), H2, null, null);

        int i = 0;
        reportData.HeaderMatrix[i++, j + 1] = rec.Number.ToString();
        reportData.HeaderMatrix[i++, j + 1] = model;
        reportData.HeaderMatrix[i++, j + 1] = serialNum;
        reportData.HeaderMatrix[i++, j + 1] = rec.Client;
        reportData.HeaderMatrix[i++, j + 1] = rec.ClientAddr1;
        reportData.HeaderMatrix[i++, j + 1] = rec.ClientAddr2;
        reportData.HeaderMatrix[i++, j + 1] = rec.ClientAddr3;
        reportData.HeaderMatrix[i++, j + 1] = rec.ClientTel;
        reportData.HeaderMatrix[i++, j + 1] = rec.Burner;
        reportData.HeaderMatrix[i++, j + 1] = rec.BurnerAddr1;
        reportData.HeaderMatrix[i++, j + 1] = rec.BurnerAddr2;
        reportData.HeaderMatrix[i++, j + 1] = rec.BurnerAddr3;
        reportData.HeaderMatrix[i++, j + 1] = rec.BurnerTel;
        reportData.HeaderMatrix[i++, j + 1] = rec.Operator;
        reportData.HeaderMatrix[i++, j + 1] = rec.AltitudeGet(altitudeMu).ToString();
        reportData.HeaderMatrix[i++, j + 1] = rec.RHAir.ToString();
        reportData.HeaderMatrix[i++, j + 1] = fuel != null ? fuel.Name : LangConsts.DEFAULT_VALUE;
        reportData.HeaderMatrix[i++, j + 1] = recordNotes;
        reportData.HeaderMatrix[i++, j + 1] = fuel != null ? ((byte)fuel.Phase).ToString() : "";

        for (int h = 0; h < ReportData.HEADER_ROWS_TOTAL - 1; h++)
        {
            if (string.IsNullOrWhiteSpace(reportData.HeaderMatrix[h, j + 1]))
                reportData.HeaderMatrix[h, j + 1] = LangConsts.DEFAULT_VALUE;
        }

        foreach (MemorySlotSampleLib sample in samples)
        {
            i = 0;
            reportData.DataMatrix[i++, j + 1] = sample.IsAverage ? LanguageManager.Instance[1132] : sample.Number.ToString();
            reportData.DataMatrix[i++, j + 1] = sample.Date;
            reportData.DataMatrix[i++, j + 1] = sample.Time;

            foreach (byte rpt in list)
            {
                reportData.DataMatrix[i++, j + 1] = reportStringsManager.GetValue(rpt, sample, fuel, cfg5, null, out bool alarm);
                reportData.AlarmsVolatile.TryAdd(reportStringsManager.GetTag(rpt, null), alarm);
            }

            if (H2)
                reportData.DataMatrix[i++, j + 1] = ProbeLines(sample);

            reportData.DataMatrix[i++, j + 1] = notes1based != null && notes1based.TryGetValue(sample.Number, out string note) ? note ?? "" : "";
            j++;
        }
        return reportData;
    }

    /// <summary>
    /// The probe lines of an H2 sample ("L1", "L2", "L1 L2"); empty for other families.
    /// </summary>
    protected virtual string ProbeLines(MemorySlotSampleLib sample)
    {
        return "";
    }
}
