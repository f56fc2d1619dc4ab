using System;
using System.Collections.Generic;
using MITEVEX.VCom;

namespace EllaLio.Core.Communication
{
    /// <summary>
    /// Reads and writes the header fields of a frame (without CRC), see CommandConstants for the
    /// layout. The PM header has the payload length and part number at the same places.
    /// </summary>
    public static class CommandExtensions
    {
        /// <summary>Header length of the family: 6 bytes on PM, CommandConstants.HEADER_LENGTH otherwise.</summary>
        public static int HeaderLength(CommunicationEnums.e_DeviceFamily family) =>
            family == CommunicationEnums.e_DeviceFamily.PM ? 6 : CommandConstants.HEADER_LENGTH;

        /// <summary>Payload length declared in the header; 0 if the frame is shorter than the field.</summary>
        public static ushort GetDataLength(this byte[] frame, CommunicationEnums.e_DeviceFamily family, e_VComLayer layer)
        {
            if (frame == null || frame.Length < CommandConstants.PAYLOAD_LENGTH_INDEX + 2)
                return 0;
            return BitConverter.ToUInt16(frame, CommandConstants.PAYLOAD_LENGTH_INDEX);
        }

        /// <summary>
        /// Payload length declared in the header, or null when the frame can't hold its header
        /// and that many bytes.
        /// </summary>
        public static ushort? GetPayloadLength(this byte[] frame, CommunicationEnums.e_DeviceFamily family, e_VComLayer layer)
        {
            if (frame == null || frame.Length < HeaderLength(family))
                return null;
            ushort len = frame.GetDataLength(family, layer);
            if (frame.Length < HeaderLength(family) + len)
                return null;
            return len;
        }

        /// <summary>Frames still to come after this one; 0 on the last frame (and on a short frame).</summary>
        public static ushort GetRemainingFrames(this byte[] frame, CommunicationEnums.e_DeviceFamily family, e_VComLayer layer)
        {
            if (frame == null || frame.Length < CommandConstants.REMAINING_FRAMES_INDEX + 2)
                return 0;
            return BitConverter.ToUInt16(frame, CommandConstants.REMAINING_FRAMES_INDEX);
        }

        /// <summary>Part number (frames remaining) of the frame; 0xFFFF if the frame is too short to hold it.</summary>
        public static ushort GetPartNumber(this byte[] frame)
        {
            if (frame == null || frame.Length < CommandConstants.REMAINING_FRAMES_INDEX + 2)
                return 0xFFFF;
            return BitConverter.ToUInt16(frame, CommandConstants.REMAINING_FRAMES_INDEX);
        }

        public static void SetPartNumber(this byte[] frame, ushort partNumber)
        {
            frame[CommandConstants.REMAINING_FRAMES_INDEX] = (byte)(partNumber & 0xFF);
            frame[CommandConstants.REMAINING_FRAMES_INDEX + 1] = (byte)(partNumber >> 8);
        }

        /// <summary>Writes the payload length of this part in the header.</summary>
        public static void SetPartLength(this byte[] frame, ushort length)
        {
            frame[CommandConstants.PAYLOAD_LENGTH_INDEX] = (byte)(length & 0xFF);
            frame[CommandConstants.PAYLOAD_LENGTH_INDEX + 1] = (byte)(length >> 8);
        }

        /// <summary>
        /// The payload after a header of headerLength bytes, as long as the 16-bit length at
        /// lengthIndex says (cut to what the frame holds).
        /// </summary>
        public static byte[] GetPayload(this byte[] frame, int headerLength, int lengthIndex)
        {
            if (frame == null || frame.Length < Math.Max(headerLength, lengthIndex + 2))
                return new byte[0];
            int len = Math.Min(BitConverter.ToUInt16(frame, lengthIndex), frame.Length - headerLength);
            byte[] payload = new byte[len];
            Array.Copy(frame, headerLength, payload, 0, len);
            return payload;
        }

        /// <summary>
        /// The acknowledgement of a received part: its header with no payload, CRC appended and
        /// COBS encoded; ackRaw gets the header alone.
        /// </summary>
        public static byte[] BuildCOBSACK(this byte[] payload, string addon, CommunicationEnums.e_DeviceFamily family, e_VComLayer layer, out byte[] ackRaw)
        {
            ackRaw = new byte[Math.Min(HeaderLength(family), payload.Length)];
            Array.Copy(payload, ackRaw, ackRaw.Length);
            if (ackRaw.Length >= CommandConstants.PAYLOAD_LENGTH_INDEX + 2)
            {
                ackRaw[CommandConstants.PAYLOAD_LENGTH_INDEX] = 0;
                ackRaw[CommandConstants.PAYLOAD_LENGTH_INDEX + 1] = 0;
            }
            List<byte[]> withCrc = CommunicationUtils.AppendCRC(new List<byte[]>() { ackRaw }, addon, family, layer);
            return CommunicationUtils.EncodeCOBS(withCrc[0]);
        }

        /// <summary>
        /// Writes the privilege level in the frame: the two top bits of the flag byte on PM, the
        /// privilege byte of the header otherwise.
        /// </summary>
        public static void SetPrivilege(this byte[] frame, CommunicationEnums.e_CommandPrivilege privilege, CommunicationEnums.e_DeviceFamily family, e_VComLayer layer)
        {
            if (frame == null)
                return;
            if (family == CommunicationEnums.e_DeviceFamily.PM)
            {
                if (frame.Length > 1)
                    frame[1] = (byte)((frame[1] & 0x3F) | (((int)privilege & 0x3) << 6));
            }
            else if (frame.Length > CommandConstants.PRIVILEGES_LEVEL_INDEX)
            {
                frame[CommandConstants.PRIVILEGES_LEVEL_INDEX] = (byte)privilege;
            }
        }
    }
}
