/*
 * Builds the write command that requests one calculation part: a fixed-size header followed by the
 * operation's data bytes. The constructor fixes the upload type and function code on the base
 * UploadOperation and keeps the record and part numbers. GetWriteCommand then packs these numbers
 * into the header next to the data length.
 */
using EllaLio.Core.Communication;
using System;
using System.Globalization;

namespace EllaLio.Core.Data.Analyzer
{
    public class GetCalculationOperation : UploadOperation
    {
        uint _RecordNum;
        int partNo;
        public GetCalculationOperation(uint recordNum, int partNum, byte[] rawData) :
            base(Upload.GET_CALCULATION, rawData, CommandConstants.GET_CALCULATION_FUNCTION, 0, 0)
        {
            _RecordNum = recordNum;
            partNo = partNum;
        }

        public override byte[] GetWriteCommand()
        {
            byte[] writeCommand = null;

            // The buffer holds the header plus the payload, and the payload starts right after the
            // header.
            writeCommand = new byte [Data.Length + CommandConstants.GET_CALCULATION_HEADER_LENGTH];
            writeCommand [0] = 0x1;
            writeCommand [CommandConstants.WRITE_FUNCTION_CODE_INDEX] = WriteFunction;
            System.Array.Copy(CommandConstants.VOID_HEADER, 0, writeCommand, CommandConstants.VOID_INDEX, CommandConstants.VOID_HEADER.Length);
            writeCommand [CommandConstants.PROTOCOL_MINOR_INDEX] = CommandConstants.PROTOCOL_MINOR;
            writeCommand [CommandConstants.PROTOCOL_MAJOR_INDEX] = CommandConstants.PROTOCOL_MAJOR;

            // The record offset field is always written as zero here.
            writeCommand[CommandConstants.EDIT_RECORD_OFFSET_OFFSET] = 0;
            writeCommand[CommandConstants.EDIT_RECORD_OFFSET_OFFSET+1] = 0;

            // Length, record number and part number are each written as two bytes, low byte first,
            // by formatting the value as hex and parsing its first two and next two digits. For
            // example, a length of 300 gives "012C", so 0x2C is written at the offset and 0x01
            // after it.
            string lenA = Data.Length.ToString("X4");
            byte lenB = 0,lenC = 0;
            // If parsing throws, both bytes stay 0. A value above 0xFFFF formats to more than four
            // digits and only the first four are read, so 0x12345 gives "12" and "34" and is
            // written as 0x34, 0x12.
            try
            {
                lenC = byte.Parse(lenA.AsSpan(0, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
                lenB = byte.Parse(lenA.AsSpan(2, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                // nvm
            }
            writeCommand [CommandConstants.EDIT_RECORD_LENGTH_OFFSET] = lenB;
            writeCommand [CommandConstants.EDIT_RECORD_LENGTH_OFFSET+1] = lenC;

            lenA = _RecordNum.ToString("X4");
            lenC = lenB = 0;
            try
            {
                lenC = byte.Parse(lenA.AsSpan(0, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
                lenB = byte.Parse(lenA.AsSpan(2, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                // nvm
            }
            writeCommand [CommandConstants.EDIT_RECORD_RECORD_OFFSET] = lenB;
            writeCommand [CommandConstants.EDIT_RECORD_RECORD_OFFSET+1] = lenC;

            lenA = partNo.ToString("X4");
            lenC = lenB = 0;
            try
            {
                lenC = byte.Parse(lenA.AsSpan(0, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
                lenB = byte.Parse(lenA.AsSpan(2, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                // nvm
            }
            writeCommand [CommandConstants.EDIT_RECORD_PART_NO_OFFSET] = lenB;
            writeCommand [CommandConstants.EDIT_RECORD_PART_NO_OFFSET+1] = lenC;

            // The payload is copied last, after every header field has been set.
            Array.Copy(Data, 0, writeCommand, CommandConstants.GET_CALCULATION_HEADER_LENGTH, Data.Length);

            return writeCommand;
        }

    }
}
