/*
 * Code-behind for the view bound to BackupListViewModel, shown in the PageContent region, that
 * keeps the view model's BackupSelected in step with the grdBackups grid. The constructor hooks
 * two grid events: a selection change copies one selected BackupItem into the view model, and a
 * left mouse press can clear or toggle the grid's selection, which then raises the selection
 * handler again.
 */
using AASW15.Models;
using AASW15.ViewModels;
using AASW17.Mvvm;
using MvvmCross.Platforms.Wpf.Views;
using MvvmCross.ViewModels;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace AASW17.Views;

[MvxRegion("PageContent")]
[MvxViewFor(typeof(BackupListViewModel))]
public partial class BackupListView : MvxWpfView
{
    /// <summary>
    /// Reads DataContext on every access, so it follows whichever view model is bound at the time
    /// and is null when the context is another type.
    /// </summary>
    private BackupListViewModel? _ViewModel
    {
        get
        {
            return this.DataContext as BackupListViewModel;
        }
    }

    public BackupListView()
    {
        this.InitializeComponent();

        grdBackups.SelectedCellsChanged += GrdAnalyses_SelectedCellsChanged;
        grdBackups.MouseLeftButtonDown += GrdAnalyses_MouseLeftButtonDown;
    }

    private void GrdAnalyses_SelectedCellsChanged(object sender, SelectedCellsChangedEventArgs e)
    {
        // Reset first so an empty selection leaves BackupSelected null; with several rows
        // selected, the loop leaves the last one enumerated.
        _ViewModel.BackupSelected = null;
        foreach (BackupItem item in grdBackups.SelectedItems)
        {
            _ViewModel.BackupSelected = item;
        }
    }

    /// <summary>
    /// A press outside the selected row's container clears the whole selection, and a press on the
    /// only selected row deselects it, so clicking a selected row toggles it off. ContainerFromItem
    /// gives null when no row container exists for the item, which also clears.
    /// </summary>
    private void GrdAnalyses_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        if (sender != null)
        {
            var dataGrid = sender as DataGrid;
            if (dataGrid != null)
            {
                if (dataGrid.SelectedItems != null && dataGrid.SelectedItems.Count > 0)
                {
                    var item = dataGrid.ItemContainerGenerator.ContainerFromItem(dataGrid.SelectedItem) as DataGridRow;
                    if (item == null || !item.IsMouseOver)
                    {
                        dataGrid.UnselectAll();
                        dataGrid.UnselectAllCells();
                        return;
                    }
                    else
                    {
                        if (dataGrid.SelectedItems.Count == 1 && item.IsMouseOver)
                        {
                            item.IsSelected = false;
                            return;
                        }
                    }
                }
            }
        }
    }
}
