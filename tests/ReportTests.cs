/*
 * Checks report generation for several analyzer families using in-memory records built from zeroed
 * raw buffers, so no device is needed. Records go through ReportManager factories into ReportData,
 * whose header and data matrices are then read by tag and column. The same ReportData objects are
 * fed to the CSV, XML and Word creators, the QR report path, and the real-time CSV writer, with
 * the results read back from temp files. LanguageManager is a process-wide singleton, set up once
 * in the static constructor and shared with the other classes of the named collection. For that
 * reason the text and number checks accept any loaded language and either decimal separator.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Xml.Linq;
using EllaLio.Core.Data.Analyzer;
using EllaLio.Core.K1;
using EllaLio.Core.K1.Data.Analyzer;
using EllaLio.Core.K2.Data.Analyzer;
using EllaLio.Core.K2.Report;
using EllaLio.Core.K6.Data.Analyzer;
using EllaLio.Core.Report;
using MITEVEX.Lang.Core;
using Xunit;
using DocumentFormat.OpenXml.Packaging;
using W = DocumentFormat.OpenXml.Wordprocessing;
using Record = EllaLio.Core.Data.Analyzer.Record;
using Language = MITEVEX.Lang.Core.Language;
using K0Entry = EllaLio.Core.K0.Data.Analyzer.REPORT_LIST_ENUM;
using K2Entry = EllaLio.Core.K2.Data.Analyzer.REPORT_LIST_ENUM;
using K6Entry = EllaLio.Core.K6.Data.Analyzer.REPORT_LIST_ENUM;

namespace AASW17.Tests
{
    [Collection("LanguageManager")]
    public class ReportTests
    {
        /// <summary>
        /// Every language whose translations IsText accepts; the language manager is initialised
        /// with this same list.
        /// </summary>
        static readonly List<Language> Langs = new List<Language>
        {
            new Language(e_Languages.Italian), new Language(e_Languages.English), new Language(e_Languages.French),
            new Language(e_Languages.German), new Language(e_Languages.Russian), new Language(e_Languages.Spanish),
            new Language(e_Languages.Portoguese),
        };

        static ReportTests()
        {
            LanguageManager.Instance.Init("en-US", Langs, "");
        }

        // Another test class may switch the language meanwhile: numbers are read with either
        // separator, texts are matched in any loaded language.
        static decimal Num(string s) => decimal.Parse(s.Replace(',', '.'), CultureInfo.InvariantCulture);
        /// <summary>
        /// Ids are formatted to four digits, so 944 is looked up as "0944". A match in any language
        /// counts.
        /// </summary>
        static bool IsText(string s, int id) => Langs.Any(l => LanguageManager.Instance.GetTranslation(id.ToString("0000"), l.ID) == s);

        /// <summary>
        /// Stores the value times ten, truncated, so 120.5 becomes 1205 and reports render it back
        /// as 120.5. Only one decimal digit survives.
        /// </summary>
        static DataStructs.M64RAW M(decimal value, MEAS_STATUS_ENUM status = MEAS_STATUS_ENUM.MEAS_OK, bool alarm = false, MEAS_TYPE_ENUM type = MEAS_TYPE_ENUM.TYPE_T_TcK)
            => new m64((int)(value * 10), -1, alarm, status, type, false).ToM64RAW();

        /// <summary>
        /// Fixed day, with only the time varying. A record made with minute 10 gets recording time
        /// 10:10:00, which later shows up in the separate CSV file names as 101000.
        /// </summary>
        static DataStructs.DATE Date(int hour, int min) => new DataStructs.DATE { yer = 24, mth = 5, day = 17, hrs = (byte)hour, min = (byte)min, sec = 0 };

        /// <summary>
        /// All-zero buffer sized exactly to the marshalled structure, so configuration parsing gets
        /// the length it expects.
        /// </summary>
        static byte[] Cfg5Raw<T>() => new byte[Marshal.SizeOf<T>()];

        /// <summary>
        /// Builds a sample on zeroed analysis and calculation buffers, setting only the flue and
        /// air temperatures and the time; every other measure keeps its zero raw value.
        /// </summary>
        static K2Sample K2S(uint number, decimal tflue, DataStructs.M64RAW tair, int minute)
        {
            var a = new K2Analysis(new byte[K2DataStructs.STRUCT_ANALYSIS_LENGTH]) { Tflue = M(tflue), Tair = tair, Date = Date(10, minute) };
            var s = new K2Sample(new byte[1024]) { Analysis = a, Calculation = new K2Calculation(new byte[K2DataStructs.STRUCT_CALCULATION_LENGTH]) };
            s.Number = number;
            return s;
        }

        static K2Record K2Rec(ushort number, int minute, params K2Sample[] samples)
        {
            // FromEmpty returns the base Record type; for K2 it is cast to reach the K2 members.
            var rec = (K2Record)Record.FromEmpty(e_AnalyzerType.K2, number);
            rec.Client = "Rossi";
            rec.RecordingDate = Date(10, minute);
            rec.Samples.AddRange(samples);
            return rec;
        }

        static ReportData K2Report(K2Record rec, Dictionary<uint, string> notes = null)
        {
            var cfg5 = new K2Configuration5(Cfg5Raw<K2DataStructs.CONFIGURATION_5>());
            // Only these two entries become data rows, so the tests read Tflue and Tair by tag.
            byte[] list = { (byte)K2Entry.REPORT_LIST_Tflue, (byte)K2Entry.REPORT_LIST_Tair };
            // The notes dictionary is keyed by sample number, and each note lands in that sample's
            // column of the "note" row.
            return ReportManager.Factory(e_AnalyzerType.K2, null).GetReportData(rec, list, "K2 MODEL", "SN123", new List<SensorLib>(), cfg5,
                Fuel.FromEmpty(1), 0, default, false, null, "record notes", notes, null, true);
        }

        /// <summary>
        /// tickSeconds and samplesPerFile drive the real-time writer, and split chooses between one
        /// CSV and one CSV per report. The field separator is ";", which the CSV assertions rely
        /// on.
        /// </summary>
        static ReportSettings Settings(AnalyzerReportFileCreationType split, int tickSeconds = 60, int samplesPerFile = 100)
            => new ReportSettings("", samplesPerFile, tickSeconds, ";", null, null, false, "", "", "", "", "", split, false,
                true, true, true, true, true, CSV_REPORT_TYPE_FORMAT.UNIFIED, false, false);

        [Fact]
        public void K2ReportHasHeaderAndOneColumnPerSample()
        {
            // Only the first sample's Tair is in alarm, yet the Tair flag ends up true, while
            // Tflue, never alarmed, stays false.
            var rec = K2Rec(7, 0, K2S(1, 120.5m, M(20m, alarm: true), 1), K2S(2, 130m, M(21m), 2));

            ReportData rd = K2Report(rec, new Dictionary<uint, string> { { 2, "second" } });

            Assert.Equal(e_AnalyzerType.K2, rd.Family);
            Assert.Equal("Rossi", rd.GetValueOfHeaderMatrix(ReportStringsManager.TAG_CLIENT));
            Assert.Equal("K2 MODEL", rd.GetValueOfHeaderMatrix(ReportStringsManager.TAG_MODEL));
            Assert.Equal("7", rd.GetValueOfHeaderMatrix(ReportStringsManager.TAG_NUMBER));
            Assert.Equal(2, rd.GetSamplesCount());
            // Row 0 of the value columns holds the sample number.
            Assert.Equal("1", rd.DataMatrix[0, ReportData.VALUE_COLUMN_INDEX]);
            Assert.Equal(120.5m, Num(rd.GetValueOfDataMatrix(ReportStringsManager.TAG_T_FLUE, ReportData.VALUE_COLUMN_INDEX)));
            Assert.Equal(130m, Num(rd.GetValueOfDataMatrix(ReportStringsManager.TAG_T_FLUE, ReportData.VALUE_COLUMN_INDEX + 1)));
            Assert.Equal(21m, Num(rd.GetValueOfDataMatrix(ReportStringsManager.TAG_T_AIR, ReportData.VALUE_COLUMN_INDEX + 1)));
            Assert.Equal("second", rd.GetValueOfDataMatrix("note", ReportData.VALUE_COLUMN_INDEX + 1));
            Assert.True(rd.AlarmsVolatile[ReportStringsManager.TAG_T_AIR]);
            Assert.False(rd.AlarmsVolatile[ReportStringsManager.TAG_T_FLUE]);
        }

        [Fact]
        public void K6AndK0ReportsReadTheirOwnEntries()
        {
            var a = new K6Analysis(new byte[K6DataStructs.STRUCT_ANALYSIS_LENGTH]) { Tflue = M(95.5m), Date = Date(9, 30) };
            // Built with 42 and 0, this measure renders as "42", while M passes ten times the
            // value with -1 and 955 renders as 95.5.
            a.GasCOExt = new m64(42, 0, false, MEAS_STATUS_ENUM.MEAS_OK, MEAS_TYPE_ENUM.TYPE_CO, false).ToM64RAW();
            var s = new K6Sample(new byte[1024]) { Analysis = a, Calculation = new K6Calculation(new byte[K6DataStructs.STRUCT_CALCULATION_LENGTH]) };
            s.Number = 1;
            var rec = Record.FromEmpty(e_AnalyzerType.K6, 3);
            rec.Samples.Add(s);
            var cfg5 = new K6Configuration5(Cfg5Raw<K6DataStructs.CONFIGURATION_5>());
            byte[] list = { (byte)K6Entry.REPORT_LIST_Tflue, (byte)K6Entry.REPORT_LIST_CO_EXT };

            ReportData rd = ReportManager.Factory(e_AnalyzerType.K6, null).GetReportData(rec, list, "K6", "SN6", new List<SensorLib>(), cfg5,
                Fuel.FromEmpty(1), 0, default, false, null, null, null, null, true);

            Assert.Equal(95.5m, Num(rd.GetValueOfDataMatrix(ReportStringsManager.TAG_T_FLUE, ReportData.VALUE_COLUMN_INDEX)));
            Assert.Equal("42", rd.GetValueOfDataMatrix("COExt", ReportData.VALUE_COLUMN_INDEX));
            // Label of row 4 must be text 2944 in one of the loaded languages.
            Assert.True(IsText(rd.DataMatrix[4, ReportData.LABEL_COLUMN_INDEX], 2944));

            // K0 numbers its entries otherwise (Tflue is 5 there too, its first gas is Gas2)
            var k0 = new EllaLio.Core.K0.Report.K0ReportStringsManager(null);
            Assert.Equal("gas2", k0.GetTag((byte)K0Entry.REPORT_LIST_Gas2));
            Assert.Equal("COExt", k0.GetTag((byte)K0Entry.REPORT_LIST_CO_EXT));
        }

        [Fact]
        public void K1ReportReadsTheMemoryMeasures()
        {
            var aData = new K1AnalyzerData();
            // K1 reports read the configuration from the analyzer data passed in below, so it must
            // be loaded first, here from a zeroed EEPROM image.
            aData.K1UpdateConfiguration(new EEpConfiguration(new byte[Marshal.SizeOf<K1DataStructs.EEPCONFIGURATION>()]));
            // Only the T_FLUE slot of the 32 measures is filled: 150.3 with one decimal digit is
            // expected back as 150.3.
            var analysis = new K1DataStructs.ANALYSIS { timeDate = K1DataStructs.TIMEDATE.FromDateTime(new DateTime(2024, 5, 17, 9, 0, 0)), measures = new K1DataStructs.EEREP[32] };
            analysis.measures[(int)AnalysisIndex.T_FLUE] = new K1DataStructs.EEREP { value = 150.3f, decimalDigits = 1, status = (byte)EllaLio.Core.K1.Status.MEAS_OK, type = (byte)MeasureType.T_FLUE };
            var mem = new K1Memory(new byte[1080], 2);
            mem.Samples.Add(new K1MemorySample(analysis, 1));

            // For K1 the entry list holds MeasureType values, and the configuration and fuel
            // arguments are null; the analyzer data object is passed instead.
            ReportData rd = ReportManager.Factory(e_AnalyzerType.K1, null).GetReportData(mem, new[] { (byte)MeasureType.T_FLUE }, "K1", "SN1", new List<SensorLib>(), null,
                null, 0, default, false, aData, null, null, null, false);

            Assert.Equal(e_AnalyzerType.K1, rd.Family);
            Assert.Equal(150.3m, Num(rd.GetValueOfDataMatrix(ReportStringsManager.TAG_T_FLUE, ReportData.VALUE_COLUMN_INDEX)));
            // Label of row 3 must be text 1105 in one of the loaded languages.
            Assert.True(IsText(rd.DataMatrix[3, ReportData.LABEL_COLUMN_INDEX], 1105));
        }

        [Fact]
        public void AverageOfSamplesAndMeasuresWithoutAValidReading()
        {
            // Tair 10, 12, 14 averages to 12; Tflue is absent in one sample, so its average is a
            // calculation error, shown as the invalid text like any absent reading.
            var samples = new List<MemorySlotSampleLib>
            {
                K2S(1, 100m, M(10m), 1),
                K2S(2, 0m, M(12m), 2),
                K2S(3, 110m, M(14m), 3),
            };
            ((K2Sample)samples[1]).Analysis.Tflue = M(0m, MEAS_STATUS_ENUM.MEAS_ABSENT);

            // Averages every analysis of the list into one synthetic analysis.
            Analysis avg = K2ReportManager.GetAVGAnalysis(samples);

            Assert.Equal(12m, new m64(avg.Tair).ToDecimal());
            Assert.Equal(MEAS_STATUS_ENUM.MEAS_OK, new m64(avg.Tair).Status);
            Assert.Equal(MEAS_STATUS_ENUM.MEAS_ERR_CALC, new m64(avg.Tflue).Status);
            // The averaged analysis carries number 65535 instead of any sample's number.
            Assert.Equal(65535, avg.Number);

            // An absent Tflue in column 0 must render as text 1000, and a sensor-error Tair in
            // column 1 as text 1001.
            var rec = K2Rec(1, 0, (K2Sample)samples[1], K2S(4, 100m, M(0m, MEAS_STATUS_ENUM.MEAS_ERR_SENS), 4));
            ReportData rd = K2Report(rec);
            Assert.True(IsText(rd.GetValueOfDataMatrix(ReportStringsManager.TAG_T_FLUE, ReportData.VALUE_COLUMN_INDEX), 1000));
            Assert.True(IsText(rd.GetValueOfDataMatrix(ReportStringsManager.TAG_T_AIR, ReportData.VALUE_COLUMN_INDEX + 1), 1001));
        }

        [Fact]
        public void CsvExportWritesOneFileOrOneFilePerReport()
        {
            string dir = Directory.CreateTempSubdirectory().FullName;
            var reports = new List<ReportData>
            {
                K2Report(K2Rec(1, 10, K2S(1, 120.5m, M(20m), 11))),
                K2Report(K2Rec(2, 20, K2S(1, 99m, M(19m), 21))),
            };

            // Both exports use the same two reports: ONE_FILE must give one path, SEPARATE_FILES
            // one path per report.
            List<string> one = CSVReportCreator.Instance.ExportData(reports, Path.Combine(dir, "all.csv"), Settings(AnalyzerReportFileCreationType.ONE_FILE), CSV_REPORT_TYPE_FORMAT.ANALYZER);
            List<string> each = CSVReportCreator.Instance.ExportData(reports, Path.Combine(dir, "rec.csv"), Settings(AnalyzerReportFileCreationType.SEPARATE_FILES), CSV_REPORT_TYPE_FORMAT.ANALYZER);

            Assert.Single(one);
            string[] lines = File.ReadAllLines(one[0]);
            // The client appears as a field exactly once per record, so two matching lines mean
            // both records were written.
            Assert.Equal(2, lines.Count(l => l.StartsWith("Rossi;") || l.Contains(";Rossi;")));
            Assert.Contains(lines, l => l.Contains("120"));
            Assert.Contains(lines, l => l.Contains("99"));

            Assert.Equal(2, each.Count);
            // Separate files take the given base name plus each record's recording date and time,
            // in report order.
            Assert.EndsWith("rec_20240517_101000.csv", each[0]);
            Assert.EndsWith("rec_20240517_102000.csv", each[1]);
            // The first separate file must not hold the second record's Tflue of 99.
            Assert.DoesNotContain(File.ReadAllLines(each[0]), l => l.Contains("99"));
        }

        [Fact]
        public void XmlExportWritesRecordsWithHeaderAndSamples()
        {
            string file = Path.Combine(Directory.CreateTempSubdirectory().FullName, "rep.xml");
            var reports = new List<ReportData> { K2Report(K2Rec(5, 0, K2S(1, 120.5m, M(20m), 1), K2S(2, 130m, M(21m), 2))) };

            List<string> paths = XMLReportCreator.Instance.ExportData(reports, file, Settings(AnalyzerReportFileCreationType.ONE_FILE), CSV_REPORT_TYPE_FORMAT.ANALYZER);

            // Record 5 is written with number attribute "1".
            XElement record = XDocument.Load(Assert.Single(paths)).Root.Element("record");
            Assert.Equal("1", record.Attribute("number").Value);
            Assert.Equal("Rossi", record.Element(ReportStringsManager.TAG_CLIENT).Value);
            var samples = record.Element("samples").Elements("sample").ToList();
            Assert.Equal(2, samples.Count);
            Assert.Equal(130m, Num(samples[1].Element(ReportStringsManager.TAG_T_FLUE).Value));
        }

        [Fact]
        public void AdEMergeFillsTheTemplateFromTheFirstRecordWithAFuelPhase()
        {
            string file = Path.Combine(Directory.CreateTempSubdirectory().FullName, "ade.docx");
            // Builds a bare ReportData by hand: header rows hold the tag in column 0 and the value
            // in column 3, and the data matrix is a single empty row.
            ReportData Ade(string client, string phase)
            {
                var rd = new ReportData("en-US", new DateTime(2024, 5, 17), 1, e_AnalyzerType.K2, false);
                rd.HeaderMatrix = new string[,] { { ReportStringsManager.TAG_CLIENT, "", "", client }, { ReportStringsManager.TAG_FUEL_PHASE, "", "", phase } };
                rd.DataMatrix = new string[1, 4];
                return rd;
            }
            // The template factory writes a document whose only text is the [[k01]] placeholder,
            // so the body text after the merge shows what replaced it.
            var ade = new AASW15.Report.AdEReportCreator((phase, path) =>
            {
                using var doc = WordprocessingDocument.Create(path, DocumentFormat.OpenXml.WordprocessingDocumentType.Document);
                doc.AddMainDocumentPart().Document = new W.Document(new W.Body(new W.Paragraph(new W.Run(new W.Text("[[k01]]")))));
            });

            // The first record has no fuel phase, so it is skipped.
            var reports = new List<ReportData> { Ade("Verdi", "x"), Ade("Rossi & figli", ((byte)COMB_PHASE_ENUM.GAS).ToString()) };
            List<string> paths = ade.ExportData(reports, file, Settings(AnalyzerReportFileCreationType.ONE_FILE), CSV_REPORT_TYPE_FORMAT.ANALYZER);

            using var docx = WordprocessingDocument.Open(Assert.Single(paths), false);
            // The whole body must equal the client name, ampersand included, so the placeholder
            // was replaced by the client header value.
            Assert.Equal("Rossi & figli", docx.MainDocumentPart.Document.Body.InnerText);
        }

        [Fact]
        public void QrCodeReportExportsToCsvAndXml()
        {
            string dir = Directory.CreateTempSubdirectory().FullName;
            var qrm = (QrReportManager)ReportManager.QrFactory(null);
            // Besides the contact fields, the last argument is a JSON payload. Its top-level keys
            // and the nested Gas object are what the exports must show.
            ReportData rd = qrm.GetReportData("Site", "Mario", "Rossi", "Via Roma 1", "0123", "m@x.it", "Boiler", "Via Po 2", "0456",
                "Op", "Via Op 3", "0789", "op@x.it", "{\"MOD\":\"MC590A\",\"SN\":\"2345\",\"Gas\":{\"CO\":\"12 ppm\"}}");
            var list = new List<ReportData> { rd };

            string csv = Assert.Single(CSVReportCreator.Instance.ExportDataQr(list, Path.Combine(dir, "qr.csv"), Settings(AnalyzerReportFileCreationType.ONE_FILE), CSV_REPORT_TYPE_FORMAT.Automatic));
            string xml = Assert.Single(XMLReportCreator.Instance.ExportDataQr(list, Path.Combine(dir, "qr.xml"), Settings(AnalyzerReportFileCreationType.ONE_FILE), CSV_REPORT_TYPE_FORMAT.Automatic));

            Assert.True(rd.Qr);
            string[] lines = File.ReadAllLines(csv);
            // One CSV line must end with the first name as its last field.
            Assert.Contains(lines, l => l.EndsWith(";Mario;"));
            // JSON pairs, nested ones included, become rows of key, value and two empty fields.
            Assert.Contains("MOD;MC590A;;", lines);
            Assert.Contains("CO;12 ppm;;", lines);
            XElement root = XDocument.Load(xml).Root;
            // The operator email is stored after a label ending in ": ".
            Assert.EndsWith(": op@x.it", root.Element("info").Element("operator").Element(ReportStringsManager.TAG_OPERATOR_EMAIL).Value);
            Assert.Equal("MC590A", root.Element("record").Element("MOD").Value);
            // The nested Gas object appears as an analysis element whose text is the object's key.
            Assert.Equal("Gas", root.Element("record").Element("analysis").Value);
        }

        [Fact]
        public void RealTimeCsvWritesEachNewSampleAndOpensANewFileEveryNSamples()
        {
            string path = Path.Combine(Directory.CreateTempSubdirectory().FullName, "run.csv");
            // Tick of 1 second and 2 samples per file, so the third sample must open a second
            // file.
            RealTimeReportManager rt = RealTimeReportManager.Factory(e_AnalyzerType.K2, null, Settings(AnalyzerReportFileCreationType.ONE_FILE, 1, 2), 10, true);
            try
            {
                Assert.True(rt.StartCSVWriting(path, "start notes"));
                // Numbered files are derived from the given path by adding "_1", "_2" to the base
                // name.
                string file1 = Path.Combine(Path.GetDirectoryName(path), "run_1.csv");
                string file2 = Path.Combine(Path.GetDirectoryName(path), "run_2.csv");

                // Each entry is the Tflue sent, the file it must reach, and that file's expected
                // line count: 2 and then 3 lines in the first file, then a single line in the
                // second.
                foreach (var (tflue, file, lines) in new[] { (120.5m, file1, 2), (121.5m, file1, 3), (122.5m, file2, 1) })
                {
                    var dt = new K2DataOutput { PrintReportData = K2Report(K2Rec(0, 0, K2S(1, tflue, M(20m), 1))) };
                    rt.EnqueueRealtimeResponse(dt, "n");
                    // The writer works from a queue in the background, so the test polls for up to
                    // 5 seconds (50 times 100 ms) until the file holds the expected lines.
                    for (int i = 0; i < 50 && (!File.Exists(file) || File.ReadAllLines(file).Length < lines); i++)
                        Thread.Sleep(100);
                    Assert.Equal(lines, File.ReadAllLines(file).Length);
                    // Decimal separators depend on the current culture, so commas are normalised
                    // before comparing.
                    Assert.Contains(tflue.ToString(CultureInfo.InvariantCulture), File.ReadAllLines(file).Last().Replace(',', '.'));
                }
                // The first file starts with the column names and the recording notes
                string[] first = File.ReadAllLines(file1);
                // The first sample row carries the recording notes, and later rows carry the
                // per-sample note passed to EnqueueRealtimeResponse.
                Assert.Contains("start notes", first[1]);
                Assert.Contains("n;", first[2]);
            }
            finally
            {
                // Disposing stops the background writer even when an assertion failed.
                rt.Dispose();
            }
        }

        [Fact]
        public void RealTimeCsvWithOneSampleAFileOpensAFileForEachSample()
        {
            string path = Path.Combine(Directory.CreateTempSubdirectory().FullName, "run.csv");
            // One sample per file, so each enqueued sample must go to its own numbered file.
            RealTimeReportManager rt = RealTimeReportManager.Factory(e_AnalyzerType.K2, null, Settings(AnalyzerReportFileCreationType.ONE_FILE, 1, 1), 10, true);
            try
            {
                Assert.True(rt.StartCSVWriting(path, "start notes"));
                foreach (var (tflue, file) in new[] { (120.5m, "run_1.csv"), (121.5m, "run_2.csv") })
                {
                    string csv = Path.Combine(Path.GetDirectoryName(path), file);
                    rt.EnqueueRealtimeResponse(new K2DataOutput { PrintReportData = K2Report(K2Rec(0, 0, K2S(1, tflue, M(20m), 1))) }, "n");
                    // Waits until the file exists and holds the recording notes, up to 5 seconds.
                    for (int i = 0; i < 50 && (!File.Exists(csv) || !File.ReadAllText(csv).Contains("start notes")); i++)
                        Thread.Sleep(100);
                    // Each file holds its one sample with the recording notes
                    Assert.Contains("start notes", File.ReadAllText(csv));
                    Assert.Contains(tflue.ToString(CultureInfo.InvariantCulture), File.ReadAllText(csv).Replace(',', '.'));
                }
            }
            finally
            {
                rt.Dispose();
            }
        }
    }
}
