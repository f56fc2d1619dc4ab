/*
 * Modal prompt asking for a CSV output path and free-text notes. DisplayPrompt builds the window,
 * sets localized captions and icons, and fills the notes from the static LastNotes and the path
 * from path, or from safeFileName when path is blank. On OK it returns true with the path and the
 * notes flattened to one line and stores the raw notes in LastNotes for the next prompt. Otherwise
 * both outputs are null.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

using MITEVEX.Lang;
using MITEVEX.Lang.Core;

namespace MITEVEX.WPF.UI {
    /// <summary>
    /// Interaction logic for frmCsvSettings.xaml
    /// </summary>
    public partial class frmCsvSettings : Window {
        //VARS

        private string _SafeFileName;
        /// <summary>
        /// Static, so the notes are shared by every instance and kept between prompts for the life
        /// of the process.
        /// </summary>
        static public string LastNotes;
        
        public string PathSelected { get { return txtPath.Text; } }
        /// <summary>
        /// Line breaks become spaces, e.g. "a" + NewLine + "b" gives "a b".
        /// </summary>
        public string Notes { get { return txtInput.Text?.Replace(Environment.NewLine, " ");  } }

        public frmCsvSettings() {
            InitializeComponent();
            txtMessage.Text = MITEVEX.Lang.Core.LanguageManager.Instance[277] + ":";
        }

        public static bool DisplayPrompt(string safeFileName, string path, out string selectedPath, out string notes) {
            frmCsvSettings frm = new frmCsvSettings();
            frm.Title = LanguageManager.Instance[2902];
            frm.Icon = new BitmapImage(new Uri("pack://application:,,,/MITEVEX.WPF;component/Icons/about-24.png"));
            frm.pctBigIcon.Source = new BitmapImage(new Uri("pack://application:,,,/MITEVEX.WPF;component/Icons/about-96.png"));
            frm.pctBigIcon.Visibility = Visibility.Visible;
            frm.cmdCancel.Visibility = Visibility.Visible;
            frm.cmdOk.Content = LanguageManager.Instance[180];
            frm.cmdCancel.Content = LanguageManager.Instance[3143];

            frm._SafeFileName = safeFileName;
            // Pre-fills the notes accepted in the previous prompt.
            frm.txtInput.Text = LastNotes;
            if (!string.IsNullOrWhiteSpace(path)) {
                frm.txtPath.Text = path;
            } else {
                frm.txtPath.Text = safeFileName;
            }

            if (frm.ShowDialog() == true) {
                selectedPath = frm.PathSelected;
                notes = frm.Notes;
                // The unflattened text is stored so the next prompt shows the original lines.
                LastNotes = frm.txtInput.Text;    
                return true;
            } else {
                selectedPath = null;
                notes = null;
                return false;
            }
        }

        private void FrmPrompt_Loaded(object sender, RoutedEventArgs e) {

        }

        private void CmdOk_Click(object sender, RoutedEventArgs e) {
            // Setting DialogResult true makes ShowDialog in DisplayPrompt return true.
            DialogResult = true;
            Close();
        }

        private void TxtBrowse_Click(object sender, RoutedEventArgs e) {
            //Source file
            try {
                Microsoft.Win32.SaveFileDialog dlg = new Microsoft.Win32.SaveFileDialog();
                // A blank path falls back to the safe file name as the suggested name.
                if (string.IsNullOrWhiteSpace(txtPath.Text)) {
                    dlg.FileName = _SafeFileName;
                } else {
                    dlg.FileName = txtPath.Text;
                }
                dlg.DefaultExt = "csv";
                dlg.Filter = "File CSV|*.csv";
                // Cancelling the save dialog leaves the path unchanged, and any exception is
                // swallowed.
                if (dlg.ShowDialog() == true) {
                    txtPath.Text = dlg.FileName;
                }//if

            } catch {
            }

        } //TxtBrowse_Click


    } //class

} //namespace
