/*
 * Culture-aware helpers that format and parse dates, times and hours and that render durations as
 * text. Most methods scan LanguageManager.Instance.Languages for the first entry whose
 * ISOCodeComplete equals the given code. When none matches they fall back to InvariantCulture or
 * to LanguageManager.DEFAULT_LANGUAGE_ID. A few methods build the culture directly with
 * CultureInfo.CreateSpecificCulture instead. An explicit e_DateFormat or e_TimeFormat overrides
 * the culture's pattern. With no format given, English selects 12-hour output and other languages
 * select 24-hour output. The duration helpers join numbers with strings fetched from
 * LanguageManager.Instance by numeric index.
 */
using System;
using MITEVEX.Lang.Core;

namespace MITEVEX.Lang
{
 public static class DateTimeUtils
 {
  public static string ToDateTimeString(this DateTime dateTime, string isoCodeComplete, string separator = " ")
  {
   System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.InvariantCulture;
   // The scan stops at the first match, and an unmatched code keeps InvariantCulture. The result
   // joins the culture's short date pattern and long time pattern with separator.
   foreach (Language l in LanguageManager.Instance.Languages)
    if (l.ISOCodeComplete == isoCodeComplete)
    {
     culture = l.Culture;
     break;
    }

   return dateTime.ToString(culture.DateTimeFormat.ShortDatePattern + separator + culture.DateTimeFormat.LongTimePattern, culture);
  }

  public static string ToShortDateString(this DateTime date, string isoCodeComplete)
  {
   System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.InvariantCulture;
   foreach (Language l in LanguageManager.Instance.Languages)
    if (l.ISOCodeComplete == isoCodeComplete)
    {
     culture = l.Culture;
     break;
    }

   return date.ToString(culture.DateTimeFormat.ShortDatePattern, culture);
  }

  public static string ToDateTimeString(this DateTime dateTime, e_DateFormat dateFormat, e_TimeFormat timeFormat, string dateFromTimeSeparator = " ", bool showSeconds = true)
  {
   string res = "";

   switch (dateFormat)
   {
    // In a custom format, "/" is replaced by the current culture's date separator, so this output
    // can show dots or dashes. Hide, and any value other than the two listed, adds no date.
    case e_DateFormat.DayMonthYear: res += dateTime.ToString("dd/MM/yyyy"); break;
    case e_DateFormat.MonthDayYear: res += dateTime.ToString("MM/dd/yyyy"); break;
   }

   // The separator is added only when both parts are shown, so hiding either part leaves no stray
   // separator.
   if (dateFormat != e_DateFormat.Hide && timeFormat != e_TimeFormat.Hide) res += dateFromTimeSeparator;

   switch (timeFormat)
   {
    case e_TimeFormat.Hour24: res += dateTime.ToString("HH:mm" + (showSeconds ? ":ss" : "")); break;
    // en-US is forced so that tt always prints AM or PM, e.g. 14:05:09 with showSeconds false
    // gives "02:05 PM".
    case e_TimeFormat.Hour12: res += dateTime.ToString("hh:mm" + (showSeconds ? ":ss" : "") + " tt", new System.Globalization.CultureInfo("en-US")); break;
   }

   return res;
  }

  public static string DateFormatString(string isoCodeComplete, e_DateFormat? format = null)
  {
   switch (format)
   {
    case e_DateFormat.DayMonthYear:
     return "dd/MM/yyyy";
    case e_DateFormat.MonthDayYear:
     return "MM/dd/yyyy";
    // A null or unlisted format uses the short date pattern of a culture built directly from
    // isoCodeComplete, not one looked up in the LanguageManager list.
    default:
     return System.Globalization.CultureInfo.CreateSpecificCulture(isoCodeComplete).DateTimeFormat.ShortDatePattern;
   }
  }

  public static DateTime DateFormatParse(string date, string isoCodeComplete, e_DateFormat? format = null)
  {
   System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.CreateSpecificCulture(isoCodeComplete);

   // The exact fixed pattern is tried first. If it fails, or no fixed format is given,
   // DateTime.Parse with the culture is used, and it throws FormatException when the text still
   // cannot be read.
   switch (format)
   {
    case e_DateFormat.DayMonthYear:
     if (DateTime.TryParseExact(date, "dd/MM/yyyy", culture, System.Globalization.DateTimeStyles.None, out DateTime d1)) return d1;
     break;

    case e_DateFormat.MonthDayYear:
     if (DateTime.TryParseExact(date, "MM/dd/yyyy", culture, System.Globalization.DateTimeStyles.None, out DateTime d2)) return d2;
     break;
   }

   return DateTime.Parse(date, culture);
  }

