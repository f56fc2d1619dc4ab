/*
 * Full-screen code-behind for ScanViewModel that passes device list selection changes to the view
 * model.
 */
using System.Windows;
using System.Windows.Controls;
using AASW15.ViewModels;
using AASW17.Mvvm;
using MvvmCross.Platforms.Wpf.Views;
using MvvmCross.ViewModels;

namespace AASW17.Views
{
    /// <summary>
    /// Interaction logic for ScanView.xaml
    /// </summary>
    [MvxViewFor(typeof(ScanViewModel))]
    [MvxRegion("FullScreenContent")]
    public partial class ScanView : MvxWpfView
    {
        public ScanView()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Passes the first newly added item to the bridge method, or null when the change only
        /// removed items. If the binding context holds no ScanViewModel, nothing happens.
        /// </summary>
        private void SelectedDeviceChanged(object sender, SelectionChangedEventArgs e)
        {
           (base.BindingContext.DataContext as ScanViewModel)?.SelectedDeviceChangedBridgeMvx(sender, e.AddedItems.Count>0?e.AddedItems[0]:null);
        }
    }
}
