/*
 * View registered for FindViewModel in the FullScreenContent region; the code-behind only loads
 * its XAML.
 */
using AASW17.Mvvm;
using System.Windows.Controls;
using System.Windows;
using MvvmCross.Platforms.Wpf.Views;
using MvvmCross.ViewModels;
using AASW15.ViewModels.WPF;

namespace AASW17.Views
{
    [MvxRegion("FullScreenContent")]
    [MvxViewFor(typeof(FindViewModel))]
    public partial class FindView : MvxWpfView
    {

        public FindView()
        {
            InitializeComponent();
        }

    }
}
