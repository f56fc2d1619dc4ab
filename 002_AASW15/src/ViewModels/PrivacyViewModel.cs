using Microsoft.Maui.Controls;
using System.Windows.Input;
using AASW15.Functions;
using AASW15.Interfaces;
using AASW15.Localization;
using AASW15.Services;
using MITEVEX.Lang.Core;
using MITEVEX.Utility.Core;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Extensions.Logging;

namespace AASW15.ViewModels;

public class PrivacyViewModel : BaseContentViewModel
{
    public PrivacyViewModel(ILoggerFactory logP, IUtilInfo util, IShellNavigationService navigation, IMessenger messenger, IPrefService prefs, IUIService uiService, IUIDialog dialog, IVComService vcomService
#if J1_LITE
        , IOtgArqaService otgArqaService
#endif
) :
                base(logP, navigation, util, messenger, prefs, uiService, dialog, vcomService, true
#if J1_LITE
                , otgArqaService
#endif
                )
    {
        HeaderText = LanguageManager.Instance[LangID.MNUPRIV];
        FooterVisibled = true;
        _LoginPages = true;
    }

    public override void OnAppearing()
    {
        base.OnAppearing();
        NavBarText = null;
        NavBarIcon = null;
    }

    public string TextBefore => Utility.Delinker(LanguageManager.Instance[LangID.LOGIN_PRIVACY_AGRMNT, true], before: true);

    public string TextLink => Utility.Delinker(LanguageManager.Instance[LangID.LOGIN_PRIVACY_AGRMNT, true], linkText: true);

    public string TextUrl => Utility.Delinker(LanguageManager.Instance[LangID.LOGIN_PRIVACY_AGRMNT, true], linkUrl: true);

    public string TextAfter => Utility.Delinker(LanguageManager.Instance[LangID.LOGIN_PRIVACY_AGRMNT, true], after: true);

    public ICommand UrlClickCommand
    {
        get
        {
            return new Command<string>(async (url) =>
            {
                try
                {
                    await _Dialog.OpenBrowserAsync(url);
                }
                catch { };
            });
        }
    }
}
