/*
 * Abstract base for an analyzer output record. It carries the Analysis, Fuel, Calculation and
 * ReportData objects that callers attach through the public properties. Derived types supply the
 * type and version bytes, the averaging range and the data logger sample, plus copying and raw
 * serialization. The DataLogger* properties re-read the abstract DataLoggerSample on every access
 * and translate its fields into flags, counts and a simplified state.
 */
using EllaLio.Core.Report;
using MITEVEX.Utility.Core;
using System;

namespace EllaLio.Core.Data.Analyzer
{
    public abstract class DataOutput : VComBindable
    {
        protected Analysis analysis;
        protected Fuel fuel;
        protected Calculation calculation;
        protected ReportData _ReportData;


        /// <summary>
        /// Reduced view of the logger state returned by DataLoggerRealWorldStatus.
        /// </summary>
        public enum e_DataLoggerSimplifiedState
        {
            Idle,
            Running,
            WaitingToPause,
            Paused,
        }
        /// <summary>
        /// Type and Version are implemented per derived class, together with ToRawByte.
        /// </summary>
        public abstract Byte Type { get; set; }

        public abstract Byte Version { get; set; }

        public Analysis Analysis { get { return analysis; } set { analysis = value; } }
        public Fuel Fuel { get { return fuel; } set { fuel = value; } }
        public Calculation Calculation { get { return calculation; } set { calculation = value; } }
        internal abstract DataStructs.ANALYSIS_AVG_RANGE AnalysisAVGRange { get; set; }
        internal abstract DataStructs.DATA_LOGGER_SAMPLE DataLoggerSample { get; set; }
        public ReportData PrintReportData { get { return _ReportData; } set { _ReportData = value; } }


        /// <summary>
        /// Both done flags delegate to methods on the current sample.
        /// </summary>
        public virtual Boolean DataLoggerAutoZeroDone { get { return DataLoggerSample.AutozeroDone(); } }
        public virtual Boolean DataLoggerCleanDone { get { return DataLoggerSample.CleanDone(); } }
        /// <summary>
        /// Bit test: true only when the L1_STATUS bit is set in statuses, whatever the other bits
        /// hold. DataLoggerL2 does the same for L2_STATUS.
        /// </summary>
        public virtual Boolean DataLoggerL1 { get { return (DataLoggerSample.statuses & EllaLio.Core.Data.Analyzer.DL_STATUSES_ENUM.L1_STATUS) == EllaLio.Core.Data.Analyzer.DL_STATUSES_ENUM.L1_STATUS; } }
        public virtual Boolean DataLoggerL2 { get { return (DataLoggerSample.statuses & EllaLio.Core.Data.Analyzer.DL_STATUSES_ENUM.L2_STATUS) == EllaLio.Core.Data.Analyzer.DL_STATUSES_ENUM.L2_STATUS; } }
        public virtual e_DataLoggerSimplifiedState DataLoggerRealWorldStatus
        {
            get
            {
                // The status is mapped only while on equals exactly 1. Any other value of on
                // reports Idle, whatever status holds.
                if (DataLoggerSample.on == 1)
                {
                    switch (DataLoggerSample.status)
                    {
                        case EllaLio.Core.Data.Analyzer.DL_STATUS_ENUM.DL_RUN:
                            return e_DataLoggerSimplifiedState.Running;
                        case EllaLio.Core.Data.Analyzer.DL_STATUS_ENUM.DL_WAIT:
                            return e_DataLoggerSimplifiedState.WaitingToPause;
                        case EllaLio.Core.Data.Analyzer.DL_STATUS_ENUM.DL_PAUSE:
                            return e_DataLoggerSimplifiedState.Paused;
                        // A status other than run, wait or pause also reports Idle.
                        default:
                            return e_DataLoggerSimplifiedState.Idle;
                    }
                }
                else
                    return e_DataLoggerSimplifiedState.Idle;
            }
        }
        public virtual uint DataLoggerSamplesAcquiredCount
        {
            get
            {
                return DataLoggerSample.number;
            }
        }
        public virtual uint DataLoggerSamplesToAcquireCount
        {
            get
            {
                return DataLoggerSample.sample;
            }
        }
        /// <summary>
        /// The sample's time and period_s fields are cast to uint here and in
        /// DataLoggerPeriodSeconds.
        /// </summary>
        public virtual uint DataLoggerCountdownSeconds
        {
            get
            {
                return (uint)DataLoggerSample.time;
            }
        }
        public virtual uint DataLoggerPeriodSeconds { get { return (uint)DataLoggerSample.period_s; } }

        /// <summary>
        /// Derived classes return an independent output record and its raw byte form.
        /// </summary>
        public abstract DataOutput Copy();
        public abstract Byte[] ToRawByte();
    }
}
