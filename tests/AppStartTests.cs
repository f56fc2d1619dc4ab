using System.Collections;
using System.Linq;
using System.Resources;
using System.Threading.Tasks;
using AASW15.Services;
using AASW15.ViewModels;
using AASW17.Interfaces;
using AASW17.Mvvm;
using MvvmCross;
using MvvmCross.ViewModels;
using Xunit;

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

        /// <summary>
        /// The program's start (JobsHarness runs Setup's registrations and CoreApp): CoreApp registers
        /// the services and the custom AppStart, which shows RootViewModel, which routes a user who is
        /// not signed in to UserLogin. Before it, App's StartupUri "MainWindow.xaml" (the application's
        /// root) must find its compiled page, and -v / About read an assembly version that isn't 0.0.
        /// </summary>
        [Fact]
        public async Task StartRoutesAUserNotSignedInToLogin()
        {
            using (var pages = new ResourceReader(typeof(AppStart).Assembly.GetManifestResourceStream("AASW17.g.resources")))
                Assert.Contains("mainwindow.baml", pages.Cast<DictionaryEntry>().Select(e => (string)e.Key));
            Assert.False(new UtilInfo().GetBuildNumber().StartsWith("0.0."));

            JobsHarness.NewRun();
            try
            {
                var start = Mvx.IoCProvider.Resolve<IMvxAppStart>();
                Assert.IsType<AppStart>(start);
                Assert.True(Mvx.IoCProvider.CanResolve(typeof(ISessionService)));
                int before = JobsHarness.Screen.Shown.Length;

                await start.StartAsync();

                await JobsHarness.Screen.Next<RootViewModel>(before);
                await JobsHarness.Screen.Next<UserLoginViewModel>(before);
            }
            finally
            {
                JobsHarness.End();
            }
        }
    }
}
