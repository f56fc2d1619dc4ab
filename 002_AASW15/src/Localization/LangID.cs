namespace AASW15.Localization
{
    /// <summary>
    /// Translation IDs (LanguageManager codes) of the app's screens, under the names the view models
    /// use. Codes shared with other texts point at the same translation.
    /// </summary>
    public static class LangID
    {
        public const int ACTN_SAVE = 47;
        public const int SN = 123;
        public const int OK = 180;
        public const int FW = 2919;
        public const int ACTN_DISCARD_TITLE = 3142;
        public const int CANCEL = 3143;
        public const int LOGIN_PRIVACY_AGRMNT = 3174;
        public const int GENERIC_ERROR = 3177;
        public const int TUTORIAL_TITLE = 3183;
        public const int ERR_QR_SYS = 3194;
        public const int PAIR_TITLE = 3354;
        public const int ACTN_DISCARD_QR_BODY = 9101;
        public const int MNUPRIV = 9102;
        public const int QR_IMPORT_NOK = 9103;
    }

    /// <summary>
    /// Translation IDs grouped by the screen that shows them.
    /// </summary>
    public static class Memory
    {
        public const int I044_CUSTOMER = 20;
        public const int I030_SAVE = 47;
        public const int I406_SAVED_ = 242;
        public const int I045_CUSTOMER_INFO_CUSTOMER = 2920;
        public const int I119_NO_DONT_SAVE = 9104;
        public const int I143_NEXT_SITE = 9105;
        public const int I827_COMPANY_NAME = 9106;
        public const int T102_ENTER_THE_ANALYSIS_DETAILS = 9107;
        public const int T104_ARE_YOU_SURE_YOU_WANT_TO_DELETE = 9108;
        public const int T134_THE_IS_MODIFIED_DO_YOU_WANT_TO_SAVE_THE_CHANGES = 9109;
    }

    public static class Archive
    {
        public const int T037_SAVE_CHANGES_QUESTION = 3243;
        public const int E053_CANT_SAVE = 3214;
    }

    public static class MainScreen
    {
        public const int T065_SITE = 9110;
    }
}
