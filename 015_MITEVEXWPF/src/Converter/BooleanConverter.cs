/*
 * Turns a bool into one of two configured values for WPF bindings, and back. Convert gives True
 * only for a boxed true; anything else, null included, gives False.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace MITEVEX.WPF.Converter
{
    /// <summary>
    /// Maps a bool to one of two values (BooleanToVisibilityConverter: Visible / Collapsed) and back.
    /// </summary>
    public class BooleanConverter<T> : IValueConverter
    {
        public T True { get; set; }
        public T False { get; set; }

        public BooleanConverter(T trueValue, T falseValue)
        {
            True = trueValue;
            False = falseValue;
        }

        public virtual object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is bool b && b ? True : False;
        }

        public virtual object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only a value equal to True gives true; a value equal to False, or anything that is
            // not a T, gives false.
            return value is T t && Equals(t, True);
        }
    }
}
