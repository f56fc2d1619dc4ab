/*
 * Wraps the fixed-layout record K0DataStructs.CONFIGURATION_4 behind the Configuration4
 * properties. Most properties read or write one field of the private struct. The three "free"
 * arrays are handled differently: their getters return the stored array, and their setters replace
 * it with a fresh copy. The constructors build the struct from defaults, from raw bytes, or from
 * serialization data holding those bytes under "Raw". ToRawByte turns the struct back into bytes,
 * and Copy feeds that output into the byte constructor. Three query methods use datalogger_mode to
 * pick the matching per-standard period, unit or sample count.
 */
using EllaLio.Core.Data.Analyzer;
using EllaLio.Core.Data.Utils;
using System;
using System.Linq;
using System.Runtime.Serialization;
using static EllaLio.Core.Data.Analyzer.DataStructsFunctions;
using static EllaLio.Core.Data.Analyzer.AnalyzerDataProvider;

namespace EllaLio.Core.K0.Data.Analyzer
{
    [Serializable]
    public class K0Configuration4 : Configuration4, ISerializable
    {
        /// <summary>
        /// All state lives in this struct, and ToRawByte serializes it as a whole. Its fields are
        /// assigned directly without creating it first, so it is a value type.
        /// </summary>
        private K0DataStructs.CONFIGURATION_4 instance;

        /// <summary>
        /// Almost every numeric field starts at zero. The exceptions are thermal_pwr_time, set to
        /// 120, and the two enum fields, set to named members. The four arrays are allocated at
        /// fixed lengths: 16 elements for each free array and 96 bytes for free_4.
        /// </summary>
        public K0Configuration4()
        {
            instance.version = 0;
            instance.combustible = instance.operator_ = instance.language_all = instance.brightness = instance.clock_24h = instance.date_dmy = 0;
            instance.buzzer = instance.bluetooth_on = instance.dilutor_mode = instance.record_auto = 0;
            instance.autozero_mode = 0;
            instance.dilutor_thres = instance.autozero_time = instance.autozero_period = instance.autoclean_time = 0;
            instance.altitude = instance.altitude_unit = 0;
            instance.RHair = 0;
            instance.NOx_ratio = instance.record = 0;
            // The enum fields get named members rather than zero.
            instance.Plow_negative = DraftInletPlowNegativeEnum.P_PLUS;
            instance.report_type = instance.report_number = instance.printer_type = instance.printer_model = 0;
            // Manual mode matches no case in the three GetDataLogger methods. A default instance
            // therefore reports interval 0, samples 0 and unit UNIT_TIME_MAX.
            instance.datalogger_mode = DATA_LOGGER_MODE_ENUM.DATA_LOGGER_MANUAL;
            instance.datalogger_period_DataLogger = instance.datalogger_period_UNI10389 = instance.datalogger_period_BImSchV = 0;
            instance.datalogger_period_free = new ushort[16];
            instance.datalogger_sample_DataLogger = instance.datalogger_sample_UNI10389 = instance.datalogger_sample_BImSchV = 0;
            instance.datalogger_sample_free = new ushort[16];
            instance.datalogger_unit_DataLogger = instance.datalogger_unit_UNI10389 = instance.datalogger_unit_BImSchV = 0;
            instance.datalogger_unit_free = new byte[16];
            instance.datalogger_auto_memory = instance.datalogger_auto_print = instance.vcom_slave_address = 0;
            instance.vcom_protocol_version = 0;
            instance.tightness_type = instance.tightness_comb = instance.tightness_gas = 0;
            instance.tightness_volume = 0;
            instance.tightness_auto_print = 0;
            instance.tightness_stab_UNI11137 = instance.tightness_stab_UNI7129 = instance.tightness_stab_TRGI_100L = instance.tightness_stab_TRGI_100_200L = 0;
            instance.tightness_test_TRGI_100L = instance.tightness_test_TRGI_100_200L = instance.tightness_stab_TRGI_200L = instance.tightness_test_TRGI_200L = 0;
            instance.thermal_pwr_mode = instance.thermal_pwr_type = 0;
            instance.thermal_pwr_time = 120;
            instance.report_datetime = 0;
            instance.tightness_test_NFDTU = instance.tightness_stab_NFDTU = 0;
            instance.free_4 = new byte[96];
        }

