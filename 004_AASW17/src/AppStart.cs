/*
 * Registers the navigation bridge, messenger and UI service in both the MAUI DependencyService and
 * the MvvmCross container, then opens RootViewModel as the first screen. The UIService wraps the
 * IUIDialog that Setup registered earlier, so this constructor depends on
 * Setup.InitializeFirstChance having already run.
 */
using System;
using System.Threading.Tasks;
using AASW15.Interfaces;
using AASW15.Repositories;
using AASW15.Services;
using AASW15.ViewModels;
using AASW17.Interfaces;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Extensions.Logging;
using Microsoft.Maui.Controls;
using MvvmCross;
using MvvmCross.Exceptions;
using MvvmCross.IoC;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using MITEVEX.ACL;
using MITEVEX.Lang.Core;
using SW.Log.W10;
using MITEVEX.Utility.Core;

namespace AASW17
{
    public class AppStart : MvxAppStart
    {
        public AppStart(IMvxApplication application, IMvxNavigationService navigationService) : base(application, navigationService)
        {
            // Init Navigation
            var shellNavigationService = new MvxBridgeNavigationService(navigationService, application);
            IMessenger oMessenger = new WeakReferenceMessenger();
            IUIService oUIService = new UIService(DependencyService.Get<IUIDialog>());

            // The same three instances go into both containers, so code resolving through either
            // one receives identical objects.
            DependencyService.RegisterSingleton<IShellNavigationService>(shellNavigationService);
            DependencyService.RegisterSingleton<IMessenger>(oMessenger);
            DependencyService.RegisterSingleton<IUIService>(oUIService);

            Mvx.IoCProvider.RegisterSingleton<IShellNavigationService>(shellNavigationService);
            Mvx.IoCProvider.RegisterSingleton<IMessenger>(oMessenger);
            Mvx.IoCProvider.RegisterSingleton<IUIService>(oUIService);

            Logger.D("##4 AppStart");

        }

        protected override Task NavigateToFirstViewModel(object hint = null)
        {
            try
            {
                Logger.I("AppStart.Navigating to ROOTVM");
                return this.NavigationService.Navigate($"mvx://{typeof(RootViewModel).Name}");
            }
            catch (Exception ex)
            {
                Logger.E("Generic",ex);
                throw ex.MvxWrap("Problem navigating to ViewModel {0}", typeof(RootViewModel).Name);
            }
        }



    }
}
