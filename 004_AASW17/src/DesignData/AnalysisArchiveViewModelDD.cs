/*
 * Supplies sample values for an archive screen: eight customer analyses, a preset search term and
 * constant selection, progress and upload values. Most members return constants; only SearchTerm
 * keeps what is written to it.
 */
using EllaLio.Core.Data.Analyzer;
using EllaLio.Core.K2.Data.Analyzer;
using AASW15.Models;
using AASW17.tab;
using AASW17.ViewModels;
using MITEVEX.Lang.Core;
using SW.Log.W10;
using System;
using System.Collections.ObjectModel;

namespace AASW17.DesignData
{
    public class AnalysisArchiveViewModelDD
    {
        ObservableCollection<TabCustomer> _AnalysesOrdered;
        string? _SearchTerm;

        /// <summary>
        /// Public field, not a property, fixed at true.
        /// </summary>
        public bool Connected = true;

        public AnalysisArchiveViewModelDD() : base()
        {
            _AnalysesOrdered = new ObservableCollection<TabCustomer>();
            // Five K2 entries for i = 1 to 5; only the localized name text changes with i, every
            // other argument is identical and no Date is set here.
            for (int i = 1; i < 6; i++)
                _AnalysesOrdered.Add(new TabCustomer(e_AnalyzerType.K2, "Chemist 500", "1234", null, LanguageManager.Instance[500] + " 10/" + i.ToString() + "/2019 test", "Surname", "Address\r\naddress2\r\naddress 3", "012345678", null, "BAXA", "via piapp\r\nba2\r\nBurner", "2222", "nuet", null, null, null, null, null, null, null, null, false));
            // The three K3 entries set Date to one day, one hour and one minute before
            // construction, so each has a different age relative to now.
            _AnalysesOrdered.Add(new TabCustomer(e_AnalyzerType.K3, "Chemist 901", "1234", null, "mario", "Bianchi", "Sampletown\r\naddress2\r\naddress 3", "012345678", null, "BAXA", "via piapp\r\nba2\r\nBaxi", "2222", "noare", null, null, null, null, null, null, null, null, false) { Date = DateTime.Now.AddDays(-1) });        
            _AnalysesOrdered.Add(new TabCustomer(e_AnalyzerType.K3, "Chemist 601", "1232", null, "mario", "Verdi", "Roma\r\naddress2\r\naddress 3", "012345678", null, "BAXA", "via piapp\r\nba2\r\nLamborghini", "123423", "nota", null, null, null, null, null, null, null, null, false) { Date = DateTime.Now.AddHours(-1) });
         
            _AnalysesOrdered.Add(new TabCustomer(e_AnalyzerType.K3, "Chemist 701", "1232", null, "mario", "Rossi", "Newtown\r\naddress2\r\naddress 3", "012345678", null, "BAXA", "via piapp\r\nba2\r\nEMA", "007", "notino", null, null, null, null, null, null, null, null, false) { Date = DateTime.Now.AddMinutes(-1) });
         
            _SearchTerm = "pandolgo";
        }

        public string HeaderText => "Archive";

        public ObservableCollection<TabCustomer> Analyses => _AnalysesOrdered;

        public string? SearchTerm
        {
            get => _SearchTerm;
            set => _SearchTerm = value;
        }

        public int AnalysesSelectedCount => 2;

        public bool SomethingSelected => true;

        public int Progress => 33;

        public string Kx => "Kx";

        /// <summary>
        /// The setters are empty, so a binding that writes Uploading or UploadProgress changes
        /// nothing and the getters keep returning true and 45.
        /// </summary>
        public bool Uploading { get => true; set { } }
        public int UploadProgress { get => 45; set { } }
        public string UploadDetail => "Record#1Samples=2 100%";
    }
}
