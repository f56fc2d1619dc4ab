/*
 * Links the two PasswordBoxes of the registration page to UserPassword and UserPasswordAgain by
 * hand, because PasswordBox.Password cannot be data-bound. Both values are copied out on every
 * change and restored when the page loads.
 */
using AASW15.Functions;
using AASW15.ViewModels;
using AASW17.Mvvm;
using System.Windows;


namespace AASW17.Views
{
    [MvxRegion(Constants.RegionFullScreenContent)]
    [MvvmCross.ViewModels.MvxViewForAttribute(typeof(UserRegisterViewModel))]
    public partial class UserRegisterView
    {
        public UserRegisterView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Unlike the login view, there is no try/catch here. A ViewModel that is not a
        /// UserRegisterViewModel throws InvalidCastException.
        /// </summary>
        private void PasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            ((UserRegisterViewModel)ViewModel).UserPassword = PasswordBox.Password;
        }

        private void PasswordBoxAgain_PasswordChanged(object sender, RoutedEventArgs e)
        {
            ((UserRegisterViewModel)ViewModel).UserPasswordAgain = PasswordBoxAgain.Password;
        }

        /// <summary>
        /// Restores both stored passwords. Each assignment raises that box's PasswordChanged
        /// handler, which writes the same value back.
        /// </summary>
        private void MvxWpfPage_Loaded(object sender, RoutedEventArgs e)
        {
            PasswordBox.Password = ((UserRegisterViewModel)ViewModel).UserPassword;
            PasswordBoxAgain.Password = ((UserRegisterViewModel)ViewModel).UserPasswordAgain;
        }
    }
}
