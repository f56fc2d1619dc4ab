/*
 * Provides a charts screen model with fixed content: a list of printable measures, a list of chart
 * series settings, and flags and labels that are either constants or looked up from
 * LanguageManager by numeric index. Both lists are built once in the constructor, and each read
 * returns the same collection instance. Because of that, the chart button flag follows any change
 * a caller makes to Measures.
 */
using EllaLio.Core.Data.Models;
using EllaLio.Core.Report;
using AASW15.Models.Charts;
using MITEVEX.Lang.Core;
using MITEVEX.Lang;
using System.Collections.ObjectModel;
using System.Drawing;

namespace AASW17.DesignData
{
    public class ChartsViewModelDD
    {
        /// <summary>
        /// Backing list for Measures, filled with fourteen entries in the constructor, many of them
        /// repeated rows.
        /// </summary>
        private ObservableCollection<PrintMeasure> _PrintMeasures;
        /// <summary>
        /// Backing list for ChartLinesConfig, filled with twenty-one series in the constructor.
        /// </summary>
        private ObservableCollection<ChartSeriesConfig> _ChartLines;

        public ObservableCollection<PrintMeasure> Measures => this._PrintMeasures;
        public ChartsViewModelDD()
        {
            _PrintMeasures = new ObservableCollection<PrintMeasure>();
            // Value is a string, so a text such as this first entry's sits alongside numeric
            // readings like "88".
            _PrintMeasures.Add(new PrintMeasure() { Name = "Tiraggio", Description = "Tiraggio", Unit = "Kwh/mmH20", Value = "Errore Sensore" });
            _PrintMeasures.Add(new PrintMeasure() { Name = "CO2", Description = "CO2", Unit = "ppm", Value = "88" });
            _PrintMeasures.Add(new PrintMeasure() { Name = "CO(Ref O2 3.54%)", Description = "CO ref O2", Unit = "kg/mmH20", Value = "234230.3" });
            _PrintMeasures.Add(new PrintMeasure() { Name = "CO", Description = "CO", Unit = "kg/mN", Value = "0.3" });
            _PrintMeasures.Add(new PrintMeasure() { Name = "CO", Description = "CO", Unit = "kg/mN", Value = "0.3" });
            _PrintMeasures.Add(new PrintMeasure() { Name = "CO", Description = "CO", Unit = "kg/mN", Value = "0.3" });
            _PrintMeasures.Add(new PrintMeasure() { Name = "CO", Description = "CO", Unit = "kg/mN", Value = "0.3" });
            _PrintMeasures.Add(new PrintMeasure() { Name = "CO", Description = "CO", Unit = "kg/mN", Value = "0.3" });
            _PrintMeasures.Add(new PrintMeasure() { Name = "CO(Ref O2 3.54%)", Description = "CO ref O2", Unit = "kg/mmH20", Value = "234230.3" });
            _PrintMeasures.Add(new PrintMeasure() { Name = "CO", Description = "CO", Unit = "kg/mN", Value = "0.3" });
            _PrintMeasures.Add(new PrintMeasure() { Name = "CO", Description = "CO", Unit = "kg/mN", Value = "0.3" });
            _PrintMeasures.Add(new PrintMeasure() { Name = "CO", Description = "CO", Unit = "kg/mN", Value = "0.3" });
            _PrintMeasures.Add(new PrintMeasure() { Name = "CO", Description = "CO", Unit = "kg/mN", Value = "0.3" });
            _PrintMeasures.Add(new PrintMeasure() { Name = "Tiraggio", Description = "Tiraggio", Unit = "kg/mN", Value = "Errore sensore" });

            //ChartLines
            _ChartLines = new ObservableCollection<ChartSeriesConfig>();
            // Each series gets three constructor strings and then a fixed colour and unit through
            // initializers; the rows from the first O2 onward are identical copies.
            _ChartLines.Add(new ChartSeriesConfig("Tiraggio", "cic", "hPa") { ForeColorUser = Color.Red, MeasUnit = "ppm" });
            _ChartLines.Add(new ChartSeriesConfig("CO2 (Ref O2 3,34%)", "%", "did") { ForeColorUser = Color.Green, MeasUnit = "KWh/mmH2O"});
            _ChartLines.Add(new ChartSeriesConfig("O2", "Ossigfeno", "ppm") { ForeColorUser = Color.Blue, MeasUnit = "%"});
            _ChartLines.Add(new ChartSeriesConfig("O2", "Ossigfeno", "ppm") { ForeColorUser = Color.Blue, MeasUnit = "%"});
            _ChartLines.Add(new ChartSeriesConfig("O2", "Ossigfeno", "ppm") { ForeColorUser = Color.Blue, MeasUnit = "%"});
            _ChartLines.Add(new ChartSeriesConfig("O2", "Ossigfeno", "ppm") { ForeColorUser = Color.Blue, MeasUnit = "%"});
            _ChartLines.Add(new ChartSeriesConfig("O2", "Ossigfeno", "ppm") { ForeColorUser = Color.Blue, MeasUnit = "%"});
            _ChartLines.Add(new ChartSeriesConfig("O2", "Ossigfeno", "ppm") { ForeColorUser = Color.Blue, MeasUnit = "%"});
            _ChartLines.Add(new ChartSeriesConfig("O2", "Ossigfeno", "ppm") { ForeColorUser = Color.Blue, MeasUnit = "%"});
            _ChartLines.Add(new ChartSeriesConfig("O2", "Ossigfeno", "ppm") { ForeColorUser = Color.Blue, MeasUnit = "%"});
            _ChartLines.Add(new ChartSeriesConfig("O2", "Ossigfeno", "ppm") { ForeColorUser = Color.Blue, MeasUnit = "%"});
            _ChartLines.Add(new ChartSeriesConfig("O2", "Ossigfeno", "ppm") { ForeColorUser = Color.Blue, MeasUnit = "%"});
            _ChartLines.Add(new ChartSeriesConfig("O2", "Ossigfeno", "ppm") { ForeColorUser = Color.Blue, MeasUnit = "%"});
            _ChartLines.Add(new ChartSeriesConfig("O2", "Ossigfeno", "ppm") { ForeColorUser = Color.Blue, MeasUnit = "%"});
            _ChartLines.Add(new ChartSeriesConfig("O2", "Ossigfeno", "ppm") { ForeColorUser = Color.Blue, MeasUnit = "%"});
            _ChartLines.Add(new ChartSeriesConfig("O2", "Ossigfeno", "ppm") { ForeColorUser = Color.Blue, MeasUnit = "%"});
            _ChartLines.Add(new ChartSeriesConfig("O2", "Ossigfeno", "ppm") { ForeColorUser = Color.Blue, MeasUnit = "%"});
            _ChartLines.Add(new ChartSeriesConfig("O2", "Ossigfeno", "ppm") { ForeColorUser = Color.Blue, MeasUnit = "%"});
            _ChartLines.Add(new ChartSeriesConfig("O2", "Ossigfeno", "ppm") { ForeColorUser = Color.Blue, MeasUnit = "%"});
            _ChartLines.Add(new ChartSeriesConfig("O2", "Ossigfeno", "ppm") { ForeColorUser = Color.Blue, MeasUnit = "%"});
            _ChartLines.Add(new ChartSeriesConfig("O2", "Ossigfeno", "ppm") { ForeColorUser = Color.Blue, MeasUnit = "%"});

           }

