/*
 * Code-behind for PairViewModel, shown full screen in the FullScreenContent region. The
 * constructor only loads the XAML layout.
 */
using System.Windows;
using System.Windows.Controls;
using AASW15.ViewModels;
using AASW17.Mvvm;
using MvvmCross.Platforms.Wpf.Views;
using MvvmCross.ViewModels;

namespace AASW17.Views
{
    /// <summary>
    /// Interaction logic for PairView.xaml
    /// </summary>
    [MvxViewFor(typeof(PairViewModel))]
    [MvxRegion("FullScreenContent")]
    public partial class PairView : MvxWpfView
    {
        public PairView()
        {
            InitializeComponent();
        }
    }
}
