/*
 * Wraps one CONFIGURATION_4 configuration record and exposes its fields as properties, most of
 * them overriding the Configuration4 base. An object is built in one of three ways. It can start
 * from placeholder defaults, mostly 0xFF or 0xFFFF. It can be decoded from a byte buffer, or from
 * serialization data whose "Raw" entry holds such a buffer; both of these go through the base
 * FromRawByte helper. ToRawByte encodes the record back to bytes, and Copy builds a new object
 * from those bytes. The three GetDataLogger methods read the current logging mode and pick the
 * matching period, unit or sample count from the record.
 */
using System;
using EllaLio.Core.Data.Analyzer;
using System.Runtime.Serialization;
using System.Linq;
using static EllaLio.Core.K6.Data.Analyzer.K6DataStructs;

namespace EllaLio.Core.K6.Data.Analyzer
{
    /// <summary>
    /// Because the class implements ISerializable, deserialization calls the constructor taking
    /// SerializationInfo and StreamingContext, which rebuilds the record from the "Raw" byte entry.
    /// </summary>
    [Serializable]
    public class K6Configuration4:Configuration4, ISerializable
    {
        /// <summary>
        /// The object's entire state: every property, ToRawByte and the GetDataLogger methods act
        /// on this one record, so its field layout decides the byte form.
        /// </summary>
        CONFIGURATION_4 instance;

