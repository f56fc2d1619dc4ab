using AASW15.Interfaces;
using AASW15.Localization;
using AASW15.Services;
using MITEVEX.Lang.Core;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Extensions.Logging;

namespace AASW15.ViewModels;

public class PrintModePopupViewModel : BasePopupViewModel
{
    public PrintModePopupViewModel(ILoggerFactory logProvider, IShellNavigationService navigation, IUtilInfo util, IMessenger messenger, IPrefService prefs, IUIDialog uiDialog, IUIService uiService, IVComService vCom
#if J1_LITE
        , IOtgArqaService otgArqaService
#endif
        ) : base(logProvider, navigation, util, messenger, prefs, uiDialog, uiService, vCom
#if J1_LITE
                , otgArqaService
#endif
            )
    {
    }
}
