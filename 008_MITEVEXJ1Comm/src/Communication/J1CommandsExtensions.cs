using System;
using System.Collections.Generic;
using System.Text;

namespace EllaLio.Core.Communication.J1
{
    /// <summary>
    /// J1 requests over BLE (JBleAnalyzerService): one analyzer frame (see CommandConstants) with
    /// function code J1_RPC_FUNCTION, whose payload is the name of the called gRPC method (one
    /// length byte, then its ASCII) followed by the request message's bytes. The reply echoes the
    /// function code and carries the answer message as payload, split over as many frames as it
    /// needs.
    /// </summary>
    public static class J1CommandsExtensions
    {
        public const byte J1_RPC_FUNCTION = 0x40;

        /// <summary>
        /// The request frame naming the method, with no message yet; a name longer than 255
        /// bytes is refused.
        /// </summary>
        public static byte[] J1BuildHeader(string method)
        {
            byte[] name = Encoding.ASCII.GetBytes(method ?? "");
            if (name.Length > byte.MaxValue)
                throw new ArgumentException($"J1 method name too long: {method}");
            byte[] frame = new byte[CommandConstants.HEADER_LENGTH + 1 + name.Length];
            frame[0] = 1;
            frame[CommandConstants.WRITE_FUNCTION_CODE_INDEX] = J1_RPC_FUNCTION;
            frame[CommandConstants.PROTOCOL_MINOR_INDEX] = CommandConstants.PROTOCOL_MINOR;
            frame[CommandConstants.PROTOCOL_MAJOR_INDEX] = CommandConstants.PROTOCOL_MAJOR;
            frame[CommandConstants.HEADER_LENGTH] = (byte)name.Length;
            Array.Copy(name, 0, frame, CommandConstants.HEADER_LENGTH + 1, name.Length);
            SetPayloadLength(frame);
            return frame;
        }

        /// <summary>
        /// The request frame with the message appended (a null message adds nothing).
        /// </summary>
        public static byte[] J1BuildPayload(byte[] header, byte[] payload)
        {
            payload ??= [];
            byte[] frame = new byte[header.Length + payload.Length];
            Array.Copy(header, frame, header.Length);
            Array.Copy(payload, 0, frame, header.Length, payload.Length);
            SetPayloadLength(frame);
            return frame;
        }

        /// <summary>
        /// The answer message: the payloads of the reply frames joined in order.
        /// </summary>
        public static byte[] J1GetPayload(this List<byte[]> responses)
        {
            List<byte> message = new List<byte>();
            foreach (byte[] frame in responses ?? [])
            {
                if (frame == null || frame.Length < CommandConstants.HEADER_LENGTH)
                    continue;
                int length = Math.Min(frame.GetDataLength(CommunicationEnums.e_DeviceFamily.J1Ble, default), frame.Length - CommandConstants.HEADER_LENGTH);
                message.AddRange(frame.SubArray(CommandConstants.HEADER_LENGTH, length));
            }
            return message.ToArray();
        }

        static void SetPayloadLength(byte[] frame)
        {
            int length = frame.Length - CommandConstants.HEADER_LENGTH;
            if (length > ushort.MaxValue)
                throw new ArgumentException($"J1 request too long: {length} bytes");
            BitConverter.GetBytes((ushort)length).CopyTo(frame, CommandConstants.PAYLOAD_LENGTH_INDEX);
        }
    }
}
