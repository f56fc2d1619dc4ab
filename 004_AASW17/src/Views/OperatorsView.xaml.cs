/*
 * Code-behind that MvvmCross pairs with OperatorsViewModel and places in the PageContent region.
 * Its constructor only loads the XAML.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using AASW17.Mvvm;
using AASW15.ViewModels.WPF;
using MvvmCross.Platforms.Wpf.Views;
using MvvmCross.ViewModels;

namespace AASW17.Views
{
    [MvxViewFor(typeof(OperatorsViewModel))]
    [MvxRegion("PageContent")]
    public partial class OperatorsView : MvxWpfView
    {
        public OperatorsView()
        {
            InitializeComponent();
        }
    }
}
