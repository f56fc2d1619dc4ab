// Stand-in for MvvmCross (not served here): the application start that navigates to the first view model.
using System.Threading.Tasks;
using MvvmCross.Navigation;

namespace MvvmCross.ViewModels
{
    public interface IMvxAppStart
    {
        Task StartAsync(object hint = null);
        bool IsStarted { get; }
    }

    public abstract class MvxAppStart : IMvxAppStart
    {
        protected MvxAppStart(IMvxApplication application, IMvxNavigationService navigationService)
        {
            Application = application;
            NavigationService = navigationService;
        }

        protected IMvxApplication Application { get; }

        protected IMvxNavigationService NavigationService { get; }

        public bool IsStarted { get; private set; }

        public async Task StartAsync(object hint = null)
        {
            // Every call navigates again; MvvmCross starts only once.
            await NavigateToFirstViewModel(hint);
            IsStarted = true;
        }

        protected abstract Task NavigateToFirstViewModel(object hint = null);
    }
}
