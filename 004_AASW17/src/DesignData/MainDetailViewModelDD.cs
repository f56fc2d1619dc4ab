/*
 * Returns fixed status values for the main detail screen: flags, a progress of 33 alongside
 * ProgressUnspecified set to true, two language lookups and banner file names.
 */
using AASW15.Functions;
using MITEVEX.Lang.Core;

namespace AASW17.DesignData
{
    public class MainDetailViewModelDD
    {
        public string AnalysisMode => LanguageManager.Instance[3139];

        public bool IsBootstrapped => true;

        public bool IsBusyOrInvalidSettings => true;


        public bool ProgressUnspecified => true;

        public int Progress { 
            get => 33;
        } 

        public string ProgressMessage => "Bootsrap";

        public string DeviceIcon => "h2";

        /// <summary>
        /// A new AnalysisSettingsViewModelDD is created on every read, so two reads never return
        /// the same instance.
        /// </summary>
        public AnalysisSettingsViewModelDD SettingsVM => new AnalysisSettingsViewModelDD();

        public bool Busy => false;

        public bool IsChanged => false ;

        public string AnalysisStartTitle => LanguageManager.Instance[3118];

        public string ReportBannerFile => $".\\de\\baneerMobiel";

        public string ReportBannerFileNameOnly => "bann.pgn";

        public MainDetailViewModelDD():base()
        {
        }
    }
}
