/*
 * Code-behind for the site edit page. A double-click on the interventions grid passes the single
 * selected TabIntervento to EditInterCommand and logs its id and date. Any exception is caught and
 * logged instead of propagating.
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
    [MvvmCross.ViewModels.MvxViewForAttribute(typeof(SiteEditViewModel))]
    public partial class SiteEditView
    {
        private SiteEditViewModel _ViewModel => DataContext as SiteEditViewModel;

        public SiteEditView()
        {
            InitializeComponent();
            grdInterventi.MouseDoubleClick += GrdInters_MouseDoubleClick;
        }

        /// <summary>Double-click on an intervento row → open in edit mode.</summary>
        private void GrdInters_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Only a single selected row opens an intervention. Zero or several rows, or a
                // null SelectedItems, do nothing.
                if (grdInterventi.SelectedItems?.Count == 1)
                {
                    // A row that is not a TabIntervento becomes null and is still passed to the
                    // command.
                    var inter = grdInterventi.SelectedItems[0] as TabIntervento;
                    _ViewModel.EditInterCommand.Execute(inter);
                    Logger.V("CTS.GrdInters.DoubleClick: Opened intervento ID:{Id}, Date:'{Date}'", inter?.Id, inter?.DateFormatted);
                }
            }
            catch (System.Exception ex)
            {
                Logger.E(ex, "CTS.GrdInters.DoubleClick: Error opening intervento");
            }
        }
    }
}
