/*
 * Abstract base for an analyzer memory slot: a dated record that holds a list of samples plus
 * client and burner text, which subclasses serialize to raw bytes, copy and check for
 * compatibility. The shared properties here are recomputed on each read from the abstract Datetime
 * and Samples members, so they follow whatever the subclass currently holds. Date and time strings
 * use the culture of the current LanguageManager language.
 */
using CsvHelper;
using sw.j1grpc;
using MITEVEX.Lang;
using MITEVEX.Lang.Core;
using System;
using System.Collections.Generic;
using System.Linq;

namespace EllaLio.Core.Data.Analyzer
{
    public abstract class MemorySlotLib : VComBindable
    {
        // --------------------------------------- SHARED PROPRETIES ---------------------------------------
        public string Date
        {
            // Formatted on every read with the current language's culture name, so a language
            // switch affects the next read.
            get { return DateTimeUtils.ToShortDateString(Datetime, LanguageManager.Instance.Culture.Name); }
        }

        public string Time
        {
            get { return DateTimeUtils.ToLongTimeString(Datetime, LanguageManager.Instance.Culture.Name); }
        }

        public int AnalysesCountWithoutAverage
        {
            get
            {
                List<MemorySlotSampleLib> sampleList = Samples;
                if(sampleList == null)
                    return 0;

                // A null Samples list counts as zero, and average samples are excluded, so three
                // readings plus their average give 3.
                return sampleList.Count(s => !s.IsAverage);
            }
        }

        public string DateAndTime
        {
            get { return Date + " " + Time; }
        }

        public string DateAndTimeOrNull
        {
            get
            {
                // DateTime.MinValue is treated as no date and yields an empty string instead of a
                // formatted minimum date.
                return Datetime == DateTime.MinValue
                       ? string.Empty
                       : DateAndTime;
            }
        }



        public bool IsAdE
        {
            get
            {
                foreach (MemorySlotSampleLib sample in Samples)
                {
                    if (sample.Type == AnalysisType.AdE)
                    {
                        return true;
                    }
                }
                return false;
            }
        }
        // --------------------------------------- /SHARED PROPRETIES ---------------------------------------


        /// <summary>
        /// K2, K6 ...
        /// </summary>
        public abstract uint Number { get; set; }

        /// <summary>
        /// Date and time of the slot record
        /// </summary>
        public abstract DateTime Datetime { get; }

        /// <summary>
        /// Optional, but at the end may be needed  to user the reason is an ordiance
        /// </summary>
        public abstract string Client { get; set; }
        public abstract string ClientAddress { get; }
        public abstract string Burner { get; set; }

        public int Analyses
        {
            // Counts every sample including any average, unlike AnalysesCountWithoutAverage.
            get { return Samples.Count; }
        }

        public abstract List<MemorySlotSampleLib> Samples { get; }
        
        public abstract byte FuelIndex { get; set; }
        
        public abstract byte[] ToRawByte();
        public abstract MemorySlotLib Copy();

        public abstract bool Compatible(e_AnalyzerType family, byte recordVersion, byte plantVersion);

        public abstract MemorySlotSampleLib GetSampleByType(AnalysisType analysisType);

        public abstract bool IsAdEValid(uint sampleNumber);

        protected MemorySlotLib()
        {
        }
    }//class
}//namespace