        /// <summary>
        /// Gives the record placeholder values so a fresh object reads as unset. Byte fields get
        /// 0xFF, most ushort fields get 0xFF or 0xFFFF, and enum fields get their MAX member. A few
        /// fields get 0 or 120, and the array fields are allocated at fixed sizes.
        /// </summary>
        public K6Configuration4()
        {
            this.instance.version = 0xFF;
            this.instance.combustible =
            this.instance.operator_ =
            this.instance.language_all =
            this.instance.brightness =
            this.instance.clock_24h =
            this.instance.date_dmy = 0xFF;
            this.instance.buzzer =
            this.instance.bluetooth_on =
            this.instance.dilutor_mode = 0xFF;
            // dilutor_thres and record are assigned on their own, so they get the full ushort
            // value 0xFFFF rather than the 0xFF used by the byte chains around them.
            this.instance.dilutor_thres = 0xFFFF;
            this.instance.record = 0xFFFF;
            this.instance.record_auto = 0xFF;
            this.instance.autozero_mode = 0xFF;
            // This chain ends in 0xFF, so the ushort-exposed autozero_time, autozero_period,
            // autoclean_time and altitude fields start at 255 (0x00FF), not at 0xFFFF like
            // dilutor_thres and NOx_ratio.
            this.instance.autozero_time =
            this.instance.autozero_period =
            this.instance.autoclean_time =
            this.instance.altitude =
            this.instance.altitude_unit =
            this.instance.RHair = 0xFF;
            this.instance.NOx_ratio = 0xFFFF;
            // Plow_negative gets a real enum member rather than a placeholder, so PlowNegative
            // reports P_PLUS on a default object.
            this.instance.Plow_negative = DraftInletPlowNegativeEnum.P_PLUS;
            this.instance.report_type =
            this.instance.report_number =
            this.instance.printer_type =
            this.instance.printer_model = 0xFF;
            // DATA_LOGGER_MODE_MAX matches no case in the GetDataLogger switches, so a default
            // object yields interval 0, unit UNIT_TIME_MAX and 0 samples.
            this.instance.datalogger_mode = DATA_LOGGER_MODE_ENUM.DATA_LOGGER_MODE_MAX;
            // These period chains, and the sample and number chain below, end in 0xFFFF, so each
            // of their ushort fields gets the full all-ones value.
            this.instance.datalogger_period_DataLogger =
            this.instance.datalogger_period_UNI10389 =
            this.instance.datalogger_period_BImSchV =
            this.instance.datalogger_period_Cycles = 0xFFFF;
            // New arrays are zero-filled, so the free arrays (15, 14 and 15 elements, plus free_4
            // at 83 bytes) start at 0, not at the 0xFF or 0xFFFF placeholders used for the scalar
            // fields.
            this.instance.datalogger_period_free = new ushort[15];
            this.instance.datalogger_sample_DataLogger =
            this.instance.datalogger_sample_UNI10389 =
            this.instance.datalogger_sample_BImSchV =
            this.instance.datalogger_number_Cycles =
            this.instance.datalogger_number_Repeat = 0xFFFF;
            this.instance.datalogger_sample_free = new ushort[14];
            // UNIT_TIME_MAX is also what GetDataLoggerUnit returns for an unmatched mode, so a
            // default unit and "no unit" look the same to callers.
            this.instance.datalogger_unit_DataLogger =
            this.instance.datalogger_unit_UNI10389 =
            this.instance.datalogger_unit_BImSchV =
            this.instance.datalogger_unit_Cycles = UNIT_TIME_ENUM.UNIT_TIME_MAX;
            this.instance.datalogger_unit_free = new byte[15];
            this.instance.datalogger_auto_memory =
            this.instance.datalogger_auto_print =
            this.instance.vcom_slave_address = 0xFF;
            // Both fields are read as ushort but this chain's value is 0xFF, so they start at 255.
            this.instance.vcom_protocol_version =
            this.instance.tightness_volume = 0xFF;
            this.instance.tightness_auto_print =
            this.instance.tightness_gas =
            this.instance.tightness_type =
            this.instance.tightness_comb =
            this.instance.tightness_stab_TRGI_100L =
            this.instance.tightness_stab_UNI7129 =
            this.instance.tightness_stab_UNI11137 =
            this.instance.tightness_stab_TRGI_100_200L =
            this.instance.tightness_stab_TRGI_200L =
            this.instance.tightness_test_TRGI_100L =
            this.instance.tightness_test_TRGI_100_200L =
            this.instance.tightness_test_TRGI_200L = 0xFF;
            this.instance.thermal_pwr_mode =
            this.instance.thermal_pwr_type = 0xFF;
            // Unlike the two fields before it, thermal_pwr_time starts at a real value, so
            // ThermalPwrTime reads 120 on a default object.
            this.instance.thermal_pwr_time = 120;
            // These counters, peristaltic_work_time, heatedProbe_T and the three fields after the
            // start date all begin at 0 instead of a placeholder.
            this.instance.datalogger_autozero_time =
            this.instance.datalogger_autoclean_time = 0;
            this.instance.peristaltic_work_time = 0;
            // Each part of the nested start date, year included, begins at 0xFF.
            this.instance.datalogger_start.mth =
            this.instance.datalogger_start.day =
            this.instance.datalogger_start.hrs =
            this.instance.datalogger_start.min =
            this.instance.datalogger_start.sec =
            this.instance.datalogger_start.yer = 0xFF;
            this.instance.heatedProbe_T = 0;
            this.instance.report_datetime =
            this.instance.peltier_on =
            this.instance.ndir = 0;
            this.instance.free_4 = new byte[83];
        }

        public K6Configuration4(byte[] rawData)
        {
            // Nothing is defaulted first, so every value, arrays included, comes from rawData as
            // FromRawByte decodes it.
            this.instance = this.FromRawByte<CONFIGURATION_4>(rawData);
        }

        public K6Configuration4(SerializationInfo info, StreamingContext ctxt)
        {
            // GetValue throws SerializationException if the "Raw" entry is absent, and the cast
            // throws if the entry is not a byte array. The bytes are then decoded the same way as
            // in the byte-array constructor.
            byte[] rawData = (byte[])info.GetValue("Raw", typeof(byte[]));
            this.instance = this.FromRawByte<CONFIGURATION_4>(rawData);
        }

        #region data
        /// <summary>
        /// Each property from here maps one-to-one onto a record field with no range check, so
        /// whatever value is written is what ToRawByte later encodes.
        /// </summary>
        public override byte Version
        {
            get { return this.instance.version; }
            set { this.instance.version = value; }
        }

        public override byte Combustible
        {
            get { return this.instance.combustible; }
            set { this.instance.combustible = value; }
        }

        public override byte Operator
        {
            get { return this.instance.operator_; }
            set { this.instance.operator_ = value; }
        }

