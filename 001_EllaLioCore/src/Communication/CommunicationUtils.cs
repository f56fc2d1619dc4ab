using System;
using System.Collections.Generic;
using System.Text;
using MITEVEX.VCom;

namespace EllaLio.Core.Communication
{
    /// <summary>
    /// Framing of the analyzer protocol: CRC16, COBS and splitting of the received byte stream.
    /// A frame on the wire is COBS(payload + CRC16 little endian) followed by the end marker 00 00.
    /// </summary>
    public static class CommunicationUtils
    {
        #region CRC
        /// <summary>Key mixed into the CRC of records kept in the analyzer flash.</summary>
        public const string CRC_FLASH_DATA = "FLASHDATA";
        /// <summary>Key mixed into the CRC of the flex sensor identification.</summary>
        public const string FLEX_ID_PSW = "FLEXID";
        /// <summary>Key mixed into the CRC of the flex sensor calibration tables.</summary>
        public const string FLEX_CAL_PSW = "FLEXCAL";

        private const ushort CRC_POLY = 0x1021;
        private const ushort CRC_SEED = 0xFFFF;

        /// <summary>
        /// CRC16 (polynomial 0x1021, seed 0xFFFF) of data from start to its end, followed by the
        /// ASCII bytes of addon when given.
        /// </summary>
        public static ushort CalcCRC(byte[] data, string addon, int start)
        {
            ushort crc = CRC_SEED;
            if (data != null)
                for (int i = start; i < data.Length; i++)
                    crc = CrcStep(crc, data[i]);
            if (!string.IsNullOrEmpty(addon))
                foreach (byte b in Encoding.ASCII.GetBytes(addon))
                    crc = CrcStep(crc, b);
            return crc;
        }

        /// <summary>
        /// Computes the CRC of raw without its last two bytes and writes it there (little endian).
        /// </summary>
        public static ushort CalcCRC(string addon, ref byte[] raw)
        {
            byte[] data = SubArray(raw, 0, raw.Length - 2);
            ushort crc = CalcCRC(data, addon, 0);
            raw[raw.Length - 2] = (byte)(crc & 0xFF);
            raw[raw.Length - 1] = (byte)(crc >> 8);
            return crc;
        }

        private static ushort CrcStep(ushort crc, byte b)
        {
            crc ^= (ushort)(b << 8);
            for (int j = 0; j < 8; j++)
                crc = (crc & 0x8000) != 0 ? (ushort)((crc << 1) ^ CRC_POLY) : (ushort)(crc << 1);
            return crc;
        }

        /// <summary>
        /// A copy of each frame with its CRC16 appended, in machine (little endian) byte order.
        /// </summary>
        public static List<byte[]> AppendCRC(List<byte[]> frames, string addon, CommunicationEnums.e_DeviceFamily family, e_VComLayer layer)
        {
            List<byte[]> ret = new List<byte[]>();
            if (frames == null)
                return ret;
            foreach (byte[] frame in frames)
            {
                byte[] crc = BitConverter.GetBytes(CalcCRC(frame, addon, 0));
                byte[] withCrc = new byte[frame.Length + 2];
                Array.Copy(frame, withCrc, frame.Length);
                withCrc[frame.Length] = crc[0];
                withCrc[frame.Length + 1] = crc[1];
                ret.Add(withCrc);
            }
            return ret;
        }

        public static bool CheckCRC(byte[] payload, string addon, ushort crc, CommunicationEnums.e_DeviceFamily family, e_VComLayer layer)
        {
            return CalcCRC(payload, addon, 0) == crc;
        }
        #endregion

        #region COBS
        /// <summary>Bytes that end a frame on the wire.</summary>
        public static readonly byte[] FRAME_END = new byte[] { 0x00, 0x00 };

        /// <summary>Every family that talks over the VCom stream encodes its frames with COBS.</summary>
        public static bool HasCOBSEncoding(CommunicationEnums.e_DeviceFamily family, e_VComLayer layer) => true;

        /// <summary>
        /// Standard COBS encoding of data, followed by the frame end marker.
        /// </summary>
        public static byte[] EncodeCOBS(byte[] data)
        {
            List<byte> output = new List<byte>(data.Length + data.Length / 254 + 2 + FRAME_END.Length);
            int codeIndex = 0;
            byte code = 1;
            output.Add(0); // placeholder of the first code
            foreach (byte b in data)
            {
                if (b == 0)
                {
                    output[codeIndex] = code;
                    codeIndex = output.Count;
                    output.Add(0);
                    code = 1;
                }
                else
                {
                    output.Add(b);
                    code++;
                    if (code == 0xFF)
                    {
                        output[codeIndex] = code;
                        codeIndex = output.Count;
                        output.Add(0);
                        code = 1;
                    }
                }
            }
            output[codeIndex] = code;
            output.AddRange(FRAME_END);
            return output.ToArray();
        }

