/*
 * Code-behind for MeasuresListViewModel. MvxContentPresentation together with MvxRegion has the
 * presenter show it as content in the PageContent region.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using AASW15.ViewModels.WPF;
using AASW17.Mvvm;
using MvvmCross.Platforms.Wpf.Presenters.Attributes;
using MvvmCross.Platforms.Wpf.Views;
using MvvmCross.ViewModels;

namespace AASW17.Views
{
    [MvxViewFor(typeof(MeasuresListViewModel))]
    [MvxContentPresentation]
    [MvxRegion("PageContent")]
    public partial class MeasuresListView : MvxWpfView
    {
        public MeasuresListView()
        {
            InitializeComponent();
        }
    }
}