        /// <summary>
        /// These labels are fetched from LanguageManager's indexer at each read, so they follow
        /// whatever language that manager holds at that moment.
        /// </summary>
        public string ChangeViewText => LanguageManager.Instance[3127];
        public bool PauseButtonVisible => true;
        public bool ImportButtonEnabled => true;
        public string StartPauseAnalysisIcon => "analisi_instant";
        public string StartPauseAnalysisText => LanguageManager.Instance[3201];
        public string PumpButtonText => LanguageManager.Instance[3129];

        public bool PumpButtonEnabled => false;
        public bool PumpButtonBusy => false;
        /// <summary>
        /// This is the only property here with a setter; it is an auto-property that starts false.
        /// </summary>
        public bool PrintButtonBusy { get; set; }

        public bool PrintSupportedByAna => false;

        public bool Charts => true;
        /// <summary>
        /// The interpolated value is the constant 120, so this always reads "3/120".
        /// </summary>
        public string DataLoggerStatistics => $"3/{120}";
        /// <summary>
        /// True while Measures holds at least one item; with the fourteen constructor entries it
        /// stays true unless a caller empties the collection.
        /// </summary>
        public bool ChartButtonEnabled => this.Measures.Count > 0;
        public ObservableCollection<ChartSeriesConfig> ChartLinesConfig => this._ChartLines;
    }

}
