using MITEVEX.Lang.Core;

namespace AASW15
{
    /// <summary>
    /// Labels of the measures and sensors screens (LanguageManager codes).
    /// </summary>
    public static class LAB
    {
        public const int SAVE = 47;
        public const int SETTINGS = 3147;
        public const int THERE_ARE_UNSAVED_CHANGES_DO_YOU_WANT_TO_SAVE = 3243;
        public const int ERRORS = 3302;
        public const int CLOSE = 9111;
        public const int FUNCTIONS_AND_CALIBRATIONS = 9112;
    }

    /// <summary>
    /// Communication failure texts (LanguageManager codes).
    /// </summary>
    public static class FEC
    {
        public const int CentralWeighingCommunicationFailure = 61;
    }

    public enum Trads
    {
        ERROR = 702,
        WARNING = 2900,
        UPDATE_FAILED = 3339,
        ADVANCED_SETTINGS = 9113,
        ANASRV_CONFIRM_STARTUP_CALIBRTION_CHANGE = 9114,
        REBOOT = 9115
    }

    public enum TranslatorEnum
    {
        T_K2PARAMS_CONFIGURATION_TITLE = 3291,
        T_Error = 702,
        T_PREFERENCES_TITLE = 3147,
        T_PREFERENCE_SAVE_SETTINGS = 3243,
        AC_YES = 3226,
        AC_NO = 9116,
        AC_CONFIRM = 9117
    }

    public enum TypeTransEnum
    {
        STR_INFO_20 = 120,
        STR_BUT_OK = 180,
        CELL_FUEL = 264,
        STR_OPERATOR = 273,
        STR_TIT_WARNING_1 = 2900,
        STR_ANALYZER_DATALOGGER_SEGUIMIENTO = 9118
    }

    /// <summary>
    /// Labels of the CSV mapping fields. Instance is the program's language manager.
    /// </summary>
    public static class AppRes
    {
        public static LanguageManager Instance => LanguageManager.Instance;

        public enum ID
        {
            THS_ThsDate = 261
        }
    }

    /// <summary>
    /// Translation IDs (LanguageManager codes) of the J1 bootstrap errors.
    /// </summary>
    public enum e_MessageBoxLabel
    {
        SemiAutoIncompatibleFw = 3244,
        AnalyzerTurnedOff = 3230
    }

    public enum e_Request
    {
        EnumP2pInternalServerError_BootstrapError = 3177
    }

    /// <summary>
    /// Result of a connection attempt (LibCommunicationManager.Connect): 0 is success.
    /// </summary>
    public enum e_Error
    {
        nlc_err_ok = 0
    }
}
