namespace MITEVEX.Lang
{
    public enum e_DateFormat : byte
    {
        /// <summary>
        /// Hide means the date part is left out of the display.
        /// </summary>
        DayMonthYear,
        MonthDayYear,
        Hide
    }

    public enum e_TimeFormat : byte
    {
        Hour24,
        Hour12,
        Hide
    }
}
