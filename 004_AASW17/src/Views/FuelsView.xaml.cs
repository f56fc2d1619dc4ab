/*
 * View for FuelsViewModel, shown in PageContent, whose only code is an import button. It lets the
 * user pick a JSON file and passes its path to the view model's import command.
 */
using AASW15.ViewModels.WPF;
using AASW17.Mvvm;
using MvvmCross.Platforms.Wpf.Views;
using MvvmCross.ViewModels;
using Microsoft.Win32;
using System;
using System.Windows.Controls;
using System.Windows;


namespace AASW17.Views
{
    [MvxRegion("PageContent")]
    [MvxViewFor(typeof(FuelsViewModel))]
    public partial class FuelsView : MvxWpfView
    {

        private FuelsViewModel VM
        {
            get
            {
                return this.DataContext as FuelsViewModel;
            }
        }

        public FuelsView()
        {
            InitializeComponent();
        }

        private void cmdImportData_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Offers only .json files, adding that extension when the typed name has none.
                var _dlg = new OpenFileDialog();
                _dlg.DefaultExt = "json";
                _dlg.Filter = "Fuels/JSON|*.json";

                // ShowDialog returns a nullable bool; only an explicit true means a file was
                // chosen.
                Nullable<bool> dialogSucceded = _dlg.ShowDialog();
                if (dialogSucceded == true)
                {
                    // The path must be set before the command runs, since the command is expected
                    // to read FuelsToImport.
                    this.VM.FuelsToImport = _dlg.FileName;
                    this.VM.ImportCustomFuelsCommand.Execute(this);
                }

            }
            catch { }
        }

    }
}
