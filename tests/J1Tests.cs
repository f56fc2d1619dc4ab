using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using EllaLio.Core.Communication;
using EllaLio.Core.Communication.J1;
using Google.Protobuf;
using MITEVEX.VCom;
using sw.j1grpc;
using sw.j1grpc.Core;
using Xunit;

namespace AASW17.Tests
{
    public class J1Tests
    {
        const CommunicationEnums.e_DeviceFamily BLE = CommunicationEnums.e_DeviceFamily.J1Ble;

        // What the link does to a frame (CRC then COBS) and undoes on the other side.
        static byte[] OverTheLink(byte[] frame)
        {
            byte[] wire = CommunicationUtils.EncodeCOBS(CommunicationUtils.AppendCRC(new List<byte[]> { frame }, "", BLE, e_VComLayer.Ble)[0]);
            byte[] dec = CommunicationUtils.DecodeCOBS(CommunicationUtils.RemoveFirstFrame(ref wire));
            byte[] payload = dec.SubArray(0, dec.Length - 2);
            Assert.True(CommunicationUtils.CheckCRC(payload, "", BitConverter.ToUInt16(dec, dec.Length - 2), BLE, e_VComLayer.Ble));
            return payload;
        }

        // A reply frame as the analyzer sends it: the request's header, this part of the message, frames still to come.
        static byte[] ReplyFrame(byte[] request, byte[] part, ushort remaining)
        {
            byte[] frame = new byte[CommandConstants.HEADER_LENGTH + part.Length];
            Array.Copy(request, frame, CommandConstants.HEADER_LENGTH);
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
            for (int i = 0; i < 40; i++)
                sent.List.Add(new AnalysisDataElement { Id = MeasureType.ConcCo, Pos = i, Unit = 3, Value = $"{i * 1.5}", Enable = i % 2 == 0, DisplayPos = 40 - i });
            byte[] request = OverTheLink(J1CommandsExtensions.J1BuildPayload(J1CommandsExtensions.J1BuildHeader("AnalysisMeasureListSetAsync"), sent.ToByteArray()));

            // the analyzer reads the method and the message
            Assert.Equal(J1CommandsExtensions.J1_RPC_FUNCTION, request[CommandConstants.WRITE_FUNCTION_CODE_INDEX]);
            Assert.Equal(request.Length - CommandConstants.HEADER_LENGTH, request.GetDataLength(BLE, e_VComLayer.Ble));
            int nameLength = request[CommandConstants.HEADER_LENGTH];
            Assert.Equal("AnalysisMeasureListSetAsync", System.Text.Encoding.ASCII.GetString(request, CommandConstants.HEADER_LENGTH + 1, nameLength));
            var received = AnalysisDataElements.Parser.ParseFrom(request.SubArray(CommandConstants.HEADER_LENGTH + 1 + nameLength, request.Length - CommandConstants.HEADER_LENGTH - 1 - nameLength));
            Assert.Equal(sent, received);

            // and answers over three frames, which the app joins (Request.Responses.J1GetPayload)
            byte[] answer = received.ToByteArray();
            int third = answer.Length / 3;
            var responses = new List<byte[]>
            {
                OverTheLink(ReplyFrame(request, answer[..third], 2)),
                OverTheLink(ReplyFrame(request, answer[third..(2 * third)], 1)),
                OverTheLink(ReplyFrame(request, answer[(2 * third)..], 0)),
            };
            Assert.Equal(sent, AnalysisDataElements.Parser.ParseFrom(responses.J1GetPayload()));
        }

        [Fact]
        public async Task SoftwareUpdateRunsToUpdatedOnTheAnalyzerFound()
        {
            string file = Path.GetTempFileName();
            var steps = new List<e_SwUpdateStatus>();
            string updatedIp = null;
            var swu = new AnalyzerSoftwareUpdate(_ => { }, m => steps.Add(m.Status),
                () => Task.FromResult(("127.0.0.1", true)),
                ip => { updatedIp = ip; return Task.FromResult(true); });

            await swu.StartCheckIPForSwUpdate();
            Assert.Equal(e_SwUpdateStatus.IDLE, swu.Status);
            swu.FwFile = file;
            swu.FwFileDeleteOnExit = true;
            await swu.StartSwUpdate();

            Assert.Equal("127.0.0.1", updatedIp);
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
            await swu.StartSwUpdate();
            Assert.Equal(e_SwUpdateStatus.FAILED, swu.Status);
            Assert.False(updateCalled);
        }
    }
}
