/*
 * Supplies the text and link handling for a marketing page grouped with the login pages. The
 * constructor sets its header and footer. Four properties each pass the same localized string to
 * Utility.Delinker with a single flag set, giving the text before the link, the link text, the URL
 * and the text after. UrlClickCommand opens a URL in the browser.
 */
using AASW15.Interfaces;
using AASW15.Services;
using CommunityToolkit.Mvvm.Messaging;
using MITEVEX.Lang.Core;
using MITEVEX.Utility.Core;
using AASW15.Functions;
using EllaLio.Core.Data.Analyzer;
using EllaLio.Core;
using Microsoft.Extensions.Logging;
using Microsoft.Maui.Controls;
using System;
using System.Runtime.CompilerServices;
using System.Windows.Input;


namespace AASW15.ViewModels
{
    public class MarketingViewModel : BaseContentViewModel
    {
        public MarketingViewModel(ILoggerFactory logP,
                                IUtilInfo util,
                                IShellNavigationService navigation,
                                IMessenger messenger,
                                IPrefService prefs,
                                IUIService uiService,
                                IUIDialog dialog,
                                IVComService vcomService) :
                            base(logP, navigation, util, messenger, prefs, uiService, dialog, vcomService, true)   
        {
            HeaderText = LanguageManager.Instance[3176];
            FooterVisibled = true;
            // Flags this view model as one of the login pages, alongside the visible footer.
            _LoginPages = true;
        }

        public override void OnAppearing()
        {
            base.OnAppearing();
            // Cleared after the base call, so these values are the ones left in place for this
            // page.
            NavBarText = null;
            NavBarIcon = null;
        }
        public string TextBefore
        {
            // Only the first of the four Delinker flags is set here; the other properties move the
            // single true flag to select the link text, the URL and the trailing text.
            get { return Utility.Delinker(LanguageManager.Instance[3175, true], true, false, false, false); }
        }
        public string TextLink
        {
            get { return Utility.Delinker(LanguageManager.Instance[3175, true], false, true, false, false); }
        }
        public string TextUrl
        {
            get { return Utility.Delinker(LanguageManager.Instance[3175, true], false, false, true, false); }
        }
        public string TextAfter
        {
            get { return Utility.Delinker(LanguageManager.Instance[3175, true], false, false, false, true); }
        }

        #region Commands
        public ICommand UrlClickCommand
        {
            get
            {
                // The URL comes from the command parameter bound in the view and is opened through
                // the dialog service.
                return new Command<string>(async (url) =>
                {
                    await _Dialog.OpenBrowserAsync(url);
                });
            }
        }
        #endregion Commands
    }
}
