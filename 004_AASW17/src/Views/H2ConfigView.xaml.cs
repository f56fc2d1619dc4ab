/*
 * View registered for H2ConfigViewModel in the PageContent region; it only loads its XAML.
 */
using AASW15.ViewModels.WPF.H2;
using AASW17.Mvvm;
using MvvmCross.Platforms.Wpf.Views;
using MvvmCross.ViewModels;


namespace AASW17.Views
{
    [MvxRegion("PageContent")]
    [MvxViewFor(typeof(H2ConfigViewModel))]
    public partial class H2ConfigView : MvxWpfView
    {
        public H2ConfigView()
        {
            this.InitializeComponent();
        }
    }
}
