/*
 * Exercises the analyzer link layer against a simulated K2 device rather than a serial port. Two
 * pure tests cover COBS framing and CRC checking. The other tests connect a
 * LibCommunicationManager to an AnalyzerDeviceVCom, then drive a K2LibSessionManager through
 * bootstrap, fuel and memory downloads, and a configuration write. They also check the failure
 * paths for a refused reply and a timeout, and the XML export path of LibSessionManager. Session
 * results land in the static AnalyzerDataProvider.AnalyzerData, so each test replaces it before
 * reading, and every connection is stopped in a finally block.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using AnalyzerDevice;
using EllaLio.Core;
using EllaLio.Core.Communication;
using EllaLio.Core.Data.Analyzer;
using EllaLio.Core.Data.Models;
using EllaLio.Core.K2.Data.Analyzer;
using MITEVEX.VCom;
using Xunit;
using static EllaLio.Core.LibSessionManager;

namespace AASW17.Tests
{
    public class ProtocolTests
    {
        /// <summary>
        /// Device family passed to every CRC and connection call, so all checks use the analyzer
        /// variant of the protocol.
        /// </summary>
        private const CommunicationEnums.e_DeviceFamily Analyzer = CommunicationEnums.e_DeviceFamily.Analyzer;

        [Fact]
        public void CobsRoundTripKeepsZerosAndLongRuns()
        {
            // The first 300 bytes cycle through 1..255 with no zero (i=254 gives 255, i=255 wraps
            // to 1), a nonzero run longer than one COBS block; the rest mixes in zeros.
            byte[] frame = new byte[600];
            for (int i = 0; i < frame.Length; i++)
                frame[i] = (byte)(i < 300 ? i % 255 + 1 : i % 7 == 0 ? 0 : i);
            byte[] wire = CommunicationUtils.EncodeCOBS(frame);

            // The encoded frame is expected to end in two zero bytes and to hold no zero before
            // them.
            Assert.Equal(new byte[] { 0, 0 }, wire.Skip(wire.Length - 2));
            Assert.DoesNotContain((byte)0, wire.Take(wire.Length - 2));
            // A stray byte after the terminator stands for the start of the next frame, so
            // RemoveFirstFrame must cut exactly at the delimiter and leave the rest in the ref
            // buffer.
            byte[] buffer = wire.Concat(new byte[] { 5 }).ToArray();
            byte[] enc = CommunicationUtils.RemoveFirstFrame(ref buffer);
            Assert.Equal(frame, CommunicationUtils.DecodeCOBS(enc));
            Assert.Equal(new byte[] { 5 }, buffer);
        }

        [Fact]
        public void CrcCheckRejectsCorruptedFrame()
        {
            byte[] frame = CommandConstants.SYS_INFO;
            // AppendCRC works on a list of frames and returns them with the CRC appended, so its
            // last two bytes are read back as the expected checksum in host byte order.
            byte[] withCrc = CommunicationUtils.AppendCRC(new List<byte[]>() { frame }, "", Analyzer, e_VComLayer.Usb)[0];
            ushort crc = BitConverter.ToUInt16(withCrc, withCrc.Length - 2);

            Assert.True(CommunicationUtils.CheckCRC(frame, "", crc, Analyzer, e_VComLayer.Usb));
            // Flipping one bit of byte 3 must change the computed CRC, so the stored value no
            // longer matches.
            frame[3] ^= 0x10;
            Assert.False(CommunicationUtils.CheckCRC(frame, "", crc, Analyzer, e_VComLayer.Usb));
        }

        /// <summary>
        /// Opens the simulated device on a port name it accepts, and fails the test unless Connect
        /// returns 0.
        /// </summary>
        private static async Task<LibCommunicationManager> Connect(AnalyzerDeviceVCom device)
        {
            LibCommunicationManager comm = new LibCommunicationManager(device, Analyzer, 0);
            Assert.Equal(0, await comm.Connect("COM7", 1000, 1000, 500, 2, 3000, CancellationToken.None, false));
            return comm;
        }

        /// <summary>
        /// Caps every callback-driven operation at 30 seconds, so a callback that never fires ends
        /// in a TimeoutException instead of a hung test run.
        /// </summary>
        private static async Task<ExitCode> Wait(TaskCompletionSource<ExitCode> done) => await done.Task.WaitAsync(TimeSpan.FromSeconds(30));

        [Fact]
        public async Task BootstrapReadsSerialNumberConfigurationAndFuels()
        {
            // Serial 12345678 is checked after bootstrap. Starting with the pump on shows that
            // bootstrap switches it off.
            AnalyzerDeviceVCom device = new AnalyzerDeviceVCom(AnalyzerState.K2(12345678));
            device.State.PumpOn = true;
            LibCommunicationManager comm = await Connect(device);
            try
            {
                // Bootstrap fills whatever object this static property holds, so a fresh
                // K2AnalyzerData keeps other tests' data out.
                AnalyzerDataProvider.AnalyzerData = new K2AnalyzerData();
                K2LibSessionManager session = new K2LibSessionManager(comm);
                Assert.True(await session.StartBootstrap(30000, false, null, CancellationToken.None));
                AnalyzerData data = AnalyzerDataProvider.AnalyzerData;
                Assert.Equal(12345678u, data.SerialNumber);
                Assert.Equal(K2AnalyzerData.SENSORS_COUNT, data.Sensors.Count);
                Assert.False(device.State.PumpOn);

                // RunContinuationsAsynchronously keeps the awaiting test code from running inline
                // inside the communication callback that calls TrySetResult.
                TaskCompletionSource<ExitCode> done = new TaskCompletionSource<ExitCode>(TaskCreationOptions.RunContinuationsAsynchronously);
                // Fuel download needs the bootstrap above to have completed on this session.
                session.StartDownloadFuels((code, request) => done.TrySetResult(code), null);
                Assert.Equal(ExitCode.Success, await Wait(done));
                // Fuel names are 1-based, so index 2 is "Fuel 3".
                Assert.Equal(AnalyzerState.FIXED_FUELS + AnalyzerState.USER_FUELS, data.FuelsAll.Count);
                Assert.Equal("Fuel 3", data.FuelsAll[2].Name);
            }
            finally { comm.Stop(); }
        }

        [Fact]
        public async Task DownloadAllMemoriesWithTheirSamples()
        {
            AnalyzerDeviceVCom device = new AnalyzerDeviceVCom(AnalyzerState.K2(1));
            // Two memories with 2 and 1 samples; the assertions expect the clients and sample
            // counts back in the same order.
            device.State.AddMemory(1, "Rossi", 2);
            device.State.AddMemory(2, "Bianchi", 1);
            LibCommunicationManager comm = await Connect(device);
            try
            {
                AnalyzerDataProvider.AnalyzerData = new K2AnalyzerData();
                TaskCompletionSource<ExitCode> done = new TaskCompletionSource<ExitCode>(TaskCreationOptions.RunContinuationsAsynchronously);
                new K2LibSessionManager(comm).StartDownloadRecordsAll(false, (code, request, registryOnly) => done.TrySetResult(code), null, false);
                Assert.Equal(ExitCode.Success, await Wait(done));
                List<MemorySlotLib> slots = AnalyzerDataProvider.AnalyzerData.MemorySlots;
                Assert.Equal(new[] { "Rossi", "Bianchi" }, slots.Select(s => s.Client));
                Assert.Equal(new[] { 2, 1 }, slots.Select(s => s.Samples.Count));
            }
            finally { comm.Stop(); }
        }

        [Fact]
        public async Task UpdatedConfigurationPageIsReadBack()
        {
            AnalyzerDeviceVCom device = new AnalyzerDeviceVCom(AnalyzerState.K2(1));
            LibCommunicationManager comm = await Connect(device);
            try
            {
                AnalyzerDataProvider.AnalyzerData = new K2AnalyzerData();
                K2LibSessionManager session = new K2LibSessionManager(comm);
                Assert.True(await session.StartBootstrap(30000, false, null, CancellationToken.None));
                // The configuration carries 17 in the field the analyzer returns as ModbusAddress
                // after the write.
                AnalyzerConfigurationH2 h2 = new AnalyzerConfigurationH2(default, 5, 1, 0, 120, true, 30, default, 17, 10, default,
                    new ANALYSIS_LIST_ENUM[4], new ANALYSIS_LIST_ENUM[4], 0, 0, 0, 0, false, 0);
                TaskCompletionSource<ExitCode> done = new TaskCompletionSource<ExitCode>(TaskCreationOptions.RunContinuationsAsynchronously);
                session.StartUpdateConfiguration4(h2, (code, request) => done.TrySetResult(code));
                Assert.Equal(ExitCode.Success, await Wait(done));

                // Clearing the data before the second bootstrap makes the checked value come from
                // the device, not from the object the first bootstrap filled.
                AnalyzerDataProvider.AnalyzerData = new K2AnalyzerData();
                Assert.True(await session.StartBootstrap(30000, false, null, CancellationToken.None));
                Assert.Equal(17, ((K2Configuration4)AnalyzerDataProvider.AnalyzerData.Configuration4).ModbusAddress);
            }
            finally { comm.Stop(); }
        }

        [Fact]
        public async Task RefusedReplyFailsTheRequest()
        {
            LibCommunicationManager comm = await Connect(new AnalyzerDeviceVCom(AnalyzerState.K2(1)));
            try
            {
                // Page 9 doesn't exist: the analyzer answers with the function code's error bit set.
                Request request = Request.NewAsync(CommandConstants.CONFIG_PAGE_4_REQ).Set(CommandConstants.WRITE_ARG1_INDEX, 9);
                Assert.False(await comm.AddRequestAsync(request, CancellationToken.None));
                // Success reports the raw function code of the reply, which here is the read
                // function with 0x80 added.
                Assert.Equal(CommandConstants.READ_CONFIGURATION_FUNCTION | 0x80, request.Success(comm.Family, comm.Layer).Response);
            }
            finally { comm.Stop(); }
        }

        [Fact]
        public async Task RequestTimesOutWhenTheAnalyzerIsSilent()
        {
            // A muted device accepts the connection but never answers a request.
            AnalyzerDeviceVCom device = new AnalyzerDeviceVCom(AnalyzerState.K2(1)) { Mute = true };
            LibCommunicationManager comm = await Connect(device);
            try
            {
                Request request = Request.NewAsync(CommandConstants.SYS_INFO);
                // A short timeout with one retry keeps this failure quick; the error text must
                // name the timeout.
                request.TimeoutMs = 300;
                request.Retries = 1;
                Assert.False(await comm.AddRequestAsync(request, CancellationToken.None));
                Assert.Contains("Timeout", request.Error);
            }
            finally { comm.Stop(); }
        }

        [Fact]
        public async Task ExportWritesTheSdkConsoleXml()
        {
            AnalyzerDeviceVCom device = new AnalyzerDeviceVCom(AnalyzerState.K2(555));
            device.State.AddMemory(1, "Rossi", 2);
            string xml = null;
            // Exports memory "1" from a fresh session manager; the XML arrives through the
            // callback, and the int result is compared with ExitCode.Success.
            Assert.Equal((int)ExitCode.Success, await new LibSessionManager(device).ExportMemory("COM7", "1", x => xml = x, 30000));
            Assert.Contains("Rossi", xml);

            // A unique temp file name keeps parallel runs apart; it is deleted even when an
            // assertion fails.
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");
            try
            {
                Assert.Equal((int)ExitCode.Success, await new LibSessionManager(device).ExportFile("COM7", "1", path));
                Assert.Contains("Rossi", File.ReadAllText(path));
            }
            finally { File.Delete(path); }
        }
    }
}
