/*
 * Supplies fixed analysis settings (mode, data-logger interval, fuels, operators and report
 * formats) on top of the header and poster properties inherited from BaseViewModelDD. The
 * constructor seeds the backing fields and most getters read them. The time-unit, sample-count and
 * schedule properties instead return constants and ignore assignments.
 */
namespace AASW17.DesignData;

using EllaLio.Core.Data.Analyzer;
using EllaLio.Core.Data.Models;
using EllaLio.Core.Report;
using EllaLio.Core.Utils;
using MITEVEX.Lang;
using MITEVEX.Lang.Core;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

public class AnalysisSettingsViewModelDD : BaseViewModelDD
{
	bool _AnalysisValue;
	bool _AnalysisGraph;
	DATA_LOGGER_MODE_ENUM _UniMode;
	FuelLib _Fuel;
	List<FuelLib> _Fuels;
	ushort _UniInterval;
    string _UniIntervalString;
    byte _OperatorSelected;
    Operators _Operators;

	public AnalysisSettingsViewModelDD()
    {
        IsBusy = true;
        _AnalysisValue = true;
        // Order matters here. _AnalysisValue is already true, so the graph flag starts false. Read
        // before that assignment, AnalysisValueData would give false and the graph flag would
        // start true.
        _AnalysisGraph = !AnalysisValueData;
        _UniMode = DATA_LOGGER_MODE_ENUM.MODE;
        // 208 seconds lies inside the MinimumInterval to MaximumInterval range of 5 to 240.
        _UniInterval = 208;
        // The text copy is taken once and gives "208". A later change to DataLoggerIntervalSeconds
        // does not update DataLoggerIntervalString, because the two are separate fields.
        _UniIntervalString = Convert.ToString(_UniInterval);

		// Made with the same ToString call as the first entry of ReportFormats, so the selected
		// string equals that entry.
		ReportFormatSelected = AnalyzerReportType.Pdf.ToString();

        _Fuels = new List<FuelLib>();
        _Fuels.Add(new Fuel(new byte[512]) { Name = "Gas" });
        _Fuels.Add(new Fuel(new byte[512]) { Name = "Petrolio grezzo" });
        _Fuels.Add(new Fuel(new byte[512]) { Name = "Cippato" });
        // Selects the second fuel by reference, so it is the same object that Fuels holds.
        FuelSelected = _Fuels[1];

        _Operators = new Operators(new byte[512]);
        _Operators.Row0 = "Pippo";
        _Operators.Row1 = "Pluto";
        _Operators.Row2 = "Paperino";
        _OperatorSelected = 1;
    }

	public ushort MinimumInterval => 5;

    public ushort MaximumInterval => 240;

	public bool IsBusy { get; set; }

	/// <summary>
	/// With _UniMode set to MODE in the constructor, this reads true. AnalysisModeDataLogger also
	/// reads true, since it only excludes FLOW, while Manual and Periodic read false.
	/// </summary>
	public bool AnalysisModeAutomatic { get => _UniMode == DATA_LOGGER_MODE_ENUM.MODE; set { _AnalysisValue = value; } }

	public bool AnalysisModeManual { get => _UniMode == DATA_LOGGER_MODE_ENUM.MANUAL; set { _AnalysisValue = value; } }

	public bool AnalysisModeDataLogger { get => _UniMode != DATA_LOGGER_MODE_ENUM.FLOW; set { _AnalysisValue = value; } }

	public bool AnalysisModePeriodic { get => _UniMode == DATA_LOGGER_MODE_ENUM.PERIODIC; set { _AnalysisValue = value; } }
    
	public bool AnalysisValueData { get => _AnalysisValue; set { _AnalysisValue = value; } }
    
	public bool AnalysisGraphData { get => _AnalysisGraph; set { _AnalysisGraph = value; } }

	public List<FuelLib> Fuels => _Fuels;

	public FuelLib FuelSelected { get => _Fuel; set { _Fuel = value; } }

	public ushort DataLoggerIntervalSeconds { get => _UniInterval; set => _UniInterval = value; }

    public List<EnumTrans<UNIT_TIME_ENUM>> TimeUnits => Globalization.TimeUnits;

    public UNIT_TIME_ENUM DataLoggerTimeUnit { get => UNIT_TIME_ENUM.UNIT_TIME_min; set {  } }

    public UNIT_TIME_ENUM PeriodicTimeUnit { get => UNIT_TIME_ENUM.UNIT_TIME_h; set {  } }

    public UNIT_TIME_ENUM PeriodicCycleTimeUnit { get => UNIT_TIME_ENUM.UNIT_TIME_s; set {  } }
    
	/// <summary>
	/// Always 3, and the setter body is empty, so DataLoggerSamplesString always gives "3".
	/// </summary>
	public ushort DataLoggerSamples { get => 3; set { 
        } 
    }

	public string DataLoggerSamplesString => DataLoggerSamples.ToString();

	public string DataLoggerIntervalString { get => _UniIntervalString; set { _UniIntervalString = value; } }

	/// <summary>
	/// A new three-item list is built on every read.
	/// </summary>
	public List<string> ReportFormats  => [AnalyzerReportType.Pdf.ToString(), AnalyzerReportType.Excel.ToString(), AnalyzerReportType.Text.ToString()];

	public string ReportFormatSelected { get; set; }

	public string FuelHeaderText => LanguageManager.Instance[264];

	/// <summary>
	/// Wraps the operators' List in a new collection on each read. Adding or removing items in a
	/// returned collection does not affect later reads.
	/// </summary>
	public ObservableCollection<Operator> Operators { get => new ObservableCollection<Operator>(_Operators.List); }

	public byte OperatorSelected { get => _OperatorSelected; set { _OperatorSelected = value; } }

	public string ReportsHeaderText => LanguageManager.Instance[229];

    /// <summary>
    /// Returns the same fixed OLE Automation date on every read and ignores assignments.
    /// </summary>
    public DateTime PeriodicScheduledTime { get => DateTime.FromOADate(0.12); set {} }

	public bool PeriodicScheduled { get => true; set {} }

	public string SettingsSectionTitle => LanguageManager.Instance[3147];

    public string H2PeriodicStartDateCountdown => "12gg 4h 3m 2s";
}
