/*
 * Holds the latest J1 measures in the shared DataOutput shape with no raw block behind them. The
 * averaging range and the data logger sample sit in plain fields. The data logger status figures
 * are whatever the last SetDataLoggerProps call stored, and stay zero or the enum's default until
 * then.
 */
using System;

namespace EllaLio.Core.Data.Analyzer
{
    /// <summary>
    /// The output of a J1 snap. A J1 analyzer sends its measures as protobuf messages, not as a raw
    /// DATA_OUTPUT block, so the data logger state is set from the play status the service reads.
    /// </summary>
    public class J1DataOutput : DataOutput
    {
        private DataStructs.ANALYSIS_AVG_RANGE analysisAvgRange;
        private DataStructs.DATA_LOGGER_SAMPLE dataLoggerSample;
        private e_DataLoggerSimplifiedState dlState;
        private uint dlAcquired, dlToAcquire, dlCountdown, dlPeriod;

        public override Byte Type { get; set; }
        public override Byte Version { get; set; }

        internal override DataStructs.ANALYSIS_AVG_RANGE AnalysisAVGRange { get { return analysisAvgRange; } set { analysisAvgRange = value; } }
        internal override DataStructs.DATA_LOGGER_SAMPLE DataLoggerSample { get { return dataLoggerSample; } set { dataLoggerSample = value; } }

        /// <summary>
        /// Stores the five values read from the play status. The overrides below only return them,
        /// so they keep the old values until the next call.
        /// </summary>
        public void SetDataLoggerProps(e_DataLoggerSimplifiedState state, uint acquired, uint toAcquire, uint countdownSeconds, uint periodSeconds)
        {
            dlState = state;
            dlAcquired = acquired;
            dlToAcquire = toAcquire;
            dlCountdown = countdownSeconds;
            dlPeriod = periodSeconds;
        }

        public override e_DataLoggerSimplifiedState DataLoggerRealWorldStatus { get { return dlState; } }
        public override uint DataLoggerSamplesAcquiredCount { get { return dlAcquired; } }
        public override uint DataLoggerSamplesToAcquireCount { get { return dlToAcquire; } }
        public override uint DataLoggerCountdownSeconds { get { return dlCountdown; } }
        public override uint DataLoggerPeriodSeconds { get { return dlPeriod; } }

        /// <summary>
        /// MemberwiseClone copies each field, so struct fields are duplicated, but any
        /// reference-type field ends up shared by the copy and the original.
        /// </summary>
        public override DataOutput Copy()
        {
            return (DataOutput)MemberwiseClone();
        }

        public override Byte[] ToRawByte()
        {
            throw new NotSupportedException("A J1 output has no raw DATA_OUTPUT block");
        }
    }
}
