using System;
using System.Collections.Generic;
using System.Linq;
using EllaLio.Core.Data;
using MITEVEX.Utility.Core;

namespace EllaLio.Core.Communication.PM
{
    public class PmCommands
    {
        /// <summary>
        /// Largest payload one frame carries; longer payloads are split by PmBuildFrames.
        /// </summary>
        public const ushort CMD_PAYLOAD_MAX_LEN = 512;
        /// <summary>
        /// A new zeroed 6-byte array on every read, so a returned header can be changed freely.
        /// </summary>
        public static byte[] HEADER => new byte[6];
        public static short HEADER_LEN => (short)HEADER.Length;

        /// <summary>
        /// See Operator manual.
        /// </summary>
        public const byte CMD_VERSION = 0x01;

        /// <summary>
        /// MSBit is used to differentiate positive response (zero) from errors response (one).
        /// </summary>
        public const byte CMD_FAIL = 0x80;

        /// <summary>
        /// HEADER:
        /// - 1 byte     Function code. MSBit = error
        /// - 1 byte     Flag: version (low nibble) and privilege (two MSBits)
        /// - 2bytes     Length of data part in bytes
        /// - 2bytes     Part number. Maximum part allowed to comunication with data 2^16
        /// </summary>
        public const short CMD_HEADER_ID = 0;
        public const short CMD_HEADER_FLAG = 1;
        public const short CMD_HEADER_LENGTH_LOW = 2;
        public const short CMD_HEADER_LENGTH_HIGH = 3;
        public const short CMD_HEADER_PART_NUM_LOW = 4;
        public const short CMD_HEADER_PART_NUM_HIGH = 5;
        public const short CMD_PAYLOAD_LOW = 6;

        // ReSharper disable InconsistentNaming
#pragma warning disable IDE1006 // Naming Styles
#pragma warning disable CA1069 // Enums values should not be duplicated

        public enum e_PmCommandId : byte
        {
            /// <summary>
            ///     Parameters are:
            ///     1Byte Protocol version Max/min.
            ///     2Bytes MAX_GETDATA
            ///     Retval: PONG
            /// </summary>
            PING = 0x01,

            /// <summary>
            ///     Parameters are:
            ///     1Byte e_RWInstrumentConfig 
            ///     Retval: Instrument configuration
            /// </summary>
            READ_INSTRUMENT_CONFIG = 0x02,

            /// <summary>
            ///     Parameters are:
            ///     1Byte e_RWInstrumentConfig 
            ///     and then rest
            ///     Retval: ACK
            /// </summary>
            WRITE_INSTRUMENT_CONFIG = 0x03,

            /// <summary>
            ///     Parameters are:
            ///     Retval: ACK
            /// </summary>
            BUMP_TEST = 0x04,

            /// <summary>
            ///     Parameters are:
            ///     Retval: ACK
            /// </summary>
            ZERO = 0x05,

            /// <summary>
            ///     Parameters are:
            ///     Retval: RTC
            /// </summary>
            READ_RTC = 0x06,

            /// <summary>
            ///     Parameters are:
            ///     RTC
            ///     Retval: ACK
            /// </summary>
            WRITE_RTC = 0x07,

            /// <summary>
            ///     Parameters are:
            ///     1Byte e_RMeasureStatus 
            ///     Retval: Measure
            /// </summary>
            READ_MEASURE = 0x20,

            /// <summary>
            ///     Check the type of index mode:
            ///     Parameters are:
            ///     1Byte e_FlashIndexReadMode
            ///     Retval: Flash_Index
            /// </summary>
            READ_FLASH_INDEX = 0x21,

            /// <summary>
            ///     Parameters are:
            ///     1Byte e_FlashTypeReadMode
            ///     2Bytes n°Sector
            ///     Retval: Measure or Event
            /// </summary>
            READ_FLASH = 0x22,

            /// <summary>
            ///     Parameters are:
            ///     Nothing
            ///     Retval: ACK
            /// </summary>
            RESET_FLASH_DATALOGGER = 0x23,

            /// <summary>
            ///     Parameters are:
            ///     Nothing
            ///     Retval: ACK
            /// </summary>
            RESET_FLASH_EVENTS = 0x24,

            /// <summary>
            ///     Parameters are:
            ///     1Byte e_InstEvent
            ///     RTC_Time
            ///     Retval: ACK
            /// </summary>
            WRITE_EVENT = 0x25,

