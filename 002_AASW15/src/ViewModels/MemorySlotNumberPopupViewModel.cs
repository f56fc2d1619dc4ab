/*
 * Defines a popup view model with no members of its own, so all its state and behavior come from
 * BasePopupViewModel.
 */
using AASW15.Functions;
using AASW15.Interfaces;
using AASW15.Services;
using EllaLio.Core;
using MITEVEX.Utility.Core;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Extensions.Logging;
using System.Runtime.CompilerServices;

namespace AASW15.ViewModels
{
    public class MemorySlotNumberPopupViewModel:BasePopupViewModel
    {
        #region constructors
        /// <summary>
        /// Forwards every injected service to the base constructor in the base's parameter order,
        /// which takes the dialog before the UI service.
        /// </summary>
        public MemorySlotNumberPopupViewModel(ILoggerFactory logProvider,
                                               IShellNavigationService navigation,
                                               IUtilInfo util,
                                               IMessenger messenger,
                                               IPrefService prefs,
                                               IUIDialog uiDialog,
                                               IUIService uiService,
                                               IVComService vCom) :
                            base(logProvider, navigation, util, messenger, prefs, uiDialog,
                                uiService,vCom)
        {

        }



        #endregion constructors
    }
}
