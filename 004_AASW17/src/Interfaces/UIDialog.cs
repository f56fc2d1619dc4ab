/*
 * Implements the dialog and navigation interface for the WPF desktop host. Prompts and toasts run
 * synchronously on the WPF application dispatcher through frmPrompt and frmToast. Navigation
 * either sends an MvvmCross presentation hint for the flyout menu before navigating, or goes
 * through shell routes that carry the payload under an extra key. Mobile-only features such as
 * vibration, QR scanning, popups and permissions are empty, return fixed answers, or throw
 * NotSupportedException.
 */
using System;
using System.Threading.Tasks;
using System.Diagnostics;
using System.Windows.Threading;

using MvvmCross.Navigation;

using MITEVEX.Utility.Core;

using MITEVEX.WPF.UI;

using AASW15.ViewModels;
using AASW15.Interfaces;
using AASW15.Models;
using AASW15.Services;

using AASW17.Mvvm;
using MvvmCross.ViewModels;
using Font = Microsoft.Maui.Font;
using Microsoft.Win32;
using System.Windows;
using System.ComponentModel;

namespace AASW17.Interfaces
{
    public class UIDialog : IUIDialog
    {
        public Task<UIDialogPermissionResult> CheckPermissions(bool camera, bool storageRead, bool storageWrite)
        {
            // With no runtime permission model on the desktop, every request reports success with
            // zero attempts.
            return Task.FromResult(new UIDialogPermissionResult(){Attempts = 0, Success = true});
        }

        public bool LoginOrRegister()
        {
            return false;
        }

        public void HideMasterMenuMvx(IMvxNavigationService navigation, string? toggle = null)
        {
            try
            {
                // The hint object comes from the dependency service and is filled in place; any
                // exception, including a null navigator from the bridge casts below, is swallowed
                // so hiding the menu cannot stop the caller.
                var pres = Microsoft.Maui.Controls.DependencyService.Resolve<MvxPresentationHint>();
                MvvmExtension.SetPresentationHints(pres, MvvmExtension.e_MvxAction.ToggleMasterMenu, (int)MvvmExtension.e_MvxContainerType.FlyoutMenu, toggle);
                navigation.ChangePresentation(pres);
            }
            catch { }
        }

        public Task NavigateFromMasterMvx<TViewModel>(IMvxNavigationService navigation) where TViewModel : IMvxViewModel
        {
            // The menu hint is sent first with the toggle given as the string False, and the
            // navigation task is then returned without being awaited here.
            HideMasterMenuMvx(navigation, false.ToString());
            return navigation.Navigate<TViewModel>();
        }

        public Task NavigateFromMasterMvx<TViewModel, TParameter>(TParameter par, IMvxNavigationService navigation) where TViewModel : IMvxViewModel<TParameter> where TParameter : class
        {
            HideMasterMenuMvx(navigation, false.ToString());
            return navigation.Navigate<TViewModel, TParameter>(par);
        }

        public Task OpenBrowserAsync(string url)
        {
            try
            {
                // UseShellExecute lets the shell open the URL with its default handler; failures
                // are only logged, and the returned task is completed either way.
                var psi = new ProcessStartInfo
                {
                    FileName = url,
                    UseShellExecute = true
                };
                Process.Start(psi);
            }
            catch (Win32Exception w32ex)
            {
                Logger.E("no browser error", w32ex);
            }
            catch (Exception ex)
            {
                Logger.E("open browser error", ex);
            }
            return Task.CompletedTask;
        }

