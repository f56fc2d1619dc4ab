/*
 * Code-behind for a grid page bound to AnalysesImportViewModel. It copies the grid's selected
 * MemorySlotLib rows into the view model's MemoriesSelected collection, and a left click can clear
 * or toggle the selection. When the data context changes, the colCount and colNum columns are
 * hidden if the view model's J1 is true. The view model is read from DataContext on each access,
 * so the handlers depend on DataContext being set first.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using AASW15.Models;
using AASW15.ViewModels;
using AASW15.Functions;
using MvvmCross.Platforms.Wpf.Views;// -PageView
using MvvmCross.ViewModels;
using MITEVEX.Utility.Core;
using EllaLio.Core.Data.Analyzer;
using System.Windows.Input;
using AASW17.Mvvm;// -PageView


namespace AASW17.Views
{
    /// <summary>
    /// Logica di interazione per AnalysesImportView.xaml
    /// </summary>
    [MvxRegion("PageContent")]      // +PageView: added
    [MvxViewFor(typeof(AnalysesImportViewModel))] // +PageView: added
    public partial class AnalysesImportView : MvxWpfView
    {
        /// <summary>
        /// Casts DataContext on every read and yields null before the context is set or if it holds
        /// another type; the handlers below dereference it without a check.
        /// </summary>
        private AnalysesImportViewModel _ViewModel { get { return DataContext as AnalysesImportViewModel; } }
        public AnalysesImportView()
        {
            InitializeComponent();
            grdAnalyses.SelectedCellsChanged += GrdAnalyses_SelectedCellsChanged;
            grdAnalyses.MouseLeftButtonDown += GrdAnalyses_MouseLeftButtonDown;
        }

        private void GrdAnalyses_SelectedCellsChanged(object sender, SelectedCellsChangedEventArgs e)
        {
            // Clears and refills instead of applying the event's added or removed cells, so after
            // each change MemoriesSelected matches the grid's whole selection. The foreach cast
            // throws if a selected item is not a MemorySlotLib.
            _ViewModel.MemoriesSelected.Clear();
            foreach (MemorySlotLib item in grdAnalyses.SelectedItems)
            {
                _ViewModel.MemoriesSelected.Add(item);
            }
        }

        private void GrdAnalyses_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (sender != null)
            {
                DataGrid grid = sender as DataGrid;
                if (grid != null && grid.SelectedItems != null && grid.SelectedItems.Count > 0)
                {
                    // SelectedItem is the first selected item; its row container is null when that
                    // row has not been generated, which is treated as a click outside it.
                    DataGridRow row =
                    grid.ItemContainerGenerator.ContainerFromItem(grid.SelectedItem) as DataGridRow;
                    if (row == null || !row.IsMouseOver)
                    {
                        grid.UnselectAll();
                        grid.UnselectAllCells();
                    }
                    else
                    {
                        // Clicking the only selected row again deselects it, toggling it off; with
                        // several rows selected the selection is kept.
                        if (grid.SelectedItems.Count == 1 && row.IsMouseOver)
                        {
                            row.IsSelected = false;
                        }
                    }
                }
            }
        }

        private void MvxWpfView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                // A null view model makes the comparison false, so both columns stay visible.
                colCount.Visibility = colNum.Visibility = _ViewModel?.J1
                    == true ? Visibility.Collapsed
                    : Visibility.Visible;
            }
            catch (Exception ex)
            {
                MITEVEX.Utility.Core.Logger.E(ex, "Can't CHANGE gridAnalysis visibility");
            }
        }

        private async void grdAnalyses_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
        }
    }
}
