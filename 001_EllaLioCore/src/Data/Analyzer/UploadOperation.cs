/*
 * Describes one write to the analyzer, made of an upload kind, a payload, a function code and two
 * argument bytes, and assembles the byte frame for it. GetWriteCommand lays out a header at
 * CommandConstants indexes and appends the payload after it. The method is virtual, so derived
 * types can change the layout.
 */
using System;

namespace EllaLio.Core.Data.Analyzer
{
    public class UploadOperation
    {
        #region LClasses

        protected static readonly int DATA_LENGTH = 4;

        public Upload Type;

        public byte[] Data;

        public byte WriteFunction;

        private byte arg1;

        private byte arg2;

        private EllaLio.Core.Communication.CommunicationEnums.e_CommandPrivilege? _Privilege;

        #endregion

        #region Constructor

        /// <summary>
        /// Copies rawData, so later changes to the caller's array do not alter the stored payload;
        /// a null rawData leaves Data null. privilege is optional and is written into the frame
        /// only when given.
        /// </summary>
        public UploadOperation(Upload uploadType, byte[] rawData, byte writeFunctionCode, byte arg1, byte arg2, EllaLio.Core.Communication.CommunicationEnums.e_CommandPrivilege? privilege = null)
        {
            Type = uploadType;
            if (rawData != null)
            {
                Data = new byte[rawData.Length];
                Array.Copy(rawData, Data, rawData.Length);
            }
            WriteFunction = writeFunctionCode;
            this.arg1 = arg1;
            this.arg2 = arg2;
            _Privilege = privilege;
        }

        #endregion

        #region Methods

        /// <summary>
        /// The frame is WRITE_HEADER_LENGTH header bytes followed by Data. Header bytes that are
        /// not set, including the privilege byte when no privilege was given, stay 0 from array
        /// creation.
        /// </summary>
        public virtual byte[] GetWriteCommand()
        {
            byte[] write = null;
            write = new byte[Data.Length + EllaLio.Core.Communication.CommandConstants.WRITE_HEADER_LENGTH];
            //Protocol major
            write[0] = 1;
            //Function code of Write command
            write[EllaLio.Core.Communication.CommandConstants.WRITE_FUNCTION_CODE_INDEX] = WriteFunction;
            //VOID
            Array.Copy(EllaLio.Core.Communication.CommandConstants.VOID_HEADER, 0, write, EllaLio.Core.Communication.CommandConstants.VOID_INDEX, EllaLio.Core.Communication.CommandConstants.VOID_HEADER.Length);
            //Protocol minor
            write[EllaLio.Core.Communication.CommandConstants.PROTOCOL_MINOR_INDEX] = EllaLio.Core.Communication.CommandConstants.PROTOCOL_MINOR;
            //Protocol major
            write[EllaLio.Core.Communication.CommandConstants.PROTOCOL_MAJOR_INDEX] = EllaLio.Core.Communication.CommandConstants.PROTOCOL_MAJOR;
            // The length is written as four hex digits, and each pair is parsed back as a hex
            // byte: a length of 0x0012 gives byte0 = 0x12.
            var dataLength = Data.Length.ToString("X4");
            byte byte1 = 0, byte0 = 0;
            try
            {
                byte1 = byte.Parse(string.Concat(dataLength[0], dataLength[1]), System.Globalization.NumberStyles.HexNumber);
                byte0 = byte.Parse(string.Concat(dataLength[2], dataLength[3]), System.Globalization.NumberStyles.HexNumber);
            }
            catch
            {
            }
            // Length is stored low byte first: a 300-byte payload gives "012C", so 0x2C goes to
            // PAYLOAD_LENGTH_INDEX and 0x01 to the byte after it.
            write[EllaLio.Core.Communication.CommandConstants.PAYLOAD_LENGTH_INDEX] = byte0;
            write[EllaLio.Core.Communication.CommandConstants.PAYLOAD_LENGTH_INDEX + 1] = byte1;
            //Argument 1
            write[EllaLio.Core.Communication.CommandConstants.WRITE_ARG1_INDEX] = arg1;
            //Argument 2
            write[EllaLio.Core.Communication.CommandConstants.WRITE_ARG2_INDEX] = arg2;
            if (_Privilege.HasValue)
            {
                write[EllaLio.Core.Communication.CommandConstants.PRIVILEGES_LEVEL_INDEX] = (byte)_Privilege.Value;
            }
            // The payload starts right after the header.
            Array.Copy(Data, 0, write, EllaLio.Core.Communication.CommandConstants.WRITE_HEADER_LENGTH, Data.Length);
            return write;
        }

        #endregion
    }
}
