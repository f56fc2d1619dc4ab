/*
 * A connection-start screen. Opening it drops any current pairing and stops the session. Its
 * commands either open the scan screen for a chosen link layer or return to the main screen.
 * Failures in each handler are logged and not passed on.
 */
using System;
using System.Windows.Input;
using static AASW15.Functions.Prefs;
using AASW15.Interfaces;
using AASW15.Services;
using Microsoft.Extensions.Logging;
using CommunityToolkit.Mvvm.Messaging;
using MITEVEX.J1Comm;
using MITEVEX.Lang.Core;
using MITEVEX.Utility.Core;
using MITEVEX.VCom;
using Logger = MITEVEX.Utility.Core.Logger;
using Microsoft.Maui.Controls;

namespace AASW15.ViewModels.WPF
{
    ///<summary> PairDev management View </summary> 
    public class FindViewModel : BaseContentViewModel
	{
        public FindViewModel(ILoggerFactory logP, IUtilInfo util, IShellNavigationService navigation, IMessenger messenger, IPrefService prefs, IUIService uiService, IUIDialog dialog, IVComService vcomService) 
            :base(logP, navigation,util, messenger, prefs, uiService, dialog, vcomService, true)
        {
            HeaderText = LanguageManager.Instance[3103]; //PC Connection
            FooterVisibled = true;
        }

        public override void OnAppearing()
        {
            try
            {
                _SessionService.Unpair();
                // Unpairs and stops the session before the base appearing logic runs. If either
                // call throws, the exception is logged and the base call is skipped.
                _SessionService.Stop("FindVM", false);
                base.OnAppearing();
            }
            catch(Exception ex)
            {
                Logger.E("Find.Appearing error", ex);
            }
        }

        #region Commands

        public ICommand FindCommand => new Command<string>(GoToScan);
        public ICommand HomeCommand => new Command(GoToHome);

        #region ButtonCommands
        private void GoToScan(string layer)
        {
            try
            {
                // Remembers the raw selection and stores an empty string when no layer was given.
                _Prefs.Set<APP_PC_SCAN_TYPE>(layer??"");

                // "BT" maps to Bluetooth and "USB" to USB. Anything else, null included, keeps the
                // current VCom layer, or USB when there is no service or VCom.
                var vcomlayer = layer == "BT" ? e_VComLayer.Bluetooth
                    : layer == "USB" ? e_VComLayer.USB
                    : _VComService?.VCom?.Layer ?? e_VComLayer.USB;

                // Navigate to Pairing screen
                _shellNavigationService.NavigateToAsync(nameof(ScanViewModel), 
                    new ShellNavigationQueryParameters { ["extra"] = new ScanParameter(vcomlayer, layer) });
            }
            catch (Exception ex)
            {
                Logger.E("GotoScan.Generic", ex, "GoToScan");
            }
        }

        private void GoToHome()
        {
            try
            {
                // Passes the currently paired device to the main-screen dialog.
                _Dialog.Main(_shellNavigationService, _SessionService.PairedDevice);
            }
            catch (Exception ex)
            {
                Logger.E("GotoHome.Generic", ex, "GoToHome");
            }
        }
        #endregion
        #endregion
    }
}
