/*
 * Decides which sensor-grid columns are visible once the grid has loaded. The decision uses the
 * license level and the view model's J1, K2_OR_H2_Dealer and K2_OR_H2 flags. The steps run in a
 * fixed order, so later checks override earlier ones.
 */
using AASW15.Functions;
using AASW15.Models;
using AASW15.ViewModels;
using AASW15.ViewModels.WPF;
using AASW17.Mvvm;
using MvvmCross.Presenters.Hints;
using MvvmCross.ViewModels;
using MITEVEX.ACL;
using System.Windows;


namespace AASW17.Views
{
    [MvxRegion(Constants.RegionContent)]
    [MvxViewFor(typeof(SensorsViewModel))]
    public partial class SensorsView
    {
        private SensorsViewModel _ViewModel => DataContext as SensorsViewModel;

        public SensorsView()
        {
            InitializeComponent();
        }

        private void grdSensors_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // The Ppm and Life columns are shown only for a retailer-or-higher license.
                if (LicenseLevelManager.Instance.IsRetailerOrMore)
                {
                    clmPpm.Visibility = Visibility.Visible;
                    clmLife.Visibility = Visibility.Visible;
                }
                else
                {
                    clmPpm.Visibility = Visibility.Hidden;
                    clmLife.Visibility = Visibility.Hidden;
                }

                // This check comes after the license check so that J1 can re-hide Ppm and Life.
                // For example, a retailer license with J1 set ends with Ppm hidden.
                if (_ViewModel.J1)
                {
                    clmManufDate.Visibility = Visibility.Hidden;
                    clmPpm.Visibility = Visibility.Hidden;
                    clmLife.Visibility = Visibility.Hidden;
                    clmEditLinearization.Visibility = Visibility.Hidden;
                }
                else
                {
                    // Show edit-linearization column only for K2/H2 dealers.
                    if (_ViewModel.K2_OR_H2_Dealer)
                    {
                        clmEditLinearization.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        clmEditLinearization.Visibility = Visibility.Hidden;
                    }
                }

                // The Enabled column depends only on K2_OR_H2 and ignores J1 and the license
                // level.
                if (_ViewModel.K2_OR_H2)
                {
                    clmEnabled.Visibility = Visibility.Visible;
                }
                else
                {
                    clmEnabled.Visibility = Visibility.Hidden;
                }
            }
            catch {/*Do not care*/}
        }
    }
}