        public override byte Language
        {
            get { return this.instance.language_all; }
            set { this.instance.language_all = value; }
        }

        public override byte Brightness
        {
            get { return this.instance.brightness; }
            set { this.instance.brightness = value; }
        }

        public override byte Clock24h
        {
            get { return this.instance.clock_24h; }
            set { this.instance.clock_24h = value; }
        }

        public override byte DateDmy
        {
            get { return this.instance.date_dmy; }
            set { this.instance.date_dmy = value; }
        }

        public override byte BuzzerCfg
        {
            get { return this.instance.buzzer; }
            set { this.instance.buzzer = value; }
        }

        public override byte BluetoothOn
        {
            get { return this.instance.bluetooth_on; }
            set { this.instance.bluetooth_on = value; }
        }

        public override byte DilutorMode
        {
            get { return this.instance.dilutor_mode; }
            set { this.instance.dilutor_mode = value; }
        }

        public override ushort DilutorThres
        {
            get { return this.instance.dilutor_thres; }
            set { this.instance.dilutor_thres = value; }
        }

        public override ushort Record
        {
            get { return this.instance.record; }
            set { this.instance.record = value; }
        }

        public override byte RecordAuto
        {
            get { return this.instance.record_auto; }
            set { this.instance.record_auto = value; }
        }

        public override byte AutozeroMode
        {
            get { return this.instance.autozero_mode; }
            set { this.instance.autozero_mode = value; }
        }

        public override ushort AutozeroTimeSec
        {
            get { return this.instance.autozero_time; }
            set { this.instance.autozero_time = value; }
        }

        public override ushort AutozeroPeriod
        {
            get { return this.instance.autozero_period; }
            set { this.instance.autozero_period = value; }
        }

        public override ushort AutocleanTime
        {
            get { return this.instance.autoclean_time; }
            set { this.instance.autoclean_time = value; }
        }

        public override ushort Altitude
        {
            get { return this.instance.altitude; }
            set { this.instance.altitude = value; }
        }

        public override byte AltitudeUnit
        {
            get { return this.instance.altitude_unit; }
            set { this.instance.altitude_unit = value; }
        }

        public override byte RHAir
        {
            get { return this.instance.RHair; }
            set { this.instance.RHair = value; }
        }

        public override ushort NOxRatio
        {
            get { return this.instance.NOx_ratio; }
            set { this.instance.NOx_ratio = value; }
        }

        public override DraftInletPlowNegativeEnum PlowNegative
        {
            get { return (DraftInletPlowNegativeEnum)this.instance.Plow_negative; }
            set { this.instance.Plow_negative = value; }
        }

        public override byte ReportType
        {
            get { return this.instance.report_type; }
            set { this.instance.report_type = value; }
        }

        public override byte ReportNumber
        {
            get { return this.instance.report_number; }
            set { this.instance.report_number = value; }
        }

        public override byte PrinterType
        {
            get { return this.instance.printer_type; }
            set { this.instance.printer_type = value; }
        }

        public override byte PrinterModel
        {
            get { return this.instance.printer_model; }
            set { this.instance.printer_model = value; }
        }
        
        // datalogger
        public override DATA_LOGGER_MODE_ENUM DataloggerMode
        {
            // Changing the mode changes which period, unit and sample fields the GetDataLogger
            // methods return; the per-mode fields themselves are left as they were.
            get { return this.instance.datalogger_mode; }
            set { this.instance.datalogger_mode = value; }
        }

        public override ushort DataloggerPeriodDataLogger
        {
            get { return this.instance.datalogger_period_DataLogger; }
            set { this.instance.datalogger_period_DataLogger = value; }
        }

        public override ushort DataloggerPeriodUNI10389
        {
            get { return this.instance.datalogger_period_UNI10389; }
            set { this.instance.datalogger_period_UNI10389 = value; }
        }

        public override ushort DataloggerPeriodBImSchV
        {
            get { return this.instance.datalogger_period_BImSchV; }
            set { this.instance.datalogger_period_BImSchV = value; }
        }

        public ushort DataloggerPeriodCycles
        {
            get { return this.instance.datalogger_period_Cycles; }
            set { this.instance.datalogger_period_Cycles = value; }
        }

