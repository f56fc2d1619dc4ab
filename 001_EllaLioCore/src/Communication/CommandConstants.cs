using System;

namespace EllaLio.Core.Communication
{
    /// <summary>
    /// Command codes, header layout and request builders of the analyzer protocol.
    ///
    /// Every analyzer frame (request or reply) starts with a header of HEADER_LENGTH bytes:
    /// - 0      protocol marker, always 1
    /// - 1      function code; a reply echoes the code of its request
    /// - 2..3   payload length, little endian
    /// - 4..5   frames remaining after this one (replies), little endian; 0 on the last frame
    /// - 6      protocol minor
    /// - 7      protocol major
    /// - 8      privilege level
    /// - 9..13  arguments 1 to 5 (two make a 16-bit argument, little endian), zero when unused;
    ///          in replies bytes 12 and 13 carry status (BATTERY_INFO: charging, level)
    /// The payload follows the header (the K1 serial number reply has it at 14, the battery reply
    /// reads bytes 12 and 13: that fixes the header length). GET_CALCULATION has a longer header. On the wire each frame gets a CRC16 (little endian) and is
    /// COBS encoded, see CommunicationUtils.
    /// </summary>
    public static class CommandConstants
    {
        #region Header layout
        public const byte PROTOCOL_MAJOR = 1;
        public const byte PROTOCOL_MINOR = 25;

        public const int HEADER_LENGTH = 14;
        public const int WRITE_HEADER_LENGTH = HEADER_LENGTH;
        public const int GET_CALCULATION_HEADER_LENGTH = 16;

        public const int WRITE_FUNCTION_CODE_INDEX = 1;
        public const int PAYLOAD_LENGTH_INDEX = 2;
        public const int REMAINING_FRAMES_INDEX = 4;
        public const int PROTOCOL_MINOR_INDEX = 6;
        public const int PROTOCOL_MAJOR_INDEX = 7;
        public const int PRIVILEGES_LEVEL_INDEX = 8;
        public const int WRITE_ARG1_INDEX = 9;
        public const int WRITE_ARG2_INDEX = 10;
        public const int WRITE_ARG3_INDEX = 11;
        public const int WRITE_ARG4_INDEX = 12;
        public const int WRITE_ARG5_INDEX = 13;
        public const int SENSOR_NUMBER_INDEX = WRITE_ARG1_INDEX;

        /// <summary>Header bytes a write leaves unused, zeroed.</summary>
        public const int VOID_INDEX = 11;
        public static byte[] VOID_HEADER => new byte[HEADER_LENGTH - VOID_INDEX];

        /// <summary>Where the record data starts in a download reply.</summary>
        public const int DOWNLOAD_RECORDS_DATA_INDEX = HEADER_LENGTH;

        /// <summary>GET_CALCULATION header fields (16-bit, little endian); the part number runs into the longer header.</summary>
        public const int EDIT_RECORD_LENGTH_OFFSET = PAYLOAD_LENGTH_INDEX;
        public const int EDIT_RECORD_OFFSET_OFFSET = WRITE_ARG1_INDEX;
        public const int EDIT_RECORD_RECORD_OFFSET = WRITE_ARG3_INDEX;
        public const int EDIT_RECORD_PART_NO_OFFSET = WRITE_ARG5_INDEX;

        /// <summary>Print status (16-bit) at the start of a PRINT reply payload.</summary>
        public const int PRINT_RESPONSE_STATUS_POSITION = HEADER_LENGTH;
        #endregion

        #region Function codes
        // The K2 session checks the replies of the configuration write (41), pump (53), autozero
        // (55), clean (56) and line switch (57) by these numbers.
        public const byte VERSION_FUNCTION = 0x01;
        public const byte SYS_INFO_FUNCTION = 0x02;
        public const byte STOP_EXECUTION_FUNCTION = 0x03;
        public const byte REMOTE_LOCK_FUNCTION = 0x04;
        public const byte PUMP_FUNCTION = 53;
        public const byte READ_CONFIGURATION_FUNCTION = 40;
        public const byte WRITE_CONFIGURATION_FUNCTION = 41;
        public const byte FUEL_REQ_FUNCTION = 42;
        public const byte WRITE_FUELS_FUNCTION = 43;
        public const byte SNAP_FUNCTION = 48;
        public const byte SNAP_K1_FUNCTION = 49;
        public const byte PLOW_EXT_FUNCTION = 50;
        public const byte PLOW_INT_FUNCTION = 51;
        public const byte SENSOR_FUNCTION = 52;
        public const byte DOWNLOAD_RECORDS_FUNCTION = 64;
        public const byte GET_CALCULATION_FUNCTION = 65;
        public const byte INFOSERVICE_FUNCTION = 44;
        public const byte ALARMS_FUNCTION = 45;
        public const byte OPERATORS_FUNCTION = 46;
        public const byte BATTERY_INFO_FUNCTION = 86;
        public const byte CLEAN_FUNCTION = 56;
        public const byte SWITCH_LINE_FUNCTION = 57;
        public const byte AUTOZERO_FUNCTION = 55;
        public const byte DATA_LOGGER_FUNCTION = 54;
        public const byte MAINTENANCE_READ_FUNCTION = 83;
        public const byte MAINTENANCE_WRITE_FUNCTION = 84;
        public const byte SAVE_SAMPLE_FUNCTION = 69;
        public const byte SCONTRINOHEADERS_READ_FUNCTION = 81;
        public const byte SCONTRINOHEADERS_WRITE_FUNCTION = 82;
        public const byte PRINT_FUNCTION = 80;
        public const byte DATA_STATS_FUNCTION = 85;
        public const byte WRITE_RECORD_FUNCTION = 66;
        public const byte WRITE_SAMPLE_FUNCTION = 67;
        public const byte REBOOT_FUNCTION = 95;
        public const byte PRODUCTION_FLEX_READ_FUNCTION = 96;
        public const byte PRODUCTION_FLEX_WRITE_FUNCTION = 97;
        public const byte DELETE_RECORDS_FUNCTION = 68;
        public const byte K1_CONFIG_FUNCTION = 98;
        #endregion

