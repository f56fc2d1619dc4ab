/*
 * View registered with MvvmCross for DealerManufViewModel in the PageContent region; its
 * code-behind only loads the XAML and holds no logic.
 */
using AASW15.Models;
using AASW15.ViewModels.WPF;
using AASW17.Mvvm;
using AASW17.Properties;
using EllaLio.Core.Data.Models;
using MvvmCross.Platforms.Wpf.Views;
using MvvmCross.ViewModels;
using MITEVEX.Lang.Core;
using MITEVEX.WPF.UI;
using System.Windows;
using System.Windows.Controls;


namespace AASW17.Views
{
    [MvxRegion("PageContent")]
    [MvxViewFor(typeof(DealerManufViewModel))]
    public partial class DealerManufView : MvxWpfView
    {
        public DealerManufView()
        {
            InitializeComponent();

        }
    }
}
