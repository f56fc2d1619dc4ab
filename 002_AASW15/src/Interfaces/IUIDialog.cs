/*
 * Collects the platform UI operations that view models call. These include toasts and alerts,
 * opening a browser, permission checks, master-menu navigation, popups, network and Play services
 * checks, vibration, API setup and going home. Navigation calls take the shell navigation service
 * as an argument rather than holding it.
 */
using System;
using System.Threading.Tasks;
using AASW15.Models;
using AASW15.Services;
using AASW15.ViewModels;

namespace AASW15.Interfaces;

public interface IUIDialog
{

    void SetPopup(IBasePopup pop);

    void PromptToast(string message);
    /// <summary>
    /// This is the awaitable form that returns the user's bool answer, while the non-blocking
    /// variant below returns nothing.
    /// </summary>
    Task<bool> PromptDisplayOnMainThread(AlertMessage message);
    void PromptDisplayNonBlocking(AlertMessage message);

    Task OpenBrowserAsync(string url);


    Task<UIDialogPermissionResult> CheckPermissions(bool ble, bool storage, bool camera);
    bool LoginOrRegister();

    void HideMasterMenu(IShellNavigationService navigation, string? toggle = null);

    Task NavigateFromMaster<TViewModel>(IShellNavigationService navigation)
        where TViewModel : BaseContentViewModel;

    /// <summary>
    /// This overload needs a view model typed on its parameter, and the parameter must be a
    /// reference type.
    /// </summary>
    Task NavigateFromMaster<TViewModel, TParameter>(TParameter par, IShellNavigationService navigation)
        where TViewModel : BaseContentViewModel<TParameter>
        where TParameter : class;

    /// <summary>
    /// The popup type must derive from BasePopupViewModel, while the passed view model is a content
    /// view model. The callback is handed over with them.
    /// </summary>
    void OpenPopup<TPopup, TViewModel>(TViewModel vm, Action callback)
        where TPopup : BasePopupViewModel
        where TViewModel : BaseContentViewModel;
    void PopupReturnAction();
    void ClosePopup();
    bool CheckNetworkConnection();

    int GetGooglePlayServicesStatus();

    void Vibrate(TimeSpan timeSpan);

    void InitApiService(IDevicePh devPh = null);
    void TopPageHasNoHistorySet(bool hasNoHistory);
    Task Main(IShellNavigationService navi, Models.Device dev);
    void GoToHomePage(ISessionService session, IShellNavigationService navi);
}
