using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;

namespace MITEVEX.WPF.Controls {
    /// <summary>
    /// Interaction logic for GasDetectorCtrl.xaml
    /// </summary>
    public partial class GasDetectorCtrl : System.Windows.Controls.UserControl {
        /// <summary>
        /// GasDetectorCtrl
        /// </summary>
        public GasDetectorCtrl() {
            this.InitializeComponent();
        }
    }
}
