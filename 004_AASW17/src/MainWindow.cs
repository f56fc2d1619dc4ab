/*
 * Main WPF window; its title joins LanguageManager entry 3007 with Constants.EVAL_WINDOWS, so
 * CoreApp must have initialized LanguageManager before the window is built.
 */
using AASW15.Functions;
using MvvmCross.Platforms.Wpf.Views;
using MITEVEX.Lang.Core;
using System.CodeDom.Compiler;
using System.Windows;

#pragma warning disable CA2252



namespace AASW17
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : MvxWindow
    {
        public MainWindow()
        {
            MITEVEX.Utility.Core.Logger.I("#4 MainWindow", ".ctor");

            this.InitializeComponent();
            this.Title = LanguageManager.Instance[3007] + Constants.EVAL_WINDOWS;
        }

    }
}
