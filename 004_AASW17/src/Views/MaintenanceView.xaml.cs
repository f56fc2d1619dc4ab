/*
 * Code-behind that MvvmCross pairs with MaintenanceViewModel and shows in the PageContent region.
 * Apart from loading its XAML, it adds no behaviour.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using AASW17.Mvvm;
using AASW15.ViewModels.WPF;
using MvvmCross.Platforms.Wpf.Views;
using MvvmCross.ViewModels;

namespace AASW17.Views
{
    [MvxViewFor(typeof(MaintenanceViewModel))]
    [MvxRegion("PageContent")]
    public partial class MaintenanceView : MvxWpfView
    {
        public MaintenanceView()
        {
            InitializeComponent();
        }
    }
}
