/*
 * Each member's value is a LanguageManager code, and a caller casts it to int to get the text; all
 * values here are distinct, so ToString or Enum.GetName turns a code back into exactly one member.
 */
namespace EllaLio.Core.J1.V10
{
    /// <summary>
    /// Translation IDs (LanguageManager codes) of the J1 bootstrap, backup and archive messages.
    /// </summary>
    public enum e_TraductionIdentificator
    {
        PAGE_analyser = 3102,
        MSG_reading_wait = 3115,
        MSG_initializing_pump = 1658,
        MSG_checking_your_data_configuration = 43,
        ARCHIVE_BACKUP_scanning = 9133,
        BTSECTION_reading_sensors = 9134,
        MSG_BT_PAIR_notreceivedparisresp = 9135,
        MSG_CONNECTED = 9136,
        MSG_analyzer_awaiting_communication = 9137,
        MSG_backup_failed = 9138,
        MSG_bootstrap_receiving_analysts_list = 9139,
        MSG_bootstrap_waiting_for_responses = 9140,
        MSG_import_version = 9141,
        MSG_managment_single_analysis = 9142
    }
}
