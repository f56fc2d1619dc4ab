using ApiService.Utility;
using MITEVEX.Lang;


#pragma warning disable IDE1006   // remove warnings for use of '_' in names

namespace EllaLio.Core.PMCLONE
{
  /// <summary>
  /// Device model type
  /// </summary>
  public enum e_StatsDeviceModel : byte
  {
    /// <summary>
    /// Zero means the model was not sent, so a default-initialised field reads as unknown rather
    /// than as a real model.
    /// </summary>
    UNKNOWN = 0,  ///<*snippet to parse FW fields into API object fields means "NOT SENT VALORIZATION"

    K8 = 1,  ///* SL100 -
    K9 = 2,  ///* SL300 -
    K0 = 3,
    K2 = 4,
    K6 = 5,
    K1 = 6,

    ///* PM4 -
    PM4 = 7,
  }
}

#pragma warning restore IDE1006   // restore warnings for use of '_' in names
