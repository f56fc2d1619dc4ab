/*
 * Read-only view of an analyzer's lifetime counters, decoded once from raw bytes into
 * DataStructs.STATISTICS and exposed field by field. Instance has no setter and is assigned only
 * in the constructor; the array properties hand back the struct's own arrays.
 */
using System;

namespace EllaLio.Core.Data.Analyzer
{
    public class Statistics : VComBindable
    {
        #region Attribute

        public DataStructs.STATISTICS Instance { get; }

        #endregion

        /// <summary>
        /// Null or empty data gives default(DataStructs.STATISTICS), as FromRawByte returns for any
        /// type.
        /// </summary>
        public Statistics(byte[] rawData)
        {
            Instance = FromRawByte<DataStructs.STATISTICS>(rawData);
        }

        #region Properties

        public DateTime LastPowerup
        {
            get
            {
                // The DateTime is produced by the struct's own LastPowerup member.
                return Instance.LastPowerup;
            }
        }

        public UInt32 WorkingDays
        {
            get { return Instance.working_days; }
        }

        public UInt32 WorkingSeconds
        {
            get { return Instance.working_secs; }
        }

        public UInt32 ChargeCycle
        {
            get { return Instance.charge_cycles; }
        }

        public UInt32 ChargeSeconds
        {
            get { return Instance.charging_secs; }
        }

        public UInt32[] Analyses
        {
            get { return Instance.analysisNum; }
        }

        public UInt32 Drafts
        {
            get { return Instance.draftNum; }
        }

        public UInt32[] Tightness
        {
            get { return Instance.tightnessNum; }
        }

        public DataStructs.STATISTIC_MEASURE[] Measures
        {
            get { return Instance.measures; }
        }

        public UInt16 H2PeristalticPumpError
        {
            get { return Instance.H2_PeristalticPumpError; }
        }
        public UInt16 H2HotReboot
        {
            get { return Instance.cntHotReboot; }
        }

        public byte Version
        {
            get { return Instance.version; }
        }
        #endregion
    }
}
