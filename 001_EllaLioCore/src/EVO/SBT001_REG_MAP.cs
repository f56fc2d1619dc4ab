/*
 * Defines the SBT001 probe codes and the fixed 8-byte SBT001_MEASURES record that packs several of
 * them. The codes cover branch, status bits, error bits, write-config mode and recording period.
 * The record's fields use the status, error and period enums directly, so stored bytes take the
 * values these enums assign.
 */
using System;
using System.Runtime.InteropServices;

namespace EllaLio.Core.EVO
{
    public enum e_SBT001Branch : byte
    {
        None = 0,
        /// <summary>
        /// Here Hot is 1 and Cold is 2, while in e_ProbeStatus e_ColdBranch is 2 and e_HotBranch is
        /// 4, so neither enum can be cast to the other.
        /// </summary>
        Hot,
        Cold,
        Count
    }


    [Flags]
    public enum e_ProbeStatus : byte
    {
        e_Recording = 1 << 0,
        e_ColdBranch = 1 << 1,
        e_HotBranch = 1 << 2
    }

    //Errors
    [Flags]
    public enum e_BeaconMeasErrors : byte
    {
        pLowError = 1 << 0,
        pHighError = 1 << 1,
        tAmbError = 1 << 2,
        tLowError = 1 << 3,
        tHighError = 1 << 4,
        vacuumError = 1 << 5,
        tEvaError = 1 << 6
    }

    [Flags]
    public enum e_SBT001MeasErrors : byte
    {
        tCalError = 1 << 0,
        tOutOfRangeError = 1 << 1
    }
    public enum e_POVGWriteConfigMode
    {
        Debug,
        Production,
        BatteryTest
    }

    public enum e_RecPeriod : byte
    {
        TIMING_DURATION_NEVER = 0,
        TIMING_DURATION_1_SECOND,
        TIMING_DURATION_5_SECONDS,
        TIMING_DURATION_10_SECONDS,
        TIMING_DURATION_15_SECONDS,
        TIMING_DURATION_30_SECONDS,
        TIMING_DURATION_1_MINUTE,
        TIMING_DURATION_2_MINUTES,
        TIMING_DURATION_3_MINUTES,
        TIMING_DURATION_5_MINUTES,
        TIMING_DURATION_10_MINUTES,
        TIMING_DURATION_15_MINUTES,
        TIMING_DURATION_20_MINUTES,
        TIMING_DURATION_30_MINUTES,
        TIMING_DURATION_45_MINUTES,
        TIMING_DURATION_1_HOUR,
        TIMING_DURATION_2_HOURS,
        TIMING_DURATION_4_HOURS,
        TIMING_DURATION_6_HOURS,
        TIMING_DURATION_8_HOURS,
        TIMING_DURATION_12_HOURS,
        TIMING_DURATION_24_HOURS,
        TIMING_DURATION_48_HOURS,
        TIMING_DURATION_COUNT
    }

    /// <summary>
    /// Pack = 1 removes padding, so the fields lie at offsets 0 (version), 1–2 (t), then 3, 4, 5, 6
    /// and 7, filling exactly the declared 8 bytes; t is unaligned at offset 1.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, Size = 8)]
    public struct SBT001_MEASURES
    {
        public byte version;
        public Int16 t;
        public byte batteryPct;
        public e_ProbeStatus state;
        public e_SBT001MeasErrors measErrors;
        public byte storageBusyPct;
        public e_RecPeriod autoShutOff;
    }
}
