/*
 * Code-behind for the customer list page. A double-click on the customers grid stores the single
 * selected row in the view model's CustomerSelected property. Setting that property is the whole
 * hand-off to the view model.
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
    [MvvmCross.ViewModels.MvxViewForAttribute(typeof(CustomerListViewModel))]
    public partial class CustomerListView
    {
        private CustomerListViewModel _ViewModel => DataContext as CustomerListViewModel;

        public CustomerListView()
        {
            InitializeComponent();
            grdCustomers.MouseDoubleClick += DataGrid_MouseDoubleClick;
        }        

        private void DataGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // The null-conditional makes a null SelectedItems compare unequal to 1. A selection of
            // zero or several rows leaves CustomerSelected unchanged.
            if (grdCustomers.SelectedItems?.Count == 1)
            {
                _ViewModel.CustomerSelected = grdCustomers.SelectedItems[0] as TabCustomer;
                Logger.V("Selected Customer={Customer}", _ViewModel.CustomerSelected.Name);
            }
        }
    }
}
