// Stand-in for MvvmCross.Platforms.Wpf (not served here): the views container that creates the
// WPF view of a view model request and hands it its view model.
using System;
using System.Windows;
using MvvmCross.Exceptions;
using MvvmCross.ViewModels;
using MvvmCross.Views;

namespace MvvmCross.Platforms.Wpf.Views
{
    public class MvxWpfViewsContainer : MvxViewsContainer, IMvxWpfViewsContainer
    {
        /// <summary>
        /// The view model comes from the request when the navigation already built it, else the
        /// view model loader builds it.
        /// </summary>
        public virtual FrameworkElement CreateView(MvxViewModelRequest request)
        {
            var viewType = GetViewType(request.ViewModelType);
            if (!typeof(IMvxWpfView).IsAssignableFrom(viewType) || !typeof(FrameworkElement).IsAssignableFrom(viewType))
                throw new MvxException("View {0} for {1} is not a WPF MvvmCross view", viewType, request.ViewModelType);

            var view = (IMvxWpfView)Activator.CreateInstance(viewType);
            var viewModel = Mvx.IoCProvider.Resolve<IMvxViewModelLoader>().LoadViewModel(request, null);
            view.ViewModel = viewModel;
            viewModel.ViewCreated();
            return (FrameworkElement)view;
        }
    }
}
