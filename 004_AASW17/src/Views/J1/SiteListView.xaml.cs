/*
 * Code-behind for the site list page. A double-click on the sites grid stores the single selected
 * row in the view model's SiteSelected property.
 */
using AASW15.Functions;
using AASW15.Models;
using AASW15.ViewModels.J1;
using AASW17.Mvvm;
using System.Windows.Input;

using System.Windows.Controls;
using MITEVEX.Utility.Core;

namespace AASW17.Views.J1
{
    [MvxRegion(Constants.RegionContent)]
    [MvvmCross.ViewModels.MvxViewForAttribute(typeof(SiteListViewModel))]
    public partial class SiteListView
    {
        private SiteListViewModel _ViewModel => DataContext as SiteListViewModel;

        public SiteListView()
        {
            InitializeComponent();
            grdSites.MouseDoubleClick += DataGrid_MouseDoubleClick;
        }        

        private void DataGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // The action runs only with exactly one selected row. Otherwise SiteSelected keeps its
            // previous value.
            if (grdSites.SelectedItems?.Count == 1)
            {
                _ViewModel.SiteSelected = grdSites.SelectedItems[0] as TabSito;
                Logger.V("Selected Site={Site}", _ViewModel.SiteSelected.TagUI);
            }
        }
    }
}
