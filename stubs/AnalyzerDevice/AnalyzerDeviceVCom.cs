// Stand-in for the analyzer (a device) at the other end of a serial link: an in-process IVCom
// that takes the frames LibCommunicationManager writes, decodes each request with the project's
// own CommunicationUtils (COBS, CRC16), answers it from an AnalyzerState and sends back frames the
// project's decoder accepts. Frames whose CRC is wrong are ignored, as the analyzer does;
// function codes it doesn't know get an error reply (function code with the top bit set).
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using EllaLio.Core.Communication;
using MITEVEX.VCom;

namespace AnalyzerDevice
{
    public class AnalyzerDeviceVCom : IVCom
    {
        /// <summary>Largest payload the analyzer puts in one reply frame.</summary>
        public const int FRAME_PAYLOAD = 512;

        private readonly object _Locker = new object();
        private byte[] _Rx = new byte[0];
        private byte[] _NodeHalf;

        public AnalyzerDeviceVCom(AnalyzerState state)
        {
            State = state;
        }

        public AnalyzerState State { get; }

        /// <summary>The analyzer doesn't answer (busy or switched off) while true.</summary>
        public bool Mute { get; set; }

        /// <summary>CRC key shared with the program besides the empty one.</summary>
        public string CrcAddon { get; set; } = "";

        public void DisposeDelegate()
        {
            StatusChanged = null;
            ReceivedData = null;
            DeviceFound = null;
        }

        public string Version => "1.0.0";
        public e_VComLayer Layer => e_VComLayer.Usb;
        public e_VComStatus Status { get; private set; } = e_VComStatus.Idle;
        public e_VComErrors Errors { get; private set; } = e_VComErrors.None;
        public Action<e_VComStatus> StatusChanged { get; set; }
        public Action<string> DeviceFound { get; set; }
        public Action<byte[]> ReceivedData { get; set; }
        public string CurrentDevice { get; private set; } = "";
        public bool IsOpen => Status == e_VComStatus.Open;
        public bool IsAlive => IsOpen;
        public bool IsPingable => IsOpen;
        public bool PrintBleSupported => false;

        /// <summary>The analyzer is the only device on this link: it is found at once.</summary>
        public int ScanStart(int scanTimeoutMs)
        {
            Task.Run(() => DeviceFound?.Invoke(CurrentDevice.Length > 0 ? CurrentDevice : "COM1"));
            return 0;
        }

        public void ScanStop() { }

        public int ConnectStart(string deviceName, int scanTimeoutMs, int connectTimeoutMs, int serialPortRWTimeoutMs)
        {
            CurrentDevice = deviceName;
            SetStatus(e_VComStatus.Connecting);
            Task.Run(async () =>
            {
                await Task.Delay(20).ConfigureAwait(false);
                SetStatus(e_VComStatus.Open);
            });
            return 0;
        }

        public void ConnectStop()
        {
            SetStatus(e_VComStatus.Idle);
        }

        public void ClearBuffer()
        {
            lock (_Locker)
                _Rx = new byte[0];
        }

        private void SetStatus(e_VComStatus status)
        {
            Status = status;
            StatusChanged?.Invoke(status);
        }

        public Task<int> WriteData(byte[] command)
        {
            if (!IsOpen)
                return Task.FromResult(0);
            List<byte[]> replies = new List<byte[]>();
            lock (_Locker)
            {
                CommunicationUtils.GetLinearBuffer(ref _Rx, new byte[][] { command });
                byte[] enc;
                while ((enc = CommunicationUtils.RemoveFirstFrame(ref _Rx)) != null)
                {
                    if (enc.Length <= 2)
                        continue;
                    byte[] dec;
                    try { dec = CommunicationUtils.DecodeCOBS(enc); }
                    catch (FormatException) { continue; }
                    if (dec.Length < 2 + CommandConstants.HEADER_LENGTH)
                        continue;
                    byte[] request = CommunicationUtils.SubArray(dec, 0, dec.Length - 2);
                    ushort crc = BitConverter.ToUInt16(dec, dec.Length - 2);
                    string addon = null;
                    foreach (string key in new[] { "", CrcAddon })
                        if (CommunicationUtils.CheckCRC(request, key, crc, CommunicationEnums.e_DeviceFamily.Analyzer, Layer))
                        {
                            addon = key;
                            break;
                        }
                    if (addon == null || Mute)
                        continue;
                    List<byte[]> payloads = Answer(request);
                    List<byte[]> withCrc = CommunicationUtils.AppendCRC(payloads, addon, CommunicationEnums.e_DeviceFamily.Analyzer, Layer);
                    replies.AddRange(CommunicationUtils.EncodeCOBS(withCrc));
                }
            }
            foreach (byte[] reply in replies)
                ReceivedData?.Invoke(reply);
            return Task.FromResult(command.Length);
        }

