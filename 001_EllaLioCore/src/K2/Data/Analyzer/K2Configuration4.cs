/*
 * Wraps one K2 CONFIGURATION_4 struct and presents its fields as the properties of Configuration4,
 * plus extra K2-only properties. The struct comes in from a byte array, passed either directly or
 * under the Raw entry of a SerializationInfo, or the parameterless constructor fills it with
 * marker values. It goes back out through ToRawByte, which Copy also uses to build a second
 * object. Nearly every property reads or writes one field directly; two give boolean views over
 * byte flags, and three copy arrays on set. The data logger getters at the end pick period, unit
 * and sample count from the field group that matches the stored mode.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.Serialization;
using EllaLio.Core.Data.Analyzer;
using K2DataStructs = EllaLio.Core.K2.Data.Analyzer.K2DataStructs;

namespace EllaLio.Core.K2.Data.Analyzer
{
    using static EllaLio.Core.Data.Analyzer.DataStructs;
    using MITEVEX.Lang;
    using MITEVEX.Lang.Core;

    /// <summary>
    /// Holds all of its state in the one struct below, so ToRawByte, Copy and the mode-based
    /// getters see exactly the fields that the property setters write.
    /// </summary>
    [Serializable]
    public class K2Configuration4 : Configuration4, ISerializable
    {
     

        /// <summary>
        /// The only state of the object. Every property, the raw-byte conversion and the data
        /// logger getters read or write this struct, and the two byte-based constructors replace it
        /// whole.
        /// </summary>
        private K2DataStructs.CONFIGURATION_4 instance;

        /// <summary>
        /// Builds a configuration without device data. Most scalar fields get the maximum of their
        /// type: byte 255, ushort 65535, and enums their ..._MAX member. A few fields get fixed
        /// working values instead, noted below.
        /// </summary>
        public K2Configuration4()
        {
            this.instance.version = byte.MaxValue;
            this.instance.combustible = this.instance.operator_ = this.instance.language_all = this.instance.brightness = this.instance.clock_24h = (byte)byte.MaxValue;
            this.instance.date_dmy = (byte)byte.MaxValue;
            this.instance.buzzer = this.instance.bluetooth_on = (byte)byte.MaxValue;
            this.instance.dilutor_mode = (byte)byte.MaxValue;
            this.instance.dilutor_thres = (ushort)ushort.MaxValue;
            this.instance.record = (ushort)ushort.MaxValue;
            this.instance.record_auto = (byte)byte.MaxValue;
            this.instance.autozero_mode = (byte)byte.MaxValue;
            // These four ushort fields, and the VCom protocol and tightness volume fields further
            // down, get 255 rather than 65535, so a comparison with ushort.MaxValue treats them as
            // different values.
            this.instance.autozero_time = this.instance.autozero_period = this.instance.autoclean_time = this.instance.altitude = (ushort)255;
            this.instance.altitude_unit = this.instance.RHair = (byte)byte.MaxValue;
            this.instance.NOx_ratio = (ushort)ushort.MaxValue;
            // Plow_negative gets a real member, P_PLUS, rather than a maximum marker.
            this.instance.Plow_negative = DraftInletPlowNegativeEnum.P_PLUS;
            this.instance.report_type = this.instance.report_number = this.instance.printer_type = this.instance.printer_model = (byte)byte.MaxValue;
            // DATA_LOGGER_MODE_MAX matches no case in GetDataLoggerInterval, GetDataLoggerUnit or
            // GetDataLoggerSamples. A new object therefore reports interval 0, unit UNIT_TIME_MAX
            // and 0 samples.
            this.instance.datalogger_mode = DATA_LOGGER_MODE_ENUM.DATA_LOGGER_MODE_MAX;
            this.instance.datalogger_period_DataLogger = this.instance.datalogger_period_UNI10389 = this.instance.datalogger_period_BImSchV = this.instance.datalogger_period_Cycles = (ushort)ushort.MaxValue;
            // The three free arrays are allocated here at 15, 14 and 15 elements, all zero. Their
            // property setters later replace them with arrays of whatever length the caller
            // passes.
            this.instance.datalogger_period_free = new ushort[15];
            this.instance.datalogger_sample_DataLogger = this.instance.datalogger_sample_UNI10389 = this.instance.datalogger_sample_BImSchV = this.instance.datalogger_number_Cycles = this.instance.datalogger_number_Repeat = (ushort)ushort.MaxValue;
            this.instance.datalogger_sample_free = new ushort[14];
            this.instance.datalogger_unit_DataLogger = this.instance.datalogger_unit_UNI10389 = this.instance.datalogger_unit_BImSchV = this.instance.datalogger_unit_Cycles = UNIT_TIME_ENUM.UNIT_TIME_MAX;
            this.instance.datalogger_unit_free = new byte[15];
            this.instance.datalogger_auto_memory = this.instance.datalogger_auto_print = (byte)byte.MaxValue;
            this.instance.vcom_slave_address = (byte)byte.MaxValue;
            this.instance.vcom_protocol_version = (ushort)255;
            this.instance.tightness_volume = (ushort)255;
            this.instance.tightness_auto_print = this.instance.tightness_type = this.instance.tightness_comb = this.instance.tightness_gas = (byte)byte.MaxValue;
            this.instance.tightness_stab_UNI11137 = this.instance.tightness_stab_UNI7129 = this.instance.tightness_stab_TRGI_100L = this.instance.tightness_stab_TRGI_100_200L = this.instance.tightness_stab_TRGI_200L = (byte)byte.MaxValue;
            this.instance.tightness_test_TRGI_100L = this.instance.tightness_test_TRGI_100_200L = this.instance.tightness_test_TRGI_200L = (byte)byte.MaxValue;
            this.instance.thermal_pwr_mode = this.instance.thermal_pwr_type = (byte)byte.MaxValue;
            // thermal_pwr_time starts at 120 rather than a marker, so ThermalPwrTime returns 120
            // on a new object.
            this.instance.thermal_pwr_time = 120;
            // From here on most fields start at zero.
            this.instance.datalogger_autozero_time = this.instance.datalogger_autoclean_time = (ushort)0;
            this.instance.peristaltic_work_time = (int)0;
            // Every part of the start DATE is 255, including yer. The whole DATE is assigned at
            // once, so DataloggerStart returns these six values until it is set.
            this.instance.datalogger_start = new DATE(){sec = (byte) byte.MaxValue, min = (byte) byte.MaxValue, hrs = (byte) byte.MaxValue, day = (byte) byte.MaxValue, mth = (byte) byte.MaxValue, yer = (byte) byte.MaxValue};
            this.instance.heatedProbe_T = 0;
            this.instance.peltier_on = this.instance.ndir = (byte)0;
            this.instance.heatedProbe_on = this.instance.heated_smoke = (byte)0;
            this.instance.flow_rate = this.instance.peristaltic_Toff = (ushort)0;
            this.instance.report_datetime = 0;
            // inputStandByAzEnable is the one field in this group that starts at 1, so
            // AutoZeroAfterStandBy reads 1 on a new object while InputStandByH2 reads 0.
            this.instance.inputStandByAzEnable = 1;
            this.instance.inputStandBy = 0;
            // Fields not assigned in this constructor, such as the Modbus block, the gas line
            // switch and the autozero flags, keep whatever value the struct field held when the
            // object was created.
            this.instance.free_4 = new byte[41];
        }

        /// <summary>
        /// Parses a byte image into the struct through the generic FromRawByte helper. No field is
        /// adjusted afterwards, so the properties return whatever the bytes carry, including any
        /// maximum markers.
        /// </summary>
        public K2Configuration4(byte[] rawData)
        {
            this.instance = this.FromRawByte<K2DataStructs.CONFIGURATION_4>(rawData);
        }

        /// <summary>
        /// Deserialization constructor. It expects the SerializationInfo entry named Raw to hold a
        /// byte[] and rebuilds the struct from it, just as the byte-array constructor does. A
        /// missing entry makes GetValue throw, and a value of another type fails the cast.
        /// </summary>
        public K2Configuration4(SerializationInfo info, StreamingContext ctxt)
        {
            byte[] data = (byte[])info.GetValue("Raw", typeof(byte[]));
            instance = FromRawByte<K2DataStructs.CONFIGURATION_4>(data);

        }
        
        #region Cont4
        /// <summary>
        /// Version and every plain property below read or write one struct field directly, with no
        /// range or marker check. Setting 255 or 65535 therefore stores the same value a new object
        /// starts with.
        /// </summary>
        public override byte Version
        {
            get => instance.version;
            set => instance.version = value;
        }

        public override byte Combustible
        {
            get => instance.combustible;
            set => instance.combustible = value;
        }

        public override byte Operator
        {
            get => instance.operator_;
            set => instance.operator_ = value;
        }

        public override byte Language
        {
            get => instance.language_all;
            set => instance.language_all = value;
        }

        public override byte Brightness
        {
            get => instance.brightness;
            set => instance.brightness = value;
        }

        public override byte Clock24h
        {
            get => instance.clock_24h;
            set => instance.clock_24h = value;
        }

        public override byte DateDmy
        {
            get => instance.date_dmy;
            set => instance.date_dmy = value;
        }

        public override byte BuzzerCfg
        {
            get => instance.buzzer;
            set => instance.buzzer = value;
        }

        public override byte BluetoothOn
        {
            get => instance.bluetooth_on;
            set => instance.bluetooth_on = value;
        }

        public override byte DilutorMode
        {
            get => instance.dilutor_mode;
            set => instance.dilutor_mode = value;
        }

        public override ushort DilutorThres
        {
            get => instance.dilutor_thres;
            set => instance.dilutor_thres = value;
        }

        public override ushort Record
        {
            get => instance.record;
            set => instance.record = value;
        }

        public override byte RecordAuto
        {
            get => instance.record_auto;
            set => instance.record_auto = value;
        }

        public override byte AutozeroMode
        {
            get => instance.autozero_mode;
            set => instance.autozero_mode = value;
        }

        public override ushort AutozeroTimeSec
        {
            get => instance.autozero_time;
            set => instance.autozero_time = value;
        }

        public override ushort AutozeroPeriod
        {
            get => instance.autozero_period;
            set => instance.autozero_period = value;
        }

        public override ushort AutocleanTime
        {
            get => instance.autoclean_time;
            set => instance.autoclean_time = value;
        }

        public override ushort Altitude
        {
            get => instance.altitude;
            set => instance.altitude = value;
        }

        public override byte AltitudeUnit
        {
            get => instance.altitude_unit;
            set => instance.altitude_unit = value;
        }

        public override byte RHAir
        {
            get => instance.RHair;
            set => instance.RHair = value;
        }

        public override ushort NOxRatio
        {
            get => instance.NOx_ratio;
            set => instance.NOx_ratio = value;
        }

        public override DraftInletPlowNegativeEnum PlowNegative
        {
            get => instance.Plow_negative;
            set => instance.Plow_negative = value;
        }

        public override byte ReportType
        {
            get => instance.report_type;
            set => instance.report_type = value;
        }

        public override byte ReportNumber
        {
            get => instance.report_number;
            set => instance.report_number = value;
        }

        public override byte PrinterType
        {
            get => instance.printer_type;
            set => instance.printer_type = value;
        }

        public override byte PrinterModel
        {
            get => instance.printer_model;
            set => instance.printer_model = value;
        }

        public override DATA_LOGGER_MODE_ENUM DataloggerMode
        {
            get => instance.datalogger_mode;
            set => instance.datalogger_mode = value;
        }

        public override ushort DataloggerPeriodDataLogger
        {
            get => instance.datalogger_period_DataLogger;
            set => instance.datalogger_period_DataLogger = value;
        }

        public override ushort DataloggerPeriodUNI10389
        {
            get => instance.datalogger_period_UNI10389;
            set => instance.datalogger_period_UNI10389 = value;
        }

        public override ushort DataloggerPeriodBImSchV
        {
            get => instance.datalogger_period_BImSchV;
            set => instance.datalogger_period_BImSchV = value;
        }

        /// <summary>
        /// DataloggerPeriodCycles is not an override of Configuration4, like the other Cycles and
        /// Repeat properties and most of the later K2 properties, so callers reach it through a
        /// K2Configuration4 reference. None of the data logger getters at the end of the class
        /// reads the Cycles fields.
        /// </summary>
        public ushort DataloggerPeriodCycles
        {
            get => instance.datalogger_period_Cycles;
            set => instance.datalogger_period_Cycles = value;
        }

        /// <summary>
        /// The getter returns the stored array itself, so changing its elements changes this
        /// configuration. The setter instead copies the input into a new array of the input's size:
        /// a 3-element input leaves a 3-element field in place of the 15 set by the default
        /// constructor.
        /// </summary>
        public override ushort[] DataloggerPeriodFree
        {
            get => instance.datalogger_period_free;
            set
            {
                // A null value is ignored and the previous array stays, so this setter cannot
                // clear the field.
                if (value != null)
                {
                    var v = value;
                    // Count() is the LINQ extension on the array and gives the same number as
                    // Length.
                    instance.datalogger_period_free = new ushort[v.Count()];
                    Array.Copy(v, instance.datalogger_period_free, v.Count());
                }
            }
        }

        public override ushort DataloggerSampleDataLogger
        {
            get => instance.datalogger_sample_DataLogger;
            set => instance.datalogger_sample_DataLogger = value;
        }

        public override ushort DataloggerSampleUNI10389
        {
            get => instance.datalogger_sample_UNI10389;
            set => instance.datalogger_sample_UNI10389 = value;
        }

        public override ushort DataloggerSampleBImSchV
        {
            get => instance.datalogger_sample_BImSchV;
            set => instance.datalogger_sample_BImSchV = value;
        }

        public ushort DataloggerNumberCycles
        {
            get => instance.datalogger_number_Cycles;
            set => instance.datalogger_number_Cycles = value;
        }

        public ushort DataloggerNumberRepeat
        {
            get => instance.datalogger_number_Repeat;
            set => instance.datalogger_number_Repeat = value;
        }

        /// <summary>
        /// Follows the same copy-on-set rule as DataloggerPeriodFree. Null is ignored; otherwise
        /// the field becomes a fresh array the length of the input, where a new object holds 14
        /// elements.
        /// </summary>
        public override ushort[] DataloggerSampleFree
        {
            get => instance.datalogger_sample_free;
            set
            {
                if (value != null)
                {
                    var v = value;
                    instance.datalogger_sample_free = new ushort[v.Count()];
                    Array.Copy(v, instance.datalogger_sample_free, v.Count());
                }
            }
        }

        public override UNIT_TIME_ENUM DataloggerUnitDataLogger
        {
            get => instance.datalogger_unit_DataLogger;
            set => instance.datalogger_unit_DataLogger = value;
        }

        public override UNIT_TIME_ENUM DataloggerUnitUNI10389
        {
            get => instance.datalogger_unit_UNI10389;
            set => instance.datalogger_unit_UNI10389 = value;
        }

        public override UNIT_TIME_ENUM DataloggerUnitBImSchV
        {
            get => instance.datalogger_unit_BImSchV;
            set => instance.datalogger_unit_BImSchV = value;
        }

        public UNIT_TIME_ENUM DataloggerUnitCycles
        {
            get => instance.datalogger_unit_Cycles;
            set => instance.datalogger_unit_Cycles = value;
        }

        /// <summary>
        /// Byte version of the same copy-on-set rule. The getter returns the live array, and a new
        /// object holds 15 elements.
        /// </summary>
        public override byte[] DataloggerUnitFree
        {
            get => instance.datalogger_unit_free;
            set
            {
                if (value != null)
                {
                    var v = value;
                    instance.datalogger_unit_free = new byte[v.Count()];
                    Array.Copy(v, instance.datalogger_unit_free, v.Count());
                }
            }
        }

        public override byte DataloggerAutoMemory
        {
            get => instance.datalogger_auto_memory;
            set => instance.datalogger_auto_memory = value;
        }

        public override byte DataloggerAutoPrint
        {
            get => instance.datalogger_auto_print;
            set => instance.datalogger_auto_print = value;
        }

        public override byte VComSlaveAddress
        {
            get => instance.vcom_slave_address;
            set => instance.vcom_slave_address = value;
        }

        /// <summary>
        /// ComProtocolVersion stores into vcom_protocol_version, which a new object holds at 255.
        /// </summary>
        public override ushort ComProtocolVersion
        {
            get => instance.vcom_protocol_version;
            set => instance.vcom_protocol_version = value;
        }

        public override ushort TightnessVolume
        {
            get => instance.tightness_volume;
            set => instance.tightness_volume = value;
        }

        public override byte TightnessAutoPrint
        {
            get => instance.tightness_auto_print;
            set => instance.tightness_auto_print = value;
        }

        public override byte TightnessType
        {
            get => instance.tightness_type;
            set => instance.tightness_type = value;
        }

        public override byte TightnessComb
        {
            get => instance.tightness_comb;
            set => instance.tightness_comb = value;
        }

        public override byte TightnessGas
        {
            get => instance.tightness_gas;
            set => instance.tightness_gas = value;
        }

        public override byte TightnessStabUNI11137
        {
            get => instance.tightness_stab_UNI11137;
            set => instance.tightness_stab_UNI11137 = value;
        }

        public override byte TightnessStabUNI7129
        {
            get => instance.tightness_stab_UNI7129;
            set => instance.tightness_stab_UNI7129 = value;
        }

        public override byte TightnessStabTRGI100L
        {
            get => instance.tightness_stab_TRGI_100L;
            set => instance.tightness_stab_TRGI_100L = value;
        }

        public override byte TightnessStabTRGI100200L
        {
            get => instance.tightness_stab_TRGI_100_200L;
            set => instance.tightness_stab_TRGI_100_200L = value;
        }

        public override byte TightnessStabTRGI200L
        {
            get => instance.tightness_stab_TRGI_200L;
            set => instance.tightness_stab_TRGI_200L = value;
        }

        public override byte TightnessTestTRGI100L
        {
            get => instance.tightness_test_TRGI_100L;
            set => instance.tightness_test_TRGI_100L = value;
        }

        public override byte TightnessTestTRGI100200L
        {
            get => instance.tightness_test_TRGI_100_200L;
            set => instance.tightness_test_TRGI_100_200L = value;
        }

        public override byte TightnessTestTRGI200L
        {
            get => instance.tightness_test_TRGI_200L;
            set => instance.tightness_test_TRGI_200L = value;
        }

        public override byte ThermalPwrMode
        {
            get => instance.thermal_pwr_mode;
            set => instance.thermal_pwr_mode = value;
        }

        public override byte ThermalPwrType
        {
            get => instance.thermal_pwr_type;
            set => instance.thermal_pwr_type = value;
        }

        public override ushort ThermalPwrTime
        {
            get => instance.thermal_pwr_time;
            set => instance.thermal_pwr_time = value;
        }

        public ushort DataloggerAutozeroTime
        {
            get => instance.datalogger_autozero_time;
            set => instance.datalogger_autozero_time = value;
        }

        public ushort DataloggerAutocleanTime
        {
            get => instance.datalogger_autoclean_time;
            set => instance.datalogger_autoclean_time = value;
        }

        public int PeristalticWorkTime
        {
            get => instance.peristaltic_work_time;
            set => instance.peristaltic_work_time = value;
        }

        /// <summary>
        /// Reads and writes the whole DATE at once. A new object holds 255 in each of its six
        /// parts.
        /// </summary>
        public DATE DataloggerStart
        {
            get => instance.datalogger_start;
            set => instance.datalogger_start = value;
        }

        public ushort HeatedProbeT
        {
            get => instance.heatedProbe_T;
            set => instance.heatedProbe_T = value;
        }

        public byte PeltierOn
        {
            get => instance.peltier_on;
            set => instance.peltier_on = value;
        }

        /// <summary>
        /// AutoZeroAfterStandBy and InputStandByH2 map to inputStandByAzEnable and inputStandBy.
        /// The names differ, so match them to the raw layout by field name.
        /// </summary>
        public byte AutoZeroAfterStandBy
        {
            get => instance.inputStandByAzEnable;
            set => instance.inputStandByAzEnable = value;
        }

        public byte InputStandByH2
        {
            get => instance.inputStandBy;
            set => instance.inputStandBy = value;
        }

        public byte AlarmsDuringStandBy
        {
            get => instance.InputStandByAlarm;
            set => instance.InputStandByAlarm = value;
        }

        /// <summary>
        /// Inverted flag: true means disableAutozeroAtStartup is 0. Setting true writes 0 and
        /// setting false writes 1. Any stored non-zero value, such as 2 or 255, reads as false.
        /// </summary>
        public bool AutozeroAtStartup
        {
            get => instance.disableAutozeroAtStartup == 0;
            set => instance.disableAutozeroAtStartup = (byte) (!value ? 1 : 0);
        }

        public byte AutozeroInstant
        {
            get => instance.AutozeroAtStartupInstant;
            set => instance.AutozeroAtStartupInstant = value;
        }

        public byte NDIR
        {
            get => instance.ndir;
            set => instance.ndir = value;
        }

        public byte HeatedSmoke
        {
            get => instance.heated_smoke;
            set => instance.heated_smoke = value;
        }

        public byte HeatedProbeOn
        {
            get => instance.heatedProbe_on;
            set => instance.heatedProbe_on = value;
        }

        public ushort FlowRate
        {
            get => instance.flow_rate;
            set => instance.flow_rate = value;
        }

        public ushort PeristalticToff
        {
            get => instance.peristaltic_Toff;
            set => instance.peristaltic_Toff = value;
        }

        public override byte ReportDateTime
        {
            get => instance.report_datetime;
            set => instance.report_datetime = value;
        }

        public byte DilutionPumpForO2Autozero
        {
            get => instance.dilutionO2;
            set => instance.dilutionO2 = value;
        }

        /// <summary>
        /// GasLineSwitchMode takes GAS_LINE_ENUM values, the same type whose members SwitchProbes
        /// pairs with display text.
        /// </summary>
        public GAS_LINE_ENUM GasLineSwitchMode
        {
            get => instance.gasLineSwitch_mode;
            set => instance.gasLineSwitch_mode = value;
        }

        public ushort GasLineSwitchTimeMin
        {
            get => instance.gasLineSwitch_time;
            set => instance.gasLineSwitch_time = value;
        }

        /// <summary>
        /// Only a stored 1 reads as true, so a raw 2 or 255 reads false. The setter writes only 1
        /// or 0, so reading right after a write returns the value just set.
        /// </summary>
        public bool AutozeroAuto
        {
            get => instance.azAuto_on == 1;
            set => instance.azAuto_on = (byte) (value ? 1 : 0);
        }

        public ushort AutozeroAutoCycleMin
        {
            get => instance.azAuto_time;
            set => instance.azAuto_time = value;
        }

        /// <summary>
        /// The four Modbus properties read and write members of the nested modbus_cfg. The
        /// assignment goes through fields only, so it changes the stored struct rather than a
        /// temporary copy.
        /// </summary>
        public MODBUS_BAUD_ENUM ModbusSpeed
        {
            get => instance.modbus_cfg.ModbusBaudRate;
            set => instance.modbus_cfg.ModbusBaudRate = value;
        }

        public byte ModbusAddress
        {
            get => instance.modbus_cfg.ModbusAddr;
            set => instance.modbus_cfg.ModbusAddr = value;
        }

        public ushort ModbusDelay
        {
            get => instance.modbus_cfg.ModbusResponseDelay;
            set => instance.modbus_cfg.ModbusResponseDelay = value;
        }

        public MODBUS_PARITY_ENUM ModbusParity
        {
            get => instance.modbus_cfg.Parity;
            set => instance.modbus_cfg.Parity = value;
        }

       
        #endregion

        /// <summary>
        /// Produces the byte image of the current struct through the generic ToRawByte helper. This
        /// is the form that the byte-array constructor and the Raw serialization entry read back.
        /// </summary>
        public override byte[] ToRawByte()
        {
            return ToRawByte<K2DataStructs.CONFIGURATION_4>(instance);
        }

        /// <summary>
        /// Round-trips through ToRawByte and the byte-array constructor. The copy is rebuilt from
        /// bytes alone, so it does not share the free arrays that this object's getters hand out.
        /// </summary>
        public override Configuration4 Copy()
        {
            return new K2Configuration4(ToRawByte());
        }

        /// <summary>
        /// Picks the period field that belongs to the current mode: UNI10389 and BImSchV each have
        /// their own, while DATALOGGER and PERIODIC share datalogger_period_DataLogger. Any other
        /// mode returns 0. For example, mode PERIODIC with datalogger_period_DataLogger at 30
        /// returns 30, while the same field under DATA_LOGGER_MODE_MAX returns 0.
        /// </summary>
        public override ushort GetDataLoggerInterval()
        {
            ushort result = 0;

            switch (this.instance.datalogger_mode)
            {
                case DATA_LOGGER_MODE_ENUM.DATA_LOGGER_UNI10389:
                    result = this.instance.datalogger_period_UNI10389;
                    break;
                case DATA_LOGGER_MODE_ENUM.DATA_LOGGER_BImSchV:
                    result = this.instance.datalogger_period_BImSchV;
                    break;
                case DATA_LOGGER_MODE_ENUM.DATA_LOGGER_DATALOGGER:
                case DATA_LOGGER_MODE_ENUM.DATA_LOGGER_PERIODIC:
                    result = this.instance.datalogger_period_DataLogger;
                    break;
            }

            return result;
        }

        /// <summary>
        /// Uses the same mode-to-field mapping as GetDataLoggerInterval, here for the time unit.
        /// Modes outside the four cases return UNIT_TIME_MAX, the same marker the default
        /// constructor stores.
        /// </summary>
        public override UNIT_TIME_ENUM GetDataLoggerUnit()
        {
            UNIT_TIME_ENUM result = UNIT_TIME_ENUM.UNIT_TIME_MAX;

            switch (this.instance.datalogger_mode)
            {
                case DATA_LOGGER_MODE_ENUM.DATA_LOGGER_UNI10389:
                    result = this.instance.datalogger_unit_UNI10389;
                    break;
                case DATA_LOGGER_MODE_ENUM.DATA_LOGGER_BImSchV:
                    result = this.instance.datalogger_unit_BImSchV;
                    break;
                case DATA_LOGGER_MODE_ENUM.DATA_LOGGER_DATALOGGER:
                case DATA_LOGGER_MODE_ENUM.DATA_LOGGER_PERIODIC:
                    result = this.instance.datalogger_unit_DataLogger;
                    break;
            }

            return result;
        }

        /// <summary>
        /// Uses the same mapping again for the sample count, returning 0 for other modes. As long
        /// as the mode does not change between calls, the three getters describe one group of
        /// fields.
        /// </summary>
        public override ushort GetDataLoggerSamples()
        {
            ushort result = 0;

            switch (this.instance.datalogger_mode)
            {
                case DATA_LOGGER_MODE_ENUM.DATA_LOGGER_UNI10389:
                    result = this.instance.datalogger_sample_UNI10389;
                    break;
                case DATA_LOGGER_MODE_ENUM.DATA_LOGGER_BImSchV:
                    result = this.instance.datalogger_sample_BImSchV;
                    break;
                case DATA_LOGGER_MODE_ENUM.DATA_LOGGER_DATALOGGER:
                case DATA_LOGGER_MODE_ENUM.DATA_LOGGER_PERIODIC:
                    result = this.instance.datalogger_sample_DataLogger;
                    break;
            }

            return result;
        }
        /// <summary>
        /// Builds a new list on each call that pairs each gas line mode with its display text, in
        /// order from MODE_NONE through probes 1 to 4. MODE_NONE, MODE_PROBE_3 and MODE_PROBE_4
        /// take text from LanguageManager looked up by number; probes 1 and 2 use the fixed labels
        /// L1 and L2.
        /// </summary>
        public static List<EnumTrans<GAS_LINE_ENUM>> SwitchProbes()
    {
        return new List<EnumTrans<GAS_LINE_ENUM>>
        {
            new EnumTrans<GAS_LINE_ENUM> { Enum = GAS_LINE_ENUM.MODE_NONE, Trans = LanguageManager.Instance[617, false] },
            new EnumTrans<GAS_LINE_ENUM> { Enum = GAS_LINE_ENUM.MODE_PROBE_1 , Trans = "L1" },
            new EnumTrans<GAS_LINE_ENUM> { Enum = GAS_LINE_ENUM.MODE_PROBE_2 , Trans = "L2" },
            new EnumTrans<GAS_LINE_ENUM> { Enum = GAS_LINE_ENUM.MODE_PROBE_3 , Trans = LanguageManager.Instance[3269, false] },
            new EnumTrans<GAS_LINE_ENUM> { Enum = GAS_LINE_ENUM.MODE_PROBE_4 , Trans = LanguageManager.Instance[3254, false] }
        };
    }
    }
}
