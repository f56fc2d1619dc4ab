using System;
#pragma warning disable IDE1006   // remove warnings for use of '_' in names


namespace EllaLio.Core.PMCLONE
{
  /// <summary>
  /// Masks for RTC status field
  /// *** HAS TO BE ALIGNED WITH FW ONE ***
  /// </summary>
  [Flags]
  public enum f_RTC_STATUS : byte
  {
    /// <summary>
    /// INVALID covers FREE and all low bits, so check it by equality before testing CFG_DONE, DAY,
    /// DATE_USA or H12.
    /// </summary>
    INVALID = 0xFF,  // 255
    /// <summary>
    /// Upper nibble of byte type
    /// </summary>
    FREE = 0xF0,  //240

    CFG_DONE = 1 << 3,  // #define CFG_DONE 8
    DAY = 1 << 2,  // #define DAY 4
    DATE_USA = 1 << 1,  // #define DATE_USA 2
    H12 = 1 << 0,  // #define H12 1
  }
}

#pragma warning restore IDE1006   // restore warnings for use of '_' in names
