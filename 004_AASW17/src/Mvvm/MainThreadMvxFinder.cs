using System;
using System.Threading.Tasks;
using AASW15.Interfaces;
using MvvmCross;
using MvvmCross.Base;

namespace AASW17.Mvvm
{
    /// <summary>
    /// Runs an action on the UI thread through the MvvmCross main-thread dispatcher that the WPF
    /// setup registers.
    /// </summary>
    public class MainThreadMvxFinder : IMainThreadFinder
    {
        public Task InvokeOnMainThreadAsync(Action action)
        {
            return Mvx.IoCProvider.Resolve<IMvxMainThreadAsyncDispatcher>().ExecuteOnMainThreadAsync(action);
        }
    }
}