        /// <summary>
        /// The getter hands out the record's own array, so element changes made through it alter
        /// this object. The setter stores a new array copied from value and sized to it, and
        /// ignores null, leaving the current array in place. Setting a 10-element array, for
        /// example, replaces the 15-element default with a 10-element copy.
        /// </summary>
        public override ushort[] DataloggerPeriodFree
        {
            get { return this.instance.datalogger_period_free; }
            set {
				if (value != null) {
					this.instance.datalogger_period_free = new ushort[value.Count()];
					Array.Copy(value, this.instance.datalogger_period_free, value.Count());
				}
			}
        }

        public override ushort DataloggerSampleDataLogger
        {
            get { return this.instance.datalogger_sample_DataLogger; }
            set { this.instance.datalogger_sample_DataLogger = value; }
        }

        public override ushort DataloggerSampleUNI10389
        {
            get { return this.instance.datalogger_sample_UNI10389; }
            set { this.instance.datalogger_sample_UNI10389 = value; }
        }

        public override ushort DataloggerSampleBImSchV
        {
            get { return this.instance.datalogger_sample_BImSchV; }
            set { this.instance.datalogger_sample_BImSchV = value; }
        }

        public ushort DataloggerNumberCycles
        {
            get { return this.instance.datalogger_number_Cycles; }
            set { this.instance.datalogger_number_Cycles = value; }
        }

        public ushort DataloggerNumberRepeat
        {
            get { return this.instance.datalogger_number_Repeat; }
            set { this.instance.datalogger_number_Repeat = value; }
        }

        /// <summary>
        /// Same rules as DataloggerPeriodFree: get returns the shared array, set stores a copy
        /// sized to value, and null is ignored.
        /// </summary>
        public override ushort[] DataloggerSampleFree
        {
            get { return this.instance.datalogger_sample_free; }
            set {
				if (value != null) {
					this.instance.datalogger_sample_free = new ushort[value.Count()];
                    Array.Copy(value, this.instance.datalogger_sample_free, value.Count());
				}

			}
        }

        public override UNIT_TIME_ENUM DataloggerUnitDataLogger
        {
            get { return this.instance.datalogger_unit_DataLogger; }
            set { this.instance.datalogger_unit_DataLogger = value; }
        }

        public override UNIT_TIME_ENUM DataloggerUnitUNI10389
        {
            get { return this.instance.datalogger_unit_UNI10389; }
            set { this.instance.datalogger_unit_UNI10389 = value; }
        }

        public override UNIT_TIME_ENUM DataloggerUnitBImSchV
        {
            get { return this.instance.datalogger_unit_BImSchV; }
            set { this.instance.datalogger_unit_BImSchV = value; }
        }

        public UNIT_TIME_ENUM DataloggerUnitCycles
        {
            get { return this.instance.datalogger_unit_Cycles; }
            set { this.instance.datalogger_unit_Cycles = value; }
        }

        /// <summary>
        /// Same rules as the other free arrays: get returns the shared array, set stores a sized
        /// copy, and null leaves the array unchanged.
        /// </summary>
        public override byte[] DataloggerUnitFree
        {
            get { return this.instance.datalogger_unit_free; }
            set {
				if (value != null) {
					this.instance.datalogger_unit_free = new byte[value.Count()];
					Array.Copy(value, this.instance.datalogger_unit_free, value.Count());
				}
			}
        }

        public override byte DataloggerAutoMemory
        {
            get { return this.instance.datalogger_auto_memory; }
            set { this.instance.datalogger_auto_memory = value; }
        }

        public override byte DataloggerAutoPrint
        {
            get { return this.instance.datalogger_auto_print; }
            set { this.instance.datalogger_auto_print = value; }
        }

        public override byte VComSlaveAddress
        {
            get { return this.instance.vcom_slave_address; }
            set { this.instance.vcom_slave_address = value; }
        }

        public override ushort ComProtocolVersion
        {
            get { return this.instance.vcom_protocol_version; }
            set { this.instance.vcom_protocol_version = value; }
        }

