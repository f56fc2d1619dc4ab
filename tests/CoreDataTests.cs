/*
 * Checks the fixed binary layouts of the K1, K2 and K6 analyzer memory structs and the decoding of
 * their measure values. Byte buffers are marshalled through Utility.FromRawByte and back with
 * ToRawByte, and each buffer must come out unchanged. Patterned buffers give neighbouring bytes
 * different values, so a field read from the wrong offset shows up as a mismatch. CoreDataTests
 * covers the K1 memory image and the 8-byte auxiliary records. CoreDataPendingTests covers the K2
 * and K6 block sizes, the packed m64 value, unit conversions and the fixed-width text fields of
 * the records.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using EllaLio.Core.K1;
using MITEVEX.Utility.Core;
using Xunit;
using EllaLio.Core.Data.Analyzer;
using EllaLio.Core.Data.Utils;
using EllaLio.Core.K2.Data.Analyzer;
using EllaLio.Core.K6.Data.Analyzer;

namespace AASW17.Tests
{
    /// <summary>
    /// K1 memory image and auxiliary measure records.
    /// </summary>
    public class CoreDataTests
    {
        [Fact]
        public void K1MemoryImageHas1080BytesAndRoundTrips()
        {
            // K1Memory starts from a 1080-byte buffer and reads the structs back from the raw image.
            Assert.Equal(1080, Marshal.SizeOf<K1DataStructs.MEMORY>());
            // Each byte is i*7+3 wrapped to 8 bits, e.g. raw[0]=3, raw[1]=10, raw[37]=262-256=6,
            // so a shifted field changes the round-tripped image.
            byte[] raw = new byte[1080];
            for (int i = 0; i < raw.Length; i++)
                raw[i] = (byte)(i * 7 + 3);

            var memory = Utility.FromRawByte<K1DataStructs.MEMORY>(raw);
            // The image holds 3 analysis blocks and 17 auxiliary ones; a wrong array length would
            // move every later field.
            Assert.Equal(3, memory.analysis.Length);
            Assert.Equal(17, memory.analysisAux.Length);
            // Byte equality shows the marshalled layout covers all 1080 bytes with nothing dropped
            // or reordered.
            Assert.Equal(raw, Utility.ToRawByte(memory));

            // TIMEDATE must convert a date and time to the raw form and back unchanged, seconds
            // included, while Altitude survives the raw round trip alongside it.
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
            // The second record starts at byte 8: float at 8 to 11, digits at 12, status at 13,
            // type at 14, byte 15 spare.
            BitConverter.GetBytes(21.5f).CopyTo(buffer, 8);
            buffer[12] = 1;
            buffer[13] = (byte)Status.MEAS_OK;
            buffer[14] = (byte)MeasureType.V_BAT;

            // Index 1 selects the second record; records 0 and 2 stay zero, so reading the wrong
            // one would yield 0 values.
            var rep = new EERep(buffer, 1);

            Assert.Equal(21.5f, rep.Value);
            Assert.Equal(1, rep.DecimalDigits);
            Assert.Equal(Status.MEAS_OK, rep.Status);
            Assert.Equal(MeasureType.V_BAT, rep.Type);
            // ToRawByte gives back just the selected record's 8 bytes, not the whole buffer.
            Assert.Equal(buffer.Skip(8).Take(8).ToArray(), rep.ToRawByte());
        }
    }

    /// <summary>
    /// K2 and K6 layouts, packed measure values, unit conversions and record text fields.
    /// </summary>
    public class CoreDataPendingTests
    {
        /// <summary>
        /// Each byte is (i*13+5) mod 256, e.g. raw[0]=5, raw[20]=265-256=9; since 13 is odd, values
        /// repeat only every 256 bytes.
        /// </summary>
        private static byte[] Pattern(int length)
        {
            byte[] raw = new byte[length];
            for (int i = 0; i < raw.Length; i++)
                raw[i] = (byte)(i * 13 + 5);
            return raw;
        }

        [Fact]
        public void K2AndK6BlocksHaveTheDeclaredSizesAndRoundTrip()
        {
            // Each declared length constant must equal the marshalled size, or code that reads
            // blocks by those constants would cut them at the wrong place.
            Assert.Equal(K2DataStructs.STRUCT_ANALYSIS_LENGTH, Marshal.SizeOf<K2DataStructs.ANALYSIS>());
            Assert.Equal(K2DataStructs.STRUCT_CALCULATION_LENGTH, Marshal.SizeOf<K2DataStructs.CALCULATION>());
            Assert.Equal(K2DataStructs.STRUCT_DATA_OUTPUT_LENGTH, Marshal.SizeOf<K2DataStructs.DATA_OUTPUT>());
            Assert.Equal(K6DataStructs.STRUCT_ANALYSIS_LENGTH, Marshal.SizeOf<K6DataStructs.ANALYSIS>());
            Assert.Equal(K6DataStructs.STRUCT_CALCULATION_LENGTH, Marshal.SizeOf<K6DataStructs.CALCULATION>());
            Assert.Equal(K6DataStructs.STRUCT_DATA_OUTPUT_LENGTH, Marshal.SizeOf<K6DataStructs.DATA_OUTPUT>());
            Assert.Equal(1024, Marshal.SizeOf<K6DataStructs.SAMPLE>());

            byte[] k2 = Pattern(Marshal.SizeOf<K2DataStructs.DATA_OUTPUT>());
            Assert.Equal(k2, Utility.ToRawByte(Utility.FromRawByte<K2DataStructs.DATA_OUTPUT>(k2)));
            byte[] k6 = Pattern(1024);
            // A K6Sample built from 1024 raw bytes must give the same bytes back.
            Assert.Equal(k6, new K6Sample(k6).ToRawByte());
        }

        [Fact]
        public void M64RawDecodesSignedValueExponentFlagsStatusAndType()
        {
            // value -1234 with exponent -2 (0x1E in 5 bits), alarm bit 5, status bits 18-23, type bits 24-31
            uint flags = 0x1Eu | 0x20u | ((uint)MEAS_STATUS_ENUM.MEAS_LIM_SUP << 18) | ((uint)MEAS_TYPE_ENUM.TYPE_CO << 24);
            // 0x1E in the 5-bit exponent is 30, which reads as 30-32 = -2, so the value is -1234 ×
            // 10^-2 = -12.34.
            var m = new m64(new DataStructs.M64RAW(-1234, flags));

            Assert.Equal(-12.34m, m.ToDecimal());
            Assert.True(m.Alarm);
            // Only bit 5 is set among the flag bits, so Diluted6X reads false.
            Assert.False(m.Diluted6X);
            Assert.Equal(MEAS_STATUS_ENUM.MEAS_LIM_SUP, m.Status);
            Assert.Equal(MEAS_TYPE_ENUM.TYPE_CO, m.Type);
            // Re-packing must reproduce the flags bit for bit, exponent, alarm, status and type
            // together.
            Assert.Equal(flags, m.ToM64RAW().flags);

            // a 29-bit value with bit 28 set is negative: 0x1FFFFFFF is -1
            Assert.Equal(-1, new m64(new DataStructs.M64RAW(0x1FFFFFFF, 0)).Value);
        }

        [Fact]
        public void UnitConversionsOfTemperaturePressureAndGas()
        {
            // 1000 × 10^-1 = 100.0 C, and 100 × 9/5 + 32 = 212.0 F.
            var t = new m64(1000, -1, false, MEAS_STATUS_ENUM.MEAS_OK, MEAS_TYPE_ENUM.TYPE_T_TcK, false); // 100.0 C
            Assert.Equal(212.0m, DataStructsFunctions.UnitConv_T(t, UNIT_TEMP_ENUM.UNIT_TEMP_oF).ToDecimal());

            // 10000 × 10^-2 = 100.00 Pa, and 100 Pa / 100 = 1.00 hPa.
            var p = new m64(10000, -2, false, MEAS_STATUS_ENUM.MEAS_OK, MEAS_TYPE_ENUM.TYPE_P_HIGH, false); // 100.00 Pa
            Assert.Equal(1.00m, DataStructsFunctions.UnitConv_P(p, UNIT_PRESS_ENUM.UNIT_hPa).ToDecimal());

            // CO: 100 ppm x 1.24922 = 124.922 mg/m3, shown with the CO resolution for mg/m3
            var co = new m64(100, 0, false, MEAS_STATUS_ENUM.MEAS_OK, MEAS_TYPE_ENUM.TYPE_CO, false);
            var fuel = Fuel.FromEmpty(1);
            m64 mg = DataStructsFunctions.UnitConv_CO(co, fuel, UNIT_GAS_ENUM.UNIT_mg_Nm3, 1m);
            // The resolution table stores an exponent for mg/m3, so its negation is the number of
            // decimals kept; e.g. an entry of -1 would give 124.9.
            Assert.Equal(Math.Round(124.922m, -Conversions.Unit_CO.resolTYPE_CO[(byte)UNIT_GAS_ENUM.UNIT_mg_Nm3], MidpointRounding.AwayFromZero), mg.ToDecimal());

            // an absent reading is left as it is
            var absent = new m64(m64.SetM64RAWStatus(new DataStructs.M64RAW(), MEAS_STATUS_ENUM.MEAS_ABSENT));
            // An absent reading keeps its MEAS_ABSENT status and is not converted into a value.
            Assert.Equal(MEAS_STATUS_ENUM.MEAS_ABSENT, DataStructsFunctions.UnitConv_T(absent, UNIT_TEMP_ENUM.UNIT_TEMP_oF).Status);
        }

        [Fact]
        public void RecordTextFieldsKeepPaddingAndCutOnCharacters()
        {
            byte[] field = new byte[8];
            HexUtils.SetString4Class("Caffè Bar", field, 0xFF);
            // "Caffè " is C, a, f, f (4 bytes) plus è (2) plus a space (1) = 7; adding 'B' would
            // reach 8, so the cut falls before it, not inside 'è'.
            Assert.Equal("Caffè ", HexUtils.GetString4Class(field));      // 7 bytes at most: 'è' takes two
            // The byte left after the text keeps the 0xFF filler passed in.
            Assert.Equal(0xFF, field[7]);

            string[] lines = HexUtils.SplitAddress("Via Roma 1 Milano", out bool ok);
            Assert.True(ok);
            // The three lines from SplitAddress rejoin into the original address.
            Assert.Equal("Via Roma 1 Milano", HexUtils.AddressToMemory(lines[0], lines[1], lines[2]));
        }
    }
}
