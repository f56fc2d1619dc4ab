/*
 * Defines the K2 analyzer's binary record layouts as sequential marshaling structs nested inside a
 * DataStructs subclass, along with size and range constants and a small label lookup for gas-line
 * modes. Most structs use Pack = 1, so their fields map byte for byte onto a packed memory image.
 * Fixed-length arrays are declared with ByValArray and a SizeConst taken from the constants at the
 * top. Larger structs embed smaller ones inline: DATA_OUTPUT and SAMPLE hold ANALYSIS and
 * MASS_FLOW_K2, and ANALYSIS holds HEATED_PROBE, so changing an inner layout moves every later
 * offset of the outer one. Translate searches the list that InputModesLangs builds to turn a
 * GAS_LINE_ENUM into display text.
 */
using EllaLio.Core.Data.Analyzer;
using MITEVEX.Lang;
using MITEVEX.Lang.Core;
using MITEVEX.Utility.Core;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace EllaLio.Core.K2.Data.Analyzer
{
    /// <summary>
    /// Adds only nested types, constants and static helpers, with no instance fields. Base-class
    /// types such as DATE and M64RAW are reached through the DataStructs qualifier and reused as
    /// building blocks by the K2 structs.
    /// </summary>
    public class K2DataStructs : DataStructs
    {
        #region K2 Constant Defs

        // DataStructs ONLY
        public const int STRUCT_CONFIGURATION_0_FREE_LENGTH = 36;
        /// <summary>
        /// CONFIGURATION_0 and CONFIGURATION_2 use equal spare-tail lengths. Together with their
        /// identical field types, this keeps the two layouts the same size and shape.
        /// </summary>
        public const int STRUCT_CONFIGURATION_2_FREE_LENGTH = 36;
        /// <summary>
        /// These three lengths size the spare tails of the period, sample and unit blocks in
        /// CONFIGURATION_4. With 4, 5 and 4 named entries they give 19 ushorts (38 bytes) of
        /// periods, 19 ushorts (38 bytes) of samples, and 4 enums plus 15 bytes of units. Changing
        /// any of them moves every CONFIGURATION_4 field that follows its block.
        /// </summary>
        public const int STRUCT_CONFIGURATION_4_DATALOG_PERIOD_LENGTH = 15;
        public const int STRUCT_CONFIGURATION_4_DATALOG_SAMPLE_LENGTH = 14;
        public const int STRUCT_CONFIGURATION_4_DATALOG_UNIT_LENGTH = 15;
        public const int STRUCT_CONFIGURATION_4_FREE_LENGTH = 41;
        /// <summary>
        /// Sets the length of both gas arrays at the head of CONFIGURATION_5. Sixteen is also the
        /// total of ANALYSIS's 12 gas slots plus its 4 spare gas slots.
        /// </summary>
        public const int STRUCT_CONFIGURATION_5_SENS_GAS_SIZE = 16;
        public const int STRUCT_CONFIGURATION_5_REFO2_FREE_LENGTH = 22;
        public const int STRUCT_CONFIGURATION_5_UNIT_GAS_FREE_LENGTH = 22;
        public const int STRUCT_CONFIGURATION_5_UNIT_FREE_LENGTH = 13;
        public const int STRUCT_CONFIGURATION_5_FREE_LENGTH = 137;
        public const int STRUCT_CONFIGURATION_6_ANALYSIS_LIST_LENGTH = 64;
        public const int STRUCT_CONFIGURATION_6_REPORT_LIST_LENGTH = 64;
        public const int STRUCT_CONFIGURATION_6_PRINTER = 32;
        public const int STRUCT_CONFIGURATION_6_FREE_LENGTH = 3;
        public const int STRUCT_CONFIGURATION_6_BT_MAC_LENGTH = 6;
        /// <summary>
        /// Shared by CALIBRATION, which uses it for two banks of four 4 mA and four 20 mA floats,
        /// and by CONFIGURATION_6, which uses it for two banks of list, selection, minimum and
        /// maximum arrays. Editing it resizes and shifts fields in both structs at once.
        /// </summary>
        public const int STRUCT_CONFIGURATION_6_OUT_4_20mA_MAX = 4;
        /// <summary>
        /// Serves as the explicit Size of CALIBRATION. The fields there add up to exactly 256
        /// bytes, so the attribute pads nothing at present. If the fields grow past this total, the
        /// struct becomes larger than this value.
        /// </summary>
        public const int STRUCT_CALIBRATION_LENGTH = 256;
        public const int STRUCT_CALIBRATION_FREE_LENGTH = 128;
        public const int STRUCT_CALIBRATION_PDI_LENGTH = 7;
        /// <summary>
        /// STRUCT_MASSFLOW_K2_SIZE, STRUCT_ANALYSIS_LENGTH, STRUCT_CALCULATION_LENGTH and
        /// STRUCT_DATA_OUTPUT_LENGTH are plain numbers. Nothing in these structs derives them from
        /// the fields, so they do not change when a layout changes.
        /// </summary>
        public const int STRUCT_MASSFLOW_K2_SIZE = 386;
        public const int STRUCT_HEATED_PROBE_LENGTH = 48;
        /// <summary>
        /// Has the same value as the literal 14 used for HEATED_PROBE.free. That field is not
        /// declared with this constant, so changing the constant alone leaves the struct's layout
        /// as it is.
        /// </summary>
        public const int STRUCT_HEATED_PROBE_FREE_LEN = 14;
        public const int STRUCT_ANALYSIS_LENGTH = 596;
        /// <summary>
        /// ANALYSIS splits its gas readings into 12 used slots plus 4 spare ones, for 16 M64RAW
        /// values in a row.
        /// </summary>
        public const int STRUCT_ANALYSIS_GAS_LEN = 12;
        public const int STRUCT_ANALYSIS_GAS_FREE_LEN = 4;
        public const int STRUCT_ANALYSIS_MEAS_FREE_LEN = 6;
        public const int STRUCT_SAMPLE_FREE_LEN = 2;
        public const int STRUCT_SAMPLE_FREE_1_LEN = 26;
        public const int STRUCT_CALCULATION_LENGTH = 1024;
        public const int STRUCT_CALCULATION_FREE_LEN = 2;
        public const int STRUCT_CALCULATION_GAS_0_LENGTH = 12;
        public const int STRUCT_CALCULATION_GAS_0_FREE_LENGTH = 4;
        public const int STRUCT_CALCULATION_GAS_O2_LENGTH = 12;
        public const int STRUCT_CALCULATION_GAS_O2_FREE_LENGTH = 4;
        /// <summary>
        /// Trailing spare bytes of CALCULATION. If a field is added before calc_free, shrinking
        /// this count by that field's size keeps both the overall size and the position of
        /// everything after it unchanged.
        /// </summary>
        public const int STRUCT_CALCULATION_CALC_FREE_LEN = 308;
        public const int STRUCT_RECORD_DATALOGGER_PERIOD_FREE = 15;
        public const int STRUCT_RECORD_DATALOGGER_SAMPLE_FREE = 14;
        public const int STRUCT_RECORD_FREE_1_LEN = 141;
        /// <summary>
        /// Declared for the DATA_OUTPUT record, which is the concatenation of its header and the
        /// nested PLANT, ANALYSIS, COMBUSTIBLE, CALCULATION, ANALYSIS_AVG_RANGE, DATA_LOGGER_SAMPLE
        /// and MASS_FLOW_K2 layouts.
        /// </summary>
        public const int STRUCT_DATA_OUTPUT_LENGTH = 3042;

        /// <summary>
        /// Bounds for the logging period in each time unit: seconds and minutes run from 1 to 1000,
        /// hours from 1 to 100. The ushort period fields in CONFIGURATION_4 do not enforce these
        /// limits themselves.
        /// </summary>
        public const ushort DATA_LOGGER_PERIOD_s_MIN = 1;
        public const ushort DATA_LOGGER_PERIOD_s_MAX = 1000;
        public const ushort DATA_LOGGER_PERIOD_min_MIN = 1;
        public const ushort DATA_LOGGER_PERIOD_min_MAX = 1000;
        public const ushort DATA_LOGGER_PERIOD_h_MIN = 1;
        public const ushort DATA_LOGGER_PERIOD_h_MAX = 100;
        /// <summary>
        /// Bounds for the sample count. 16000 fits well within the ushort range of the sample
        /// fields.
        /// </summary>
        public const ushort SAMPLE_MIN = 1;
        public const ushort SAMPLE_MAX = 16000;
        /// <summary>
        /// 32768 is 2 to the 15th. It fits in a ushort, whose largest value is 65535, but would not
        /// fit in a signed short.
        /// </summary>
        public const ushort DLOG_PERIODIC_SAMPLE_MAX = 32768;
        /// <summary>
        /// Upper bound of the periodic repeat count, paired with DLOG_PERIODIC_REPEAT_MIN. Cycles
        /// have only a declared minimum of 1, while zero and clean both run from 1 to 10.
        /// </summary>
        public const ushort DLOG_PERIODIC_REPEAT_MAX = 0x270F;
        public const ushort DLOG_PERIODIC_REPEAT_MIN = 1;
        public const ushort DLOG_PERIODIC_CYCLE_MIN = 1;
        public const ushort DLOG_PERIODIC_ZERO_MIN = 1;
        public const ushort DLOG_PERIODIC_ZERO_MAX = 10;
        public const ushort DLOG_PERIODIC_CLEAN_MIN = 1;
        public const ushort DLOG_PERIODIC_CLEAN_MAX = 10;
        // DataStructs ONLY End
        #endregion K2 Constant Defs

        #region AS08 K2 Structs
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct MASS_FLOW_K2 : MASS_FLOW
        {
            /* date */
            public DataStructs.DATE _date;

            /* results */
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 12)]
            public DataStructs.M64RAW[] _result;

            /// <summary>
            /// _result, _resultVol and _gas_conc each hold 12 M64RAW values, and _gas_dens holds 12
            /// floats. A struct read with Marshal.PtrToStructure gets arrays of exactly that
            /// length, but one created with new or default starts with these arrays null, so they
            /// must be allocated before the struct is filled in code.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 12)]
            public DataStructs.M64RAW[] _resultVol;

            /* status */
            public float _Patm;
            /// <summary>
            /// Patm, Area, K_Pitot and perc_H2O are stored as plain floats. P_pitot, T_gas and
            /// Rho_gas use the M64RAW wrapper, so the two groups take different sizes in the packed
            /// image.
            /// </summary>
            public float _Area;
            public DataStructs.M64RAW _P_pitot;
            public DataStructs.M64RAW _T_gas;
            public DataStructs.M64RAW _Rho_gas;
            public float _K_Pitot;
            public float _perc_H2O;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 12)]
            public float[] _gas_dens;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 12)]
            public DataStructs.M64RAW[] _gas_conc;

            /// <summary>
            /// Last field of the packed layout. Anything added after it moves the start of whatever
            /// follows MASS_FLOW_K2 in DATA_OUTPUT.
            /// </summary>
            public float _velocity;

            #region MASS_FLOW_BASE IMPL

            /// <summary>
            /// These read-only properties satisfy MASS_FLOW by returning the backing fields.
            /// Reading through the interface boxes a copy of the struct, but copying a struct
            /// copies array references, not arrays, so editing an element of result or gas_dens
            /// through the interface also changes the arrays the original struct sees.
            /// </summary>
            public DataStructs.DATE date
            {
                get
                {
                    return _date;
                }
            }

            /// <summary>
            /// Returns the field's array object itself, not a copy, so callers share it with every
            /// copy of this struct.
            /// </summary>
            public DataStructs.M64RAW[] result
            {
                get
                {
                    return _result;
                }
            }

            public DataStructs.M64RAW[] resultVol
            {
                get
                {
                    return _resultVol;
                }
            }

            public float Patm
            {
                get
                {
                    return _Patm;
                }
            }

            public float Area
            {
                get
                {
                    return _Area;
                }
            }

            public DataStructs.M64RAW P_pitot
            {
                get
                {
                    return _P_pitot;
                }
            }

            public DataStructs.M64RAW T_gas
            {
                get
                {
                    return _T_gas;
                }
            }

            public DataStructs.M64RAW Rho_gas
            {
                get
                {
                    return _Rho_gas;
                }
            }
            public float K_Pitot
            {
                get
                {
                    return _K_Pitot;
                }
            }

            public float perc_H2O
            {
                get
                {
                    return _perc_H2O;
                }
            }

            /// <summary>
            /// Like the other array properties, this can return null when the struct was created in
            /// code and the array was never assigned.
            /// </summary>
            public float[] gas_dens
            {
                get
                {
                    return _gas_dens;
                }
            }

            public DataStructs.M64RAW[] gas_conc
            {
                get
                {
                    return _gas_conc;
                }
            }

            public float velocity
            {
                get
                {
                    return _velocity;
                }
            }

            #endregion // MASS_FLOW_BASE IMPL
        } // MASS_FLOW_K2

        /// <summary>
        /// Holds the Modbus serial settings. ModbusCfgReg packs four sub-fields into one byte: bit
        /// 0 is NumberBit, bit 1 is Mode, bits 2 and 3 are Parity, and bits 4 to 7 are Free. The
        /// struct is embedded inline in CONFIGURATION_4, so its size is part of that struct's
        /// offsets.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct MODBUS_CFG
        {
            /// <summary>
            /// Only this byte is read or written by the four properties below. The baud, address
            /// and delay fields are accessed directly.
            /// </summary>
            public byte ModbusCfgReg;
            public MODBUS_BAUD_ENUM ModbusBaudRate;
            public byte ModbusAddr;
            public ushort ModbusResponseDelay;

            public MODBUS_BIT_ENUM NumberBit
            {
                // Shifts the wanted bit down to position 0 and masks it. A register of 0x0D
                // therefore reads as NumberBit 1, Mode 0 and Parity 3.
                get { return (MODBUS_BIT_ENUM)((ModbusCfgReg >> 0) & 0b0001); }
                set
                {
                    // The ~ operator works on the value after it is promoted to int, giving the
                    // mask 0xFFFFFFFE. ANDing that with the register and casting back to byte
                    // keeps bits 1 to 7 and clears bit 0.
                    byte a = (byte)(ModbusCfgReg & ~((byte)0b0001 << 0));
                    // A value wider than the field is cut to fit, not rejected. An enum value of 3
                    // is stored as 1 here.
                    byte b = (byte)(((int)value & 0b0001) << 0);
                    ModbusCfgReg = (byte)(a | b);
                }
            }

            public MODBUS_MODE_ENUM Mode
            {
                // Reads bit 1 alone, so Mode can only come back as 0 or 1, whatever values
                // MODBUS_MODE_ENUM defines.
                get { return (MODBUS_MODE_ENUM)((ModbusCfgReg >> 1) & 0b0001); }
                set
                {
                    byte a = (byte)(ModbusCfgReg & ~((byte)0b0001 << 1));
                    byte b = (byte)((((int)value & 0b0001) << 1));
                    ModbusCfgReg = (byte)(a | b);
                }
            }

            public MODBUS_PARITY_ENUM Parity
            {
                // Reads two bits, so any value from 0 to 3 is cast to MODBUS_PARITY_ENUM, whether
                // or not the enum names it.
                get { return (MODBUS_PARITY_ENUM)((ModbusCfgReg >> 2) & 0b0011); }
                // Each setter clears its own bits, masks the new value to the field width and ORs
                // it back in, so neighbouring fields keep their bits. For example, with a register
                // of 0x0D, setting Parity to 1 gives a = 0x0D & ~0x0C = 0x01 and b = 0x04, so the
                // result is 0x05.
                set
                {
                    byte a = (byte)(ModbusCfgReg & ~((byte)0b0011 << 2));
                    byte b = (byte)(((int)value & 0b0011) << 2);
                    ModbusCfgReg = (byte)(a | b);
                }
            }

            /// <summary>
            /// Covers the upper four bits, which none of the other three properties touch. A write
            /// keeps only the low four bits of the value, so 0x1F is stored as 0xF.
            /// </summary>
            public byte Free
            {
                get { return (byte)((ModbusCfgReg >> 4) & 0b1111); }
                set
                {
                    byte a = (byte)(ModbusCfgReg & ~((byte)0b1111 << 4));
                    byte b = (byte)((int)(value & 0x0F) << 4);
                    ModbusCfgReg = (byte)(a | b);
                }
            }
        } // MODBUS_CFG

        /* record measurements */
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct ANALYSIS
        {
            /// <summary>
            /// With Pack = 1, each field starts right after the previous one. Reordering, resizing
            /// or inserting a field here moves every later offset, including those of ANALYSIS
            /// inside DATA_OUTPUT and inside SAMPLE.
            /// </summary>
            public ushort number;                   /* record number */
            public byte version;                    /* struct version */
            public DataStructs.DATE date;
            public DATA_LOGGER_MODE_ENUM mode;
            public byte analysisStatus;
            public byte free_0;
            /// <summary>
            /// gas and gas_free lie back to back as 16 M64RAW slots. Both arrays are sized by
            /// constants, so changing STRUCT_ANALYSIS_GAS_LEN also moves gas_free and everything
            /// after it.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = STRUCT_ANALYSIS_GAS_LEN)]
            public DataStructs.M64RAW[] gas;                      /* measures data logger */
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = STRUCT_ANALYSIS_GAS_FREE_LEN)]
            public DataStructs.M64RAW[] gas_free;                 /* measures data logger */
            /* temperature */
            public DataStructs.M64RAW Tair;
            public DataStructs.M64RAW Tflue;
            /* pressure */
            public DataStructs.M64RAW Pdraft;
            /* auxiliary */
            public DataStructs.M64RAW Taux;
            public DataStructs.M64RAW Tsen;
            public DataStructs.M64RAW flow_rate;
            public DataStructs.M64RAW Pgas;
            /* new 2.07 for special O2 cell tracking */
            public DataStructs.M64RAW gasCOAuto;                  /* 12-08-09 */
            /* Pitot tube differential pressure */
            public DataStructs.M64RAW Vpitot;
            /* Battery analog read */
            public DataStructs.M64RAW VbattDBG;
            /* Battery fuel cell cel3 */
            public DataStructs.M64RAW CbattDBG;
            /* Battery read */
            public DataStructs.M64RAW LbattDBG;
            /// <summary>
            /// The spare measurement block is sized by the literal 3, not by a constant.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
            public DataStructs.M64RAW[] meas_free;                /* measures data logger */
            /* physics values */
            public DataStructs.DRAFT draft;
            /// <summary>
            /// These physics blocks are base-class struct types embedded inline, so their sizes are
            /// fixed by their definitions in DataStructs.
            /// </summary>
            public DataStructs.SMOKE smoke;
            public DataStructs.AMBIENT_GAS ambient_gas;
            public DataStructs.TEMPERATURE temperature;
            public DataStructs.PRESSURE pressure;
            public DataStructs.IONIZATION ionization;
            public DataStructs.PITOT pitot;
            public DataStructs.TIGHTNESS tightness;
            public DataStructs.THERMAL_POWER thermal_power;
            /// <summary>
            /// The K2-specific HEATED_PROBE closes the record and is embedded inline, not
            /// referenced.
            /// </summary>
            public HEATED_PROBE heated_probe;
        };  // ANALYSIS

        /// <summary>
        /// The calculation block is packed and embedded inline in DATA_OUTPUT, after COMBUSTIBLE,
        /// so its field order fixes the offsets of every DATA_OUTPUT member that follows it.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct CALCULATION
        {
            public byte tag_id;         /* tag id */
            public byte version;        /* struct version */
            /// <summary>
            /// Two spare bytes follow tag_id and version, which places gasO2 at offset 4.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = STRUCT_CALCULATION_FREE_LEN)]
            public byte[] free;
            /* oxygen (O2) */
            public DataStructs.M64RAW gasO2;
            /* gas calcs (without O2) */
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = STRUCT_CALCULATION_GAS_0_LENGTH)]
            public DataStructs.M64RAW[] gas_ref0;                 /* measures data logger */
            /// <summary>
            /// Each reference block has 12 used slots plus 4 spare ones. gas_ref0 with
            /// gas_ref0_free and gas_refO2 with gas_refO2_free each form 16 consecutive M64RAW
            /// values.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = STRUCT_CALCULATION_GAS_0_FREE_LENGTH)]
            public DataStructs.M64RAW[] gas_ref0_free;            /* measures data logger */
            /* gas calcs (with O2) */
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = STRUCT_CALCULATION_GAS_O2_LENGTH)]
            public DataStructs.M64RAW[] gas_refO2;                /* measures data logger */
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = STRUCT_CALCULATION_GAS_O2_FREE_LENGTH)]
            public DataStructs.M64RAW[] gas_refO2_free;           /* measures data logger */
            /* gassosi */
            public DataStructs.M64RAW gasNOx;
            public DataStructs.M64RAW gasNOx_ref0;
            public DataStructs.M64RAW gasNOx_refO2;
            public DataStructs.M64RAW gasCO2;
            public DataStructs.M64RAW lambda;
            public DataStructs.M64RAW exc_air;
            public DataStructs.M64RAW dT;
            /* efficiency */
            public DataStructs.M64RAW Qs;
            public DataStructs.M64RAW Es;
            public DataStructs.M64RAW Patm;
            public DataStructs.M64RAW m_air;
            public DataStructs.M64RAW m_gas;
            public DataStructs.M64RAW x_air;
            public DataStructs.M64RAW x_gas;
            public DataStructs.M64RAW x_res;
            public DataStructs.M64RAW Tdew;
            public DataStructs.M64RAW rh_gas;
            public DataStructs.M64RAW q_lat;
            public DataStructs.M64RAW Qc;
            public DataStructs.M64RAW Ec;
            public DataStructs.M64RAW Et;
            public DataStructs.M64RAW Qs_HHV;
            public DataStructs.M64RAW Qt_HHV;
            public DataStructs.M64RAW Es_HHV;
            public DataStructs.M64RAW Ec_HHV;
            public DataStructs.M64RAW Et_HHV;
            public DataStructs.M64RAW Rho_gas;
            public DataStructs.M64RAW calc_free_0;
            /* auto O2 measure */
            public DataStructs.M64RAW gasCOAuto_ref0;
            public DataStructs.M64RAW gasCOAuto_refO2;
            public DataStructs.M64RAW PI;
            public DataStructs.M64RAW CarbonContent;
            /// <summary>
            /// mass_flow and volume_flow use the literal 12, which matches the 12-entry result
            /// arrays of MASS_FLOW_K2 but is not tied to them by a constant.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 12)]
            public DataStructs.M64RAW[] mass_flow;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 12)]
            public DataStructs.M64RAW[] volume_flow;
            /// <summary>
            /// Spare tail sized by STRUCT_CALCULATION_CALC_FREE_LEN. Editing fields above it
            /// without adjusting this count changes the size of CALCULATION and every offset after
            /// it in DATA_OUTPUT.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = STRUCT_CALCULATION_CALC_FREE_LEN)]
            public byte[] calc_free;
        };  // CALCULATION

        /* calibration device */
        [StructLayout(LayoutKind.Sequential, Size = STRUCT_CALIBRATION_LENGTH)]
        public struct CALIBRATION
        {
            /* version, status */
            public byte pattern;
            /// <summary>
            /// No Pack is given here, so fields use natural alignment. The 4-byte header of
            /// pattern, version and status places the first uint at offset 4 with no padding.
            /// </summary>
            public byte version;
            public ushort status;
            /* TC zeros */
            public uint TcHeadZero;
            public uint TcFlueZero;
            public uint TcAirExtZero;
            public uint DilutorPwmTon;
            public uint FlowRateSpan;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = STRUCT_CALIBRATION_PDI_LENGTH)]
            public uint[] PdiffInt;
            public uint FlowRateZero;
            /* AUX AO calibration */
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = STRUCT_CONFIGURATION_6_OUT_4_20mA_MAX)]
            public float[] CalOut_4mA;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = STRUCT_CONFIGURATION_6_OUT_4_20mA_MAX)]
            public float[] CalOut_20mA;
            public byte status_4mA;
            public byte status_20mA;
            /// <summary>
            /// status_4mA and status_20mA take offsets 88 and 89. These two bytes bring the offset
            /// from 90 to 92, so CalOut1_4mA starts on a 4-byte boundary. With default alignment
            /// the same gap would otherwise be padding.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            public byte[] free_for_align;
            /* AUX AO calibration */
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = STRUCT_CONFIGURATION_6_OUT_4_20mA_MAX)]
            public float[] CalOut1_4mA;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = STRUCT_CONFIGURATION_6_OUT_4_20mA_MAX)]
            public float[] CalOut1_20mA;
            public byte status1_4mA;
            public byte status1_20mA;
            /// <summary>
            /// status1_4mA and status1_20mA end at offset 126. These 128 spare bytes then reach
            /// offset 254.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = STRUCT_CALIBRATION_FREE_LENGTH)]
            public byte[] free_0;
            /// <summary>
            /// Occupies the last two bytes of the 256-byte image, at offsets 254 and 255.
            /// </summary>
            public ushort crc16;
        };  // CALIBRATION

        /* configuration device */
        [StructLayout(LayoutKind.Sequential, Pack = 1, Size = 256)]
        public struct CONFIGURATION_0
        {
            /* first fields constant for all config rev */
            public byte pattern;
            /// <summary>
            /// Size = 256 sets the smallest marshaled size. If the fields add up to less, the image
            /// is padded at the end to 256; if they add up to more, the larger size is used.
            /// </summary>
            public CONFIGURATION_TYPE type;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)]
            public byte[] password_calib_standard;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)]
            public byte[] password_calib_gas;
            /// <summary>
            /// The password, serial-number and model fields are raw byte arrays, so any text
            /// encoding and terminator handling happens outside these structs.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 9)]
            public byte[] sernum;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 49)]
            public byte[] model;
            /* unit pump, filter, valve, etc... */
            public ushort gas_position;
            public byte standard;
            public byte dilutor;
            public byte evalv_flue;
            public byte evalv_press;
            public byte bluetooth;
            public byte PlowInt;                /* 0 = int protection, 1 = presente,     2 = assente */
            public byte PlowExt;                /* 0 = est protection, 1 = presente,     2 = assente */
            public byte Iion;                   /* 0 = standard, 1 = none,  2 = autorange <20ppm, 3 = <200ppm */
            public byte std_type;               /* 0 = standard, 1 = only CO, 2 = CO/H2, 3 = O2/CO */
            public byte pitot;                  /* no pitot, available */
            public byte peltier;                /* no peltier, available */
            public byte ndir;                   /* no NDIR CO2 */
            public byte manufactured;           /* test validate from Staff */
            public byte pumpGasDisabled;        /* pump disabled */
            public byte pumpPeristalticDisabled;/* pump disabled */
            /// <summary>
            /// CONFIGURATION_2 repeats this struct field for field with the same types and a spare
            /// array of the same length. Only the names of the two SENSOR_CORRECTION fields and the
            /// spare array differ, so both map the same bytes the same way.
            /// </summary>
            public SENSOR_CORRECTION correction_coords0015;
            public SENSOR_CORRECTION correction_coords1631;
            public byte dilutor6x;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = STRUCT_CONFIGURATION_0_FREE_LENGTH)]
            public byte[] free_0;
        };  // CONFIGURATION_0

        /* configuration device */
        [StructLayout(LayoutKind.Sequential, Pack = 1, Size = 256)]
        public struct CONFIGURATION_2
        {
            /* first fields constant for all config rev */
            public byte pattern;
            public CONFIGURATION_TYPE type;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)]
            public byte[] password_calib_standard;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)]
            public byte[] password_calib_gas;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 9)]
            public byte[] sernum;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 49)]
            public byte[] model;
            /* unit pump, filter, valve, etc... */
            public ushort gas_position;
            public byte standard;
            public byte dilutor;
            public byte evalv_flue;
            public byte evalv_press;
            public byte bluetooth;
            public byte PlowInt;                /* 0 = int protection, 1 = presente,     2 = assente */
            public byte PlowExt;                /* 0 = est protection, 1 = presente,     2 = assente */
            public byte Iion;                   /* 0 = standard, 1 = none,  2 = autorange <20ppm, 3 = <200ppm */
            public byte std_type;               /* 0 = standard, 1 = only CO, 2 = CO/H2, 3 = O2/CO */
            public byte pitot;                  /* no pitot, available */
            public byte peltier;                /* no peltier, available */
            public byte ndir;                   /* no NDIR CO2 */
            public byte manufactured;           /* test validate from Staff */
            public byte pumpGasDisabled;        /* pump disabled */
            public byte pumpPeristalticDisabled;/* pump disabled */
            /// <summary>
            /// Named for HC and CO, but in the same position and of the same type as
            /// correction_coords0015 and correction_coords1631 in CONFIGURATION_0.
            /// </summary>
            public SENSOR_CORRECTION correction_coordsHC;
            public SENSOR_CORRECTION correction_coordsCO;
            public byte dilutor6x;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = STRUCT_CONFIGURATION_2_FREE_LENGTH)]
            public byte[] free_2;
        };  // CONFIGURATION_2

        /* configuration device */
        /* APRILE 2015 */
        [StructLayout(LayoutKind.Sequential, Pack = 1, Size = 256)]
        public struct CONFIGURATION_4
        {
            /// <summary>
            /// Unlike CONFIGURATION_0 and CONFIGURATION_2, this layout begins with version instead
            /// of pattern and type.
            /// </summary>
            public byte version;
            public byte combustible;            /* fuel type */
            public byte operator_;
            /* appearance */
            public byte language_all;           /* index */
            public byte brightness;
            public byte clock_24h;
            public byte date_dmy;
            public byte buzzer;
            public byte bluetooth_on;
            public byte dilutor_mode;           /* 0 auto, 1 auto flue, 2 off */
            /// <summary>
            /// With Pack = 1, this ushort follows the single bytes directly, with no alignment gap.
            /// </summary>
            public ushort dilutor_thres;        /* PPM */
            /* record */
            public ushort record;
            public byte record_auto;
            public byte autozero_mode;
            public ushort autozero_time;
            public ushort autozero_period;
            public ushort autoclean_time;
            /* altitude */
            public ushort altitude;
            public byte altitude_unit;
            /* measurement */
            public byte RHair;
            /* NO to NOx correction */
            public ushort NOx_ratio;
            /* Ipotesi 1 Plow negativo */
            public DraftInletPlowNegativeEnum Plow_negative;
            /* Report Type*/
            public byte report_type;
            /* Report Number*/
            public byte report_number;
            /* Printer */
            public byte printer_type;
            public byte printer_model;
            public DATA_LOGGER_MODE_ENUM datalogger_mode;

            /* Datalogger*/
            public ushort datalogger_period_DataLogger;                        /* period in seconds for data logger only*/
            public ushort datalogger_period_UNI10389;
            public ushort datalogger_period_BImSchV;
            public ushort datalogger_period_Cycles;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = STRUCT_CONFIGURATION_4_DATALOG_PERIOD_LENGTH)]
            public ushort[] datalogger_period_free;                   /* free fields */

            /// <summary>
            /// Sample block: five named ushorts plus 14 spare, the same 19-entry length as the
            /// period block.
            /// </summary>
            public ushort datalogger_sample_DataLogger;                       /* data logger num. sammple */
            public ushort datalogger_sample_UNI10389;                         /* UNI10389 num. sammple */
            public ushort datalogger_sample_BImSchV;                          /* BImSchV num. sammple */
            public ushort datalogger_number_Cycles;                   /* n. cycles BImSchV */
            public ushort datalogger_number_Repeat;                   /* n. repeats BImSchV */
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = STRUCT_CONFIGURATION_4_DATALOG_SAMPLE_LENGTH)]
            public ushort[] datalogger_sample_free;                   /* free fields */

            /// <summary>
            /// Unit block: four enums plus 15 spare bytes. Its byte size depends on the underlying
            /// type of UNIT_TIME_ENUM.
            /// </summary>
            public UNIT_TIME_ENUM datalogger_unit_DataLogger;                         /* data logger unit */
            public UNIT_TIME_ENUM datalogger_unit_UNI10389;                           /* UNI10389 unit */
            public UNIT_TIME_ENUM datalogger_unit_BImSchV;                            /* BImSchV unit */
            public UNIT_TIME_ENUM datalogger_unit_Cycles;                             /* Cycles unit */
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = STRUCT_CONFIGURATION_4_DATALOG_UNIT_LENGTH)]
            public byte[] datalogger_unit_free;                               /* free fields */
            /* Datalogger 2017*/
            public byte datalogger_auto_memory;
            public byte datalogger_auto_print;
            public byte vcom_slave_address;                               /* v.com slave address */
            public ushort vcom_protocol_version;                              /* v.com protocol version */
            /* Tightness*/
            public ushort tightness_volume;                                   /* Plant volume */
            public byte tightness_auto_print;                                     /* autoprint */
            public byte tightness_type;                                 /* test type 0 = ANR GIG inv, 1 = ANR extend, 2 = ANR persist, 3 = ANR dir */
            public byte tightness_comb;                              /* fuel type 0 = liquid 1 = air heat */
            public byte tightness_gas;                                /* gas type 0 = air 1 = methane */
            public byte tightness_stab_UNI11137;                          /* stab time t1 UNI 11137 */
            public byte tightness_stab_UNI7129;                           /* stab time t1 UNI 7129 */
            public byte tightness_stab_TRGI_100L;                          /* stab time t1 ISO 100L */
            public byte tightness_stab_TRGI_100_200L;                      /* stab time t1 ISO 100-200L */
            public byte tightness_stab_TRGI_200L;                          /* stab time t1 ISO 100L */
            public byte tightness_test_TRGI_100L;                          /* test time t1 ISO 100L */
            public byte tightness_test_TRGI_100_200L;                      /* test time t1 ISO 100-200L */
            public byte tightness_test_TRGI_200L;                          /* test time t1 ISO 100L */
            /* Thermal Power*/
            public byte thermal_pwr_mode;
            public byte thermal_pwr_type;
            public ushort thermal_pwr_time;
            public ushort datalogger_autozero_time;
            public ushort datalogger_autoclean_time;
            /// <summary>
            /// A signed 4-byte int, unlike the surrounding unsigned fields.
            /// </summary>
            public int peristaltic_work_time;
            /// <summary>
            /// DATE is embedded inline, so its size sets the offset of heatedProbe_T and everything
            /// after it.
            /// </summary>
            public DataStructs.DATE datalogger_start;
            public ushort heatedProbe_T;                                      /* heated hose temperature */
            public byte peltier_on;
            public byte ndir;
            public byte heated_smoke;
            public byte heatedProbe_on;
            public ushort flow_rate;                                          /* flow rate 195 or 600 l/h */
            public ushort peristaltic_Toff;
            public byte report_datetime;
            public GAS_LINE_ENUM gasLineSwitch_mode;

            /*
             * Changes are going to be applied to data output struct
             */
            public byte azAuto_on;
            public ushort gasLineSwitch_time;
            public ushort azAuto_time;
            /// <summary>
            /// MODBUS_CFG is copied in place here; both structs are packed, so it brings no padding
            /// with it.
            /// </summary>
            public MODBUS_CFG modbus_cfg;                                     /* modbus configuration */
            public TIGHTNESS_PLANT_ENUM tightness_plant_UNI11137;
            public byte dilutionO2;                                            /* dilution O2 */
            /// <summary>
            /// A one-element ByValArray takes the same 4 bytes as a plain float, but it is read as
            /// CO2IR_Lum_K[0] and is null in a struct created in code until it is allocated.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1)]
            public float[] CO2IR_Lum_K;
            public byte inputStandByAzEnable;
            public byte inputStandBy;
            public byte InputStandByAlarm;
            public byte disableAutozeroAtStartup;
            public byte AutozeroAtStartupInstant;
            /// <summary>
            /// Eight ushorts, 16 bytes.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
            public ushort[] Dilutor6XThresh;
            /// <summary>
            /// Spare tail of CONFIGURATION_4. Size = 256 pads any remainder past the end of these
            /// fields.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = STRUCT_CONFIGURATION_4_FREE_LENGTH)]
            public byte[] free_4;       /* free fields previous 24 */
        };  // CONFIGURATION_4

        /* configuration device */
        [StructLayout(LayoutKind.Sequential, Pack = 1, Size = 256)]
        public struct CONFIGURATION_5
        {
            /* gas list */
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = STRUCT_CONFIGURATION_5_SENS_GAS_SIZE)]
            public MEAS_TYPE_ENUM[] type_gas;
            /// <summary>
            /// type_gas and output_gas are parallel 16-entry arrays. Entry i in each refers to the
            /// same list position.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = STRUCT_CONFIGURATION_5_SENS_GAS_SIZE)]
            public byte[] output_gas;
            /* reference O2 */
            public byte refO2_CO;
            public byte refO2_NOx;
            public byte refO2_SO2;
            public byte refO2_CxHy;
            public byte refO2_H2S;
            public byte refO2_CO2IR;
            public byte refO2_COIR;
            public byte refO2_HCIR;
            public byte refO2_NH3;
            public byte refO2_H2;
            /// <summary>
            /// The ten named reference bytes plus 22 spare bytes make 32 bytes before the unit
            /// fields.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = STRUCT_CONFIGURATION_5_REFO2_FREE_LENGTH)]
            public byte[] refO2_free;        /* free fields */
            /* units */
            public UNIT_GAS_ENUM unit_CO;
            public UNIT_GAS_ENUM unit_NOx;
            public UNIT_GAS_ENUM unit_SO2;
            public UNIT_GAS_ENUM unit_CxHy;
            public UNIT_GAS_ENUM unit_H2S;
            public UNIT_GAS_ENUM unit_CO2IR;
            public UNIT_GAS_ENUM unit_COIR;
            public UNIT_GAS_ENUM unit_HCIR;
            public UNIT_GAS_ENUM unit_NH3;
            public UNIT_GAS_ENUM unit_H2;
            /// <summary>
            /// The spare unit-gas bytes follow ten UNIT_GAS_ENUM fields. Their offset depends on
            /// that enum's underlying type.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = STRUCT_CONFIGURATION_5_UNIT_GAS_FREE_LENGTH)]
            public byte[] unit_gas_free;       /* free fields */
            public UNIT_TEMP_ENUM unit_T;
            public UNIT_PRESS_ENUM unit_P;
            public UNIT_PRESS_ENUM unit_Pdraft;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = STRUCT_CONFIGURATION_5_UNIT_FREE_LENGTH)]
            public byte[] unit_free;       /* free fields */
            /* pitot fields */
            public ushort pitot_K;
            public byte pitot_gas;
            public byte pitot_TcK;
            public byte pitot_unit;
            /* Engine Efficiency*/
            public byte EngineEfficiency;
            /// <summary>
            /// In this struct version comes near the end, not first as in CONFIGURATION_4.
            /// </summary>
            public byte version;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = STRUCT_CONFIGURATION_5_FREE_LENGTH)]
            public byte[] free_5;
        };  // CONFIGURATION_5

        /* configuration device */
        [StructLayout(LayoutKind.Sequential, Pack = 1, Size = 256)]
        public struct CONFIGURATION_6
        {
            /// <summary>
            /// Before the 4–20 mA arrays, the fixed part is 1 + 1 + 64 + 64 + 32 + 1 + 6 + 1 = 170
            /// bytes.
            /// </summary>
            public byte analysis_zoom;                                     /* analysis mode : 0 = Global 1 = Zoom */
            public byte analysis_page;                                     /* analysis page number */
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = STRUCT_CONFIGURATION_6_ANALYSIS_LIST_LENGTH)]
            public byte[] analysis_list;                                   /* analysis list */
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = STRUCT_CONFIGURATION_6_REPORT_LIST_LENGTH)]
            public byte[] report_list;                                     /* report list */
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = STRUCT_CONFIGURATION_6_PRINTER)]
            public byte[] bt_printer_name;                                 /* Bluetooth printer name */
            public byte bt_detect;                                             /* detect new BT printer */
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = STRUCT_CONFIGURATION_6_BT_MAC_LENGTH)]
            public byte[] bt_printer_mac;                           /* Bluetooth printer Mac */
            public byte bt_le_err_msg;
            /// <summary>
            /// First bank of 4–20 mA settings: four list entries, four selections and four float
            /// minimum and maximum limits, indexed alike.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = STRUCT_CONFIGURATION_6_OUT_4_20mA_MAX)]
            public ANALYSIS_LIST_ENUM[] out_4_20mA_list;   /* 4-20 output list */
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = STRUCT_CONFIGURATION_6_OUT_4_20mA_MAX)]
            public LIMIT_SEL_ENUM[] out_4_20mA_lim_selection;      /* 4-20 limit selection */
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = STRUCT_CONFIGURATION_6_OUT_4_20mA_MAX)]
            public float[] out_4_20mA_lim_min;             /* 4-20 limit minimum */
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = STRUCT_CONFIGURATION_6_OUT_4_20mA_MAX)]
            public float[] out_4_20mA_lim_max;             /* 4-20 limit maximum */
            /// <summary>
            /// Char arrays are marshaled using the struct's character set, since no CharSet is set
            /// on the StructLayout.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            public char[] bt_addr_type;                             /* Mac address type */
            /// <summary>
            /// Second bank with the same shape as the first, placed after bt_addr_type.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = STRUCT_CONFIGURATION_6_OUT_4_20mA_MAX)]
            public ANALYSIS_LIST_ENUM[] out_4_20mA_list1;  /* 4-20 output list */
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = STRUCT_CONFIGURATION_6_OUT_4_20mA_MAX)]
            public LIMIT_SEL_ENUM[] out_4_20mA_lim_selection1;     /* 4-20 limit selection */
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = STRUCT_CONFIGURATION_6_OUT_4_20mA_MAX)]
            public float[] out_4_20mA_lim_min1;            /* 4-20 limit minimum */
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = STRUCT_CONFIGURATION_6_OUT_4_20mA_MAX)]
            public float[] out_4_20mA_lim_max1;            /* 4-20 limit maximum */
            public byte bt_printer_id;
            /// <summary>
            /// Only three spare bytes remain before the Size = 256 boundary.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = STRUCT_CONFIGURATION_6_FREE_LENGTH)]
            public byte[] free_6;        /* free fields previous 107*/
        };  // CONFIGURATION_6

        /* record data output */
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct DATA_OUTPUT
        {
            /// <summary>
            /// Header of type, version and two spare bytes, so plant begins at offset 4.
            /// </summary>
            public byte type;                   /* type of record */
            public byte version;                /* struct version */
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            public byte[] free;                  /* free fields */
            /// <summary>
            /// Each member is a whole struct stored inline in this order. A change to any of them
            /// shifts all the members after it.
            /// </summary>
            public DataStructs.PLANT plant;
            public ANALYSIS analysis;
            public DataStructs.COMBUSTIBLE combustible;
            public CALCULATION calculation;
            public DataStructs.ANALYSIS_AVG_RANGE analysis_avg_range;
            /// <summary>
            /// The datalogger sample is always present in the layout, whatever mode the record was
            /// taken in.
            /// </summary>
            public DataStructs.DATA_LOGGER_SAMPLE datalogger_sample;    /* sample if DATA_LOGGER_MODE */
            public MASS_FLOW_K2 mass_flow;
        }; // DATA_OUTPUT

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct HEATED_PROBE
        {
            /// <summary>
            /// Three M64RAW readings, then four status bytes and a DATE, then spare bytes.
            /// </summary>
            public DataStructs.M64RAW Tpeltier;
            public DataStructs.M64RAW Thead;
            public DataStructs.M64RAW Those;
            public byte status_probe;
            public byte status_peltier;
            public byte status_head;
            public byte status_hose;
            public DataStructs.DATE date;
            /// <summary>
            /// Sized by the literal 14, not by STRUCT_HEATED_PROBE_FREE_LEN.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 14)]
            public byte[] free;
        };

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct RECORD
        {
            /// <summary>
            /// The header matches SAMPLE's: tag_id, version and two spare bytes, 4 bytes in all.
            /// </summary>
            public byte tag_id;                 /* tag id */
            public byte version;                /* struct version */
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            public byte[] free_0;                /* free fields */
            /// <summary>
            /// Three prev/next pairs of signed ints, 24 bytes, ordered number, then client, then
            /// date.
            /// </summary>
            public int number_prev;             /* number chain to prev */
            public int number_next;             /* number chain to next */
            public int client_prev;             /* client chain to prev */
            public int client_next;             /* client chain to next */
            public int date_prev;               /* date chain to prev */
            public int date_next;               /* date chain to next */
            /// <summary>
            /// Holds the value that refers to this record's first sample. SAMPLE.prev and next
            /// carry on the chain from there.
            /// </summary>
            public int sample;                  /* start sample in list logger */
            public DataStructs.PLANT plant;
            public DataStructs.DLOG_SETTINGS settings;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = STRUCT_RECORD_FREE_1_LEN)]
            public byte[] free_1;                /* free fields */
            /// <summary>
            /// Ends the layout with a 4-byte int after the 141-byte spare block.
            /// </summary>
            public int reserved;           /* to alignment */
        }; // RECORD

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct SAMPLE
        {
            /// <summary>
            /// Same 4-byte header layout as RECORD.
            /// </summary>
            public byte tag_id;                 /* tag id */
            public byte version;                /* struct version */
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = STRUCT_SAMPLE_FREE_LEN)]
            public byte[] free_0;                /* free fields */
            /// <summary>
            /// A 4-byte prev link and a 4-byte next link, so analysis starts at offset 12.
            /// </summary>
            public int prev;                    /* start sample chain prev */
            public int next;                    /* start sample chain next */
            /// <summary>
            /// ANALYSIS and MASS_FLOW_K2 are embedded inline, so any change to either moves free_1
            /// and reserved.
            /// </summary>
            public ANALYSIS analysis;
            public MASS_FLOW_K2 massflow;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = STRUCT_SAMPLE_FREE_1_LEN)]
            public byte[] free_1;                /* free fields */
            public int reserved;           /* to alignment */
        }; // SAMPLE

        #endregion AS08 K2 Structs

        #region Static Methods
        /// <summary>
        /// Builds a new four-entry list on every call, mapping each GAS_LINE_ENUM value to its
        /// label. Only the LINE_ALL label is looked up through LanguageManager. The three line
        /// labels are fixed strings.
        /// </summary>
        public static List<EnumTrans<GAS_LINE_ENUM>> InputModesLangs()
        {
            return new List<EnumTrans<GAS_LINE_ENUM>>() {
                new ()
                {
                    // Because the list is rebuilt on every call, this lookup runs again each time,
                    // even when only another entry is wanted.
                    Enum = GAS_LINE_ENUM.LINE_ALL,
                    Trans = LanguageManager.Instance[3270, false]
                } ,
                new()
                {
                    Enum = GAS_LINE_ENUM.LINE_1_2,
                    Trans = "L1 + L2"
                },
                new()
                {
                    Enum = GAS_LINE_ENUM.LINE_1,
                    Trans = "L1"
                },
                new()
                {
                    Enum = GAS_LINE_ENUM.LINE_2,
                    Trans = "L2"
                },

            };

        }

        /// <summary>
        /// Searches the list from InputModesLangs from the start and returns the label of the first
        /// entry whose Enum matches, so translating LINE_2 walks past the other three entries
        /// first.
        /// </summary>
        public static string Translate(GAS_LINE_ENUM lineMode)
        {
            foreach (var s in InputModesLangs())
            {
                if (s.Enum == lineMode)
                {
                    return s.Trans;
                }
            }

            // Any value outside the four listed, such as a number cast to GAS_LINE_ENUM, returns
            // an empty string, not null.
            return "";
        }
        #endregion
    }
}