            /// <summary>
            ///     Parameters are:
            ///     Retval: ReSensorConfig
            /// </summary>
            READ_SENSOR_DATA = 0x30,

            /// <summary>
            ///     Parameters are:
            ///     ReSensorConfig
            ///     Retval: ACK
            /// </summary>
            WRITE_SENSOR_DATA = 0x31,

            /// <summary>
            ///     Parameters are:
            ///     Nothing
            ///     Retval: ACK
            /// </summary>
            CALIBRATE_SENSOR = 0x32,

            /// <summary>
            /// Execute a diagnostic.
            ///     Parameters are:
            ///     e_execCommand 
            ///     Retval: ACK
            /// </summary>
            DIAGNOSTIC = 0x33,

            /// <summary>
            ///     Parameters are:
            ///     U16 blockIndex
            ///     Entire FirmwareBlock
            ///     Retval: ACK
            /// </summary>
            FW_UPDATE = 0x40,

            /// <summary>
            ///     Parameters are:
            ///     U16 enum test
            ///     Retval: ACK or NACK with details
            /// </summary>
            TEST_DEVICE = 0x41,

            /// <summary>
            ///     Get test results.
            ///     Parameters are:
            ///     Retval: ACK or NACK with details
            /// </summary>
            PRODUCTION_READ = 0x50,

            /// <summary>
            ///     Parameters are:
            ///     ID + information
            ///     Retval: ACK or NACK with details
            /// </summary>
            PRODUCTION_WRITE = 0x51,

            /// <summary>
            ///     Parameters are:
            ///     RTC
            ///     Retval: ACK or NACK with details
            /// </summary>
            PRODUCTION_WRITE_RTC = 0x52,
        }

        /// <summary>
        ///     Target Measure (Ex : O2O2 Sensor, COCO Sensor...) or All
        /// </summary>
        public enum e_RMeasureStatus : byte
        {
            MEASURE_0 = 0,
            MEASURE_1 = 1,
            MEASURE_2 = 2,
            MEASURE_3 = 3,
            MEASURE_4 = 4,

            /// <summary>
            ///     Not Used
            /// </summary>
            MEASURE_ALL = 255
        }

        /// <summary>
        ///     Instrument Configurations
        /// </summary>
        public enum e_RWInstrumentConfig : byte
        {
            /// <summary>
            ///     Get Instrument configuration
            /// </summary>
            INSTR_CFG = 0,

            /// <summary>
            ///     Get Errors configuration
            /// </summary>
            ERROR_CFG = 1,

            /// <summary>
            ///     HW Offset, not calculated by SW.
            /// </summary>
            HW_OFFSET_ADC_ACQUISISITION = 2,
        };
        
        /// <summary>
        ///     Sensor configuration Flash blocks
        /// </summary>
        public enum e_RWSensorConfig : byte
        {
            /// <summary>
            ///     Get Sensor 0 Calibration constant
            /// </summary>
            SENSOR_CAL_0 = 0,

            /// <summary>
            ///     Get Sensor 1 Calibration constant
            /// </summary>
            SENSOR_CAL_1 = 1,

            /// <summary>
            ///     Get Sensor 2 Calibration constant
            /// </summary>
            SENSOR_CAL_2 = 2,

            /// <summary>
            ///     Get Sensor 3 Calibration constant
            /// </summary>
            SENSOR_CAL_3 = 3,

            /// <summary>
            ///     Get Sensor 4 Calibration constant
            /// </summary>
            SENSOR_CAL_4 = 4,

            /// <summary>
            /// The whole sensors configuration, i.e. what sensor
            /// to enable (H2S not yet), what informations the idle
            /// screen should show (like battery %), brightness of screen
            /// and the shutdown time.
            /// </summary>
            SENSOR_DATA_CONFIG = 15,

            /// <summary>
            ///     Get stored history of Calibration
            /// </summary>
            CALIB_HISTORY = 16,

            /// <summary>
            /// Get all the flash parameters configuration.
            /// </summary>
            SENSOR_DATA_ALL = 255
        };

        /// <summary>
        /// Execute on device diagnostic commands.
        /// </summary>
        [Flags]
        public enum e_DiagnosticCmd : ushort
        {
            Reboot = 0x01,
            EEMicroWhitening = 0x02,
            EECPUWhitening = 0x04,
            EESensorWhitening = 0x08,
            PowerOff = 0x10,
            TESTSECONDBYTE = 0x100
        }

