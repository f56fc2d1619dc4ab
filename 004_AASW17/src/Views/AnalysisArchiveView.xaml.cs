/*
 * Code-behind for the analysis archive grid, bound to AnalysisArchiveViewModel, that passes grid
 * interactions to the view model. The full row selection goes to MemoriesSelected, a double click
 * on a single row sets MemorySelected, and a header click sets ItemsOrderWPF to the matching
 * e_AnalysisArchiveOrder value. A left click off the selected row clears the selection, and a
 * click on the only selected row deselects it. The dgcAde column is hidden at construction when
 * Constants.AdeEnabled is false.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using AASW15.Functions;
using AASW15.Models;
using AASW15.ViewModels;
using MvvmCross.Platforms.Wpf.Views;
using MvvmCross.ViewModels;
using MITEVEX.Utility.Core;
using System.Windows.Input;

using AASW17.Mvvm;// -PageView

namespace AASW17.Views
{
    /// <summary>
    /// Logica di interazione per AnalysisArchiveView.xaml
    /// </summary>
    [MvxRegion("PageContent")]      // +PageView: added
    [MvxViewFor(typeof(AnalysisArchiveViewModel))] // +PageView: added
    public partial class AnalysisArchiveView : MvxWpfView
    {
        /// <summary>
        /// Null until DataContext holds an AnalysisArchiveViewModel; every handler below assumes it
        /// is set.
        /// </summary>
        private AnalysisArchiveViewModel _ViewModel { get { return DataContext as AnalysisArchiveViewModel; } }
        public AnalysisArchiveView()
        {
            InitializeComponent();
            grdAnalyses.SelectedCellsChanged += GrdAnalyses_SelectedCellsChanged;
            grdAnalyses.MouseDoubleClick += DataGrid_MouseDoubleClick;
            grdAnalyses.MouseLeftButtonDown += GrdAnalyses_MouseLeftButtonDown;
            grdAnalyses.Sorting += GrdAnalyses_Sorting;
            // This code checks the flag only once, at construction, so the column's visibility is
            // not updated here afterwards.
            if (!Constants.AdeEnabled)
                dgcAde.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Runs before the grid applies its own sort, so e.Column.SortDirection still holds the
        /// previous direction, and because e.Handled is not set the grid's sort still follows.
        /// Example: the first click on the Name header sees no direction and sets NameDesc; the
        /// grid then sorts ascending, so the next click sees Ascending and sets NameAsc.
        /// </summary>
        private void GrdAnalyses_Sorting(object sender, DataGridSortingEventArgs e)
        {
            try
            {
                // Matches on SortMemberPath, so a column whose path names none of these
                // TabCustomer properties falls to default and leaves ItemsOrderWPF unchanged.
                switch (e.Column.SortMemberPath)
                {
                    // Both date properties map to the same pair of date orderings.
                    case nameof(TabCustomer.DateFormatted):
                    case nameof(TabCustomer.Date):
                        if (!e.Column.SortDirection.HasValue || e.Column.SortDirection.Value == ListSortDirection.Descending)
                            _ViewModel.ItemsOrderWPF = e_AnalysisArchiveOrder.DateDesc;
                        else
                            _ViewModel.ItemsOrderWPF = e_AnalysisArchiveOrder.DateAsc;

                        break;

                    case nameof(TabCustomer.Name):
                        if (!e.Column.SortDirection.HasValue || e.Column.SortDirection.Value == ListSortDirection.Descending)
                            _ViewModel.ItemsOrderWPF = e_AnalysisArchiveOrder.NameDesc;
                        else
                            _ViewModel.ItemsOrderWPF = e_AnalysisArchiveOrder.NameAsc;

                        break;

                    case nameof(TabCustomer.Surname):
                        if (!e.Column.SortDirection.HasValue || e.Column.SortDirection.Value == ListSortDirection.Descending)
                            _ViewModel.ItemsOrderWPF = e_AnalysisArchiveOrder.SurnameDesc;
                        else
                            _ViewModel.ItemsOrderWPF = e_AnalysisArchiveOrder.SurnameAsc;

                        break;

                    case nameof(TabCustomer.Address):
                        if (!e.Column.SortDirection.HasValue || e.Column.SortDirection.Value == ListSortDirection.Descending)
                            _ViewModel.ItemsOrderWPF = e_AnalysisArchiveOrder.AddressDesc;
                        else
                            _ViewModel.ItemsOrderWPF = e_AnalysisArchiveOrder.AddressAsc;

                        break;

                    case nameof(TabCustomer.Notes):
                        if (!e.Column.SortDirection.HasValue || e.Column.SortDirection.Value == ListSortDirection.Descending)
                            _ViewModel.ItemsOrderWPF = e_AnalysisArchiveOrder.NotesDesc;
                        else
                            _ViewModel.ItemsOrderWPF = e_AnalysisArchiveOrder.NotesAsc;

                        break;

                    case nameof(TabCustomer.Boiler):
                        if (!e.Column.SortDirection.HasValue || e.Column.SortDirection.Value == ListSortDirection.Descending)
                            _ViewModel.ItemsOrderWPF = e_AnalysisArchiveOrder.BoilerDesc;
                        else
                            _ViewModel.ItemsOrderWPF = e_AnalysisArchiveOrder.BoilerAsc;

                        break;

                    default:
                        break;
                }
            }
            catch { }
        }

        private void GrdAnalyses_SelectedCellsChanged(object sender, SelectedCellsChangedEventArgs e)
        {
            // Rebuilt from scratch on each change, so MemoriesSelected mirrors the grid's whole
            // selection; a selected item that is not a TabCustomer makes the foreach cast throw.
            _ViewModel.MemoriesSelected.Clear();
            foreach (TabCustomer item in grdAnalyses.SelectedItems)
            {
                _ViewModel.MemoriesSelected.Add(item);
            }
        }

        private void DataGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Only a single-row selection picks a memory; with zero or several rows selected the
            // double click does nothing.
            if (grdAnalyses.SelectedItems?.Count == 1)
            {
                _ViewModel.MemorySelected = grdAnalyses.SelectedItems[0] as TabCustomer;
                Logger.V("Selected Memory={Memory}", _ViewModel.MemorySelected.Name);
            }
        }

        private void GrdAnalyses_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (sender != null)
            {
                DataGrid grid = sender as DataGrid;
                if (grid != null && grid.SelectedItems != null && grid.SelectedItems.Count > 0)
                {
                    DataGridRow row =
                                 grid.ItemContainerGenerator.ContainerFromItem(grid.SelectedItem) as DataGridRow;
                    // A missing row container or a click outside the first selected row clears
                    // both row and cell selection.
                    if (row == null || !row.IsMouseOver)
                    {
                        grid.UnselectAll();
                        grid.UnselectAllCells();
                    }
                    else
                    {
                        // A click on the one selected row unselects it, so a single click toggles
                        // it; with several rows selected and the pointer over the first, nothing
                        // changes.
                        if (grid.SelectedItems.Count == 1 && row.IsMouseOver)
                        {
                            row.IsSelected = false;
                        }
                    }
                }
            }
        }
    }
}
