/*
 * Passes the data-logger interval and sample count to the settings view model's commands when
 * their text boxes lose focus. It also blocks non-digit characters while the user types.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using AASW15.ViewModels;
using AASW17.Mvvm;
using MvvmCross.Platforms.Wpf.Views;
using MvvmCross.ViewModels;

namespace AASW17.Views
{
    [MvxViewFor(typeof(MainDetailViewModel))]
    [MvxRegion("PageContent")]
    public partial class MainDetailView : MvxWpfView
    {
        /// <summary>
        /// This is null when the DataContext is not a MainDetailViewModel or has no SettingsVM. The
        /// handlers then do nothing because of the null-conditional calls.
        /// </summary>
        private AnalysisSettingsViewModel AnalysisSettingsVM => (DataContext as MainDetailViewModel)?.SettingsVM;

        public MainDetailView()
        {
            InitializeComponent();
        }

        private void MvxWpfView_Loaded(object sender, RoutedEventArgs e)
        {
        }
        
        private void TxtInterval_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                AnalysisSettingsVM?.AdjustDataLoggerInterval?.Execute((sender as TextBox).Text);
            }
            catch { }
        }

        private void TxtSamples_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                AnalysisSettingsVM?.AdjustDataLoggerSamples?.Execute((sender as TextBox).Text);
            }
            catch { }
        }

        private void TxtInterval_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            try
            {
                System.Text.RegularExpressions.Regex validator = new System.Text.RegularExpressions.Regex("[^0-9]+"); //regex that matches disallowed text
                // Marking the event handled cancels that input, so typing "5" is kept while "a" or
                // "-" is rejected.
                e.Handled = validator.IsMatch(e.Text);
            }
            catch { }
        }
    }
}
