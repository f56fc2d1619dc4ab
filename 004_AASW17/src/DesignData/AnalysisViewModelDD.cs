/*
 * Provides fixed content for the analysis screen: fourteen measure rows, twenty-eight chart series
 * settings, and constant flags, icon names and texts for buttons, status indicators, alarm and
 * note areas. The constructor fills both collections once. Measures and ChartLinesChoosen then
 * return those same instances on every read, and ChartButtonEnabled is the only flag computed from
 * them. Localised labels come from LanguageManager by numeric key, while other strings are
 * literal. PrintButtonBusy is the only property that keeps an assigned value.
 */
namespace AASW17.DesignData;

using EllaLio.Core.Data.Models;
using EllaLio.Core.Report;
using AASW15.Models.Charts;
using MITEVEX.Lang.Core;
using System.Collections.ObjectModel;
using System.Drawing;

public class AnalysisViewModelDD
{
	/// <summary>
	/// Built in the constructor and exposed unchanged through Measures. Readers see the rows in the
	/// order of the Add calls.
	/// </summary>
	ObservableCollection<PrintMeasure> _PrintMeasures;
    ObservableCollection<ChartSeriesConfig> _ChartLines;

	public AnalysisViewModelDD()
	{
		_PrintMeasures = new ();
		// The only row with Alarmed set. Its value is short error text rather than a number, as is
		// the last row's.
		_PrintMeasures.Add(new PrintMeasure() { Name = "Tiraggio", Description = "Tiraggio", Unit = "mg/kWh", Value = "Err.", Alarmed = true });
		_PrintMeasures.Add(new PrintMeasure() { Name = "CO2", Description = "CO2", Unit = "ppm", Value = "88" });
		_PrintMeasures.Add(new PrintMeasure() { Name = "CO(Ref O2 3.54%)", Description = "CO ref O2", Unit = "kg/mmH20", Value = "234230.3" });

		// Value is a string, so this row carries text where its neighbours carry numbers.
		_PrintMeasures.Add(new PrintMeasure() { Name = "CO", Description = "CO", Unit = "kg/mN", Value = "Limite superiore" });
		_PrintMeasures.Add(new PrintMeasure() { Name = "CO", Description = "CO", Unit = "kg/mN", Value = "0.3" });
		_PrintMeasures.Add(new PrintMeasure() { Name = "CO", Description = "CO", Unit = "kg/mN", Value = "0.3" });
		_PrintMeasures.Add(new PrintMeasure() { Name = "CO", Description = "CO", Unit = "kg/mN", Value = "0.3" });

		_PrintMeasures.Add(new PrintMeasure() { Name = "Loss Sens (LHV)", Description = "Loss Sens (LHV)", Unit = "kg/mN", Value = "0.334678" });

		_PrintMeasures.Add(new PrintMeasure() { Name = "CO(Ref O2 3.54%)", Description = "CO ref O2", Unit = "kg/mmH20", Value = "234230.3" });

		_PrintMeasures.Add(new PrintMeasure() { Name = "CO", Description = "CO", Unit = "kg/mN", Value = "0.3" });
		_PrintMeasures.Add(new PrintMeasure() { Name = "CO", Description = "CO", Unit = "kg/mN", Value = "0.3" });
		_PrintMeasures.Add(new PrintMeasure() { Name = "CO", Description = "CO", Unit = "kg/mN", Value = "0.3" });
		_PrintMeasures.Add(new PrintMeasure() { Name = "CO", Description = "CO", Unit = "kg/mN", Value = "0.3" });

		_PrintMeasures.Add(new PrintMeasure() { Name = "Tiraggio", Description = "Tiraggio", Unit = "kg/mN", Value = "Errore sensore" });

        // Twenty-eight series in all: three distinct entries, then twenty-five identical "O2"
        // entries. Each one gets a user fore colour and a measurement unit set after construction.
        _ChartLines = new ObservableCollection<ChartSeriesConfig>();
        // Only this first series also has a Value set.
        _ChartLines.Add(new ChartSeriesConfig("Tiraggio", "tira", "hPa") { ForeColorUser = Color.Red, MeasUnit = "ppm", Value = "1221.12" });
        _ChartLines.Add(new ChartSeriesConfig("CO2 (Ref O2 3,34%)", "%", "das ") { ForeColorUser = Color.Green, MeasUnit = "KWh/mmH2O" });
        _ChartLines.Add(new ChartSeriesConfig("O2", "Ossigeno", "ppm") { ForeColorUser = Color.Blue, MeasUnit = "%" });

		_ChartLines.Add(new ChartSeriesConfig("O2", "Ossigeno", "ppm") { ForeColorUser = Color.Blue, MeasUnit = "%" });
		_ChartLines.Add(new ChartSeriesConfig("O2", "Ossigeno", "ppm") { ForeColorUser = Color.Blue, MeasUnit = "%" });
		_ChartLines.Add(new ChartSeriesConfig("O2", "Ossigeno", "ppm") { ForeColorUser = Color.Blue, MeasUnit = "%" });
		_ChartLines.Add(new ChartSeriesConfig("O2", "Ossigeno", "ppm") { ForeColorUser = Color.Blue, MeasUnit = "%" });
		_ChartLines.Add(new ChartSeriesConfig("O2", "Ossigeno", "ppm") { ForeColorUser = Color.Blue, MeasUnit = "%" });
		_ChartLines.Add(new ChartSeriesConfig("O2", "Ossigeno", "ppm") { ForeColorUser = Color.Blue, MeasUnit = "%" });
		_ChartLines.Add(new ChartSeriesConfig("O2", "Ossigeno", "ppm") { ForeColorUser = Color.Blue, MeasUnit = "%" });
		_ChartLines.Add(new ChartSeriesConfig("O2", "Ossigeno", "ppm") { ForeColorUser = Color.Blue, MeasUnit = "%" });
		_ChartLines.Add(new ChartSeriesConfig("O2", "Ossigeno", "ppm") { ForeColorUser = Color.Blue, MeasUnit = "%" });
		_ChartLines.Add(new ChartSeriesConfig("O2", "Ossigeno", "ppm") { ForeColorUser = Color.Blue, MeasUnit = "%" });

		_ChartLines.Add(new ChartSeriesConfig("O2", "Ossigeno", "ppm") { ForeColorUser = Color.Blue, MeasUnit = "%" });
		_ChartLines.Add(new ChartSeriesConfig("O2", "Ossigeno", "ppm") { ForeColorUser = Color.Blue, MeasUnit = "%" });
		_ChartLines.Add(new ChartSeriesConfig("O2", "Ossigeno", "ppm") { ForeColorUser = Color.Blue, MeasUnit = "%" });
		_ChartLines.Add(new ChartSeriesConfig("O2", "Ossigeno", "ppm") { ForeColorUser = Color.Blue, MeasUnit = "%" });
		_ChartLines.Add(new ChartSeriesConfig("O2", "Ossigeno", "ppm") { ForeColorUser = Color.Blue, MeasUnit = "%" });
		_ChartLines.Add(new ChartSeriesConfig("O2", "Ossigeno", "ppm") { ForeColorUser = Color.Blue, MeasUnit = "%" });
		_ChartLines.Add(new ChartSeriesConfig("O2", "Ossigeno", "ppm") { ForeColorUser = Color.Blue, MeasUnit = "%" });
		_ChartLines.Add(new ChartSeriesConfig("O2", "Ossigeno", "ppm") { ForeColorUser = Color.Blue, MeasUnit = "%" });
		_ChartLines.Add(new ChartSeriesConfig("O2", "Ossigeno", "ppm") { ForeColorUser = Color.Blue, MeasUnit = "%" });
		_ChartLines.Add(new ChartSeriesConfig("O2", "Ossigeno", "ppm") { ForeColorUser = Color.Blue, MeasUnit = "%" });

		_ChartLines.Add(new ChartSeriesConfig("O2", "Ossigeno", "ppm") { ForeColorUser = Color.Blue, MeasUnit = "%" });
		_ChartLines.Add(new ChartSeriesConfig("O2", "Ossigeno", "ppm") { ForeColorUser = Color.Blue, MeasUnit = "%" });
		_ChartLines.Add(new ChartSeriesConfig("O2", "Ossigeno", "ppm") { ForeColorUser = Color.Blue, MeasUnit = "%" });
		_ChartLines.Add(new ChartSeriesConfig("O2", "Ossigeno", "ppm") { ForeColorUser = Color.Blue, MeasUnit = "%" });
		_ChartLines.Add(new ChartSeriesConfig("O2", "Ossigeno", "ppm") { ForeColorUser = Color.Blue, MeasUnit = "%" });
    }

