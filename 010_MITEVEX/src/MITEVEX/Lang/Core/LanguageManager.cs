/*
 * Gives the program one shared translation service. Init copies the supplied languages and picks
 * two of them: the current language, matched on the first two letters of an ISO code, and the
 * fallback, matched on DEFAULT_LANGUAGE_ID. The indexers turn numeric IDs into zero-padded text
 * keys for GetTranslation, which tries the current language and then the fallback. Culture-based
 * properties read the current language, or the fallback when none matched. A country section
 * builds, on first request, two lookup tables between region display names and the numeric codes
 * in a resource string.
 */
using MITEVEX.Lang.Res;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Resources;

namespace MITEVEX.Lang.Core
{
    public class LanguageManager
    {
        #region PARAMS
        public static readonly e_Languages DEFAULT_LANGUAGE_ID = e_Languages.English;

        /// <summary>
        /// Multiplier that moves a customization into higher digits of an ID: code 12 with
        /// customization 3 becomes 300012.
        /// </summary>
        private const int CUST_GAIN = 100_000;
        #endregion

        #region FIELDS
        public static string ApplicationPath;

        private Language _CurrLang;
        private Language _LangFallback;

        private static LanguageManager instance;
        #endregion

        #region CTOR
        private LanguageManager() { }
        #endregion
        #region PROPS
        public static LanguageManager Instance
        {
            get
            {
                // The single instance is created on first access. Init must run before lookups,
                // because the language list and the fallback are set only there.
                if (instance == null) instance = new LanguageManager();
                return instance;
            }
        }

        public string this[int code, bool split = false]
        {
            // Code 7 becomes "0007". With split, each literal backslash-n pair in the text becomes
            // a real line break.
            get { return !split ? GetTranslation(code.ToString().PadLeft(4, '0')) : GetTranslation(code.ToString().PadLeft(4, '0')).Replace(@"\n", Environment.NewLine); }
        }

        /// <summary>
        /// Same lookup with the ID given as text (as GetTranslation(string)).
        /// </summary>
        public string this[string code, bool split = false]
        {
            get { return !split ? GetTranslation(code) : GetTranslation(code).Replace(@"\n", Environment.NewLine); }
        }

        #region METHODS
        private List<Language> _Langs;

        public string this[int code, ushort customization, bool split = false]
        {
            // For code 12 and customization 3, the key is 12 + 3 × 100000 = 300012. Padding only
            // matters for results below 1000, so customization 0 behaves like the plain indexer.
            get { return !split ? GetTranslation((code + customization * CUST_GAIN).ToString().PadLeft(4, '0')) : GetTranslation((code + customization * CUST_GAIN).ToString().PadLeft(4, '0')).Replace(@"\n", Environment.NewLine); }
        }

        public List<Language> Languages { get { return _Langs; } }

        public CultureInfo Culture
        {
            // Uses the current language's culture, or the fallback's when Init or ChangeLanguage
            // found no match.
            get { return _CurrLang != null ? _CurrLang.Culture : _LangFallback.Culture; }
        }

        public e_Languages? ID
        {
            // Null when no current language was matched; unlike Culture, it does not fall back.
            get { return _CurrLang?.ID; }
        }

        public Language Current
        {
            get { return _CurrLang ?? _LangFallback; }
        }

        public byte[] Flag
        {
            get { return _CurrLang?.Flag; }
        }

        public string ISOCodeShort
        {
            get { return _CurrLang != null ? _CurrLang.ISOCodeShort : _LangFallback.ISOCodeShort; }
        }

        public string DecimalSeparator
        {
            get { return _CurrLang != null ? _CurrLang.Culture.NumberFormat.NumberDecimalSeparator : _LangFallback.Culture.NumberFormat.NumberDecimalSeparator; }
        }

        public DayOfWeek FirstDayOfWeek
        {
            get { return _CurrLang != null ? _CurrLang.Culture.DateTimeFormat.FirstDayOfWeek : _LangFallback.Culture.DateTimeFormat.FirstDayOfWeek; }
        }

        public void Init(string isoCodeComplete, List<Language> availableLangs, string appPath = "")
        {
            // "it-IT" becomes "it". Codes of two characters or fewer are kept as they are.
            string isoCodeShort = isoCodeComplete?.Length > 2 ? isoCodeComplete.Remove(2) : isoCodeComplete;

            ApplicationPath = appPath;

            _Langs = new List<Language>();

            foreach (var lang in availableLangs)
            {
                _Langs.Add(lang);

                // If several languages share a code, the last one wins. If none match, _CurrLang
                // keeps any value from an earlier Init.
                if (lang.ISOCodeShort == isoCodeShort) _CurrLang = lang;
                if (lang.ID == DEFAULT_LANGUAGE_ID) _LangFallback = lang;
            }
        }

