using System;
using System.Threading.Tasks;
using AASW15.Functions;
using EllaLio.Core.Data.Analyzer;
using AASW15.Services;
using AASW15.ViewModels;
using AASW15.ViewModels.WPF;
using ApiService;
using ApiService.Extensions;
using ApiService.Models;
using ApiService.Utility;
using MITEVEX.ACL;
using MITEVEX.Lang.Core;
using MvvmCross.ViewModels;
using Xunit;

namespace AASW17.Tests
{
    /// <summary>
    /// The program's jobs, one short test each, as the program joins them (JobsHarness).
    /// </summary>
    public class JobsTests : IDisposable
    {
        public JobsTests() => JobsHarness.NewRun();

        public void Dispose() => JobsHarness.End();

        // Start -------------------------------------------------------------------------------

        /// <summary>
        /// Starts the program as a user signed in with the analyzer stand-in paired (on COM7) and
        /// waits for the home page to connect to it.
        /// </summary>
        static async Task<MainDetailViewModel> ConnectedHome()
        {
            var account = await Register();
            var logged = await Manager.Instance.LoginAnalyzersAsyncV2(new ApiAccount { email = account.email, password = account.password });
            var prefs = JobsHarness.Resolve<IPrefService>();
            prefs.Set<Prefs.API_LOGIN_TOKEN_ACC>(logged.idToken);
            prefs.Set<Prefs.API_LOGIN_TOKEN_REF>(logged.refreshToken);
            prefs.Set<Prefs.PAIRED_DEVICE_SCAN_NAME>("COM7");
            int before = JobsHarness.Screen.Shown.Length;
            await JobsHarness.Resolve<IMvxAppStart>().StartAsync();

            await JobsHarness.Screen.Next<RootViewModel>(before);
            var home = await JobsHarness.Screen.Next<MainDetailViewModel>(before);
            await JobsHarness.Until(() => home.IsBootstrapped && AnalyzerDataProvider.AnalyzerData?.SerialNumber == JobsHarness.SERIAL_NUMBER, "analyzer connected");
            return home;
        }

        /// <summary>
        /// A user signed in with a paired analyzer starts on the analyzer's home page, which connects
        /// to it and shows its status (3. Home).
        /// </summary>
        [Fact]
        public async Task StartSignedInAndPairedGoesHomeAndConnects()
        {
            await ConnectedHome();
        }

        // About -------------------------------------------------------------------------------

        /// <summary>An unlock key is refused: the level stays Operator and the stored key stays.</summary>
        [Fact]
        public async Task AboutUnlockKeyIsRefused()
        {
            var about = await JobsHarness.Open<AboutViewModel>();
            about.LicenseKey = Convert.ToBase64String(new byte[256]);

            about.UnlockCommand.Execute(null);

            Assert.Contains(LanguageManager.Instance[858], JobsHarness.Dialog.Toasts);
            Assert.Equal(LanguageManager.Instance[855], about.LicenseLevelCurrent);
            Assert.False(LicenseLevelManager.Instance.IsRetailerOrMore);
            Assert.Equal("", JobsHarness.Resolve<IPrefService>().Get<Prefs.APP_LICENSE_KEY>(""));
        }

        // Account ---------------------------------------------------------------------------

        /// <summary>
        /// Sign-in from the login page: an empty e-mail is refused before any call; the registered
        /// account signs in and the session holds its tokens.
        /// </summary>
        [Fact]
        public async Task LoginRefusesEmptyEmailThenSignsIn()
        {
            var account = await Register();
            var login = await JobsHarness.Open<UserLoginViewModel>();

            login.UserEmail = "";
            login.UserPassword = account.password;
            int prompts = JobsHarness.Dialog.Prompts.Length;
            login.LoginUserCommand.Execute(null);
            await JobsHarness.Until(() => JobsHarness.Dialog.Prompts.Length > prompts, "missing e-mail prompt");
            Assert.False(JobsHarness.Session.IsLogged);

            login.UserEmail = account.email;
            login.LoginUserCommand.Execute(null);
            await JobsHarness.Until(() => JobsHarness.Session.IsLogged, "signed in");
        }


        static async Task<ApiAccount> Register()
        {
            var account = new ApiAccount { email = $"job.{Guid.NewGuid():N}@example.com", password = "password1", phone = "0123456789" };
            account.name = account.email;
            account.AcceptanceUp(e_Acceptance.PrivacyPersonalGeneral);
            await Manager.Instance.CreateAccountAsyncV2("galrelia", account, account.keygen());
            return account;
        }

        /// <summary>
        /// Password recovery and account delete, with the calls UserLoginViewModel and
        /// UserRegisterViewModel make: the recovery reaches the service, a deleted account can't log in.
        /// </summary>
        [Fact]
        public async Task AccountRecoverPasswordThenDelete()
        {
            var account = await Register();

            await Manager.Instance.RecoverPasswordAsyncV2("galrelia", new ApiAccount { email = account.email });
            Assert.Contains(account.email, JobsHarness.Accounts.Recoveries);

            var logged = await Manager.Instance.LoginAnalyzersAsyncV2(new ApiAccount { email = account.email, password = account.password });
            await Manager.Instance.DeleteAccountAsyncV2("galrelia", logged.idToken, logged.refreshToken);
            var ex = await Assert.ThrowsAsync<ApiException>(() => Manager.Instance.LoginAnalyzersAsyncV2(new ApiAccount { email = account.email, password = account.password }));
            Assert.Equal(e_ApiExceptionType.NoAccountWitThisEmail, ex.ApiExceptionType);
        }
    }
}
