/*
 * Backs the about and license screen: it exposes version, protocol, build and localized strings
 * for display, and an unlock command that passes the entered key to LicenseLevelManager. When the
 * key is accepted, the command stores it in preferences and broadcasts a MessageLicenseChanged.
 * OnAppearing subscribes this view model to that message, so LicenseLevelCurrent is re-raised and
 * its text re-read from the license manager. IsBusy is set for the length of the unlock attempt.
 */
using System;
using MITEVEX.ACL;
using MITEVEX.Lang.Core;
using MITEVEX.Utility.Core;
using System.Windows.Input;
using AASW15.Functions;
using AASW15.Interfaces;
using AASW15.Services;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Extensions.Logging;
using Microsoft.Maui.Controls;

using EllaLio.Core.Data.Analyzer;


namespace AASW15.ViewModels.WPF {
    public class AboutViewModel : BaseContentViewModel {
        private bool _IsBusy;

        /// <summary>
        /// Constructor.
        /// </summary>
        public AboutViewModel(ILoggerFactory logP, IUtilInfo util, IMessenger messenger, IPrefService prefs, IUIService uiService,
            IUIDialog dialog, IShellNavigationService navigation, IVComService vcomService)
            : base(logP, navigation, util, messenger, prefs, uiService, dialog, vcomService, true) {
        }

        /// <summary>
        ///    Overrides.
        /// </summary>
        public override void OnAppearing() {
            base.OnAppearing();
            // The handler only raises a change notification, so the bound label re-reads the
            // current level from LicenseLevelManager rather than from the message.
            SubscribeOnMainThread<MessageLicenseChanged>(LicenseChanged, "AboutVM");
        }

        private void LicenseChanged(MessageLicenseChanged msg) {
            OnPropertyChanged("LicenseLevelCurrent");
        }

        /// <summary>
        ///     Properties
        /// </summary>
        public string AppCode => LicenseLevelManager.Instance.AppCode;

        public string LicenseKey {
            get; set;
        }

        public string LicenseLevelCurrent {
            get {
                // Maps the singleton's current license to a localized label; NoLicense and any
                // other LicenseType value fall to the same default text.
                switch (LicenseLevelManager.Instance.License) {
                    case LicenseType.Full:
                        return LanguageManager.Instance[856];

                    case LicenseType.OnlyDeviceInformation:
                        return LanguageManager.Instance[857];

                    case LicenseType.NoLicense:
                    default:
                        return LanguageManager.Instance[855];
                }
            }
        }


        public bool IsBusy {
            get { return _IsBusy; }
            set { SetProperty(ref _IsBusy, value); }
        }

        public string Program {
            get { return LanguageManager.Instance[3007]; }
        }

        public string SWV {
            // Prefixes the version from the injected IUtilInfo with "V ", so if it returns 1.2.3
            // the view shows "V 1.2.3".
            get { return "V " + _UtilInfo.GetVersionNumber(); }
        }
        public string Protocol { get => AASW15.Functions.Constants.PROTOCOL_NUMBER; }
        public string Build { get => AASW15.Functions.Constants.SVN_NUMBER; }

        /// <summary>
        /// S1 through S5 differ only in the text id passed to LangConsts.CompanyAddress, and each
        /// passes DealerOrLocale cast to a nullable byte.
        /// </summary>
        public string S1 { get => LangConsts.CompanyAddress(3000, (byte?)DealerOrLocale); }

        public string S2 { get => LangConsts.CompanyAddress(3001, (byte?)DealerOrLocale); }

        public string S3 { get => LangConsts.CompanyAddress(3002, (byte?)DealerOrLocale); }

        public string S4 { get => LangConsts.CompanyAddress(3003, (byte?)DealerOrLocale); }

        public string S5 { get => LangConsts.CompanyAddress(3004, (byte?)DealerOrLocale); }




        /// <summary>
        ///     Commands
        /// </summary>

        public ICommand UnlockCommand => new Command(() => {
            try {
                IsBusy = true;

                // ChangeLicense returns true for an accepted key, and only then is the key saved
                // under Prefs.APP_LICENSE_KEY and the change broadcast.
                var status = LicenseLevelManager.Instance.ChangeLicense(LicenseKey);

                if (status) {
                    _Prefs.Set<Prefs.APP_LICENSE_KEY>(LicenseKey);
                    _Messenger.Send(new MessageLicenseChanged(this), 0);

                    PromptToast(LanguageManager.Instance[859]);
                }
                else {
                    PromptToast(LanguageManager.Instance[858]);
                }

                // The entry is cleared after both acceptance and rejection; LicenseKey is an
                // auto-property with no notification, so the explicit OnPropertyChanged is what
                // empties the bound field.
                LicenseKey = "";
                OnPropertyChanged("LicenseKey");
            }
            catch (Exception ex) {
                // Failures in the license check or the preference write are only logged; the
                // finally block still clears IsBusy.
                Logger.E("About.Unlock", ex, "UnlockCommand");
            }
            finally {
                IsBusy = false;
            }
        });
    }
}
