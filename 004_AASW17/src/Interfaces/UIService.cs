/*
 * Adapts the UI service to the desktop by forwarding toasts and alerts to the injected dialog.
 * Mobile-only members return fixed results: no popup result, unknown Bluetooth permission, the
 * installed version always reported as latest, and no file cache or export.
 */
using System;
using System.Threading.Tasks;
using AASW15.Interfaces;
using AASW15.Services;
using AASW15.Models;

using Microsoft.Maui.ApplicationModel;

namespace AASW17.Interfaces
{
    internal class UIService : IUIService
    {
        IUIDialog _Dialog;
        public UIService(IUIDialog diag)
        {
            _Dialog = diag;
        }

        public void ToastShow(string message)
        {
            _Dialog.PromptToast(message);
        }

        /// <summary>
        /// Toasts are shown synchronously through the dialog, so the async variant returns an
        /// already completed task.
        /// </summary>
        public Task ToastShowAsync(string message)
        {
            _Dialog.PromptToast(message);
            return Task.CompletedTask;
        }

        public Task DisplayAlert(string title, string message, string cancel)
        {
            // The bool from the prompt is still produced, but it is exposed only as a plain Task,
            // so callers of this overload can await it without reading an answer.
            return _Dialog.PromptDisplayOnMainThread(new AlertMessage(title, message, cancel, false));
        }

        public Task<bool> DisplayAlert(string title, string message, string cancel, string accept)
        {
            // Accept is placed before cancel in this AlertMessage form, and the result is whatever
            // PromptDisplayOnMainThread returns, false when the prompt gives null.
            return _Dialog.PromptDisplayOnMainThread(new AlertMessage(title, message, accept, cancel, false));
        }

        public Task<object?> DisplayAlert(IBasePopup popup)
        {
            return Task.FromResult<object?>(null);
        }

        public Task<object?> ShowPopup(IBasePopup popup)
        {
            return Task.FromResult<object?>(null);
        }

        public Task<PermissionStatus> CheckBluetooth()
        {
            return Task.FromResult(PermissionStatus.Unknown);
        }

        public Task<(bool, bool)> StartBluetooth(IBasePopup noBluetoothWarningPopup, IBasePopup noLocationWarningPopup)
        {
            return Task.FromResult((false, false));
        }

        public bool IsInstalledLatestAppVersion()
        {
            return true;
        }

        public Task<(bool, string?)> CheckIsInstalledLatestAppVersion()
        {
            return Task.FromResult((true, string.Empty));
        }

        public Task<bool> OpenAppInStore()
        {
            return Task.FromResult(false);
        }

        public string FileCacheDirectory()
        {
            return string.Empty;
        }

        public bool FileCacheShare(string file)
        {
            return false;
        }

        public Task<bool> FileExport(string file, bool share, bool internalPath)
        {
            return Task.FromResult(false);
        }
    }
}
