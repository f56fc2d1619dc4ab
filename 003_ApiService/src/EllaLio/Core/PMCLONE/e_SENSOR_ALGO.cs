#pragma warning disable IDE1006   // remove warnings for use of '_' in names


namespace EllaLio.Core.PMCLONE
{
  /// <summary>
  /// *** HAS TO BE ALIGNED WITH FW ONE ***
  /// </summary>
  public enum e_SENSOR_ALGO : byte
  {
    /// <summary>
    /// 0xFF sits outside 0..ALGO_MAX, so it never collides with a valid algorithm index.
    /// </summary>
    ALGO_INVALID = 0xFF,   // both #define and enum used, hence must be invalid

    ALGO_1 = 0,
    ALGO_O2 = 1,

    ALGO_COMB = 2,
    ALGO_MAX = 3,
  }
}

#pragma warning restore IDE1006   // restore warnings for use of '_' in names