        #region Write targets (argument 2 of WRITE_CONFIGURATION_FUNCTION / WRITE_FUELS_FUNCTION)
        /// <summary>Argument 2 of a configuration page write: argument 1 is the page, 1-based.</summary>
        public const byte WRITE_CONFIG_PAGE_CODE = 0x00;
        public const byte WRITE_INFOSERVICE_CODE = 0x01;
        public const byte WRITE_OPERATORS_CODE = 0x02;
        public const byte WRITE_ALARMS_CODE = 0x03;
        /// <summary>Argument 2 of a configuration page write that goes to RAM only.</summary>
        public const byte WRITE_CONFIG_PAGE_RAM_CODE = 0x80;
        public const byte USER_FUEL = 0x01;
        #endregion

        #region Enums
        public enum e_PrintTicket : byte
        {
            none_Pending = 0,
            without_SampleNumber_SampleNotes = 1,
            without_SampleNumber_SampleNotes__without_EfficiencyGraph = 2,
            PRT_RCV = 3,
            PRT_RCV_SAMPLE = 4,
            RECEIPT_DISABLE = 0x10,
            RECEIPT_ON_EACH_LINE = 0x11,
            RECEIPT_ONCE = 0x12,
            RECEIPT_DYNAMIC = 0x13,
            USER = 0x20,
            SERVICE = 0x21,
            SOFTWARE = 0x22,
            PRINT_BY_DOMPDF = 0x30,
            PRINT_BY_REPORTLAB = 0x31,
            PRINT_BY_OTHER = 0x32,
        }

        public enum e_PrintStatus : ushort
        {
            idle = 0,
            Started = 1,
            inprogress = 2,
            Executing = inprogress,
            NoData = 3,
            NotFound = 4,
            error = 5,
            Error = error,
            PRINT_ERROR = 0xFFFE,
            Unknown = 0xFFFF,
        }

        public enum e_AnalysisDataloggerCmd : byte
        {
            STOP = 0,
            dl_stop = STOP,
            Idle = STOP,
            START = 1,
            dl_start = START,
            PLAY = START,
            Run = START,
            PAUSE = 2,
            dl_pause = PAUSE,
            Pause = PAUSE,
            START_RESUME = 3,
            dl_resume = START_RESUME,
            dl_resume1_rewa_resume2_only_on_blocco = 4,
            PAUSE_RESET = 5,
            Reset = PAUSE_RESET,
        }
        #endregion

        #region Builders
        /// <summary>
        /// A new request frame: header with function code, protocol version, privilege, arguments
        /// and payload length, followed by the payload.
        /// </summary>
        public static byte[] Build(byte function, CommunicationEnums.e_CommandPrivilege privilege = CommunicationEnums.e_CommandPrivilege.OPERATOR, byte[] payload = null, params byte[] args)
        {
            int len = payload?.Length ?? 0;
            byte[] frame = new byte[HEADER_LENGTH + len];
            frame[0] = PROTOCOL_MAJOR;
            frame[WRITE_FUNCTION_CODE_INDEX] = function;
            frame[PAYLOAD_LENGTH_INDEX] = (byte)(len & 0xFF);
            frame[PAYLOAD_LENGTH_INDEX + 1] = (byte)(len >> 8);
            frame[PROTOCOL_MINOR_INDEX] = PROTOCOL_MINOR;
            frame[PROTOCOL_MAJOR_INDEX] = PROTOCOL_MAJOR;
            frame[PRIVILEGES_LEVEL_INDEX] = (byte)privilege;
            for (int i = 0; args != null && i < args.Length && WRITE_ARG1_INDEX + i < HEADER_LENGTH; i++)
                frame[WRITE_ARG1_INDEX + i] = args[i];
            if (len > 0)
                Array.Copy(payload, 0, frame, HEADER_LENGTH, len);
            return frame;
        }

