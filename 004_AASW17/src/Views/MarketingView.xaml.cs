/*
 * Code-behind for MarketingViewModel, shown in the FullScreenContent region. The constructor only
 * loads the XAML layout.
 */
using System.Windows;
using System.Windows.Controls;
using AASW17.Mvvm;
using AASW15.ViewModels;
using MvvmCross.Platforms.Wpf.Views;
using MvvmCross.ViewModels;

namespace AASW17.Views
{
    [MvxViewFor(typeof(MarketingViewModel))]
    [MvxRegion("FullScreenContent")]
    public partial class MarketingView : MvxWpfView
    {
        public MarketingView()
        {
            InitializeComponent();
        }
    }
}
