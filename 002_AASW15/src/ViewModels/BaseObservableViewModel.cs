/*
 * Provides an abstract view model that is both a CommunityToolkit observable object and an
 * MvvmCross view model. The framework's view lifecycle calls are forwarded to virtual hooks for
 * subclasses, and the injected messenger, navigation and UI services are held for subclasses to
 * use.
 */
using System;
using System.Threading.Tasks;
using AASW15.Services;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;
using MvvmCross.ViewModels;

namespace AASW15.ViewModels
{
    public abstract class BaseObservableViewModel : ObservableObject, IMvxViewModel, IDisposable
    {
        protected readonly IMessenger _messenger;

        protected readonly IShellNavigationService _shellNavigationService;

        protected readonly IUIService _uiService;

        public MvxNotifyTask InitializeTask { get; set; }

        public BaseObservableViewModel(IMessenger messenger, IShellNavigationService shellNavigationService, IUIService uiService)
        {
            _messenger = messenger;
            _shellNavigationService = shellNavigationService;
            _uiService = uiService;
        }

        /// <summary>
        /// The base does nothing; subclasses override it to load their data.
        /// </summary>
        public virtual async Task Initialize()
        {
        }

        public void Dispose()
        {
        }

        public virtual void OnAppearing()
        {
        }

        public virtual void OnAppeared()
        {
        }

        /// <summary>
        /// Drops every messenger registration made by this instance, so a hidden view stops
        /// receiving messages; overrides should call base to keep this.
        /// </summary>
        public virtual void OnDisappearing()
        {
            _messenger.UnregisterAll(this);
        }

        public virtual void OnDisappeared()
        {
        }

        /// <summary>
        /// Lets subclasses raise change notifications by property name through the toolkit's
        /// OnPropertyChanged.
        /// </summary>
        protected void RaisePropertyChanged(string property)
        {
            OnPropertyChanged(property);
        }

        public void ViewCreated()
        {
        }

        /// <summary>
        /// Each ViewX method forwards to its matching virtual hook.
        /// </summary>
        public void ViewAppearing()
        {
            OnAppearing();
        }

        public void ViewAppeared()
        {
            OnAppeared();
        }

        public void ViewDisappearing()
        {
            OnDisappearing();
        }

        public void ViewDisappeared()
        {
            OnDisappeared();
        }

        /// <summary>
        /// These remaining MvvmCross members are left empty.
        /// </summary>
        public void ViewDestroy(bool destroy)
        {
        }

        public void Init(IMvxBundle options)
        {
        }

        public void ReloadState(IMvxBundle options)
        {
        }

        public void SaveState(IMvxBundle options)
        {
        }

        public void Start()
        {
        }

        public void Prepare()
        {
        }
    }
}
