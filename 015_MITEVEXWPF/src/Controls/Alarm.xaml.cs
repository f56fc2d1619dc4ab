/*
 * Clickable alarm tile whose three dependency properties drive what it shows and does. A change to
 * AlarmDescription goes straight into the txtAlarmDescription label, while changes to Command and
 * CommandParameter are copied into plain CLR properties of the same names. A mouse press on the
 * main grid executes the stored command with the stored parameter.
 */
using System;
using System.Diagnostics.Tracing;
using System.Security.Policy;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using MITEVEX.Lang.Core;

namespace MITEVEX.WPF.Controls
{
    /// <summary>
    /// Interaction logic for Alarm.xaml
    /// </summary>
    public partial class Alarm : UserControl
    {
        /// <summary>
        /// The default text is read from LanguageManager once, when the type is first initialized.
        /// A default value never raises AlarmDescriptionChanged, so the label keeps its XAML
        /// content until a value is set or bound.
        /// </summary>
        public static readonly DependencyProperty AlarmDescriptionProperty = DependencyProperty.Register("AlarmDescription", typeof(string), typeof(Alarm), new PropertyMetadata(LanguageManager.Instance[43, false], AlarmDescriptionChanged));
        public static readonly DependencyProperty CommandProperty = DependencyProperty.Register("Command", typeof(ICommand), typeof(Alarm), new PropertyMetadata(null, CommandChanged));
        public static readonly DependencyProperty CommandParameterProperty = DependencyProperty.Register("CommandParameter", typeof(string), typeof(Alarm), new PropertyMetadata(null, CommandParameterChanged));
        public string AlarmDescription { get; set; }
        public ICommand Command { get; set; }
        public string CommandParameter { get; set; }
        private static void CommandParameterChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var newValue = e.NewValue?.ToString();
            (d as Alarm).CommandParameter = newValue;
        }
        private static void CommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var newValue = e.NewValue as ICommand;
            (d as Alarm).Command = newValue;
        }
        private static void AlarmDescriptionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var newValue = e.NewValue?.ToString();
            (d as Alarm).txtAlarmDescription.Content = newValue;
        }
        public Alarm()
        {
            this.InitializeComponent();
        }

        private void GridMain_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // CanExecute isn't consulted, and any exception is written to the console and
                // swallowed.
                Command?.Execute(CommandParameter);
            }catch(Exception e2)
            {
                System.Console.Write("CLICK ALARM ERR " + e2?.ToString());
            }
        }
    }
}
