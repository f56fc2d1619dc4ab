/*
 * Base view model for popups: it hands its injected services to BaseContentViewModel and holds an
 * observable reference to a parent view model.
 */
using AASW15.Interfaces;
using AASW15.Services;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Extensions.Logging;

namespace AASW15.ViewModels;

public partial class BasePopupViewModel : BaseContentViewModel
{
    /// <summary>
    /// The toolkit's source generator turns this field into a public ParentViewModel property that
    /// raises change notifications.
    /// </summary>
    [ObservableProperty]
    protected BaseContentViewModel _ParentViewModel;
    /// <summary>
    /// Passes every service on to the base constructor, with true as the last argument.
    /// </summary>
    public BasePopupViewModel(ILoggerFactory logProvider, IShellNavigationService navigation, IUtilInfo util,
        IMessenger messenger, IPrefService prefs, IUIDialog uiDialog, IUIService uiService, IVComService vCom) : base(logProvider, navigation,
        util, messenger, prefs, uiService, uiDialog, vCom, true)
    {
    }
}
