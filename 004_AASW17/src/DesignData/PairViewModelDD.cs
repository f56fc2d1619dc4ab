/*
 * Holds a device created from a scan name, plus busy, bootstrap and error state. The parameterless
 * constructor also sets an error text and marks bootstrap done. The string constructor sets only
 * the device, leaving Errors null and Bootstrapped false.
 */
using AASW15.Functions;
using AASW15.Models;
using MITEVEX.Lang.Core;
using System;

namespace AASW17.DesignData
{
    public class PairViewModelDD : BaseViewModelDD
    {
        private bool isBusy;
        private Device analyzer;
        private bool _Bootstrapped;
        private string _Errors;
        public PairViewModelDD() : base()
        {
            this.analyzer = Device.CreateFromScanInfo("Shemist 503");
            this.isBusy = false;

            this.Errors = "Versione firmware non supportata. Aggiornare l'analizzatore";
            this.Bootstrapped = true;
        }
        public PairViewModelDD(string devvice) : base()
        {
            this.analyzer = Device.CreateFromScanInfo(devvice);
        }
        public bool IsBusy { get=>isBusy; set=>isBusy=value; }

        public bool Bootstrapped { get => _Bootstrapped; set => _Bootstrapped = value; }

        public string Errors { get => _Errors; set => _Errors = value; }

        public string ConnectionStatus => "puitto";

        /// <summary>
        /// The null-conditional access returns null instead of throwing when analyzer is null.
        /// </summary>
        public string AnalyzerName => analyzer?.Model;

        public string AnalyzerIcon => analyzer?.Icon;

        /// <summary>
        /// The language text for index 156 or 2919 is joined with a fixed suffix at each read.
        /// </summary>
        public string AnalyzerSerial =>LanguageManager.Instance[156] + " 1234";

        public string AnalyzerFirmware => LanguageManager.Instance[2919] + " V.2.23";

        public int Progress { get; set; }

        public int StopVisible => 14;
    }
}
