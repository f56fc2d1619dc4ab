// Stand-in for MvvmCross.Platforms.Wpf (not served here): the base of the program's views, a user
// control whose data context is its view model and which tells the view model when it appears and
// disappears.
using System.Windows;
using System.Windows.Controls;
using MvvmCross.Base;
using MvvmCross.Binding.BindingContext;
using MvvmCross.ViewModels;

namespace MvvmCross.Platforms.Wpf.Views
{
    public class MvxWpfView : UserControl, IMvxWpfView
    {
        private IMvxViewModel _ViewModel;

        public MvxWpfView()
        {
            BindingContext = new MvxBindingContext();
            DataContextChanged += (s, e) => BindingContext.DataContext = e.NewValue;
            Loaded += (s, e) =>
            {
                ViewModel?.ViewAppearing();
                ViewModel?.ViewAppeared();
            };
            Unloaded += (s, e) =>
            {
                ViewModel?.ViewDisappearing();
                ViewModel?.ViewDisappeared();
            };
        }

        public IMvxViewModel ViewModel
        {
            get { return _ViewModel; }
            set
            {
                _ViewModel = value;
                DataContext = value;
            }
        }

        public IMvxBindingContext BindingContext { get; set; }

        object IMvxDataConsumer.DataContext
        {
            get { return DataContext; }
            set { DataContext = value; }
        }
    }

}
