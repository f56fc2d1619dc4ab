/*
 * Holds the display and state settings of one chart series and raises PropertyChanged when the
 * description, value, alarm flag or either color changes. The user color takes priority over the
 * automatic color when ForeColorHex is built. A change to either color also notifies ForeColorHex,
 * so bound views re-read the computed string. The other settings are plain properties that send no
 * notification.
 */
using System.ComponentModel;
using System.Drawing;

namespace AASW15.Models.Charts;

public class ChartSeriesConfig : INotifyPropertyChanged, IBullet
{
  /// <summary>
  /// Null means no color is set, which makes ForeColorHex fall through to the next source.
  /// </summary>
  private Color? _ForeColorAuto = null;
  private Color? _ForeColorUser = null;
  private string _Value;
  private string _Description;
  private bool _Alarmed = false;
  public event PropertyChangedEventHandler? PropertyChanged;

  /// <summary>
  /// Set only by the constructor.
  /// </summary>
  public string Tag { get; private set; }

  public string Description
  {
    get => _Description;
    set
    {
      if (_Description != value)
      {
        _Description = value;
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Description)));
      }
    }
  }
  public bool Enabled { get; set; }
  public bool Min { get; set; }
  public bool Max { get; set; }
  public Color? ForeColorAuto
  {
    get => _ForeColorAuto;
    set
    {
      // Only a real change raises events, so assigning the same color twice sends nothing.
      if (_ForeColorAuto != value)
      {
        _ForeColorAuto = value;
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ForeColorAuto)));
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ForeColorHex)));
      }
    }
  }
  public Color? ForeColorUser
  {
    get => _ForeColorUser;
    set
    {
      if (_ForeColorUser != value)
      {
        _ForeColorUser = value;
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ForeColorUser)));
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ForeColorHex)));
      }
    }
  }
  /// <summary>
  /// With no user color and an opaque red automatic color (A=255, R=255, G=0, B=0), this gives
  /// "#FFFF0000".
  /// </summary>
  public string ForeColorHex
  {
    get
    {
      if (ForeColorUser is Color col1)
      {
        return $"#{col1.A:X2}{col1.R:X2}{col1.G:X2}{col1.B:X2}";
      }
      if (ForeColorAuto is Color col2)
      {
        return $"#{col2.A:X2}{col2.R:X2}{col2.G:X2}{col2.B:X2}";
      }
      return $"#0000";
    }
  }
  public string ChartTypeString { get; set; }
  public int LineThickness { get; set; }
  public bool SecondaryYAxe { get; set; }
  public string MeasUnit { get; set; }
  public string Value
  {
    get => _Value;
    set
    {
      if (_Value != value)
      {
        _Value = value;
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Value)));
      }
    }
  }
  public bool Alarmed
  {
    get => _Alarmed;
    set
    {
      if (_Alarmed != value)
      {
        _Alarmed = value;
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Alarmed)));
      }
    }
  }

  /// <summary>
  /// Value is not assigned here, so it stays null until set.
  /// </summary>
  public ChartSeriesConfig(string tag, string description, string measUnit)
  {
    Tag = tag;
    Description = description;
    MeasUnit = measUnit;
    Enabled = true;
    Min = true;
    Max = true;
    ForeColorUser = null;
    ForeColorAuto = null;
    ChartTypeString = "Line";
    LineThickness = 2;
    SecondaryYAxe = false;
  }
}