        #region Requests
        private List<byte[]> Answer(byte[] req)
        {
            byte fn = req[CommandConstants.WRITE_FUNCTION_CODE_INDEX];
            byte arg1 = req[CommandConstants.WRITE_ARG1_INDEX];
            byte arg2 = req[CommandConstants.WRITE_ARG2_INDEX];
            ushort arg12 = BitConverter.ToUInt16(req, CommandConstants.WRITE_ARG1_INDEX);
            int len = req.GetDataLength(CommunicationEnums.e_DeviceFamily.Analyzer, Layer);
            byte[] data = CommunicationUtils.SubArray(req, CommandConstants.HEADER_LENGTH, Math.Min(len, req.Length - CommandConstants.HEADER_LENGTH));

            switch (fn)
            {
                case CommandConstants.VERSION_FUNCTION: return Reply(req, State.VersionDataBlock);
                case CommandConstants.SYS_INFO_FUNCTION: return Reply(req, State.SystemInfo());
                case CommandConstants.STOP_EXECUTION_FUNCTION:
                case CommandConstants.CLEAN_FUNCTION:
                case CommandConstants.SWITCH_LINE_FUNCTION:
                case CommandConstants.AUTOZERO_FUNCTION:
                    return Reply(req, null);
                case CommandConstants.BATTERY_INFO_FUNCTION:
                    {
                        // The battery state travels in the reply header: charging flag, then level 0-5.
                        List<byte[]> battery = Reply(req, null);
                        battery[0][CommandConstants.WRITE_ARG4_INDEX] = (byte)(State.Charging ? 1 : 0);
                        battery[0][CommandConstants.WRITE_ARG5_INDEX] = State.BatteryLevel;
                        return battery;
                    }
                case CommandConstants.REMOTE_LOCK_FUNCTION:
                    State.RemoteLocked = true;
                    return Reply(req, null);
                case CommandConstants.PUMP_FUNCTION:
                    State.PumpOn = arg1 != 0;
                    return Reply(req, null);
                case CommandConstants.READ_CONFIGURATION_FUNCTION:
                    if (arg1 == 0)
                        return Reply(req, Join(State.ConfigPages));
                    if (arg1 > State.ConfigPages.Length)
                        return Error(req);
                    return Reply(req, State.ConfigPages[arg1 - 1]);
                case CommandConstants.WRITE_CONFIGURATION_FUNCTION:
                    return WriteConfiguration(req, arg1, arg2, data);
                case CommandConstants.FUEL_REQ_FUNCTION:
                    {
                        List<byte[]> table = arg1 != 0 ? State.UserFuels : State.FixedFuels;
                        if (arg2 == 0)
                            return Reply(req, Join(table));
                        if (arg2 > table.Count)
                            return Error(req);
                        return Reply(req, table[arg2 - 1]);
                    }
                case CommandConstants.WRITE_FUELS_FUNCTION:
                    if (arg1 == 0 || arg1 > State.UserFuels.Count)
                        return Error(req);
                    State.UserFuels[arg1 - 1] = AnalyzerState.Fit(data, AnalyzerState.PAGE_SIZE);
                    return Reply(req, null);
                case CommandConstants.INFOSERVICE_FUNCTION: return Reply(req, State.InfoService);
                case CommandConstants.ALARMS_FUNCTION: return Reply(req, State.Alarms);
                case CommandConstants.OPERATORS_FUNCTION: return Reply(req, State.Operators);
                case CommandConstants.PLOW_EXT_FUNCTION:
                case CommandConstants.PLOW_INT_FUNCTION:
                    return Reply(req, State.PlowExt);
                case CommandConstants.SENSOR_FUNCTION:
                    if (arg1 == 0 || arg1 > State.Sensors.Count)
                        return Error(req);
                    return Reply(req, State.Sensors[arg1 - 1]);
                case CommandConstants.SNAP_FUNCTION: return Reply(req, State.DataOutput);
                case CommandConstants.DOWNLOAD_RECORDS_FUNCTION: return DownloadRecords(req, arg12);
                case CommandConstants.GET_CALCULATION_FUNCTION: return GetCalculation(req, data);
                case CommandConstants.REBOOT_FUNCTION:
                    return Reply(req, null);
                case CommandConstants.SAVE_SAMPLE_FUNCTION:
                    State.SaveSample(arg12);
                    return Reply(req, null);
                case CommandConstants.DATA_LOGGER_FUNCTION:
                    State.DataLogger = (CommandConstants.e_AnalysisDataloggerCmd)arg1;
                    return Reply(req, null);
                case CommandConstants.MAINTENANCE_READ_FUNCTION: return Reply(req, State.Maintenance);
                case CommandConstants.MAINTENANCE_WRITE_FUNCTION:
                    State.Maintenance = AnalyzerState.Fit(data, AnalyzerState.PAGE_SIZE);
                    return Reply(req, null);
                case CommandConstants.SCONTRINOHEADERS_READ_FUNCTION: return Reply(req, State.ReceiptHeaders);
                case CommandConstants.SCONTRINOHEADERS_WRITE_FUNCTION: return WritePart(req, State.ReceiptHeaders, arg1, data);
                case CommandConstants.DATA_STATS_FUNCTION: return Reply(req, State.StatisticsBlock);
                case CommandConstants.PRINT_FUNCTION:
                    return Reply(req, BitConverter.GetBytes((ushort)CommandConstants.e_PrintStatus.Started));
                case CommandConstants.WRITE_RECORD_FUNCTION:
                case CommandConstants.WRITE_SAMPLE_FUNCTION:
                    return WriteNode(req, fn, arg12, req[CommandConstants.WRITE_ARG3_INDEX], data);
                case CommandConstants.PRODUCTION_FLEX_READ_FUNCTION:
                    {
                        byte[] corr = Correction(arg1);
                        int offset = Math.Min(BitConverter.ToUInt16(req, CommandConstants.WRITE_ARG2_INDEX), corr.Length);
                        int length = Math.Min(BitConverter.ToUInt16(req, CommandConstants.WRITE_ARG4_INDEX), corr.Length - offset);
                        return Reply(req, CommunicationUtils.SubArray(corr, offset, length));
                    }
                case CommandConstants.PRODUCTION_FLEX_WRITE_FUNCTION:
                    {
                        byte[] corr = Correction(arg1);
                        int offset = BitConverter.ToUInt16(req, CommandConstants.WRITE_ARG2_INDEX);
                        if (offset + data.Length > corr.Length)
                            return Error(req);
                        Array.Copy(data, 0, corr, offset, data.Length);
                        return Reply(req, null);
                    }
                case CommandConstants.DELETE_RECORDS_FUNCTION:
                    State.Memories.RemoveAll(m => m.Number == arg12);
                    return Reply(req, null);
                default:
                    return Error(req);
            }
        }