  public static string TimeFormatString(string isoCodeComplete, e_TimeFormat? format = null, bool cutSeparator = false)
  {
   // An unmatched code keeps DEFAULT_LANGUAGE_ID, so the answer for a null format then follows
   // that default language.
   e_Languages lang = LanguageManager.DEFAULT_LANGUAGE_ID;
   foreach (Language l in LanguageManager.Instance.Languages)
    if (l.ISOCodeComplete == isoCodeComplete)
    {
     lang = l.ID;
     break;
    }

   switch (format)
   {
    case e_TimeFormat.Hour24:
     return "HH:mm";
    case e_TimeFormat.Hour12:
     // cutSeparator only removes the space before the AM/PM designator. The 24-hour pattern
     // ignores it.
     return cutSeparator ? "hh:mmtt" : "hh:mm tt";
    default:
     if (lang == e_Languages.English)
      return cutSeparator ? "hh:mmtt" : "hh:mm tt";
     else
      return "HH:mm";
   }
  }

  public static string ToDateString(this DateTime date, string cultureName, e_DateFormat? format = null, bool extendedYear = true)
  {
   switch (format)
   {
    case e_DateFormat.DayMonthYear:
     if (extendedYear)
      return date.ToString("dd/MM/yyyy");
     else
      return date.ToString("dd/MM/yy");

    case e_DateFormat.MonthDayYear:
     if (extendedYear)
      return date.ToString("MM/dd/yyyy");
     else
      return date.ToString("MM/dd/yy");
   }

   // The fixed formats ignore cultureName, and "yy" keeps only the last two digits of the year.
   // Otherwise the standard "d" short date of cultureName is used.
   return date.ToString("d", System.Globalization.CultureInfo.CreateSpecificCulture(cultureName));
  }

  public static string ToLongTimeString(this DateTime time, string isoCodeComplete)
  {
   System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.InvariantCulture;
   foreach (Language l in LanguageManager.Instance.Languages)
    if (l.ISOCodeComplete == isoCodeComplete)
    {
     culture = l.Culture;
     break;
    }

   return time.ToString(culture.DateTimeFormat.LongTimePattern, culture);
  }

  public static string ToShortTimeString(this DateTime time, string isoCodeComplete)
  {
   System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.InvariantCulture;
   foreach (Language l in LanguageManager.Instance.Languages)
    if (l.ISOCodeComplete == isoCodeComplete)
    {
     culture = l.Culture;
     break;
    }

   return time.ToString(culture.DateTimeFormat.ShortTimePattern, culture);
  }

  public static string ToShortHourString(this DateTime time, string isoCodeComplete, e_TimeFormat? format = null, bool cutSeparator = false)
  {
   e_Languages lang = LanguageManager.DEFAULT_LANGUAGE_ID;
   System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.InvariantCulture;
   foreach (Language l in LanguageManager.Instance.Languages)
    if (l.ISOCodeComplete == isoCodeComplete)
    {
     culture = l.Culture;
     lang = l.ID;
     break;
    }
   switch (format)
   {
    case e_TimeFormat.Hour24:
     // Only the hour is written, e.g. 9 PM gives "21" in 24-hour form, or "09 PM" in 12-hour form
     // using the culture's designator.
     return time.ToString("HH", culture);
    case e_TimeFormat.Hour12:
     return cutSeparator ? time.ToString("hhtt", culture) : time.ToString("hh tt", culture);
    default:
     if (lang == e_Languages.English)
      return cutSeparator ? time.ToString("hhtt", culture) : time.ToString("hh tt", culture);
     else
      return time.ToString("HH", culture);
   }

  }

  public static DateTime ToShortHour(this string time, string isoCodeComplete, e_TimeFormat? format = null, bool cutSeparator = false)
  {
   e_Languages lang = LanguageManager.DEFAULT_LANGUAGE_ID;
   System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.InvariantCulture;
   foreach (Language l in LanguageManager.Instance.Languages)
    if (l.ISOCodeComplete == isoCodeComplete)
    {
     culture = l.Culture;
     lang = l.ID;
     break;
    }
   switch (format)
   {
    case e_TimeFormat.Hour24:
     // ParseExact throws FormatException unless the text matches the chosen hour-only pattern
     // exactly. Minutes and seconds in the result are zero.
     return DateTime.ParseExact(time, "HH", culture);
    case e_TimeFormat.Hour12:
     return cutSeparator ? DateTime.ParseExact(time, "hhtt", culture) : DateTime.ParseExact(time, "hh tt", culture);
    default:
     if (lang == e_Languages.English)
      return cutSeparator ? DateTime.ParseExact(time, "hhtt", culture) : DateTime.ParseExact(time, "hh tt", culture);
     else
      return DateTime.ParseExact(time, "HH", culture);
   }

  }