        private static byte Lo(int v) => (byte)(v & 0xFF);
        private static byte Hi(int v) => (byte)((v >> 8) & 0xFF);

        public static byte[] VERSION => Build(VERSION_FUNCTION);
        public static byte[] SYS_INFO => Build(SYS_INFO_FUNCTION);
        public static byte[] STOP_EXECUTION => Build(STOP_EXECUTION_FUNCTION);
        public static byte[] REMOTE_LOCK => Build(REMOTE_LOCK_FUNCTION);
        public static byte[] PUMP_ON => Build(PUMP_FUNCTION, args: 1);
        public static byte[] PUMP_OFF => Build(PUMP_FUNCTION, args: 0);
        /// <summary>All configuration pages (argument 1 = 0).</summary>
        public static byte[] CONFIG_ALL_REQ => Build(READ_CONFIGURATION_FUNCTION, args: 0);
        /// <summary>One configuration page: argument 1 is the page index + 1, as in the writes.</summary>
        public static byte[] CONFIG_PAGE_2_REQ => Build(READ_CONFIGURATION_FUNCTION, args: 3);
        public static byte[] CONFIG_PAGE_4_REQ => Build(READ_CONFIGURATION_FUNCTION, args: 5);
        public static byte[] SNAP => Build(SNAP_FUNCTION);
        public static byte[] SNAP_K1 => Build(SNAP_K1_FUNCTION);
        public static byte[] PLOW_EXT_REQ => Build(PLOW_EXT_FUNCTION);
        public static byte[] PLOW_INT_REQ => Build(PLOW_INT_FUNCTION);
        /// <summary>Sensor data; the 1-based sensor number goes at SENSOR_NUMBER_INDEX.</summary>
        public static byte[] SENSOR_REQ => Build(SENSOR_FUNCTION, args: 1);
        public static byte[] ALARMS_ALL_REQ => Build(ALARMS_FUNCTION);
        public static byte[] OPERATORS_ALL_REQ => Build(OPERATORS_FUNCTION);
        public static byte[] MAINTENANCE_REQ => Build(MAINTENANCE_READ_FUNCTION);
        public static byte[] SCONTRIONHEADERS_ALL_REQ => Build(SCONTRINOHEADERS_READ_FUNCTION);
        public static byte[] DATA_STATS => Build(DATA_STATS_FUNCTION);
        public static byte[] REBOOT => Build(REBOOT_FUNCTION);

        public static byte[] INFOSERVICE_ALL_REQ(CommunicationEnums.e_CommandPrivilege privilege) => Build(INFOSERVICE_FUNCTION, privilege);

        /// <summary>Fuels: argument 1 selects the user table, argument 2 the 1-based fuel (0 = the whole table).</summary>
        public static byte[] FUEL_REQ(CommunicationEnums.e_CommandPrivilege privilege, bool userFuels, byte fuel1based) =>
            Build(FUEL_REQ_FUNCTION, privilege, null, (byte)(userFuels ? 1 : 0), fuel1based);

        /// <summary>Records: argument 1-2 the 1-based memory (0 = all), argument 3 whether averages are added.</summary>
        public static byte[] DOWNLOAD_RECORDS(CommunicationEnums.e_CommandPrivilege privilege, ushort memoryPosition1based, bool includeAvg) =>
            Build(DOWNLOAD_RECORDS_FUNCTION, privilege, null, Lo(memoryPosition1based), Hi(memoryPosition1based), (byte)(includeAvg ? 1 : 0));

        public static byte[] DELETE_RECORDS(CommunicationEnums.e_CommandPrivilege privilege, ushort record) =>
            Build(DELETE_RECORDS_FUNCTION, privilege, null, Lo(record), Hi(record));

        /// <summary>Writes one configuration page: page is the page index + 1.</summary>
        public static byte[] K026WriteConfiguration(CommunicationEnums.e_CommandPrivilege privilege, byte[] raw, byte page) =>
            Build(WRITE_CONFIGURATION_FUNCTION, privilege, raw, page, WRITE_CONFIG_PAGE_CODE);

        /// <summary>Like K026WriteConfiguration, to the RAM copy only.</summary>
        public static byte[] H2WriteConfigurationRAM(CommunicationEnums.e_CommandPrivilege privilege, byte[] raw, byte page) =>
            Build(WRITE_CONFIGURATION_FUNCTION, privilege, raw, page, WRITE_CONFIG_PAGE_RAM_CODE);

