/*
 * Byte codes for the sensor types a device may fit; valid codes run 0 to 30 with no gaps, and 255
 * marks an invalid or absent code.
 */
#pragma warning disable IDE1006   // remove warnings for use of '_' in names


namespace EllaLio.Core.PMCLONE
{
  /// <summary>
  /// Enumeration of possible values for device sensors
  /// *** HAS TO BE ALIGNED WITH FW ONE ***
  /// </summary>
  public enum e_SENSOR_CODE : byte
  {
    /// <summary>
    /// Also the code of virtual sensor 4, as e_SENSOR notes; 255 lies above CODE_MAX.
    /// </summary>
    CODE_INVALID = 0xFF,  // 255

    CODE_AACSE44SS = 0,
    CODE_AACSE43SS = 1,
    CODE_AACSE68SS = 2,

    CODE_AACSE50SS = 3,
    CODE_AACSE67SS = 4,
    CODE_AACSE70SS = 5,
    CODE_WSGSGS_4CO = 6,

    CODE_WSGSCO_AF = 7,

    CODE_WSGS2112B20 = 8,
    CODE_WSGS2112B201 = 9,

    CODE_WSGSGS_4H2S = 10,

    CODE_WSGS2112B202 = 11,

    CODE_WSGSGS_4SO2 = 12,

    CODE_WSGSSO2_AF = 13,

    CODE_WSGSAF4NT_8 = 14,

    CODE_WSGSGS_4NO = 15,

    CODE_WSGSNO_A1 = 16,

    CODE_WSGSGS_4NO2 = 17,

    CODE_WSGSNO2_A1 = 18,

    CODE_WSGSAG200_8 = 19,

    CODE_WSGSCTL4 = 20,

    CODE_WSGSGS_4NH3 = 21,

    CODE_AACSE57SS = 22,

    CODE_WSGSGS_4H2 = 23,

    CODE_WSGSCL2_A1 = 24,

    CODE_WSGSGS_4CL2 = 25,

    CODE_WSGSAH200_8 = 26,

    CODE_WSGSGS_4DT = 27,

    CODE_WSGSABC05_8 = 28,

    CODE_WSGS4P75 = 29,

    CODE_WSGSVQ548MP = 30,

    /// <summary>
    /// One past the last code, so a code c is valid when c &lt; CODE_MAX (31).
    /// </summary>
    CODE_MAX = 31,   // 0x1F
  }
}

#pragma warning restore IDE1006   // restore warnings for use of '_' in names