        public void ChangeLanguage(string isoCodeShort)
        {
            // An unknown code leaves the current language unchanged.
            foreach (var lang in _Langs)
                if (lang.ISOCodeShort == isoCodeShort) _CurrLang = lang;
        }

        public string GetTranslation(string idS)
        {
            string res = "ID NOT FOUND: " + idS;

            // Parsing drops the leading zeros, so "0007" and "7" reach the same entry. Non-numeric
            // IDs yield the not-found text.
            if (int.TryParse(idS, out int idI))
            {
                if (_CurrLang != null && _CurrLang.Contains(idI)) res = _CurrLang.GetTranslation(idI);
                else if (_LangFallback?.Contains(idI) == true) res = _LangFallback.GetTranslation(idI);
            }

            return res;
        }

        /// <summary>
        /// Ignores the current and fallback languages. It looks up the requested language first,
        /// then langDefault, which defaults to Italiano rather than DEFAULT_LANGUAGE_ID.
        /// </summary>
        public string GetTranslation(string idS, e_Languages language, e_Languages langDefault = e_Languages.Italiano)
        {
            if (int.TryParse(idS, out int idI))
            {
                // Before Init, Languages is null, so both lookups fail and the not-found text is
                // returned.
                Language lang = Languages?.Where(l => l.ID == language)?.FirstOrDefault();
                if (lang != null && lang.Contains(idI)) return lang.GetTranslation(idI);
                lang = Languages?.Where(l => l.ID == langDefault)?.FirstOrDefault();
                if (lang != null && lang.Contains(idI)) return lang.GetTranslation(idI);
            }

            return "ID NOT FOUND: " + idS;
        }

        public string GetTranslation(int code, e_Languages language, e_Languages langDefault = e_Languages.Italiano)
        {
            return GetTranslation(code.ToString().PadLeft(4, '0'), language, langDefault);
        }
        #endregion
        #endregion

        #region COUNTRY
        private Dictionary<string, ushort> _HashISO;
        private Dictionary<ushort, string> _HashISOFromCode;

        /// <summary>
        /// Dizionario REGIONE-CODICE ISO.
        /// 
        /// I contains sono i codici ISO 3361-1 (alpha-2).
        /// Data la difficoltà a tradurre i nomi dal fornitore Microsoft, filtrare
        /// permette di utilizzare invece nomi si nostra produzione.
        /// </summary>
        public Dictionary<string, ushort> States(List<string> contains)
        {
            // The tables are built only once, so the contains filter passed on later calls has no
            // effect.
            if (_HashISO == null)
                PopulateISOStateCodes(contains);

            return _HashISO;
        }

        public string StateName(ushort isoCode, List<string> contains)
        {
            if (_HashISO == null)
                PopulateISOStateCodes(contains);

            try
            {
                // An unknown code throws KeyNotFoundException, which is swallowed, and an empty
                // string is returned.
                return _HashISOFromCode[isoCode];
            }
            catch
            {

            }

            return "";
        }

        public string StateLocal 
        { 
            // Reads the region of the running system, not of the selected language.
            get => RegionInfo.CurrentRegion.DisplayName; 
        }
#endregion

private void PopulateISOStateCodes(List<string> contains)
{
    _HashISO = [];
    _HashISOFromCode = [];

    // Lines are split on either CR or LF with empty entries removed, so CRLF endings work. Each
    // kept line must have exactly one semicolon, in the form "alpha2;number".
    foreach (string line in TranslRes.ResourceManager.GetString("ISO3361_1", TranslRes.Culture).Split(Environment.NewLine.ToCharArray(), StringSplitOptions.RemoveEmptyEntries))
        if (line.Split(';').Length == 2)
        {
            try
            {
                // A null filter keeps every line.
                if (contains == null
                    || contains.Contains(line.Split(';')[0]))
                {
                    RegionInfo region = new(line.Split(';')[0]);

                    // An unknown region code, an unparsable number, or a duplicate name or code
                    // throws inside the try. The empty catch then skips that line.
                    _HashISO.Add(region.DisplayName, ushort.Parse(line.Split(';')[1]));
                    _HashISOFromCode.Add(ushort.Parse(line.Split(';')[1]), region.DisplayName);
                }
            }
            catch { }
        }
}
    }
}
