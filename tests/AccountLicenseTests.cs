/*
 * These tests run the cloud account client against a local AccountService, and the licence manager
 * against a fixed machine identity. Each account test starts its own service, sets the API root
 * environment variable to that service, re-initialises Manager and registers a new account. It
 * then covers login, editing and loading the account, token refresh, stats upload and an
 * unreachable service. Manager.Instance and LicenseLevelManager.Instance are process-wide
 * singletons, so each test sets them up again instead of reusing earlier state.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using AccountServer;
using ApiService;
using ApiService.Extensions;
using ApiService.Models;
using ApiService.Utility;
using MITEVEX.ACL;
using Xunit;

namespace AASW17.Tests
{
    /// <summary>
    /// The cloud account client (ApiService.Manager, as the program's UIDialog initialises it) against
    /// the sign-in stand-in, and the licence manager.
    /// </summary>
    public class AccountLicenseTests
    {
        /// <summary>
        /// This counter is shared by every test in the class. Interlocked.Increment gives each
        /// registration its own email, so tests that run in parallel never register the same
        /// address twice.
        /// </summary>
        static int _Seq;

        static AccountService StartService(TimeSpan? idTokenLifetime = null)
        {
            var service = new AccountService(0, idTokenLifetime);
            service.Start();
            // The root is set before Manager.Init, the next step, so the client that is
            // re-initialised here starts from this test's service and not from an earlier test's
            // service.
            Environment.SetEnvironmentVariable(ApiConstants.API_ROOT_SETTING, service.Root);
            Manager.Init(e_AppProjectId.DEVICE_SUPPORT);
            return service;
        }

        static async Task<ApiAccount> Register(string password = "password1")
        {
            var account = new ApiAccount { email = $"user{System.Threading.Interlocked.Increment(ref _Seq)}@example.com", password = password, phone = "0123456789" };
            account.name = account.email;
            // The general privacy acceptance is set before the account is created, so the new
            // account already carries it.
            account.AcceptanceUp(e_Acceptance.PrivacyPersonalGeneral);
            await Manager.Instance.CreateAccountAsyncV2("galrelia", account, account.keygen());
            return account;
        }

        [Fact]
        public async Task RegisteredAccountLogsIn()
        {
            using var service = StartService();
            var account = await Register();

            // The login uses a new ApiAccount that holds only the email and password, like a user
            // typing them, not the registered object.
            var logged = await Manager.Instance.LoginAnalyzersAsyncV2(new ApiAccount { email = account.email, password = account.password });

            Assert.True(JwtUtility.Instance.JwtIsValid(logged.idToken));
            Assert.False(string.IsNullOrEmpty(logged.refreshToken));
        }

        [Fact]
        public async Task LoginThenEditAndLoadWithToken()
        {
            using var service = StartService();
            var account = await Register();
            var logged = await Manager.Instance.LoginAnalyzersAsyncV2(new ApiAccount { email = account.email, password = account.password });

            var edit = new ApiAccount { name = account.email, email = account.email, company_name = "Company", phone = "0123456789" };
            edit.AcceptanceUp(e_Acceptance.PrivacyPersonalGeneral);
            edit.AcceptanceUp(e_Acceptance.Commercial);
            await Manager.Instance.EditAccountAsyncV2(edit, logged.idToken, logged.refreshToken);
            var loaded = await Manager.Instance.LoadAccountAsyncV2(e_ApiUserType.NotENG, logged.idToken, logged.refreshToken);

            Assert.Equal(account.email, loaded.email);
            Assert.Equal("Company", loaded.company_name);
            Assert.True(loaded.AcceptanceIsActive(e_Acceptance.Commercial));
            // The edit never set PrivacyPersonalThird, so it must stay inactive while Commercial,
            // which the edit did set, is active.
            Assert.False(loaded.AcceptanceIsActive(e_Acceptance.PrivacyPersonalThird));
        }

        [Fact]
        public async Task WrongPasswordIsRefused()
        {
            using var service = StartService();
            var account = await Register();

            var ex = await Assert.ThrowsAsync<ApiException>(() => Manager.Instance.LoginAnalyzersAsyncV2(new ApiAccount { email = account.email, password = "wrongpassword" }));

            Assert.Equal(e_ApiExceptionType.WrongUserOrPassword, ex.ApiExceptionType);
        }

        [Fact]
        public async Task ExpiredIdTokenIsRefreshedBeforeTheCall()
        {
            // The ID token lasts only 2 seconds, so the test can let it expire quickly.
            using var service = StartService(TimeSpan.FromSeconds(2));
            var account = await Register();
            var logged = await Manager.Instance.LoginAnalyzersAsyncV2(new ApiAccount { email = account.email, password = account.password });
            // 2100 ms is 100 ms past the 2-second lifetime, so the assert below finds the token
            // already invalid.
            await Task.Delay(2100);
            Assert.False(JwtUtility.Instance.JwtIsValid(logged.idToken));

            var loaded = await Manager.Instance.LoadAccountAsyncV2(e_ApiUserType.NotENG, logged.idToken, logged.refreshToken);

            Assert.Equal(account.email, loaded.email);
            // A different ID token comes back, which shows that the client swapped the expired
            // token by using the refresh token before it loaded the account.
            Assert.NotEqual(logged.idToken, loaded.idToken);
        }

        [Fact]
        public async Task StatsUploadIsAcceptedForTheAccount()
        {
            using var service = StartService();
            var account = await Register();
            var logged = await Manager.Instance.LoginAnalyzersAsyncV2(new ApiAccount { email = account.email, password = account.password });

            var r = await Manager.Instance.UploadStatsAsyncV2(new ApiStatistics { raw = "AQIDBA==" }, logged.idToken, logged.refreshToken);

            Assert.Equal("OK", r.result);
            // The service records each upload with the caller's email, so the test can check that
            // the raw string arrived unchanged under this account.
            Assert.Contains(service.Uploads, u => u.email == account.email && u.stats.raw == "AQIDBA==");
        }

        [Fact]
        public async Task UnreachableServiceGivesApiException()
        {
            // The service is disposed at once, so the API root now points at a stopped service and
            // the next call cannot reach it.
            using (var service = StartService()) { }

            var ex = await Assert.ThrowsAsync<ApiException>(() => Manager.Instance.LoginAnalyzersAsyncV2(new ApiAccount { email = "a@example.com", password = "password1" }));

            Assert.Equal(e_ApiExceptionType.RequestTimeout, ex.ApiExceptionType);
        }

        /// <summary>
        /// The system ID is constant, so the licence manager computes the same AppCode in every
        /// run.
        /// </summary>
        sealed class FixedSystemInfo : ISystemInfo
        {
            public string GetSystemId() => "CPU0123DISK4567";
            public string GetMemoryUsage() => "RAM:0";
        }

        [Fact]
        public void LicenceKeyIsRefusedAndLevelStaysOperator()
        {
            // The key is 256 random bytes in Base64. It cannot match a licence for this machine,
            // so the level must stay at NoLicense.
            string key = Convert.ToBase64String(RandomNumberGenerator.GetBytes(256));

            bool accepted = LicenseLevelManager.Instance.Init(new FixedSystemInfo(), key, "PC");

            Assert.False(accepted);
            Assert.Equal(LicenseType.NoLicense, LicenseLevelManager.Instance.License);
            Assert.False(LicenseLevelManager.Instance.IsRetailerOrMore);
            // A later ChangeLicense with the same key is refused too.
            Assert.False(LicenseLevelManager.Instance.ChangeLicense(key));
        }

        [Fact]
        public void AppCodeIsBuiltFromSystemIdAndProductCode()
        {
            // The key is empty here. Only the AppCode is checked, not whether Init accepted the
            // key.
            LicenseLevelManager.Instance.Init(new FixedSystemInfo(), "", "PC");

            // The expected value is the SHA-256 of the ASCII bytes of the system ID, then MAN,
            // then the product code "PC", written as hexadecimal.
            string expected = Convert.ToHexString(SHA256.HashData(Encoding.ASCII.GetBytes("CPU0123DISK4567" + LicenseLevelManager.MAN + "PC")));
            Assert.Equal(expected, LicenseLevelManager.Instance.AppCode);
        }
    }
}