        /// <summary>Serial number only (true) or the whole K1 configuration (null / false).</summary>
        public static byte[] K1_CONFIG_READ_SN(CommunicationEnums.e_CommandPrivilege privilege, bool? serialNumberOnly) =>
            Build(K1_CONFIG_FUNCTION, privilege, null, (byte)(serialNumberOnly == true ? 1 : 0));

        /// <summary>Asks the device for the interpacket sleep time of its bursts.</summary>
        public static byte[] BATTERY_INFO(ushort interpacketSleepMs) =>
            Build(BATTERY_INFO_FUNCTION, CommunicationEnums.e_CommandPrivilege.OPERATOR, null, Lo(interpacketSleepMs), Hi(interpacketSleepMs));

        public static byte[] CLEAN_SET() => Build(CLEAN_FUNCTION);

        /// <summary>Gas line: none = off, true = L1, false = L2.</summary>
        public static byte[] SWITCH_LINE(bool? line1 = null) =>
            Build(SWITCH_LINE_FUNCTION, CommunicationEnums.e_CommandPrivilege.OPERATOR, null, (byte)(line1 == null ? 0 : line1.Value ? 1 : 2));

        /// <summary>Autozero: argument 1 = 1 stops it, 0 starts it.</summary>
        public static byte[] AUTOZERO_SET(bool stop) =>
            Build(AUTOZERO_FUNCTION, CommunicationEnums.e_CommandPrivilege.OPERATOR, null, (byte)(stop ? 1 : 0));

        public static byte[] DATA_LOGGER_StartStopPause(e_AnalysisDataloggerCmd command) =>
            Build(DATA_LOGGER_FUNCTION, CommunicationEnums.e_CommandPrivilege.OPERATOR, null, (byte)command);

        public static byte[] MAINTENANCE_WRITE(byte[] raw) => Build(MAINTENANCE_WRITE_FUNCTION, CommunicationEnums.e_CommandPrivilege.OPERATOR, raw);

        public static byte[] SAVE_SAMPLE(CommunicationEnums.e_CommandPrivilege privilege, ushort sample) =>
            Build(SAVE_SAMPLE_FUNCTION, privilege, null, Lo(sample), Hi(sample));

        /// <summary>Receipt headers in two halves: first = the first half of raw.</summary>
        public static byte[] SCONTRINOHEADERS_WRITE(byte[] raw, bool first)
        {
            int half = raw.Length / 2;
            byte[] part = first ? CommunicationUtils.SubArray(raw, 0, half) : CommunicationUtils.SubArray(raw, half, raw.Length - half);
            return Build(SCONTRINOHEADERS_WRITE_FUNCTION, CommunicationEnums.e_CommandPrivilege.OPERATOR, part, (byte)(first ? 1 : 2));
        }

        /// <summary>Print: memory, sample and samples count (16-bit each) and the ticket, as payload.</summary>
        public static byte[] PRINT(ushort memory, ushort sample, ushort samplesMax, e_PrintTicket ticket) =>
            Build(PRINT_FUNCTION, CommunicationEnums.e_CommandPrivilege.OPERATOR, new byte[] { Lo(memory), Hi(memory), Lo(sample), Hi(sample), Lo(samplesMax), Hi(samplesMax), (byte)ticket });

        public static byte[] WRITE_RECORD(CommunicationEnums.e_CommandPrivilege privilege, ushort record, byte page, byte[] raw) =>
            Build(WRITE_RECORD_FUNCTION, privilege, HalfPage(raw, page), Lo(record), Hi(record), page);

        public static byte[] WRITE_SAMPLE(CommunicationEnums.e_CommandPrivilege privilege, ushort record, byte page, byte[] raw) =>
            Build(WRITE_SAMPLE_FUNCTION, privilege, HalfPage(raw, page), Lo(record), Hi(record), page);

        public static byte[] PRODUCTION_K2_FLEX_READ(byte sensor1based, ushort offset, ushort length) =>
            Build(PRODUCTION_FLEX_READ_FUNCTION, CommunicationEnums.e_CommandPrivilege.MANUF, null, sensor1based, Lo(offset), Hi(offset), Lo(length), Hi(length));

        public static byte[] PRODUCTION_K2_FLEX_WRITE(byte sensor1based, ushort offset, byte[] raw) =>
            Build(PRODUCTION_FLEX_WRITE_FUNCTION, CommunicationEnums.e_CommandPrivilege.MANUF, raw, sensor1based, Lo(offset), Hi(offset));

        /// <summary>A node is sent in two halves: page 0 the first half of raw, page 1 the second.</summary>
        private static byte[] HalfPage(byte[] raw, byte page)
        {
            int half = raw.Length / 2;
            return page == 0 ? CommunicationUtils.SubArray(raw, 0, half) : CommunicationUtils.SubArray(raw, half, raw.Length - half);
        }
        #endregion
    }
}
