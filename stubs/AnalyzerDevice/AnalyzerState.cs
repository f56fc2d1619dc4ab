// Stand-in for the analyzer (a device): the state a K0, K2 or K6 family analyzer keeps in its memory
// (system info, version data, configuration pages, fuels, operators, alarms, info service,
// sensors, memories with their samples and calculations; a sample saved during a live analysis
// is its live reading, DataOutput, stored in a memory). Every block is built with the project's
// own K0 / K2 / K6 classes and structs and kept as the raw bytes the analyzer sends.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using EllaLio.Core;
using EllaLio.Core.Communication;
using EllaLio.Core.Data.Analyzer;
using EllaLio.Core.K0.Data.Analyzer;
using EllaLio.Core.K2.Data.Analyzer;
using EllaLio.Core.K6.Data.Analyzer;
using MITEVEX.Utility.Core;

namespace AnalyzerDevice
{
    public class AnalyzerMemory
    {
        /// <summary>Record node (first byte 0), LibSessionManager.NODE_SIZE bytes.</summary>
        public byte[] Record;
        /// <summary>Sample nodes (first byte 1), each with its calculation node (first byte 2).</summary>
        public List<(byte[] Sample, byte[] Calculation)> Samples = new List<(byte[], byte[])>();

        public uint Number { get; set; }
    }

    public class AnalyzerState
    {
        public const int PAGE_SIZE = 256;
        public const int FIXED_FUELS = 32;
        public const int USER_FUELS = 16;

        public string ProductCode { get; set; } = K2VComVersionDataT.PRODUCT_CODE;
        /// <summary>Firmware version text ("x.xx") that the program checks for compatibility.</summary>
        public string Firmware { get; set; } = "3.00";
        public byte[][] ConfigPages { get; } = new byte[8][];
        public List<byte[]> FixedFuels { get; } = new List<byte[]>();
        public List<byte[]> UserFuels { get; } = new List<byte[]>();
        public byte[] Operators { get; set; }
        public byte[] Alarms { get; set; }
        public byte[] InfoService { get; set; }
        public List<byte[]> Sensors { get; } = new List<byte[]>();
        public byte[] PlowExt { get; set; } = new byte[8];
        public byte[] DataOutput { get; set; } = new byte[3042];
        public List<AnalyzerMemory> Memories { get; } = new List<AnalyzerMemory>();
        public byte[] Maintenance { get; set; }
        public byte[] ReceiptHeaders { get; set; }
        public byte[] StatisticsBlock { get; set; }
        /// <summary>Flex sensor corrections (129 bytes each), by 1-based sensor position.</summary>
        public Dictionary<byte, byte[]> SensorCorrections { get; } = new Dictionary<byte, byte[]>();
        public CommandConstants.e_AnalysisDataloggerCmd DataLogger { get; set; }
        public bool PumpOn { get; set; }
        public bool Charging { get; set; }
        /// <summary>Battery level, 0 to 5.</summary>
        public byte BatteryLevel { get; set; } = 4;
        public bool RemoteLocked { get; set; }

        /// <summary>Version data block (140 bytes) that the family's session accepts.</summary>
        public byte[] VersionDataBlock { get; set; }

        /// <summary>Record, sample and calculation nodes of the family.</summary>
        private Func<byte[], MemorySlotLib> _NewRecord;
        private Func<byte[], Sample> _NewSample;
        private Func<byte[], Calculation> _NewCalculation;
        /// <summary>Record (the plant), sample (the analysis) and calculation nodes of a live reading (DataOutput).</summary>
        private Func<byte[], (byte[] Record, byte[] Sample, byte[] Calculation)> _NodesOfReading;

