#pragma warning disable IDE1006   // remove warnings for use of '_' in names


namespace EllaLio.Core.PMCLONE
{
  /// <summary>
  /// Enumeration of possible values for device sensors
  /// *** HAS TO BE ALIGNED WITH FW ONE ***
  /// </summary>
  public enum e_SENSOR : byte
  {
    /// <summary>
    /// dev sensors
    /// INSTALLED - not INSTALLED
    /// VALUE (NO range violation)
    /// PRESENT - NOT present
    /// </summary>
    SENSOR_INVALID_OBSOLETE = 0xFF,   // 255 --- INVALID e_SENSOR is reserved for e_SENSOR_ALGO.ALGO_INVALID

    /// <summary>
    /// These values are array indexes below dev.NUM_SENS and also bit positions in
    /// e_SENSOR_INSTALLED, so renumbering shifts both.
    /// </summary>
    SENSOR_0 = 0, // immutable index >= 0 && < dev.NUM_SENS
    SENSOR_1 = 1, // immutable index >= 0 && < dev.NUM_SENS

    SENSOR_2_VIRTUABLE = 2, // immutable index >= 0 && < dev.NUM_SENS

    /// <summary>
    ///  Sensor #3 is always present in every PM model
    /// </summary>
    SENSOR_3 = 3, // immutable index >= 0 && < dev.NUM_SENS
    /// <summary>
    /// Virtual sensor #4 defined only in the Models that
    /// number/code id of sensors is not 3.
    /// This sensor code id is e_SENSOR_CODE.CODE_INVALID.
    /// </summary>
    SENSOR_4_VIRTUAL = 4,

    /// <summary>
    /// SENSOR_MAX is one past the last index and is not itself a sensor.
    /// </summary>
    SENSOR_MAX = 5,
  }
}

#pragma warning restore IDE1006   // restore warnings for use of '_' in names
