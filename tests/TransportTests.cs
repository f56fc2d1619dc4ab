/*
 * Exercises the VCom transports against fakes. A recording BLE link drives VComOverBLE through its
 * MTU-sized writes, a write retry and double-zero reply framing. LayerUtility.Detect is checked on
 * three device names. VComSerial is driven through a port name that cannot open, and its private
 * chunk queue is fed by reflection to test frame assembly. Each test builds its own link and
 * transport, so no state carries between tests.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using MITEVEX.BLE.Core;
using MITEVEX.VCom;
using MITEVEX.VComOverBle;
using MITEVEX.VComSerial;
using Xunit;

namespace AASW17.Tests
{
    public class TransportTests
    {
        // A BLE link that records what is written and lets the test push notifications.
        class BleLink : IBleManager
        {
            /// <summary>
            /// Holds every buffer passed to WriteData in call order, including the ones reported as
            /// failed.
            /// </summary>
            public List<byte[]> Writes = new List<byte[]>();
            /// <summary>
            /// One-based index of the write that reports 0 bytes sent. The default of 0 never
            /// equals the count taken after Add, so all writes succeed.
            /// </summary>
            public int FailWrite;
            public void DisposeDelegate() { }
            public string Version => "test";
            public e_BLEStatus Status => e_BLEStatus.Connected;
            public e_BLEErrors Errors => e_BLEErrors.None;
            public Action<e_BLEStatus> StatusChanged { get; set; }
            public int ScanStart(int scanTimeoutMs) => 0;
            public void ScanStop() { }
            public Action<string> DeviceFound { get; set; }
            public string CurrentDevice => "K2-0001";
            public int ConnectStart(string deviceName, int scanTimeoutMs, int connectTimeoutMs) => 0;
            public void ConnectStop() { }
            /// <summary>
            /// The first chunk in the split test equals this value.
            /// </summary>
            public int MTU => 20;
            public Task<int> WriteData(byte[] data, int timeout = 500) { Writes.Add(data); return Task.FromResult(Writes.Count == FailWrite ? 0 : data.Length); }
            public Action<byte[]> ReceivedData { get; set; }
            public Task<byte> ModbusAddressRead(int timeout = 500) => Task.FromResult((byte)0);
            public e_BleFeatureSupport Features => e_BleFeatureSupport.None;
        }

        [Fact]
        public async Task VComOverBleSplitsWritesByMtuAndJoinsRepliesAtDoubleZero()
        {
            var link = new BleLink();
            var vcom = new VComOverBLE(link);
            var frames = new List<byte[]>();
            // ToArray stores a snapshot of each delivered frame.
            vcom.ReceivedData = f => frames.Add(f.ToArray());
            // LibCommunicationManager waits for Open; the BLE status is cast across by number.
            Assert.Equal(e_VComStatus.Open, vcom.Status);

            byte[] command = Enumerable.Range(1, 50).Select(i => (byte)i).ToArray();
            Assert.Equal(50, await vcom.WriteData(command));
            // With an MTU of 20, the 50 bytes go out as 20, then 15 and 15, not as 20, 20, 10. The
            // test pins that exact split.
            Assert.Equal(new[] { 20, 15, 15 }, link.Writes.Select(w => w.Length));
            Assert.Equal(command, link.Writes.SelectMany(w => w));

            // Trace: 1,2,3 plus 4,0,0 gives the frame 1,2,3,4,0,0. Then 7,8 waits until the two
            // single-zero notifications close it as 7,8,0,0.
            link.ReceivedData(new byte[] { 1, 2, 3 });
            link.ReceivedData(new byte[] { 4, 0, 0, 7, 8 });
            link.ReceivedData(new byte[] { 0 });
            link.ReceivedData(new byte[] { 0 });
            Assert.Equal(new[] { new byte[] { 1, 2, 3, 4, 0, 0 }, new byte[] { 7, 8, 0, 0 } }, frames);
        }

        [Fact]
        public async Task VComOverBleRetriesAHalvedPacketFromItsOwnStart()
        {
            var link = new BleLink { FailWrite = 2 };
            var vcom = new VComOverBLE(link);
            byte[] command = Enumerable.Range(1, 50).Select(i => (byte)i).ToArray();

            Assert.Equal(50, await vcom.WriteData(command));
            // The second write returned 0. Once it is dropped, the remaining writes must still
            // rebuild all 50 bytes in order, which holds only if the retry resent that packet from
            // its first byte.
            link.Writes.RemoveAt(1);
            Assert.Equal(command, link.Writes.SelectMany(w => w));
        }

        [Fact]
        public void VComOverBleEndsAFrameWhoseTwoZerosArriveInTwoNotifications()
        {
            var link = new BleLink();
            var vcom = new VComOverBLE(link);
            var frames = new List<byte[]>();
            vcom.ReceivedData = f => frames.Add(f.ToArray());

            // One notification ends with the first zero and the next begins with the second, so
            // the zero pair must be matched across notification boundaries.
            link.ReceivedData(new byte[] { 1, 2, 0 });
            link.ReceivedData(new byte[] { 0, 3, 4, 0, 0 });
            Assert.Equal(new[] { new byte[] { 1, 2, 0, 0 }, new byte[] { 3, 4, 0, 0 } }, frames);
        }

        [Fact]
        public void DetectGivesTheLayersTheFactoryBuilds()
        {
            Assert.Equal(e_VComLayer.SERIAL, LayerUtility.Detect("com3"));
            Assert.Equal(e_VComLayer.TIO, LayerUtility.Detect("K2-0001"));
            Assert.Equal(e_VComLayer.GRPC_OVER_BLE, LayerUtility.Detect("Novo-0001"));
        }

        [Fact]
        public void VComSerialOpenOfMissingPortFailsAndStopsIdle()
        {
            var vcom = new VComSerial();
            // No real port has this name, so the open throws; either exception type counts as that
            // failure.
            var ex = Assert.ThrowsAny<Exception>(() => vcom.ConnectStart("COM_MISSING_H4", 0, 0, 500));
            Assert.True(ex is System.IO.IOException || ex is UnauthorizedAccessException, ex.ToString());
            Assert.False(vcom.IsOpen);
            // ConnectStop after a failed open still sets the status to Idle and clears PortName.
            vcom.ConnectStop();
            Assert.Equal(e_VComStatus.Idle, vcom.Status);
            Assert.Equal("", vcom.PortName);
        }

        [Fact]
        public void VComSerialDeliversAFrameThatEndsInsideAChunk()
        {
            var vcom = new VComSerial();
            var frames = new List<byte[]>();
            vcom.ReceivedData = f => frames.Add(f.ToArray());
            // ConnectStart starts the decoder before Open fails; the chunks go where DataReceived puts them.
            Assert.ThrowsAny<Exception>(() => vcom.ConnectStart("COM_MISSING_H4", 0, 0, 500));
            var flags = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
            // Reflection reaches the private chunk queue and its wake-up event, so the decoder is
            // fed without a real port.
            var queue = (ConcurrentQueue<byte[]>)typeof(VComSerial).GetField("_dataQueue", flags).GetValue(vcom);
            // The frame ends inside this chunk at 0,0. The trailing 3 must carry over and join
            // 4,0,0 from the next chunk.
            queue.Enqueue(new byte[] { 1, 2, 0, 0, 3 });
            queue.Enqueue(new byte[] { 4, 0, 0 });
            ((AutoResetEvent)typeof(VComSerial).GetField("_dataAvailableEvent", flags).GetValue(vcom)).Set();

            // Frames arrive off the test thread, so the test waits up to five seconds. A timeout
            // shows up as a mismatch in the check below.
            SpinWait.SpinUntil(() => frames.Count == 2, 5000);
            vcom.ConnectStop();
            Assert.Equal(new[] { new byte[] { 1, 2, 0, 0 }, new byte[] { 3, 4, 0, 0 } }, frames);
        }
    }
}
