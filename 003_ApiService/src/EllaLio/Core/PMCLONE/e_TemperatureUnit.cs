/*
 * Byte-backed temperature unit of a device, with Celsius as 0 so an unset value reads as Celsius.
 */
using ApiService.Utility;
using MITEVEX.Lang;


#pragma warning disable IDE1006   // remove warnings for use of '_' in names

namespace EllaLio.Core.PMCLONE
{
  /// <summary>
  /// Device Temperature Unit type
  /// </summary>
  public enum e_TemperatureUnit : byte
  {
    Celsius = 0,
    Fahrenheit = 1
  }
}

#pragma warning restore IDE1006   // restore warnings for use of '_' in names
