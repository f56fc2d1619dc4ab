namespace ApiService.Utility
{
    public enum e_TimeSlot : byte
    {
        HOUR_1stQUARTER   = 0, // From :00 to :15
        HOUR_2ndQUARTER   = 1, // From :15 to :30
        HOUR_3rdQUARTER   = 2, // From :30 to :45
        HOUR_4thQUARTER   = 3, // from :45 to :00 next hour.

        /// <summary>
        /// HOUR_SLOTS_MAX is 4, the number of quarter-hour slots.
        /// </summary>
        HOUR_SLOTS_MAX
    }
}
