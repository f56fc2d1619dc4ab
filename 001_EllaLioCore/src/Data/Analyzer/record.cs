/*
 * Abstract base for an analyzer plant record of family K0, K2 or K6, adding client and burner
 * contact lines, altitude, air humidity, versions and meter strings to the memory-slot model.
 * Static factories build the matching concrete record from a database row and its measures or from
 * a blank 1024-byte buffer, and static helpers classify analysis types as sample, average or
 * combustion. Instance helpers split the raw record into 512-byte blocks, pick samples by type and
 * report AdE validity by sample number.
 */
using System;
using System.Data;

using EllaLio.Core;
using EllaLio.Core.Data.Utils;
using System.Collections.Generic;
using EllaLio.Core.K2.Data.Analyzer;
using EllaLio.Core.K0.Data.Analyzer;
using EllaLio.Core.K6.Data.Analyzer;
using EllaLio.Core.Data.Analyzer;
using sw.j1grpc;

namespace EllaLio.Core.Data.Analyzer
{
    public abstract class Record : MemorySlotLib
    {
        /// <summary>
        /// K0, K2, K6
        /// </summary>
        public e_AnalyzerType Family { get; }

        public abstract string Operator { get; set; }

        // --------------------------------------- CLIENT ADDRESS ---------------------------------------
        public abstract string ClientAddr1 { get; set; }
        public abstract string ClientAddr2 { get; set; }

        public abstract string ClientAddr3 { get; set; }
        public override string ClientAddress
        {
            // Combines the three client address lines into one string through
            // HexUtils.AddressToMemory.
            get { return HexUtils.AddressToMemory(ClientAddr1, ClientAddr2, ClientAddr3); }
        }

        public abstract string ClientTel { get; set; }
        // --------------------------------------- /CLIENT ADDRESS ---------------------------------------



        // --------------------------------------- BURNER ADDRESS ---------------------------------------
        public abstract string BurnerAddr1 { get; set; }
        public abstract string BurnerAddr2 { get; set; }
        public abstract string BurnerAddr3 { get; set; }

        public abstract string BurnerTel { get; set; }
        // --------------------------------------- /BURNER ADDRESS ---------------------------------------



        public abstract float Altitude { get; set; }
        public float AltitudeGet(byte altitudeMu)
        {
            // Converts the stored altitude into the unit selected by altitudeMu.
            return DataStructsFunctions.UnitConv_Altitude(Altitude, altitudeMu);
        }

        public abstract UInt32 RHAir { get; set; }

        public abstract Byte Version { get; set; }
        public abstract Byte VersionPlant { get; set; }

        public abstract String Meter0 { get; set; }
        public abstract String Meter1 { get; set; }
        public abstract String Meter2 { get; set; }
        public abstract String Meter3 { get; set; }

        /// <summary>
        /// Retrieves samples operated
        /// </summary>
        public override List<MemorySlotSampleLib> Samples { get; }

        public abstract DataStructs.DATE RecordingDate { get; set; }

        public abstract bool EqualsDB(Record rec);

        public Record(e_AnalyzerType family)
        {
            Family = family;
            // Samples starts empty and is get-only, so loaders fill it by adding to this list
            // rather than replacing it.
            Samples = new List<MemorySlotSampleLib>();
        }

        public static Record FromDB(DataRow plantRow, DataTable measures)
        {
            Record record = null;
            // The RawByte column holds the record bytes as Base64; the Family column text is
            // parsed with Enum.Parse to choose the concrete class.
            byte[] raw = Convert.FromBase64String(plantRow["RawByte"].ToString());

            switch (((e_AnalyzerType)Enum.Parse(typeof(e_AnalyzerType), plantRow[DBTables.AnalyzerDB.Family].ToString())))
            {
                case e_AnalyzerType.K0:
                    record = new K0Record(raw);
                    break;
                
                case e_AnalyzerType.K2:
                    record = new K2Record(raw);
                    break;
                
                case e_AnalyzerType.K6:
                    record = new K6Record(raw);
                    break;
            }

            if (measures != null)
            {
                foreach (DataRow measure in measures.Rows)
                {
                    // Only measure rows whose UserData holds a Sample are attached, in table row
                    // order; other rows are skipped.
                    if (measure["UserData"] is Sample)
                        record.Samples.Add(measure["UserData"] as MemorySlotSampleLib);
                }
            }

            return record;
        }

        public static Record FromEmpty(e_AnalyzerType family, UInt16 number = 0)
        {
            switch (family)
            {
                case e_AnalyzerType.K0:
                    // Each family starts from a zeroed 1024-byte buffer stamped with that family's
                    // record and plant version and the given number; any other family returns
                    // null.
                    return new K0Record(new byte[1024]) { Version = K0.Data.Analyzer.K0Constants.RECORD_VERSION, VersionPlant = K0.Data.Analyzer.K0Constants.PLANT_VERSION, Number = number };
                    
                case e_AnalyzerType.K6:
                    return new K6Record(new byte[1024]) { Version = K6.Data.Analyzer.K6Constants.RECORD_VERSION, VersionPlant = K6.Data.Analyzer.K6Constants.PLANT_VERSION, Number = number };
                    
                case e_AnalyzerType.K2:
                    return new K2Record(new byte[1024]) { Version = K2Constants.RECORD_VERSION, VersionPlant = K2Constants.PLANT_VERSION, Number = number };
                
                default:
                    return null;
            }

        }

