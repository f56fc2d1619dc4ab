/*
 * Turns update-policy, role and severity enum values into display text. Most cases fetch a
 * localized string from LanguageManager.Instance by a fixed numeric text id. Values without a case
 * return an empty string rather than throwing.
 */
using ApiService.Utility;
using MITEVEX.Lang.Core;

namespace ApiService.Extensions
{
    public static class ApiDataTypesTranslationExtensions
    {
        /// <summary>
        /// Only Mandatory and Recommended have text; any other policy gives an empty string.
        /// </summary>
        public static string ToTranslatedString(this e_UpdatePolicy pol)
        {
            switch (pol)
            {
                case e_UpdatePolicy.Mandatory:
                    return LanguageManager.Instance[6256, false];
                case e_UpdatePolicy.Recommended:
                    return LanguageManager.Instance[6257, false];
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Root, Admin and Newsletter bypass the language lookup, so they read the same in every
        /// language.
        /// </summary>
        public static string ToTranslatedString(this e_Role rol)
        {
            switch (rol)
            {
                case e_Role.Customer:
                    return LanguageManager.Instance[2920, false];
                case e_Role.Maintenance:
                    return LanguageManager.Instance[6360, false];
                case e_Role.ServiceCenter:
                    return LanguageManager.Instance[6258, false];
                case e_Role.Root:
                    return "Root";
                case e_Role.Admin:
                    return "Admin";
                case e_Role.Newsletter:
                    return "Newsletter";
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// A severity outside the four listed ones, such as an undefined number cast to e_Severity,
        /// falls to default and shows as blank text.
        /// </summary>
        public static string ToTranslatedString(this e_Severity sev)
        {
            switch (sev)
            {
                case e_Severity.Feature:
                    return LanguageManager.Instance[6259, false];
                case e_Severity.Bugfix:
                    return LanguageManager.Instance[6260, false];
                case e_Severity.Improvement:
                    return LanguageManager.Instance[6261, false];
                case e_Severity.Recall:
                    return LanguageManager.Instance[6262, false];
                default:
                    return string.Empty;
            }
        }
    }
}
