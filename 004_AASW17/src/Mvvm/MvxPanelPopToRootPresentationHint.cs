/*
 * A presentation hint with no bundle, identified only by its type.
 */
using MvvmCross.ViewModels;

namespace AASW17.Mvvm
{
    public class MvxPanelPopToRootPresentationHint : MvxPresentationHint
    {
        public MvxPanelPopToRootPresentationHint() : base(null)
        {
        }
    }
}
