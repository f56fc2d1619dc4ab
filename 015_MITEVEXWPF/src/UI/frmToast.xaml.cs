/*
 * Short-lived, non-modal notification window. DisplayError and DisplayPrompt each create a toast
 * with a 3000 ms lifespan, set an error or info icon and the message, and show it without blocking
 * the caller. On load the window moves to the bottom-left of the work area and starts a background
 * delay that closes it through the dispatcher. Clicking the close element closes it sooner.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;

namespace MITEVEX.WPF.UI {
    /// <summary>
    /// Interaction logic for frmToast.xaml
    /// </summary>
    public partial class frmToast : Window {

        /// <summary>
        /// Lifetime in milliseconds, read when the window loads to time the automatic close.
        /// </summary>
        int _LifeSpanMs = 0;

        public frmToast(int lifeSpanMs) {
            InitializeComponent();
            _LifeSpanMs = lifeSpanMs;
        } //c'tor


        public static void DisplayError(string message) {
            frmToast frm = new frmToast(3000);

            frm.Icon = new BitmapImage(new Uri("pack://application:,,,/MITEVEX.WPF;component/Icons/error-24.png"));
            frm.pctBigIcon.Source = new BitmapImage(new Uri("pack://application:,,,/MITEVEX.WPF;component/Icons/error-96.png"));
            frm.pctBigIcon.Visibility = Visibility.Visible;
            frm.txtMessage.Text = message;
            // Show rather than ShowDialog, so the caller continues at once.
            frm.Show();
        } //func


        public static void DisplayPrompt(string message) {
            frmToast frm = new frmToast(3000);

            frm.Icon = new BitmapImage(new Uri("pack://application:,,,/MITEVEX.WPF;component/Icons/about-24.png"));
            frm.pctBigIcon.Source = new BitmapImage(new Uri("pack://application:,,,/MITEVEX.WPF;component/Icons/about-96.png"));
            frm.pctBigIcon.Visibility = Visibility.Visible;
            frm.txtMessage.Text = message;
            frm.Show();
        } //func


        private void FrmToast_Loaded(object sender, RoutedEventArgs e) {
            try {
                Rect work = SystemParameters.WorkArea;
                // Leaves a 10 px margin from the left and bottom of the work area, which excludes
                // the taskbar; e.g. work bottom 1040 and height 100 give Top 930.
                Left = 10;
                Top = (work.Bottom - this.Height) - 10;

                // The wait runs on the thread pool, and Close must run on the UI thread, so it
                // goes through Dispatcher.Invoke. Any exception in the task is swallowed.
                Task.Run(async () => { // <- track away from UI
                    try {
                        await Task.Delay(_LifeSpanMs);
                        Dispatcher.Invoke(() => { // <- marshal back to UI
                            Close();
                        });
                    } catch {
                    } //try
                }); ; //task

            } catch {
            } //try
        } //FrmToast_Loaded

        private void Close_MouseDown(object sender, MouseButtonEventArgs e) {
            try {
                Close();
            } catch {
            }
        }//Close_MouseDown
    } //class
} //namespace
