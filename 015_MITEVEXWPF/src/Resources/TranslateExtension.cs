/*
 * A XAML markup extension that looks up a LanguageManager translation by ID, optionally changes
 * its case, turns literal \r\n escapes into real line breaks and wraps the result in prepend and
 * append text.
 */
using MITEVEX.Lang.Core;
using System;
using System.Windows.Markup;

namespace MITEVEX.WPF.Resources
{
    public class TranslateExtension : MarkupExtension
    {
        private readonly string _Id;
        private readonly string _Append;
        private readonly string _Prepend;
        private readonly Boolean? _UpperCase;

        public TranslateExtension()
        {
            this._Id = "3000";
        }

        public TranslateExtension(string id)
        {
            // Left-pads the ID to four digits, so "42" becomes "0042"; longer IDs are unchanged.
            this._Id = id.PadLeft(4, '0');
        }

        public TranslateExtension(string id, string append) : this(id)
        {
            this._Append = append;
        }

        public TranslateExtension(string id, string append, string prepend) : this(id, append)
        {
            this._Prepend = prepend;
        }

        public TranslateExtension(string id, string append, string prepend, Boolean uppercase) : this(id, append, prepend)
        {
            this._UpperCase = uppercase;
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            string txt;

            // A null _UpperCase keeps the translation's case; false lowercases it and true
            // uppercases it.
            if (_UpperCase == false)
                txt = LanguageManager.Instance.GetTranslation(_Id)?.ToLowerInvariant().Replace("\\r\\n", Environment.NewLine);
            else if (_UpperCase == true)
                txt = LanguageManager.Instance.GetTranslation(_Id)?.ToUpperInvariant().Replace("\\r\\n", Environment.NewLine);
            else
                txt = LanguageManager.Instance.GetTranslation(_Id);

            // A missing translation leaves only the prepend and append text, since concatenating a
            // null string adds nothing.
            return (_Prepend ?? String.Empty) +
                    txt?.Replace("\\r\\n", Environment.NewLine) +
                    _Append;
        }
    }
}
