/*
 * Checks J1 code that runs without an analyzer: BLE framing of requests and split replies, report
 * data built from a J1 record, the AdE validity rule, and the software update steps. Frames pass
 * through OverTheLink, which adds the CRC and COBS encoding and strips them again, so the parsers
 * see what actually crosses the link. The software update tests hand AnalyzerSoftwareUpdate
 * delegates in place of the address lookup and the upload, and record the statuses it reports. The
 * report tests read labels and number formats from the process-wide LanguageManager and set it to
 * English only when no language is set yet, which is why the class joins the LanguageManager
 * collection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using EllaLio.Core.Communication;
using EllaLio.Core.Communication.J1;
using EllaLio.Core.Data.Analyzer;
using EllaLio.Core.Report;
using Google.Protobuf;
using MITEVEX.J1Comm.Data;
using MITEVEX.J1Comm.Report;
using MITEVEX.Lang.Core;
using MITEVEX.VCom;
using sw.j1grpc;
using sw.j1grpc.Core;
using Xunit;

namespace AASW17.Tests
{
    // LanguageManager is one for the process: tests that read or change its language belong together.
    [Collection("LanguageManager")]
    public class J1Tests
    {
        /// <summary>
        /// The device family and the Ble layer passed with it select the CRC that AppendCRC writes
        /// and CheckCRC checks.
        /// </summary>
        const CommunicationEnums.e_DeviceFamily BLE = CommunicationEnums.e_DeviceFamily.J1Ble;

        // What the link does to a frame (CRC then COBS) and undoes on the other side.
        static byte[] OverTheLink(byte[] frame)
        {
            // AppendCRC works on a list of frames; with one frame in, its result [0] is the frame
            // with its CRC, then COBS-encoded.
            byte[] wire = CommunicationUtils.EncodeCOBS(CommunicationUtils.AppendCRC(new List<byte[]> { frame }, "", BLE, e_VComLayer.Ble)[0]);
            // RemoveFirstFrame takes the first encoded frame off the wire buffer, passed by ref,
            // before decoding.
            byte[] dec = CommunicationUtils.DecodeCOBS(CommunicationUtils.RemoveFirstFrame(ref wire));
            // The decoded frame ends with a 2-byte CRC; the payload is everything before it, and
            // CheckCRC recomputes the CRC over that payload to compare.
            byte[] payload = dec.SubArray(0, dec.Length - 2);
            Assert.True(CommunicationUtils.CheckCRC(payload, "", BitConverter.ToUInt16(dec, dec.Length - 2), BLE, e_VComLayer.Ble));
            return payload;
        }

        // A reply frame as the analyzer sends it: the request's header, this part of the message, frames still to come.
        static byte[] ReplyFrame(byte[] request, byte[] part, ushort remaining)
        {
            // The reply reuses the request's header bytes, then overwrites the length and
            // remaining-frames fields for this part.
            byte[] frame = new byte[CommandConstants.HEADER_LENGTH + part.Length];
            Array.Copy(request, frame, CommandConstants.HEADER_LENGTH);
            // The length field counts only this part, not the whole message.
            BitConverter.GetBytes((ushort)part.Length).CopyTo(frame, CommandConstants.PAYLOAD_LENGTH_INDEX);
            BitConverter.GetBytes(remaining).CopyTo(frame, CommandConstants.REMAINING_FRAMES_INDEX);
            part.CopyTo(frame, CommandConstants.HEADER_LENGTH);
            return frame;
        }

        [Fact]
        public void BleRequestAndSplitReplyRoundTripThroughTheGeneratedParsers()
        {
            // request as JBleAnalyzerService.AnaConfigMeasListSet builds it
            var sent = new AnalysisDataElements();
            // Forty elements with varying fields make a message long enough to split into three
            // non-empty parts, and an out-of-order join would fail to parse back equal.
            for (int i = 0; i < 40; i++)
                sent.List.Add(new AnalysisDataElement { Id = MeasureType.ConcCo, Pos = i, Unit = 3, Value = $"{i * 1.5}", Enable = i % 2 == 0, DisplayPos = 40 - i });
            // The payload is a header naming the method followed by the serialized message.
            byte[] request = OverTheLink(J1CommandsExtensions.J1BuildPayload(J1CommandsExtensions.J1BuildHeader("AnalysisMeasureListSetAsync"), sent.ToByteArray()));

            // the analyzer reads the method and the message
            Assert.Equal(J1CommandsExtensions.J1_RPC_FUNCTION, request[CommandConstants.WRITE_FUNCTION_CODE_INDEX]);
            // GetDataLength must report exactly the bytes after the header.
            Assert.Equal(request.Length - CommandConstants.HEADER_LENGTH, request.GetDataLength(BLE, e_VComLayer.Ble));
            // After the header come one length byte, the ASCII method name, then the protobuf
            // message; the 27-character name puts the message at HEADER_LENGTH + 28.
            int nameLength = request[CommandConstants.HEADER_LENGTH];
            Assert.Equal("AnalysisMeasureListSetAsync", System.Text.Encoding.ASCII.GetString(request, CommandConstants.HEADER_LENGTH + 1, nameLength));
            var received = AnalysisDataElements.Parser.ParseFrom(request.SubArray(CommandConstants.HEADER_LENGTH + 1 + nameLength, request.Length - CommandConstants.HEADER_LENGTH - 1 - nameLength));
            Assert.Equal(sent, received);

            // and answers over three frames, which the app joins (Request.Responses.J1GetPayload)
            byte[] answer = received.ToByteArray();
            // Integer division gives the first two parts; the last takes the remainder, e.g. 100
            // bytes split as 33, 33, 34.
            int third = answer.Length / 3;
            var responses = new List<byte[]>
            {
                OverTheLink(ReplyFrame(request, answer[..third], 2)),
                OverTheLink(ReplyFrame(request, answer[third..(2 * third)], 1)),
                OverTheLink(ReplyFrame(request, answer[(2 * third)..], 0)),
            };
            // J1GetPayload joins the parts in order; the result must parse to the elements first
            // sent.
            Assert.Equal(sent, AnalysisDataElements.Parser.ParseFrom(responses.J1GetPayload()));
        }

        static ByteString Utf8(string s) => ByteString.CopyFrom(System.Text.Encoding.UTF8.GetBytes(s));

        /// <summary>
        /// Every measure has one decimal, which the formatted report values follow.
        /// </summary>
        static MeasureStrct Measure(MeasureType type, double value, MeasureStatus status = MeasureStatus.Ok) =>
            new MeasureStrct { Type = type, Value = value, Decimals = 1, Status = status };

        /// <summary>
        /// The expected strings are formatted in the LanguageManager's culture, as the report
        /// formats its values.
        /// </summary>
        static string Num(double v) => MITEVEX.Lang.NumUtils.Stored((decimal)v, 1, LanguageManager.Instance.Culture.Name);

        [Fact]
        public void RecordWithSamplesBecomesReportData()
        {
            // Init runs only if no language is set, so a language set earlier in the process is
            // kept.
            if (LanguageManager.Instance.Current == null)
                LanguageManager.Instance.Init("en-US", new List<Language> { new Language(e_Languages.English) }, "");
            // a record as JAnalyzerService reads it from the analyzer's archive
            var date = new DateTime(2026, 3, 4, 10, 20, 30);
            var fuel = new J1Fuel(new sw.j1grpc.Fuel { FuelId = 2, Nome = "Natural gas" });
            var record = new J1Record(1, new Cliente { Ragionesociale = Utf8("Rossi Srl"), City = Utf8("Milano") },
                new Sito { Nomegeneratore = Utf8("Boiler 1") }, new Intervento { InterventoId = 7, Dataora = date.DateTimeToJ1(), Rhair = 50 });
            // The first sample's CO reading carries the Error status and must show as the
            // placeholder text.
            var first = new AnalysisStrct { Measures = { Measure(MeasureType.O2, 3.44), Measure(MeasureType.ConcCo, 12, MeasureStatus.Error) } };
            var second = new AnalysisStrct { Measures = { Measure(MeasureType.O2, 3.56), Measure(MeasureType.ConcCo, 14) } };
            // From 2000 to 1990 gives a pressure difference of -10, checked in the pDiff row.
            var tightness = new TightnessMeasure
            {
                Config = new TightnessConfig { TestTypeIndex = TightnessTypeIndex.ExistingPlant, Stabilization = 60 },
                Duration = 120, InitPressure = 2000, FinalPressure = 1990, Result = TightnessTestResult.TightnessExistingTemporarySuccess,
            };
            record.Samples.Add(new J1Sample(1, 11, date, 1, AnalysisType.Standard, first.ToByteArray(), ""));
            record.Samples.Add(new J1Sample(2, 12, date.AddMinutes(1), 1, AnalysisType.Standard, second.ToByteArray(), ""));
            record.Samples.Add(new J1Sample(3, 13, date.AddMinutes(2), 1, AnalysisType.Tightness, tightness.ToByteArray(), ""));
            // The display positions put O2 first and CO second, although CO is listed first here.
            var shown = new[]
            {
                new AnalysisDataElement { Id = MeasureType.ConcCo, DisplayPos = 2, Enable = true },
                new AnalysisDataElement { Id = MeasureType.O2, DisplayPos = 1, Enable = true },
            };

            var rd = new J1ReportManager(J1Country.Italy).GetReportData(record, [], "J1", "1234", new List<SensorLib>(), null, fuel, 0,
                ANALYSIS_AVAIL_ENUM.OK, false, null, null, null, shown, false);

            // Values sit in the column right after the measurement unit column; each sample takes
            // one column, starting there.
            int value = ReportData.MU_COLUMN_INDEX + 1;
            Assert.Equal("7", rd.HeaderMatrix[0, value]);
            Assert.Equal("Rossi Srl", rd.HeaderMatrix[3, value]);
            Assert.Equal("Boiler 1", rd.HeaderMatrix[8, value]);
            Assert.Equal("Natural gas", rd.HeaderMatrix[16, value]);
            // one column a combustion sample, measures in the user's order, an invalid measure as placeholder
            Assert.Equal(new[] { "1", Num(3.4), LangConsts.DEFAULT_VALUE }, new[] { rd.DataMatrix[0, value], rd.DataMatrix[3, value], rd.DataMatrix[4, value] });
            // The second sample has both readings valid: 3.56 shows as 3.6 and CO 14 appears.
            Assert.Equal(new[] { "2", Num(3.6), Num(14) }, new[] { rd.DataMatrix[0, value + 1], rd.DataMatrix[3, value + 1], rd.DataMatrix[4, value + 1] });
            // the tightness test as its own table, named after its norm, with the result's text
            var table = Assert.Single(rd.PlantMeasures);
            // Maps each non-empty label in column 0 to its value, so rows are found by label, not
            // by position.
            var rows = Enumerable.Range(0, table.GetLength(0)).Where(r => table[r, 0] != null).ToDictionary(r => table[r, 0], r => table[r, value]);
            Assert.Equal("UNI 11137:2019", rows["type"]);
            // 1990 - 2000 = -10, formatted with no decimals.
            Assert.Equal(MITEVEX.Lang.NumUtils.Stored(-10m, 0, LanguageManager.Instance.Culture.Name), rows["pDiff"]);
            Assert.Equal(LanguageManager.Instance.GetTranslation("1324"), rows["result"]);
        }

        [Fact]
        public void SmokeTableNumbersReadingsFromOneAndEndsWithTheAverage()
        {
            if (LanguageManager.Instance.Current == null)
                LanguageManager.Instance.Init("en-US", new List<Language> { new Language(e_Languages.English) }, "");
            var record = new J1Record(1, new Cliente(), new Sito(), new Intervento());
            // Four smoke readings, 1, 2, 3, 2; the last one, 2, equals the mean of the first
            // three.
            var smoke = new AnalysisStrct { Measures = { Measure(MeasureType.Csv, 1), Measure(MeasureType.Csv, 2), Measure(MeasureType.Csv, 3), Measure(MeasureType.Csv, 2) } };
            record.Samples.Add(new J1Sample(1, 1, DateTime.Now, 1, AnalysisType.Smoke, smoke.ToByteArray(), ""));

            var rd = new J1ReportManager(J1Country.Italy).GetReportData(record, [], "J1", "1234", new List<SensorLib>(), null,
                new J1Fuel(new sw.j1grpc.Fuel()), 0, ANALYSIS_AVAIL_ENUM.OK, false, null, null, null, [], false);

            var table = Assert.Single(rd.PlantMeasures);
            string reading = LanguageManager.Instance[1205];
            // Rows 3 to 6 hold "reading 1" to "reading 3" and then the label of the final value.
            Assert.Equal(new[] { reading + " 1", reading + " 2", reading + " 3", LanguageManager.Instance[1302] },
                Enumerable.Range(3, 4).Select(r => table[r, ReportData.LABEL_COLUMN_INDEX]));
        }

        [Fact]
        public void AdERecordIsValidOnlyWithDraftAmbientCoAndCombustion()
        {
            // The local helper uses n for both numeric arguments and wraps the measures in a
            // serialized AnalysisStrct.
            J1Sample Sample(uint n, AnalysisType type, params MeasureStrct[] measures) =>
                new J1Sample(n, n, DateTime.Now, 1, type, new AnalysisStrct { Measures = { measures } }.ToByteArray(), "");
            var record = new J1Record(1, new Cliente(), new Sito(), new Intervento());
            record.Samples.Add(Sample(1, AnalysisType.Combution, Measure(MeasureType.O2, 3), Measure(MeasureType.K49, 10)));
            record.Samples.Add(Sample(2, AnalysisType.AmbientCo, Measure(MeasureType.Ampcoext, 1)));
            // A draft reading with the Error status makes the record invalid even though it counts
            // as AdE.
            record.Samples.Add(Sample(3, AnalysisType.EfflueGas, Measure(MeasureType.Draft, 4, MeasureStatus.Error)));

            Assert.True(record.IsAdE);
            Assert.False(record.IsAdEValid(0));
            // Replacing only the draft sample with a valid reading is enough to make the record
            // valid.
            record.Samples[2] = Sample(3, AnalysisType.EfflueGas, Measure(MeasureType.Draft, 4));
            Assert.True(record.IsAdEValid(0));
        }

        [Fact]
        public async Task SoftwareUpdateRunsToUpdatedOnTheAnalyzerFound()
        {
            string file = Path.GetTempFileName();
            var steps = new List<e_SwUpdateStatus>();
            string updatedIp = null;
            // The third delegate answers the address lookup with an IP and a found flag; the
            // fourth records which IP the update was sent to.
            var swu = new AnalyzerSoftwareUpdate(_ => { }, m => steps.Add(m.Status),
                () => Task.FromResult(("127.0.0.1", true)),
                ip => { updatedIp = ip; return Task.FromResult(true); });

            await swu.StartCheckIPForSwUpdate();
            // A found analyzer leaves the status at IDLE after the check, ready for StartSwUpdate.
            Assert.Equal(e_SwUpdateStatus.IDLE, swu.Status);
            swu.FwFile = file;
            // With FwFileDeleteOnExit set, the firmware file must be gone once the update
            // finishes.
            swu.FwFileDeleteOnExit = true;
            await swu.StartSwUpdate();

            Assert.Equal("127.0.0.1", updatedIp);
            // The full sequence of reported statuses, from the address check through upload and
            // reboot to SW_UPDATED.
            Assert.Equal(new[] { e_SwUpdateStatus.CHECK_IP, e_SwUpdateStatus.IDLE, e_SwUpdateStatus.START, e_SwUpdateStatus.SW_UPLOADING, e_SwUpdateStatus.REBOOTING, e_SwUpdateStatus.SW_UPDATED }, steps);
            Assert.False(File.Exists(file));
        }

        [Fact]
        public async Task SoftwareUpdateWithoutAnalyzerNeedsReconnectAndFails()
        {
            bool updateCalled = false;
            var swu = new AnalyzerSoftwareUpdate(_ => { }, _ => { },
                () => Task.FromResult(((string)null, false)),
                _ => { updateCalled = true; return Task.FromResult(true); });

            await swu.StartCheckIPForSwUpdate();
            Assert.Equal(e_SwUpdateStatus.NEEDS_RECONNECT, swu.Status);
            swu.FwFile = Path.GetTempFileName();
            // Starting an update from NEEDS_RECONNECT fails without ever calling the update
            // delegate.
            await swu.StartSwUpdate();
            Assert.Equal(e_SwUpdateStatus.FAILED, swu.Status);
            Assert.False(updateCalled);
        }
    }
}
