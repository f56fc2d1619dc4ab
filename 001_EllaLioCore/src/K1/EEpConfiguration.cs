/*
 * Wraps the EEPCONFIGURATION struct marshalled from EEPROM bytes and exposes it through Instance;
 * Copy serializes the current struct with ToRawByte and builds a new wrapper from those bytes.
 */
using EllaLio.Core.Data.Analyzer;
using static EllaLio.Core.K1.K1DataStructs;

namespace EllaLio.Core.K1
{
  /// <summary>
  /// Hold all configuration from EEprom
  /// </summary>
  public class EEpConfiguration : Core.Data.Analyzer.VComBindable
  {
    private EEPCONFIGURATION _Instance;
    public EEPCONFIGURATION Instance
    {
      get => _Instance;
      set => _Instance = value;
    }

    public EEpConfiguration Copy()
    {
      return new EEpConfiguration(this.ToRawByte<EEPCONFIGURATION>(_Instance));
    }

    public EEpConfiguration(byte[] rawData)
    {
      _Instance = this.FromRawByte<EEPCONFIGURATION>(rawData);
    }

    public byte[] ToRawByte() { return this.ToRawByte<EEPCONFIGURATION>(_Instance); }
  }
}
