using System;
using System.IO;
using AccountServer;
using ApiService.Utility;
using Xunit;

// The jobs run on the program's shared state (DependencyService, Mvx.IoCProvider, the analyzer data,
// the API root setting): test classes must not run side by side.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AASW17.Tests
{
    /// <summary>
    /// The program as 004 Setup.InitializeFirstChance and CoreApp join it, with 004's own non-WPF
    /// classes; the sign-in stand-in runs in-process on 127.0.0.1 and the API root points at it.
    /// </summary>
    static class JobsHarness
    {
        static readonly object _Lock = new object();
        static AccountService _Accounts;

        public static AccountService Accounts
        {
            get
            {
                Start();
                return _Accounts;
            }
        }

        /// <summary>Once per test run, as the program's start does.</summary>
        public static void Start()
        {
            lock (_Lock)
            {
                if (_Accounts == null)
                {
                    MauiPlatform.WindowsPlatform.Install(Path.Combine(Path.GetTempPath(), "AASW17.Tests", "AppData"));

                    _Accounts = new AccountService();
                    _Accounts.Start();
                    // What UIDialog.InitApiService does at the program's start.
                    ApiService.Manager.Init(ApiService.e_AppProjectId.DEVICE_SUPPORT);
                }
            }
            // Other test classes point the API root at their own service: each job sets it back.
            Environment.SetEnvironmentVariable(ApiConstants.API_ROOT_SETTING, _Accounts.Root);
        }
    }
}