        public enum e_FlashOp
        {
            DlIndex,
            DlSectorData,
            DlClear,
            DlDownloadAll,
            SysIndex,
            SysSectorData,
            SysClear,
            SysAddEvent,
            SysDownloadAll
        }

        /// <summary>
        /// What to read back when requesting the index. Its different
        /// types of index. The Short modes for PM to extract the index
        /// with flag and hour, or header for analyzer purpose with
        /// analyzer flag convention and lot of flags to re-align.
        /// </summary>
        public enum e_FlashIndexReadMode : byte
        {
            DATALOGGER_INDEX_FULL,
            DATALOGGER_INDEX_SHORT,
            EVENTS_INDEX_FULL,
            EVENTS_INDEX_SHORT
        }

        /// <summary>
        /// It is complementary to the type of index requested.
        /// If the index is a the whole one, you have dialog with type
        /// FLASH_BLOCK_HEADER followed by FLASH_BLOCK_DATA
        /// using the number reported by the index in the DATA field
        /// in the next request message, a command with cmdId
        /// ReadFlashResult(0x22) and args FlashMode = FLASH_BLOCK_HEADER
        /// and DATA = only U16 index. Eventually you have 16 of
        /// this blocks, then this continues.
        /// 
        /// If the index is the Datalogger short It returns 16 Hours
        /// 
        /// If the index is the Events Log It returns always everything.
        /// </summary>
        public enum e_FlashTypeReadMode : byte
        {
            None,
            Datalogger,
            EventSystem
        }

        public enum e_WriteEventType : byte
        {
            SW_NOTIFY_NEW_SENSOR = 0x00,
            SW_NOTIFY_NEW_BATTERY = 0x01,
            SW_NOTIFY_NEW_DISPLAY = 0x02,
            SW_NOTIFY_NEW_MOTOR = 0x03,
            SW_NOTIFY_NEW_FILTER = 0x04,
            SW_NOTIFY_NEW_SUP_CASING = 0x05,
            SW_NOTIFY_NEW_CLIP = 0x06,
            SW_NOTIFY_SET_INSTRUM_FIRSTON = 0x07,
            SW_NOTIFY_EVENT_RESET = 0x08,
            SW_NOTIFY_CONFIG_RESET = 0x09,
            SW_NOTIFY_DATALOGER_RESET = 0x0A,
            SW_NOTIFY_SET_ALARM_CHANGED = 0x0B,
            SW_NOTIFY_SET_MU_CHANGED = 0x0C,
            SW_NOTIFY_NEW_SCREWS = 0x0D,
            SW_NOTIFY_NEW_REPLACEMENTS_FREE_0 = 0x0E,
            SW_NOTIFY_NEW_REPLACEMENTS_FREE_1 = 0x0F,
            SW_NOTIFY_NEW_REPLACEMENTS_FREE_2 = 0x10,
            SW_NOTIFY_NEW_REPLACEMENTS_FREE_3 = 0x11,
            SW_NOTIFY_NEW_REPLACEMENTS_FREE_4 = 0x12,
            SW_NOTIFY_NEW_REPLACEMENTS_FREE_5 = 0x13,
        }


        public enum e_TestIndex : byte
        {
            RED_INDEX,
            GREEN_INDEX,
            BUZZER_INDEX,
            MOTOR_INDEX,
            POWER_INDEX,
            MODE_INDEX,
            DISPLAY_INDEX,
            CHANAL_INDEX,
            OFFSETHW_INDEX,
            OROLOGIO_INDEX,
            SN_INDEX,
            TEST_MAX
        }

        public enum e_TestDeviceArgs : ushort
        {
            COLLAUDO_ON = 0x0000,
            COLLAUDO_WCLOCK = 0x0001,
            COLL_OUT_RED = 0x0102,
            COLL_OUT_GREEN = 0x0202,
            COLL_OUT_BUZZ = 0x0402,
            COLL_OUT_MOTOR = 0x0802,
            COLL_OUT_NONE = 0x0002,
            COLLAUDO_PB_POWER = 0x0003,
            COLLAUDO_PB_MODE = 0x0004,
            COLLAUDO_DISPLAY = 0x0005,
            COLLAUDO_ADC = 0x0006,
            COLLAUDO_OSHW = 0x0007,
            COLLAUDO_RCLOCK = 0x0008,
            COLLAUDO_ESC = 0x0009,
            COLLAUDO_OFF = 0x000A,
            COLLAUDO_SN = 0x000B,
        }

