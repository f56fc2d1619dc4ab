/*
 * Links the PasswordBox to UserLoginViewModel.UserPassword by hand, because WPF's
 * PasswordBox.Password cannot be data-bound. The password is copied out on every change and copied
 * back in when the page loads.
 */
using AASW15.Functions;
using AASW15.ViewModels;
using AASW17.Mvvm;
using System.Windows;


namespace AASW17.Views
{
    [MvxRegion(Constants.RegionFullScreenContent)]
    [MvvmCross.ViewModels.MvxViewForAttribute(typeof(UserLoginViewModel))]
    public partial class UserLoginView
    {

        public UserLoginView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Every keystroke updates UserPassword. Any exception, such as a failed cast, is ignored.
        /// </summary>
        private void PasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            try
            {
                ((UserLoginViewModel)ViewModel).UserPassword = PasswordBox.Password;
            }
            catch { }
        }

        /// <summary>
        /// Restores the stored password when the page loads. Setting Password raises
        /// PasswordChanged, which writes the same value back.
        /// </summary>
        private void MvxWpfPage_Loaded(object sender, RoutedEventArgs e)
        {
            PasswordBox.Password = ((UserLoginViewModel)ViewModel).UserPassword;
        }
    }
}