        /// <summary>
        /// No length check is made here, so a buffer of the wrong size is left for FromRawByte to
        /// handle.
        /// </summary>
        public K0Configuration4(byte[] rawData)
        {
            instance = this.FromRawByte<K0DataStructs.CONFIGURATION_4>(rawData);
        }

        /// <summary>
        /// The serialized data must hold the struct bytes as a byte array named "Raw". If that
        /// entry is missing or has another type, GetValue or the cast throws.
        /// </summary>
        public K0Configuration4(SerializationInfo info, StreamingContext ctxt)
        {
            byte[] data = (byte[])info.GetValue("Raw", typeof(byte[]));
            instance = this.FromRawByte<K0DataStructs.CONFIGURATION_4>(data);
        }

        public override byte Version { get => instance.version; set => instance.version = value; }
        public override byte Combustible { get => instance.combustible; set => instance.combustible = value; }
        public override byte Operator { get => instance.operator_; set => instance.operator_ = value; }
        public override byte Language { get => instance.language_all; set => instance.language_all = value; }
        public override byte Brightness { get => instance.brightness; set => instance.brightness = value; }
        public override byte Clock24h { get => instance.clock_24h; set => instance.clock_24h = value; }
        public override byte DateDmy { get => instance.date_dmy; set => instance.date_dmy = value; }
        public override byte BuzzerCfg { get => instance.buzzer; set => instance.buzzer = value; }
        public override byte BluetoothOn { get => instance.bluetooth_on; set => instance.bluetooth_on = value; }
        public override byte DilutorMode { get => instance.dilutor_mode; set => instance.dilutor_mode = value; }
        public override ushort DilutorThres { get => instance.dilutor_thres; set => instance.dilutor_thres = value; }
        public override ushort Record { get => instance.record; set => instance.record = value; }
        public override byte RecordAuto { get => instance.record_auto; set => instance.record_auto = value; }
        public override byte AutozeroMode { get => instance.autozero_mode; set => instance.autozero_mode = value; }
        public override ushort AutozeroTimeSec { get => instance.autozero_time; set => instance.autozero_time = value; }
        public override ushort AutozeroPeriod { get => instance.autozero_period; set => instance.autozero_period = value; }
        public override ushort AutocleanTime { get => instance.autoclean_time; set => instance.autoclean_time = value; }
        public override ushort Altitude { get => instance.altitude; set => instance.altitude = value; }
        public override byte AltitudeUnit { get => instance.altitude_unit; set => instance.altitude_unit = value; }
        public override byte RHAir { get => instance.RHair; set => instance.RHair = value; }
        public override ushort NOxRatio { get => instance.NOx_ratio; set => instance.NOx_ratio = value; }
        public override DraftInletPlowNegativeEnum PlowNegative { get => instance.Plow_negative; set => instance.Plow_negative = value; }
        public override byte ReportType { get => instance.report_type; set => instance.report_type = value; }
        public override byte ReportNumber { get => instance.report_number; set => instance.report_number = value; }
        public override byte PrinterType { get => instance.printer_type; set => instance.printer_type = value; }
        public override byte PrinterModel { get => instance.printer_model; set => instance.printer_model = value; }
        public override DATA_LOGGER_MODE_ENUM DataloggerMode { get => instance.datalogger_mode; set => instance.datalogger_mode = value; }
        public override ushort DataloggerPeriodDataLogger { get => instance.datalogger_period_DataLogger; set => instance.datalogger_period_DataLogger = value; }
        public override ushort DataloggerPeriodUNI10389 { get => instance.datalogger_period_UNI10389; set => instance.datalogger_period_UNI10389 = value; }
        public override ushort DataloggerPeriodBImSchV { get => instance.datalogger_period_BImSchV; set => instance.datalogger_period_BImSchV = value; }
        /// <summary>
        /// The getter returns the stored array itself. A caller that changes its elements changes
        /// this instance, and ToRawByte will include that change.
        /// </summary>
        public override ushort[] DataloggerPeriodFree
        {
            get => instance.datalogger_period_free;
            set
            {
                // Assigning null is ignored, and the previous array is kept.
                if (value != null)
                {
                    // A new array is allocated at the incoming length, which need not be 16. For
                    // example, assigning a 4-element array leaves datalogger_period_free with 4
                    // elements. Later changes to the caller's array do not reach the stored copy.
                    var values = value; instance.datalogger_period_free = new ushort[values.Count<ushort>()];
                    Array.Copy(values, instance.datalogger_period_free, values.Count<ushort>());
                }
            }
        }
        public override ushort DataloggerSampleDataLogger { get => instance.datalogger_sample_DataLogger; set => instance.datalogger_sample_DataLogger = value; }
        public override ushort DataloggerSampleUNI10389 { get => instance.datalogger_sample_UNI10389; set => instance.datalogger_sample_UNI10389 = value; }
        public override ushort DataloggerSampleBImSchV { get => instance.datalogger_sample_BImSchV; set => instance.datalogger_sample_BImSchV = value; }
        /// <summary>
        /// The getter and setter behave like DataloggerPeriodFree: the getter returns the stored
        /// array, null is ignored, and other values are copied into a new array of their own
        /// length.
        /// </summary>
        public override ushort[] DataloggerSampleFree
        {
            get => instance.datalogger_sample_free;
            set
            {
                if (value != null)
                {
                    var values = value; instance.datalogger_sample_free = new ushort[values.Count<ushort>()];
                    Array.Copy(values, instance.datalogger_sample_free, values.Count<ushort>());
                }
            }
        }
        public override UNIT_TIME_ENUM DataloggerUnitDataLogger { get => instance.datalogger_unit_DataLogger; set => instance.datalogger_unit_DataLogger = value; }
        public override UNIT_TIME_ENUM DataloggerUnitUNI10389 { get => instance.datalogger_unit_UNI10389; set => instance.datalogger_unit_UNI10389 = value; }
        public override UNIT_TIME_ENUM DataloggerUnitBImSchV { get => instance.datalogger_unit_BImSchV; set => instance.datalogger_unit_BImSchV = value; }
        /// <summary>
        /// The getter and setter behave like DataloggerPeriodFree, but for bytes: the stored array
        /// is returned as is, null is ignored, and other values are copied at their own length.
        /// </summary>
        public override byte[] DataloggerUnitFree
        {
            get => instance.datalogger_unit_free;
            set
            {
                if (value != null)
                {
                    var values = value; instance.datalogger_unit_free = new byte[values.Count<byte>()];
                    Array.Copy(values, instance.datalogger_unit_free, values.Count<byte>());
                }
            }


        }   
        public override byte DataloggerAutoMemory { get => instance.datalogger_auto_memory; set => instance.datalogger_auto_memory = value; }
        public override byte DataloggerAutoPrint { get => instance.datalogger_auto_print; set => instance.datalogger_auto_print = value; }
        public override byte VComSlaveAddress { get => instance.vcom_slave_address; set => instance.vcom_slave_address = value; }
        public override ushort ComProtocolVersion { get => instance.vcom_protocol_version; set => instance.vcom_protocol_version = value; }
        public override ushort TightnessVolume { get => instance.tightness_volume; set => instance.tightness_volume = value; }
        public override byte TightnessAutoPrint { get => instance.tightness_auto_print; set => instance.tightness_auto_print = value; }
        public override byte TightnessType { get => instance.tightness_type; set => instance.tightness_type = value; }
        public override byte TightnessComb { get => instance.tightness_comb; set => instance.tightness_comb = value; }
        public override byte TightnessGas { get => instance.tightness_gas; set => instance.tightness_gas = value; }
        public override byte TightnessStabUNI11137 { get => instance.tightness_stab_UNI11137; set => instance.tightness_stab_UNI11137 = value; }
        public override byte TightnessStabUNI7129 { get => instance.tightness_stab_UNI7129; set => instance.tightness_stab_UNI7129 = value; }
        public override byte TightnessStabTRGI100L { get => instance.tightness_stab_TRGI_100L; set => instance.tightness_stab_TRGI_100L = value; }
        public override byte TightnessStabTRGI100200L { get => instance.tightness_stab_TRGI_100_200L; set => instance.tightness_stab_TRGI_100_200L = value; }
        public override byte TightnessStabTRGI200L { get => instance.tightness_stab_TRGI_200L; set => instance.tightness_stab_TRGI_200L = value; }
        public override byte TightnessTestTRGI100L { get => instance.tightness_test_TRGI_100L; set => instance.tightness_test_TRGI_100L = value; }
        public override byte TightnessTestTRGI100200L { get => instance.tightness_test_TRGI_100_200L; set => instance.tightness_test_TRGI_100_200L = value; }
        public override byte TightnessTestTRGI200L { get => instance.tightness_test_TRGI_200L; set => instance.tightness_test_TRGI_200L = value; }
        public override byte ThermalPwrMode { get => instance.thermal_pwr_mode; set => instance.thermal_pwr_mode = value; }
        public override byte ThermalPwrType { get => instance.thermal_pwr_type; set => instance.thermal_pwr_type = value; }
        public override ushort ThermalPwrTime { get => instance.thermal_pwr_time; set => instance.thermal_pwr_time = value; }
        public override byte ReportDateTime { get => instance.report_datetime; set => instance.report_datetime = value; }
        /// <summary>
        /// This property and the next are not part of Configuration4, so they can only be reached
        /// through a K0Configuration4 reference.
        /// </summary>
        public byte TightnessStabNFDTU { get => instance.tightness_stab_NFDTU; set => instance.tightness_stab_NFDTU = value; }
        public byte TightnessTestNFDTU { get => instance.tightness_test_NFDTU; set => instance.tightness_test_NFDTU = value; }