  public static string ToShortHourMinutesString(this DateTime time, string isoCodeComplete, e_TimeFormat? format = null, bool cutSeparator = false)
  {
   e_Languages lang = LanguageManager.DEFAULT_LANGUAGE_ID;
   System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.InvariantCulture;
   foreach (Language l in LanguageManager.Instance.Languages)
    if (l.ISOCodeComplete == isoCodeComplete)
    {
     culture = l.Culture;
     lang = l.ID;
     break;
    }

   switch (format)
   {
    case e_TimeFormat.Hour24:
     return time.ToString("HH:mm", culture);
    case e_TimeFormat.Hour12:
     return cutSeparator ? time.ToString("hh:mmtt", culture) : time.ToString("hh:mm tt", culture);
    default:
     if (lang == e_Languages.English)
      return cutSeparator ? time.ToString("hh:mmtt", culture) : time.ToString("hh:mm tt", culture);
     else
      return time.ToString("HH:mm", culture);
   }

  }

  public static bool SystemTimeFormat24h(string isoCodeComplete)
  {
   e_Languages lang = LanguageManager.DEFAULT_LANGUAGE_ID;
   foreach (Language l in LanguageManager.Instance.Languages)
    if (l.ISOCodeComplete == isoCodeComplete)
    {
     lang = l.ID;
     break;
    }
   // Only English reports 12-hour time. An unmatched code resolves to the default ID, so it
   // reports 24-hour time unless that default is English.
   if (lang == e_Languages.English)
    return false;
   return true;
  }

  static public string TimeSpanToString(System.TimeSpan ts, string format = null)
  {
   // "dd" prints whole days, truncated, e.g. 2.9 days gives 2 followed by string 3275. Any other
   // format value is ignored.
   if (format == "dd")
    return ((int)(ts.TotalDays)).ToString() + " " + LanguageManager.Instance[3275, false];

   System.Text.StringBuilder sb = new System.Text.StringBuilder();

   // Spans over 730 total days collapse to whole years computed as Days/365, e.g. 800 days gives
   // "> 2" followed by string 3280.
   if (ts.TotalDays > 730)
   {
    sb.Append("> " + (ts.Days / 365).ToString() + " " + LanguageManager.Instance[3280, false]);
    return sb.ToString();
   }

   // append only if > 0 to remove 0 days h min s showing
   if (ts.Days > 0)
    sb.Append(ts.Days.ToString() + " " + LanguageManager.Instance[3275, false] + " ");
   // Each nonzero part is followed by a space, so the result ends with a trailing space. For
   // example, 1 h 0 min 5 s gives 1, string 3276, 5, string 3278. Milliseconds are dropped, and
   // negative parts are skipped, so a negative span yields "0".
   if (ts.Hours > 0)
    sb.Append(ts.Hours.ToString() + " " + LanguageManager.Instance[3276, false] + " ");
   if (ts.Minutes > 0)
    sb.Append(ts.Minutes.ToString() + " " + LanguageManager.Instance[3277, false] + " ");
   if (ts.Seconds > 0)
    sb.Append(ts.Seconds.ToString() + " " + LanguageManager.Instance[3278, false] + " ");

   // 0seconds
   if (sb.Length == 0)
    sb.Append("0");

   return sb.ToString();
  }

  static public string TimeSpanSecondsToString(double seconds, string format = null)
  {
   try
   {
    // FromSeconds throws for NaN or for values beyond TimeSpan's range, and the catch turns those
    // cases into "---".
    return TimeSpanToString(System.TimeSpan.FromSeconds(seconds), format);
   }
   catch
   {
    return "---";
   }
  }

  static public string TimeSpanHoursToString(double hours)
  {
   try
   {
    // Same guard as the seconds variant; out-of-range or NaN hours give "---".
    return TimeSpanToString(System.TimeSpan.FromHours(hours));
   }
   catch
   {
    return "---";
   }
  }

  static public string TimeSpanMinutesToString(double minutes)
  {
   try
   {
    // Same guard for minutes; out-of-range or NaN input gives "---".
    return TimeSpanToString(System.TimeSpan.FromMinutes(minutes));
   }
   catch
   {
    return "---";
   }
  }

 }
}