        public override ushort TightnessVolume
        {
            get { return this.instance.tightness_volume; }
            set { this.instance.tightness_volume = value; }
        }

        public override byte TightnessAutoPrint
        {
            get { return this.instance.tightness_auto_print; }
            set { this.instance.tightness_auto_print = value; }
        }

        public override byte TightnessType
        {
            get { return this.instance.tightness_type; }
            set { this.instance.tightness_type = value; }
        }

        public override byte TightnessComb
        {
            get { return this.instance.tightness_comb; }
            set { this.instance.tightness_comb = value; }
        }

        public override byte TightnessGas
        {
            get { return this.instance.tightness_gas; }
            set { this.instance.tightness_gas = value; }
        }

        public override byte TightnessStabUNI11137
        {
            get { return this.instance.tightness_stab_UNI11137; }
            set { this.instance.tightness_stab_UNI11137 = value; }
        }

        public override byte TightnessStabUNI7129
        {
            get { return this.instance.tightness_stab_UNI7129; }
            set { this.instance.tightness_stab_UNI7129 = value; }
        }

        public override byte TightnessStabTRGI100L
        {
            get { return this.instance.tightness_stab_TRGI_100L; }
            set { this.instance.tightness_stab_TRGI_100L = value; }
        }

        public override byte TightnessStabTRGI100200L
        {
            get { return this.instance.tightness_stab_TRGI_100_200L; }
            set { this.instance.tightness_stab_TRGI_100_200L = value; }
        }

        public override byte TightnessStabTRGI200L
        {
            get { return this.instance.tightness_stab_TRGI_200L; }
            set { this.instance.tightness_stab_TRGI_200L = value; }
        }

        public override byte TightnessTestTRGI100L
        {
            get { return this.instance.tightness_test_TRGI_100L; }
            set { this.instance.tightness_test_TRGI_100L = value; }
        }

        public override byte TightnessTestTRGI100200L
        {
            get { return this.instance.tightness_test_TRGI_100_200L; }
            set { this.instance.tightness_test_TRGI_100_200L = value; }
        }

        public override byte TightnessTestTRGI200L
        {
            get { return this.instance.tightness_test_TRGI_200L; }
            set { this.instance.tightness_test_TRGI_200L = value; }
        }

        public override byte ThermalPwrMode
        {
            get { return this.instance.thermal_pwr_mode; }
            set { this.instance.thermal_pwr_mode = value; }
        }

        public override byte ThermalPwrType
        {
            get { return this.instance.thermal_pwr_type; }
            set { this.instance.thermal_pwr_type = value; }
        }

        public override ushort ThermalPwrTime
        {
            get { return this.instance.thermal_pwr_time; }
            set { this.instance.thermal_pwr_time = value; }
        }

        public ushort DataloggerAutozeroTime
        {
            get { return this.instance.datalogger_autozero_time; }
            set { this.instance.datalogger_autozero_time = value; }
        }

        public ushort DataloggerAutocleanTime
        {
            get { return this.instance.datalogger_autoclean_time; }
            set { this.instance.datalogger_autoclean_time = value; }
        }

        public int PeristalticWorkTime
        {
            get { return this.instance.peristaltic_work_time; }
            set { this.instance.peristaltic_work_time = value; }
        }

        public DataStructs.DATE DataloggerStart
        {
            get { return this.instance.datalogger_start; }
            set { this.instance.datalogger_start = value; }
        }

        public ushort HeatedProbeT
        {
            get { return this.instance.heatedProbe_T; }
            set { this.instance.heatedProbe_T = value; }
        }

        public byte PeltierOn
        {
            get { return this.instance.peltier_on; }
            set { this.instance.peltier_on = value; }
        }

        public byte NDIR
        {
            get { return this.instance.ndir; }
            set { this.instance.ndir = value; }
        }

        public override byte ReportDateTime
        {
            get { return this.instance.report_datetime; }
            set { this.instance.report_datetime = value; }
        }

        /// <summary>
        /// Encodes the current record with the base helper; this is the byte form that Copy and the
        /// byte-array constructor consume.
        /// </summary>
        public override byte[] ToRawByte()
        {
            return this.ToRawByte<K6DataStructs.CONFIGURATION_4>(this.instance);
        }

