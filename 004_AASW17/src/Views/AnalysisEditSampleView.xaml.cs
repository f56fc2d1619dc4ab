/*
 * Code-behind for the sample edit page shown for AnalysisEditSampleViewModel; it only loads its
 * XAML, leaving all behavior to the markup and the view model.
 */
using System.Windows;
using AASW15.Models;
using AASW15.ViewModels;
using MvvmCross.Platforms.Wpf.Views;
using MvvmCross.ViewModels;
using MITEVEX.Utility.Core;
using System.Windows.Controls;
using AR = AASW15.Resources;

using AASW17.Mvvm;// -PageView

namespace AASW17.Views
{
    /// <summary>
    /// Logica di interazione per AnalysisEditSampleView.xaml
    /// </summary>
    [MvxRegion("PageContent")]          // +PageView: added
    [MvxViewFor(typeof(AnalysisEditSampleViewModel))]   // +PageView: added
    public partial class AnalysisEditSampleView : MvxWpfView
    {
        public AnalysisEditSampleView()
        {
            InitializeComponent();
        }
    }
}
