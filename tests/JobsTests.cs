using System;
using System.Threading.Tasks;
using ApiService;
using ApiService.Extensions;
using ApiService.Models;
using ApiService.Utility;
using Xunit;

namespace AASW17.Tests
{
    /// <summary>
    /// The program's jobs (issue 13), one short test each, as the program joins them (JobsHarness).
    /// </summary>
    public class JobsTests
    {
        public JobsTests()
        {
            JobsHarness.Start();
        }

        // 22. Account ---------------------------------------------------------------------------

        /// <summary>
        /// Password recovery and account delete, with the calls UserLoginViewModel and
        /// UserRegisterViewModel make: the recovery reaches the service, a deleted account can't log in.
        /// </summary>
        [Fact]
        public async Task Job22_AccountRecoverPasswordThenDelete()
        {
            var account = new ApiAccount { email = $"job22.{Guid.NewGuid():N}@example.com", password = "password1", phone = "0123456789" };
            account.name = account.email;
            account.AcceptanceUp(e_Acceptance.PrivacyPersonalGeneral);
            await Manager.Instance.CreateAccountAsyncV2("galrelia", account, account.keygen());

            await Manager.Instance.RecoverPasswordAsyncV2("galrelia", new ApiAccount { email = account.email });
            Assert.Contains(account.email, JobsHarness.Accounts.Recoveries);

            var logged = await Manager.Instance.LoginAnalyzersAsyncV2(new ApiAccount { email = account.email, password = account.password });
            await Manager.Instance.DeleteAccountAsyncV2("galrelia", logged.idToken, logged.refreshToken);
            var ex = await Assert.ThrowsAsync<ApiException>(() => Manager.Instance.LoginAnalyzersAsyncV2(new ApiAccount { email = account.email, password = account.password }));
            Assert.Equal(e_ApiExceptionType.NoAccountWitThisEmail, ex.ApiExceptionType);
        }
    }
}
