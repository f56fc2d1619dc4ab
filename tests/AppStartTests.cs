using AASW17.Mvvm;
using Xunit;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using AASW15.Functions;
using AASW15.Interfaces;
using AASW15.Repositories;
using AASW15.Services;
using AASW15.ViewModels;
using AASW17.Interfaces;
using CommunityToolkit.Mvvm.Messaging;
using EllaLio.Core.Report;
using MITEVEX.Utility.Core;
using Microsoft.Extensions.Logging;
using Microsoft.Maui.Controls;
using MvvmCross;
using MvvmCross.Base;
using MvvmCross.Core;
using MvvmCross.IoC;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using MvvmCross.Views;
using SW.Log.W10;

namespace AASW17.Tests
{
    public class AppStartTests
    {
        /// <summary>
        /// One hint instance is shared by the whole program (Setup registers it once): each use must
        /// leave only its own action, or the presenter, which reads pop-to-root, full screen and
        /// content page before the menu toggle, would go back again on a later menu toggle.
        /// </summary>
        [Fact]
        public void SharedHamburgerHintCarriesOnlyTheLastAction()
        {
            var hint = new MvxHamburgerTogglePresentationHint();

            hint.SetPresentationHints(MvvmExtension.e_MvxAction.GoBackContentPage, 3);
            Assert.Equal("True", hint.Body.Data[MvvmExtension.MVVM_GO_BACK_CONTENTPAGE_HINT_KEY]);
            Assert.Equal("3", hint.Body.Data[MvvmExtension.MVVM_GO_BACK_CONTENTPAGE_DEPTH_HINT_KEY]);

            hint.SetPresentationHints(MvvmExtension.e_MvxAction.ToggleMasterMenu, 1, false.ToString());
            Assert.Equal("False", hint.Body.Data[MvvmExtension.MVVM_MASTER_ENABLE_HINT_KEY]);
            Assert.Null(hint.Body.Data[MvvmExtension.MVVM_GO_BACK_CONTENTPAGE_HINT_KEY]);
            Assert.Null(hint.Body.Data[MvvmExtension.MVVM_GO_BACK_CONTENTPAGE_DEPTH_HINT_KEY]);
            Assert.Null(hint.Body.Data[MvvmExtension.MVVM_POP_TO_ROOT]);
        }

        static AppStartTests()
        {
            MauiPlatform.WindowsPlatform.Install(Path.Combine(Path.GetTempPath(), "AASW17.Tests", "AppData"));
        }

        /// <summary>
        /// What the WPF presenter does for the chain, without WPF: each shown view model is told it
        /// appears (as its loaded view tells it), work for the UI thread runs inline.
        /// </summary>
        class ViewLayer : MvxMainThreadAsyncDispatcher, IMvxViewDispatcher
        {
            public readonly List<Type> Shown = new List<Type>();
            public readonly TaskCompletionSource<bool> LoginShown = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);

            public override bool IsOnMainThread => true;

            public override bool RequestMainThreadAction(Action action, bool maskExceptions = true)
            {
                action();
                return true;
            }

            public Task<bool> ShowViewModel(MvxViewModelRequest request)
            {
                var viewModel = ((MvxViewModelInstanceRequest)request).ViewModelInstance;
                lock (Shown)
                    Shown.Add(viewModel.GetType());
                viewModel.ViewAppearing();
                if (viewModel is UserLoginViewModel)
                    LoginShown.TrySetResult(true);
                return Task.FromResult(true);
            }

            public Task<bool> ChangePresentation(MvxPresentationHint hint)
            {
                return Task.FromResult(true);
            }
        }

        class ViewsContainer : MvxViewsContainer
        {
        }

        /// <summary>
        /// The program's Setup (AASW17.Setup, WPF based) without its WPF parts: the same
        /// registrations as its InitializeFirstChance, on the MvvmCross setup the WPF one extends.
        /// App's lifecycle role goes to the program's AppLifecycle, App's cached logger is built here
        /// the way App builds it.
        /// </summary>
        class NonWpfSetup : MvxSetup<CoreApp>
        {
            public readonly ViewLayer Views = new ViewLayer();
            private readonly SeriloggerW10 _Logger;

            public NonWpfSetup()
            {
                var saver = new SaveW10();
                _Logger = new SeriloggerW10("AASW17.Tests", Path.Combine(Path.GetTempPath(), "AASW17.Tests", "Log"), "app.log", "app.logcom",
                    Serilog.Events.LogEventLevel.Information, Serilog.Events.LogEventLevel.Information, Path.Combine(saver.DatabasePath, Constants.DB_FILE), false);
            }

