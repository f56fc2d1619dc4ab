using System;

namespace EllaLio.Core.K0.Data.Analyzer
{
    /// <summary>
    /// Format tags for the K0 instrument's binary blocks (same values as K6Constants). Each VERSION value is meant to be compared
    /// with the version byte carried inside the matching struct, so raising one here only helps if
    /// the struct layout changes with it.
    /// </summary>
    public class K0Constants
    {
        /// <summary>
        /// Marker byte for the first field of CONFIGURATION_0 and CONFIGURATION_2. The layout
        /// tables above those structs list it in the tag column as 0xAA.
        /// </summary>
        public static readonly Byte PATTERN = 0xAA;

        public static readonly Byte USER_CFG_VERSION = 0x04;
        public static readonly Byte ALARM_VERSION = 0x02;
        public static readonly Byte MAINTENANCE_VERSION = 0x03;
        public static readonly Byte COMB_VERSION = 0x01;
        public static readonly Byte CALIB_VERSION = 0x01;
        public static readonly Byte PLANT_VERSION = 3;
        public static readonly Byte ANALYSIS_VERSION = 5;
        public static readonly Byte CALCULATION_VERSION = 4;
        public static readonly Byte DATA_OUTPUT_VERSION = 6;
        public static readonly Byte RECORD_VERSION = 4;
        public static readonly Byte SAMPLE_VERSION = 4;
    }
}
