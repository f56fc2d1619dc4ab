/*
 * Supplies sample data for a sample-editing screen: a customer, a sample built for it, and a long
 * list of printable measures with one preselected. Measures and SelectedMeasure come from that
 * list, Notes reads and writes straight through to the sample, and Number formats the sample
 * number with localized text.
 */
using EllaLio.Core.Data.Analyzer;
using EllaLio.Core.Data.Models;
using EllaLio.Core.K2.Data.Analyzer;
using AASW15.Models;
using AASW17.tab;
using MITEVEX.Lang.Core;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace AASW17.DesignData
{
    public class AnalysisEditSampleViewModelDD
    {
        TabSample _Sample;
        /// <summary>
        /// A plain List, so entries added after construction raise no collection-change
        /// notification to bindings.
        /// </summary>
        List<PrintMeasure> _PrintMeasures;
        PrintMeasure? _SelectedMeas;

        public AnalysisEditSampleViewModelDD()
        {
            // The customer exists only to be passed to the TabSample created at the end; its Id is
            // 0 and its Date one minute before construction.
            TabCustomer cus = new TabCustomer(e_AnalyzerType.K3, "Chemist 701", "1232", null, "mario", "Rossi", "Newtown\r\naddress2\r\naddress 3", "012345678", null, "BAXA", "via piapp\r\nba2\r\nEMA", "007", "note longheeeeeee . . ..", null, null, null, null, null, null, null, null, false) { Date = DateTime.Now.AddMinutes(-1), Id = 0 };
            _PrintMeasures = new List<PrintMeasure>();
            // Value is a string, so an entry can carry message text instead of digits, as this one
            // does.
            _PrintMeasures.Add(new PrintMeasure { Name = "Tiraggio", Description = "Tiraggio", Unit = "Kwh/mmH20", Value = "Errore Sensore" });
            _PrintMeasures.Add(new PrintMeasure { Name = "CO2", Description = "CO2", Unit = "ppm", Value = "88" });
            // Taken after two adds, so index 1 is the CO2 entry with value 88; moving this line
            // above the second add would throw ArgumentOutOfRangeException.
            _SelectedMeas = _PrintMeasures[1];
            _PrintMeasures.Add(new PrintMeasure { Name = "CO(Ref O2 3.54%)", Description = "CO ref O2", Unit = "kg/mmH20", Value = "234230.3" });
            _PrintMeasures.Add(new PrintMeasure { Name = "CO", Description = "CO", Unit = "kg/mN", Value = "0.3" });
            // The same measure records repeat in blocks; 42 entries are added in all, many of them
            // identical.
            _PrintMeasures.Add(new PrintMeasure { Name = "CO", Description = "CO", Unit = "kg/mN", Value = "0.3" });
            _PrintMeasures.Add(new PrintMeasure { Name = "CO", Description = "CO", Unit = "kg/mN", Value = "0.3" });
            _PrintMeasures.Add(new PrintMeasure { Name = "CO", Description = "CO", Unit = "kg/mN", Value = "0.3" });
            _PrintMeasures.Add(new PrintMeasure { Name = "CO", Description = "CO", Unit = "kg/mN", Value = "0.3" });
            _PrintMeasures.Add(new PrintMeasure { Name = "CO(Ref O2 3.54%)", Description = "CO ref O2", Unit = "kg/mmH20", Value = "234230.3" });

            _PrintMeasures.Add(new PrintMeasure { Name = "CO", Description = "CO", Unit = "kg/mN", Value = "0.3" });
            _PrintMeasures.Add(new PrintMeasure { Name = "CO", Description = "CO", Unit = "kg/mN", Value = "0.3" });
            _PrintMeasures.Add(new PrintMeasure { Name = "CO", Description = "CO", Unit = "kg/mN", Value = "0.3" });
            _PrintMeasures.Add(new PrintMeasure { Name = "CO", Description = "CO", Unit = "kg/mN", Value = "0.3" });
            _PrintMeasures.Add(new PrintMeasure { Name = "Tiraggio", Description = "Tiraggio", Unit = "kg/mN", Value = "Errore sensore" });

            _PrintMeasures.Add(new PrintMeasure { Name = "Tiraggio", Description = "Tiraggio", Unit = "Kwh/mmH20", Value = "Errore Sensore" });
            _PrintMeasures.Add(new PrintMeasure { Name = "CO2", Description = "CO2", Unit = "ppm", Value = "88" });
            _PrintMeasures.Add(new PrintMeasure { Name = "CO(Ref O2 3.54%)", Description = "CO ref O2", Unit = "kg/mmH20", Value = "234230.3" });
            _PrintMeasures.Add(new PrintMeasure { Name = "CO", Description = "CO", Unit = "kg/mN", Value = "0.3" });
            _PrintMeasures.Add(new PrintMeasure { Name = "CO", Description = "CO", Unit = "kg/mN", Value = "0.3" });
            _PrintMeasures.Add(new PrintMeasure { Name = "CO", Description = "CO", Unit = "kg/mN", Value = "0.3" });
            _PrintMeasures.Add(new PrintMeasure { Name = "CO", Description = "CO", Unit = "kg/mN", Value = "0.3" });
            _PrintMeasures.Add(new PrintMeasure { Name = "CO", Description = "CO", Unit = "kg/mN", Value = "0.3" });
            _PrintMeasures.Add(new PrintMeasure { Name = "CO(Ref O2 3.54%)", Description = "CO ref O2", Unit = "kg/mmH20", Value = "234230.3" });
            _PrintMeasures.Add(new PrintMeasure { Name = "CO", Description = "CO", Unit = "kg/mN", Value = "0.3" });
            _PrintMeasures.Add(new PrintMeasure { Name = "CO", Description = "CO", Unit = "kg/mN", Value = "0.3" });
            _PrintMeasures.Add(new PrintMeasure { Name = "CO", Description = "CO", Unit = "kg/mN", Value = "0.3" });
            _PrintMeasures.Add(new PrintMeasure { Name = "CO", Description = "CO", Unit = "kg/mN", Value = "0.3" });
            _PrintMeasures.Add(new PrintMeasure { Name = "Tiraggio", Description = "Tiraggio", Unit = "kg/mN", Value = "Errore sensore" });

            _PrintMeasures.Add(new PrintMeasure { Name = "Tiraggio", Description = "Tiraggio", Unit = "Kwh/mmH20", Value = "Errore Sensore" });
            _PrintMeasures.Add(new PrintMeasure { Name = "CO2", Description = "CO2", Unit = "ppm", Value = "88" });
            _PrintMeasures.Add(new PrintMeasure { Name = "CO(Ref O2 3.54%)", Description = "CO ref O2", Unit = "kg/mmH20", Value = "234230.3" });
            _PrintMeasures.Add(new PrintMeasure { Name = "CO", Description = "CO", Unit = "kg/mN", Value = "0.3" });
            _PrintMeasures.Add(new PrintMeasure { Name = "CO", Description = "CO", Unit = "kg/mN", Value = "0.3" });
            _PrintMeasures.Add(new PrintMeasure { Name = "CO", Description = "CO", Unit = "kg/mN", Value = "0.3" });
            _PrintMeasures.Add(new PrintMeasure { Name = "CO", Description = "CO", Unit = "kg/mN", Value = "0.3" });
            _PrintMeasures.Add(new PrintMeasure { Name = "CO", Description = "CO", Unit = "kg/mN", Value = "0.3" });
            _PrintMeasures.Add(new PrintMeasure { Name = "CO(Ref O2 3.54%)", Description = "CO ref O2", Unit = "kg/mmH20", Value = "234230.3" });
            _PrintMeasures.Add(new PrintMeasure { Name = "CO", Description = "CO", Unit = "kg/mN", Value = "0.3" });
            _PrintMeasures.Add(new PrintMeasure { Name = "CO", Description = "CO", Unit = "kg/mN", Value = "0.3" });
            _PrintMeasures.Add(new PrintMeasure { Name = "CO", Description = "CO", Unit = "kg/mN", Value = "0.3" });
            _PrintMeasures.Add(new PrintMeasure { Name = "CO", Description = "CO", Unit = "kg/mN", Value = "0.3" });
            _PrintMeasures.Add(new PrintMeasure { Name = "Tiraggio", Description = "Tiraggio", Unit = "kg/mN", Value = "Errore sensore" });


            // Built last, from the customer above; Notes and Number read from this object, so it
            // must exist before they are used.
            _Sample = new TabSample(cus, null,
                    1, DateTime.Now, null, 55, null,
                    66, "notessss") ;
        }

        /// <summary>
        /// Fixed text; no date from the sample is formatted.
        /// </summary>
        public string DateFormatted => $"1/1/1";

        /// <summary>
        /// Returns the list instance itself, not a copy, so a caller that changes it changes what
        /// later reads see.
        /// </summary>
        public List<PrintMeasure> Measures => _PrintMeasures;

        /// <summary>
        /// Read-only; nothing here changes the selection after the constructor.
        /// </summary>
        public PrintMeasure? SelectedMeasure => _SelectedMeas;

        /// <summary>
        /// No backing field: reads and writes go straight to _Sample.Notes.
        /// </summary>
        public string? Notes { get => _Sample.Notes; set => _Sample.Notes = value; }

        /// <summary>
        /// Prefixes localized text 3127 and a colon; a Number equal to ushort.MaxValue (65535) is
        /// shown as localized text 1132, any other as digits, e.g. Number 7 gives "&lt;text
        /// 3127&gt;: 7". With a null _Sample the comparison is false and the number part is null,
        /// so only the prefix and colon remain.
        /// </summary>
        public string? Number => $"{LanguageManager.Instance[3127]/*Sample*/}: {(_Sample?.Number == ushort.MaxValue ? LanguageManager.Instance[1132] : _Sample?.Number.ToString())}";
        
    }
}