	public ObservableCollection<PrintMeasure> Measures => _PrintMeasures;

    /* Shared cmd parametri */

    public string ChangeViewText => LanguageManager.Instance[3127];

    public bool PauseButtonVisible => true;

    public bool ImportButtonEnabled => true;

	public string StartPauseAnalysisIcon => "analisi_instant";

	public string StartPauseAnalysisText => LanguageManager.Instance[3201];

	public string SampleNotesCommandText => LanguageManager.Instance[3368];

	public string SampleNotesCurrent => "#1";

    public string PumpButtonText => LanguageManager.Instance[3129];

	public bool PumpButtonEnabled => false;

    public bool PumpButtonBusy => false;

	/// <summary>
	/// Auto-property with a working setter, so an assigned value is kept, unlike the fixed flags
	/// around it.
	/// </summary>
	public bool PrintButtonBusy { get; set; }
    
	public bool PrintSupportedByAna => false;

	public bool Charts => false;

	/// <summary>
	/// Follows Charts, so it reads false here. Changing Charts changes both.
	/// </summary>
	public bool ShowChartsForAlarm => Charts;

	public string AZeroCleanIcon => "clean96";


	public string StatusL1L2 => "L1";

	public bool StatusAZero => true;

	public bool StatusClean => false;

	public string DataLoggerStatistics => "3/120";

    /// <summary>
    /// Computed from the list. With fourteen measures it is true, and it turns false only if the
    /// collection is emptied.
    /// </summary>
    public bool ChartButtonEnabled => Measures.Count > 0;

	public string CsvIcon => "csv30";

	/// <summary>
	/// Returns the instance built in the constructor, so changes to it raise the collection's
	/// change notifications for any listener.
	/// </summary>
	public ObservableCollection<ChartSeriesConfig> ChartLinesChoosen => _ChartLines;

	public string ChartsRealtimeIcon => "play48";

	public bool IsPc => false;

	public bool Alarmed => false;

	public string AlarmDescription => "Allarme CO";

    /* H20021 cmd parametri */

	public bool H20020 => true;

	/// <summary>
	/// This class does not derive from BaseViewModelDD. Its two flags are declared here
	/// independently, with values opposite to the base class pair.
	/// </summary>
	public bool H20021 => false;

	public string H2TotalTime => "03:23";

	public string H2Stage => "Registrazione in corso";

	public string H2Cycles => "1/2";

	public string H2PeriodicStartDateCountdown => "Partenza programmata: 3gg 2h";

    /* Note campione */

	public bool SampleNotesSaving => false;

	public bool SampleNotesEnabled => false;

	/// <summary>
	/// The getter always returns the same prompt text, and the empty setter drops assignments.
	/// </summary>
	public string SampleNotes { get => "enter here...";
		set {}
    }
}
