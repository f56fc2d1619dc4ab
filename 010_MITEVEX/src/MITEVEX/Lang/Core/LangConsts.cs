/*
 * Holds shared placeholder texts, fixed contact values and a table of fixed strings keyed by
 * translation ID, plus helpers that choose between texts by dealer or region. Most helpers either
 * return a literal or look up an ID through LanguageManager.Instance, so their result follows
 * whatever language that manager currently holds. HshCustomTranslations is read in two places:
 * here, as the fallback of CompanyAddress, and by Language.Init, which copies every entry into
 * each language's table.
 */
using System.Collections.Generic;
using MITEVEX.Lang;

namespace MITEVEX.Lang.Core
{
    public class LangConsts
    {
        public static readonly string DEFAULT_VALUE = "---";
        public static readonly string DEFAULT_VALUE_SMALL = "--";
        public static readonly string NA_VALUE = "N/A";
        /// <summary>
        /// These are expression-bodied, so each read asks LanguageManager again and reflects the
        /// language active at that moment; the Mobile variants read the same IDs as the plain ones.
        /// </summary>
        public static string Name => LanguageManager.Instance[535];
        public static string NameMobile => LanguageManager.Instance[535];
        public static string Surname => LanguageManager.Instance[3133];
        public static string SurnameMobile => LanguageManager.Instance[3133];

        // regex
        public const string EMAIL_REGEX = @"^([\w\.\-]+)@([\w\-]+)((\.(\w){2,63})+)$";


        public const string URL_PRIVACY_GDPR = "https://vendor.example/gdpr-app";
        public const string URL_PRIVACY_POLICY = "https://vendor.example/privacy-app-smart";

        public const string EMAIL_PRIVACY = "privacy@vendor.example";
        public const string EMAIL_CUSTOMER_CARE = "customer.care@vendor.example";
        public const string EMAIL_FEEDBACK_NO_REPLY = "feedback-no-reply@vendor.example";

        /// <summary>
        /// Keys here must not appear in any language's resource text, because Language.Init adds
        /// them with Dictionary.Add, which throws on a duplicate ID and so breaks construction of
        /// that language.
        /// </summary>
        public static readonly Dictionary<int, string> HshCustomTranslations = new Dictionary<int, string>
        {
            {1, "SmartFlue"},
            {4, "SmartFlue"},
            {3000, "Example Company S.p.A."},
            {3001, "Via Esempio, 1"},
            {3002, "00000 Example City - ITALY"},
            {3003, "Tel: +39.(0).000.000000 - Fax: +39.(0).000.000001"},
            {3004, "www.vendor.example"},
            {3005, "Easy2Swap"},
            {3006, "Easy2Print"},
            {3007, "Galrelia Smart Analysis"},
            {3008, "Gas Area Manager"},
            {3009, "Be Safe MG Manager"},
            {303000, "Group"},
        };

        public enum e_FileExtKind
        {
            Images,
        }

        /// <summary>
        /// Returns a dealer-specific replacement for IDs 3000 to 3004 and otherwise the fixed text
        /// from HshCustomTranslations. A null dealerEnum compares unequal to every byte, so it
        /// always reaches the table; for example, index 3002 with null yields the table entry for
        /// 3002. An index missing from the table throws KeyNotFoundException.
        /// </summary>
        public static string CompanyAddress(int index, byte? dealerEnum)
        {
            switch (index)
            {
                case 3000:
                    // The first two dealer values share one set of replacements, and the third has
                    // its own; any other dealer breaks out of the switch to the table lookup.
                    if (dealerEnum == (byte)McDealerEnum.Quaviren || dealerEnum == (byte)Dealer.GalreliaAmericas)
                        return "Example Subsidiary Inc";
                    if (dealerEnum == (byte)Dealer.SynefenChina)
                        return "Example Distributor Co., LTD (regional)";
                    break;
                case 3001:
                    if (dealerEnum == (byte)McDealerEnum.Quaviren || dealerEnum == (byte)Dealer.GalreliaAmericas)
                        return "1 Example Street - Suite 100";
                    if (dealerEnum == (byte)Dealer.SynefenChina)
                        return "(示例科技有限公司)";
                    break;
                case 3002:
                    if (dealerEnum == (byte)McDealerEnum.Quaviren || dealerEnum == (byte)Dealer.GalreliaAmericas)
                        return "Exampletown, PA 00000";
                    if (dealerEnum == (byte)Dealer.SynefenChina)
                        return "Phone number: 000 000 0000";
                    break;
                case 3003:
                    if (dealerEnum == (byte)McDealerEnum.Quaviren || dealerEnum == (byte)Dealer.GalreliaAmericas)
                        return "Tel: (000) 000-0000";
                    if (dealerEnum == (byte)Dealer.SynefenChina)
                        return "info@distributor.example";
                    break;
                case 3004:
                    if (dealerEnum == (byte)McDealerEnum.Quaviren || dealerEnum == (byte)Dealer.GalreliaAmericas)
                        return "service@subsidiary.example";
                    if (dealerEnum == (byte)Dealer.SynefenChina)
                        return "http://www.distributor.example";
                    break;
            }

            return HshCustomTranslations[index];
        }

        /// <summary>
        /// Picks between two translation IDs. The same two dealer values as in CompanyAddress get
        /// 3337, and everything else, null included, gets 263.
        /// </summary>
        public static string Burner(byte? dealerEnum)
        {
            if (dealerEnum == (byte)McDealerEnum.Quaviren || dealerEnum == (byte)Dealer.GalreliaAmericas)
                return LanguageManager.Instance[3337];

            return LanguageManager.Instance[263];
        }

        public static string BurnerAddress(byte? dealerEnum)
        {
            if (dealerEnum == (byte)McDealerEnum.Quaviren || dealerEnum == (byte)Dealer.GalreliaAmericas)
                return LanguageManager.Instance[3369];

            return LanguageManager.Instance[3168];
        }

        /// <summary>
        /// When americas is true, a fixed English word is returned without translation; otherwise
        /// the current language's text for ID 3141 is returned.
        /// </summary>
        public static string ManualSnapshot(bool americas)
        {
            if (americas)
                return "Snapshot";
            return LanguageManager.Instance[3141];
        }

        public static string ManualSnapshotShort(bool americas)
        {
            if (americas)
                return "SNAPSHOT";
            return LanguageManager.Instance[1600];
        }

        /// <summary>
        /// Returns a translation ID paired with the accepted extensions, building a new list on
        /// every call so callers may change it. Only Images has extensions; any other value, such
        /// as an undefined cast, gets 239 and an empty list.
        /// </summary>
        public static (int, List<string>) GetFileType(e_FileExtKind extType)
        {
            if (extType == e_FileExtKind.Images) return (6504, new List<string>() { ".jpg", ".jpeg", ".png", ".bmp", ".gif" });

            return (239, new List<string>());
        }
    }
}
