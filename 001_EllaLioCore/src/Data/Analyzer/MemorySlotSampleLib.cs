using System;
using Google.Protobuf.Collections;
using sw.j1grpc;
using MITEVEX.Lang;
using MITEVEX.Lang.Core;

namespace EllaLio.Core.Data.Analyzer
{
    /// <summary>
    /// Base for one sample in a stored record; AdE results are ranked by the CO thresholds below.
    /// </summary>
    public abstract class MemorySlotSampleLib : VComBindable
    {
        //Thresh of notification of anomalies for AdE
        public static readonly int ADE_MEASURE_CO_ANOMALIE_L = 10; // ppm
        public static readonly int ADE_MEASURE_CO_ANOMALIE_H = 50; // ppm

        // --------------------------------------- SHARED PROPRETIES ---------------------------------------
        public string Date
        {
            get { return DateTimeUtils.ToShortDateString(Datetime, LanguageManager.Instance.Culture.Name); }
        }

        public string Time
        {
            get { return DateTimeUtils.ToLongTimeString(Datetime, LanguageManager.Instance.Culture.Name); }
        }

        /// <summary>
        /// Notes that the user decides to add to the analysis
        /// </summary>
        public string Notes { get; internal set; }

        
        // --------------------------------------- /SHARED PROPRETIES ---------------------------------------

        public virtual bool GetMeasureAlarm(byte reportListEnumValue)
        {
            // Derived sample types that support per-measure alarms must override this.
            throw new NotSupportedException();
        }

        /// <summary>
        /// Real time determined by the GPS device
        /// </summary>
        public abstract DateTime Datetime { get; }

        public bool IsAverage
        {
            get { return Record.IsAverage(Type); }
        }

        public abstract byte[] ToRawByte();

        /// <summary>
        /// For K0, K2, K6 1
        /// </summary>
        public abstract uint Number { get; set; }

        public abstract byte Version { get; }

        public abstract MemorySlotSampleLib Copy();

        public abstract AnalysisType Type { get; }

        /// <summary>
        /// Maps an AdE result to a translation key. A missing input or bad status gives "1320". CO
        /// up to 10 ppm gives "1340", above 10 and below 50 gives "1341", 50 or more gives "1342".
        /// </summary>
        public string GetAdEResultID (float? coMaxPpm, bool? statusOk)
        {
            string anomalyCodeMessage = "1320";//Untreatable: no signal

            try
            {
                if ((coMaxPpm.HasValue) && (statusOk.HasValue) )
                {
                    float _coMaxPpm = coMaxPpm.GetValueOrDefault();
                    bool _statusOk = statusOk.GetValueOrDefault();

                    if (_statusOk == false)
                    {
                        anomalyCodeMessage = "1320"; //Untreatable: no signal
                    }
                    else
                    {
                        if (_coMaxPpm <= ADE_MEASURE_CO_ANOMALIE_L)
                        {
                            anomalyCodeMessage = "1340";//Value less than low threshold
                        }
                        else if ((_coMaxPpm > ADE_MEASURE_CO_ANOMALIE_L) && (_coMaxPpm < ADE_MEASURE_CO_ANOMALIE_H))
                        {
                            anomalyCodeMessage = "1341";//Anomalous value greater than low intermediate threshold
                        }
                        else if (_coMaxPpm >= ADE_MEASURE_CO_ANOMALIE_H)
                        {
                            anomalyCodeMessage = "1342";//Value greater than high threshold
                        }

                    }//else statusOk
                }//if coMaxPpm.HasValue)
            }
            catch
            {
                // Any exception falls back to the generic error text key "1000".
                anomalyCodeMessage = "1000";
            }

            return anomalyCodeMessage;
        }
    }//class
}//namespace
