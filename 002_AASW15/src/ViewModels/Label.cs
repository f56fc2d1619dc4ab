namespace AASW15.ViewModels
{
    /// <summary>
    /// Translation IDs (LanguageManager codes) of the backup list screen, under the names
    /// BackupListViewModel uses. Codes shared with other texts point at the same translation.
    /// </summary>
    public static class Label
    {
        public const int ERROR = 702;
        public const int TOOLS_BACKUPS = 6263;
        public const int BACKUP_LIST_PROBLEM = 9301;
        public const int YOU_HAVE_TO_SELECT_SOMETHING = 9302;
        public const int COFIRM_RESTORE_WITH_ANALISES = 9303;
        public const int BACKUP_NOT_LOADED = 9304;
    }
}
