/*
 * Code-behind for the master menu list shown in the MenuMasterContent region.
 */
using System.Windows;
using System.Windows.Controls;
using AASW15.ViewModels;
using AASW17.Mvvm;
using MvvmCross.Platforms.Wpf.Views;
using MvvmCross.ViewModels;

namespace AASW17.Views
{
    [MvxViewFor(typeof(MainMasterViewModel))]
    [MvxRegion("MenuMasterContent")]
    public partial class MainMasterView : MvxWpfView
    {
        public MainMasterView()
        {
            InitializeComponent();
        }
        private void lstmenu_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Clearing the selection on every change keeps no item selected, so choosing the same
            // item again raises SelectionChanged again.
            this.lstMenu.SelectedIndex = -1;
        }
    }
}
