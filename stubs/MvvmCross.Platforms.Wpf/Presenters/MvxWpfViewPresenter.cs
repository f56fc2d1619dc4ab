// Stand-in for MvvmCross.Platforms.Wpf (not served here): the presenter that shows a view model's
// view as the content of the root control, closes it back to the view shown before, and takes the
// close hint.
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using MvvmCross.Platforms.Wpf.Views;
using MvvmCross.Presenters;
using MvvmCross.Presenters.Hints;
using MvvmCross.ViewModels;
using MvvmCross.Views;

namespace MvvmCross.Platforms.Wpf.Presenters
{
    public interface IMvxWpfViewPresenter : IMvxViewPresenter
    {
    }

    public class MvxWpfViewPresenter : IMvxWpfViewPresenter
    {
        private readonly ContentControl _Root;
        private readonly Stack<object> _Shown = new Stack<object>();

        public MvxWpfViewPresenter(ContentControl root)
        {
            _Root = root;
        }

        public virtual Task<bool> Show(MvxViewModelRequest request)
        {
            FrameworkElement view = Mvx.IoCProvider.Resolve<IMvxWpfViewLoader>().CreateView(request);
            if (_Root.Content != null)
                _Shown.Push(_Root.Content);
            _Root.Content = view;
            return Task.FromResult(true);
        }

        /// <summary>
        /// Closes the root's content when it shows that view model: the view shown before it comes back.
        /// </summary>
        public virtual Task<bool> Close(IMvxViewModel toClose)
        {
            if (_Root.Content is IMvxView view && view.ViewModel == toClose)
            {
                toClose?.ViewDestroy(true);
                _Root.Content = _Shown.Count > 0 ? _Shown.Pop() : null;
                return Task.FromResult(true);
            }
            return Task.FromResult(false);
        }

        public virtual Task<bool> ChangePresentation(MvxPresentationHint hint)
        {
            if (hint is MvxClosePresentationHint closeHint)
                return Close(closeHint.ViewModelToClose);
            return Task.FromResult(true);
        }
    }
}
