/*
 * Presents one DataStructs.VENTILATION record as read-only, display-annotated properties, built
 * either from raw bytes or from an existing struct. Most properties return fields directly.
 * ProbeSerialNumber and ResultToString turn the data into text, the latter through
 * LanguageManager. ToRawByte and Copy reuse the raw byte form.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using MITEVEX.Lang.Core;

namespace EllaLio.Core.Data.Analyzer;

public class Ventilation : VComBindable
{
    private DataStructs.VENTILATION _Instance;

    public Ventilation(byte[] rawData)
    {
        _Instance = FromRawByte<DataStructs.VENTILATION>(rawData);
    }
    /// <summary>
    /// Takes the struct itself rather than bytes and stores it without any decoding.
    /// </summary>
    public Ventilation(ref DataStructs.VENTILATION i)
    {
        _Instance = i;
    }

    [Description("Ventilation Date")]
    [Display(Order = 0), ReadOnly(true)]
    public DataStructs.DATE Date { get { return _Instance.date; } }

    [Description("Ventilation Result")]
    [Display(Order = 1), ReadOnly(true)]
    public VENTILATION_STATUS_RESULT_ENUM Result { get { return _Instance.result; } }

    /// <summary>
    /// Wait time, sampling time and sample count are each a single byte, ranging from 0 to 255.
    /// </summary>
    [Description("Wait Time the cell")]
    [Display(Order = 2), ReadOnly(true)]
    public byte WaitTimeMinutes { get { return _Instance.wait; } }

    [Description("Sampling Time")]
    [Display(Order = 3), ReadOnly(true)]
    public byte SamplingTimeMinutes { get { return _Instance.time; } }

    [Description("Number of Samples")]
    [Display(Order = 4), ReadOnly(true)]
    public byte SamplesCount { get { return _Instance.number; } }

    /// <summary>
    /// Builds a new m64 from the raw P field on every read.
    /// </summary>
    [Description("Pressure average of Ventilation samples")]
    [Display(Order = 6), ReadOnly(true)]
    public m64 PressureAVG { get { return new m64(_Instance.P); } }


    public string ProbeSerialNumber { get { return EllaLio.Core.Data.Utils.HexUtils.GetString4Class(_Instance.sernum); } }

    public string ResultToString
    {
      get
      {
        string returnString = "";
        // Maps the three known results to text from LanguageManager.Instance using fixed ids and
        // false as the second argument. NONE and any value outside the enum fall to default and
        // give the empty string.
        switch (this.Result)
        {
          case EllaLio.Core.Data.Analyzer.VENTILATION_STATUS_RESULT_ENUM.VENTILATION_STATUS_RESULT_OK:
                        returnString = LanguageManager.Instance[1323, false];
            break;
          case EllaLio.Core.Data.Analyzer.VENTILATION_STATUS_RESULT_ENUM.VENTILATION_STATUS_RESULT_ERROR:
                        returnString = LanguageManager.Instance[1320, false];
            break;
          case EllaLio.Core.Data.Analyzer.VENTILATION_STATUS_RESULT_ENUM.VENTILATION_STATUS_RESULT_ANOMALIE:
                        returnString = LanguageManager.Instance[1325, false];
            break;
          case EllaLio.Core.Data.Analyzer.VENTILATION_STATUS_RESULT_ENUM.VENTILATION_STATUS_RESULT_NONE:
          default:
            break;
        }
        return returnString;
      }
    }

    #region VCOM SPM: Util
    public byte[] ToRawByte()
    {
        return (byte[])base.ToRawByte<DataStructs.VENTILATION>(_Instance);
    }

    public Ventilation Copy()
    {
        // The copy is rebuilt from ToRawByte output rather than through the struct constructor.
        return new Ventilation(ToRawByte());
    }
    #endregion
}
