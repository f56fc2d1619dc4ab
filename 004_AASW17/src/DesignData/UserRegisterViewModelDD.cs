/*
 * Design-time registration form data: plain auto-properties for the user fields, fixed values for
 * the login and saving state, and privacy and marketing texts split from language entries.
 */
using MITEVEX.Lang.Core;
using MITEVEX.Utility.Core;

namespace AASW17.DesignData
{
    public class UserRegisterViewModelDD : BaseViewModelDD
    {
        public UserRegisterViewModelDD()
        {
        }

        /// <summary>
        /// Always reads true and discards any assigned value, as RememberMe does.
        /// </summary>
        public bool LoggedIn
        {
            get
            {
                return true;
            }
            set
            {
            }
        }

        /// <summary>
        /// A fixed string, not a language entry.
        /// </summary>
        public string HeaderText { get { return "REGISTER"; } }
        public bool EditMode { get; set; }
        public string UserEmail { get; set; }
        public string UserPassword { get; set; }
        public string UserPasswordAgain { get; set; }
        public string UserCompany { get; set; }
        public string UserVAT { get; set; }
        public string UserPhone { get; set; }
        public bool RememberMe { get { return true; } set { } }

        public bool Saving { get { return false; } }
        /// <summary>
        /// With EditMode at its default of false this reads entry 3151. Setting EditMode to true
        /// switches it to entry 47.
        /// </summary>
        public string SaveButtonText
        {
            get { return EditMode ? LanguageManager.Instance[47, false] : LanguageManager.Instance[3151, false]; }
        }

        //Privacy link
        public string PrivacyTextBefore { get { return Utility.Delinker(LanguageManager.Instance[3156, true], true, false, false, false); } }
        /// <summary>
        /// Together with PrivacyTextBefore and PrivacyTextAfter, this splits entry 3156 with
        /// Delinker into the before, link and after parts, using the first, second and fourth
        /// flags. The Marketing properties do the same with entry 3157.
        /// </summary>
        public string PrivacyTextLink { get { return Utility.Delinker(LanguageManager.Instance[3156, true], false, true, false, false); } }
        public string PrivacyTextAfter { get { return Utility.Delinker(LanguageManager.Instance[3156, true], false, false, false, true); } }

        public string MarketingTextBefore { get { return Utility.Delinker(LanguageManager.Instance[3157, true], true, false, false, false); } }
        public string MarketingTextLink { get { return Utility.Delinker(LanguageManager.Instance[3157, true], false, true, false, false); } }
        public string MarketingTextAfter { get { return Utility.Delinker(LanguageManager.Instance[3157, true], false, false, false, true); } }
        /// <summary>
        /// The consent flags are plain auto-properties and stay false until they are set.
        /// </summary>
        public bool UserPrivacy { get; set; }
        public bool UserCommercial { get; set; }
    }
}
