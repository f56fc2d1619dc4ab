// Stand-in for MvvmCross.Platforms.Wpf (not served here): the view dispatcher that runs the
// presenter on the WPF UI thread.
using System;
using System.Threading.Tasks;
using System.Windows.Threading;
using MvvmCross.Base;
using MvvmCross.Presenters;
using MvvmCross.ViewModels;
using MvvmCross.Views;

namespace MvvmCross.Platforms.Wpf.Views
{
    public class MvxWpfViewDispatcher : MvxMainThreadAsyncDispatcher, IMvxViewDispatcher
    {
        private readonly Dispatcher _Dispatcher;
        private readonly Func<IMvxViewPresenter> _Presenter;

        /// <summary>
        /// The presenter is asked for when a view is first shown: its root window exists by then.
        /// </summary>
        public MvxWpfViewDispatcher(Dispatcher dispatcher, Func<IMvxViewPresenter> presenter)
        {
            _Dispatcher = dispatcher;
            _Presenter = presenter;
        }

        public override bool IsOnMainThread => _Dispatcher.CheckAccess();

        public override bool RequestMainThreadAction(Action action, bool maskExceptions = true)
        {
            _Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    action();
                }
                catch (Exception) when (maskExceptions)
                {
                }
            }));
            return true;
        }

        public async Task<bool> ShowViewModel(MvxViewModelRequest request)
        {
            bool result = false;
            await ExecuteOnMainThreadAsync(async () => result = await _Presenter().Show(request), false);
            return result;
        }

        public async Task<bool> ChangePresentation(MvxPresentationHint hint)
        {
            bool result = false;
            await ExecuteOnMainThreadAsync(async () => result = await _Presenter().ChangePresentation(hint), false);
            return result;
        }
    }
}
