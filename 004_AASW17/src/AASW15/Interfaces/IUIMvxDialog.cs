/*
 * Declares the contract a platform UI layer implements so shared code can show toasts and alerts,
 * open a browser, request BLE, storage and camera permissions, navigate from the master menu, open
 * popups that return their result through a string callback, and query network, vibration and Play
 * Services status. It holds no state or logic; all behaviour comes from the implementing class.
 */
using System;
using System.Threading.Tasks;
using MvvmCross;
using MvvmCross.Base;
using MvvmCross.ViewModels;
using MvvmCross.Plugin.Messenger;

using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using AASW15.Services;
using AASW15.Models;
using MvvmCross.Navigation;

namespace AASW15.Interfaces
{
    public interface IUIMvxDialog
    {
        // Dichiarazione delle interfacce dei metodi

        void PromptToast(string message);
        Task<bool> PromptDisplayOnMainThread(AlertMessage message);
        void PromptDisplayNonBlocking(AlertMessage message);
        Task OpenBrowserAsync(string url);
        Task<UIDialogPermissionResult> CheckPermissions(bool ble, bool storage, bool camera);
        bool LoginOrRegister();
        void HideMasterMenu(IMvxNavigationService navigation, string toggle = null);
        Task NavigateFromMaster<TViewModel>(IMvxNavigationService navigation) where TViewModel : IMvxViewModel;
        /// <summary>
        /// The constraints tie the parameter to the target view model: TParameter must be a
        /// reference type and TViewModel must accept exactly that parameter type.
        /// </summary>
        Task NavigateFromMaster<TViewModel, TParameter>(TParameter par, IMvxNavigationService navigation) where TViewModel : IMvxViewModel<TParameter> where TParameter : class;
        void OpenMemoryNumberPopup(string title, uint? memoryNumber, Action<string> callback);
        void OpenSampleNotesPopup(string currentIndex, string currentValue, Action<string> callback);
        void ClosePopup();
        bool CheckNetworkConnection();
        void Vibrate(TimeSpan timeSpan); // funzione che permette di vibrare sul cellulare
        int GetGooglePlayServicesStatus();
        void InitApiService();
        void TopPageHasNoHistorySet(bool hasNoHistory);
    }
}
