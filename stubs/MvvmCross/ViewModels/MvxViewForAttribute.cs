// Stand-in for MvvmCross (not served here): the attribute binding a view to its view model.
using System;

namespace MvvmCross.ViewModels
{
    [AttributeUsage(AttributeTargets.Class)]
    public class MvxViewForAttribute : Attribute
    {
        public MvxViewForAttribute(Type viewModel)
        {
            ViewModel = viewModel;
        }

        public Type ViewModel { get; set; }
    }
}
