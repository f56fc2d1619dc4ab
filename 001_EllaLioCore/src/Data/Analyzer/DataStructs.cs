/*
 * Defines the fixed byte layouts of the data blocks this program exchanges. Length constants give
 * each block's byte count, and nested structs carry StructLayout and MarshalAs attributes so a
 * byte buffer can be mapped onto named fields and back through interop marshalling. Most lengths
 * are built from smaller constants, so changing a shared one such as STRING_DATA_LENGTH resizes
 * every header, operator, infoservice and plant row that uses it. A few structs add small readers
 * over raw fields: flag bits of M64RAW, date conversions, datalogger status tests, and a
 * constructor that builds a calibration frame stamped with today's date. The unit-of-measure
 * tables are static readonly arrays filled once, in declaration order, through
 * ReportStringsManager during type initialization.
 */
using EllaLio.Core.Communication;
using EllaLio.Core.Report;
using MITEVEX.Utility.Core;
using System;
using System.Runtime.InteropServices;

namespace EllaLio.Core.Data.Analyzer
{
    /*
    The content of the structure is serialized in this order:
    o   From the lowest memory address to the highest.
    o   From the least to the most significant byte.
    Typically the least significant from registers containing at least 8bits. 
    Bit 0 (which is also Bit 0 of byte 0) of a register is numbered as the LSB. 
    If not otherwise categorized, bits and byte values should be evaluated as unsigned integer values.
    - Signed integer values are transferred a two’s complement format. 

        Field           MarshalAs           MarshallAsSize
        --------------------------------------------------
        char[n]         ByValTStr           length n char
        --------------------------------------------------
        byte[n]         ByValArray          length n bytes
        char[n]         ByValArray          length n bytes
        int[n]          ByValArray          length n bytes/4
        float[n]        ByValArray          length n bytes/4
        --------------------------------------------------
        byte            --                  1 byte
        int             --                  4 bytes
        uint            --                  4 bytes
        float           --                  4 bytes
    */

    /// <summary>
    /// The data structs taken from the flash memory.
    ///  
    /// 5 CONFIGURATION BLOCKS
    ///  - config0: produced strings (#0)
    ///  - config1: deal strings (#2)
    ///  - config2: user data (#7)
    ///  - config3: device conf (#4)
    ///  - config4: splash screen (#3)
    /// 
    /// 5 DATA BLOCK
    ///  - alarm (#5)
    ///  - maintenance (#13)
    ///  - combustible (#1)
    ///  - calibration (#6)
    ///  - plant (#10)
    /// 
    /// 8 RESULT BLOCKS
    ///  - analysis (#11)
    ///  - calculation (#8)
    ///  - dataOut (#9)
    ///  - record (#12)
    ///  - sample (V1.5.0 -> modbus #xx)
    ///  - datalogger (modbus #xx)
    ///  - VCOM => I have no frame register
    ///  - modbus => modbus V2 register (aka modbus reg)
    /// </summary>
    public class DataStructs
    {
        //
        // size of each type inside the structure
        //
        public const int SIZE_OF_INT = 4;
        /// <summary>
        /// One byte per byte field; the SIZE_OF_* values give the width each primitive takes in the
        /// serialized blocks.
        /// </summary>
        public const int SIZE_OF_BYTE = 1;
        /// <summary>
        /// Two bytes, the width of the ushort fields, such as every crc16 and status word below.
        /// </summary>
        public const int SIZE_OF_SHORT = 2;
        /// <summary>
        /// Two bytes, the size of a .NET char; the text rows below are byte arrays instead, so
        /// their lengths count bytes, not chars.
        /// </summary>
        public const int SIZE_OF_CHAR = 2;
        /// <summary>
        /// Eight bytes, the same as STRUCT_M64RAW_LENGTH: the int value plus the uint flags word of
        /// M64RAW.
        /// </summary>
        public const int SIZE_OF_M64 = 8;

        //
        // STRUCT CONFIGURATION
        //

        //FLASH_DATA_SIZE
        public const int FLASH_DATA_PAGE_SIZE = 256;

        //STRUCTS_CONFIGURATION_T_TYPE
        public const int STRUCT_CONFIGURATION_TYPE_SIZE = 3;

        //STRUCTS_CONFIGURATION_0_T_PASSWORD_1_LENGTH
        public const int STRUCT_CONFIGURATION_0_PASSWORD_1_LENGTH = 5;

        //STRUCTS_CONFIGURATION_0_T_PASSWORD_2_LENGTH
        public const int STRUCT_CONFIGURATION_0_PASSWORD_2_LENGTH = 5;

        //STRUCTS_CONFIGURATION_0_T_SERNUM_LENGTH
        public const int STRUCT_CONFIGURATION_0_SERNUM_LENGTH = 9;

        //STRUCTS_CONFIGURATION_0_T_MODEL_LENGTH
        public const int STRUCT_CONFIGURATION_0_MODEL_LENGTH = 49;

        // takes the flash
        //STRUCTS_CONFIGURATION_1_T_SPLASHSCREEN_ROW_LENGTH
        public const int STRUCT_CONFIGURATION_1_SPLASHSCREEN_ROW_LENGTH = 2;

        //STRUCTS_CONFIGURATION_1_T_FREE_LENGTH
        //  54 x 2 + sizeof(uint16) = 110 + 2 = 112
        //  total size is STRUCT_CONFIGURATION_1_FREE_LENGTH + SPLASHSCREEN_ROW_T_SIZE * 2 + 2 = 145 + 112 = 257 -> 256 (+1 is flash size)
        public const int STRUCT_CONFIGURATION_1_FREE_LENGTH = 145;

        //STRUCTS_CONFIGURATION_2_T_PASSWORD_1_LENGTH
        public const int STRUCT_CONFIGURATION_2_PASSWORD_1_LENGTH = 5;

        //STRUCTS_CONFIGURATION_2_T_PASSWORD_2_LENGTH
        public const int STRUCT_CONFIGURATION_2_PASSWORD_2_LENGTH = 5;

        //STRUCTS_CONFIGURATION_2_T_SERNUM_LENGTH
        public const int STRUCT_CONFIGURATION_2_SERNUM_LENGTH = 9;

        //STRUCTS_CONFIGURATION_2_T_MODEL_LENGTH
        public const int STRUCT_CONFIGURATION_2_MODEL_LENGTH = 49;

        // takes the flash
        //STRUCTS_CONFIGURATION_3_T_SPLASHSCREEN_ROW_LENGTH
        public const int STRUCT_CONFIGURATION_3_SPLASHSCREEN_ROW_LENGTH = 2;

        //STRUCTS_CONFIGURATION_3_T_FREE_LENGTH
        public const int STRUCT_CONFIGURATION_3_FREE_LENGTH = 145;
        //total size is STRUCT_CONFIGURATION_3_FREE_LENGTH + SPLASHSCREEN_ROW_T_SIZE * 2 + 2 = 145 + 112 = 257 -> 256 (+1 is flash size)

        // STRUCTS_SPLASHSCREEN_ROW_T_SIZE
        public const int STRUCT_SPLASHSCREEN_ROW_T_SIZE = (sizeof(byte) * STRUCT_SPLASHSCREEN_ROW_T_STR_LENGTH) +
                                                          sizeof(byte) +
                                                          sizeof(int); // 49 + 5 = 54

        // STRUCTS_SPLASHSCREEN_ROW_T_STR_LENGTH
        public const int STRUCT_SPLASHSCREEN_ROW_T_STR_LENGTH = 49;

        // takes the flash
        //STRUCTS_CONFIGURATION_4_T_FW_LENGTH
        public const int STRUCT_CONFIGURATION_4_FW_LENGTH = 5;

        //STRUCTS_CONFIGURATION_4_T_PROTOCOL_LENGTH
        public const int STRUCT_CONFIGURATION_4_PROTOCOL_LENGTH = 7;

        // STRUCTS_CONFIGURATION_T_PATTERN
        public const byte CONFIG_PATTERN = 0xAA;

        #region ALARM

        //
        // ALARMS
        //

        //STRUCTS_SINGLE_ALARM_T_SIZE
        public const int STRUCT_SINGLE_ALARM_LENGTH = 8;

        //STRUCTS_ALARM_T_SIZE
        public const int STRUCT_ALARM_LENGTH = 512;

        //STRUCTS_ALARM_0_T_FREE_LENGTH
        public const int STRUCT_ALARM_0_FREE_LENGTH = 2;

        //STRUCTS_ALARM_1_T_FREE_LENGTH
        public const int STRUCT_ALARM_1_FREE_LENGTH = 416;

        // STRUCTS_ALARM_T_PATTERN
        public const byte ALARM_PATTERN = 0xAA;

        #endregion ALARM


        #region HEADER

        //
        // HEADER
        //

        //STRUCTS_HEADER_T_SIZE
        public const int STRUCT_HEADER_LENGTH = STRUCT_HEADER_ROW_LENGTH * 6 + // 294
                                                              STRUCT_HEADER_FREE_LENGTH; // 512

        //STRUCTS_HEADER_T_ROW_LENGTH
        public const int STRUCT_HEADER_ROW_LENGTH = STRING_DATA_LENGTH;

        //STRUCTS_HEADER_T_FREE_LENGTH
        public const int STRUCT_HEADER_FREE_LENGTH = 218;

        #endregion HEADER


        #region OPERATOR

        //
        // OPERATOR
        //

        //STRUCTS_OPERATOR_T_SIZE
        public const int STRUCT_OPERATOR_LENGTH = STRUCT_OPERATOR_ROW_LENGTH * 8 + // 392
                                                              STRUCT_OPERATOR_FREE_LENGTH; // 512

        //STRUCTS_OPERATOR_T_ROW_LENGTH
        public const int STRUCT_OPERATOR_ROW_LENGTH = STRING_DATA_LENGTH; // 49

        //STRUCTS_OPERATOR_T_FREE_LENGTH
        public const int STRUCT_OPERATOR_FREE_LENGTH = 120;

        #endregion OPERATOR


        #region INFOSERVICE

        // 
        // INFOSERVICE
        //

        //STRUCTS_INFOSERVICE_T_SIZE
        public const int STRUCT_INFOSERVICE_LENGTH = STRUCT_INFOSERVICE_ROW_LENGTH * 6 + // 294
                                                                STRUCT_INFOSERVICE_FREE_LENGTH; // 512

        //STRUCTS_INFOSERVICE_T_ROW_LENGTH
        public const int STRUCT_INFOSERVICE_ROW_LENGTH = STRING_DATA_LENGTH; // 49

        //STRUCTS_INFOSERVICE_T_FREE_LENGTH
        public const int STRUCT_INFOSERVICE_FREE_LENGTH = 218;

        #endregion INFOSERVICE


        #region MAINTENANCE

        // 
        // MAINTENACE
        //

        // STRUCTS_IDN_ZIV_CODE_T
        public const int STRUCT_IDN_ZIV_CODE_LENGTH = STRUCT_IDN_MANUF_LENGTH + // 3
                                                      STRUCT_IDN_PCODE_LENGTH + // 7
                                                      STRUCT_IDN_SERNUM_LENGTH + // 5
                                                      STRUCT_IDN_CENTER_LENGTH + // 4
                                                      STRUCT_IDN_MONTH_LENGTH + // 3
                                                      STRUCT_IDN_YEAR_LENGTH; // 3 = 25

        //STRUCTS_IDN_ZIV_CODE_T__MANUF_LENGTH
        public const int STRUCT_IDN_MANUF_LENGTH = 3;
        //STRUCTS_IDN_ZIV_CODE_T__PCODE_LENGTH
        public const int STRUCT_IDN_PCODE_LENGTH = 7;
        //STRUCTS_IDN_ZIV_CODE_T__SERNUM_LENGTH
        public const int STRUCT_IDN_SERNUM_LENGTH = 5;
        //STRUCTS_IDN_ZIV_CODE_T__CENTER_LENGTH
        public const int STRUCT_IDN_CENTER_LENGTH = 4;
        //STRUCTS_IDN_ZIV_CODE_T__MONTH_LENGTH
        public const int STRUCT_IDN_MONTH_LENGTH = 3;
        //STRUCTS_IDN_ZIV_CODE_T__YEAR_LENGTH
        public const int STRUCT_IDN_YEAR_LENGTH = 3;

        //STRUCTS_MAINTENACE_T_SIZE 
        public const int STRUCT_MAINTENANCE_LENGTH = 256;

        //STRUCTS_MAINTENANCE_T_FREE_LENGTH
        public const int STRUCT_MAINTENANCE_FREE_LENGTH = 202;

        // STRUCTS_MAINTENANCE_T_PATTERN
        public const byte MAINTENANCE_PATTERN = 0xAA;

        #endregion Maintenance


        #region COMBUSTIBLE

        //
        // COMBUSTIBLE
        //

        public const int STRUCT_M64RAW_LENGTH = sizeof(int) + sizeof(uint);

        //STRUCTS_COMBUSTIBLE_T_SIZE
        public const int STRUCT_COMBUSTIBLE_LENGTH = 256;

