/*
 * Abstract base for a stored analysis record that holds the decoded Analysis and Calculation and
 * exposes them as a type, a timestamp and raw-byte pages. FromDB rebuilds a concrete K0, K2 or K6
 * sample from a database row: it decodes two Base64 columns and picks the subclass from the Family
 * column. RecordFamily maps an instance back to that family. To512BytesRaw cuts the bytes from
 * ToRawByte into 512-byte pages padded with 0xFF.
 */
using System;
using System.Data;
using sw.j1grpc;
using EllaLio.Core.Communication;
using EllaLio.Core.K0.Data.Analyzer;
using EllaLio.Core.K2.Data.Analyzer;
using EllaLio.Core.K6.Data.Analyzer;
using EllaLio.Core.Data.Utils;
using EllaLio.Extensions;

namespace EllaLio.Core.Data.Analyzer
{
    public abstract class Sample : MemorySlotSampleLib
    {
        #region Attribute

        /// <summary>
        /// Backs the Analysis property and is read directly by Datetime.
        /// </summary>
        protected Analysis analysis;

        private Calculation calculation;

        #endregion

        #region Abstract Methods

        public abstract void updatePlantMeasures(Sample updated);
        #endregion

        #region Public Methods

        /// <summary>
        /// Returns page 1 or 2 of ToRawByte's bytes as a 512-byte block, with 0xFF wherever no data
        /// lands. Part 1 takes the first 512 bytes at most, and part 2 takes what lies past byte
        /// 512. For a 700-byte record, part 1 copies 512 bytes and part 2 copies 188 bytes into
        /// offsets 0..187, leaving 324 bytes of 0xFF. Any other part number, or a null record,
        /// gives all 0xFF.
        /// </summary>
        public byte[] To512BytesRaw(int part)
        {
            byte[] rawData = new byte[512];
            byte[] raw = this.ToRawByte();
            int length = 0;
            for (int i = 0; i < 512; i++)
            {
                rawData[i] = 0xFF;
            }
            if (part == 1)
            {
                if (raw != null)
                {
                    length = rawData.Length <= raw.Length ? rawData.Length : raw.Length;
                    Array.Copy(raw, 0, rawData, 0, length);
                }
            }
            else if (part == 2)
            {
                if (raw != null)
                {
                    // A record of 512 bytes or fewer gives length 0, so part 2 stays all 0xFF.
                    length = raw.Length >= rawData.Length ? raw.Length - rawData.Length : 0;
                    Array.Copy(raw, rawData.Length, rawData, 0, length);
                }
            }
            Array.Resize(ref raw, 0);
            return rawData;
        }

        /// <summary>
        /// Treats two records as the same database entry when date, time, analysis mode and status
        /// all agree; sample number and calculation are not compared. A null argument gives false.
        /// </summary>
        public bool EqualsDB(Sample compare)
        {
            if (compare == null && this == null) return true;

            if (compare == null && this != null) return false;

            return Date.CompareTo(compare.Date) == 0 && Time.CompareTo(compare.Time) == 0 && Analysis.Mode == compare.Analysis.Mode && this.Analysis.AnalysisStatus == compare.Analysis.AnalysisStatus;
        }

        /// <summary>
        /// A number of 65535 means the averaged record whatever the family. Otherwise the analysis
        /// mode maps the number to a type, and with no analysis or mode the result is Unknown.
        /// </summary>
        public override AnalysisType Type
        {
            get
            {
                if (this.Number == 65535u)
                {
                    return AnalysisType.AVG;
                }
                else if (this.Analysis?.Mode != null)
                {
                    return this.Analysis.Mode.ToJ1AnalysisTypeEnum(this.Number);
                }

                return AnalysisType.Unknown;
            }
        }

        /// <summary>
        /// Builds the timestamp from the analysis date fields, with the stored year added to 2000.
        /// Any failure, such as month 0 or a null analysis, is swallowed and the current time is
        /// returned.
        /// </summary>
        public override DateTime Datetime
        {
            get
            {
                var dateTime = DateTime.Now;
                try
                {
                    dateTime = new DateTime(analysis.Date.yer + 2000, (int)analysis.Date.mth, (int)analysis.Date.day, (int)analysis.Date.hrs, (int)analysis.Date.min, (int)analysis.Date.sec);
                }
                catch
                {
                }
                return dateTime;
            }
        }

        public Analysis Analysis { get => analysis; set => analysis = value; }

        public Calculation Calculation { get => calculation; set => calculation = value; }

        #endregion

        #region Static Methods

        /// <summary>
        /// Rebuilds a sample from a database row. Both Base64 columns are decoded, then the Family
        /// text is parsed by Enum.Parse and selects the subclass whose constructors read the
        /// analysis and calculation bytes. Families other than K0, K2 and K6 return null. Invalid
        /// Base64, or Family text Enum.Parse cannot read, throws.
        /// </summary>
        public static Sample FromDB(DataRow analysisRow)
        {
            byte[] analysisData = Convert.FromBase64String(analysisRow[DBTables.Analysis.RawByte].ToString());
            byte[] calculationData = Convert.FromBase64String(analysisRow[DBTables.Analysis.RawByteCalculation].ToString());
            switch ((e_AnalyzerType)Enum.Parse(typeof(e_AnalyzerType), analysisRow[DBTables.AnalyzerDB.Family].ToString()))
            {
                case e_AnalyzerType.K0:
                    var k0sample = new K0Sample(analysisData);
                    k0sample.Calculation = new K0Calculation(calculationData);
                    return k0sample;
                case e_AnalyzerType.K2:
                    var k2sample = new K2Sample(analysisData);
                    k2sample.Calculation = new K2Calculation(calculationData);
                    return k2sample;
                case e_AnalyzerType.K6:
                    var k6sample = new K6Sample(analysisData);
                    k6sample.Calculation = new K6Calculation(calculationData);
                    return k6sample;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Maps a sample to its family by runtime type, testing K6, then K2, then K0; null or any
        /// other subclass gives UNKNOWN.
        /// </summary>
        public static e_AnalyzerType RecordFamily(Sample sample)
        {
            if (sample is K6Sample) return e_AnalyzerType.K6;
            if (sample is K2Sample) return e_AnalyzerType.K2;
            if (sample is K0Sample) return e_AnalyzerType.K0;
            return e_AnalyzerType.UNKNOWN;
        }

        public static uint GetAVGNumber(e_AnalyzerType family)
        {
            // J1 uses 0 for the AVG, the other families 65535
            return (family == e_AnalyzerType.J1)
                        ? 0
                        : 65535u;
        }

        #endregion
    }
}
