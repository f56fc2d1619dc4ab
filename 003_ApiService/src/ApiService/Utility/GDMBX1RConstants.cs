using MITEVEX.Lang;


namespace ApiService.Utility
{
    public static class GDMBX1RConstants
    {
        /// <summary>
        /// A reading equal to MISSING_SENSOR_VALUE (30583, 0x7777) means no sensor, not a
        /// measurement.
        /// </summary>
        public const string CODE = "GDMBX1R";

        // missing sensor sensor "Err" number representing
        public const short MISSING_SENSOR_VALUE = 30583;
    }
}
