/*
 * Supplies three menu items plus fixed analyzer, login and version texts. The menu selection
 * starts on the second item, and the setter stores any value without checks.
 */
using AASW15.Functions;
using AASW15.Models;
using MITEVEX.Lang.Core;
using System.Collections.ObjectModel;
namespace AASW17.DesignData
{
    public class MainMasterViewModelDD
    {
        private MainMasterPageMenuItem _MenuSelected;
        public MainMasterViewModelDD()
        {
            MenuItems =new ObservableCollection<MainMasterPageMenuItem>();
            MenuItems.Add(new MainMasterPageMenuItem(0, "Impostazioni", null, null));
            MenuItems.Add(new MainMasterPageMenuItem(2, "Profilo utente", null, null));
            MenuItems.Add(new MainMasterPageMenuItem(3, "Altro", null, null));
            // Index 1 picks the item numbered 2, because the numbers skip 1; the selection is made
            // by position, not by number.
            this._MenuSelected = (MainMasterPageMenuItem)this.MenuItems[1];
        }
        public ObservableCollection<MainMasterPageMenuItem> MenuItems { get; set; }
        public MainMasterPageMenuItem MenuSelected { get=>_MenuSelected; set { _MenuSelected = value; } }

        public bool AnalyzerConnected => true;
        public string AnalyzerName => "Scemist 200";
        public string AnalyzerSerial => "Numero seriale: 18001673";

        /// <summary>
        /// Joins the two literals, giving "Firmware V.2.04".
        /// </summary>
        public string AnalyzerFirmware => $"Firmware " + "V.2.04";

        public string AnalyzerLastBackup => $"Backup: 18/12/2023";

        public string AnalyzerIcon => Constants.Kx;

        public string PairButtonText => "PAIR or UNPAIR?";

        public bool LoggedIn => true;

        public string AppVersion => "V 12321321321321";
        public string AppVersionFull => "Smart GAs V 12321321321321";
    }

}
