namespace EllaLio.Core.Report
{
    /// <summary>
    /// Text IDs (LanguageManager) of the report's fixed rows and of the report settings choices.
    /// The "24" names are the wording of the J1 reports.
    /// </summary>
    public static class LangTagWords
    {
        public const int SAMPLE_NUMBER = 260;
        public const int ANALYZER_MODEL = 487;
        public const int SERIAL_NUMBER = 123;
        public const int CLIENT_NAME = 262;
        public const int CLIENT_ADDRESS = 268;
        public const int CLIENT_ADDRESS24 = 268;
        public const int CENTRE_ADDRESS24 = 3369;
        public const int DATE_OF_REPORT24 = 261;
        public const int CLIENT_PHONE = 269;
        public const int COMMENTS = 450;
        public const int BURNER = 263;
        public const int BURNER_ADDRESS24 = 3168;
        public const int OPERATOR_NAME24 = 265;
        public const int OPERATOR = 265;
        public const int ALTITUDE = 266;
        public const int RELATIVE_HUM = 267;
        public const int FUEL = 264;
        public const int COMB_PHASE = 217;
        public const int OPMODE_SAMPLE = 273;
        public const int DATE = 261;
        public const int TIME = 272;
        public const int H2_L1_L2 = 615;
        public const int ONE_FILE_FOR_ALL_SAMPLES = 1668;
        public const int ONE_FILE_FOR_EACH_SAMPLE = 1667;
    }
}
