// Stand-in for MvvmCross (not served here): navigation between view models.
using System;
using System.Threading.Tasks;
using MvvmCross.ViewModels;

namespace MvvmCross.Navigation
{
    public interface IMvxNavigateEventArgs
    {
        IMvxViewModel ViewModel { get; }
    }

    public class MvxNavigateEventArgs : EventArgs, IMvxNavigateEventArgs
    {
        public MvxNavigateEventArgs(IMvxViewModel viewModel)
        {
            ViewModel = viewModel;
        }

        public IMvxViewModel ViewModel { get; }
    }

    public interface IMvxNavigationService
    {
        event EventHandler<IMvxNavigateEventArgs> DidNavigate;

        Task<bool> Navigate(string path, IMvxBundle presentationBundle = null);
        Task<bool> Navigate(Type viewModelType, IMvxBundle presentationBundle = null);
        Task<bool> Navigate<TViewModel>(IMvxBundle presentationBundle = null) where TViewModel : IMvxViewModel;
        Task<bool> Navigate<TViewModel, TParameter>(TParameter param, IMvxBundle presentationBundle = null) where TViewModel : IMvxViewModel<TParameter>;
        Task<bool> Close(IMvxViewModel viewModel);
        Task<bool> ChangePresentation(MvxPresentationHint hint);
    }
}
