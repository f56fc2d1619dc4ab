/*
 * Hosts the PageContent and FullScreenContent frames and offers back-navigation helpers for them.
 * The page frame can be popped to its first entry or stepped back a given number of times. The
 * full-screen frame steps back and is hidden when only one entry remains behind it. The view also
 * starts an update installer after the user confirms a prompt shown through the view model, and
 * most helpers log errors rather than throw them.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Shapes;
using AASW15.Models;
using AASW15.ViewModels;
using MvvmCross.Platforms.Wpf.Presenters.Attributes;
using MvvmCross.Platforms.Wpf.Views;
using MvvmCross.ViewModels;
using MITEVEX.Lang.Core;
using MITEVEX.Utility.Core;

namespace AASW17.Views
{
    [MvxViewFor(typeof(RootViewModel))]
    [MvxContentPresentation]
    public partial class RootView : MvxWpfView
    {
        private RootViewModel RootVM => DataContext as RootViewModel;
        public RootView()
        {
            InitializeComponent();
        }

        public void PopToRoot()
        {
            var page = PageContent;

            // This calls GoBack until the journal is empty, which leaves the frame on its first
            // page. Nothing happens if the frame cannot go back.
            while (page.CanGoBack)
            {
                page.GoBack();
            }
        }

        public void GoBackFullScreen()
        {
            try
            {
                var fullScreenFrame = FullScreenContent;

                int backStackDepth = 0;
                if (fullScreenFrame.BackStack != null)
                {
                    foreach (object item in fullScreenFrame.BackStack) backStackDepth++;
                }
                // With exactly one entry behind the current page, GoBack returns to the first
                // full-screen page, so the frame is hidden. With a depth of 2, for example, it
                // just steps back and stays visible.
                if (backStackDepth == 1)
                {
                    FullScreenContent.Visibility = Visibility.Hidden;
                }
                if (fullScreenFrame.CanGoBack)
                {
                    fullScreenFrame.GoBack();
                }
            }
            catch (Exception gex)
            {
                Logger.E("RootView.cs.GoBackFullScreen.Generic", gex, "GoBackFullScreen");
            }
        }

        public void GoBackContentPage(string depthString)
        {
            try
            {
                // A blank or non-numeric argument defaults to one step. For example, "3" goes back
                // three pages, while zero or a negative value skips the loop.
                if (string.IsNullOrWhiteSpace(depthString) || !int.TryParse(depthString, out int depth))
                {
                    depth = 1;
                }
                var page = PageContent;
                for (int i = 0; i < depth; i++)
                {
                    // Checking CanGoBack on each pass stops early when the history runs out,
                    // instead of letting GoBack throw.
                    if (page.CanGoBack) page.GoBack();
                }
            }
            catch (Exception gex)
            {
                Logger.E("RootView.cs.GoBackContentPage.Generic["+depthString+"]", gex, "GoBackContentPage");
            }
        }
        private async void CmdUpdateSoftware_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var opDlg = new AlertMessage(LanguageManager.Instance[2900],
                LanguageManager.Instance[3245],
                LanguageManager.Instance[957],
                LanguageManager.Instance[3143]);
                if (await RootVM.PromptDisplayOnMainThread(opDlg))
                {
                    System.Diagnostics.Process.Start(System.IO.Path.Combine(RootVM.UpdateAvailablePath, "mysetup.exe"));
                }
            }
            catch (Exception gex)
            {
                Logger.E("RootView.cs.Update", gex, "CmdUpdateSoftware_Click");
            }
        }
        private async void cmdTestGRPCstrct_Click(object sender, RoutedEventArgs e)
        {
        }
    }
}