        /// <summary>A K2 analyzer with the given serial number, its fuel tables and no memories.</summary>
        public static AnalyzerState K2(uint serialNumber)
        {
            AnalyzerState s = new AnalyzerState() { ProductCode = K2VComVersionDataT.PRODUCT_CODE };
            s.ConfigPages[0] = Fit(new K2Configuration0(new byte[PAGE_SIZE]).ToRawByte(), PAGE_SIZE);
            K2Configuration2 cfg2 = new K2Configuration2(new byte[PAGE_SIZE]);
            cfg2.SerNumSet(serialNumber);
            s.ConfigPages[2] = Fit(cfg2.ToRawByte(), PAGE_SIZE);
            s.ConfigPages[4] = Fit(new K2Configuration4(new byte[PAGE_SIZE]).ToRawByte(), PAGE_SIZE);
            s.ConfigPages[5] = Fit(new K2Configuration5(new byte[PAGE_SIZE]).ToRawByte(), PAGE_SIZE);
            s.ConfigPages[6] = Fit(new K2Configuration6(new byte[PAGE_SIZE]).ToRawByte(), PAGE_SIZE);
            s.VersionDataBlock = VersionData(K2Constants.PATTERN, K2Constants.USER_CFG_VERSION, K2Constants.ALARM_VERSION, K2Constants.MAINTENANCE_VERSION,
                K2Constants.COMB_VERSION, K2Constants.CALIB_VERSION, K2Constants.PLANT_VERSION, K2Constants.ANALYSIS_VERSION,
                K2Constants.CALCULATION_VERSION, K2Constants.DATA_OUTPUT_VERSION, K2Constants.RECORD_VERSION, K2Constants.SAMPLE_VERSION);
            s._NewRecord = raw => new K2Record(raw);
            s._NewSample = raw => new K2Sample(raw);
            s._NewCalculation = raw => new K2Calculation(raw);
            s._NodesOfReading = NodesOfReading<K2DataStructs.DATA_OUTPUT, K2DataStructs.RECORD, K2DataStructs.SAMPLE, K2DataStructs.CALCULATION>((live, rec, smp) =>
            {
                (rec.plant, smp.analysis, smp.massflow) = (live.plant, live.analysis, live.mass_flow);
                return (rec, smp, live.calculation);
            });
            s.Common(K2AnalyzerData.SENSORS_COUNT);
            return s;
        }

        /// <summary>A K0 analyzer with the given serial number, its fuel tables and no memories.</summary>
        public static AnalyzerState K0(uint serialNumber)
        {
            AnalyzerState s = new AnalyzerState() { ProductCode = K0VComVersionDataT.PRODUCT_CODE };
            s.ConfigPages[0] = Fit(new K0Configuration0(new byte[PAGE_SIZE]).ToRawByte(), PAGE_SIZE);
            K0Configuration2 cfg2 = new K0Configuration2(new byte[PAGE_SIZE]);
            cfg2.SerNumSet(serialNumber);
            s.ConfigPages[2] = Fit(cfg2.ToRawByte(), PAGE_SIZE);
            s.ConfigPages[4] = Fit(new K0Configuration4(new byte[PAGE_SIZE]).ToRawByte(), PAGE_SIZE);
            s.ConfigPages[5] = Fit(new K0Configuration5(new byte[PAGE_SIZE]).ToRawByte(), PAGE_SIZE);
            s.ConfigPages[6] = Fit(new K0Configuration6(new byte[PAGE_SIZE]).ToRawByte(), PAGE_SIZE);
            s.VersionDataBlock = VersionData(K0Constants.PATTERN, K0Constants.USER_CFG_VERSION, K0Constants.ALARM_VERSION, K0Constants.MAINTENANCE_VERSION,
                K0Constants.COMB_VERSION, K0Constants.CALIB_VERSION, K0Constants.PLANT_VERSION, K0Constants.ANALYSIS_VERSION,
                K0Constants.CALCULATION_VERSION, K0Constants.DATA_OUTPUT_VERSION, K0Constants.RECORD_VERSION, K0Constants.SAMPLE_VERSION);
            s._NewRecord = raw => new K0Record(raw);
            s._NewSample = raw => new K0Sample(raw);
            s._NewCalculation = raw => new K0Calculation(raw);
            s._NodesOfReading = NodesOfReading<K0DataStructs.DATA_OUTPUT, K0DataStructs.RECORD, K0DataStructs.SAMPLE, K0DataStructs.CALCULATION>((live, rec, smp) =>
            {
                (rec.plant, smp.analysis) = (live.plant, live.analysis);
                return (rec, smp, live.calculation);
            });
            s.Common(K0AnalyzerData.SENSORS_COUNT);
            return s;
        }