        public static e_AnalyzerType RecordFamily(Record rec)
        {
            // Checked in the order K6, K2, K0, and the first matching type wins; anything else is
            // UNKNOWN.
            if (rec is K6Record)
                return e_AnalyzerType.K6;
            if (rec is K2Record)
                return e_AnalyzerType.K2;
            if (rec is K0Record)
                return e_AnalyzerType.K0;
            
            return e_AnalyzerType.UNKNOWN;
        }

        public static bool IsAverage(sw.j1grpc.AnalysisType? anType)
        {
            return anType == sw.j1grpc.AnalysisType.Average;
        }
        /// <summary>
        /// Sample or AdE (ambient air)
        /// </summary>
        /// <param name="anType">The type of analysis</param>
        /// <returns></returns>
        public static bool IsSample(sw.j1grpc.AnalysisType? anType)
        {
            // The enum's default (zero) value counts as a sample along with the four listed types;
            // a null type matches none of them.
            return anType == default(sw.j1grpc.AnalysisType)
                || anType == sw.j1grpc.AnalysisType.CombustionCa
                || anType == sw.j1grpc.AnalysisType.Evacuation
                || anType == sw.j1grpc.AnalysisType.AdE
                || anType == sw.j1grpc.AnalysisType.Backhound;
        }

        /// <summary>
        /// Sample + Average
        /// </summary>
        /// <param name="anType">The type of analysis</param>
        /// <returns></returns>
        public static bool IsCombustion(sw.j1grpc.AnalysisType? anType)
        {
            // Null is neither a sample nor an average, so it is not a combustion type.
            return IsSample(anType) || IsAverage(anType);
        }

        public byte[] to512BytesRaw (int part)
        {
            // Builds block 1 or 2 of the raw record, pre-filled with 0xFF so unused bytes read as
            // 0xFF. For a 1024-byte record part 1 takes bytes 0-511 and part 2 bytes 512-1023; a
            // 600-byte record gives part 2 its last 88 bytes followed by 0xFF. Any other part
            // number returns a block of only 0xFF.
            byte[] newRecordBlock512 = new byte[512];
            byte[] recordRaw = ToRawByte();

            int copyLength = 0;


            for (int i = 0; i < 512; i++)
            {
                newRecordBlock512[i] = 0xff;
            }

            //COPY
            if (part == 1)
            {
                //TAKE THE 512 FIRST BYTES
                if (recordRaw != null)
                {
                    copyLength = newRecordBlock512.Length <= recordRaw.Length ? newRecordBlock512.Length : recordRaw.Length;
                    Array.Copy(recordRaw, 0, newRecordBlock512, 0, copyLength);
                }
            }
            else if (part == 2)
            {
                if (recordRaw != null)
                {
                    // Records of 512 bytes or fewer copy nothing into part 2.
                    copyLength = recordRaw.Length >= newRecordBlock512.Length ? recordRaw.Length - newRecordBlock512.Length : 0;

                    Array.Copy(recordRaw, /*srcindex*/ newRecordBlock512.Length, newRecordBlock512, /*dstindex*/ 0, copyLength);
                }
            }

            Array.Resize(ref recordRaw, 0);
            return newRecordBlock512;
        }

        public override EllaLio.Core.Data.Analyzer.MemorySlotSampleLib GetSampleByType(AnalysisType analysisType)
        {
            Sample foundSample = null;

            // The average is found by analysis number 0xffff, not by sample type.
            if (Record.IsAverage(analysisType))
            {
                foreach (Sample sample in Samples)
                {
                    if (sample.Analysis.Number == 0xffff)
                    {
                        foundSample = sample;
                        break;
                    }
                }
            }
            else
            {
                // Any non-average request returns the last sample before the first average one,
                // whatever type was asked for: with samples S1, S2, Avg it returns S2, and with no
                // samples it returns null.
                foreach (Sample sample in Samples)
                {
                    if (sample.IsAverage)
                        break;

                    foundSample = sample;
                }
            }

            return foundSample;
        }

        public override bool IsAdEValid(uint sampleNumber)
        {
            foreach (Sample sample in Samples)
            {
                // The first sample with this number decides; no match gives false.
                if (sample.Number == sampleNumber)
                    return sample.Analysis.IsAdEValid;
            }
            return false;
        }

        public override string ToString()
        {
            // The analysis count excludes the average, e.g. Record#5|Analysis#3|<date time>
            // (client).
            return "Record#" + Number.ToString() + "|Analysis#" + AnalysesCountWithoutAverage.ToString() + "|" + Datetime.ToString() + " (" + Client + ")";
        }
    }//class
}//namespace