        /// <summary>
        /// Round-trips through ToRawByte and the byte-array constructor rather than handing over
        /// this object's record, so the copy holds exactly what the encoding carries.
        /// </summary>
        public override Configuration4 Copy()
        {
            return new K6Configuration4(this.ToRawByte());
        }

        /// <summary>
        /// The logging mode and the period are both taken from this object's record. DATALOGGER
        /// and PERIODIC share the DataLogger period. Every other mode, including the unset
        /// DATA_LOGGER_MODE_MAX, returns 0.
        /// </summary>
        public override UInt16 GetDataLoggerInterval()
        {
            // For example, mode DATA_LOGGER_BImSchV with datalogger_period_BImSchV = 30 returns
            // 30. A default-built object has mode DATA_LOGGER_MODE_MAX and returns 0, even though
            // its periods hold 0xFFFF.
            UInt16 time = 0x0000;
            switch (this.instance.datalogger_mode)
            {
                case DATA_LOGGER_MODE_ENUM.DATA_LOGGER_UNI10389:
                    time = this.instance.datalogger_period_UNI10389;
                    break;

                case DATA_LOGGER_MODE_ENUM.DATA_LOGGER_BImSchV:
                    time = this.instance.datalogger_period_BImSchV;
                    break;

                // No mode reads datalogger_period_Cycles here; that value is reachable only
                // through DataloggerPeriodCycles.
                case DATA_LOGGER_MODE_ENUM.DATA_LOGGER_DATALOGGER:
                case DATA_LOGGER_MODE_ENUM.DATA_LOGGER_PERIODIC:
                    time = this.instance.datalogger_period_DataLogger;
                    break;

                default:
                    break;
            }
            return time;
        }

        /// <summary>
        /// Uses the same mode-to-field mapping as GetDataLoggerInterval, so the interval and unit
        /// returned for one mode belong together. For example, PERIODIC returns
        /// datalogger_unit_DataLogger, while an unmatched mode returns UNIT_TIME_MAX.
        /// </summary>
        public override UNIT_TIME_ENUM GetDataLoggerUnit()
        {
            UNIT_TIME_ENUM unit = UNIT_TIME_ENUM.UNIT_TIME_MAX;

            switch (this.instance.datalogger_mode)
            {
                case DATA_LOGGER_MODE_ENUM.DATA_LOGGER_UNI10389:
                    unit = this.instance.datalogger_unit_UNI10389;
                    break;

                case DATA_LOGGER_MODE_ENUM.DATA_LOGGER_BImSchV:
                    unit = this.instance.datalogger_unit_BImSchV;
                    break;

                case DATA_LOGGER_MODE_ENUM.DATA_LOGGER_DATALOGGER:
                case DATA_LOGGER_MODE_ENUM.DATA_LOGGER_PERIODIC:
                    unit = this.instance.datalogger_unit_DataLogger;
                    break;

                default:
                    break;
            }

            return unit;
        }

        /// <summary>
        /// Uses the same mode-to-field mapping for the sample count. Unmatched modes, including a
        /// default object's DATA_LOGGER_MODE_MAX, give 0, and the Cycles and Repeat counts are
        /// never chosen here.
        /// </summary>
        public override UInt16 GetDataLoggerSamples()
        {
            ushort value = 0x0000;

            switch (this.instance.datalogger_mode)
            {
                case DATA_LOGGER_MODE_ENUM.DATA_LOGGER_UNI10389:
                    value = this.instance.datalogger_sample_UNI10389;
                    break;

                case DATA_LOGGER_MODE_ENUM.DATA_LOGGER_BImSchV:
                    value = this.instance.datalogger_sample_BImSchV;
                    break;

                case DATA_LOGGER_MODE_ENUM.DATA_LOGGER_DATALOGGER:
                case DATA_LOGGER_MODE_ENUM.DATA_LOGGER_PERIODIC:
                    value = this.instance.datalogger_sample_DataLogger;
                    break;

                default:
                    break;
            }
            return value;
        }

        #endregion
    }
}
