/*
 * Declares the fixed binary layouts of the K0 blocks as marshalled structs: four configuration
 * pages, analysis, calculation, data output, record and sample, with constants sizing their
 * arrays. Field order is the wire order, so each field's width sets the offset of every field
 * after it. The free arrays are the room for growth: a field added ahead of one has to be paid for
 * by shrinking that array by the same byte count. ANALYSIS nests inside SAMPLE and DATA_OUTPUT,
 * and CALCULATION inside DATA_OUTPUT, so a size change in either moves the blocks that hold it.
 */
using EllaLio.Core.Data.Analyzer;
using System;
using System.Runtime.InteropServices;

namespace EllaLio.Core.K0.Data.Analyzer;

/// <summary>
/// Binary layouts exchanged with the K0 instrument, laid out as the K6 ones (K6DataStructs) with
/// the four K0 gas positions named one by one. Lengths are in elements, not bytes.
/// </summary>
public class K0DataStructs : DataStructs
{
    /// <summary>
    /// Byte count of free_0, the tail of CONFIGURATION_0; the struct itself shows how growth ahead
    /// of it is handled.
    /// </summary>
    public const Int32 STRUCT_CONFIGURATION_0_FREE_LENGTH = 169;
    /// <summary>
    /// CONFIGURATION_2's free_2 takes its length from STRUCT_CONFIGURATION_0_FREE_LENGTH; this
    /// constant holds the same 169.
    /// </summary>
    public const Int32 STRUCT_CONFIGURATION_2_FREE_LENGTH = 169;

    /// <summary>
    /// Counts UInt16 elements: 15 of them are 30 bytes of free room after the four named data
    /// logger periods. The period group of CONFIGURATION_4 therefore spans 19 elements, 38 bytes.
    /// </summary>
    public const Int32 STRUCT_CONFIGURATION_4_DATALOG_PERIOD_LENGTH = 15;
    /// <summary>
    /// Also in UInt16 elements: 14 free slots, 28 bytes, after the three samples and two counts.
    /// The sample group therefore spans 19 elements, 38 bytes, just like the period group.
    /// </summary>
    public const Int32 STRUCT_CONFIGURATION_4_DATALOG_SAMPLE_LENGTH = 14;
    /// <summary>
    /// Counted in bytes, since datalogger_unit_free is a Byte array: 15 free bytes follow the four
    /// datalogger_unit_* fields.
    /// </summary>
    public const Int32 STRUCT_CONFIGURATION_4_DATALOG_UNIT_LENGTH = 15;
    /// <summary>
    /// Two bytes less than K6: the NF DTU tightness stabilization and test times sit before it.
    /// </summary>
    public const Int32 STRUCT_CONFIGURATION_4_FREE_LENGTH = 81;

    /// <summary>
    /// Slots in each per-gas list of CONFIGURATION_5, type_gas and output_gas alike. The four named
    /// fields plus the free array of each list add up to this 16.
    /// </summary>
    public const Int32 STRUCT_CONFIGURATION_5_SENS_GAS_SIZE = 16;
    /// <summary>
    /// K0 has four sensor positions (type_gas1..4, output_gas1..4); the rest of the 16 slots are free.
    /// </summary>
    public const Int32 STRUCT_CONFIGURATION_5_SENS_GAS_FREE_SIZE = STRUCT_CONFIGURATION_5_SENS_GAS_SIZE - 4;
    /// <summary>
    /// Free bytes after the ten refO2_* fields, so the refO2 group spans 10 + 22 = 32 bytes.
    /// </summary>
    public const Int32 STRUCT_CONFIGURATION_5_REFO2_FREE_LENGTH = 22;
    /// <summary>
    /// Same split for the unit group: the ten unit_* gas fields plus these 22 fill 32 entries.
    /// </summary>
    public const Int32 STRUCT_CONFIGURATION_5_UNIT_GAS_FREE_LENGTH = 22;
    /// <summary>
    /// Follows unit_T, unit_P and unit_Pdraft, so this group spans 3 + 13 = 16 entries.
    /// </summary>
    public const Int32 STRUCT_CONFIGURATION_5_UNIT_FREE_LENGTH = 13;
    /// <summary>
    /// Tail of CONFIGURATION_5. With every enum field one byte, as its table has them, the fields
    /// sum to 256: 16 type_gas + 16 output_gas + 32 refO2 + 32 unit gas + 16 unit + 5 pitot (one
    /// UInt16 and three bytes) + 139.
    /// </summary>
    public const Int32 STRUCT_CONFIGURATION_5_FREE_LENGTH = 139;

    /// <summary>
    /// Byte length of analysis_list. CONFIGURATION_6 has Pack = 1, so after the two single bytes
    /// before it the list sits at offset 2 and ends at 33.
    /// </summary>
    public const Int32 STRUCT_CONFIGURATION_6_ANALYSIS_LIST_LENGTH = 32;
    /// <summary>
    /// report_list follows at offset 34 and runs to 97.
    /// </summary>
    public const Int32 STRUCT_CONFIGURATION_6_REPORT_LIST_LENGTH = 64;
    public const Int32 STRUCT_CONFIGURATION_6_PRINTER = 32;
    /// <summary>
    /// bt_printer_mac holds six raw bytes at offset 131, after the one-byte bt_detect at 130.
    /// </summary>
    public const Int32 STRUCT_CONFIGURATION_6_BT_MAC_LENGTH = 6;
    /// <summary>
    /// Tail of CONFIGURATION_6. The fields before it take 1 + 1 + 32 + 64 + 32 + 1 + 6 + 1 + 2 + 2
    /// = 142 bytes, and 142 + 114 = 256, matching the Size = 256 attribute exactly.
    /// </summary>
    public const Int32 STRUCT_CONFIGURATION_6_FREE_LENGTH = 114;

