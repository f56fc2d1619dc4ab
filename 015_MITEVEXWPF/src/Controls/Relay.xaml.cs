/*
 * User control exposing a StatusColor brush as a dependency property for its XAML to bind; the
 * constructor only loads the markup.
 */
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace MITEVEX.WPF.Controls {
    /// <summary>
    /// Interaction logic for Relay.xaml
    /// </summary>
    public partial class Relay : System.Windows.Controls.UserControl {

        /// <summary>
        /// Registered without metadata, so the brush is null until set.
        /// </summary>
        public static readonly DependencyProperty StatusColorProperty = DependencyProperty.Register("StatusColor", typeof(Brush), typeof(Relay));
        public Brush StatusColor
        {
            get { return (Brush)GetValue(StatusColorProperty); }
            set { SetValue(StatusColorProperty, value); }
        }
        /// <summary>
        /// Relay
        /// </summary>
        public Relay() {
            this.InitializeComponent();
        }
    }
}
