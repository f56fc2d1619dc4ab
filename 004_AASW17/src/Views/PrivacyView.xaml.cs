/*
 * Code-behind for PrivacyViewModel in the FullScreenContent region. The constructor only loads the
 * XAML layout.
 */
using System.Windows;
using System.Windows.Controls;
using AASW15.ViewModels;
using AASW17.Mvvm;
using MvvmCross.Platforms.Wpf.Views;
using MvvmCross.ViewModels;

namespace AASW17.Views
{
    [MvxViewFor(typeof(PrivacyViewModel))]
    [MvxRegion("FullScreenContent")]
    public partial class PrivacyView : MvxWpfView
    {
        public PrivacyView()
        {
            InitializeComponent();
        }
    }
}