        /// <summary>
        /// The copy is rebuilt from the serialized bytes, through the same FromRawByte path as the
        /// byte constructor.
        /// </summary>
        public override Configuration4 Copy()
        {
            return new K0Configuration4(ToRawByte());
        }

        /// <summary>
        /// This serializes the whole struct, including the free arrays at whatever lengths they
        /// currently have.
        /// </summary>
        public override byte[] ToRawByte()
        {
            return this.ToRawByte<K0DataStructs.CONFIGURATION_4>(instance);
        }

        /// <summary>
        /// Picks the period for the current mode: UNI10389, BImSchV or DataLogger. Manual and any
        /// other mode return 0. The mode and the period both come from this instance.
        /// </summary>
        public override ushort GetDataLoggerInterval()
        {
            // Zero is the result when no case matches. For example, mode UNI10389 with
            // datalogger_period_UNI10389 set to 30 returns 30, while DATA_LOGGER_MANUAL returns 0.
            ushort interval = 0;
            switch (instance.datalogger_mode)
            {
                case DATA_LOGGER_MODE_ENUM.DATA_LOGGER_UNI10389:
                    interval = instance.datalogger_period_UNI10389;
                    break;
                case DATA_LOGGER_MODE_ENUM.DATA_LOGGER_BImSchV:
                    interval = instance.datalogger_period_BImSchV;
                    break;
                case DATA_LOGGER_MODE_ENUM.DATA_LOGGER_DATALOGGER:
                    interval = instance.datalogger_period_DataLogger;
                    break;
            }
            return interval;
        }