        public Task<bool> PromptDisplayOnMainThread(AlertMessage message)
        {
            // Dispatcher.Invoke blocks until the prompt closes, so result is set before the
            // completed task is built; a null from the form counts as false.
            bool? result = false;
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                // Without accept text, the cancel label becomes the first button and no second
                // button is given; otherwise accept comes first and cancel second.
                if (string.IsNullOrWhiteSpace(message.Accept))
                    result = frmPrompt.DisplayPrompt(ToString()!, message.Title, message.Message, message.Cancel, true, null, message.Error);
                else
                    result = frmPrompt.DisplayPrompt(ToString()!, message.Title, message.Message, message.Accept, true, message.Cancel, message.Error);
            });
            return Task.FromResult(result.GetValueOrDefault());
        }

        public void PromptDisplayNonBlocking(AlertMessage message)
        {
            // Same button layout as the blocking prompt but with false as the flag, and the result
            // is ignored; Invoke still waits for the call to finish on the UI thread.
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                if (string.IsNullOrWhiteSpace(message.Accept))
                    frmPrompt.DisplayPrompt(ToString()!, message.Title, message.Message, message.Cancel, false, null, message.Error);
                else
                    frmPrompt.DisplayPrompt(ToString()!, message.Title, message.Message, message.Accept, false, message.Cancel, message.Error);
            });
        }

        public void PromptToast(string message)
        {
            try
            {
                // Exceptions, such as when no WPF application is running, are swallowed so a toast
                // never fails the caller.
                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                {
                    frmToast.DisplayPrompt(message);
                });
            }
            catch { }
        }

        public void OpenMemoryNumberPopup(string title, uint? memorySlotPreselected, Action<string?> callback)
        {
            throw new NotSupportedException();
        }

        public void ClosePopup()
        {
        }

        public bool CheckNetworkConnection()
        {
            return true;
        }

        public void Vibrate(TimeSpan timeSpan)
        {
        }

        public void QrScanStart()
        {
        }

        public void QrScanStop()
        {
        }

        public void OpenSampleNotesPopup(string currentIndex, string currentValue, Action<string?> callback)
        {
            throw new NotSupportedException();
        }

        public int GetGooglePlayServicesStatus()
        {
            return -200;
        }

        public void InitApiService(IDevicePh devPh)
        {
            // The device argument is not used; only the API manager is initialised with the
            // device-support project id.
            ApiService.Manager.Init(ApiService.e_AppProjectId.DEVICE_SUPPORT);
        }

        public void TopPageHasNoHistorySet(bool hasNoHistory)
        {
        }

        public void SetPopup(IBasePopup pop)
        {
            throw new NotSupportedException();
        }

        public void HideMasterMenu(IShellNavigationService navigation, string? toggle = null)
        {
            // Only an MvxBridgeNavigationService carries an MvvmCross navigator; any other
            // implementation becomes null, which the hint code absorbs.
            HideMasterMenuMvx((navigation as MvxBridgeNavigationService)?.NavigationService, toggle);
        }

        public Task NavigateFromMaster<TViewModel>(IShellNavigationService navigation) where TViewModel : BaseContentViewModel
        {
            // Precondition: navigation must be an MvxBridgeNavigationService, because this
            // overload navigates through MvvmCross.
            return NavigateFromMasterMvx<TViewModel>((navigation as MvxBridgeNavigationService)?.NavigationService!);
        }

        public Task NavigateFromMaster<TViewModel, TParameter>(TParameter par, IShellNavigationService navigation) where TViewModel : BaseContentViewModel<TParameter> where TParameter : class
        {
            // The parameter overload uses shell routing instead: the route is the view model's
            // type name and the parameter travels under the extra key.
            return navigation.NavigateToAsync(typeof(TViewModel).Name,
                    new Microsoft.Maui.Controls.ShellNavigationQueryParameters { { "extra", par } });
        }

        public void OpenPopup<TPopup, TViewModel>(TViewModel vm, Action callback) where TPopup : BasePopupViewModel where TViewModel : BaseContentViewModel
        {
            throw new NotSupportedException();
        }

        public void PopupReturnAction()
        {
            throw new NotSupportedException();
        }

        public Task Main(IShellNavigationService navi, AASW15.Models.Device dev)
        {
            return navi.NavigateToAsync(nameof(MainDetailViewModel), new Microsoft.Maui.Controls.ShellNavigationQueryParameters { { "extra", dev } });
        }

        /// <summary>
        /// As async void, it cannot be awaited, and exceptions raised after an await don't reach
        /// the caller.
        /// </summary>
        public async void GoToHomePage(ISessionService _SessionService, IShellNavigationService _shellNavigationService)
        {
            // A remembered pairing rebuilds the device from its stored scan info and makes the
            // detail page the root; otherwise the root view model is shown. The // prefix is an
            // absolute Shell route that replaces the navigation stack.
            if (_SessionService.IsPairedPrefs(out string? remember))
            {
                var param = new Microsoft.Maui.Controls.ShellNavigationQueryParameters { { "extra", AASW15.Models.Device.CreateFromScanInfo(remember) } };
                await _shellNavigationService.NavigateToAsync($"//{nameof(MainDetailViewModel)}", param);
            }
            else
            {
                await _shellNavigationService.NavigateToAsync($"//{nameof(RootViewModel)}");
            }
        }
    }
}
