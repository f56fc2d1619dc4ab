/*
 * Supplies constant values for an import screen's bindings: header text, a selection count of 2, a
 * busy flag, progress 33 and the Kx text taken from Constants.
 */
using static EllaLio.Core.Data.Analyzer.DataStructs;
using EllaLio.Core.Data.Analyzer;
using EllaLio.Core.K2.Data.Analyzer;
using MITEVEX.Lang.Core;
using System;
using System.Collections.ObjectModel;
using AASW15.Functions;

namespace AASW17.DesignData
{
    public class AnalysesImportViewModelDD
    {
        ObservableCollection<Record> _Recs;

        public AnalysesImportViewModelDD() : base()
        {
            _Recs = new ObservableCollection<Record>();
            // Runs for i = 1 to 5; each pass builds an empty K2 record numbered i, with client
            // text ending in i and the same recording date fields.
            for (ushort i = 1; i < 6; i++)
            {
                Record record = Record.FromEmpty(e_AnalyzerType.K2, i);

                record.Client = "pippo" + i.ToString();
                record.RecordingDate = new DATE
                {
                    day = 22,
                    hrs = 12,
                    min = 45,
                    mth = 6,
                    sec = 59,
                    yer = 19
                };
            }
        }

        public string HeaderText => "Import";

        public ObservableCollection<Record> Recs => _Recs;

        public int AnalysesSelectedCount => 2;

        public bool SomethingSelected => true;

        public bool IsBusy => true;

        public int Progress => 33;

        public string Kx => Constants.Kx;
    }
}
