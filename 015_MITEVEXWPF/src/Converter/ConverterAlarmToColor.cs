/*
 * One-way converter from an alarm flag to a brush: true gives red, and false gives the value of
 * the first setter in the labelDarkStyle resource.
 */
using System;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows;

namespace MITEVEX.WPF.Converter
{
    public sealed class ConverterAlarmToColor : IValueConverter
    {
        public object Convert(object? value, Type? targetType, object? parameter, System.Globalization.CultureInfo? culture)
        {
            Style? clr = Application.Current.FindResource("labelDarkStyle") as Style;

            // A style with no setters falls back to red. A first setter whose value isn't a
            // SolidColorBrush yields null.
            var defaultAlarmColorBrush = clr?.Setters?.Count > 0 ? ((Setter)clr.Setters[0]).Value as SolidColorBrush : new SolidColorBrush(Colors.Red);

            var isAlarm = (bool)value;
            if (!isAlarm)
                return defaultAlarmColorBrush;
            else
                return new SolidColorBrush(Colors.Red);
        }

        public object ConvertBack(object? value, Type? targetType, object? parameter, System.Globalization.CultureInfo? culture)
        {
            throw new NotSupportedException();
        }
    }
}
