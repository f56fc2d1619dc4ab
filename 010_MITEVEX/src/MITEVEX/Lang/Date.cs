namespace MITEVEX.Lang
{
    public enum e_DateFormat : byte
    {
        /// <summary>
        /// Hide means the date part is left out of the display.
        /// </summary>
        DayMonthYear,
        MonthDayYear,
        Hide,

        // Names of the same formats used by other callers
        EUROPEAN = DayMonthYear,
        DateFormat_EU = DayMonthYear,
        USA = MonthDayYear,
        DateFormat_US = MonthDayYear,
    }

    public enum e_TimeFormat : byte
    {
        Hour24,
        Hour12,
        Hide,

        // Names of the same formats used by other callers
        H24 = Hour24,
        T24H = Hour24,
        TimeFormat_24 = Hour24,
        H12 = Hour12,
        T12H = Hour12,
        TimeFormat_12 = Hour12,
        TimeFormat_12h = Hour12,
    }
}
