/*
 * Loads one UI language. The constructor maps an e_Languages value to a resource name, display
 * name, icon and culture, and Init parses that resource's text into an ID-to-string table. The
 * fixed strings from LangConsts.HshCustomTranslations are then added to the same table, so every
 * language answers those IDs identically. Callers read entries through Contains and
 * GetTranslation, which returns a marker text rather than throwing for an unknown ID.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System;
using System.IO;
using MITEVEX.Lang.Core;
using MITEVEX.Lang.Res;


namespace MITEVEX.Lang.Core
{
    /// <summary>
    /// The numbers are not contiguous, and the aliases below reuse them, so for example
    /// e_Languages.Italian reaches the Italiano case in the Language constructor. None, and any
    /// number without a case, falls to its default branch and throws.
    /// </summary>
    public enum e_Languages : int
    {
        None = 0,
        Brasileiro = 1,
        Català = 2,
        Deutsch = 5,
        English = 6,
        Español = 7,
        Français = 8,
        Galego = 9,
        Italiano = 10,
        Nederlands = 11,
        Polski = 13,
        Русский = 15,
        Čeština = 18,
        Hrvatski = 19,
        Slovenskému = 20,
        Magyar = 21,
        el_GR = 22,

        // Names of the same languages used by other callers
        Portoguese = Brasileiro,
        German = Deutsch,
        EN = English,
        en_US = English,
        Spanish = Español,
        French = Français,
        Italian = Italiano,
        Russian = Русский,
    }

    public class Language
    {
        /// <summary>
        /// Maps each translation ID to its text. It is filled once in Init from the resource text
        /// plus the custom strings, and is only read afterwards.
        /// </summary>
        private Dictionary<int, string> _HshTranslations;
        private CultureInfo _Culture;

        #region Public properties
        public e_Languages ID { get; private set; }
        public string Description { get; private set; }
        public string Image { get; private set; }
        public byte[] Flag { get; private set; }

        /// <summary>
        /// Linked culture information
        /// </summary>
        internal CultureInfo Culture { get { return _Culture; } }

        /// <summary>
        /// ISO code complete (ex. "it-IT")
        /// </summary>
        public string ISOCodeComplete { get { return _Culture.Name; } }

        /// <summary>
        /// ISO code short (ex. "it")
        /// </summary>
        public string ISOCodeShort { get { return _Culture.TwoLetterISOLanguageName; } }

        /// <summary>
        /// ISO geographic region (ex. "IT")
        /// </summary>
        public string ISOGeographicRegion { get { return _Culture.Name.Split('-')[1]; } }
        #endregion

        #region Private methods
        private void Init(string rsx, e_Languages id, string name, string icon, string isocode)
        {
            ID = id;
            Description = name;
            // The path is built by string concatenation with backslashes, under
            // LanguageManager.ApplicationPath.
            Image = LanguageManager.ApplicationPath + @"\Images\" + icon;
            _Culture = new CultureInfo(isocode);

            _HshTranslations = new Dictionary<int, string>();

            // The resource is fetched with TranslRes.Culture, not this language's culture, so the
            // language is selected by the resource name alone. Splitting on each newline character
            // and removing empty entries keeps CRLF line endings from producing blank lines.
            String[] hsh = TranslRes.ResourceManager.GetString(rsx, TranslRes.Culture).Split(System.Environment.NewLine.ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
            _HshTranslations.Clear();
            foreach (String s in hsh)
            {
                if (s.Trim().StartsWith("//")) continue;      // Commen line
                // Each entry is an integer ID, one space, then the text. For example, "535 Nome"
                // stores 535 → "Nome" after trimming. Lines with no space or a non-numeric prefix
                // are skipped silently, and a repeated ID makes Add throw.
                int idx = s.IndexOf(' ');
                int id2;
                if (idx >= 0 && int.TryParse(s.Substring(0, idx), out id2))
                {
                    string stringTranslation = s.Substring(idx + 1, s.Length - idx - 1).Trim();
                    _HshTranslations.Add(id2, stringTranslation);
                }
            }

            // The flag resource is named after the icon without its extension, so "ITA.png" looks
            // up "ITA". If no such resource exists, GetObject returns null and Flag stays null.
            Flag = (Byte[])TranslRes.ResourceManager.GetObject(Path.GetFileNameWithoutExtension(icon));

            // Custom string
            foreach (var id3 in LangConsts.HshCustomTranslations.Keys)
                _HshTranslations.Add(id3, LangConsts.HshCustomTranslations[id3]);
        }
        #endregion

        #region Interface
        /// <summary>
        /// Each case passes a resource name, display name, icon file and culture code to Init. A
        /// culture code the runtime does not know makes the CultureInfo constructor in Init throw
        /// CultureNotFoundException.
        /// </summary>
        public Language(e_Languages lang)
        {
            switch (lang)
            {
                case e_Languages.Brasileiro:
                    Init("lang_BRA", e_Languages.Brasileiro, "Português BR", "BRA.png", "pt-BR");
                    break;

                case e_Languages.Català:
                    Init("lang_CAT", e_Languages.Català, "Català", "CAT.png", "ca-ES");
                    break;

                case e_Languages.Deutsch:
                    Init("lang_GER", e_Languages.Deutsch, "Deutsch", "GER.png", "de-DE");
                    break;

                case e_Languages.English:
                    Init("lang_ENG", e_Languages.English, "English", "ENG.png", "en-US");
                    break;

                case e_Languages.Español:
                    Init("lang_ESP", e_Languages.Español, "Español", "ESP.png", "es-ES");
                    break;

                case e_Languages.Français:
                    Init("lang_FRA", e_Languages.Français, "Français", "FRA.png", "fr-FR");
                    break;

                case e_Languages.Galego:
                    Init("lang_GAL", e_Languages.Galego, "Galego", "GAL.png", "gl-ES");
                    break;

                case e_Languages.Italiano:
                    Init("lang_ITA", e_Languages.Italiano, "Italiano", "ITA.png", "it-IT");
                    break;

                case e_Languages.Nederlands:
                    Init("lang_NLD", e_Languages.Nederlands, "Nederlands", "NLD.png", "nl-NL");
                    break;

                case e_Languages.Polski:
                    Init("lang_POL", e_Languages.Polski, "Polski", "POL.png", "pl-PL");
                    break;

                case e_Languages.Русский:
                    Init("lang_RUS", e_Languages.Русский, "Русский", "RUS.png", "ru-RU");
                    break;

                case e_Languages.Čeština:
                    Init("lang_CZE", e_Languages.Čeština, "Čeština", "CZE.png", "cs-CZ");
                    break;

                case e_Languages.Hrvatski:
                    Init("lang_HRV", e_Languages.Hrvatski, "Hrvatski", "HRV.png", "hr-HR");
                    break;

                case e_Languages.Slovenskému:
                    Init("lang_SVN", e_Languages.Slovenskému, "Slovenskému", "SVN.png", "sl-SI");
                    break;

                case e_Languages.Magyar:
                    Init("lang_HUN", e_Languages.Magyar, "Magyar", "HUN.png", "hu-HU");
                    break;

                case e_Languages.el_GR:
                    Init("lang_GRE", e_Languages.el_GR, "Ελληνικά", "GRE.png", "el-GR");
                    break;

                default:
                    throw new NotImplementedException("Missing language " + lang.ToString());
            }
        }

        /// <summary>
        /// Lets callers tell a real entry from the marker text that GetTranslation returns for
        /// unknown IDs.
        /// </summary>
        internal bool Contains(int id)
        {
            return _HshTranslations.ContainsKey(id);
        }

        internal string GetTranslation(int id)
        {
            if (_HshTranslations.ContainsKey(id)) return _HshTranslations[id];
            // An unknown ID yields a visible marker instead of an exception; for example, 9999
            // gives "ID NOT FOUND: 9999".
            return "ID NOT FOUND: " + id.ToString();
        }

        public override string ToString()
        {
            // Returns the native display name, so the Greek entry shows as "Ελληνικά" wherever it
            // is converted to a string.
            return Description;
        }
        #endregion
    }
}