        public enum e_TestResult : byte
        {
            OK_RESULT,
            FAIL_RESULT,
            TOUT_RESULT,
            NULL_RESULT
        }

    }

    public static class PmCommandsExtensions
    {
        /// <summary>
        /// Crea una richiesta PM asincrona.
        /// </summary>
        public static Request PmBuilRequestAsync(this List<byte[]> frames, (CommunicationEnums.e_CommandPrivilege Privilege, string Key)? privilege = null)
        {
            return Request.PmNewAsync(frames, privilege);
        }

        /// <summary>
        /// Crea una richiesta PM asincrona.
        /// </summary>
        public static Request PmBuilRequestAsync(this byte[] frame, (CommunicationEnums.e_CommandPrivilege Privilege, string Key)? privilege = null)
        {
            return Request.PmNewAsync([frame], privilege);
        }

        public static byte[] PmBuildHeader(this PmCommands.e_PmCommandId id)
        {
            var pck = new byte[0];

            try
            {
                pck = PmCommands.HEADER.Clona();

                pck[0] = (byte)id;

                return pck;
            }
            catch (Exception e)
            {
                PMEXT_E($"error building header for {id.ToString()}", pck, e);

                return Array.Empty<byte>();
            }
            finally
            {
                // Runs after the return value was taken, so the caller still gets the array built
                // above; only the local reference is reset.
                Array.Resize(ref pck, 0);
                pck = null;
            }
        }
        public static byte[] PmBuildHeader(this byte[] request)
        {
            var buff = new byte[0];

            try
            {
                buff = PmCommands.HEADER.Clona();

                // The error bit is cleared so a reply header built from a NACK still carries the
                // plain function code.
                buff[0] = (byte)(request[0] & ~PmCommands.CMD_FAIL);
                // The flag byte (version and privilege) is copied from the request; length and
                // part number start at zero.
                buff[1] = request[1]; 

                return buff.Clona();
            }
            catch (Exception e)
            {
                PMEXT_E("error building header", null, e);

                return Array.Empty<byte>();
            }
            finally
            {
                Array.Resize(ref buff, 0);
                buff = null;
            }
        }

        public static byte[] PmBuildFrame(this byte[] header, UInt16 args)
        {
            var packArgs = BitConverter.GetBytes(args);

            // The part number is 0, which marks a single or last part; the ushort goes in
            // BitConverter byte order.
            return PmBuildFrame(header, 0, [packArgs[0], packArgs[1]]);
        }

        public static byte[] PmBuildFrame(this byte[] header, UInt16 args0, UInt16 args1)
        {
            var packArgs0 = BitConverter.GetBytes(args0);
            var packArgs1 = BitConverter.GetBytes(args1);

            return PmBuildFrame(header, 0, [packArgs0[0], packArgs0[1], packArgs1[0], packArgs1[1]]);
        }

        public static List<byte[]> PmBuildFrames(this byte[] header, byte[] args = null, byte[] payload = null)
        {
            var frames = new List<byte[]>();

            if (payload is { Length: > 0 })
            {
                // Ceiling division: 1100 bytes give 1100 / 512 = 2, and the remainder 76 makes 3
                // frames.
                var frame_count = payload.Length / PmCommands.CMD_PAYLOAD_MAX_LEN;

                if (payload.Length % PmCommands.CMD_PAYLOAD_MAX_LEN != 0)
                {
                    frame_count++;
                }

                for (var i = 0; i < frame_count; i++)
                {
                    var new_payload = new byte[0];

                    var index = i * PmCommands.CMD_PAYLOAD_MAX_LEN;
                    var length = Math.Min(PmCommands.CMD_PAYLOAD_MAX_LEN,
                        payload.Length - i * PmCommands.CMD_PAYLOAD_MAX_LEN);

                    // The args are repeated at the start of every part, so each frame can be read
                    // by itself.
                    if (args != null && args.Length > 0)
                    {
                        Array.Resize(ref new_payload, args.Length + length);

                        Array.Copy(args, 0, new_payload, 0, args.Length);
                        Array.Copy(payload, index, new_payload, args.Length, length);
                    }
                    else
                    {
                        Array.Resize(ref new_payload, length);

                        Array.Copy(payload, index, new_payload, 0, length);
                    }

                    // Part numbers count down, so the last frame carries 0; with 3 frames the
                    // numbers are 2, 1, 0.
                    var frame = header.PmBuildHeader().PmBuildFrame((ushort)(frame_count - i - 1), new_payload);

                    frames.Add(frame.Clona());

                    Array.Resize(ref new_payload, 0);
                    Array.Resize(ref frame, 0);
                }
            }
            else
            {
                var headerBuf = header.PmBuildHeader();

                if (args is {Length: > 0})
                {
                    // Without a payload, the args alone go in one frame, with part number 0.
                    headerBuf = headerBuf.PmBuildFrame(0, args);
                }

                frames.Add(headerBuf.Clona());

                Array.Resize(ref headerBuf, 0);
            }

            return frames;
        }

