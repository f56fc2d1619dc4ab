/*
 * Gives a dialog a view model whose only state is a reference to a ScanViewModel. The constructor
 * just forwards its services to the base class.
 */
using EllaLio.Core.Data.Analyzer;
using AASW15.Functions;
using AASW15.Interfaces;
using AASW15.Models;
using AASW15.Services;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Extensions.Logging;
using Microsoft.Maui.Platform;
using static AASW15.ViewModels.ScanViewModel;


namespace AASW15.ViewModels
{
    public partial class SimpleDialogViewModel: BaseContentViewModel
    {
        /// <summary>
        /// The toolkit generates a public ParentViewModel property with change notification from
        /// this field.
        /// </summary>
        [ObservableProperty]
        ScanViewModel _ParentViewModel;

        public SimpleDialogViewModel(ILoggerFactory logProvider,IShellNavigationService navigation, IUtilInfo util, IMessenger messenger, IPrefService prefs, IUIDialog uiDialog, IUIService uiService, IVComService vCom) : base(logProvider,navigation, util, messenger, prefs, uiService, uiDialog, vCom!) 
        {
        }

    }
}