        //STRUCTS_COMBUSTIBLE_T_NAME_LENGTH
        public const int STRUCT_COMBUSTIBLE_NAME_LENGTH = 49;

        //STRUCTS_COMBUSTIBLE_T_FREE_LENGTH
        public const int STRUCT_COMBUSTIBLE_FREE_LENGTH = 121;

        //STRUCTS_COMBUSTIBLE_T_PATTERN
        public const byte COMBUSTIBLE_PATTERN = 0xAA;

        //STRUCTS_COMBUSTIBLE_T_PATTERN_INDEX
        public const byte COMBUSTIBLE_PATTERN_INDEX = 1;

        #endregion


        #region CALIBRATION

        // STRUCT_CALIB_T_PATTERN
        public const byte CALIB_PATTERN = 0xAA;

        #region SENSOR: 4 tables for NO, SO, CO, CxHy

        // STRUCTS_SENS_FIRM_LEN
        public const int STRUCT_SENS_FIRM_LEN = 10;

        // STRUCTS_SENSOR_DATA_T__SIZE
        public const int STRUCT_SENSOR_DATA_LENGTH = 204;

        // STRUCTS_SENS_CALIB_LENGTH
        public const int STRUCT_SENS_CALIB_LENGTH = 4 * sizeof(byte) + // index - day - month - year 
                                                        sizeof(float) // Tcal
                                                        + STRUCT_SENS_CALIB_FREE * sizeof(int) // coeff
                                                        + 2 * sizeof(ushort); // status - check = 104

        // STRUCTS_SENS_CALIB_FREE
        public const int STRUCT_SENS_CALIB_FREE = 23;

        // STRUCTS_TAB_1_GAS_FREE
        public const int STRUCT_TAB_1_GAS_FREE = 16;

        // STRUCTS_TAB_2_GAS_FREE
        public const int STRUCT_TAB_2_GAS_FREE = 4;

        // STRUCTS_TAB_4_GAS_FREE
        public const int STRUCT_TAB_4_GAS_FREE = 5;

        // STRUCTS_STATS_LENGTH
        public const int STRUCT_STATS_LENGTH = 576;

        /// <summary>
        /// Expected status word for a one-gas calibration table. Each OK value is
        /// SENS_CALIB_STATUS_NOK (0xFFFF) with its low bits cleared: the lowest two bits here
        /// (0xFFFF − 0x3 = 0xFFFC). All four values fit in 16 bits, so they compare directly with
        /// the ushort status fields of the SENSOR_CALIB layouts.
        /// </summary>
        public const uint SENS_CALIB_1_GAS_STATUS_OK = 0xFFFC;
        /// <summary>
        /// Two-gas value: 0xFFFF with its lowest three bits cleared (0xFFFF − 0x7 = 0xFFF8).
        /// </summary>
        public const uint SENS_CALIB_2_GAS_STATUS_OK = 0xFFF8;
        /// <summary>
        /// Four-gas value: 0xFFFF with its lowest five bits cleared (0xFFFF − 0x1F = 0xFFE0).
        /// </summary>
        public const uint SENS_CALIB_4_GAS_STATUS_OK = 0xFFE0;
        /// <summary>
        /// All sixteen bits set, the value of a status word in which no bit has been cleared.
        /// </summary>
        public const uint SENS_CALIB_STATUS_NOK = 0xFFFF;

        #region SENSOR_DATA
        
        // STRUCTS_SENSITIVITY_T__SIZE
        public const int STRUCT_SENSITIVITY_LENGTH = 24;

        // STRUCTS_SENSOR_T_PATTERN
        public const byte SENSOR_PATTERN = 0xAA;

        #endregion SENSOR_DATA


        #endregion SENSOR: 4 tables for NO, SO, CO, CxHy CO2

        #endregion


        #region PLANT

        //
        // PLANT
        //

        // STRUCTS_DATE_T__SIZE
        public const int STRUCT_DATE_DATA_LENGTH = 6;

        //STRUCTS_PLANT_T_SIZE
        public const int STRUCT_PLANT_LENGTH = sizeof(ushort) + sizeof(byte) + // number, version
                                               STRUCT_DATE_DATA_LENGTH + // 6
                                               PLANT_FREE_0_LEN + // 3
                                               sizeof(int) + // customer
                                               sizeof(ushort) + // altitude
                                               sizeof(byte) + sizeof(byte) + // rh_air, combustible
                                               15 * STRING_DATA_LENGTH + // operator, client, burner, meters
                                               sizeof(byte); // free1 = 756

        //STRUCTS_PLANT_T__FREE_0_LEN
        public const int PLANT_FREE_0_LEN = 3;

        //STRUCTS_PLANT_T__SERNUM_PROBE_LEN
        public const int SERNUM_PROBE_LEN = 9;

        #endregion PLANT

        #region DRAFT

        //
        // DRAFT
        //

        //STRUCTS_DRAFT_T_SIZE
        public const int STRUCT_DRAFT_LENGTH = 3 * STRUCT_M64RAW_LENGTH + // 3*8 = 24 
                                               STRUCT_DATE_DATA_LENGTH + // 6
                                               sizeof(byte) * SERNUM_PROBE_LEN + // 9
                                               sizeof(byte); // 1 = 40

        #endregion DRAFT


        #region SMOKE

        //
        // SMOKE
        //

        //STRUCTS_SMOKE_T_SIZE
        public const int STRUCT_SMOKE_LENGTH = 4 * sizeof(byte) +
                                               STRUCT_DATE_DATA_LENGTH +
                                               STRUCT_SMOKE_FREE_LENGTH;

        //STRUCTS_SMOKE_T_FREE_LENGTH
        public const int STRUCT_SMOKE_FREE_LENGTH = 2;

        #endregion SMOKE


        #region AMBIENT_GAS

        //
        // AMBIENT GAS
        //

        //STRUCTS_AMBIENT_GAS_T_SIZE
        public const int STRUCT_AMBIENT_GAS_LENGTH = STRUCT_M64RAW_LENGTH + // 8
                                                     STRUCT_DATE_DATA_LENGTH + // 6
                                                     SERNUM_PROBE_LEN + // 9 
                                                     sizeof(byte); // 1 = 24

        #endregion AMBIENT_GAS


        #region IONIZATION

        //
        // IONIZATION
        //

        // DEPRECATED
        //STRUCTS_IONIZ_T_SIZE
        public const int STRUCT_IONIZ_LENGTH = STRUCT_M64RAW_LENGTH + // 8
                                               STRUCT_DATE_DATA_LENGTH + // 6
                                               SERNUM_PROBE_LEN + // 9 
                                               sizeof(byte); // 1 = 24

        #endregion IONIZATION


        #region PITOT

        //
        // PITOT
        //

        //STRUCTS_PITOT_T_SIZE
        public const int STRUCT_PITOT_LENGTH = 3 * STRUCT_M64RAW_LENGTH +
                                               sizeof(ushort) + // K
                                               sizeof(ushort) + // altitude
                                               STRUCT_DATE_DATA_LENGTH +
                                               sizeof(byte) + sizeof(byte); // 1 + 1 = 36



        #endregion PITOT
        

        #region TIGHTNESS

        //
        // TIGHTNESS
        //

        //STRUCTS_TIGHTNESS_T_SIZE
        public const int STRUCT_TIGHTNESS_LENGTH = sizeof(byte) +
                                                   STRUCT_DATE_DATA_LENGTH +
                                                   sizeof(byte) + 
                                                   sizeof(byte) + 
                                                   sizeof(byte) +
                                                   sizeof(ushort) + 
                                                   sizeof(ushort) + 
                                                   sizeof(ushort) +
                                                   sizeof(ushort) +
                                                   sizeof(byte) + 
                                                   sizeof(byte) + // 20
                                                   STRUCT_M64RAW_LENGTH +
                                                   STRUCT_M64RAW_LENGTH +
                                                   STRUCT_M64RAW_LENGTH + 
                                                   STRUCT_M64RAW_LENGTH +
                                                   STRUCT_M64RAW_LENGTH +
                                                   STRUCT_M64RAW_LENGTH +
                                                   STRUCT_M64RAW_LENGTH +
                                                   STRUCT_M64RAW_LENGTH; // 8*8 = 64 + 20 = 84

        #endregion TIGHTNESS


        #region TEMPERATUTE

        //
        // TEMPERATURE
        //

        //STRUCTS_TEMPERATURE_T_SIZE
        public const int STRUCT_TEMPERATURE_LENGTH = 3 * STRUCT_M64RAW_LENGTH +
                                                     STRUCT_DATE_DATA_LENGTH + 
                                                     STRUCT_TEMPERATURE_FREE_LENGTH; // 3*8=24 + 6 + 2 = 32

        //STRUCTS_TEMPERATURE_T_FREE_LENGTH
        public const int STRUCT_TEMPERATURE_FREE_LENGTH = 2;

        #endregion TEMPERATURE


        #region PRESSURE

        //
        // PRESSURE
        //

        //STRUCTS_PRESSURE_T_SIZE
        public const int STRUCT_PRESSURE_LENGTH = STRUCT_M64RAW_LENGTH +
                                                  STRUCT_DATE_DATA_LENGTH + 
                                                  sizeof(byte) * SERNUM_PROBE_LEN + 
                                                  sizeof(byte); // 8 + 6 + 9 + 1 = 24 

        #endregion PRESSURE


        #region THERMAL_POWER

        //
        // THERMAL POWER
        //

        //STRUCTS_THERMAL_POWER_T_SIZE
        public const int STRUCT_THERMAL_POWER_LENGTH = sizeof(int) +
                                                       STRUCT_DATE_DATA_LENGTH +
                                                       STRUCT_THERMAL_POWER_FREE_LENGTH; // 4 + 6 + 2 = 12

        //STRUCTS_THERMAL_POWER_T_FREE_LENGTH
        public const int STRUCT_THERMAL_POWER_FREE_LENGTH = 2;

        #endregion THERMAL_POWER


        #region SAMPLE

        //
        // SAMPLE
        //

        //STRUCTS_ANALYSIS_FIRST_PART_LENGTH
        public const int STRUCT_ANALYSIS_FIRST_PART_LENGTH = 512;

        //STRUCTS_RECORD_T_SIZE
        public const int STRUCT_RECORD_LENGTH = 1024;

        //STRUCTS_RECORD_FREE_SEN
        public const int STRUCT_RECORD_FREE_LEN = 2;

        //STRUCTS_SAMPLE_T_SIZE
        public const int STRUCT_SAMPLE_LENGTH = 1024;

        #endregion SAMPLE


        #region VERSION

        //
        // VERSION
        //

        // STRUCTS_VERSION_HW_T__LEN
        public const int STRUCT_VERSION_HW_LENGTH = 2;

        //STRUCTS_VCOM_DATA_VERSION_T_LEN
        public const int STRUCT_VCOM_DATA_VERSION_T_LENGTH = 2 * sizeof(byte) + STRUCT_VERSION_HW_LENGTH + 
                                                             sizeof(byte) +
                                                             STRUCT_CONFIGURATION_TYPE_SIZE +
                                                             STRUCT_VCOM_DATA_VERSION_T_PROD_SERNUM_LENGTH +
                                                             STRUCT_VCOM_DATA_VERSION_T_PROD_MODEL_LENGTH +
                                                             sizeof(byte) +
                                                             STRUCT_CONFIGURATION_TYPE_SIZE +
                                                             STRUCT_VCOM_DATA_VERSION_T_DEAL_SERNUM_LENGTH +
                                                             STRUCT_VCOM_DATA_VERSION_T_DEAL_MODEL_LENGTH +
                                                             sizeof(byte) +
                                                             10 * sizeof(byte) +
                                                             sizeof(byte); // 140
        // STRUCTS_VCOM_DATA_VERSION_T_PROD_SERNUM_LENGTH
        public const int STRUCT_VCOM_DATA_VERSION_T_PROD_SERNUM_LENGTH = 9;

        // STRUCTS_VCOM_DATA_VERSION_T_PROD_MODEL_LENGTH
        public const int STRUCT_VCOM_DATA_VERSION_T_PROD_MODEL_LENGTH = 49;

        // STRUCTS_VCOM_DATA_VERSION_T_DEAL_SERNUM_LENGTH
        public const int STRUCT_VCOM_DATA_VERSION_T_DEAL_SERNUM_LENGTH = 9;

        // STRUCTS_VCOM_DATA_VERSION_T_DEAL_MODEL_LENGTH
        public const int STRUCT_VCOM_DATA_VERSION_T_DEAL_MODEL_LENGTH = 49;

        //STRUCTS_VERSION_FW_T_LEN
        public const int STRUCT_VERSION_FW_LENGTH = STRUCT_VERSION_FW_VERSION_LEN +
                                                    STRUCT_VERSION_FW_PROTOCOL_LEN +
                                                    sizeof(int);

        //STRUCTS_VERSION_FW_T_VERSION_LEN
        public const int STRUCT_VERSION_FW_VERSION_LEN = 5;

        //STRUCTS_VERSION_FW_T_PROTOCOL_LEN
        public const int STRUCT_VERSION_FW_PROTOCOL_LEN = 7;

