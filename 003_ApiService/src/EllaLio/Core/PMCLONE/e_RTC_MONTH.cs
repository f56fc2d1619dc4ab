#pragma warning disable IDE1006   // remove warnings for use of '_' in names


namespace EllaLio.Core.PMCLONE
{
  /// <summary>
  /// Enumeration of possible values for device RTC month
  /// *** HAS TO BE ALIGNED WITH FW ONE ***
  /// </summary>
  public enum e_RTC_MONTH : byte
  {
    /// <summary>
    /// Months are zero-based, so January is 0 and December is 11. Add one before building a
    /// DateTime, whose months run from 1 to 12.
    /// </summary>
    RTC_GEN = 0,  /*!< RTC in January. */
    RTC_FEB = 1,  /*!< RTC in February. */
    RTC_MAR = 2,  /*!< RTC in March. */
    RTC_APR = 3,  /*!< RTC in April. */
    RTC_MAY = 4,  /*!< RTC in May. */
    RTC_JUN = 5,  /*!< RTC in June. */
    RTC_JUL = 6,  /*!< RTC in July. */
    RTC_AUG = 7,  /*!< RTC in August. */
    RTC_SEP = 8,  /*!< RTC in September. */
    RTC_OCT = 9,  /*!< RTC in October. */
    RTC_NOV = 10,  /*!< RTC in November. */
    RTC_DIC = 11,  /*!< RTC in December. */
  }
}

#pragma warning restore IDE1006   // restore warnings for use of '_' in names
