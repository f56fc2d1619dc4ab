// Stand-in for the analyzer (a device): the state a K2 family analyzer keeps in its memory
// (system info, version data, configuration pages, fuels, operators, alarms, info service,
// sensors, memories with their samples and calculations). Every block is built with the
// project's own K2 classes and structs and kept as the raw bytes the analyzer sends.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using EllaLio.Core;
using EllaLio.Core.Data.Analyzer;
using EllaLio.Core.K2.Data.Analyzer;
using MITEVEX.Utility.Core;

namespace AnalyzerDevice
{
    public class AnalyzerMemory
    {
        /// <summary>Record node (first byte 0), LibSessionManager.NODE_SIZE bytes.</summary>
        public byte[] Record;
        /// <summary>Sample nodes (first byte 1), each with its calculation node (first byte 2).</summary>
        public List<(byte[] Sample, byte[] Calculation)> Samples = new List<(byte[], byte[])>();

        public uint Number => new K2Record(Record).Number;
    }

    public class AnalyzerState
    {
        public const int PAGE_SIZE = 256;
        public const int FIXED_FUELS = 32;
        public const int USER_FUELS = 16;

        public string ProductCode { get; set; } = K2VComVersionDataT.PRODUCT_CODE;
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
        public bool PumpOn { get; set; }
        public bool RemoteLocked { get; set; }

        /// <summary>A K2 analyzer with the given serial number, its fuel tables and no memories.</summary>
        public static AnalyzerState K2(uint serialNumber)
        {
            AnalyzerState s = new AnalyzerState();
            s.ConfigPages[0] = Fit(new K2Configuration0().ToRawByte(), PAGE_SIZE);
            s.ConfigPages[1] = Fit(new Configuration1(new byte[PAGE_SIZE]).ToRawByte(), PAGE_SIZE);
            K2Configuration2 cfg2 = new K2Configuration2();
            cfg2.SerNumSet(serialNumber);
            s.ConfigPages[2] = Fit(cfg2.ToRawByte(), PAGE_SIZE);
            s.ConfigPages[3] = new byte[PAGE_SIZE];
            s.ConfigPages[4] = Fit(new K2Configuration4().ToRawByte(), PAGE_SIZE);
            s.ConfigPages[5] = Fit(new K2Configuration5(new byte[PAGE_SIZE]).ToRawByte(), PAGE_SIZE);
            s.ConfigPages[6] = Fit(new K2Configuration6(new byte[PAGE_SIZE]).ToRawByte(), PAGE_SIZE);
            s.ConfigPages[7] = Fit(new Configuration7(new byte[PAGE_SIZE]).ToRawByte(), PAGE_SIZE);
            for (byte i = 0; i < FIXED_FUELS; i++)
            {
                Fuel f = Fuel.FromEmpty(i);
                f.Name = "Fuel " + (i + 1);
                s.FixedFuels.Add(Fit(f.ToRawByte(), PAGE_SIZE));
            }
            for (byte i = 0; i < USER_FUELS; i++)
                s.UserFuels.Add(Fit(Fuel.FromEmpty((byte)(FIXED_FUELS + i)).ToRawByte(), PAGE_SIZE));
            s.Operators = Fit(new Operators(new byte[512]).ToRawByte(), 512);
            s.Alarms = Fit(new Alarms(new byte[512]).ToRawByte(), 512);
            s.InfoService = Fit(new InfoService(new byte[512]).ToRawByte(), 512);
            for (int i = 0; i < K2AnalyzerData.SENSORS_COUNT; i++)
                s.Sensors.Add(Fit(new Sensor(new byte[204]).ToRawByte(), 204));
            return s;
        }

        /// <summary>Version data block (140 bytes) the K2 session accepts.</summary>
        public byte[] VersionData()
        {
            DataStructs.VCOM_VERSION_DATA_T v = Utility.FromRawByte<DataStructs.VCOM_VERSION_DATA_T>(new K2VComVersionDataT(new VComVersionDataT().ToRawByte()).ToRawByte());
            v.vcom_protocol_version_major = EllaLio.Core.Communication.CommandConstants.PROTOCOL_MAJOR;
            v.vcom_protocol_version_minor = EllaLio.Core.Communication.CommandConstants.PROTOCOL_MINOR;
            DataStructs.CONFIGURATION_TYPE conf = LibConstants.ACCEPTED_CONFS[LibConstants.ACCEPTED_CONFS.Length - 1];
            v.cfg_manuf_pattern = K2Constants.PATTERN;
            v.cfg_type_manuf = conf;
            v.cfg_deal_pattern = K2Constants.PATTERN;
            v.cfg_type_deal = conf;
            v.cfg_user_version = K2Constants.USER_CFG_VERSION;
            v.alarm_version = K2Constants.ALARM_VERSION;
            v.maintenance_version = K2Constants.MAINTENANCE_VERSION;
            v.combustible_version = K2Constants.COMB_VERSION;
            v.calibration_version = K2Constants.CALIB_VERSION;
            v.plant_version = K2Constants.PLANT_VERSION;
            v.analysis_version = K2Constants.ANALYSIS_VERSION;
            v.calculation_version = K2Constants.CALCULATION_VERSION;
            v.dataout_version = K2Constants.DATA_OUTPUT_VERSION;
            v.record_version = K2Constants.RECORD_VERSION;
            v.sample_version = K2Constants.SAMPLE_VERSION;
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
            return Utility.ToRawByte(sys);
        }

        /// <summary>Adds a memory (record) with samples; returns it.</summary>
        public AnalyzerMemory AddMemory(uint number, string client, int samples)
        {
            int node = LibSessionManager.NODE_SIZE;
            K2Record rec = new K2Record(new byte[node]);
            rec.Number = number;
            rec.Client = client;
            AnalyzerMemory m = new AnalyzerMemory() { Record = Node(rec.ToRawByte(), 0) };
            for (int i = 1; i <= samples; i++)
            {
                K2Sample smp = new K2Sample(new byte[node]);
                smp.Number = (uint)i;
                m.Samples.Add((Node(smp.ToRawByte(), 1), Node(new K2Calculation(new byte[node]).ToRawByte(), 2)));
            }
            Memories.Add(m);
            return m;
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