        //STRUCTS_VCOM_VERSION_SYSTEM_T_LEN
        public const int STRUCT_VCOM_VERSION_SYSTEM_T_LENGTH = STRUCT_VERSION_HW_LENGTH +
                                                               STRUCT_VCOM_VERSION_SYSTEM_T_FREE_LEN +
                                                               2 * STRUCT_VERSION_FW_LENGTH +
                                                               STRUCT_VCOM_VERSION_SYSTEM_T_PRODUCT_CODE_LEN; // 2 + 2 + 2x16 + 12 = 48 

        //STRUCTS_VCOM_VERSION_SYSTEM_T_FREE_LEN
        public const int STRUCT_VCOM_VERSION_SYSTEM_T_FREE_LEN = 2;

        //STRUCTS_VCOM_VERSION_SYSTEM_T_PRODUCT_CODE_LEN
        public const int STRUCT_VCOM_VERSION_SYSTEM_T_PRODUCT_CODE_LEN = 12;

        #endregion VERSION
        

        #region RESULT DATALOGGER

        //
        // RESULT DATALOGGER
        //

        //STRUCT_ANALYSIS_AVG_RANGE_SIZE
        public const int STRUCT_ANALYSIS_AVG_RANGE_SIZE = sizeof(ushort) + sizeof(ushort); 

        //STRUCT_DATALOGGER_SAMPLE_SIZE
        public const int STRUCT_DATALOGGER_SAMPLE_SIZE = sizeof(byte) * 2 +
                                                         sizeof(ushort) * 2 +
                                                         sizeof(int) * 2 + // 2 + 4 + 8 = 14
                                                         STRUCT_DATA_OUTPUT_FREE_LENGTH; // 16

        // STRUCTS_DATA_OUTPUT_FREE_LENGTH
        public const int STRUCT_DATA_OUTPUT_FREE_LENGTH = 2;

        #endregion RESULT DATALOGGER

        #region STRUCTS_SINGLE_ALARM_T_TYPE

        /// <summary>
        /// 256 bytes, the same value as STRUCT_COMBUSTIBLE_LENGTH and FLASH_DATA_PAGE_SIZE.
        /// </summary>
        public const int STRUCT_FUEL_LENGTH = 256;

        //STRUCTS_DLOG_PERIOD_FREE_LEN
        public const int STRUCT_DLOG_PERIOD_FREE_LEN = 15;

        //STRUCTS_DLOG_SAMPLE_FREE_LEN
        public const int STRUCT_DLOG_SAMPLE_FREE_LEN = 14;

        //DATALOGGER_24H_SECONDS
        public const int DATALOGGER_24H_SECONDS = 24 * 60 * 60;

        #endregion STRUCTS_SINGLE_ALARM_T_TYPE

        #region SENSORS

        /*****************************/
        /*****************************/
        /***** STRUCT SENSOR         */
        /*****************************/
        /*****************************/

        //STRUCTS_SENS_ID_LENGHT
        public const int STRUCT_SENS_ID_LENGTH = 72;

        //STRUCTS_SENS_INT_FREE
        public const int STRUCT_SENS_INT_FREE = 14;

        #endregion SENSOR


        #region RESULT MODBUS AUX

        // NDIR resp system
        //STRUCTS_NDIR_RESP_SYSTEM_ID_SN_LEN
        public const int NDIR_RESP_SYSTEM_ID_SN_LEN = 7;

        //STRUCTS_NDIR_RESP_SYSTEM_ID_HWREV_LEN
        public const int NDIR_RESP_SYSTEM_ID_HWREV_LEN = 3;

        #endregion RESULT MODBUS AUX

        #region OPERATOR

        /// <summary>
        /// Eight slots, one for each of the row_0 to row_7 fields of OPERATOR.
        /// STRUCT_OPERATOR_LENGTH is built from the same count: 8 × 49 + 120 = 512.
        /// </summary>
        public const int STRUCT_OPERATOR_MAX_SLOTS = 8;

        #endregion OPERATOR


        //TIME_SECONDS_PER_HOUR
        public const ushort SECONDS_PER_HOUR = 3600;

        //TIME_SECONDS_PER_MIN
        public const ushort SECONDS_PER_MIN = 60;

        //TIME_MINS_PER_HOUR
        public const ushort MINS_PER_HOUR = 60;

        //STRING_DATA_LENGHT --> STRUCTS_DATA_60_LENGTH
        public const int STRING_DATA_LENGTH = 49;

        //STRING_UTF8_LENGTH
        public const int STRING_UTF8_LENGTH = (STRING_DATA_LENGTH - 1) / 2; // 49 - nullchar / 2 = 24 

        //MODBUS_FLASH_ID_SIZE
        public const int MODBUS_FLASH_ID_SIZE = 3 * 16 + // 48
                                   sizeof(uint) * 3 + // 4*3 = 12, 48+12 = 60 
                                   2 * 16 + // 2x16 = 32, 60 + 32 = 92
                                   4 * sizeof(byte) + // 4, 92 + 4 = 96
                                   2 * sizeof(ushort) + 16; // 4 + 16, 96 + 20 = 116


        #region NEW ADDITIONAL DATA

        //STATISTIC_STRUCT_LENGTH_V2
        public const int STATISTIC_STRUCT_LENGTH_V2 = 0x240;

        //STATISTIC_DATALOGGER_MODE_MAX
        public const int STATISTIC_DATALOGGER_MODE_MAX = 0x08;

        //STATISTIC_TIGHTNESS_MODE_MAX
        public const int STATISTIC_TIGHTNESS_MODE_MAX = 0x08;

        #endregion NEW ADDITIONAL DATA

        //STATISTIC_MEASURE
        public const int STATISTIC_MEASURE_LENGTH = 36;

        //STATISTIC_MEASURE
        public const int STATISTIC_MEASURE_MAX = 12;


        #region MEASURE UNITS

        /// <summary>
        /// Unit list for oxygen: percent only. Each _U array holds enum values, and its paired
        /// string array is produced from it. The _U field must stay above its string field, because
        /// static initializers run in textual order and a reordered pair would pass a still-null
        /// array to GetMUTrans.
        /// </summary>
        public static readonly UNIT_GAS_ENUM[] MU_O2_CONCENTRATION_U = new UNIT_GAS_ENUM[] { UNIT_GAS_ENUM.UNIT_pct };
        /// <summary>
        /// Computed once during type initialization. An exception thrown by GetMUTrans here or in
        /// any later initializer would surface as a TypeInitializationException on any later use of
        /// DataStructs.
        /// </summary>
        public static readonly string[] MU_O2_CONCENTRATION = ReportStringsManager.GetMUTrans(MU_O2_CONCENTRATION_U);

        /// <summary>
        /// Shared list of nine concentration units. The CO, NO, SO, H2S, CO2IR, COIR, HCIR, NH3 and
        /// H2 lists all point at this same array instance, so its order fixes their indices too;
        /// ppm sits at index 0, which MU_NO_CONCENTRATION_PPM_INDEX relies on.
        /// </summary>
        public static readonly UNIT_GAS_ENUM[] MU_STANDARD_CONCENTRATION_U = new UNIT_GAS_ENUM[]
        {
            UNIT_GAS_ENUM.UNIT_ppm,
            UNIT_GAS_ENUM.UNIT_mg_Nm3,
            UNIT_GAS_ENUM.UNIT_mg_kWh,
            UNIT_GAS_ENUM.UNIT_g_GJ,
            UNIT_GAS_ENUM.UNIT_g_Nm3,
            UNIT_GAS_ENUM.UNIT_g_kWh,
            UNIT_GAS_ENUM.UNIT_pct,
            UNIT_GAS_ENUM.UNIT_GAS_ng_J,
            UNIT_GAS_ENUM.UNIT_g_bhp_hr
        };
        /// <summary>
        /// Strings for the standard list. Each per-gas string array below calls GetMUTrans again on
        /// the same enum array instead of reusing this result.
        /// </summary>
        public static readonly string[] MU_STANDARD_CONCENTRATION = ReportStringsManager.GetMUTrans(MU_STANDARD_CONCENTRATION_U);

        /// <summary>
        /// An alias, not a copy. readonly only freezes the reference, so writing an element through
        /// any alias changes every gas list that shares MU_STANDARD_CONCENTRATION_U.
        /// </summary>
        public static readonly UNIT_GAS_ENUM[] MU_CO_CONCENTRATION_U = MU_STANDARD_CONCENTRATION_U;
        /// <summary>
        /// Gets its own GetMUTrans result, computed from the shared enum list.
        /// </summary>
        public static readonly string[] MU_CO_CONCENTRATION = ReportStringsManager.GetMUTrans(MU_CO_CONCENTRATION_U);

        /// <summary>
        /// Same shared array as the standard list; its ppm position is recorded just below.
        /// </summary>
        public static readonly UNIT_GAS_ENUM[] MU_NO_CONCENTRATION_U = MU_STANDARD_CONCENTRATION_U;
        public static readonly string[] MU_NO_CONCENTRATION = ReportStringsManager.GetMUTrans(MU_NO_CONCENTRATION_U);
        /// <summary>
        /// Index 0 of MU_NO_CONCENTRATION_U, which is UNIT_ppm because the shared standard list
        /// starts with ppm. Moving ppm within that list would leave this value pointing at another
        /// unit.
        /// </summary>
        public static readonly int MU_NO_CONCENTRATION_PPM_INDEX = 0;

        public static readonly UNIT_GAS_ENUM[] MU_SO_CONCENTRATION_U = MU_STANDARD_CONCENTRATION_U;
        public static readonly string[] MU_SO_CONCENTRATION = ReportStringsManager.GetMUTrans(MU_SO_CONCENTRATION_U);

        /// <summary>
        /// The hydrocarbon list differs from the standard one: only ppm and percent, in that order,
        /// so index 1 here is percent, not mg/Nm3.
        /// </summary>
        public static readonly UNIT_GAS_ENUM[] MU_CxHy_CONCENTRATION_U = new UNIT_GAS_ENUM[] { UNIT_GAS_ENUM.UNIT_ppm, UNIT_GAS_ENUM.UNIT_pct };
        public static readonly string[] MU_CxHy_CONCENTRATION = ReportStringsManager.GetMUTrans(MU_CxHy_CONCENTRATION_U);

        public static readonly UNIT_GAS_ENUM[] MU_H2S_CONCENTRATION_U = MU_STANDARD_CONCENTRATION_U;
        public static readonly string[] MU_H2S_CONCENTRATION = ReportStringsManager.GetMUTrans(MU_H2S_CONCENTRATION_U);

        public static readonly UNIT_GAS_ENUM[] MU_CO2IR_CONCENTRATION_U = MU_STANDARD_CONCENTRATION_U;
        public static readonly string[] MU_CO2IR_CONCENTRATION = ReportStringsManager.GetMUTrans(MU_CO2IR_CONCENTRATION_U);

        public static readonly UNIT_GAS_ENUM[] MU_COIR_CONCENTRATION_U = MU_STANDARD_CONCENTRATION_U;
        public static readonly string[] MU_COIR_CONCENTRATION = ReportStringsManager.GetMUTrans(MU_COIR_CONCENTRATION_U);

        public static readonly UNIT_GAS_ENUM[] MU_HCIR_CONCENTRATION_U = MU_STANDARD_CONCENTRATION_U;
        public static readonly string[] MU_HCIR_CONCENTRATION = ReportStringsManager.GetMUTrans(MU_HCIR_CONCENTRATION_U);

        public static readonly UNIT_GAS_ENUM[] MU_NH3_CONCENTRATION_U = MU_STANDARD_CONCENTRATION_U;
        public static readonly string[] MU_NH3_CONCENTRATION = ReportStringsManager.GetMUTrans(MU_NH3_CONCENTRATION_U);

        public static readonly UNIT_GAS_ENUM[] MU_H2_CONCENTRATION_U = MU_STANDARD_CONCENTRATION_U;
        public static readonly string[] MU_H2_CONCENTRATION = ReportStringsManager.GetMUTrans(MU_H2_CONCENTRATION_U);

        /// <summary>
        /// Seven pressure units, with hPa at index 0 and psi last.
        /// </summary>
        public static readonly UNIT_PRESS_ENUM[] MU_PRESSURE_U = new UNIT_PRESS_ENUM[]
        {
            UNIT_PRESS_ENUM.UNIT_hPa,
            UNIT_PRESS_ENUM.UNIT_Pa,
            UNIT_PRESS_ENUM.UNIT_mbar,
            UNIT_PRESS_ENUM.UNIT_mmH2O,
            UNIT_PRESS_ENUM.UNIT_mmHg,
            UNIT_PRESS_ENUM.UNIT_inH2O,
            UNIT_PRESS_ENUM.UNIT_psi
        };
        public static readonly string[] MU_PRESSURE = ReportStringsManager.GetMUTrans(MU_PRESSURE_U);

        /// <summary>
        /// Two temperature units: Celsius at index 0 and Fahrenheit at index 1.
        /// </summary>
        public static readonly UNIT_TEMP_ENUM[] MU_TEMPERATURE_U = new UNIT_TEMP_ENUM[] { UNIT_TEMP_ENUM.UNIT_TEMP_oC, UNIT_TEMP_ENUM.UNIT_TEMP_oF };
        public static readonly string[] MU_TEMPERATURE = ReportStringsManager.GetMUTrans(MU_TEMPERATURE_U);

