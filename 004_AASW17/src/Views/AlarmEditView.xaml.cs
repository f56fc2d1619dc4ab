using System.Windows;
using System.Windows.Controls;
using MvvmCross.Platforms.Wpf.Views;
using AASW15.Functions;
using AASW15.Models;
using AASW15.ViewModels;
using MvvmCross.ViewModels;
using MITEVEX.Utility.Core;

using AASW17.Mvvm;// -PageView

namespace AASW17.Views
{
    /// <summary>
    /// Logica di interazione per AlarmEditView.xaml
    /// </summary>
    [MvxRegion("PageContent")]     // +PageView: added
    [MvxViewFor(typeof(AASW15.ViewModels.WPF.AlarmEditViewModel))] // +PageView: added
    public partial class AlarmEditView : MvxWpfView
    {
        /// <summary>
        /// Only loads the XAML; the attributes above place this view in the PageContent region for
        /// AlarmEditViewModel.
        /// </summary>
        public AlarmEditView()
        {
            InitializeComponent();
        }
    }
}
