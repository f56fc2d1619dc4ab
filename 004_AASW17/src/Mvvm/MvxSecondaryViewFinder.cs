/*
 * Resolves views for view models whose direct base class is MeasuresListViewModel; any other view
 * model type throws.
 */
using System;

using AASW15.ViewModels.WPF;
using AASW17.Views;

using MvvmCross.Views;

namespace AASW17.Mvvm
{
    public class MvxSecondaryViewFinder : IMvxViewFinder
    {
        public Type GetViewType(Type viewModelType)
        {
            // Only the immediate base type is compared.
            if (viewModelType.BaseType == typeof(MeasuresListViewModel))
                return typeof(MeasuresListView);

            throw new Exception("Can't find View for ViewModel: " + viewModelType);
        }
    }
}