        /// <summary>
        /// Unit counterpart of GetDataLoggerInterval, read from this instance too.
        /// </summary>
        public override UNIT_TIME_ENUM GetDataLoggerUnit()
        {
            // UNIT_TIME_MAX, not a real unit, is the fallback when no case matches, so manual mode
            // returns it. Callers must therefore treat it as "no unit".
            UNIT_TIME_ENUM unit = UNIT_TIME_ENUM.UNIT_TIME_MAX;
            switch (instance.datalogger_mode)
            {
                case DATA_LOGGER_MODE_ENUM.DATA_LOGGER_UNI10389:
                    unit = instance.datalogger_unit_UNI10389;
                    break;
                case DATA_LOGGER_MODE_ENUM.DATA_LOGGER_BImSchV:
                    unit = instance.datalogger_unit_BImSchV;
                    break;
                case DATA_LOGGER_MODE_ENUM.DATA_LOGGER_DATALOGGER:
                    unit = instance.datalogger_unit_DataLogger;
                    break;
            }
            return unit;
        }

        /// <summary>
        /// Sample-count counterpart. It returns 0 for modes not listed and reads the counts from
        /// this instance.
        /// </summary>
        public override ushort GetDataLoggerSamples()
        {
            // Zero is the result when no case matches. For example, mode DATA_LOGGER_DATALOGGER
            // with datalogger_sample_DataLogger set to 12 returns 12.
            ushort samples = 0;
            switch (instance.datalogger_mode)
            {
                case DATA_LOGGER_MODE_ENUM.DATA_LOGGER_UNI10389:
                    samples = instance.datalogger_sample_UNI10389;
                    break;
                case DATA_LOGGER_MODE_ENUM.DATA_LOGGER_BImSchV:
                    samples = instance.datalogger_sample_BImSchV;
                    break;
                case DATA_LOGGER_MODE_ENUM.DATA_LOGGER_DATALOGGER:
                    samples = instance.datalogger_sample_DataLogger;
                    break;
            }
            return samples;
        }
    }
}