        /// <summary>A K6 analyzer with the given serial number, its fuel tables and no memories.</summary>
        public static AnalyzerState K6(uint serialNumber)
        {
            AnalyzerState s = new AnalyzerState() { ProductCode = K6VComVersionDataT.PRODUCT_CODE };
            s.ConfigPages[0] = Fit(new K6Configuration0(new byte[PAGE_SIZE]).ToRawByte(), PAGE_SIZE);
            K6Configuration2 cfg2 = new K6Configuration2(new byte[PAGE_SIZE]);
            cfg2.SerNumSet(serialNumber);
            s.ConfigPages[2] = Fit(cfg2.ToRawByte(), PAGE_SIZE);
            s.ConfigPages[4] = Fit(new K6Configuration4(new byte[PAGE_SIZE]).ToRawByte(), PAGE_SIZE);
            s.ConfigPages[5] = Fit(new K6Configuration5(new byte[PAGE_SIZE]).ToRawByte(), PAGE_SIZE);
            s.ConfigPages[6] = Fit(new K6Configuration6(new byte[PAGE_SIZE]).ToRawByte(), PAGE_SIZE);
            s.VersionDataBlock = VersionData(K6Constants.PATTERN, K6Constants.USER_CFG_VERSION, K6Constants.ALARM_VERSION, K6Constants.MAINTENANCE_VERSION,
                K6Constants.COMB_VERSION, K6Constants.CALIB_VERSION, K6Constants.PLANT_VERSION, K6Constants.ANALYSIS_VERSION,
                K6Constants.CALCULATION_VERSION, K6Constants.DATA_OUTPUT_VERSION, K6Constants.RECORD_VERSION, K6Constants.SAMPLE_VERSION);
            s._NewRecord = raw => new K6Record(raw);
            s._NewSample = raw => new K6Sample(raw);
            s._NewCalculation = raw => new K6Calculation(raw);
            s._NodesOfReading = NodesOfReading<K6DataStructs.DATA_OUTPUT, K6DataStructs.RECORD, K6DataStructs.SAMPLE, K6DataStructs.CALCULATION>((live, rec, smp) =>
            {
                (rec.plant, smp.analysis, smp.massflow) = (live.plant, live.analysis, live.massflow);
                return (rec, smp, live.calculation);
            });
            s.Common(K6AnalyzerData.SENSORS_COUNT);
            return s;
        }

        /// <summary>
        /// The nodes of a live reading in the family's structs: parts puts the reading's parts into an
        /// empty record and sample and gives them with the reading's calculation.
        /// </summary>
        private static Func<byte[], (byte[], byte[], byte[])> NodesOfReading<TOutput, TRecord, TSample, TCalculation>(Func<TOutput, TRecord, TSample, (TRecord, TSample, TCalculation)> parts) => raw =>
        {
            (TRecord rec, TSample smp, TCalculation calc) = parts(Utility.FromRawByte<TOutput>(raw),
                Utility.FromRawByte<TRecord>(new byte[LibSessionManager.NODE_SIZE]), Utility.FromRawByte<TSample>(new byte[LibSessionManager.NODE_SIZE]));
            return (Utility.ToRawByte(rec), Utility.ToRawByte(smp), Utility.ToRawByte(calc));
        };

        /// <summary>The blocks both families lay out alike.</summary>
        private void Common(int sensors)
        {
            ConfigPages[1] = Fit(new Configuration1(new byte[PAGE_SIZE]).ToRawByte(), PAGE_SIZE);
            ConfigPages[3] = new byte[PAGE_SIZE];
            ConfigPages[7] = Fit(new Configuration7(new byte[PAGE_SIZE]).ToRawByte(), PAGE_SIZE);
            for (byte i = 0; i < FIXED_FUELS; i++)
            {
                Fuel f = Fuel.FromEmpty(i);
                f.Name = "Fuel " + (i + 1);
                FixedFuels.Add(Fit(f.ToRawByte(), PAGE_SIZE));
            }
            for (byte i = 0; i < USER_FUELS; i++)
                UserFuels.Add(Fit(Fuel.FromEmpty((byte)(FIXED_FUELS + i)).ToRawByte(), PAGE_SIZE));
            Operators = Fit(new Operators(new byte[512]).ToRawByte(), 512);
            Alarms = Fit(new Alarms(new byte[512]).ToRawByte(), 512);
            InfoService = Fit(new InfoService(new byte[512]).ToRawByte(), 512);
            Maintenance = Fit(new Maintenance(new byte[PAGE_SIZE]).ToRawByte(), PAGE_SIZE);
            ReceiptHeaders = Fit(new Headers(new byte[512]).ToRawByte(), 512);
            StatisticsBlock = Fit(Utility.ToRawByte(new Statistics(new byte[DataStructs.STRUCT_STATS_LENGTH]).Instance), DataStructs.STRUCT_STATS_LENGTH);
            for (int i = 0; i < sensors; i++)
                Sensors.Add(Fit(new Sensor(new byte[204]).ToRawByte(), 204));
        }

