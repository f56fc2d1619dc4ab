/*
 * Configures the MvvmCross WPF host for CoreApp. InitializeFirstChance builds each platform
 * service once and registers the same objects in both the MAUI DependencyService and the MvvmCross
 * container, before the base setup and CoreApp.Initialize resolve them. It relies on
 * App.RegisterSetup having already stored the application lifecycle. It also relies on
 * App.Serilogger, whose cached logger backs the log provider and log factory too. The presenter
 * places views into named regions, and the views container gets an extra view finder.
 */
using EllaLio.Core.Report;
using AASW15.Interfaces;
using AASW15.Repositories;
using AASW15.Services;
using AASW17.Interfaces;
using AASW17.Mvvm;
using AASW17.Services;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Extensions.Logging;
using Microsoft.Maui.Controls;
using MvvmCross.IoC;
using MvvmCross.Platforms.Wpf.Core;
using MvvmCross.Platforms.Wpf.Presenters;
using MvvmCross.Platforms.Wpf.Views;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using MvvmCross.Views;
using MITEVEX.ACL;
using SW.Log.W10;
using MITEVEX.Utility.Core;
using System.Windows.Controls;

namespace AASW17
{
    public class Setup : MvxWpfSetup<CoreApp>
    {

        protected override IMvxWpfViewPresenter CreateViewPresenter(ContentControl root)
        {
            // The multi-region presenter shows each view in the region named by its MvxRegion
            // attribute, such as PageContent on AboutView.
            return new MvxMultiRegionWpfViewPresenter(root);
        }


        protected override IMvxWpfViewsContainer CreateWpfViewsContainer()
        {
            var container = base.CreateWpfViewsContainer();
            // Adds MvxSecondaryViewFinder as an extra lookup for view types alongside the default
            // one.
            container.AddSecondary(new MvxSecondaryViewFinder());
            return container;
        }



        protected override void InitializeFirstChance(IMvxIoCProvider iocProvider)
        {


            Logger.I("#4 App", nameof(InitializeFirstChance));

            // MAUI's preferences, device info and file system need their Windows platform layer
            // before the first preference is read (PrefService, CoreApp, the view models).
            MauiPlatform.WindowsPlatform.Install();

            // Upgrade copies user settings kept from an earlier installation into the current
            // ones; it runs only while UpdateSettings is true, and clearing and saving the flag
            // keeps it from running again on later starts.
            if (AASW17.Properties.Settings.Default.UpdateSettings)
            {
                AASW17.Properties.Settings.Default.Upgrade();
                AASW17.Properties.Settings.Default.UpdateSettings = false;
                AASW17.Properties.Settings.Default.Save();
            }

            ISave oSaver = new SaveW10();
            PrefService oPrefService = new PrefService();
            // The memories repository and service use the same saver and preference objects that
            // are registered below, so they see the same storage and settings.
            IMemoriesService oMemoriesService = new MemoriesService((IMemoriesRepository)new MemoriesRepository(oSaver), oPrefService);

            ISystemInfo oSystemInfo = new SystemInfo();
            IUtilInfo oUtilInfo = new UtilInfo();
            IShare oShare = new ShareW10();
            IUIDialog oUIDialog = new UIDialog();
            AASW15.Report.IShareService oShareW10 = new ShareServiceW10();
            IMvxMessenger oMessenger = new MvxMessengerHub();
            IMessenger oCommunityMessenger = new CommunityToolkit.Mvvm.Messaging.WeakReferenceMessenger();
            MvxPresentationHint oPresentationHint = new MvxHamburgerTogglePresentationHint();
            IVComFactory oVComFactory = new VComFactory();
            AASW15.Services.IVComService oVComService = new VComService();
            IBugReporterService oBugManager = new BugManager();
            IMainThreadFinder oMainThreadMvxFinder = new MainThreadMvxFinder();
            IReportService oReportService = new ReportService();

            // Each object is registered in both containers, so DependencyService lookups and
            // MvvmCross injection return the same instance; AppLifecycle is null if
            // App.RegisterSetup has not run.
            DependencyService.RegisterSingleton(oSystemInfo);
            DependencyService.RegisterSingleton(oUtilInfo);
            DependencyService.RegisterSingleton(oSaver);
            DependencyService.RegisterSingleton(oShare);
            DependencyService.RegisterSingleton(AASW17.App.AppLifecycle);
            DependencyService.RegisterSingleton(oUIDialog);
            DependencyService.RegisterSingleton(oShareW10);
            // Serilogger returns its cached instance, so this is the logger App already passed to
            // Logger.Init.
            DependencyService.RegisterSingleton((ISerilogCreator)AASW17.App.Serilogger());
            DependencyService.RegisterSingleton<IPrefService>(oPrefService);
            DependencyService.RegisterSingleton(oMessenger);
            DependencyService.RegisterSingleton(oCommunityMessenger);
            DependencyService.RegisterSingleton(oMemoriesService);
            DependencyService.RegisterSingleton(oMainThreadMvxFinder);
            DependencyService.RegisterSingleton(oPresentationHint);
            DependencyService.RegisterSingleton(oVComFactory);
            DependencyService.RegisterSingleton(oVComService);
            DependencyService.RegisterSingleton<IReportCreator>(PDFReportCreatorW10.Instance);
            DependencyService.RegisterSingleton(oBugManager);
            DependencyService.RegisterSingleton(oReportService);

            iocProvider.RegisterSingleton(oSystemInfo);
            iocProvider.RegisterSingleton(oUtilInfo);
            iocProvider.RegisterSingleton(oSaver);
            iocProvider.RegisterSingleton(oShare);
            iocProvider.RegisterSingleton(AASW17.App.AppLifecycle);
            iocProvider.RegisterSingleton(oUIDialog);
            iocProvider.RegisterSingleton(oShareW10);
            iocProvider.RegisterSingleton((ISerilogCreator)AASW17.App.Serilogger());
            iocProvider.RegisterSingleton<IPrefService>(oPrefService);
            iocProvider.RegisterSingleton(oMessenger);
            iocProvider.RegisterSingleton(oCommunityMessenger);
            iocProvider.RegisterSingleton(oMemoriesService);
            iocProvider.RegisterSingleton(oPresentationHint);
            iocProvider.RegisterSingleton(oVComFactory);
            iocProvider.RegisterSingleton(oVComService);
            iocProvider.RegisterSingleton<IReportCreator>(PDFReportCreatorW10.Instance);


            iocProvider.RegisterSingleton(oBugManager);
            iocProvider.RegisterSingleton(oMainThreadMvxFinder);
            iocProvider.RegisterSingleton(oReportService);

            // The base call comes last, so its own initialization can already resolve the
            // instances registered above.
            base.InitializeFirstChance(iocProvider);
        }


        protected override ILoggerProvider CreateLogProvider()
        {
            // The provider and the factory both come from the same cached Serilogger.
            return AASW17.App.Serilogger().Provider();
        }


        protected override ILoggerFactory CreateLogFactory()
        {
            return AASW17.App.Serilogger().Factory();
        }
    }
}