            protected override void InitializeFirstChance(IMvxIoCProvider iocProvider)
            {
                ISave oSaver = new SaveW10();
                PrefService oPrefService = new PrefService();
                IMemoriesService oMemoriesService = new MemoriesService((IMemoriesRepository)new MemoriesRepository(oSaver), oPrefService);
                MITEVEX.ACL.ISystemInfo oSystemInfo = new SystemInfo();
                IUtilInfo oUtilInfo = new UtilInfo();
                IShare oShare = new ShareW10();
                IUIDialog oUIDialog = new UIDialog();
                IAppLifecycle oAppLifecycle = new AASW17.Interfaces.AppLifecycle();
                IMvxMessenger oMessenger = new MvxMessengerHub();
                IMessenger oCommunityMessenger = new WeakReferenceMessenger();
                MvxPresentationHint oPresentationHint = new MvxHamburgerTogglePresentationHint();
                IVComService oVComService = new VComService();
                IBugReporterService oBugManager = new BugManager();
                IMainThreadFinder oMainThreadMvxFinder = new MainThreadMvxFinder();
                IReportService oReportService = new ReportService();

                DependencyService.RegisterSingleton(oSystemInfo);
                DependencyService.RegisterSingleton(oUtilInfo);
                DependencyService.RegisterSingleton(oSaver);
                DependencyService.RegisterSingleton(oShare);
                DependencyService.RegisterSingleton(oAppLifecycle);
                DependencyService.RegisterSingleton(oUIDialog);
                DependencyService.RegisterSingleton((ISerilogCreator)_Logger);
                DependencyService.RegisterSingleton<IPrefService>(oPrefService);
                DependencyService.RegisterSingleton(oMessenger);
                DependencyService.RegisterSingleton(oCommunityMessenger);
                DependencyService.RegisterSingleton(oMemoriesService);
                DependencyService.RegisterSingleton(oMainThreadMvxFinder);
                DependencyService.RegisterSingleton(oPresentationHint);
                DependencyService.RegisterSingleton(oVComService);
                DependencyService.RegisterSingleton<IReportCreator>(PDFReportCreatorW10.Instance);
                DependencyService.RegisterSingleton(oBugManager);
                DependencyService.RegisterSingleton(oReportService);

                iocProvider.RegisterSingleton(oSystemInfo);
                iocProvider.RegisterSingleton(oUtilInfo);
                iocProvider.RegisterSingleton(oSaver);
                iocProvider.RegisterSingleton(oShare);
                iocProvider.RegisterSingleton(oAppLifecycle);
                iocProvider.RegisterSingleton(oUIDialog);
                iocProvider.RegisterSingleton((ISerilogCreator)_Logger);
                iocProvider.RegisterSingleton<IPrefService>(oPrefService);
                iocProvider.RegisterSingleton(oMessenger);
                iocProvider.RegisterSingleton(oCommunityMessenger);
                iocProvider.RegisterSingleton(oMemoriesService);
                iocProvider.RegisterSingleton(oPresentationHint);
                iocProvider.RegisterSingleton(oVComService);
                iocProvider.RegisterSingleton<IReportCreator>(PDFReportCreatorW10.Instance);
                iocProvider.RegisterSingleton(oBugManager);
                iocProvider.RegisterSingleton(oMainThreadMvxFinder);
                iocProvider.RegisterSingleton(oReportService);

                // Nobody is signed in.
                oPrefService.Set<Prefs.API_LOGIN_TOKEN_ACC>("");
                oPrefService.Set<Prefs.API_LOGIN_TOKEN_REF>("");
            }

            protected override ILoggerProvider CreateLogProvider()
            {
                return _Logger.Provider();
            }

            protected override ILoggerFactory CreateLogFactory()
            {
                return _Logger.Factory();
            }

            protected override IEnumerable<System.Reflection.Assembly> GetViewModelAssemblies()
            {
                return MvxAssemblies.WithReferences(typeof(CoreApp).Assembly);
            }

            protected override IMvxViewsContainer CreateViewsContainer(IMvxIoCProvider iocProvider)
            {
                return new ViewsContainer();
            }

            protected override IMvxViewDispatcher CreateViewDispatcher()
            {
                return Views;
            }
        }

        [Fact]
        public async Task StartRoutesAUserNotSignedInToLogin()
        {
            var setup = new NonWpfSetup();
            setup.InitializePrimary();
            setup.InitializeSecondary();

            // CoreApp.Initialize registered the custom start (it is skipped when anything in it fails).
            var start = Mvx.IoCProvider.Resolve<IMvxAppStart>();
            Assert.IsType<AppStart>(start);
            Assert.True(Mvx.IoCProvider.CanResolve(typeof(ISessionService)));

            await start.StartAsync();

            var shown = await Task.WhenAny(setup.Views.LoginShown.Task, Task.Delay(TimeSpan.FromSeconds(20)));
            Assert.Same(setup.Views.LoginShown.Task, shown);
            lock (setup.Views.Shown)
            {
                Assert.Equal(typeof(RootViewModel), setup.Views.Shown[0]);
                Assert.Equal(typeof(UserLoginViewModel), setup.Views.Shown[setup.Views.Shown.Count - 1]);
            }
        }
    }
}