        /// <summary>Version data with the protocol, an accepted configuration and the family's structure versions.</summary>
        private static byte[] VersionData(byte pattern, byte user, byte alarm, byte maintenance, byte combustible, byte calibration,
            byte plant, byte analysis, byte calculation, byte dataout, byte record, byte sample)
        {
            DataStructs.VCOM_VERSION_DATA_T v = Utility.FromRawByte<DataStructs.VCOM_VERSION_DATA_T>(new VComVersionDataT().ToRawByte());
            v.vcom_protocol_version_major = EllaLio.Core.Communication.CommandConstants.PROTOCOL_MAJOR;
            v.vcom_protocol_version_minor = EllaLio.Core.Communication.CommandConstants.PROTOCOL_MINOR;
            DataStructs.CONFIGURATION_TYPE conf = LibConstants.ACCEPTED_CONFS[LibConstants.ACCEPTED_CONFS.Length - 1];
            v.cfg_manuf_pattern = pattern;
            v.cfg_type_manuf = conf;
            v.cfg_deal_pattern = pattern;
            v.cfg_type_deal = conf;
            v.cfg_user_version = user;
            v.alarm_version = alarm;
            v.maintenance_version = maintenance;
            v.combustible_version = combustible;
            v.calibration_version = calibration;
            v.plant_version = plant;
            v.analysis_version = analysis;
            v.calculation_version = calculation;
            v.dataout_version = dataout;
            v.record_version = record;
            v.sample_version = sample;
            return Utility.ToRawByte(v);
        }

        /// <summary>System info block: the product code tells the analyzer family.</summary>
        public byte[] SystemInfo()
        {
            DataStructs.VCOM_VERSION_SYSTEM_T sys = Utility.FromRawByte<DataStructs.VCOM_VERSION_SYSTEM_T>(new VComVersionSystemT().ToRawByte());
            byte[] code = new byte[sys.product_code.Length];
            byte[] text = Encoding.ASCII.GetBytes(ProductCode);
            Array.Copy(text, code, Math.Min(text.Length, code.Length - 1));
            sys.product_code = code;
            DataStructs.VERSION_FW fw = sys.firmware;
            fw.version = Fit(Encoding.ASCII.GetBytes(Firmware), fw.version.Length);
            sys.firmware = fw;
            return Utility.ToRawByte(sys);
        }

        /// <summary>Adds a memory (record) with samples; returns it.</summary>
        public AnalyzerMemory AddMemory(uint number, string client, int samples)
        {
            int node = LibSessionManager.NODE_SIZE;
            MemorySlotLib rec = _NewRecord(new byte[node]);
            rec.Number = number;
            rec.Client = client;
            AnalyzerMemory m = new AnalyzerMemory() { Number = number, Record = Node(rec.ToRawByte(), 0) };
            for (int i = 1; i <= samples; i++)
            {
                Sample smp = _NewSample(new byte[node]);
                smp.Number = (uint)i;
                m.Samples.Add((Node(smp.ToRawByte(), 1), Node(_NewCalculation(new byte[node]).ToRawByte(), 2)));
            }
            Memories.Add(m);
            return m;
        }

        /// <summary>Stores a record node written by the program, in place of the memory with its number.</summary>
        public void WriteRecord(ushort number, byte[] node)
        {
            AnalyzerMemory m = Memories.Find(x => x.Number == number);
            if (m == null)
                Memories.Add(new AnalyzerMemory() { Number = number, Record = Node(node, 0) });
            else
                m.Record = Node(node, 0);
        }

        /// <summary>Adds a sample node written by the program to a memory; false if there is no such memory.</summary>
        public bool WriteSample(ushort number, byte[] node)
        {
            AnalyzerMemory m = Memories.Find(x => x.Number == number);
            if (m == null)
                return false;
            m.Samples.Add((Node(node, 1), Node(_NewCalculation(new byte[LibSessionManager.NODE_SIZE]).ToRawByte(), 2)));
            return true;
        }

        /// <summary>
        /// Saves the live reading (DataOutput) as the next sample, with its calculation, of the memory
        /// with that number; a memory not there yet starts with the reading's plant.
        /// </summary>
        public void SaveSample(ushort number)
        {
            (byte[] record, byte[] sample, byte[] calculation) = _NodesOfReading(DataOutput);
            AnalyzerMemory m = Memories.Find(x => x.Number == number);
            if (m == null)
            {
                MemorySlotLib rec = _NewRecord(record);
                rec.Number = number;
                Memories.Add(m = new AnalyzerMemory() { Number = number, Record = Node(rec.ToRawByte(), 0) });
            }
            Sample smp = _NewSample(sample);
            smp.Number = (uint)m.Samples.Count + 1;
            m.Samples.Add((Node(smp.ToRawByte(), 1), Node(calculation, 2)));
        }

        /// <summary>A node of NODE_SIZE bytes whose first byte tells its kind.</summary>
        public static byte[] Node(byte[] raw, byte kind)
        {
            byte[] n = Fit(raw, LibSessionManager.NODE_SIZE);
            n[0] = kind;
            return n;
        }

        public static byte[] Fit(byte[] raw, int size)
        {
            byte[] r = new byte[size];
            Array.Copy(raw, r, Math.Min(raw.Length, size));
            return r;
        }
    }
}
