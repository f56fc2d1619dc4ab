using System;
#pragma warning disable IDE1006   // remove warnings for use of '_' in names


namespace EllaLio.Core.PMCLONE
{
  /// <summary>
  /// This specifies which physically sensors are INSTALLED
  /// A software bit that indicates to the firmware at compile time
  /// which sensor(s) are (physically) NOT installed
  /// *** HAS TO BE ALIGNED WITH FW ONE ***
  /// </summary>
  [Flags]
  public enum e_SENSOR_INSTALLED : byte
  {
    // convention
    // 1 << x is a "index" and has NOT exactly same meaning of e_SENSOR.SENSOR_x

    NONE = 0,
    /// <summary>
    /// Bit n is 1 &lt;&lt; the e_SENSOR value, e.g. SENSOR_3 is 8 and SENSOR_4_VIRTUAL is 16. The
    /// highest fits in a byte.
    /// </summary>
    SENSOR_0 = 1 << (int)e_SENSOR.SENSOR_0,
    SENSOR_1 = 1 << (int)e_SENSOR.SENSOR_1,

    // virtualable
    SENSOR_2_VIRTUABLE = 1 << (int)e_SENSOR.SENSOR_2_VIRTUABLE,

    // fixed to last index (always exists)
    SENSOR_3 = 1 << (int)e_SENSOR.SENSOR_3,

    SENSOR_4_VIRTUAL = 1 << (int)e_SENSOR.SENSOR_4_VIRTUAL,
  }
}

#pragma warning restore IDE1006   // restore warnings for use of '_' in names
