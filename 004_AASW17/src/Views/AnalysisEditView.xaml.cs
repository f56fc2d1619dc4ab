/*
 * Code-behind for the analysis edit page bound to AnalysisEditViewModel. A double click on a
 * single sample row runs EditSampleCommand with that TabSample, a header double click sets
 * PageEdit, and Enter or Tab in a text box pushes its text to the bound source. Both double-click
 * handlers log and absorb any exception.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using AASW15.Functions;
using AASW15.Models;
using AASW15.ViewModels;
using MvvmCross.Platforms.Wpf.Views;
using MvvmCross.ViewModels;
using MITEVEX.Utility.Core;
using Logger = MITEVEX.Utility.Core.Logger;

using AASW17.Mvvm;// -PageView

namespace AASW17.Views
{
    /// <summary>
    /// Logica di interazione per AnalysisEditView.xaml
    /// </summary>
    [MvxRegion("PageContent")]      // +PageView: added
    [MvxViewFor(typeof(AnalysisEditViewModel))] // +PageView: added
    public partial class AnalysisEditView : MvxWpfView
    {
        private AnalysisEditViewModel _ViewModel { get { return DataContext as AnalysisEditViewModel; } }
        public AnalysisEditView()
        {
            InitializeComponent();
            grdAnalyses.MouseDoubleClick += GrdAnalyses_MouseDoubleClick;
        }
        private void GrdAnalyses_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Zero or several selected rows leave the command unrun; a non-TabSample item
                // reaches the command as null.
                if (grdAnalyses.SelectedItems?.Count == 1)
                {
                    TabSample sample = grdAnalyses.SelectedItems[0] as TabSample;
                    _ViewModel.EditSampleCommand.Execute(sample);
                    Logger.V("CTS.GrdAnalyses.DoubleClick: Opened sample ID:{Id}, Number:'{Number}'", sample?.Id, sample?.Number);

                }
            }
            catch (System.Exception ex)
            {
                Logger.E(ex, "CTS.GrdAnalyses.DoubleClick: Error opening analysis");
            }
        }


        private void GrdHeader_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // A header double click only switches edit mode on; a null view model throws and
                // is logged below.
                _ViewModel.PageEdit = true;
            }
            catch (System.Exception ex)
            {
                Logger.E(ex, "CTS.GrdHeader.DoubleClick: Error toggling page edit");
            }
        }
        // Update TB binding on Enter or Tab
        private void TextBox_KeyEnterUpdate(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter || e.Key == Key.Tab)
            {
                var TB = (TextBox)sender;
                // TextBox.Text bindings by default write back only on focus loss, so this forces
                // the write at once; BE is null when Text has no binding.
                var BE = TB.GetBindingExpression(TextBox.TextProperty);
                BE?.UpdateSource();
            }
        }
    }
}
