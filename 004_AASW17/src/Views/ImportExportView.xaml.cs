/*
 * Handles the import and restore buttons: a Windows Forms open dialog picks a file, its path is
 * stored on the bound view model, and the view model's import command then runs.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using AASW17.Mvvm;
using AASW15.ViewModels;
using MvvmCross.Platforms.Wpf.Views;
using MvvmCross.ViewModels;
using MITEVEX.Lang.Core;

namespace AASW17.Views
{
    [MvxViewFor(typeof(ImportExportViewModel))]
    [MvxRegion("PageContent")]
    public partial class ImportExportView : MvxWpfView
    {
        private ImportExportViewModel VM => DataContext as ImportExportViewModel;

        public ImportExportView()
        {
            InitializeComponent();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            var ofd = new System.Windows.Forms.OpenFileDialog();
            ofd.Title = LanguageManager.Instance[358];

            if (ofd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                VM.ImportPathWin = ofd.FileName;
                // Both buttons share this handler, and the sender decides which strategy is passed
                // to the command. A click from any other element only stores the path.
                if (sender == import_button)
                    VM.ImportDatabaseCommand.Execute(VM.MigrationStrategy);
                else if (sender == restore_button)
                    VM.ImportDatabaseCommand.Execute(VM.RestoreStrategy);
            }
        }
    }
}
