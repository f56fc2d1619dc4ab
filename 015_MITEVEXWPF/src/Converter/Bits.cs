/*
 * Extension methods test single bits of uint and ushort values, and WPF value converters turn an
 * int bit field into a Visibility, brushes or language strings. The color, string and tip
 * converters share one scheme: the binding parameter, parsed as a decimal int, selects a group of
 * bits to check. Within group 0, the first set bit in a fixed order decides the result. The alarm
 * converters work one way only, because ConvertBack throws.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media;

namespace MITEVEX.WPF.Converter
{
    public static class BitExtension
    {
        /// <summary>
        /// Returns the masked bit in its place rather than 0 or 1; for example, register 0x0C with
        /// index 3 gives 8. Only the zero test in BitIsOn treats it as a flag.
        /// </summary>
        public static long Bit(this uint register, Byte index0based)
        {
            return (register & (0x00000001 << index0based));
        }

        public static Boolean BitIsOn(this uint register, Byte index0based)
        {
            return (register.Bit(index0based) != 0);
        }

        /// <summary>
        /// The ushort is promoted to int before masking, so indexes 16 to 31 always give 0.
        /// </summary>
        public static long Bit(this ushort register, Byte index0based)
        {
            return (register & (0x0001 << index0based));
        }

        public static Boolean BitIsOn(this ushort register, Byte index0based)
        {
            return (register.Bit(index0based) != 0);
        }
    }

    public sealed class BooleanToVisibilityConverter : BooleanConverter<Visibility>
    {
        public BooleanToVisibilityConverter() : base(Visibility.Visible, Visibility.Collapsed) { }
    }

    public sealed class ConverterAlarmLevelToColor : IValueConverter
    {
        /// <summary>
        /// value must be a boxed int, or the cast throws. Parameter 0 checks bits 0x80, 0x10, 0x8
        /// and 0x20, while 4, 8 and 16 check 0x1, 0x2 and 0x4 respectively. Any set bit in the
        /// chosen group gives red. Anything else, including a missing or non-numeric parameter,
        /// gives transparent. The parameter must be written in decimal, since int.TryParse does not
        /// read "0x10".
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (int.TryParse(parameter?.ToString(), out int p))
            {
                var v = (int)value;
                if (p == 0)
                {
                    if ((v & 0x80) != 0)
                        return new SolidColorBrush(Colors.Red);

                    if ((v & 0x10) != 0)
                        return new SolidColorBrush(Colors.Red);

                    if ((v & 0x8) != 0)
                        return new SolidColorBrush(Colors.Red);

                    if ((v & 0x20) != 0)
                        return new SolidColorBrush(Colors.Red);
                }
                else if (p == 4)
                {
                    if ((v & 0x1) != 0)
                        return new SolidColorBrush(Colors.Red);
                }
                else if (p == 8)
                {
                    if ((v & 0x2) != 0)
                        return new SolidColorBrush(Colors.Red);
                }
                else if (p == 0x10)
                {
                    if ((v & 0x4) != 0)
                        return new SolidColorBrush(Colors.Red);
                }
            }
            return new SolidColorBrush(Colors.Transparent);
        }

        /// <summary>
        /// Throws, so bindings that use these converters must be one-way.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    public sealed class ConverterAlarmLevelToDashColor : IValueConverter
    {
        /// <summary>
        /// Ignores the parameter and checks severity from highest to lowest. Bit 0x4 or 0x2 gives
        /// red; 0x1 or any of 0x80, 0x10, 0x8 and 0x20 gives orange; otherwise the result is green.
        /// For example, 0x81 gives orange and 0x06 gives red.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var v = (int)value;
            if ((v & 0x4) != 0)
                return new SolidColorBrush(Colors.Red);
            if ((v & 0x2) != 0)
                return new SolidColorBrush(Colors.Red);
            else if ((v & 0x1) != 0)
                return new SolidColorBrush(Colors.Orange);

            if ((v & 0x80) != 0)
                return new SolidColorBrush(Colors.Orange);
            if ((v & 0x10) != 0)
                return new SolidColorBrush(Colors.Orange);
            if ((v & 0x8) != 0)
                return new SolidColorBrush(Colors.Orange);
            if ((v & 0x20) != 0)
                return new SolidColorBrush(Colors.Orange);

            return new SolidColorBrush(Colors.Green);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    public sealed class ConverterAlarmLevelToString : IValueConverter
    {
        /// <summary>
        /// Uses the same groups as ConverterAlarmLevelToColor but returns LanguageManager entries.
        /// In group 0 the first set bit in the order 0x80, 0x10, 0x8, 0x20 wins, so 0x90 yields
        /// entry 5003. No set bit in group 0 yields entry 180, whereas the other groups return an
        /// empty string.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (int.TryParse(parameter?.ToString(), out int p))
            {
                var v = (int)value;
                if (p == 0)
                {
                    if ((v & 0x80) != 0)
                        return MITEVEX.Lang.Core.LanguageManager.Instance[5003];

                    if ((v & 0x10) != 0)
                        return MITEVEX.Lang.Core.LanguageManager.Instance[5005];

                    if ((v & 0x8) != 0)
                        return MITEVEX.Lang.Core.LanguageManager.Instance[5013];

                    if ((v & 0x20) != 0)
                        return MITEVEX.Lang.Core.LanguageManager.Instance[5015];

                    return MITEVEX.Lang.Core.LanguageManager.Instance[180];
                }
                else if (p == 4)
                {
                    if ((v & 0x1) != 0)
                        return MITEVEX.Lang.Core.LanguageManager.Instance[5007];
                }
                else if (p == 8)
                {
                    if ((v & 0x2) != 0)
                        return MITEVEX.Lang.Core.LanguageManager.Instance[5009];
                }
                else if (p == 0x10)
                {
                    if ((v & 0x4) != 0)
                        return MITEVEX.Lang.Core.LanguageManager.Instance[5011];
                }
            }
            return "";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    public sealed class ConverterAlarmLevelToTip : IValueConverter
    {
        /// <summary>
        /// Mirrors ConverterAlarmLevelToString with the same bit order and fallbacks, but reads a
        /// different entry for each bit.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (int.TryParse(parameter?.ToString(), out int p))
            {
                var v = (int)value;
                if (p == 0)
                {
                    if ((v & 0x80) != 0)
                        return MITEVEX.Lang.Core.LanguageManager.Instance[5004];

                    if ((v & 0x10) != 0)
                        return MITEVEX.Lang.Core.LanguageManager.Instance[5006];

                    if ((v & 0x8) != 0)
                        return MITEVEX.Lang.Core.LanguageManager.Instance[5014];

                    if ((v & 0x20) != 0)
                        return MITEVEX.Lang.Core.LanguageManager.Instance[5016];

                    return MITEVEX.Lang.Core.LanguageManager.Instance[180];
                }
                else if (p == 4)
                {
                    if ((v & 0x1) != 0)
                        return MITEVEX.Lang.Core.LanguageManager.Instance[5008];
                }
                else if (p == 8)
                {
                    if ((v & 0x2) != 0)
                        return MITEVEX.Lang.Core.LanguageManager.Instance[5010];
                }
                else if (p == 0x10)
                {
                    if ((v & 0x4) != 0)
                        return MITEVEX.Lang.Core.LanguageManager.Instance[5012];
                }
            }
            return "";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
