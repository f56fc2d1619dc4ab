/*
 * Design-time privacy text made by splitting language entry 3174 into four parts for display.
 */
using MITEVEX.Lang.Core;
using MITEVEX.Utility.Core;

namespace AASW17.DesignData
{
    public class PrivacyViewModelDD : BaseViewModelDD
    {
        /// <summary>
        /// Each property passes the same entry to Utility.Delinker with exactly one of the four
        /// flags set, which selects the part before, the link, the url or the part after.
        /// </summary>
        public string TextBefore { get { return Utility.Delinker(LanguageManager.Instance[3174, true], true, false, false, false); } }
        public string TextLink { get { return Utility.Delinker(LanguageManager.Instance[3174, true], false, true, false, false); } }
        public string TextUrl { get { return Utility.Delinker(LanguageManager.Instance[3174, true], false, false, true, false); } }
        public string TextAfter { get { return Utility.Delinker(LanguageManager.Instance[3174, true], false, false, false, true); } }
    }
}
