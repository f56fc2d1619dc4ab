/*
 * A popup view model that adds no members of its own: its constructor passes the injected logging,
 * navigation, messaging, prefs, dialog, UI and VCom services to BasePopupViewModel.
 */
using AASW15.Functions;
using AASW15.Interfaces;
using AASW15.Services;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Extensions.Logging;
using Microsoft.Maui.Controls;
using Logger = MITEVEX.Utility.Core.Logger;

namespace AASW15.ViewModels
{
    public class SampleNotesPopupViewModel : BasePopupViewModel
    {

        public SampleNotesPopupViewModel(ILoggerFactory logProvider, IShellNavigationService navigation, IUtilInfo util, IMessenger messenger,
                                    IPrefService prefs, IUIDialog uiDialog, IUIService uiService, IVComService vCom)
                    : base(logProvider, navigation, util, messenger, prefs, uiDialog, uiService, vCom)
        {
        }
    }
}
