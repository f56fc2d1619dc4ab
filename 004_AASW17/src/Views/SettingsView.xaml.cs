/*
 * Settings page code-behind with two browse buttons. One picks a report banner image through an
 * OpenFileDialog and stores the path in ReportBannerFile. The other picks a folder through the
 * Windows Forms FolderBrowserDialog and stores it in BackupPath. Each writes to the view model
 * only when the user confirms the dialog.
 */
using AASW15.Functions;
using AASW15.ViewModels;
using AASW17.Mvvm;
using System;
using MITEVEX.Lang.Core;
using MITEVEX.Utility.Core;
using System.Windows;
using Microsoft.Win32;

namespace AASW17.Views
{
    [MvxRegion(Constants.RegionContent)]
    [MvvmCross.ViewModels.MvxViewForAttribute(typeof(SettingsViewModel))]
    public partial class SettingsView
    {
        private SettingsViewModel SettingsVM => DataContext as SettingsViewModel;

        public SettingsView()
        {
            InitializeComponent();
        }

        private void CmdBannerfile_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The dialog opens on the current banner path, shows only image files, and takes
                // its title from the language table.
                OpenFileDialog dlg = new OpenFileDialog
                {
                    FileName = SettingsVM.ReportBannerFile,
                    Filter = Constants.DialogImagesFilter,
                    Title = LanguageManager.Instance[3241] //"Select Report Banner File"
                };

                // ShowDialog returns a nullable bool. GetValueOrDefault maps both null and false
                // to false, so a cancel leaves ReportBannerFile unchanged.
                if (dlg.ShowDialog().GetValueOrDefault())
                {
                    SettingsVM.ReportBannerFile = dlg.FileName;
                }
            }
            catch (Exception ex)
            {
                Logger.E("Banner.Generic", ex, nameof(CmdBannerfile_Click));
            }
        }

        private void cmdBackupPathBrowse_Click(object sender, RoutedEventArgs e)
        {
            // This handler has no try/catch, unlike the banner handler, so an exception here
            // propagates. A cancel leaves BackupPath as it was.
            System.Windows.Forms.FolderBrowserDialog dlg = new System.Windows.Forms.FolderBrowserDialog();
            if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                SettingsVM.BackupPath = dlg.SelectedPath;
            }
        }
    }
}
