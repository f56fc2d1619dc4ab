/*
 * Supplies a WPF Page that acts as an MvvmCross view. It forwards load and unload events to its
 * view model's lifecycle calls and exposes the view model as the WPF DataContext. The generic
 * subclass adds a typed ViewModel and a binding-set helper on top of the same storage.
 */
using System.Windows.Controls;

using MvvmCross.Base;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Wpf.Views;
using MvvmCross.ViewModels;

namespace AASW17.Mvvm
{
    public class MvxWpfPage : Page, IMvxWpfView
    {
        private IMvxViewModel _viewModel;

        /// <summary>
        /// Like the MvvmCross views, the page tells its view model when it is shown and when it
        /// leaves (login, register, settings, sensors and the J1 pages start their work there).
        /// </summary>
        public MvxWpfPage()
        {
            // Appearing is always raised before Appeared; until a view model is assigned, the
            // null-conditional calls do nothing.
            Loaded += (s, e) =>
            {
                _viewModel?.ViewAppearing();
                _viewModel?.ViewAppeared();
            };
            Unloaded += (s, e) =>
            {
                _viewModel?.ViewDisappearing();
                _viewModel?.ViewDisappeared();
            };
        }
        public IMvxViewModel ViewModel
        {
            get
            {
                return _viewModel;
            }

            set
            {
                _viewModel = value;
                // Setting the view model also sets DataContext, so XAML bindings follow it.
                this.DataContext = value;
            }
        }
        public IMvxBindingContext BindingContext { get; set; }

        /// <summary>
        /// MvvmCross's data-consumer DataContext maps straight onto the WPF DataContext, which need
        /// not match ViewModel once it is set separately.
        /// </summary>
        object IMvxDataConsumer.DataContext
        {
            get
            {
                return this.DataContext;
            }

            set
            {
                this.DataContext = value;
            }
        }
    }

    public class MvxWpfPage<TViewModel> : MvxWpfPage, IMvxWpfView<TViewModel> where TViewModel : class, IMvxViewModel
    {
        public new TViewModel ViewModel
        {
            get
            {
                // The cast throws if the stored view model is not a TViewModel.
                return (TViewModel)base.ViewModel;
            }

            set
            {
                base.ViewModel = (TViewModel)value;
            }
        }

        public MvxFluentBindingDescriptionSet<IMvxWpfView<TViewModel>, TViewModel> CreateBindingSet()
        {
            return this.CreateBindingSet<IMvxWpfView<TViewModel>, TViewModel>();
        }

        object IMvxDataConsumer.DataContext
        {
            get
            {
                return this.DataContext;
            }

            set
            {
                this.DataContext = value;
            }
        }
    }
}
