using System.Windows;
using System.Windows.Controls;
using AASW15.Models;
using AASW15.ViewModels;
using MvvmCross.Platforms.Wpf.Views;
using MvvmCross.ViewModels;
using MITEVEX.Utility.Core;

using AASW17.Mvvm;// -PageView

namespace AASW17.Views
{    /// <summary>
     /// Logica di interazione per AlarmsView.xaml
     /// </summary>
    [MvxRegion("PageContent")]      // +PageView: added
    [MvxViewFor(typeof(AASW15.ViewModels.WPF.AlarmsViewModel))] // +PageView: added
    public partial class AlarmsView : MvxWpfView
    {
        /// <summary>
        /// Only loads the XAML; the attributes above place this view in the PageContent region for
        /// AlarmsViewModel.
        /// </summary>
        public AlarmsView()
        {
            InitializeComponent();
        }
    }
}