        public static byte[] PmGetArgs(this byte[] frame, byte length)
        {
            // Too short a frame gives an empty array instead of throwing.
            if (frame.Length >= PmCommands.HEADER_LEN + length)
            {
                var ret = new byte[length];

                Array.Copy(frame, PmCommands.HEADER_LEN, ret, 0, length);

                return ret;
            }

            return [];
        }

        public static byte[] PmGetPayload(this List<byte[]> responses, bool hasData = false)
        {
            var answ = new byte[0];

            try
            {
                for (var i = 0; i < responses.Count; i++)
                {
                    var oldAnwsLen = answ.Length;

                    var n0 = responses[i].GetPartNumber();

                    // cut ack
                    if (n0 != 0xFFFF)
                    {
                        var answ_n = responses[i].GetPayload(PmCommands.HEADER_LEN, 2);

                        PMEXT_I("payloading frame " + n0 + ", length=" + answ_n.Length);
                        
                        if (hasData)
                        {
                            // In data mode each part starts with 2 bytes that are dropped before
                            // joining; a part shorter than 2 is skipped whole.
                            if (answ_n.Length >= 2)
                            {
                                // remove flag and part_length from payload to be concatenated
                                Array.Resize(ref answ, oldAnwsLen + answ_n.Length - 2);
                            
                                Array.Copy(answ_n, 2, answ, oldAnwsLen, answ_n.Length - 2);
                            }
                        }
                        else
                        {
                            Array.Resize(ref answ, oldAnwsLen + answ_n.Length);

                            Array.Copy(answ_n, 0,
                                answ, oldAnwsLen, answ_n.Length);
                        }
                    }
                }

                // A copy is returned because answ is shrunk to length 0 in the finally block.
                return answ.Clona();
            }
            catch (Exception e)
            {
                PMEXT_E("error getting payload, #responses=" + responses?.Count, null, e);

                return Array.Empty<byte>();
            }
            finally
            {
                Array.Resize(ref answ, 0);
            }
        }

        public static CommunicationEnums.e_CommandPrivilege PmGetPrivilege(this byte[] header)
        {
            // The privilege is in the two top bits of the flag byte: 0xC1 gives 3.
            return (CommunicationEnums.e_CommandPrivilege)((header[1] >> 6) & 0x3);
        }

        /// <summary>
        /// Return the version of the packet and also whether
        /// it is a request (0) or response (1).
        /// </summary>
        public static byte PmGetVersion(this byte[] header)
        {
            return (byte)(header[1] & 0x0F);
        }

        public static void PmSetFlag(this byte[] header, byte version = PmCommands.CMD_VERSION, CommunicationEnums.e_CommandPrivilege privilege = CommunicationEnums.e_CommandPrivilege.OPERATOR)
        {
            // Version goes in the low nibble and privilege in the top two bits; version 1 with
            // privilege 2 gives 0x81. Bits 4 and 5 are always written as zero.
            header[1] = (byte)((version & 0x0F) | (((int)privilege & 0x3) << 6));
        }

        /// <summary>
        /// Build ACK response with specified packet number.
        /// </summary>
        /// <param name="pck">Packet to look at number and id info from</param>
        public static byte[] PmBuildACK(this byte[] pck)
        {
            var answ = new byte[0];

            try
            {
                answ = pck.PmBuildHeader();

                // The ack repeats the part number of the frame it answers, which lets Request.Ack
                // match it.
                answ.SetPartNumber(pck.GetPartNumber());

                return answ.Clona();
            }
            catch (Exception e)
            {
                PMEXT_E("error building ack", null, e);

                return Array.Empty<byte>();
            }
            finally
            {
                Array.Resize(ref answ, 0);
                answ = null;
            }
        }

