/*
 * Adds six dependency properties to the toolkit's BusyIndicator so a template can bind a progress
 * value, an indeterminate flag, a message, a dark-mode flag, a stop visibility value and a stop
 * command. The class has no logic of its own. Each CLR property only reads or writes its
 * dependency property, so bindings and SetValue calls see the same value.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Xceed.Wpf.Toolkit;

namespace MITEVEX.WPF.Controls
{
    public class BusyIndicatorProgress : BusyIndicator
    {
        /// <summary>
        /// Registered with no metadata, so the default is 0.0 and no range or coercion is applied.
        /// </summary>
        public static readonly DependencyProperty BusyProgressProperty = DependencyProperty.Register("BusyProgress", typeof(double), typeof(BusyIndicatorProgress));
        public static readonly DependencyProperty BusyProgressIndeterminateProperty = DependencyProperty.Register("BusyProgressIndeterminate", typeof(Boolean), typeof(BusyIndicatorProgress), new PropertyMetadata(true));
        /// <summary>
        /// Defaults to an empty string rather than null.
        /// </summary>
        public static readonly DependencyProperty BusyMessageProperty = DependencyProperty.Register("BusyMessage", typeof(String), typeof(BusyIndicatorProgress), new PropertyMetadata(""));
        public static readonly DependencyProperty BusyDarkModeProperty = DependencyProperty.Register("BusyDarkMode", typeof(Boolean), typeof(BusyIndicatorProgress), new PropertyMetadata(false));
        /// <summary>
        /// Typed as double rather than Visibility, with a default of 0.0; the value is only stored
        /// here.
        /// </summary>
        public static readonly DependencyProperty StopVisibleProperty = DependencyProperty.Register("StopVisible", typeof(double), typeof(BusyIndicatorProgress), new PropertyMetadata((double)0));
        /// <summary>
        /// Has no default, so it stays null until set; nothing in this class executes it.
        /// </summary>
        public static readonly DependencyProperty OnStopClickedProperty = DependencyProperty.Register("OnStopClicked", typeof(ICommand), typeof(BusyIndicatorProgress));

        public double BusyProgress
        {
            get { return (double)GetValue(BusyProgressProperty); }
            set { SetValue(BusyProgressProperty, value); }
        }

        public bool BusyProgressIndeterminate
        {
            get { return (bool)GetValue(BusyProgressIndeterminateProperty); }
            set { SetValue(BusyProgressIndeterminateProperty, value); }
        }

        public string BusyMessage
        {
            get { return (string)GetValue(BusyMessageProperty); }
            set { SetValue(BusyMessageProperty, value); }
        }
        public bool BusyDarkMode
        {
            get { return (bool)GetValue(BusyDarkModeProperty); }
            set { SetValue(BusyDarkModeProperty, value); }
        }
        public double StopVisible
        {
            get { return (double)GetValue(StopVisibleProperty); }
            set { SetValue(StopVisibleProperty, value); }
        }
        public ICommand OnStopClicked
        {
            get { return (ICommand)GetValue(OnStopClickedProperty); }
            set { SetValue(OnStopClickedProperty, value); }
        }
    }
}
