/*
 * View registered for H2PeriodicConfigViewModel in the PageContent region; the code-behind only
 * loads XAML.
 */
using AASW15.ViewModels.WPF.H2;
using AASW17.Mvvm;
using MvvmCross.Platforms.Wpf.Views;
using MvvmCross.ViewModels;


namespace AASW17.Views
{
    [MvxRegion("PageContent")]
    [MvxViewFor(typeof(H2PeriodicConfigViewModel))]
    public partial class H2PeriodicConfigView : MvxWpfView
    {
        public H2PeriodicConfigView()
        {
            this.InitializeComponent();
        }
    }
}
