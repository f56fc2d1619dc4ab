using MITEVEX.Lang;


namespace ApiService.Utility
{
    public static class GIWXXMRConstants
    {
        public const string CODE = "GIWXXMR";

        /// <summary>
        /// WARNING: be sure these constants MATCH the once of PIs (C - react/redux slices) and C - device/PlugIn confs
        /// </summary>
        public const short TEMP_DEFROST_DEF = 50; // 5 MEANS % or °C * TEMP_VALUE_MULT
        /// <summary>
        /// Temperatures are tenths of a degree, so 160 is 16.0 and 200 is 20.0.
        /// </summary>
        public const short TEMP_HEAT_ECONOMY_DEF = 160;
        public const short TEMP_HEAT_COMFORT_DEF = 200;
        public const short TEMP_COOL_ECONOMY_DEF = 280;
        public const short TEMP_COOL_COMFORT_DEF = 240;

        /// <summary>
        /// 400 caps setpoints at 40.0. The fast step of 10 is one degree, and the slow step of 1 is
        /// a tenth.
        /// </summary>
        public const short TEMP_VALUE_MAX = 400; // is computed in % or '°'
        public const short TEMP_VALUE_FAST_STEP = 10; // to increase % or '°'
        public const short TEMP_VALUE_SLOW_STEP = 1; // to decrease or '°' 

        public const short FAN_SETP_AUTO = 4; // 0, 1, 2, 3 (low to high), 4 ==> AUTOMATIC FAN SPEED

        public const byte TEMP_DEFROST_MODE = 0;

        public const byte TEMP_ECONOMY_MODE = 1;
        public const byte TEMP_MIDDLE_MODE = 2;
        public const byte TEMP_COMFORT_MODE = 3;

        /// <summary>
        /// Boost lengths are minutes, shown with the apostrophe unit, e.g. 30'.
        /// </summary>
        public const ushort TEMP_BOOST_30 = 30;
        public const ushort TEMP_BOOST_60 = 60;
        public const ushort TEMP_BOOST_90 = 90;
        public const char TEMP_BOOST_MINS_UNIT = '\'';
    }
}