        /// <summary>
        /// Configuration page writes (argument 1 = page + 1) and two-part block writes
        /// (argument 1 = part, argument 2 = block).
        /// </summary>
        private List<byte[]> WriteConfiguration(byte[] req, byte arg1, byte arg2, byte[] data)
        {
            switch (arg2)
            {
                case CommandConstants.WRITE_CONFIG_PAGE_CODE:
                case CommandConstants.WRITE_CONFIG_PAGE_RAM_CODE:
                    if (arg1 == 0 || arg1 > State.ConfigPages.Length)
                        return Error(req);
                    State.ConfigPages[arg1 - 1] = AnalyzerState.Fit(data, AnalyzerState.PAGE_SIZE);
                    return Reply(req, null);
                case CommandConstants.WRITE_INFOSERVICE_CODE:
                    return WritePart(req, State.InfoService, arg1, data);
                case CommandConstants.WRITE_OPERATORS_CODE:
                    return WritePart(req, State.Operators, arg1, data);
                case CommandConstants.WRITE_ALARMS_CODE:
                    return WritePart(req, State.Alarms, arg1, data);
                default:
                    return Error(req);
            }
        }

        /// <summary>Flex correction of a sensor position, 129 bytes, zero until written.</summary>
        private byte[] Correction(byte sensor1based)
        {
            if (!State.SensorCorrections.TryGetValue(sensor1based, out byte[] corr))
                State.SensorCorrections[sensor1based] = corr = new byte[129];
            return corr;
        }

        /// <summary>
        /// A record or sample node written in two halves: page 0 is kept until page 1 completes it.
        /// </summary>
        private List<byte[]> WriteNode(byte[] req, byte fn, ushort record, byte page, byte[] half)
        {
            if (page == 0)
            {
                _NodeHalf = half;
                return Reply(req, null);
            }
            if (_NodeHalf == null)
                return Error(req);
            byte[] node = new byte[_NodeHalf.Length + half.Length];
            Array.Copy(_NodeHalf, node, _NodeHalf.Length);
            Array.Copy(half, 0, node, _NodeHalf.Length, half.Length);
            _NodeHalf = null;
            if (fn == CommandConstants.WRITE_RECORD_FUNCTION)
                State.WriteRecord(record, node);
            else if (!State.WriteSample(record, node))
                return Error(req);
            return Reply(req, null);
        }

