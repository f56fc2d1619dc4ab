/*
 * View registered for FuelEditViewModel in the PageContent region; it only loads its XAML.
 */
using AASW15.ViewModels.WPF;
using AASW17.Mvvm;
using MvvmCross.Platforms.Wpf.Views;
using MvvmCross.ViewModels;



namespace AASW17.Views
{
    [MvxRegion("PageContent")]
    [MvxViewFor(typeof(FuelEditViewModel))]
    public partial class FuelEditView : MvxWpfView
    {
        public FuelEditView()
        {
            this.InitializeComponent();
        }
    }
}