        /// <summary>
        /// Send a NACK paying attention to set answer for the request
        /// and the MSB error bit.
        /// </summary>
        public static byte[] PmBuildNACK(this byte[] pck, CommunicationEnums.e_CommandResult error)
        {
            var answ = new byte[0];

            try
            {
                // The error code is a single byte as payload, so PmNACKErrorCode, which reads two
                // bytes, finds it only when the frame is longer.
                answ = pck.PmBuildHeader().PmBuildFrame((byte)error);

                // The error bit is set after building, because PmBuildHeader clears it.
                answ[0] = (byte)(PmCommands.CMD_FAIL | (pck[0] & ~PmCommands.CMD_FAIL));

                return answ.Clona();
            }
            catch (Exception e)
            {
                PMEXT_E($"error building nack, err={error}", null, e);

                return Array.Empty<byte>();
            }
            finally
            {
                Array.Resize(ref answ, 0);
                answ = null;
            }
        }

        /// <summary>
        /// The error bit in the pck function id (first byte in the packet),
        /// has this bit set to one for NACK (otherwise negative response error
        /// would be remained unanswered).
        /// </summary>
        public static bool PmPacketIsNACK(this byte[] pck)
        {
            // Anything shorter than a header is never a NACK, even with the top bit set.
            return pck.Length >= PmCommands.HEADER_LEN && (pck[0] & PmCommands.CMD_FAIL) == PmCommands.CMD_FAIL;
        }

        public static CommunicationEnums.e_CommandResult PmNACKErrorCode(this byte[] pck)
        {
            try
            {
                if (pck.Length >= PmCommands.HEADER_LEN + 2)
                {
                    // Any code, even one outside the enum, is cast as it is; a frame too short for
                    // two bytes gives UNKNOWN.
                    return (CommunicationEnums.e_CommandResult)BitConverter.ToUInt16(pck, PmCommands.HEADER_LEN);
                }
            }
            catch { }

            return CommunicationEnums.e_CommandResult.UNKNOWN;
        }


        public static CommunicationEnums.e_CommandResult PmPacketResult(this byte[] pck)
        {
            if(!pck.PmPacketIsNACK())
            {
                return CommunicationEnums.e_CommandResult.OK;
            }
            return pck.PmNACKErrorCode();
        }

        public static CommunicationEnums.e_CommandResult PmPacketResult(this List<byte[]> pcks)
        {
            // The first non-OK part decides the result; an empty list counts as OK.
            foreach (var pck in pcks)
            {
                var res= pck.PmPacketResult();
                if(res != CommunicationEnums.e_CommandResult.OK)
                {
                    return res;
                }
            }

            return CommunicationEnums.e_CommandResult.OK;
        }

        public static Request PmAddProgressCallback(this Request request, Action<(int Current, string Data)> progressCallback)
        {
            request.ProgressCallback = progressCallback;

            return request;
        }

        private static byte[] PmBuildFrame(this byte[] header, UInt16 partNumber, byte[] payload)
        {
            var pck = new byte[0];

            try
            {
                // With no payload, the header is returned as it is, so its length and part number
                // fields stay as they were set before.
                if (payload is { Length: > 0 })
                {
                    Array.Resize(ref pck, header.Length + payload.Length);

                    Array.Copy(header, 0, pck, 0, header.Length);
                    Array.Copy(payload, 0, pck, header.Length, payload.Length);

                    // The length field holds only this part's payload, not the total.
                    pck.SetPartLength((ushort)payload.Length);
                    pck.SetPartNumber(partNumber);

                    return pck.Clona();
                }
                else
                {
                    return header.Clona();
                }
            }
            catch (Exception e)
            {
                PMEXT_E("error building payload", header, e);

                return Array.Empty<byte>();
            }
            finally
            {
                Array.Resize(ref pck, 0);
                pck = null;
            }

        }
        static void PMEXT_I(string message, [System.Runtime.CompilerServices.CallerMemberName] string caller = "PMEXT_I")
        {
            Logger.IS(message, null, null, caller);
        }

        static void PMEXT_W(string message, byte[] raw = null, [System.Runtime.CompilerServices.CallerMemberName] string caller = "PMEXT_W")
        {
            Logger.WS(message, raw, null, caller);
        }

        static void PMEXT_E(string message, byte[] raw = null, Exception ex = null, [System.Runtime.CompilerServices.CallerMemberName] string caller = "PMEXT_E")
        {
            Logger.ES(message, raw, ex, caller);
        }
    }
}
