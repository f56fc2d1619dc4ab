// Stand-in for MvvmCross (not served here): the hint asking the presenter to close a view model.
using MvvmCross.ViewModels;

namespace MvvmCross.Presenters.Hints
{
    public class MvxClosePresentationHint : MvxPresentationHint
    {
        public MvxClosePresentationHint(IMvxViewModel viewModelToClose) : base(null)
        {
            ViewModelToClose = viewModelToClose;
        }

        public IMvxViewModel ViewModelToClose { get; }
    }
}
