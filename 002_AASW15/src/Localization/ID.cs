/*
 * Holds int constants that name LanguageManager codes, so callers look up a message by name
 * instead of by number; several codes repeat values found in the app's other tables.
 */
namespace EllaLio.Resources
{
    /// <summary>
    /// Translation IDs (LanguageManager codes) of the session and print messages.
    /// </summary>
    public static class ID
    {
        /// <summary>
        /// 702 is also Trads.ERROR and TranslatorEnum.T_Error, so all three show one text.
        /// </summary>
        public const int ERROR = 702;
        public const int PRINTING_START = 3130;
        public const int PRINTING_ERROR_GENERIC = 3165;
        /// <summary>
        /// 3177 is also LangID.GENERIC_ERROR and e_Request's bootstrap error value.
        /// </summary>
        public const int GENERIC = 3177;
        public const int AUTOZERO_REQUESTED = 203;
        public const int AUTOMATICALLY_STOPPED = 3287;
        public const int ERROR_UPLOAD = 2917;
        public const int QRCODE = 3355;
        /// <summary>
        /// 1132 is the code BindRecordReportData reads for the label of the average sample column.
        /// </summary>
        public const int STAMPA_AVGDAMEMORIA = 1132;
        public const int CANT_READ = 9143;
        public const int ANALYSERCONNECTED = 9144;
        public const int ENABLED = 9145;
        public const int ERROR_DELETE_ALL_RESULTS = 9146;
        public const int EXPORTED_CSV_OK = 9147;
        public const int GIA_IN_STAMPA = 9148;
        public const int IMPOSSIBILE_STAMPARE = 9149;
        public const int JDE3000_NOT_CONNECTED = 9150;
        public const int JM2_START = 9151;
        public const int NOT_SUPPORTED = 9152;
        public const int NO_K1WSP = 9153;
    }
}
