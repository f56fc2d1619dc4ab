/*
 * Code-behind for the left menu, which MvvmCross places in the MenuContent region for
 * LeftMenuViewModel. The constructor only loads the XAML.
 */
using AASW15.ViewModels.WPF;
using AASW17.Mvvm;
using MvvmCross.Platforms.Wpf.Views;
using MvvmCross.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace AASW17.Views
{
    [MvxViewFor(typeof(LeftMenuViewModel))]
    [MvxRegion("MenuContent")]
    public partial class LeftMenuView : MvxWpfView
    {
        public LeftMenuView()
        {
            InitializeComponent();
        }
    }
}
