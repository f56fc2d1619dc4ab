/*
 * Code-behind for the intervention edit page, and it has three behaviours. A double-click on the
 * samples grid runs EditSampleCommand with the selected TabSample. A double-click on the header
 * grid switches the view model into page-edit mode. Pressing Enter or Tab in a text box pushes its
 * text into the bound source at once. Only the samples handler is attached in the constructor.
 */
using AASW15.Functions;
using AASW15.Models;
using AASW15.ViewModels.J1;
using AASW17.Mvvm;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Data;

using MITEVEX.Utility.Core;

namespace AASW17.Views.J1
{
    [MvxRegion(Constants.RegionContent)]
    [MvvmCross.ViewModels.MvxViewForAttribute(typeof(InterEditViewModel))]
    public partial class InterEditView
    {
        private InterEditViewModel _ViewModel => DataContext as InterEditViewModel;

        public InterEditView()
        {
            InitializeComponent();
            grdSamples.MouseDoubleClick += GrdSamples_MouseDoubleClick;
        }

        /// <summary>
        /// Double-click on a sample row → open sample in edit mode.
        /// </summary>
        private void GrdSamples_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Only a single selected row opens a sample. Other selections are ignored.
                if (grdSamples.SelectedItems?.Count == 1)
                {
                    // A row that is not a TabSample yields null, which is still handed to the
                    // command.
                    var sample = grdSamples.SelectedItems[0] as TabSample;
                    _ViewModel.EditSampleCommand.Execute(sample);
                    Logger.V("CTS.GrdSamples.DoubleClick: Opened sample ID:{Id}, Date:'{Date}'", sample?.Id, sample?.DateFormatted);
                }
            }
            catch (System.Exception ex)
            {
                Logger.E(ex, "CTS.GrdSamples.DoubleClick: Error opening sample");
            }
        }

        private void GrdHeader_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // This always sets PageEdit to true. Nothing in this view sets it back to false.
                _ViewModel.PageEdit = true;
            }
            catch (System.Exception ex)
            {
                Logger.E(ex, "CTS.GrdHeader.DoubleClick: Error toggling page edit");
            }
        }

        /// <summary>
        /// Enter and Tab both commit the text. Other keys leave the binding to its normal update
        /// trigger.
        /// </summary>
        private void TextBox_KeyEnterUpdate(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Enter || e.Key == System.Windows.Input.Key.Tab)
            {
                // This is a direct cast, so the handler works only when the sender is a TextBox.
                // Any other sender throws InvalidCastException.
                TextBox tBox = (TextBox)sender;
                DependencyProperty prop = TextBox.TextProperty;

                // UpdateSource copies the current text into the bound property now, before focus
                // leaves the box. A text box with no Text binding returns null and is skipped.
                BindingExpression binding = BindingOperations.GetBindingExpression(tBox, prop);
                if (binding != null) { binding.UpdateSource(); }
            }
        }
    }
}
