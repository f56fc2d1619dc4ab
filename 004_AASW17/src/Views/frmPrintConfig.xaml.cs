/*
 * Dialog window that asks for a print mode on an AnalysisViewModel given by the caller. The view
 * model becomes the data context before the XAML loads, a checkbox sets whether the chosen mode is
 * stored as a preference, and each of three buttons passes its own mode to ChoosePrintMode before
 * the dialog closes with a true result.
 */
using AASW15.ViewModels;
using System.Windows;


namespace AASW17.Views
{
    public partial class frmPrintConfig : Window
    {
        private AnalysisViewModel? AnaVM
        {
            get
            {
                return this.DataContext as AnalysisViewModel;
            }
        }

        /// <summary>
        /// DataContext is set before InitializeComponent so bindings in the XAML find the view
        /// model when they are created.
        /// </summary>
        public frmPrintConfig(AnalysisViewModel VM)
        {
            this.DataContext = VM;
            this.InitializeComponent();

        }

        private void FrmPrintConfig_Loaded(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Checking and unchecking map straight onto StorePrintModePreference.
        /// </summary>
        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            if (AnaVM != null)
            {
                AnaVM.StorePrintModePreference = true;
            }
        }

        private void CheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            if (AnaVM != null)
            {
                AnaVM.StorePrintModePreference = false;
            }
        }

        /// <summary>
        /// One handler serves all three buttons, picking the mode by comparing sender; a sender
        /// matching none still closes with a true result without choosing a mode.
        /// </summary>
        private void CmdOk_Click(object sender, RoutedEventArgs e)
        {
            if (sender == this.btnRealtime) { AnaVM?.ChoosePrintMode((int)AnalysisViewModel.ePrintMode.REALTIME); }
            else if (sender == this.btnLast) { AnaVM?.ChoosePrintMode((int)AnalysisViewModel.ePrintMode.LAST_PERIODIC); }
            else if (sender == this.btnAvg) { AnaVM?.ChoosePrintMode((int)AnalysisViewModel.ePrintMode.AVG_PERIODICS); }


            // DialogResult true is what the caller of ShowDialog receives.
            this.DialogResult = true;
            this.Close();
        }
    }
}