        private List<byte[]> WritePart(byte[] req, byte[] block, byte part1based, byte[] data)
        {
            int offset = (part1based - 1) * AnalyzerState.PAGE_SIZE;
            if (part1based == 0 || offset >= block.Length)
                return Error(req);
            Array.Copy(data, 0, block, offset, Math.Min(data.Length, block.Length - offset));
            return Reply(req, null);
        }

        /// <summary>
        /// Memory 0 = all: each record node, then each sample node with its calculation node, one
        /// half node per frame. No memory found: one frame with the header only.
        /// </summary>
        private List<byte[]> DownloadRecords(byte[] req, ushort memory1based)
        {
            List<byte[]> halves = new List<byte[]>();
            foreach (AnalyzerMemory m in State.Memories)
            {
                if (memory1based != 0 && m.Number != memory1based)
                    continue;
                AddHalves(halves, m.Record);
                foreach ((byte[] sample, byte[] calculation) in m.Samples)
                {
                    AddHalves(halves, sample);
                    AddHalves(halves, calculation);
                }
            }
            if (halves.Count == 0)
                return new List<byte[]>() { Frame(req, null, 0) };
            List<byte[]> frames = new List<byte[]>();
            for (int i = 0; i < halves.Count; i++)
                frames.Add(Frame(req, halves[i], (ushort)(halves.Count - 1 - i)));
            return frames;
        }

        /// <summary>
        /// Average calculation of a memory: part 0 and part 1 carry the averaged analysis; the reply
        /// to part 1 is the calculation node of the memory's last sample.
        /// </summary>
        private List<byte[]> GetCalculation(byte[] req, byte[] data)
        {
            ushort record = BitConverter.ToUInt16(req, CommandConstants.EDIT_RECORD_RECORD_OFFSET);
            ushort part = BitConverter.ToUInt16(req, CommandConstants.EDIT_RECORD_PART_NO_OFFSET);
            AnalyzerMemory m = State.Memories.Find(x => x.Number == record);
            if (m == null || m.Samples.Count == 0)
                return Error(req);
            if (part == 0)
                return Reply(req, null);
            return Reply(req, m.Samples[m.Samples.Count - 1].Calculation);
        }

        private static void AddHalves(List<byte[]> halves, byte[] node)
        {
            int half = node.Length / 2;
            halves.Add(CommunicationUtils.SubArray(node, 0, half));
            halves.Add(CommunicationUtils.SubArray(node, half, node.Length - half));
        }

        private static byte[] Join(IEnumerable<byte[]> blocks)
        {
            List<byte> all = new List<byte>();
            foreach (byte[] b in blocks)
                all.AddRange(b);
            return all.ToArray();
        }
        #endregion

        #region Replies
        /// <summary>The payload in frames of FRAME_PAYLOAD bytes, remaining frames counting down to 0.</summary>
        private static List<byte[]> Reply(byte[] req, byte[] payload)
        {
            List<byte[]> frames = new List<byte[]>();
            int len = payload?.Length ?? 0;
            int count = Math.Max(1, (len + FRAME_PAYLOAD - 1) / FRAME_PAYLOAD);
            for (int i = 0; i < count; i++)
            {
                int from = i * FRAME_PAYLOAD;
                byte[] part = len == 0 ? null : CommunicationUtils.SubArray(payload, from, Math.Min(FRAME_PAYLOAD, len - from));
                frames.Add(Frame(req, part, (ushort)(count - 1 - i)));
            }
            return frames;
        }

        /// <summary>Negative reply: the request's function code with the top bit set.</summary>
        private static List<byte[]> Error(byte[] req)
        {
            byte[] f = Frame(req, null, 0);
            f[CommandConstants.WRITE_FUNCTION_CODE_INDEX] |= 0x80;
            return new List<byte[]>() { f };
        }

        /// <summary>Reply header (the request's, with payload length and remaining frames) and payload.</summary>
        private static byte[] Frame(byte[] req, byte[] payload, ushort remaining)
        {
            int len = payload?.Length ?? 0;
            byte[] f = new byte[CommandConstants.HEADER_LENGTH + len];
            Array.Copy(req, f, CommandConstants.HEADER_LENGTH);
            f[CommandConstants.PAYLOAD_LENGTH_INDEX] = (byte)(len & 0xFF);
            f[CommandConstants.PAYLOAD_LENGTH_INDEX + 1] = (byte)(len >> 8);
            f[CommandConstants.REMAINING_FRAMES_INDEX] = (byte)(remaining & 0xFF);
            f[CommandConstants.REMAINING_FRAMES_INDEX + 1] = (byte)(remaining >> 8);
            if (len > 0)
                Array.Copy(payload, 0, f, CommandConstants.HEADER_LENGTH, len);
            return f;
        }
        #endregion
    }
}
