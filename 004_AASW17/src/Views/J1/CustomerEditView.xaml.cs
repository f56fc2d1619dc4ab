/*
 * Code-behind for the customer edit page, shown in the content region for CustomerEditViewModel.
 * Its only behaviour is to turn a double-click on the sites grid into the view model's
 * EditSiteCommand and log which site was opened.
 */
using AASW15.Functions;
using AASW15.Models;
using AASW15.ViewModels;
using AASW15.ViewModels.J1;
using AASW17.Mvvm;
using MITEVEX.ACL;
using MITEVEX.Utility.Core;
using System.Windows.Input;


namespace AASW17.Views.J1
{
    [MvxRegion(Constants.RegionContent)]
    [MvvmCross.ViewModels.MvxViewForAttribute(typeof(CustomerEditViewModel))]
    public partial class CustomerEditView
    {
        /// <summary>
        /// The `as` cast gives null when DataContext is not a CustomerEditViewModel. The handler's
        /// call then throws, and the catch logs it.
        /// </summary>
        private CustomerEditViewModel _ViewModel => DataContext as CustomerEditViewModel;

        public CustomerEditView()
        {
            InitializeComponent();
            grdSites.MouseDoubleClick += GrdSites_MouseDoubleClick;
        }

        /// <summary>
        /// Double-click on a site row → open site in edit mode directly from Customer Edit page.
        /// </summary>
        private void GrdSites_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Only a single selected row opens a site. Zero or several selected rows, or a
                // null SelectedItems, do nothing.
                if (grdSites.SelectedItems?.Count == 1)
                {
                    // An item that is not a TabSito becomes null and is still passed to the
                    // command. The log line reads it with `?.`.
                    var site = grdSites.SelectedItems[0] as TabSito;
                    _ViewModel.EditSiteCommand.Execute(site);
                    Logger.V("CTS.GrdSites.DoubleClick: Opened site ID:{Id}, Tag:'{Tag}'", site?.Id, site?.Tag);
                }
            }
            catch (System.Exception ex)
            {
                Logger.E(ex, "CTS.GrdSites.DoubleClick: Error opening site");
            }
        }
    }
}
