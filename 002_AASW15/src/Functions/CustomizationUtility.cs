using MITEVEX.Lang.Core;

namespace AASW15.Functions
{
   
    public static class CustomizationUtility
    {
      
        /// <summary>
        /// The nortadex flag takes precedence, so archiveAnalysis is ignored whenever nortadex is
        /// true. Each branch returns a fixed LanguageManager entry.
        /// </summary>
        public static string GetArchiveTranslation(bool nortadex, bool archiveAnalysis = false)
        {
            if (nortadex)
            {
                return LanguageManager.Instance[3857];
            }
            else if (archiveAnalysis)
            {
                return LanguageManager.Instance[3119];
            }
            else
            {
                return LanguageManager.Instance[3136];
            }
        }

        /// <summary>
        /// The helpers below each pick one of two LanguageManager entries by the nortadex flag, so
        /// labels follow the active brand.
        /// </summary>
        public static string GetQRScanTranslation(bool nortadex)
        {
            if (nortadex)
            {
                return LanguageManager.Instance[3856];
            }
            else
            {
                return LanguageManager.Instance[3355];
            }
        }

        public static string GetPairAnalyzerTranslation(bool nortadex)
        {
            if (nortadex)
            {
                return LanguageManager.Instance[3855];
            }
            else
            {
                return LanguageManager.Instance[3354];
            }
        }

        public static string GetFindUsTranslation(bool nortadex)
        {
            if (nortadex)
            {
                return LanguageManager.Instance[3858];
            }
            else
            {
                return LanguageManager.Instance[3239];
            }
        }

        public static string GetTutorialTranslation(bool nortadex)
        {
            if (nortadex)
            {
                return LanguageManager.Instance[3859];
            }
            else
            {
                return LanguageManager.Instance[3183];
            }
        }

        /// <summary>
        /// Returns an icon resource name rather than translated text, so it has to match an image
        /// bundled with the app.
        /// </summary>
        public static string GetTutorialIcon(bool nortadex)
        {
            if (nortadex)
            {
                return "icona_help_if";
            }
            else
            {
                return "icona_tutorial";
            }
        }
    }
}