    /// <summary>
    /// Expected size of ANALYSIS: the K6 block (548 bytes, four named gases plus 12 free slots in
    /// place of the 6 + 10 gas array) followed by the 27-byte VENTILATION.
    /// </summary>
    public const Int32 STRUCT_ANALYSIS_LENGTH = 575;
    public const Int32 STRUCT_ANALYSIS_FREE_LEN = 2;
    /// <summary>
    /// Four gas positions (gas1..gas4) and the free slots that complete the 16 gas slots.
    /// </summary>
    public const Int32 STRUCT_ANALYSIS_GAS_LEN = 4;
    /// <summary>
    /// gas_free has 12 M64RAW entries. With the four named gases that makes 16 gas slots, which is
    /// 128 bytes of gas data at 8 bytes per M64RAW, as the CALCULATION comments give it.
    /// </summary>
    public const Int32 STRUCT_ANALYSIS_GAS_FREE_LEN = 12;
    /// <summary>
    /// Eight free M64RAW entries after the seven named measures Tair through gasCOExt, so a new
    /// measure can take a slot here without moving draft or anything after it.
    /// </summary>
    public const Int32 STRUCT_ANALYSIS_MEAS_FREE_LEN = 8;

    /// <summary>
    /// Two bytes after tag_id and version, which put the Int32 prev at offset 4 of SAMPLE.
    /// </summary>
    public const Int32 STRUCT_SAMPLE_FREE_LEN = 2;
    /// <summary>
    /// Keeps SAMPLE at 1024 bytes: 1024 - 12 header - 575 ANALYSIS - 4 reserved.
    /// </summary>
    public const Int32 STRUCT_SAMPLE_FREE_1_LEN = 433;

    /// <summary>
    /// CALCULATION keeps the K6 sum of 1024 bytes: the four named gases of each reference take the
    /// place of the six-slot arrays, and their free slots grow to 12 to keep 16 slots each.
    /// </summary>
    public const Int32 STRUCT_CALCULATION_LENGTH = 1024;
    /// <summary>
    /// Pads the CALCULATION header to 4 bytes (tag_id, version and these two), so gasO2 starts at
    /// offset 4.
    /// </summary>
    public const Int32 STRUCT_CALCULATION_FREE_LEN = 2;
    /// <summary>
    /// Free M64RAW slots after gas1_ref0 through gas4_ref0. 4 + 12 gives 16 slots, 128 bytes at 8
    /// bytes each.
    /// </summary>
    public const Int32 STRUCT_CALCULATION_GAS_0_FREE_LENGTH = 12;
    public const Int32 STRUCT_CALCULATION_GAS_O2_FREE_LENGTH = 12;
    /// <summary>
    /// Byte count of calc_free, the last field. With 8-byte M64RAW, CALCULATION sums as 4 header +
    /// 8 gasO2 + 128 + 128 + 24 NOx + 24 (CO2, lambda, exc_air) + 168 (21 fields dT to Rho_gas) + 8
    /// calc_free_0 + 24 (the two gasCOAuto references and PI) = 516, and 516 + 508 = 1024.
    /// </summary>
    public const Int32 STRUCT_CALCULATION_CALC_FREE_LEN = 508;

    public const Int32 STRUCT_RECORD_DATALOGGER_PERIOD_FREE = 15;
    public const Int32 STRUCT_RECORD_DATALOGGER_SAMPLE_FREE = 14;
    /// <summary>
    /// Length of RECORD's free_1: 141 bytes between settings and the closing Int32 reserved.
    /// </summary>
    public const Int32 STRUCT_RECORD_FREE_1_LEN = 141;


    /// <summary>
    /// Fixed-size block for one analysis result, embedded in SAMPLE.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct ANALYSIS
    {
        /// <summary>
        /// With Pack = 1, every field follows the one before it with no padding: number takes
        /// offsets 0-1 and version offset 2, then DATE starts at 3.
        /// </summary>
        public UInt16 number;                                                                   // MEMORY - Comment
        /// <summary>
        /// K0Constants.ANALYSIS_VERSION, 5, is the value to compare with this byte.
        /// </summary>
        public byte version;                                                                    // Version

        // DATE
        public DATE date;                                                                       // MEMORY

        // FLUE GAS
        public DATA_LOGGER_MODE_ENUM mode;                                                      // MEMORY      
        public byte analysisStatus;                                                             
        public byte free_0;                   

        /// <summary>
        /// gas1 to gas4 are the four K0 positions, numbered like type_gas1..4 and output_gas1..4 in
        /// CONFIGURATION_5. They are stored back to back in this order, and reordering them moves
        /// every later field.
        /// </summary>
        public M64RAW gas1;                                                                 // MEMORY
        public M64RAW gas2;                                                                 // MEMORY
        public M64RAW gas3;                                                                 // MEMORY
        public M64RAW gas4;                                                                 // MEMORY

        /// <summary>
        /// Unused slots after the four gas values, up to 16 gas positions.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = STRUCT_ANALYSIS_GAS_FREE_LEN)]     // 10 
        public M64RAW[] gas_free;

        /// <summary>
        /// The order of these named measures is part of the block, because marshalling places each
        /// one by position. A new measure goes into meas_free, not between them.
        /// </summary>
        public M64RAW Tair;                                                                 // Temperatura ambiente
        public M64RAW Tflue;                                                                // Temperatura fumi
        public M64RAW Pdraft;                                                               // MEMORY    // PL = pressione livello      
        public M64RAW Taux;                                                                 // MEMORY    // PL = temperatura sonda NTC
        public M64RAW Pgas;                                                          // TIRAGGIO (PL - P1) - MEMORY
        public M64RAW gasCOAuto;                                                                // MEMORY
        public M64RAW gasCOExt;                                                                 // MEMORY

        /// <summary>
        /// Taking one M64RAW out of this array for a new measure keeps the offsets of draft and
        /// every later part unchanged.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = STRUCT_ANALYSIS_MEAS_FREE_LEN)]
        public M64RAW[] meas_free;                                                          // MEMORY

        /// <summary>
        /// These nested blocks are laid out by their own struct definitions. A size change in any
        /// of them changes the size of ANALYSIS, and with it STRUCT_ANALYSIS_LENGTH, the room left
        /// in SAMPLE.free_1 and the offsets of the later DATA_OUTPUT parts.
        /// </summary>
        public DRAFT draft;
        public SMOKE smoke;                                                                     // MEMORY
        public AMBIENT_GAS ambient_gas;
        public TEMPERATURE temperature;
        public PRESSURE pressure;                                                               // MEMORY
        public IONIZATION ionization;                                                           // MEMORY
        public PITOT pitot;                                                          // MEMORY
        public TIGHTNESS tightness;                                                             // MEMORY
        public THERMAL_POWER thermal_power;                                                     // MEMORY
        /// <summary>
        /// Anything added after ventilation makes ANALYSIS longer than 575 bytes, and inside SAMPLE
        /// those bytes have to come out of free_1.
        /// </summary>
        public VENTILATION ventilation;                                                         // MEMORY
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct CALCULATION
    {
        /// <summary>
        /// Pack = 1 again: tag_id at offset 0, version at 1 and free at 2-3.
        /// </summary>
        public Byte tag_id;                                                                 // Tag
        /// <summary>
        /// K0Constants.CALCULATION_VERSION, 4, is the value to compare with this byte.
        /// </summary>
        public Byte version;                                                                //Version
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = STRUCT_CALCULATION_FREE_LEN)]
        public Byte[] free;                                                                 // 2

