// Stand-in for MvvmCross.Platforms.Wpf (not served here): the contracts of WPF views, of the view
// loader and of the views container.
using System.Windows;
using MvvmCross.Binding.BindingContext;
using MvvmCross.ViewModels;
using MvvmCross.Views;

namespace MvvmCross.Platforms.Wpf.Views
{
    public interface IMvxWpfView : IMvxView, IMvxBindingContextOwner
    {
    }

    public interface IMvxWpfView<TViewModel> : IMvxWpfView, IMvxView<TViewModel> where TViewModel : class, IMvxViewModel
    {
    }

    /// <summary>
    /// Builds the view of a request, with its view model set.
    /// </summary>
    public interface IMvxWpfViewLoader
    {
        FrameworkElement CreateView(MvxViewModelRequest request);
    }

    public interface IMvxWpfViewsContainer : IMvxViewsContainer, IMvxWpfViewLoader
    {
    }
}
