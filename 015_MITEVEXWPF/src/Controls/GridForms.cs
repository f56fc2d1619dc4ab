/*
 * Form-row grid split into a 2* label column and a 3* input column, with a right-aligned Label in
 * column 0 whose text follows the Label dependency property. For example, 500 pixels of width give
 * the label 200 and the input 300. Children added later go to column 0 unless they set
 * Grid.Column.
 */
using MITEVEX.WPF.Converter;
using System;
using System.Windows;
using System.Windows.Controls;

namespace MITEVEX.WPF.Controls
{
    public class GridForms : Grid
    {
        public static readonly DependencyProperty LabelProperty = DependencyProperty.Register("Label", typeof(string), typeof(GridForms), new PropertyMetadata("", ValueChanged));
        private Label _Label;
        /// <summary>
        /// Reads and writes the inner label's Content only, so setting this in code leaves the
        /// dependency property unchanged.
        /// </summary>
        public string Label
        {
            get { return (string)this._Label.Content; }
            set { this._Label.Content=value; }
        }

        /// <summary>
        /// Any exception is swallowed, leaving the label as it was. The empty default never
        /// triggers this, so the label shows "Label" until a value arrives.
        /// </summary>
        private static void ValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                var newValue = (string)e.NewValue;
                (d as GridForms).Label = newValue;
            }
            catch
            { }
        }

        public GridForms()
            : base()
        {
            // Loads Styles.xaml from the MITEVEX.WPF assembly for each instance; formPaddingStyle
            // must exist there or the style becomes null.
            ResourceDictionary rd = new ResourceDictionary { Source = new Uri("/MITEVEX.WPF;component/Styles.xaml", UriKind.RelativeOrAbsolute) };

            this.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(2, GridUnitType.Star) });//label
            this.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(3, GridUnitType.Star) });//input
            this._Label = new Label() { Content = "Label" };
            this._Label.Style = rd["formPaddingStyle"] as Style;
            this._Label.HorizontalAlignment= HorizontalAlignment.Right;
            Grid.SetColumn(this._Label, 0);
            this.Children.Add(this._Label);
        }
    }
}
