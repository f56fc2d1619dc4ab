/*
 * Lets the user browse for a firmware file and hands the chosen path to the bound view model's
 * LoadFwFile. Any exception from the dialog or the load is logged instead of propagating to the
 * click.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using AASW17.Mvvm;
using AASW15.ViewModels.WPF;
using MvvmCross.Platforms.Wpf.Views;
using MvvmCross.ViewModels;
using MITEVEX.Utility.Core;

namespace AASW17.Views
{
    [MvxViewFor(typeof(J1SoftwareUpdateViewModel))]
    [MvxRegion("PageContent")]
    /// <summary>
    /// Interaction logic for J1SoftwareUpdateView.xaml
    /// </summary>
    public partial class J1SoftwareUpdateView : MvxWpfView
    {
        public J1SoftwareUpdateView()
        {
            InitializeComponent();
        }

        private void CmdBrowse_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Create OpenFileDialog
                Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();

                // Set filter for file extension and default file extension
                dlg.DefaultExt = "zip";
                // There are two filter entries: .zip first, which is also the default extension,
                // and .swu second. Each entry is a label and a pattern separated by a pipe.
                dlg.Filter = "zip firmware|*.zip|fw file|*.swu";

                // Display OpenFileDialog by calling ShowDialog method
                Nullable<bool> result = dlg.ShowDialog();

                // Load the selected firmware file
                if (result == true)
                {
                    // This is reached only when ShowDialog returned true, because the WPF dialog
                    // returns a nullable bool and a cancel gives false. The view model is read
                    // from DataContext at this moment.
                    var vm = this.DataContext as J1SoftwareUpdateViewModel;
                    vm.LoadFwFile(dlg.FileName, true);
                }
            }
            catch (Exception gex)
            {
                Logger.E("cmd browse file", gex, "CmdBrowse_Click");
            }
        }
    }
}
