/*
 * Formats numbers as fixed-point strings in a language's culture and parses culture-formatted text
 * back into a decimal. The float overloads map NaN and infinities to "---" and funnel into the
 * decimal overload. That overload finds the culture in LanguageManager.Instance.Languages and
 * falls back to InvariantCulture. ToDecimal does the same lookup and also reports how many
 * characters follow the decimal separator.
 */
using MITEVEX.Lang.Core;
using System.Globalization;

namespace MITEVEX.Lang
{
 static public class NumUtils
 {
  private static string SPEC = "F";
  static public string Stored(this float f, sbyte resol, string isoCodeComplete = null)
  {
   if (float.IsNaN(f) || f == float.PositiveInfinity || f == float.NegativeInfinity)
    return "---";
   int precision = 0;
   // A negative resolution becomes the number of decimal places, e.g. -2 gives 2 places. Zero or a
   // positive resolution gives 0 places.
   if (resol < 0)
    precision = -resol;
   if (isoCodeComplete == null)
    isoCodeComplete = CultureInfo.CurrentCulture.Name;
   return Stored(f, precision, isoCodeComplete);
  }

  static public string Stored(this float f, int decimalPlaces, string isoCodeComplete = null)
  {
   if (float.IsNaN(f) || f == float.PositiveInfinity || f == float.NegativeInfinity)
    return "---";
   if (isoCodeComplete == null)
    isoCodeComplete = CultureInfo.CurrentCulture.Name;

   // A float outside decimal's range makes this cast throw OverflowException.
   return Stored((decimal)f, decimalPlaces, isoCodeComplete);
  }

  static public string Stored(this decimal d, int decimalPlaces, string isoCodeComplete = null)
  {
   if (isoCodeComplete == null)
    isoCodeComplete = CultureInfo.CurrentCulture.Name;
   // Negative place counts are clamped to 0, so the format is at least "F0". For example, 3.14159m
   // with 2 places and no matching language gives "3.14".
   if (decimalPlaces < 0)
    decimalPlaces = 0;
   CultureInfo culture = CultureInfo.InvariantCulture;
   foreach (Language l in LanguageManager.Instance.Languages)
    if (l.ISOCodeComplete == isoCodeComplete)
    {
     culture = l.Culture;
     break;
    }

   return d.ToString(SPEC + decimalPlaces.ToString(), culture);
  }

  static public bool ToDecimal(string culturizedDecimalString, string isoCodeComplete, out decimal decimalValue, out int decimalPlaces)
  {
   try
   {
    System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.InvariantCulture;
    foreach (Language l in LanguageManager.Instance.Languages)
     if (l.ISOCodeComplete == isoCodeComplete)
     {
      culture = l.Culture;
      break;
     }

    if (decimal.TryParse(culturizedDecimalString, NumberStyles.Any, culture, out decimalValue))
    {
     // Every character after the first separator is counted as a place, e.g. "1,234.50" in the
     // invariant culture gives 1234.50 with 2 places. Trailing characters such as a currency
     // symbol are counted too.
     int separator = culturizedDecimalString.IndexOf(culture.NumberFormat.NumberDecimalSeparator);
     if (separator >= 0)
      decimalPlaces = culturizedDecimalString.Length - separator - 1;
     else
      decimalPlaces = 0;
     return true;
    }
   }
   catch { }

   // Reached on a failed parse or on any exception, and both outputs are zeroed.
   decimalValue = 0;
   decimalPlaces = 0;
   return false;
  }
 }
}
