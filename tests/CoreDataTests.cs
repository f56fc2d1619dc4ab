using System;
using System.Linq;
using System.Runtime.InteropServices;
using EllaLio.Core.K1;
using MITEVEX.Utility.Core;
using Xunit;

namespace AASW17.Tests
{
    public class CoreDataTests
    {
        [Fact]
        public void K1MemoryImageHas1080BytesAndRoundTrips()
        {
            // K1Memory starts from a 1080-byte buffer and reads the structs back from the raw image.
            Assert.Equal(1080, Marshal.SizeOf<K1DataStructs.MEMORY>());
            byte[] raw = new byte[1080];
            for (int i = 0; i < raw.Length; i++)
                raw[i] = (byte)(i * 7 + 3);

            var memory = Utility.FromRawByte<K1DataStructs.MEMORY>(raw);
            Assert.Equal(3, memory.analysis.Length);
            Assert.Equal(17, memory.analysisAux.Length);
            Assert.Equal(raw, Utility.ToRawByte(memory));

            var conditions = new K1DataStructs.CONDITIONS { timeDate = K1DataStructs.TIMEDATE.FromDateTime(new DateTime(2024, 2, 29, 13, 45, 10)) };
            conditions.Altitude = 350;
            var back = Utility.FromRawByte<K1DataStructs.CONDITIONS>(Utility.ToRawByte(conditions));
            Assert.Equal(new DateTime(2024, 2, 29, 13, 45, 10), back.timeDate.ToDateTime());
            Assert.Equal(350, back.Altitude);
        }

        [Fact]
        public void EERepDecodesTheRecordItIsAskedFor()
        {
            // Auxiliary measures come as consecutive 8-byte records: float value, decimal digits,
            // status, measure type, one spare byte.
            byte[] buffer = new byte[3 * 8];
            BitConverter.GetBytes(21.5f).CopyTo(buffer, 8);
            buffer[12] = 1;
            buffer[13] = (byte)Status.MEAS_OK;
            buffer[14] = (byte)MeasureType.V_BAT;

            var rep = new EERep(buffer, 1);

            Assert.Equal(21.5f, rep.Value);
            Assert.Equal(1, rep.DecimalDigits);
            Assert.Equal(Status.MEAS_OK, rep.Status);
            Assert.Equal(MeasureType.V_BAT, rep.Type);
            Assert.Equal(buffer.Skip(8).Take(8).ToArray(), rep.ToRawByte());
        }
    }
}