        // FLUE GAS @O2
        public M64RAW gasO2;                                                                // MEMORY

        // FLUE GAS 0%
        public M64RAW gas1_ref0;                                                            // MEMORY
        public M64RAW gas2_ref0;                                                            // MEMORY
        public M64RAW gas3_ref0;                                                            // MEMORY
        public M64RAW gas4_ref0;                                                            // MEMORY

        /// <summary>
        /// Offsets with 8-byte M64RAW: gasO2 at 4, then gas1_ref0 to gas4_ref0 at 12, 20, 28 and
        /// 36, and these 12 free slots from 44 to 139.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = STRUCT_CALCULATION_GAS_0_FREE_LENGTH)]// 12
        public M64RAW[] gas_ref0_free; 					                                    // MEMORY

        public M64RAW gas1_refO2;                                                           // MEMORY
        public M64RAW gas2_refO2;                                                           // MEMORY
        public M64RAW gas3_refO2;                                                           // MEMORY
        public M64RAW gas4_refO2;                                                           // MEMORY
        
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = STRUCT_CALCULATION_GAS_O2_FREE_LENGTH)] // 12
        public M64RAW[] gas_refO2_free;                                                     // MEMORY

        /// <summary>
        /// NOx and its two references sit at 268, 276 and 284, outside the two 16-slot gas groups.
        /// </summary>
        public M64RAW gasNOx;                                                               // MEMORY
        public M64RAW gasNOx_ref0;                                                          // MEMORY
        public M64RAW gasNOx_refO2;                                                         // MEMORY

        /// <summary>
        /// gasCO2 at 292, lambda at 300 and exc_air at 308.
        /// </summary>
        public M64RAW gasCO2;                                                               // MEMORY
        public M64RAW lambda;                                                               // MEMORY
        public M64RAW exc_air;                                                              // MEMORY

        /// <summary>
        /// dT starts at 316. The 21 fields from dT to Rho_gas take 168 bytes and end at byte 483.
        /// </summary>
        public M64RAW dT;
        public M64RAW Qs;
        public M64RAW Es;
        public M64RAW Patm;
        public M64RAW m_air;
        public M64RAW m_gas;
        public M64RAW x_air;
        public M64RAW x_gas;
        public M64RAW x_res;
        public M64RAW Tdew;
        public M64RAW rh_gas;
        public M64RAW q_lat;
        public M64RAW Qc;
        public M64RAW Ec;
        public M64RAW Et;
        public M64RAW Qs_HHV;
        public M64RAW Qt_HHV;
        public M64RAW Es_HHV;
        public M64RAW Ec_HHV;
        public M64RAW Et_HHV;
        public M64RAW Rho_gas;

        // Aggiunto per allungare la struttura e inserire PI dopo gasCOAuto
        public M64RAW calc_free_0;                          // 8

        /// <summary>
        /// After calc_free_0 at 484 come gasCOAuto_ref0 at 492 and gasCOAuto_refO2 at 500.
        /// </summary>
        public M64RAW gasCOAuto_ref0;                       // 8
        public M64RAW gasCOAuto_refO2;                      // 8
        /// <summary>
        /// PI sits at 508, so calc_free starts at 516.
        /// </summary>
        public M64RAW PI;                                 // 8

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = STRUCT_CALCULATION_CALC_FREE_LEN)] // 512 - 4 (PI)
        public Byte[] calc_free;
    }


    //                                      CONFIGURATION_0
    // =========================================================================================
    // SIZE     NAME                                    tag                     NVM   VAR    DEF
    // -----------------------------------------------------------------------------------------
    //  01      pattern                                 0xAA
    //  01      type                                    0
    //  05      password_calib_standard
    //  05      password_calib_gas
    //  09      sernum
    //  49      model
    //  02      gas_position
    //  01      standard
    //  01      dilutor
    //  01      evalv_flue
    //  01      evalv_press
    //  01      bluetooth
    //  01      PlowInt
    //  01      PlowExt
    //  01      Iion
    //  01      std_type
    //  01      pitot
    //  01      peltier
    //  01      ndir
    //  01      int_printer_off
    //  --      -------------------------------------------------------------
    // 256      TOTAL

    [StructLayout(LayoutKind.Sequential, Size = 256)]
    public struct CONFIGURATION_0                           // Base Version
    {
        // VERSION 0
        public Byte pattern;                                                                                // PC
        /// <summary>
        /// Its width comes from CONFIGURATION_TYPE, and the offset of every later field in this
        /// block depends on that width.
        /// </summary>
        public CONFIGURATION_TYPE type;                                     // 1
        /// <summary>
        /// ByValArray stores these 5 bytes inline in the struct. An array assigned to this field,
        /// or to any fixed array here, should have exactly its SizeConst elements before the struct
        /// is marshalled out.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)]
        public Byte[] password_calib_standard;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)]
        public Byte[] password_calib_gas;

        /// <summary>
        /// Nine bytes of text. HexUtils.SetString4Class always leaves one padding byte, so a serial
        /// number written that way keeps at most 8 bytes. GetString4Class reads back up to the
        /// first 0x00 or 0xFF.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 9)]
        public Byte[] sernum;                                                               // PC
        /// <summary>
        /// Read and written through the same helpers, the 49 bytes hold at most 48 bytes of model
        /// text.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 49)]
        public Byte[] model;

        /// <summary>
        /// This struct sets no Pack, so the marshaller places this UInt16 at an even offset from
        /// the struct start. A change in the bytes before it can add or remove an alignment byte.
        /// </summary>
        public UInt16 gas_position;                                                         // PC
        public Byte standard;                                                               // PC

        /// <summary>
        /// Twelve one-byte settings, dilutor to int_printer_off, stored back to back after
        /// standard.
        /// </summary>
        public Byte dilutor;                                                                // PC
        public Byte evalv_flue;                                                             // PC
        public Byte evalv_press;                                                            // PC
        public Byte bluetooth;                                                              // PC
        public Byte PlowInt;                        // Come da manuale   // ---            // PC
        public Byte PlowExt;                                                                // PC
        public Byte Iion;                                                                   // PC
        public Byte std_type;                                                               // PC
        public Byte pitot;                                                                  // PC
        public Byte peltier;                                                                // PC
        public Byte ndir;                                                                   // PC
        public Byte int_printer_off;                                                        // PC

        /// <summary>
        /// Fills the rest of the block. Size = 256 can add padding at the end but does not move
        /// fields, so bytes added ahead of this array have to come out of it.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = STRUCT_CONFIGURATION_0_FREE_LENGTH)]
        public Byte[] free_0;                                                               // --
    };


    //                                      CONFIGURATION_2
    // =========================================================================================
    // SIZE     NAME                                    tag                     NVM   VAR    DEF
    // -----------------------------------------------------------------------------------------
    //  01      pattern                                 0xAA
    //  01      type                                    2
    //  05      password_calib_standard
    //  05      password_calib_gas
    //  09      sernum
    //  49      model
    //  02      gas_position
    //  01      standard
    //  01      dilutor
    //  01      evalv_flue
    //  01      evalv_press
    //  01      bluetooth
    //  01      PlowInt
    //  01      PlowExt
    //  01      Iion
    //  01      std_type
    //  01      pitot
    //  01      peltier
    //  01      ndir
    //  01      int_printer_off
    //  --      -------------------------------------------------------------
    // 256      TOTAL

    [StructLayout(LayoutKind.Sequential, Size = 256)]
    public struct CONFIGURATION_2                                   // Indoor - Outdoor - Size = 256
    {
        // VERSION 2                                // ================ Speedwave Indoor/Outdoor =================
        public Byte pattern;                                                                                // PC
        /// <summary>
        /// From here on the fields match CONFIGURATION_0 in type, size and order, so the two blocks
        /// share one byte layout and differ only in the name of the free array.
        /// </summary>
        public CONFIGURATION_TYPE type;                                     // 1
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)]
        public Byte[] password_calib_standard;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)]
        public Byte[] password_calib_gas;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 9)]
        public Byte[] sernum;                                                               // PC
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 49)]
        public Byte[] model;

        public UInt16 gas_position;                                                         // PC
        public Byte standard;                                                               // PC

        public Byte dilutor;                                                                // PC
        public Byte evalv_flue;                                                             // PC
        public Byte evalv_press;                                                            // PC
        public Byte bluetooth;                                                              // PC
        public Byte PlowInt;                        // Come da manuale   // ---            // PC
        public Byte PlowExt;                                                                // PC
        public Byte Iion;                                                                   // PC
        public Byte std_type;                                                               // PC
        public Byte pitot;                                                                  // PC
        public Byte peltier;                                                                // PC
        public Byte ndir;                                                                   // PC
        public Byte int_printer_off;                                                        // PC

        /// <summary>
        /// Sized by the CONFIGURATION_0 constant, so changing STRUCT_CONFIGURATION_0_FREE_LENGTH
        /// resizes this block as well.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = STRUCT_CONFIGURATION_0_FREE_LENGTH)]
        public Byte[] free_2;                                                               // --
    };

    //                                      CONFIGURATION_4
    // =========================================================================================
    // SIZE     NAME                                    tag                     NVM   VAR    DEF
    // -----------------------------------------------------------------------------------------
    //  01      version                                 4
    //  01      combustible
    //  01      operator
    //  01      language_all                                                        ---         //
    //  01      brightness                                                      NVM ---         //
    //  01      clock_24h                                                       NVM ---         //
    //  01      date_dmy                                                        NVM ---         //
    //  01      buzzer                                                          NVM ---         // 
    //  01      bluetooth_on                                                    NVM ---         // 
    //  01      dilutor_mode                            DILUTOR                                 // 
    //  02      dilutor_thres                                                       ---         // 
    //  02      [NO_T_CO2]                          
    //  02      dilutor_thres                           MEASURE_DILUTOR                         // 
    //  01      dilutor_mode                            DILUTOR                                 // 
    //  02      record                                                              ---         // 
    //  01      record_auto                                                         ---         // 
    //  01      autozero_mode                                                   NVM ---         // 
    //  02      autozero_time                                                       ---         // 
    //  02      autozero_period                                                 NVM ---         // 
    //  02      autoclean_time                                                      ---         // 
    //  02      altitude                                                        NVM             // 
    //  01      altitude_unit                                                       ---         // 
    //  01      RHair                                                               ---         // 
    //  02      NOx_ratio                                                           ---         // 
    //  01      Plow_negative                               DRAFT                               // 
    //  01      report_type                                 UNI10389                            // 
    //  01      report_number                                                       ---         // 
    //  01      printer_type                                                        ---         // 
    //  01      printer_model                                                       ---         // 
    //  01      datalogger_mode                             DATALOGGER                          // 
    //  02      datalogger_period [DATALOGGER]              DATALOGGER                          //
    //  02      datalogger_period [UNI10389]                DATALOGGER                          //
    //  02      datalogger_period [BImSchV]                 DATALOGGER                          //
    //  02      datalogger_period                                                   ---     -   //
    //  02      datalogger_period                                                   ---     -   //
    //  2x13    datalogger_period_free                                              ---     -   // 15
    //  02      datalogger_sample [DATALOGGER]              DATALOGGER                          //
    //  02      datalogger_sample [UNI10389]                DATALOGGER                          //
    //  02      datalogger_sample [BImSchV]                 DATALOGGER                          //
    //  02      datalogger_number [UNI10389]                DATALOGGER                          //
    //  02      datalogger_number [BImSchV]                 DATALOGGER                          //
    //  2x12    datalogger_sample_free                                                          // 14
    //  01      datalogger_unit [DATALOGGER]                DATALOGGER                          //
    //  01      datalogger_unit [UNI10389]                  DATALOGGER                          //
    //  01      datalogger_unit [BImSchV]                   DATALOGGER                          //
    //  01      datalogger_unit                             DATALOGGER                          //
    //  --      datalogger_unit_free                                                            // 15
    //  01      datalogger_auto_memory                      DATALOGGER                          // 
    //  01      datalogger_auto_print                       DATALOGGER                          // 
    //  01      vcom_slave_address                                                  ---         // ---
    //  02      vcom_protocol_version                                               ---         // ---
    //  02      tightness_volume                                                NVM ---         // ---
    //  01      tightness_auto_print                                                ---         // ---   
    //  01      tightness_type                                                      ---         // ---
    //  01      tightness_comb                                                      ---         // ---
    //  01      tightness_gas                                                       ---         // ---
    //  01      tightness_stab_UNI11137                                             ---         // ---
    //  01      tightness_stab_UNI7129                                              ---         // ---
    //  01      tightness_stab_TRGI_100L                                            ---         // ---
    //  01      tightness_stab_TRGI_100_200L                                        ---         // ---
    //  01      tightness_stab_TRGI_200L                                            ---         // ---
    //  01      tightness_test_TRGI_100L                                            ---         // ---
    //  01      tightness_test_TRGI_100_200L                                        ---         // ---
    //  01      tightness_test_TRGI_200L                                            ---         // ---
    //  01      thermal_pwr_mode                                                    ---         // ---
    //  01      thermal_pwr_type                                                    ---         // ---
    //  02      thermal_pwr_time                                                    ---         // ---
    //  02      datalogger_autozero_time                                            ---         // ---
    //  02      datalogger_autoclean_time                                           ---         // ---
    //  04      peristaltic_work_time                                           NVM ---         // ---
    //  12      datalogger_start                                                    ---         // ---
    //  02      heatedProbe_T                                                       ---         // ---
    //  01      peltier_on                                                          ---         // ---
    //  01      ndir                                                            NVM ---         // ---
    //  01      report_datetime                                                 NVM
    //  01      printer_contrast
    //  01      tightness_plant_UNI11137
    //  --      ------------------------------------------------------------------------
    // 256      TOTAL

    [StructLayout(LayoutKind.Sequential, Size = 256)]
    public struct CONFIGURATION_4
    {
        /// <summary>
        /// Carries the configuration layout version. K0Constants.USER_CFG_VERSION is 0x04, which
        /// matches the 4 in the table.
        /// </summary>
        public Byte version;                                                                                // 4
        public Byte combustible;                                                                            // PC
        /// <summary>
        /// The trailing underscore is needed because operator is a C# keyword.
        /// </summary>
        public Byte operator_;                                                                               // PC
        public Byte language_all;                                                                           // PC
        public Byte brightness;                                                                             // PC
        public Byte clock_24h;                                                                              // PC
        public Byte date_dmy;                                                                               // PC
        public Byte buzzer;                                                                                 // PC
        public Byte bluetooth_on;                                                                           // PC
        public Byte dilutor_mode;                                                                           // PC
        /// <summary>
        /// Ten single bytes come before it, so dilutor_thres starts at offset 10 and needs no
        /// alignment byte. record follows at 12.
        /// </summary>
        public UInt16 dilutor_thres;                    // 

        public UInt16 record;                                                                              // MEM
        public Byte record_auto;                                                                            // PC
        public Byte autozero_mode;                                                                          // PC
        /// <summary>
        /// record_auto at 14 and autozero_mode at 15 keep this UInt16 at an even offset, 16.
        /// autozero_period, autoclean_time and altitude follow at 18, 20 and 22.
        /// </summary>
        public UInt16 autozero_time;                                                                        // PC
        public UInt16 autozero_period;                                                                      // PC
        public UInt16 autoclean_time;                                                                       // PC
        public UInt16 altitude;                                                                             // PC
        public Byte altitude_unit;                                                                          // PC
        public Byte RHair;                                                                                  // PC
        /// <summary>
        /// altitude_unit and RHair take 24 and 25, so NOx_ratio lands on 26, an even offset again.
        /// </summary>
        public UInt16 NOx_ratio;                // 
        /// <summary>
        /// DraftInletPlowNegativeEnum is a byte enum, with 0 for P_PLUS and 1 for P_MINUS. It takes
        /// offset 28.
        /// </summary>
        public DraftInletPlowNegativeEnum Plow_negative;                                                                 // PC
        public Byte report_type;                                                                            // PC

        public Byte report_number;                                  // 8             // PC       // Se avanza
        public Byte printer_type;                                                                           // PC
        public Byte printer_model;                                                                          // PC

        /// <summary>
        /// Its width is the base type of DATA_LOGGER_MODE_ENUM. The offsets of every field after it
        /// depend on that width.
        /// </summary>
        public DATA_LOGGER_MODE_ENUM datalogger_mode;                                                                  // PC

        //  repeticiones = 15 * 2
        public UInt16 datalogger_period_DataLogger;                                                         // PC
        /// <summary>
        /// The UNI10389, BImSchV and Cycles periods follow the DataLogger one. The sample and unit
        /// groups below keep the same order of modes for their first three fields.
        /// </summary>
        public UInt16 datalogger_period_UNI10389;                                                           // PC
        public UInt16 datalogger_period_BImSchV;                                                            // PC
        public UInt16 datalogger_period_Cycles;                                                             // NO - PC
        /// <summary>
        /// The free period slots keep the sample group at a fixed offset, so a period for a new
        /// mode takes one element from here.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = STRUCT_CONFIGURATION_4_DATALOG_PERIOD_LENGTH)]
        public UInt16[] datalogger_period_free;     // --

        //  repeticiones = 14 * 2
        public UInt16 datalogger_sample_DataLogger;                                                         // PC
        public UInt16 datalogger_sample_UNI10389;                                                           // PC
        public UInt16 datalogger_sample_BImSchV;                                                            // PC
        public UInt16 datalogger_number_Cycles;                                                             // NO - PC
        /// <summary>
        /// number_Cycles and number_Repeat are named as counts, not sample lengths. With the three
        /// samples they make five named UInt16 ahead of datalogger_sample_free.
        /// </summary>
        public UInt16 datalogger_number_Repeat;                                                             // NO - PC
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = STRUCT_CONFIGURATION_4_DATALOG_SAMPLE_LENGTH)]
        public UInt16[] datalogger_sample_free;     // --

        //  repeticiones = 15
        public UNIT_TIME_ENUM datalogger_unit_DataLogger;                                                              // PC
        public UNIT_TIME_ENUM datalogger_unit_UNI10389;                                                                // PC
        public UNIT_TIME_ENUM datalogger_unit_BImSchV;                                                                 // PC
        /// <summary>
        /// Each unit is a UNIT_TIME_ENUM and sits in the same order of modes as the periods.
        /// </summary>
        public UNIT_TIME_ENUM datalogger_unit_Cycles;                                                                  // PC
        //datalogger_unit_free
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = STRUCT_CONFIGURATION_4_DATALOG_UNIT_LENGTH)]
        public Byte[] datalogger_unit_free;     // --

        /// <summary>
        /// auto_memory, auto_print and vcom_slave_address are single bytes. The UInt16
        /// vcom_protocol_version after them is placed at an even offset by the default packing.
        /// </summary>
        public Byte datalogger_auto_memory;                                                                 // PC
        public Byte datalogger_auto_print;                                                                  // PC 
        public Byte vcom_slave_address;                                                                     // PC
        public UInt16 vcom_protocol_version;                                                                // PC

        public UInt16 tightness_volume;                                                                     // MEM
        /// <summary>
        /// Fourteen single-byte tightness settings run from tightness_auto_print to
        /// tightness_test_NFDTU.
        /// </summary>
        public Byte tightness_auto_print;                                                                   // PC
        public Byte tightness_type;                                                                         // PC
        public Byte tightness_comb;                                                                         // PC
        public Byte tightness_gas;                                                                          // PC
        public Byte tightness_stab_UNI11137;                                                                // PC
        public Byte tightness_stab_UNI7129;                                                                 // PC
        public Byte tightness_stab_TRGI_100L;                                                               // PC
        public Byte tightness_stab_TRGI_100_200L;                                                           // PC
        public Byte tightness_stab_TRGI_200L;                                                               // PC
        public Byte tightness_test_TRGI_100L;                                                               // PC
        public Byte tightness_test_TRGI_100_200L;                                                           // PC
        public Byte tightness_test_TRGI_200L;                                                               // PC
        /// <summary>
        /// A byte added in this group has to come out of free_4; otherwise every field after it,
        /// down to tightness_plant_UNI11137, moves by one.
        /// </summary>
        public Byte tightness_stab_NFDTU;                                                                   // PC
        public Byte tightness_test_NFDTU;                                                                   // PC

        public Byte thermal_pwr_mode;                                                                       // PC
        public Byte thermal_pwr_type;                                                                       // PC
        /// <summary>
        /// thermal_pwr_time and the two datalogger times below are UInt16, which the default
        /// packing aligns to even offsets.
        /// </summary>
        public UInt16 thermal_pwr_time;                                                                     // PC

        public UInt16 datalogger_autozero_time;                                                             // PC
        public UInt16 datalogger_autoclean_time;                                                            // PC

        /// <summary>
        /// An Int32 under default packing is aligned to a multiple of 4 from the struct start,
        /// which can leave up to 3 padding bytes before it.
        /// </summary>
        public Int32 peristaltic_work_time;                                                     // MEM

        /// <summary>
        /// DATE is a struct whose size decides where heatedProbe_T and the rest of the fields
        /// begin.
        /// </summary>
        public DATE datalogger_start;                                                           // DATE

        public UInt16 heatedProbe_T;

        public Byte peltier_on;
        public Byte ndir;

        public Byte report_datetime;                            // NVM

        public Byte printer_contrast;

        /// <summary>
        /// Last named setting; its width is that of TIGHTNESS_PLANT_ENUM.
        /// </summary>
        public TIGHTNESS_PLANT_ENUM tightness_plant_UNI11137;

        /// <summary>
        /// Tail padding; growth in the fields above is paid for here.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = STRUCT_CONFIGURATION_4_FREE_LENGTH)]
        public Byte[] free_4;
    }

    //                                      CONFIGURATION_5
    // =========================================================================================
    // SIZE     NAME                                    tag                     NVM   VAR    DEF
    // -----------------------------------------------------------------------------------------
    //  1 x 16  type_gas                                0-GAS_PARAM                         // 16
    //  1 x 16  output_gas                              0-GAS_PARAM             NVM ---         // 16
    //  1       refO2_CO                                                                        // 1
    //  1       refO2_NOx                                                                       // 1
    //  1       refO2_SO2                                                                       // 1
    //  1       refO2_CH4                                                                       // 1
    //  1       refO2_C2H6                                                                      // 1
    //  1       refO2_CO2_IR                                                                    // 1
    //  1       refO2_CO_IR                                                                     // 1
    //  1       refO2_C3H8                                                                      // 1
    //  1       refO2_C4H10                                                                     // 1
    //  1       refO2_H2                                                                        // 1 
    //  --
    //  1 x 22  refO2_free                                                                      // 22
    //  --
    //  1       unit_CO                                                                         // 1
    //  1       unit_NOx                                                                        // 1
    //  1       unit_SO2                                                                        // 1
    //  1       unit_CH4                                                                        // 1
    //  1       unit_C2H6                                                                       // 1
    //  1       unit_CO2_IR                                                                     // 1
    //  1       unit_CO_IR                                                                      // 1
    //  1       unit_C3H8                                                                       // 1
    //  1       unit_C4H10                                                                      // 1
    //  1       unit_H2                                                                         // 1
    //  --
    //  1 x 22  unit_gas_free                                                                   // 22
    //  --
    //  1       unit_T                                  0-TEMPERATURE_SCALE                     // 1
    //  1       unit_P                                  0-PRESSURE_SCALE                        // 1
    //  1       unit_Pdraft                             0-PRESSURE_SCALE                        // 1
    //  --
    //  1 x 13  unit_free                                                                       // 13
    //  --  
    //  2       pitot_k
    //  1       pitot_gas
    //  1       pitot_TcK
    //  1       pitot_unit
    //  --      -------------------------------------------------------------
    // 256      TOTAL

    [StructLayout(LayoutKind.Sequential, Size = 256)]
    public struct CONFIGURATION_5
    {
        /// <summary>
        /// One MEAS_TYPE_ENUM per sensor position, gas1 to gas4 in order, followed by the 12 free
        /// entries of the 16-slot list.
        /// </summary>
        public MEAS_TYPE_ENUM type_gas1;                                                    // CALIB - USER_CONF - CALIB_DPC
        public MEAS_TYPE_ENUM type_gas2;
        public MEAS_TYPE_ENUM type_gas3;
        public MEAS_TYPE_ENUM type_gas4;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = STRUCT_CONFIGURATION_5_SENS_GAS_FREE_SIZE)]
        public MEAS_TYPE_ENUM[] type_gas_free;                                              // 12

        /// <summary>
        /// output_gas repeats the 16-slot split as plain bytes: four positions, then
        /// output_gas_free.
        /// </summary>
        public Byte output_gas1;                                                            // MEM
        public Byte output_gas2;
        public Byte output_gas3;
        public Byte output_gas4;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = STRUCT_CONFIGURATION_5_SENS_GAS_FREE_SIZE)]
        public Byte[] output_gas_free;                                                      // 12

        /// <summary>
        /// Ten refO2_* bytes, one per gas family. The unit_* fields below list the gases in the
        /// same order.
        /// </summary>
        public Byte refO2_CO;                                                               // PC
        public Byte refO2_NOx;                                                              // PC
        public Byte refO2_SO2;                                                              // PC
        public Byte refO2_CxHy;                                                              // PC
        public Byte refO2_H2S;                                                              // PC
        public Byte refO2_CO2IR;                                                            // PC
        public Byte refO2_COIR;                                                             // PC
        public Byte refO2_CH4;                                                              // 
        public Byte refO2_NH3;                                                              // 
        public Byte refO2_H2;                                                               // PC

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = STRUCT_CONFIGURATION_5_REFO2_FREE_LENGTH)]
        public Byte[] refO2_free;                                                           // --

        /// <summary>
        /// One UNIT_GAS_ENUM per gas, in the refO2_* order. A new gas takes one entry from
        /// refO2_free and one from unit_gas_free, so both groups keep their length.
        /// </summary>
        public UNIT_GAS_ENUM unit_CO;                                                               // PC       // CALIB - USER_CONF - CALIB_DPC
        public UNIT_GAS_ENUM unit_NOx;                                                              // PC       // CALIB - USER_CONF - CALIB_DPC
        public UNIT_GAS_ENUM unit_SO2;                                                              // PC
        public UNIT_GAS_ENUM unit_CxHy;                                                               // PC
        public UNIT_GAS_ENUM unit_H2S;                                                               // PC
        public UNIT_GAS_ENUM unit_CO2IR;                                                             // PC
        public UNIT_GAS_ENUM unit_COIR;                                                            // PC
        public UNIT_GAS_ENUM unit_CH4IR;                                                              // NO
        public UNIT_GAS_ENUM unit_NH3;                                                            // PC
        public UNIT_GAS_ENUM unit_H2;                                                               // PC

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = STRUCT_CONFIGURATION_5_UNIT_GAS_FREE_LENGTH)]
        public Byte[] unit_gas_free;                                                        // --
        /// <summary>
        /// Three scale settings, one for temperature and two for pressure, ahead of unit_free.
        /// </summary>
        public UNIT_TEMP_ENUM unit_T;                                                                 // PC
        public UNIT_PRESS_ENUM unit_P;                                                                // PC
        public UNIT_PRESS_ENUM unit_Pdraft;                                                           // PC

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = STRUCT_CONFIGURATION_5_UNIT_FREE_LENGTH)]
        public Byte[] unit_free;                                                              // --

        /// <summary>
        /// With one-byte enums, as the table has them, pitot_K starts at offset 112, an even
        /// offset, so the default packing adds no byte before it.
        /// </summary>
        public UInt16 pitot_K;
        public Byte pitot_gas;
        public Byte pitot_TcK;
        public Byte pitot_unit;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = STRUCT_CONFIGURATION_5_FREE_LENGTH)]
        public Byte[] free_5;
    };

    //                                     CONFIGURATION_6
    // =========================================================
    // SIZE     NAME                                    NVM     
    // ---------------------------------------------------------
    // ---------------  ---------------------  ---------------
    //  --  -- byte ----------  -- byte -- ---------------  ---- 
    //  --   SUB-  SU18   SU20  SUB + SU   ---------------  ---- 
    //                     20       + 20                    74  64
    //  01  01.01  1  1  1  1  1  1  1  0                      8  01  analysis_zoom
    //  02  01.03                                              4  02  analysis_page
    //  32  02.01-32.10  16  16  16                           32  03  analysis_list
    //  64  05.01-64.10  16  16  16                           64  04  report_list
    //  32  08.01-32.08  10  10  10  2                        32  05  bt_printer_name
    //  28  08.11-08.18   6   6   6  2  1  1                  8  06  free_6
    //  06  09.01-09.06                                        6  07  bt_printer_mac
    //  02  09.07-09.08                                        2  08  record_max
    //  02  09.09-09.10                                        2  09  sample_max              
    //  70 10.01-10.20  17  17      2 17  17                 74  10  free_6
    //  --  --------------------------------------------------  --
    //  32  PRINTER_MAX_LENGTH                                 32
    //  06  BT_PRINTER_MAC_LENGTH                              06                                                             
    // 256                                                    256                                                                

    [StructLayout(LayoutKind.Sequential, Pack = 1, Size = 256)]
    public struct CONFIGURATION_6
    {
        /// <summary>
        /// analysis_zoom and analysis_page take offsets 0 and 1. Pack = 1 places every later field
        /// with no alignment.
        /// </summary>
        public Byte analysis_zoom;                          // 01           // SPOT (16) - MIRROR (06)
        public Byte analysis_page;                          //              // SPOT (03) - MIRROR (02)

        /// <summary>
        /// Fixed-length 32-byte list (K0 measures are limited to 32), always marshalled at full length.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = STRUCT_CONFIGURATION_6_ANALYSIS_LIST_LENGTH)]
        public Byte[] analysis_list;                        //              // size = 32

        /// <summary>
        /// 64 bytes at offset 34, after the 32-byte analysis_list at offset 2.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = STRUCT_CONFIGURATION_6_REPORT_LIST_LENGTH)]
        public Byte[] report_list;                          //              // size = 64

        /// <summary>
        /// 32 bytes at offset 98. As a text field written with HexUtils.SetString4Class, it holds
        /// at most 31 bytes of name plus padding.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = STRUCT_CONFIGURATION_6_PRINTER)]
        public Byte[] bt_printer_name;                      //              // size = 32

        public Byte bt_detect;                              // 01                                      mette in free_byte
        /// <summary>
        /// Six raw MAC bytes at 131, right after bt_detect at 130.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = STRUCT_CONFIGURATION_6_BT_MAC_LENGTH)]
        public Byte[] bt_printer_mac;                       // 06

        /// <summary>
        /// A single spare byte at 137, which puts record_max at 138.
        /// </summary>
        public Byte free_byte;

        /// <summary>
        /// record_max takes bytes 138-139 and sample_max bytes 140-141.
        /// </summary>
        public UInt16 record_max;                           // Indica valore massimo VCOM_V34_CONFIGURATION_DATALOGGER
        public UInt16 sample_max;                           // Indica valore massimo VCOM_V34_CONFIGURATION_DATALOGGER

        /// <summary>
        /// 114 bytes from offset 142 close the block at exactly 256 bytes.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = STRUCT_CONFIGURATION_6_FREE_LENGTH)]
        public Byte[] free_6;                                                               // 0

    }

    //                                     DATAOUTPUT
    // =========================================================
    // SIZE     NAME                                    lang
    // ---------------------------------------------------------
    //  1   type
    //  1   version
    //  2   free
    //      plant
    //      analysis
    //      combustible
    //      calculation
    //      analysis_avg_range
    //      datalogger_sample
    // ---------------------------------------------------------

    /// <summary>
    /// The K6 DATA_OUTPUT block without the mass flow part, which K0 has not.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct DATA_OUTPUT
    {
        /// <summary>
        /// K0DataOutput.Type and Version read and write these two bytes directly.
        /// </summary>
        public Byte type;                               // 1
        /// <summary>
        /// K0Constants.DATA_OUTPUT_VERSION, 6, is the value to compare with this byte.
        /// </summary>
        public Byte version;                            // 1

        /// <summary>
        /// Two spare bytes, so plant starts at offset 4.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        public Byte[] free;

        /// <summary>
        /// The parts follow in this order with Pack = 1, so each part's offset depends on the sizes
        /// of all the parts before it. K0DataOutput's raw constructor takes one byte array for the
        /// whole block.
        /// </summary>
        public PLANT plant;
        /// <summary>
        /// K0DataOutput wraps this part in a K0Analysis, passing it by ref.
        /// </summary>
        public K0DataStructs.ANALYSIS analysis;
        /// <summary>
        /// Wrapped by Fuel in K0DataOutput.
        /// </summary>
        public COMBUSTIBLE combustible;
        /// <summary>
        /// Wrapped by K0Calculation. At 1024 bytes, it puts that much space between combustible and
        /// analysis_avg_range.
        /// </summary>
        public K0DataStructs.CALCULATION calculation;
        /// <summary>
        /// K0DataOutput.AnalysisAVGRange and DataLoggerSample read and write these last two parts.
        /// </summary>
        public ANALYSIS_AVG_RANGE analysis_avg_range;
        public DATA_LOGGER_SAMPLE datalogger_sample;
    }

    //                                      RECORD
    // =========================================================
    // SIZE     NAME                                    lang            
    // ---------------------------------------------------------
    //  1   tag_id
    //  1   version
    //  2   free_0
    //  4   number_prev                                                 
    //  4   number_next
    //  4   client_prev                                                 
    //  4   client_next
    //  4   date_prev                                                   
    //  4   date_next
    //  4   sample      IT/FR/UK/DE/ES
    //      plant   
    //      settings                            
    //141   free_1
    //  4   reserved
    // ---------------------------------------------------------

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct RECORD
    {
        /// <summary>
        /// Pack = 1 header: tag_id at 0, version at 1 and free_0 at 2-3.
        /// </summary>
        public Byte tag_id;
        /// <summary>
        /// K0Constants.RECORD_VERSION, 4, is the value to compare with this byte.
        /// </summary>
        public Byte version;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        public Byte[] free_0;

        /// <summary>
        /// Seven Int32 fields, the number, client and date pairs and then sample, take offsets 4 to
        /// 31, so plant starts at 32.
        /// </summary>
        public Int32 number_prev;
        public Int32 number_next;
        public Int32 client_prev;
        public Int32 client_next;
        public Int32 date_prev;
        public Int32 date_next;
        public Int32 sample;

        public PLANT plant;
        public DLOG_SETTINGS settings;

        /// <summary>
        /// 141 spare bytes. A field added to RECORD before reserved has to shrink this array to
        /// keep reserved in place.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = STRUCT_RECORD_FREE_1_LEN)]
        public Byte[] free_1;

        /// <summary>
        /// The last four bytes of the record.
        /// </summary>
        public Int32 reserved;

    }



    /// <summary>
    /// Stored sample, laid out to 1024 bytes: 12 bytes of header, ANALYSIS at 12 for 575 bytes,
    /// free_1 at 587 for 433 bytes, and reserved at 1020 for 4 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct SAMPLE
    {
        public Byte tag_id;                                                 // 000
        /// <summary>
        /// K0Constants.SAMPLE_VERSION, 4, is the value to compare with this byte.
        /// </summary>
        public Byte version;                                                // 001

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = STRUCT_SAMPLE_FREE_LEN)]
        public Byte[] free_0;                                               // 002


        /// <summary>
        /// prev and next are Int32 fields, matching the *_prev and *_next pairs in RECORD.
        /// </summary>
        public Int32 prev;                                                  // 004
        public Int32 next;                                                  // 008

        // repetitive data
        public K0DataStructs.ANALYSIS analysis;                                 // 012 - ANALYSIS part

        /// <summary>
        /// 433 bytes of padding. If ANALYSIS grows, this must shrink by the same amount to keep the
        /// sample at 1024 bytes.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = STRUCT_SAMPLE_FREE_1_LEN)]
        public Byte[] free_1;

        /// <summary>
        /// Bytes 1020 to 1023, which end the sample at 1024 bytes.
        /// </summary>
        public Int32 reserved;
    };
}
