/*
 * Numeric entry box with minus and plus buttons, built around the Value dependency property. Typed
 * text is filtered on each change, parsed and clamped when the box loses focus, and stepped by
 * Increment from the buttons. Each of these paths ends by setting Value, and both Value's change
 * callback and its setter rewrite the text through NumUtils.Stored using the current culture name.
 */
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace MITEVEX.WPF.Controls {
    /// <summary>
    /// Interaction logic for NumericUpDown.xaml
    /// </summary>
    public partial class NumericUpDown : System.Windows.Controls.UserControl {
        /// <summary>
        /// These are plain properties, separate from MinimumProperty and MaximumProperty.
        /// MinChanged and MaxChanged copy dependency-property values into them.
        /// </summary>
        public decimal Minimum { get; set; }
        public decimal Maximum { get; set; }
        public int DecimalPlaces { get; set; }
        public decimal Increment { get; set; }
        public bool ReadOnly { get { return txtNum.IsReadOnly; } set { txtNum.IsReadOnly = value; } }


        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(decimal), typeof(NumericUpDown), new PropertyMetadata(decimal.MinValue, ValueChanged));
        private static void ValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var newValue = (decimal)e.NewValue;
            var c = d as NumericUpDown;
            // The text is written before clamping. An out-of-range value is then reassigned, which
            // re-enters this callback with the clamped value. With Minimum 0 and Maximum 10,
            // setting 15 first shows "15"; then Value becomes 10 and the text becomes "10".
            c.txtNum.Text = MITEVEX.Lang.NumUtils.Stored(newValue, c.DecimalPlaces, Lang.Core.LanguageManager.Instance.Culture.Name);

            if (newValue < c.Minimum) newValue = c.Minimum;
            if (newValue > c.Maximum) newValue = c.Maximum;
            if (c.Value != newValue)
                c.Value = newValue;
        }


        public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register("Minimum", typeof(decimal), typeof(NumericUpDown), new PropertyMetadata(decimal.MinValue, MinChanged));
        private static void MinChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var newValue = (decimal)e.NewValue;
            var c = d as NumericUpDown;
            if (c.Minimum != newValue) c.Minimum = newValue;
        }

        public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register("Maximum", typeof(decimal), typeof(NumericUpDown), new PropertyMetadata(decimal.MaxValue, MaxChanged));
        private static void MaxChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var newValue = (decimal)e.NewValue;
            var c = d as NumericUpDown;
            if (c.Maximum != newValue) c.Maximum = newValue;
        }

        public decimal Value
        {
            get { return (decimal)GetValue(ValueProperty); }
            set
            {
                // SetValue raises no callback when the value is unchanged, so formatting here
                // keeps the text in step even then, for example when LostFocus sets the same
                // number again.
                SetValue(ValueProperty, value);


                txtNum.Text = MITEVEX.Lang.NumUtils.Stored(Value, DecimalPlaces, Lang.Core.LanguageManager.Instance.Culture.Name);
            }
        }
        public event EventHandler NumChanged;

        public NumericUpDown() 
        {
            this.InitializeComponent();
            Minimum = decimal.MinValue;
            Maximum = decimal.MaxValue;
            DecimalPlaces = 0;
            Increment = decimal.One;
            ReadOnly = false;
        }

        private void TxtNum_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                // The handler is detached while the text is rewritten so the assignment below
                // doesn't re-enter it. The finally block reattaches it, including on the early
                // return for empty text. That return also skips NumChanged.
                txtNum.TextChanged -= TxtNum_TextChanged;
                var plainNum = txtNum.Text;
                if (string.IsNullOrEmpty(plainNum)) return;
                int? decSepPos = null;
                var Result = "";
                int i = 0;
                // Keeps digits and '-' at any position, plus the first decimal separator when
                // DecimalPlaces > 0, and stops once DecimalPlaces digits follow it. With 2 places
                // and "," as separator, "12,345a" becomes "12,34": the separator sets decSepPos to
                // 3, and at a Result length of 5 the difference of 2 ends the loop.
                for (i = 0; i < plainNum.Length; i++)
                {
                    if (DecimalPlaces > 0 && decSepPos.HasValue && (Result.Length - decSepPos) >= DecimalPlaces)
                    {
                        break;
                    }
                    if (plainNum[i] >= '0' && plainNum[i] <= '9' || plainNum[i] == '-')
                        Result += plainNum[i];
                    if (plainNum[i].ToString() == Lang.Core.LanguageManager.Instance.DecimalSeparator && DecimalPlaces > 0 && !Result.Contains(MITEVEX.Lang.Core.LanguageManager.Instance.DecimalSeparator))
                    {
                        Result += plainNum[i];
                        decSepPos = Result.Length;

                    }
                }
                txtNum.Text = Result;
                txtNum.SelectionStart = txtNum.Text.Length;

            }
            catch
            {
                Value = Minimum;
            }
            finally
            {
                txtNum.TextChanged += TxtNum_TextChanged;
            }

           
            NumChanged?.Invoke(sender, new EventArgs());
        }

        private void TxtNum_LostFocus(object sender, RoutedEventArgs e)
        {
            // Unparsable text sets Value to 0, not Minimum. Parsed values outside the range snap
            // to the nearest bound.
            if (!MITEVEX.Lang.NumUtils.ToDecimal(txtNum.Text, Lang.Core.LanguageManager.Instance.Culture.Name, out var value, out _))
            {
                Value = 0;
                return;
            }
            if (value < Minimum)
            {
                Value = Minimum;
                return;
            }
            if (value > Maximum)
            {
                Value = Maximum;
                return;
            }
            Value = value;

        }

        private void CmdMinus_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // An overflow, for example the decimal.MinValue default minus Increment, lands in
                // the catch, which sets Minimum.
                var num = Value - Increment;
                if (num >= Minimum)
                {
                    Value = num;
                }
                else
                {
                    Value = Minimum;
                }
            }
            catch
            {
                Value = Minimum;
            }
        }

        private void CmdPlus_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // An overflow past decimal.MaxValue is caught and sets Maximum.
                var num = Value + Increment;
                if (num <= Maximum)
                {
                    Value = num;
                }
                else
                {
                    Value = Maximum;
                }
            }
            catch
            {
                Value = Maximum;
            }

        }
        private void Uc_Loaded(object sender, RoutedEventArgs e)
        {
            // Makes both buttons square, with sides equal to the text box's rendered height.
            var h = cmdPlus.Width = cmdMinus.Width = txtNum.ActualHeight;
            cmdPlus.Height = cmdMinus.Height = h;
        }

        private void TxtNum_Loaded(object sender, RoutedEventArgs e)
        {
            // ActualHeight is 0 before layout, so sizing runs here only once the text box has a
            // height. Uc_Loaded ignores its arguments.
            if (txtNum.ActualHeight > 0)
                Uc_Loaded(sender, null);
        }
    }
}
