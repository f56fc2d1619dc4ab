// Stand-in for the Xceed WPF Toolkit ColorPicker (not served here): a drop-down of the named
// WPF colours whose choice is SelectedColor. Only what 004's chart forms use.
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Xceed.Wpf.Toolkit
{
    public class ColorPicker : ComboBox
    {
        public static readonly DependencyProperty SelectedColorProperty = DependencyProperty.Register("SelectedColor", typeof(Color?), typeof(ColorPicker), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, SelectedColorChanged));

        public Color? SelectedColor
        {
            get { return (Color?)GetValue(SelectedColorProperty); }
            set { SetValue(SelectedColorProperty, value); }
        }

        public ColorPicker()
        {
            foreach (var p in typeof(Colors).GetProperties(BindingFlags.Public | BindingFlags.Static))
                Items.Add(new ComboBoxItem() { Content = p.Name, Tag = (Color)p.GetValue(null), Background = new SolidColorBrush((Color)p.GetValue(null)) });
        }

        private static void SelectedColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var picker = (ColorPicker)d;
            var color = (Color?)e.NewValue;
            if (color == null)
            {
                picker.SelectedItem = null;
                return;
            }
            // A colour that is not a named one gets its own entry, so it can be shown and kept.
            var item = picker.Items.OfType<ComboBoxItem>().FirstOrDefault(i => (Color)i.Tag == color.Value);
            if (item == null)
            {
                item = new ComboBoxItem() { Content = color.Value.ToString(), Tag = color.Value, Background = new SolidColorBrush(color.Value) };
                picker.Items.Add(item);
            }
            picker.SelectedItem = item;
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            if (SelectedItem is ComboBoxItem item && (Color?)item.Tag != SelectedColor)
                SelectedColor = (Color)item.Tag;
        }
    }
}