        public static List<byte[]> EncodeCOBS(List<byte[]> frames)
        {
            List<byte[]> ret = new List<byte[]>();
            foreach (byte[] frame in frames)
                ret.Add(EncodeCOBS(frame));
            return ret;
        }

        /// <summary>
        /// Standard COBS decoding of one frame without its end marker. A zero inside the frame or a
        /// code pointing past its end means a corrupted frame and throws.
        /// </summary>
        public static byte[] DecodeCOBS(byte[] encoded)
        {
            List<byte> output = new List<byte>(encoded.Length);
            int i = 0;
            while (i < encoded.Length)
            {
                byte code = encoded[i];
                if (code == 0)
                    throw new FormatException($"COBS: zero code at {i}");
                if (i + code > encoded.Length)
                    throw new FormatException($"COBS: code {code} at {i} past the end {encoded.Length}");
                for (int j = 1; j < code; j++)
                {
                    byte b = encoded[i + j];
                    if (b == 0)
                        throw new FormatException($"COBS: zero byte at {i + j}");
                    output.Add(b);
                }
                i += code;
                if (code < 0xFF && i < encoded.Length)
                    output.Add(0);
            }
            return output.ToArray();
        }
        #endregion

        #region Stream
        /// <summary>
        /// Appends the received chunks to the linear buffer.
        /// </summary>
        public static void GetLinearBuffer(ref byte[] buffer, byte[][] chunks)
        {
            int len = buffer?.Length ?? 0;
            foreach (byte[] c in chunks)
                len += c?.Length ?? 0;
            byte[] linear = new byte[len];
            int pos = 0;
            if (buffer != null)
            {
                Array.Copy(buffer, linear, buffer.Length);
                pos = buffer.Length;
            }
            foreach (byte[] c in chunks)
            {
                if (c == null) continue;
                Array.Copy(c, 0, linear, pos, c.Length);
                pos += c.Length;
            }
            buffer = linear;
        }

        /// <summary>
        /// Takes the first whole frame (the bytes before the first zero, zeros in front skipped) out
        /// of the buffer, together with the zeros that end it. Null while no frame end has arrived;
        /// the buffer then keeps its bytes.
        /// </summary>
        public static byte[] RemoveFirstFrame(ref byte[] buffer)
        {
            if (buffer == null)
                return null;
            int start = 0;
            while (start < buffer.Length && buffer[start] == 0)
                start++;
            int end = Array.IndexOf<byte>(buffer, 0, start);
            if (end < 0)
            {
                if (start > 0)
                    buffer = SubArray(buffer, start, buffer.Length - start);
                return null;
            }
            byte[] frame = SubArray(buffer, start, end - start);
            int next = end;
            while (next < buffer.Length && buffer[next] == 0)
                next++;
            buffer = SubArray(buffer, next, buffer.Length - next);
            return frame;
        }
        #endregion

        #region Protocol per family and layer
        /// <summary>
        /// Index of the function code in a frame: the PM header starts with it, the analyzer
        /// header has it after the protocol marker.
        /// </summary>
        public static int ProtocolCommandIdIndex(CommunicationEnums.e_DeviceFamily family, e_VComLayer layer) =>
            family == CommunicationEnums.e_DeviceFamily.PM ? 0 : CommandConstants.WRITE_FUNCTION_CODE_INDEX;

        /// <summary>Whether the family speaks the analyzer command protocol over this layer.</summary>
        public static bool VComProtocol(CommunicationEnums.e_DeviceFamily family, e_VComLayer layer) =>
            family != CommunicationEnums.e_DeviceFamily.PM;

        /// <summary>Only the H2 family can be asked to space its bursts (BATTERY_INFO).</summary>
        public static bool SupportsSlowDownFrameRate(CommunicationEnums.e_DeviceFamily family, e_VComLayer layer) =>
            family == CommunicationEnums.e_DeviceFamily.H2;

        /// <summary>Pause of the decode loop between passes, ms.</summary>
        public static int ProtocolDecodeSleepTime(CommunicationEnums.e_DeviceFamily family, e_VComLayer layer) => 5;

        /// <summary>Pause of the send loop between passes and after each write, ms.</summary>
        public static int ProtocolWriteSleepTime(CommunicationEnums.e_DeviceFamily family, e_VComLayer layer) => 5;
        #endregion

        #region Arrays
        public static T[] SubArray<T>(this T[] data, int index, int length)
        {
            T[] result = new T[length];
            Array.Copy(data, index, result, 0, length);
            return result;
        }

        /// <summary>The float with its bytes in reverse order.</summary>
        public static float Reverse(float value)
        {
            byte[] b = BitConverter.GetBytes(value);
            Array.Reverse(b);
            return BitConverter.ToSingle(b, 0);
        }
        #endregion
    }
}
