/*
 * Shows a message window either modally or modelessly, configured by two static methods that set
 * the title, icons, buttons, message and optional exception details. The stored blocking flag must
 * match how the window was shown, because the OK handler sets DialogResult only in the modal case.
 */
using MITEVEX.Lang.Core;
using System;
using System.Windows;
using System.Windows.Media.Imaging;

namespace MITEVEX.WPF.UI
{
    public partial class frmPrompt : Window
    {
        private Boolean _Blocking;

        public frmPrompt()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Error variant with only the OK button shown. The exception expander appears only when ex
        /// is not null, and a blank message falls back to the exception text. Returns no result in
        /// either mode.
        /// </summary>
        public static void DisplayError(string caller, Exception ex, string message, Boolean blocking = true)
        {
            frmPrompt frm = new frmPrompt();
            frm.Title = LanguageManager.Instance[702];
            frm.Icon = new BitmapImage(new Uri("pack://application:,,,/MITEVEX.WPF;component/Icons/error-24.png"));
            frm.pctBigIcon.Source = new BitmapImage(new Uri("pack://application:,,,/MITEVEX.WPF;component/Icons/error-96.png"));
            frm.pctBigIcon.Visibility = Visibility.Visible;
            frm.cmdCancel.Visibility = Visibility.Collapsed;
            frm.cmdOk.Content = LanguageManager.Instance[180];
            frm.cmdCancel.Content = LanguageManager.Instance[3143];
            frm.txtEx.Text = ex?.ToString();
            frm.expEx.Visibility = ex != null ? Visibility.Visible : Visibility.Collapsed;
            frm.txtMessage.Text = string.IsNullOrWhiteSpace(message) ? ex?.ToString() : message;
            frm._Blocking = blocking;

            if (blocking)
                frm.ShowDialog();
            else
                frm.Show();
        }

        /// <summary>
        /// Cancel is shown only when cancelText has text, and error switches to the error icons.
        /// Blocking mode returns ShowDialog's result, which is true after OK; non-blocking mode
        /// returns null at once.
        /// </summary>
        public static Boolean? DisplayPrompt(string caller, string title, string message, string okText, Boolean blocking, string cancelText = null, Boolean error = false)
        {
            frmPrompt frm = new frmPrompt();
            frm.Title = (!string.IsNullOrWhiteSpace(title))?title: LanguageManager.Instance[2902];
            if (error)
            {
                frm.Icon = new BitmapImage(new Uri("pack://application:,,,/MITEVEX.WPF;component/Icons/error-24.png"));
                frm.pctBigIcon.Source = new BitmapImage(new Uri("pack://application:,,,/MITEVEX.WPF;component/Icons/error-96.png"));
            }
            else
            {
                frm.Icon = new BitmapImage(new Uri("pack://application:,,,/MITEVEX.WPF;component/Icons/about-24.png"));
                frm.pctBigIcon.Source = new BitmapImage(new Uri("pack://application:,,,/MITEVEX.WPF;component/Icons/about-96.png"));
            }
            frm.pctBigIcon.Visibility = Visibility.Visible;
            frm.cmdCancel.Visibility = string.IsNullOrWhiteSpace(cancelText) ? Visibility.Collapsed : Visibility.Visible;
            frm.cmdOk.Content = okText;
            frm.cmdCancel.Content = cancelText;
            frm.txtEx.Text = "";
            frm.expEx.Visibility = Visibility.Collapsed;
            frm.txtMessage.Text = message;
            frm._Blocking = blocking;

            if (blocking)
                return frm.ShowDialog();
            else
                frm.Show();

            return null;
        }

        private void FrmPrompt_Loaded(object sender, RoutedEventArgs e)
        {

        }

        private void CmdOk_Click(object sender, RoutedEventArgs e)
        {
            // WPF throws if DialogResult is set on a window not opened with ShowDialog, so it is
            // set only in blocking mode.
            if (_Blocking)
                DialogResult = true;

            Close();
        }
    }
}
