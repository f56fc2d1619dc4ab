using AASW15.Interfaces;
using AASW15.Services;
using MITEVEX.Lang.Core;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Extensions.Logging;

namespace AASW15.ViewModels;

/// <summary>
/// The home (summary) menu page: the root route that login, registration, settings and the master
/// menu return to by its name.
/// </summary>
public class SummaryMenuViewModel : BaseContentViewModel
{
    public SummaryMenuViewModel(ILoggerFactory logP, IUtilInfo util, IShellNavigationService navigation, IMessenger messenger, IPrefService prefs, IUIService uiService, IUIDialog dialog, IVComService vcomService) :
                base(logP, navigation, util, messenger, prefs, uiService, dialog, vcomService, true)
    {
        HeaderText = LanguageManager.Instance[3102];
    }
}