        /// <summary>
        /// The labels from here to MU_VOLUMEFLOW are literal strings that do not go through
        /// ReportStringsManager, so they keep the same text whatever GetMUTrans returns for the
        /// enum-based lists.
        /// </summary>
        public static readonly string[] MU_ALTITUDE = new string[] { "m", "ft" };
        /// <summary>
        /// A single placeholder label of five dashes.
        /// </summary>
        public static readonly string[] MU_EMPTY = new string[] { "-----" };
        /// <summary>
        /// Four velocity labels: two metric units first, then two imperial ones.
        /// </summary>
        public static readonly string[] MU_VELOCITY = new string[] { "m/s", "km/h", "fpm", "mph" };
        public static readonly string[] MU_I_ION = new string[] { "uA" };
        /// <summary>
        /// Time labels in ascending order: seconds, minutes, hours.
        /// </summary>
        public static readonly string[] MU_TIME = new string[] { "s", "m", "h" };
        public static readonly string[] MU_DENSITY = new string[] { "kg/m3" };
        public static readonly string[] MU_TIGHTNESS = new string[] { "dm3/h" };
        public static readonly string[] MU_VOLUME = new string[] { "dm3", "l" };
        public static readonly string[] MU_MASSFLOW = new string[] { "kg/h" };
        /// <summary>
        /// Holds the superscript character ³, unlike MU_DENSITY, which writes m3 with a plain
        /// digit.
        /// </summary>
        public static readonly string[] MU_VOLUMEFLOW = new string[] { "m³/h" };

        /// <summary>
        /// A one-element array left at the enum's default, the value zero. The flow unit is
        /// therefore whatever UNIT_FLOW_ENUM assigns to 0.
        /// </summary>
        public static readonly UNIT_FLOW_ENUM[] MU_FLOW_U = new UNIT_FLOW_ENUM[1];
        /// <summary>
        /// Derived from that single default entry.
        /// </summary>
        public static readonly string[] MU_FLOW = ReportStringsManager.GetMUTrans(MU_FLOW_U);

        /// <summary>
        /// The percent sign is written directly here rather than produced from
        /// UNIT_GAS_ENUM.UNIT_pct.
        /// </summary>
        public static readonly string[] MU_CARBON_TENOR_CONCENTRATION = new string[] { "%" };

        #endregion MEASURE UNITS


        /// <summary>
        ///
        /// 5 CONFIGURATION BLOCKS
        /// 
        /// </summary>
        #region CONFIGURATION BLOCKS

        #region CONFIGURATION TYPE

        //STRUCTS_CONFIGURATION_T_TYPE
        [StructLayout(LayoutKind.Sequential, Size = STRUCT_CONFIGURATION_TYPE_SIZE)]
        public struct CONFIGURATION_TYPE
        {
            /// <summary>
            /// Three bytes in total, fixed by Size = STRUCT_CONFIGURATION_TYPE_SIZE: the family
            /// first, then the trademark and dealer bytes. VCOM_VERSION_DATA_T embeds this type
            /// twice, and its 140-byte length constant counts 3 bytes for each.
            /// </summary>
            public PRODUCT_FAMILY_ENUM product_family;

            public byte trademark;

            public byte dealer;

            /// <summary>
            /// Assigns all three fields, as a struct constructor must before it returns.
            /// </summary>
            public CONFIGURATION_TYPE(PRODUCT_FAMILY_ENUM family, byte tradeMk, byte dealr)
            {
                product_family = family;
                trademark = tradeMk;
                dealer = dealr;
            }

            /// <summary>
            /// Compares field by field through the inherited ValueType.Equals, since the struct
            /// declares no Equals of its own.
            /// </summary>
            public static bool operator ==(CONFIGURATION_TYPE c1, CONFIGURATION_TYPE c2)
            {
                return c1.Equals(c2);
            }

            /// <summary>
            /// Negates the same comparison, so == and != always give opposite answers.
            /// </summary>
            public static bool operator !=(CONFIGURATION_TYPE c1, CONFIGURATION_TYPE c2)
            {
                return !c1.Equals(c2);
            }
        }

        //STRUCTS_SPLASHSCREEN_ROW_T
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct SPLASHSCREEN_ROW_T
        {
            /// <summary>
            /// Text of one splash screen row, 49 bytes. With Pack = 1 a row takes 49 + 1 (font) + 4
            /// (pos) = 54 bytes, the STRUCT_SPLASHSCREEN_ROW_T_SIZE value. When converting to
            /// bytes, an embedded array whose length differs from SizeConst makes the marshaller
            /// throw, so every array field in these structs must be allocated at its declared
            /// length.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = STRUCT_SPLASHSCREEN_ROW_T_STR_LENGTH)]
            public byte[] str;

            public byte font;

            /// <summary>
            /// With Pack = 1, pos follows font directly at offset 50, with no alignment padding.
            /// </summary>
            public int pos;
        }

        #endregion CONFIGURATION TYPE

        #region STRUCT_CNFG0

        //
        // CONFIGURATION 0 (#0)
        //

        [StructLayout(LayoutKind.Sequential, Pack = 1, Size = 256)]
        public struct CONFIGURATION_7
        {
            /// <summary>
            /// The first 116 bytes (MODBUS_FLASH_ID_SIZE). With the 138 free bytes and the 2-byte
            /// checksum, the block adds up to 116 + 138 + 2 = 256, the Size in the attribute.
            /// </summary>
            public MODBUS_FLASH_ID flashID;

            /// <summary>
            /// Filler that places crc16_user in the last two bytes of the 256-byte page.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 138)]
            public byte[] free_7;

            /// <summary>
            /// Checksum at offset 254 (116 + 138).
            /// </summary>
            public ushort crc16_user;
        }

        #endregion


        #region STRUCT_CNFG1

        //
        // CONFIGURATION 1 (#2)
        //

        //STRUCTS_CONFIGURATION_1_T
        [StructLayout(LayoutKind.Sequential, Size = 256)]
        public struct CONFIGURATION_1
        {
            /// <summary>
            /// The fields sum to 1 + 2 × 54 + 145 + 2 = 256 bytes, so the checksum sits in the last
            /// two bytes of the block.
            /// </summary>
            public byte logo;

            /// <summary>
            /// Exactly two rows; each must be a SPLASHSCREEN_ROW_T with its own 49-byte str array
            /// before the struct is written back.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            public SPLASHSCREEN_ROW_T[] splashscreen_r;

            /// <summary>
            /// 145 filler bytes place the checksum at offset 254 (1 + 108 + 145).
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 145)]
            public byte[] free_3;

