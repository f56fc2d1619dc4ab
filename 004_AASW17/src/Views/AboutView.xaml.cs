/*
 * Shows AboutViewModel in the PageContent region of the multi-region presenter created in Setup;
 * the constructor only loads the XAML.
 */
using AASW15.ViewModels.WPF;
using AASW17.Mvvm;
using MvvmCross.Platforms.Wpf.Views;
using MvvmCross.ViewModels;
using System.Windows;


namespace AASW17.Views
{
    [MvxRegion("PageContent")]
    [MvxViewFor(typeof(AboutViewModel))]
    /// <summary>
    /// Interaction logic for AboutView.xaml
    /// </summary>
    public partial class AboutView : MvxWpfView
    {
        public AboutView()
        {
            this.InitializeComponent();
        }
    }
}
