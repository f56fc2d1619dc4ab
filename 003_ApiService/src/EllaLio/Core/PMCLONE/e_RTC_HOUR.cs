#pragma warning disable IDE1006   // remove warnings for use of '_' in names


namespace EllaLio.Core.PMCLONE
{
  /// <summary>
  /// Enumeration of possible values for device RTC Hour mode
  /// *** HAS TO BE ALIGNED WITH FW ONE ***
  /// </summary>
  public enum e_RTC_HOUR : byte
  {
    /// <summary>
    /// Stored as a byte that must match the firmware, so renumbering breaks decoding of device
    /// data.
    /// </summary>
    RTC_H24 = 0,  /*!< RTC in 24 hours format. */
    RTC_H12 = 1,  /*!< RTC in 12 hours + AM/PM format. */
  }
}

#pragma warning restore IDE1006   // restore warnings for use of '_' in names