            /// <summary>
            /// Named crc16_manuf here. The otherwise identical CONFIGURATION_3 names its checksum
            /// crc16_deal.
            /// </summary>
            public ushort crc16_manuf;
        }

        #endregion


        #region STRUCT_CNFG3

        //
        // CONFIGURATION 3 (#4)
        //

        //STRUCTS_CONFIGURATION_3_T
        [StructLayout(LayoutKind.Sequential, Size = 256)]
        public struct CONFIGURATION_3
        {
            /// <summary>
            /// Same byte layout as CONFIGURATION_1, field for field; only the name of the closing
            /// checksum differs.
            /// </summary>
            public byte logo;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            public SPLASHSCREEN_ROW_T[] splashscreen_r;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 145)]
            public byte[] free_3;

            /// <summary>
            /// Checksum at offset 254, as in CONFIGURATION_1.
            /// </summary>
            public ushort crc16_deal;
        }

        #endregion


        #endregion CONFIGURATION BLOCKS


        /// <summary>
        /// 
        ///  5 DATA BLOCK
        ///  - alarm (#5)
        ///  - maintenance (#13)
        ///  - combustible (#1)
        ///  - calibration (#6)
        ///  - plant (#10)
        /// 
        ///  8 RESULT BLOCKS
        ///  - analysis (#11)
        ///  - calculation (#8)
        ///  - dataOut (#9)
        ///  - record (#12)
        ///  - sample (V1.5.0 -> 0x0807D000)
        ///  
        /// </summary>
        #region DATA BLOCK
         
        #region ALARM

        //
        // ALARM
        //

        //STRUCTS_ALARM_T
        /// <summary>
        /// SIZE = STRUCT_ALARM_LENGTH
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Size = STRUCT_ALARM_LENGTH)]
        public struct ALARM
        {
            /// <summary>
            /// Block of STRUCT_ALARM_LENGTH (512) bytes, fixed by Size. ALARM_PATTERN (0xAA) is the
            /// constant defined for this leading pattern byte; version follows it.
            /// </summary>
            public byte pattern;

            public byte version;

            /// <summary>
            /// Two filler bytes put the alarm table at offset 4.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = STRUCT_ALARM_0_FREE_LENGTH)]
            public byte[] free_alarm_0;

            /// <summary>
            /// Ten alarm entries of STRUCT_SINGLE_ALARM_LENGTH (8) bytes each, 80 bytes starting at
            /// offset 4.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
            public SINGLE_ALARM[] number;

            /// <summary>
            /// Ten relay values, the same count as the alarm entries above.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
            public RELAY_ENUM[] relay;

            /// <summary>
            /// STRUCT_ALARM_1_FREE_LENGTH (416) filler bytes between the relay array and the
            /// closing checksum.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = STRUCT_ALARM_1_FREE_LENGTH)]
            public byte[] free_alarm_1;

            public ushort crc16;
        }

        //STRUCTS_SINGLE_ALARM_T
        [StructLayout(LayoutKind.Sequential, Size = STRUCT_SINGLE_ALARM_LENGTH)]
        public struct SINGLE_ALARM
        {
            /// <summary>
            /// Eight bytes per entry, fixed by Size. thres is a signed 32-bit threshold, stored in
            /// two's complement as the layout notes at the top of the class describe.
            /// </summary>
            public byte type;

            public ALARM_MODE_ENUM mode;

            public byte unit;

            public byte resol;

            public int thres;
        }

        #endregion ALARM


        #region HEADER

        //STRUCTS_HEADER_T
        [StructLayout(LayoutKind.Sequential, Size = STRUCT_HEADER_LENGTH)]
        public struct HEADERS
        {
            /// <summary>
            /// Six 49-byte text rows followed by 218 free bytes: 6 × 49 + 218 = 512, the value of
            /// STRUCT_HEADER_LENGTH.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = STRUCT_HEADER_ROW_LENGTH)]
            public byte[] row_0;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = STRUCT_HEADER_ROW_LENGTH)]
            public byte[] row_1;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = STRUCT_HEADER_ROW_LENGTH)]
            public byte[] row_2;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = STRUCT_HEADER_ROW_LENGTH)]
            public byte[] row_3;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = STRUCT_HEADER_ROW_LENGTH)]
            public byte[] row_4;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = STRUCT_HEADER_ROW_LENGTH)]
            public byte[] row_5;

            /// <summary>
            /// Filler up to the 512-byte size; this block has no checksum field.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = STRUCT_HEADER_FREE_LENGTH)]
            public byte[] free_header;
        }

        #endregion HEADER


        #region MAINTENANCE

        //
        // MAINTENANCE
        //

        //STRUCTS_MAINTENANCE_T
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct MAINTENANCE
        {
            /// <summary>
            /// Pack = 1 and no Size, so the fields alone set the length: 4 + 8 + 4 + 1 + 6 + 2 + 25
            /// + 4 + 202 = 256, matching STRUCT_MAINTENANCE_LENGTH. Adding or resizing a field
            /// changes that total.
            /// </summary>
            public byte pattern;

            public byte version;

            public ushort memory_ok;

            public int work_time;

            public int printer_step;

            public ushort wdt_form;

            public ushort wdt_cmd;

            public byte wdt_state;

            /// <summary>
            /// Six one-byte DATE fields at offset 17.
            /// </summary>
            public DATE date;

            public byte reminder;

            public byte notice;

            /// <summary>
            /// 25 bytes (STRUCT_IDN_ZIV_CODE_LENGTH) of identification text at offset 25.
            /// </summary>
            public IDN_ZIV_CODE ziv_code;

            /// <summary>
            /// At offset 50, which is not a multiple of 4; Pack = 1 is what stops the marshaller
            /// from inserting padding before it.
            /// </summary>
            public int work_time_partial;

            /// <summary>
            /// 202 filler bytes end the block at 256; there is no crc16 field here.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = STRUCT_MAINTENANCE_FREE_LENGTH)]
            public byte[] free_0;
        }

        #endregion MAINTENANCE


        #region COMBUSTIBLE

        //
        // COMBUSTIBLE
        //

        //STRUCTS_COMBUSTIBLE_T
        [StructLayout(LayoutKind.Sequential, Pack = 1, Size = STRUCT_COMBUSTIBLE_LENGTH)]
        public struct COMBUSTIBLE
        {
            /// <summary>
            /// number comes before pattern here, unlike ALARM and MAINTENANCE, where pattern comes
            /// first. COMBUSTIBLE_PATTERN_INDEX = 1 records that position.
            /// </summary>
            public byte number;

            public byte pattern;

            public byte version;

            /// <summary>
            /// A 49-byte name, the same width as STRING_DATA_LENGTH.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = STRUCT_COMBUSTIBLE_NAME_LENGTH)]
            public byte[] name;

            /// <summary>
            /// Ten M64RAW values of 8 bytes each, 80 bytes starting at offset 52 (3 + 49). Each
            /// carries its own flag bits.
            /// </summary>
            public M64RAW A1;
            public M64RAW A2;
            public M64RAW B;
            public M64RAW CO2t;
            public M64RAW LHV;
            public M64RAW HHV;
            public M64RAW m_air;
            public M64RAW m_H2O;
            public M64RAW Vgas_dry;
            public M64RAW rho;

            /// <summary>
            /// phase sits at offset 132 (3 + 49 + 80). The other fields add up to 255 bytes (3 + 49
            /// + 80 + 121 + 2), and Size fixes the whole block at 256.
            /// </summary>
            public COMB_PHASE_ENUM phase;

            /// <summary>
            /// 121 filler bytes ahead of the checksum.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = STRUCT_COMBUSTIBLE_FREE_LENGTH)]
            public byte[] free_combustible;

            public ushort crc16;

        }

        #endregion COMBUSTIBLE


        #region CALIBRATION

        //
        // CALIBRATION
        //

        #region GLOBAL CALIBRATION

        //STRUCTS_SENS_CALIB_T
        /*
        index           1               sizeof(SENS_TABLE_ENUM)
        day             1               sizeof(byte)
        month           1               sizeof(byte)
        year            1               sizeof(byte)
        Tcal            4               sizeof(float)
        free            23 x u32        - used as: coeff + checksum + statuses
        status          2               sizeof(ushort)
        crc16           2               sizeof(ushort)
        */
        [StructLayout(LayoutKind.Sequential, Size = STRUCT_SENS_CALIB_LENGTH)]
        public struct SENSOR_CALIB
        {
            /// <summary>
            /// The generic view of a 104-byte calibration table. The 23 ints of free cover the area
            /// that the tab_1, tab_2 and tab_4 variants split into named fields. All four layouts
            /// share this 8-byte header and put status at offset 100, so a table of this size maps
            /// onto any of them.
            /// </summary>
            public SENS_TABLE_ENUM index;
            public byte day;
            public byte month;
            public byte year;
            /// <summary>
            /// Offset 4, right after index and the three date bytes; STRUCT_SENS_CALIB_LENGTH
            /// counts those four as one byte each.
            /// </summary>
            public float Tcal;

            /// <summary>
            /// 23 × 4 = 92 bytes, offsets 8 to 99.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = STRUCT_SENS_CALIB_FREE)]
            public int[] free;

            /// <summary>
            /// Offset 100. The SENS_CALIB_*_STATUS constants above are 16-bit values that fit this
            /// word.
            /// </summary>
            public ushort status;

            /// <summary>
            /// The last two bytes of the table, offset 102.
            /// </summary>
            public ushort crc16;
        }


        //STRUCTS_SENS_CALIB_T
        [StructLayout(LayoutKind.Sequential, Size = STRUCT_SENS_CALIB_LENGTH)]
        public struct SENSOR_CALIB_tab_1_gas
        {
            /// <summary>
            /// Same 8-byte header as SENSOR_CALIB, then named fields adding up to 104 bytes: 16 for
            /// two ADC readings and two gas values, 64 free, 12 on-site, and 4 for status and
            /// crc16.
            /// </summary>
            public SENS_TABLE_ENUM index;
            public byte day;
            public byte month;
            public byte year;
            public float Tcal;

            public uint AdcSenGas0;
            public uint AdcSenGas1;
            public float Gas0;
            public float Gas1;

            /// <summary>
            /// 16 ints, or 64 bytes, at offsets 24 to 87. Resizing it moves the on-site fields and
            /// the checksum.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = STRUCT_TAB_1_GAS_FREE)]
            public int[] free;

            /// <summary>
            /// The three on-site fields sit at offsets 88, 92 and 96, which leaves status at 100,
            /// as in SENSOR_CALIB.
            /// </summary>
            public uint NdirCalOnSite;
            public uint AdcSenOnSite;
            public float GasOnSite;

            public ushort status;

            public ushort crc16;
        }


        //STRUCTS_SENS_CALIB_T
        [StructLayout(LayoutKind.Sequential, Size = STRUCT_SENS_CALIB_LENGTH)]
        public struct SENSOR_CALIB_tab_2_gas
        {
            /// <summary>
            /// Header, six ADC readings (24), eight gas values (32), two more ADC readings (8) and
            /// three H2 on-site fields (12) reach offset 84. Then come 4 free bytes and three
            /// on-site fields (12), bringing status to offset 100, the same as the generic layout.
            /// </summary>
            public SENS_TABLE_ENUM index;
            public byte day;
            public byte month;
            public byte year;
            public float Tcal;

            public uint AdcSenGas0;
            public uint AdcSenGas1;
            public uint AdcSenGas2;
            public uint AdcAuxGas0;
            public uint AdcAuxGas1;
            public uint AdcAuxGas2;

            public float Gas0Cnc1;
            public float Gas0Cnc2;

            public float Gas1Cnc1;
            public float Gas1Cnc2;
            public float Gas2Cnc1;
            public float Gas2Cnc2;
            public float Gas3Cnc1;
            public float Gas3Cnc2;

            public uint AdcSenGas3;
            public uint AdcAuxGas3;

            public float GasOnSiteAuxH2;
            public uint AdcAuxOnSiteH2;
            public uint AdcSenOnSiteH2;

            /// <summary>
            /// Only this variant declares free as a byte array; its 4 bytes fill offsets 84 to 87.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = STRUCT_TAB_2_GAS_FREE)]
            public byte[] free;

            /// <summary>
            /// On-site fields at offsets 88, 92 and 96.
            /// </summary>
            public uint AdcAuxOnSite;
            public uint AdcSenOnSite;
            public float GasOnSite;

            public ushort status;

            public ushort crc16;
        }


        //STRUCTS_SENS_CALIB_T
        [StructLayout(LayoutKind.Sequential, Size = STRUCT_SENS_CALIB_LENGTH)]
        public struct SENSOR_CALIB_tab_4_gas
        {
            /// <summary>
            /// Five ADC readings (20) and five gas values (20) follow the header, then 5 free ints
            /// (20), six interference on-site fields (24) and two final on-site fields (8): 8 + 20
            /// + 20 + 20 + 24 + 8 = 100, so status again lands at offset 100.
            /// </summary>
            public SENS_TABLE_ENUM index;
            public byte day;
            public byte month;
            public byte year;
            public float Tcal;

            public uint AdcSenGas0;
            public uint AdcSenGas1;
            public uint AdcSenInterf1;
            public uint AdcSenInterf2;
            public uint AdcSenInterf3;

            public float Gas0;
            public float Gas1;
            public float GasInterf1;
            public float GasInterf2;
            public float GasInterf3;

            /// <summary>
            /// Five ints at offsets 48 to 67.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = STRUCT_TAB_4_GAS_FREE)]
            public int[] free;

            /// <summary>
            /// Three interference gas values, then three matching ADC readings, in offsets 68 to
            /// 91.
            /// </summary>
            public float GasInt1onSite;
            public float GasInt2onSite;
            public float GasInt3onSite;

            public uint AdcInt1onSite;
            public uint AdcInt2onSite;
            public uint AdcInt3onSite;

            public uint AdcSenOnSite;
            public float GasOnSite;

            public ushort status;

            public ushort crc16;
        }


        //STRUCTS_SENS_CALIB_T
        [StructLayout(LayoutKind.Sequential, Pack = 1, Size = STRUCT_STATS_LENGTH)]
        public struct STATISTICS
        {
            /// <summary>
            /// With Pack = 1 the fields add up to exactly 576 bytes: 12 for these three counters,
            /// 32 for each of the two counter arrays, 4 each for draftNum and working_days, 3 date
            /// bytes, 4 for freeDate, 432 for twelve 36-byte measures, 3 for the pump error and
            /// reboot count, 46 free, and 4 for version, initialized and crc16. That equals both
            /// STRUCT_STATS_LENGTH and STATISTIC_STRUCT_LENGTH_V2 (0x240).
            /// </summary>
            public UInt32 working_secs;
            public UInt32 charge_cycles;
            public UInt32 charging_secs;
            /// <summary>
            /// Eight counters, the same count as STATISTIC_DATALOGGER_MODE_MAX.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
            public UInt32[] analysisNum;
            public UInt32 draftNum;
            /// <summary>
            /// Eight counters, the same count as STATISTIC_TIGHTNESS_MODE_MAX.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
            public UInt32[] tightnessNum;
            public UInt32 working_days;
            /// <summary>
            /// Day, month and year bytes that LastPowerup reads; the year byte is an offset from
            /// 2000.
            /// </summary>
            public byte day;
            public byte month;
            public byte year;
            /// <summary>
            /// Four bytes at offset 87, which is not aligned; Pack = 1 allows it.
            /// </summary>
            public UInt32 freeDate;
            /// <summary>
            /// STATISTIC_MEASURE_MAX (12) entries × STATISTIC_MEASURE_LENGTH (36) = 432 bytes,
            /// starting at offset 91.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 12)]
            public STATISTIC_MEASURE[] measures;
            public UInt16 H2_PeristalticPumpError;
            public byte cntHotReboot;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 46)]
            public byte[] free;
            /// <summary>
            /// version and initialized sit at offsets 572 and 573, just before the checksum at 574.
            /// </summary>
            public byte version;
            public byte initialized;
            public ushort crc16;

            /// <summary>
            /// Builds a date-only value from day, month and year + 2000; working_secs and the other
            /// counters play no part.
            /// </summary>
            public DateTime LastPowerup
            {
                get
                {
                    DateTime dt = DateTime.MinValue;
                    try
                    {
                        // Any out-of-range part makes the constructor throw. For example, month 0,
                        // or day 31 with month 4, leaves the result at DateTime.MinValue.
                        // DATE.ToDateTime, by contrast, falls back to the current time.
                        dt = new DateTime(year + 2000, month, day);
                    }
                    catch
                    {
                        // ignore
                    }

                    return dt;
                }
            }
        }


        //STRUCTS_SENSOR_CORRECTION_T
        [StructLayout(LayoutKind.Sequential, Pack = 1, Size = sizeof(byte) + sizeof(ushort) * 2 * 16)]
        public struct SENSOR_CORRECTION
        {
            /// <summary>
            /// 65 bytes: one enable byte, then sixteen 4-byte points, matching Size = 1 + 2 × 2 ×
            /// 16.
            /// </summary>
            public byte enableCorrection;

            /// <summary>
            /// Sixteen x/y pairs; with Pack = 1 the array starts at offset 1.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
            public CORRECTION_TYPE[] correctionCoordinates;
        }


        //STRUCTS_CORRECTION_T
        [StructLayout(LayoutKind.Sequential, Pack = 1, Size = 4)]
        public struct CORRECTION_TYPE
        {
            /// <summary>
            /// Two unsigned 16-bit coordinates, 4 bytes per point, as fixed by Size.
            /// </summary>
            public ushort x;
            public ushort y;
        }


        //CALIB_UART_TX_DATI
        [StructLayout(LayoutKind.Sequential, Size = 36)]
        public struct CALIB_UART_TX_DATI
        {
            /// <summary>
            /// The four header bytes are private and are set only by the constructor, so a value
            /// made with default or new() without arguments carries zero headers.
            /// </summary>
            private byte header1;
            private byte header2;
            private byte header3;
            private byte header4;

            /// <summary>
            /// The action and gas type are the only public fields before the date bytes.
            /// </summary>
            public e_CalibUARTAction azione;

            public SENS_GAS_TYPE_ENUM tipo_gas;

            /// <summary>
            /// Marked Obsolete but still part of the layout. Removing it would shift every later
            /// field and change the frame.
            /// </summary>
            [Obsolete]
            private byte pos;

            /// <summary>
            /// Private point index, written only by the constructor and puntoSet.
            /// </summary>
            private byte punto;

            /// <summary>
            /// Filled from the local clock when the constructor runs, not from any argument.
            /// </summary>
            public byte day;
            public byte month;
            public byte year;

            /// <summary>
            /// The private filler fields are set to zero by the constructor.
            /// </summary>
            private byte free;
            private uint free2;

            /// <summary>
            /// The concentrations and temperature are stored after passing through
            /// CommunicationUtils.Reverse, so reading these fields back gives the transformed
            /// value, not the constructor argument.
            /// </summary>
            public float gas1;
            public float gas2;
            public float temperatura;

            private uint free3;
            private uint free4;

            /// <summary>
            /// Builds a complete frame: fixed header and filler values, the caller's action and
            /// gas, the point index, today's date and the three floats. concRefGas2 defaults to 0
            /// and temperature to 9999 when they are not given.
            /// </summary>
            public CALIB_UART_TX_DATI(e_CalibUARTAction action, SENS_GAS_TYPE_ENUM gas, e_K0GASCalibrationPoint point, float concRefGas1, float concRefGas2 = 0f, float temperature = 9999f)
            {
                header1 = 48;
                header2 = 49;
                header3 = 48;
                header4 = 48;
                pos = 255;
                free = 0;
                free2 = 0;
                free3 = 0;
                free4 = 0;
                azione = action;
                tipo_gas = gas;
                // Takes the base-2 logarithm of the point's numeric value and truncates it to a
                // byte. A value of 1 gives 0, and 6 gives 2, since log2 6 ≈ 2.58 truncates to 2.
                punto = (byte)Math.Log((uint)point, 2);
                day = Convert.ToByte(DateTime.Now.Day);
                month = Convert.ToByte(DateTime.Now.Month);
                // Year minus 2000 goes through Convert.ToByte, which throws OverflowException for
                // results outside 0 to 255. Day and Month always fit.
                year = Convert.ToByte(DateTime.Now.Year - 2000);
                gas1 = CommunicationUtils.Reverse(concRefGas1);
                gas2 = CommunicationUtils.Reverse(concRefGas2);
                temperatura = CommunicationUtils.Reverse(temperature);
            }

            /// <summary>
            /// Recomputes punto exactly as the constructor does. Because this is a struct, calling
            /// it on a copy, such as a value returned by a property or a list indexer, changes only
            /// that copy.
            /// </summary>
            public void puntoSet(e_K0GASCalibrationPoint point)
            {
                punto = (byte)Math.Log((uint)point, 2);
            }
        }

        #endregion GLOBAL CALIBRATION

        #region SENSOR_DATA

        //STRUCTS_SENSOR_DATA_T
        /*
        size            * id              72                   STRUCTS_SENS_ID_LENGTH
                        * calib table     104                  STRUCTS_SENS_CALIB_LENGTH
                                           24 * tables          STRUCTS_SENSITIVITY_T
                        * state             4                    sizeof(SENS_STATUS_ENUM)
                        * type              4                    sizeof(MEAS_TYPE_ENUM)
                        * output output     4                    sizeof(SENS_OUTPUT_ENUM)
                                            n WARNING: = STRUCTS_SENSOR_DATA_T__SIZE 204
                        */
        [StructLayout(LayoutKind.Sequential, Size = STRUCT_SENSOR_DATA_LENGTH)]
        public struct SENSOR_DATA
        {
            /// <summary>
            /// Size fixes the block at 204 bytes. The three nested structs supply 72 + 104 + 24 =
            /// 200 of them, and the three enum fields and FFPadding follow.
            /// </summary>
            public SENSOR_ID id;

            /// <summary>
            /// Read through the generic SENSOR_CALIB layout; the tab variants have the same
            /// 104-byte size and could be mapped onto these bytes instead.
            /// </summary>
            public SENSOR_CALIB calib_table_x_gas;

            public SENSITIVITY param;

            public SENS_STATUS_ENUM status;
            public MEAS_TYPE_ENUM type;
            public SENS_OUTPUT_ENUM output;

            byte FFPadding; // align index
        }


        /*****************************/
        /*****************************/
        /***** STRUCT SENSOR         */
        /*****************************/
        /*****************************/

        //STRUCTS_SENS_ID_T
        [StructLayout(LayoutKind.Sequential, Size = DataStructs.STRUCT_SENS_ID_LENGTH)]
        public struct SENSOR_ID
        {
            // common sensor infos

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = STRUCT_SENS_FIRM_LEN)]
            public byte[] firm;

            /// <summary>
            /// Size fixes this block at STRUCT_SENS_ID_LENGTH (72) bytes. There is no Pack = 1, so
            /// default sequential alignment applies and the uint fields start on 4-byte boundaries.
            /// </summary>
            public SENS_NAME_ENUM sensor_name;

            public byte sensor_revision;

            public ushort date_code;

            /// v3.0.0 added
            public byte hw_revision;

            public SENS_TABLE_TYPE_ENUM table_type;

            public uint serNumManuf;

            public byte day;
            public byte month;
            public byte year;

            public SENS_GAS_TYPE_ENUM gas;

            public uint AdcSenZero;

            public uint AdcSenSpan;

            public uint AdcAuxZero;

            public uint AdcAuxSpan;

            /// <summary>
            /// 7 + 3 bytes of NDIR identification, the same lengths NDIR_RESPONSE uses for
            /// ndir_resp_system_id_sn and ndir_resp_system_id_hwrev.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = NDIR_RESP_SYSTEM_ID_SN_LEN)]
            public byte[] ndir_sernum;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = NDIR_RESP_SYSTEM_ID_HWREV_LEN)]
            public byte[] ndir_hw_rev;

            /// v3.0.0 added
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = STRUCT_SENS_INT_FREE)]
            public byte[] free_0;

            /// <summary>
            /// A second 32-bit serial field, separate from serNumManuf above.
            /// </summary>
            public uint serNumGalrelia; // 2 ^ 32 - 1 = 4'294'967'295 > 2 ^ 8 = 255

            public SENS_TABLE_ENUM table;

            public byte version;

            /// <summary>
            /// Checksum of the id block, separate from the checksum inside each calibration table.
            /// </summary>
            public ushort crc16;
        }


        //STRUCTS_SENSITIVITY_T
        [StructLayout(LayoutKind.Sequential, Size = STRUCT_SENSITIVITY_LENGTH)]
        public struct SENSITIVITY
        {
            /// <summary>
            /// Six floats, 6 × 4 = 24 bytes, equal to STRUCT_SENSITIVITY_LENGTH.
            /// </summary>
            public float a;
            public float b;
            public float c;
            public float d;
            public float e;
            /// <summary>
            /// A Tcal of its own, separate from the one in each SENSOR_CALIB table.
            /// </summary>
            public float Tcal;
        }

        #endregion SENSOR_DATA

        #endregion CALIBRATION


        #region PLANT

        //
        // PLANT
        //

        //STRUCTS_PLANT_T
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct PLANT
        {
            /// <summary>
            /// Pack = 1 layout of 756 bytes, matching STRUCT_PLANT_LENGTH: 20 bytes of header
            /// fields (2 + 1 + 6 + 3 + 4 + 2 + 1 + 1), fifteen 49-byte text rows (735) and free_1.
            /// </summary>
            public ushort number;

            public byte version;

            /// <summary>
            /// Six-byte DATE at offset 3.
            /// </summary>
            public DATE date;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = PLANT_FREE_0_LEN)]
            public byte[] free_0;

            /// <summary>
            /// A signed 32-bit value at offset 12 (3 + 6 + 3), which is not aligned; Pack = 1
            /// allows it.
            /// </summary>
            public int customer;

            public ushort altitude;

            public byte rh_air;

            public byte combustible;

            /// <summary>
            /// The first of fifteen STRING_DATA_LENGTH rows, covering offsets 20 to 754.
            /// STRING_UTF8_LENGTH is derived from the same width: (49 − 1) / 2 = 24.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = STRING_DATA_LENGTH)]
            public byte[] operator_name;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = STRING_DATA_LENGTH)]
            public byte[] client_name;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = STRING_DATA_LENGTH)]
            public byte[] client_addr1;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = STRING_DATA_LENGTH)]
            public byte[] client_addr2;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = STRING_DATA_LENGTH)]
            public byte[] client_addr3;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = STRING_DATA_LENGTH)]
            public byte[] client_tel;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = STRING_DATA_LENGTH)]
            public byte[] burner_model;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = STRING_DATA_LENGTH)]
            public byte[] burner_addr1;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = STRING_DATA_LENGTH)]
            public byte[] burner_addr2;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = STRING_DATA_LENGTH)]
            public byte[] burner_addr3;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = STRING_DATA_LENGTH)]
            public byte[] burner_tel;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = STRING_DATA_LENGTH)]
            public byte[] meter_0;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = STRING_DATA_LENGTH)]
            public byte[] meter_1;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = STRING_DATA_LENGTH)]
            public byte[] meter_2;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = STRING_DATA_LENGTH)]
            public byte[] meter_3;

            /// <summary>
            /// The last byte, at offset 755, bringing the total to 756.
            /// </summary>
            public byte free_1;
        }

        #endregion PLANT


        #region RESULT

        #region DRAFT

        //
        // DRAFT
        //

        //STRUCTS_DRAFT_T
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct DRAFT
        {
            /// <summary>
            /// Three 8-byte readings, a 6-byte date, a 9-byte probe serial and one free byte: 24 +
            /// 6 + 9 + 1 = 40, the value of STRUCT_DRAFT_LENGTH.
            /// </summary>
            public M64RAW Pcomp;

            public M64RAW P;

            public M64RAW T;

            public DATE date;

            /// <summary>
            /// SERNUM_PROBE_LEN (9) bytes; the same serial width appears in AMBIENT_GAS,
            /// IONIZATION, PRESSURE and VENTILATION.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = SERNUM_PROBE_LEN)]
            public byte[] sernum;

            public byte free;
        }

        #endregion DRAFT

        #region SMOKE

        //
        // SMOKE
        //

        //STRUCTS_SMOKE_T
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct SMOKE
        {
            /// <summary>
            /// Three readings and their average, one byte each, then the date and 2 free bytes: 4 +
            /// 6 + 2 = 12, the value of STRUCT_SMOKE_LENGTH.
            /// </summary>
            public byte smoke1;

            public byte smoke2;

            public byte smoke3;

            public byte smokeAVG;

            public DATE date;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = STRUCT_SMOKE_FREE_LENGTH)]
            public byte[] free;
        }

        #endregion SMOKE

        #region AMBIENT_GAS

        //
        // AMBIENT GAS
        //

        //STRUCTS_AMBIENT_GAS_T
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        [Obsolete]
        public struct AMBIENT_GAS
        {
            /// <summary>
            /// One reading, a date, a probe serial and one free byte: 8 + 6 + 9 + 1 = 24, the value
            /// of STRUCT_AMBIENT_GAS_LENGTH.
            /// </summary>
            public M64RAW COmax;

            public DATE date;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = SERNUM_PROBE_LEN)]
            public byte[] sernum;

            public byte free;
        }

        #endregion AMBIENT_GAS


        #region IONIZATION

        //
        // IONIZATION
        //

        //STRUCTS_IONIZ_T
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct IONIZATION
        {
            /// <summary>
            /// Same 24-byte shape as AMBIENT_GAS and PRESSURE: one reading, a date, a probe serial
            /// and one free byte.
            /// </summary>
            public M64RAW I;

            public DATE date;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = SERNUM_PROBE_LEN)]
            public byte[] sernum;

            public byte free;
        }

        #endregion IONIZATION


        #region PITOT

        //
        // PITOT
        //

        //STRUCTS_PITOT_T
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct PITOT
        {
            /// <summary>
            /// Pack = 1 total: 3 × 8 + 2 + 2 + 1 + 6 + 1 = 36. STRUCT_PITOT_LENGTH adds the same
            /// parts in a different order, with the date before the two single bytes, so only the
            /// totals agree, not the offsets.
            /// </summary>
            public M64RAW v;

            public M64RAW T;

            public M64RAW Rho;

            // Calibration factor of the pitot tube
            public ushort K;

            // platform altitude in meters
            public ushort altitude;

            /// <summary>
            /// One byte at offset 28 (24 + 2 + 2), just before the date at 29.
            /// </summary>
            public byte gas;

            public DATE date;

            public byte free;
        }

        #endregion PITOT

        #region TIGHTNESS

        //
        // TIGHTNESS
        //

        //STRUCTS_TIGHTNESS_T
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct TIGHTNESS
        {
            /// <summary>
            /// STRUCT_TIGHTNESS_LENGTH counts plant as one byte, which gives 20 bytes of settings
            /// followed by eight 8-byte readings, 84 in all.
            /// </summary>
            public byte type;

            public DATE date;

            public byte result;

            public byte gas_comb; /// burner 0 [O2]; 1 [CO2]

            public byte gas_test; /// tightness 0 [CO2]; 1 [H2]

            /// <summary>
            /// Four ushort timers at offsets 10, 12, 14 and 16.
            /// </summary>
            public ushort stab_time;

            public ushort test_time;

            public ushort stab_countdown;

            public ushort test_countdown;

            public TIGHTNESS_PLANT_ENUM plant;

            public byte vol_type;

            /// <summary>
            /// The eight readings follow vol_type directly; with a one-byte plant they start at
            /// offset 20.
            /// </summary>
            public M64RAW Pref;

            public M64RAW Pmin;

            public M64RAW P1;

            public M64RAW P2;

            public M64RAW dP;

            public M64RAW volume;

            public M64RAW Qtest;

            public M64RAW Qref;
        }

        #endregion TIGHTNESS


        #region TEMPERATURE

        //
        // TEMPERATURE
        //

        //STRUCTS_TEMPERATURE_T
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct TEMPERATURE
        {
            /// <summary>
            /// Three readings, a date and 2 free bytes: 24 + 6 + 2 = 32, the value of
            /// STRUCT_TEMPERATURE_LENGTH.
            /// </summary>
            public M64RAW Tflow;

            public M64RAW Treturn;

            public M64RAW Tdiff;

            public DATE date;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = STRUCT_TEMPERATURE_FREE_LENGTH)]
            public byte[] free;
        }

        #endregion TEMPERATURE


        #region PRESSURE

        //
        // PRESSURE
        //

        //STRUCTS_PRESSURE_T
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct PRESSURE
        {
            /// <summary>
            /// One reading, a date, a probe serial and one free byte: 8 + 6 + 9 + 1 = 24, the value
            /// of STRUCT_PRESSURE_LENGTH.
            /// </summary>
            public M64RAW P;

            public DATE date;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = SERNUM_PROBE_LEN)]
            public byte[] sernum;

            public byte free;
        }

        #endregion PRESSURE


        #region THERMAL_POWER

        //
        // THERMAL POWER
        //

        //STRUCTS_THERMAL_POWER_T
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct THERMAL_POWER
        {
            /// <summary>
            /// 4 + 6 + 2 = 12 bytes, the value of STRUCT_THERMAL_POWER_LENGTH. pwr is a plain int
            /// rather than an M64RAW, so it carries no flag bits.
            /// </summary>
            public int pwr; // kW

            public DATE date;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = STRUCT_THERMAL_POWER_FREE_LENGTH)]
            public byte[] free;
        }

        #endregion THERMAL_POWER

        #endregion RESULT


        #region VERSION

        //
        // VERSION
        //

        #region PRODUCT VERSIONS

        //
        // PRODUCT VERSION
        //

        //STRUCTS_VERSION_GLOBAL_T ? FLASH_VERSION_T
        /// <summary>
        /// Global versions
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct VCOM_VERSION_DATA_T
        {
            /// <summary>
            /// Minor comes before major in byte order. The whole struct is 140 bytes under Pack =
            /// 1, the STRUCT_VCOM_DATA_VERSION_T_LENGTH value, which counts 3 bytes for each
            /// embedded CONFIGURATION_TYPE.
            /// </summary>
            public byte vcom_protocol_version_minor;
            public byte vcom_protocol_version_major;

            /// <summary>
            /// HARDWARE
            /// </summary>
            public VERSION_HW hardware;

            /// <summary>
            /// CONFIG_MANUF
            /// </summary>
            public byte cfg_manuf_pattern;

            /// <summary>
            /// An embedded three-byte CONFIGURATION_TYPE, which can be compared with the dealer one
            /// through its == operator.
            /// </summary>
            public CONFIGURATION_TYPE cfg_type_manuf;

            /// <summary>
            /// 9 + 49 bytes of serial and model text, the same widths as the configuration 0 and 2
            /// serial and model constants.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = STRUCT_VCOM_DATA_VERSION_T_PROD_SERNUM_LENGTH)]
            public byte[] cfg_manuf_sernum;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = STRUCT_VCOM_DATA_VERSION_T_PROD_MODEL_LENGTH)]
            public byte[] cfg_manuf_model;

            /// <summary>
            /// CONFIG_DEALER
            /// </summary>
            public byte cfg_deal_pattern;

            /// <summary>
            /// The dealer half repeats the manufacturer layout: a pattern byte, a 3-byte type and 9
            /// + 49 bytes of text.
            /// </summary>
            public CONFIGURATION_TYPE cfg_type_deal;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = STRUCT_VCOM_DATA_VERSION_T_DEAL_SERNUM_LENGTH)]
            public byte[] cfg_deal_sernum;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = STRUCT_VCOM_DATA_VERSION_T_DEAL_MODEL_LENGTH)]
            public byte[] cfg_deal_model;

            /// <summary>
            /// CONFIG_USER
            /// </summary>
            public byte cfg_user_version;

            /// DATA BLOCK
            public byte alarm_version;

            /// <summary>
            /// From alarm_version to sample_version there are ten one-byte versions, counted as 10
            /// * sizeof(byte) in the length constant; free is the final byte.
            /// </summary>
            public byte maintenance_version;

            public byte combustible_version;

            public byte calibration_version;

            public byte plant_version;

            /// RESULT BLOCK
            public byte analysis_version;

            public byte calculation_version;

            public byte dataout_version;

            public byte record_version;
            
            public byte sample_version;

            public byte free;
        }


        //STRUCTS_VERSION_HW_T
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct VERSION_HW
        {
            /// <summary>
            /// Two bytes in total, the value of STRUCT_VERSION_HW_LENGTH.
            /// </summary>
            public byte cpu_board;

            /// <summary>
            /// Must be byte because of the large storage of SINT32
            /// </summary>
            public byte mother_board;
        }

        //STRUCTS_VERSION_FW_T
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct VERSION_FW
        {
            /// <summary>
            /// 5 + 7 + 4 = 16 bytes, the value of STRUCT_VERSION_FW_LENGTH.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = STRUCT_VERSION_FW_VERSION_LEN)]
            public byte[] version;

            /// <summary>
            /// The literal 7 equals STRUCT_VERSION_FW_PROTOCOL_LEN, but the two are not linked:
            /// changing one leaves the other as it is.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 7)]
            public byte[] protocol;

            /// <summary>
            /// Signed 32-bit value in the last 4 of the 16 bytes.
            /// </summary>
            public int crc;
        }

        #endregion PRODUCT VERSIONS


        #region BOARD VERSIONS

        // STRUCTS_VCOM_VERSION_T
        /// <summary>
        /// [ref:ProtocolPDF]
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct VCOM_VERSION_SYSTEM_T
        {
            /// <summary>
            /// 2 + 2 + 16 + 16 + 12 = 48 bytes, the value of STRUCT_VCOM_VERSION_SYSTEM_T_LENGTH.
            /// firmware and bootloader share the VERSION_FW layout.
            /// </summary>
            public VERSION_HW hardware;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = STRUCT_VCOM_VERSION_SYSTEM_T_FREE_LEN)]
            public byte[] free_0;

            public VERSION_FW firmware;

            public VERSION_FW bootloader;

            /// <summary>
            /// 12 bytes of product code at offset 36.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = STRUCT_VCOM_VERSION_SYSTEM_T_PRODUCT_CODE_LEN)]
            public byte[] product_code;
        }

        #endregion BOARD VERSIONS

        #endregion VERSION


        #region RESULT DATALOGGER

        //
        // RESULT DATALOGGER
        //

        #region DATALOGGER PERIOD AND SAMPLE

        //STRUCTS_DLOG_SETTINGS_T
        /// <summary>
        /// #6
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct DLOG_SETTINGS
        {
            /// <summary>
            /// Pack = 1 and no Size. After the single mode byte, every ushort starts at an odd
            /// offset, beginning at 1.
            /// </summary>
            public byte mode;

            public ushort period_DataLogger; 
            public ushort period_UNI10389; 
            public ushort period_BImSchV; 
            public ushort period_Cycles;

            /// <summary>
            /// 15 ushorts, so 30 bytes, not 15: SizeConst counts elements of the array's type.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = STRUCT_DLOG_PERIOD_FREE_LEN)]
            public ushort[] period_free;

            /// <summary>
            /// Four ushorts that follow the same mode order as the periods above, then
            /// number_Repeat.
            /// </summary>
            public ushort sample_DataLogger; 
            public ushort sample_UNI10389; 
            public ushort sample_BImSchV; 
            public ushort number_Cycles; 
            
            public ushort number_Repeat; 
            
            /// <summary>
            /// 14 ushorts, 28 bytes.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = STRUCT_DLOG_SAMPLE_FREE_LEN)]
            public ushort[] sample_free;

            /// <summary>
            /// One byte per mode, in the same order as the period and sample fields: DataLogger,
            /// UNI10389, BImSchV, Cycles.
            /// </summary>
            public byte unit_DataLogger; 
            public byte unit_UNI10389; 
            public byte unit_BImSchV; 
            public byte unit_Cycles; 

            /// <summary>
            /// A six-byte DATE; its ToDateTime returns the current time if month or day is zero.
            /// </summary>
            public DATE start;

            /// <summary>
            /// Layout total: 1 + 8 + 30 + 10 + 28 + 4 + 6 + 4 = 91 bytes.
            /// </summary>
            public ushort autozero_time;
            public ushort autoclean_time;
        }

        #endregion DATALOGGER PERIOD AND SAMPLE


        #region RESULT AUX

        //STRUCTS_ANALYSIS_AVG_RANGE_T
        /// <summary>
        /// struct for the range interval which has to be used in VComAnalysis (used to send SAMPLE with STRUCTS_DATA_FORCE_BACKGROUND_SAMPLE_CMD)
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct ANALYSIS_AVG_RANGE
        {
            /// <summary>
            /// Two ushorts, 4 bytes, the value of STRUCT_ANALYSIS_AVG_RANGE_SIZE.
            /// </summary>
            public ushort first;

            public ushort last;
        }

        #endregion RESULT AUX

        #endregion RESULT DATALOGGER


        #region RESULT MODBUS AUX

        //
        // MODBUS AUX DATA FOR MODBUS V2
        //

        #region SENSOR DUMP

        //STRUCTS_SENSOR_DATA_EEPROM_T
        [StructLayout(LayoutKind.Sequential, Pack = 1, Size = 1008)]
        public struct SENSOR_DATA_EEPROM
        {
            /// <summary>
            /// Used since sensor 2.2.7 (Jun 19 2018) to identify the manufacturer
            /// </summary>
            public SENSOR_ID id;

            /// <summary>
            /// Nine generic 104-byte calibration tables read through the SENSOR_CALIB layout. The
            /// _TAB_2_GAS_DUMP struct below holds the same position but decodes it with the two-gas
            /// field names.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 9)]
            public SENSOR_CALIB[] calib_table_x_gas;

            /// <summary>
            /// padding needed due to the coeff set
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
            public byte[] free;

            public SENSOR_CORRECTION correction_coordinates;

            /// <summary>
            /// used to align to
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 959)]
            public byte[] free2;
        }

        // tab_2 version
        //STRUCTS_SENSOR_DATA_EEPROM_T
        [StructLayout(LayoutKind.Sequential, Pack = 1, Size = 1008)]
        public struct SENSOR_DATA_EEPROM_TAB_2_GAS_DUMP
        {
            /// <summary>
            /// Same shape as SENSOR_DATA_EEPROM; only the element type of the table array differs.
            /// </summary>
            public SENSOR_ID id;

            /// <summary>
            /// Nine tables decoded as SENSOR_CALIB_tab_2_gas, each also 104 bytes.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 9)]
            public SENSOR_CALIB_tab_2_gas[] calib_table_2_gas;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
            public byte[] free;

            public SENSOR_CORRECTION correction_coordinates;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 959)]
            public byte[] free2;
        }

        #endregion SENSOR DUMP

        #region SENSOR NDIR RESPONSE

        //NDIR_RESPONSE_T
        /// <summary>
        /// NDIR_RESPONSE_REGISTER
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1, Size = 12)]
        public struct NDIR_RESPONSE
        {
            /// <summary>
            /// Sensor serial number
            /// </summary>
            public uint serNum;

            /// <summary>
            /// Two 16-bit ADC values after the 4-byte serial number.
            /// </summary>
            public ushort adcAzero;
            public ushort adcAspan;

            /// <summary>
            /// SNA - Sensor NDIR A - Sensor Identification Sample
            /// Contains the sensor system identification sample that was taken
            /// at the factory at calibration time and program time. Not an ASCII
            /// string. [2 bytes]
            /// </summary>
            public ushort ndir_resp_system_id_crc16;

            /// <summary>
            /// SNB - Sensor NDIR B - Sensor Specification Sample
            /// Contains the sensor system specification sample that was taken at
            /// the factory at calibration time and program time. Not an ASCII
            /// string. [10 bytes] sernum (7) + hw_rev(3).
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = NDIR_RESP_SYSTEM_ID_SN_LEN)]
            public byte[] ndir_resp_system_id_sn;

            /// <summary>
            /// NDIR_RESP_SYSTEM_ID_HWREV_LEN (3) bytes, after the 7-byte serial array.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = NDIR_RESP_SYSTEM_ID_HWREV_LEN)]
            public byte[] ndir_resp_system_id_hwrev;
        }

        #endregion SENSOR NDIR RESPONSE


        #region OPERATOR (3.13.4)

        #region OPERATOR REGISTER

        //STRUCTS_OPERATOR_T
        /// <summary>
        /// STRUCTS_OPERATOR_MAX_ITEMS
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Size = STRUCT_OPERATOR_LENGTH)]
        public struct OPERATOR
        {
            /// <summary>
            /// Eight 49-byte rows and 120 free bytes: 8 × 49 + 120 = 512, the value of
            /// STRUCT_OPERATOR_LENGTH. The row count matches STRUCT_OPERATOR_MAX_SLOTS.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = STRUCT_OPERATOR_ROW_LENGTH)]
            public byte[] row_0;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = STRUCT_OPERATOR_ROW_LENGTH)]
            public byte[] row_1;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = STRUCT_OPERATOR_ROW_LENGTH)]
            public byte[] row_2;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = STRUCT_OPERATOR_ROW_LENGTH)]
            public byte[] row_3;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = STRUCT_OPERATOR_ROW_LENGTH)]
            public byte[] row_4;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = STRUCT_OPERATOR_ROW_LENGTH)]
            public byte[] row_5;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = STRUCT_OPERATOR_ROW_LENGTH)]
            public byte[] row_6;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = STRUCT_OPERATOR_ROW_LENGTH)]
            public byte[] row_7;

            /// <summary>
            /// Filler up to 512 bytes; there is no checksum in this block.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = STRUCT_OPERATOR_FREE_LENGTH)]
            public byte[] free_operator;
        }

        #endregion OPERATOR REGISTER

        #endregion OPERATOR


        #region INFOSERVICE (3.13.5)

        #region INFOSERVICE REGISTER

        //STRUCTS_INFOSERVICE_T
        /// <summary>
        /// STRUCTS_INFOSERVICE_MAX_ITEMS
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Size = STRUCT_INFOSERVICE_LENGTH)]
        public struct INFOSERVICE
        {
            /// <summary>
            /// Six rows and 218 free bytes, the same 512-byte shape as HEADERS.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = STRUCT_INFOSERVICE_ROW_LENGTH)]
            public byte[] row_0;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = STRUCT_INFOSERVICE_ROW_LENGTH)]
            public byte[] row_1;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = STRUCT_INFOSERVICE_ROW_LENGTH)]
            public byte[] row_2;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = STRUCT_INFOSERVICE_ROW_LENGTH)]
            public byte[] row_3;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = STRUCT_INFOSERVICE_ROW_LENGTH)]
            public byte[] row_4;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = STRUCT_INFOSERVICE_ROW_LENGTH)]
            public byte[] row_5;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = STRUCT_INFOSERVICE_FREE_LENGTH)]
            public byte[] free_infoservice;
        }

        #endregion INFOSERVICE REGISTER

        #endregion INFOSERVICE

        #region MAINTENANCE (3.13.6)

        //
        // MODBUS AUX DATA FOR MODBUS V1 MAINTENANCE(3.13.6)
        //

        #region MAINTENANCE TYPES

        //STRUCTS_IDN_ZIV_CODE_T
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct IDN_ZIV_CODE
        {
            /// <summary>
            /// Six fixed-width byte fields, 3 + 7 + 5 + 4 + 3 + 3 = 25 bytes, embedded in
            /// MAINTENANCE at offset 25.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = STRUCT_IDN_MANUF_LENGTH)]
            public byte[] idn_manuf;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = STRUCT_IDN_PCODE_LENGTH)]
            public byte[] idn_prod_code;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = STRUCT_IDN_SERNUM_LENGTH)]
            public byte[] idn_sernum;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = STRUCT_IDN_CENTER_LENGTH)]
            public byte[] idn_test_center;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = STRUCT_IDN_MONTH_LENGTH)]
            public byte[] idn_calib_month;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = STRUCT_IDN_YEAR_LENGTH)]
            public byte[] idn_calib_year;
        }

        #endregion MAINTENANCE TYPES

        #endregion MAINTENANCE (3.13.6)


        /// <summary>
        /// FLASH ID
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1, Size = MODBUS_FLASH_ID_SIZE)]
        public struct MODBUS_FLASH_ID
        {
            /// <summary>
            /// The layout adds up to 116 bytes, matching MODBUS_FLASH_ID_SIZE: three 16-byte texts
            /// (48), three uints (12), two 16-byte texts (32), Family and SubFamily (2 bytes each),
            /// two ushorts (4) and a final 16-byte array.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
            public byte[] ProductCodeCustomer;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
            public byte[] Oem;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
            public byte[] Brand;

            /// <summary>
            /// Three 32-bit values at byte offsets 48, 52 and 56.
            /// </summary>
            public uint FwProtocol;

            public uint Sn;

            public uint Lot;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
            public byte[] Svn;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
            public byte[] Note;

            /// <summary>
            /// A nested two-byte struct at byte offset 92 of this struct (48 + 12 + 32); SubFamily
            /// follows at 94.
            /// </summary>
            public MODBUS_FAMILY Family;

            public MODBUS_SUBFAMILY SubFamily;

            /// <summary>
            /// Two ushorts at offsets 96 and 98; the final 16-byte array starts at 100.
            /// </summary>
            public UInt16 ModbusCommonAddrMapRev;

            public UInt16 HwRevision;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
            public byte[] ProductCodeGalrelia;
        }


        /// <summary>
        /// FlashId.Family
        /// </summary>
        public struct MODBUS_FAMILY
        {
            /// <summary>
            /// No StructLayout attribute, so the C# default for structs, sequential layout,
            /// applies; two byte fields need no padding.
            /// </summary>
            public byte ModbusFamily; // index 112

            public byte ModbusFamilyAddrMapRev; // index 113
        }


        /// <summary>
        /// FlashId.SubFamily
        /// </summary>
        public struct MODBUS_SUBFAMILY
        {
            /// <summary>
            /// Same two-byte shape as MODBUS_FAMILY.
            /// </summary>
            public byte ModbusSubFamily; // index 114

            public byte ModbusSubFamilyAddrMapRev; // index 115
        }

        #endregion RESULT MODBUS

        #endregion DATA BLOCK


        #region FANS

        #region VENTILATION

        //STRUCTS_VENTILATION_T
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct VENTILATION
        {
            /// <summary>
            /// One reading, three one-byte settings, a date and a probe serial: 8 + 3 + 6 + 9 = 26
            /// bytes before the result field.
            /// </summary>
            public M64RAW P;

            public byte wait;

            public byte time;

            public byte number;

            public DATE date;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = SERNUM_PROBE_LEN)]
            public byte[] sernum;

            /// <summary>
            /// The last field; its width comes from the enum's underlying type.
            /// </summary>
            public VENTILATION_STATUS_RESULT_ENUM result;
        }

        #endregion VENTILATION

        #endregion FANS


        /// <summary>
        /// External Structures
        /// </summary>
        #region EXT STRUCTURES

        #region SW

        //STRUCTS_M64RAW_T
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct M64RAW
        {
            /// <summary>
            /// A raw signed 32-bit value paired with a 32-bit flags word. The properties below test
            /// single flag bits and never read value.
            /// </summary>
            public int value;

            public uint flags;

            /// <summary>
            /// Stores both halves as given, with no scaling or conversion.
            /// </summary>
            public M64RAW(int v, uint f)
            {
                value = v;
                flags = f;
            }

            /// <summary>
            /// Tests bit 5 of flags (mask 0x20). For example, flags 0x60 gives (0x60 &amp; 0x20)
            /// &gt;&gt; 5 = 1, so Alarmed is true; flags 0x40 gives 0, so it is false.
            /// </summary>
            public readonly bool Alarmed
            {
                get
                {
                    return (flags & 0x20) >> 5 == 1;
                }
            }

            /// <summary>
            /// Tests bit 6 (mask 0x40). With flags 0x60 both properties are true, since the bits
            /// are independent. readonly lets these getters run on readonly instances without a
            /// defensive copy.
            /// </summary>
            public readonly bool Diluted6X
            {
                get
                {
                    return (flags & 0x40) >> 6 == 1;
                }
            }
        }

        //STRUCTS_DATE_T
        /// <summary>
        /// 
        /// used also in DataStructs as
        /// DATE = 6 bytes + allign or not
        /// 
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct DATE
        {
            /// <summary>
            /// Six bytes under Pack = 1, from seconds up to year, the size of
            /// STRUCT_DATE_DATA_LENGTH; yer holds years since 2000.
            /// </summary>
            public byte sec;
            public byte min;
            public byte hrs;
            public byte day;
            public byte mth;
            public byte yer;

            /// <summary>
            /// Returns the current local time, not MinValue, when month or day is zero or when the
            /// parts are out of range. The result alone therefore does not show whether a stored
            /// date was present.
            /// </summary>
            public DateTime ToDateTime()
            {
                // The fallback, taken when the stored parts are not used.
                DateTime dateT = DateTime.Now;

                try
                {
                    // A month or day of zero skips conversion without logging. For example, mth 0
                    // returns the current time quietly, while mth 13 reaches the constructor,
                    // throws and is logged.
                    if (mth > 0 && day > 0)
                    {
                        // An hour above 23, a minute or second above 59, or a day past the end of
                        // the month also throws and goes to the catch.
                        dateT = new DateTime(yer + 2000, mth, day, hrs, min, sec);
                    }
                }
                catch (Exception e)
                {
                    // The exception is passed to Logger.E and not rethrown, so the fallback time
                    // is returned.
                    Logger.E(e, "Date conversion error");
                }

                return dateT;
            }
        }

        #endregion SW

        #region DataLogger

        /// <summary>
        /// Pack = 1 record: two flag bytes, two ushorts, two enum fields and two ints. The methods
        /// below each test bits of statuses.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct DATA_LOGGER_SAMPLE
        {
            /// <summary>
            /// on and out_of_memory are stored as bytes, not bool, so any nonzero value can appear
            /// in them.
            /// </summary>
            public byte on;

            public byte out_of_memory;

            public ushort number;

            public ushort sample;

            public DL_STATUS_ENUM status;

            public DL_STATUSES_ENUM statuses;

            /// <summary>
            /// time and period_s are signed 32-bit values.
            /// </summary>
            public int time;

            public int period_s;

            #region STATUS CONTROL METHODS

            /// <summary>
            /// True only when every bit of AZERO_DONE_STATUS is set in statuses; other bits are
            /// ignored. The next three methods use the same mask-and-compare pattern with their own
            /// flag.
            /// </summary>
            public bool AutozeroDone()
            {
                return (statuses & DL_STATUSES_ENUM.AZERO_DONE_STATUS) == DL_STATUSES_ENUM.AZERO_DONE_STATUS;
            }

            /// <summary>
            /// Same test with CLEANING_DONE_STATUS.
            /// </summary>
            public bool CleanDone()
            {
                return (statuses & DL_STATUSES_ENUM.CLEANING_DONE_STATUS) == DL_STATUSES_ENUM.CLEANING_DONE_STATUS;
            }

            /// <summary>
            /// Same test with L1_STATUS.
            /// </summary>
            public bool L1()
            {
                return (statuses & DL_STATUSES_ENUM.L1_STATUS) == DL_STATUSES_ENUM.L1_STATUS;
            }

            /// <summary>
            /// Same test with L2_STATUS; L1 and L2 are independent, so both can be true at once.
            /// </summary>
            public bool L2()
            {
                return (statuses & DL_STATUSES_ENUM.L2_STATUS) == DL_STATUSES_ENUM.L2_STATUS;
            }

            #endregion STATUS CONTROL METHODS
        }

        #endregion DataLogger

        #region SENSOR

        /// <summary>
        /// A 36-byte entry fixed by Size = STATISTIC_MEASURE_LENGTH; STATISTICS holds twelve of
        /// them. Each float is declared as a one-element array, which occupies the same 4 bytes as
        /// a single float but must be allocated with length 1 before writing back.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1, Size = STATISTIC_MEASURE_LENGTH)]
        public struct STATISTIC_MEASURE
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1)]
            public float[] min;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1)]
            public float[] max;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1)]
            public float[] avg;

            /// <summary>
            /// At offset 12, after the three one-element float arrays.
            /// </summary>
            public uint working_sec;

            public MEAS_TYPE_ENUM measType;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1)]
            public float[] IsAzFail;

            /// <summary>
            /// A 32-bit serial number, followed by one more one-element float array and the filler.
            /// </summary>
            public uint SerialNumber;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1)]
            public float[] CncAccumulation;

            /// <summary>
            /// Seven filler bytes close the entry.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 7)]
            public byte[] free;
        }

        #endregion SENSOR

        /// <summary>
        /// Stolen as is from the flow class. I think it is so horrible
        /// </summary>
        public interface MASS_FLOW
        {
            /// <summary>
            /// Every member is read-only; nothing here lets a caller set a value, so an
            /// implementing type decides where each comes from.
            /// </summary>
            DATE date { get; }
            /// <summary>
            /// Arrays of raw readings, each with its own flag bits that M64RAW.Alarmed and
            /// Diluted6X can test.
            /// </summary>
            M64RAW[] result { get; }
            M64RAW[] resultVol { get; }
            /// <summary>
            /// Plain floats such as Patm, Area and K_Pitot carry no flag bits, unlike the M64RAW
            /// members.
            /// </summary>
            float Patm { get; }
            float Area { get; }
            /// <summary>
            /// Single raw readings for the pitot pressure, gas temperature and gas density.
            /// </summary>
            M64RAW P_pitot { get; }
            M64RAW T_gas { get; }
            M64RAW Rho_gas { get; }
            float K_Pitot { get; }
            float perc_H2O { get; } /// set by analysis (burner gas, vol) - since 1.0.11
            float[] gas_dens { get; } /// set by analysis 1/2 (air/fluegas, array since 1.0.11)
            /// <summary>
            /// An array of raw concentrations, in contrast to the plain float gas_dens array above.
            /// </summary>
            M64RAW[] gas_conc { get; } /// flue or tightness gas conc, array since 1.0.11
            float velocity { get; } /// last 15"
        }

        #endregion EXT STRUCTURES
    }
}
