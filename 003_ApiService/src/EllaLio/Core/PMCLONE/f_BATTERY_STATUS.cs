using System;

#pragma warning disable IDE1006   // remove warnings for use of '_' in names


namespace EllaLio.Core.PMCLONE
{
  /// <summary>
  /// Masks for Battery status field
  /// ***HAS TO BE ALIGNED WITH FW ONE ***
  /// </summary>
  [Obsolete("TODO: 0x01 : consolidare")]
  [Flags]
  public enum f_BATTERY_STATUS : byte
  {
    /// <summary>
    /// INVALID sets every bit, so HasFlag on it reports every state as true. Compare for equality
    /// with INVALID before testing flags.
    /// </summary>
    INVALID = 0xFF,   // 255

    BATTERY_END = 1 << 7,      // #define BATTERY_END   0x80
    BATTERY_FAULT = 1 << 6,    // #define BATTERY_FAULT 0x40
    BATTERY_ABSENT = 1 << 5,   // #define BATTERY_ABSENT   0x20
    BATTERY_CUT_OFF = 1 << 4,  // #define BATTERY_CUT_OFF   0x10

    INIT_ERROR = 1,            // #define INIT_ERROR 0x01
    POWER_GOOD = 1 << 1,       // #define POWER_GOOD 0x02
    CHARGER_RUNNING = 1 << 2,  // #define CHARGER_RUNNING 0x04
    BATTERY_LOW = 1 << 3,      // #define BATTERY_LOW 0x08
  }
}

#pragma warning restore IDE1006   // restore warnings for use of '_' in names
