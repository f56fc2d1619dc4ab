using System;
#pragma warning disable IDE1006   // remove warnings for use of '_' in names


namespace EllaLio.Core.PMCLONE
{
  /// <summary>
  /// Type of status bits field: first 8 bits are sensor status, remaining 8 are free bits
  /// *** HAS TO BE ALIGNED WITH FW ONE ***
  /// </summary>
  [Flags]
  public enum f_SENSOR_STATUS : ushort
  {
    /// <summary>
    /// INVALID has all 16 bits set, so any flag test on it succeeds. Compare for equality first.
    /// </summary>
    INVALID = 0xFFFF,  //65535

    FREE = 0xFF00,  //65280

    // bit 0-7: status of 8 sensors A0-A7
    P0 = 1 << 0,  // #define P0 1     // bit to alarm level of DEV_SENSOR[0] OUT OF RANGE
    /// <summary>
    /// Bit n covers DEV_SENSOR[n], e.g. P3 = 8 for index 3. Only the low byte holds sensor bits,
    /// and FREE is the high byte.
    /// </summary>
    P1 = 1 << 1,  // #define P1 2     // bit to alarm level of DEV_SENSOR[1] OUT OF RANGE
    P2 = 1 << 2,  // #define P2 4     // bit to alarm level of DEV_SENSOR[2] OUT OF RANGE
    P3 = 1 << 3,  // #define P3 8     // bit to alarm level of DEV_SENSOR[3] OUT OF RANGE
    P4 = 1 << 4,  // #define P4 16    // bit to alarm level of DEV_SENSOR[4] OUT OF RANGE
    P5 = 1 << 5,  // #define P5 32    // bit to alarm level of DEV_SENSOR[5] OUT OF RANGE
    P6 = 1 << 6,  // #define P6 64    // bit to alarm level of DEV_SENSOR[6] OUT OF RANGE
    P7 = 1 << 7,  // #define P7 128   // bit to alarm level of DEV_SENSOR[7] OUT OF RANGE
  }
}

#pragma warning restore IDE1006   // restore warnings for use of '_' in names
