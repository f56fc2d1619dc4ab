// Stand-in for the Xceed WPF Toolkit BusyIndicator (not served here): a content control that
// covers its content with a wait overlay while IsBusy is true. Only what 004 and 015 use.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media;

[assembly: XmlnsDefinition("http://schemas.xceed.com/wpf/xaml/toolkit", "Xceed.Wpf.Toolkit")]

namespace Xceed.Wpf.Toolkit
{
    public class BusyIndicator : ContentControl
    {
        public static readonly DependencyProperty IsBusyProperty = DependencyProperty.Register("IsBusy", typeof(bool), typeof(BusyIndicator), new PropertyMetadata(false));

        public bool IsBusy
        {
            get { return (bool)GetValue(IsBusyProperty); }
            set { SetValue(IsBusyProperty, value); }
        }

        /// <summary>
        /// The plain look is the template's default value, so a style or a derived control's
        /// template replaces it.
        /// </summary>
        static BusyIndicator()
        {
            // Content first, then an overlay with an indeterminate bar shown only while busy.
            var grid = new FrameworkElementFactory(typeof(Grid));
            var content = new FrameworkElementFactory(typeof(ContentPresenter));
            grid.AppendChild(content);

            var overlay = new FrameworkElementFactory(typeof(Border));
            var veil = new SolidColorBrush(Color.FromArgb(0x80, 0xFF, 0xFF, 0xFF));
            veil.Freeze();
            overlay.SetValue(Border.BackgroundProperty, veil);
            overlay.SetBinding(UIElement.VisibilityProperty, new Binding(nameof(IsBusy))
            {
                RelativeSource = RelativeSource.TemplatedParent,
                Converter = new BooleanToVisibilityConverter()
            });
            var bar = new FrameworkElementFactory(typeof(ProgressBar));
            bar.SetValue(ProgressBar.IsIndeterminateProperty, true);
            bar.SetValue(FrameworkElement.WidthProperty, 160.0);
            bar.SetValue(FrameworkElement.HeightProperty, 16.0);
            overlay.AppendChild(bar);
            grid.AppendChild(overlay);

            TemplateProperty.OverrideMetadata(typeof(BusyIndicator), new FrameworkPropertyMetadata(new ControlTemplate(typeof(BusyIndicator)) { VisualTree = grid }));
        }
    }
}
