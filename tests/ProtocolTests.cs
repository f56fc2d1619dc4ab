using System;
using System.Collections.Generic;
using System.Linq;
using EllaLio.Core.Communication;
using MITEVEX.VCom;
using Xunit;

namespace AASW17.Tests
{
    public class ProtocolTests
    {
        private const CommunicationEnums.e_DeviceFamily Analyzer = CommunicationEnums.e_DeviceFamily.Analyzer;

        [Fact]
        public void CobsRoundTripKeepsZerosAndLongRuns()
        {
            byte[] frame = new byte[600];
            for (int i = 0; i < frame.Length; i++)
                frame[i] = (byte)(i % 7 == 0 ? 0 : i);
            byte[] wire = CommunicationUtils.EncodeCOBS(frame);

            Assert.Equal(new byte[] { 0, 0 }, wire.Skip(wire.Length - 2));
            Assert.DoesNotContain((byte)0, wire.Take(wire.Length - 2));
            byte[] buffer = wire.Concat(new byte[] { 5 }).ToArray();
            byte[] enc = CommunicationUtils.RemoveFirstFrame(ref buffer);
            Assert.Equal(frame, CommunicationUtils.DecodeCOBS(enc));
            Assert.Equal(new byte[] { 5 }, buffer);
        }

        [Fact]
        public void CrcCheckRejectsCorruptedFrame()
        {
            byte[] frame = CommandConstants.SYS_INFO;
            byte[] withCrc = CommunicationUtils.AppendCRC(new List<byte[]>() { frame }, "", Analyzer, e_VComLayer.Usb)[0];
            ushort crc = BitConverter.ToUInt16(withCrc, withCrc.Length - 2);

            Assert.True(CommunicationUtils.CheckCRC(frame, "", crc, Analyzer, e_VComLayer.Usb));
            frame[3] ^= 0x10;
            Assert.False(CommunicationUtils.CheckCRC(frame, "", crc, Analyzer, e_VComLayer.Usb));
        }
    }
}
