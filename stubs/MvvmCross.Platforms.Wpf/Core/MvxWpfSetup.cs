// Stand-in for MvvmCross.Platforms.Wpf (not served here): the WPF setup: the views container (also
// the view loader), the presenter on the root window and the UI-thread view dispatcher.
using System.Windows.Controls;
using System.Windows.Threading;
using MvvmCross.Core;
using MvvmCross.IoC;
using MvvmCross.Platforms.Wpf.Presenters;
using MvvmCross.Platforms.Wpf.Views;
using MvvmCross.Presenters;
using MvvmCross.ViewModels;
using MvvmCross.Views;

namespace MvvmCross.Platforms.Wpf.Core
{
    public interface IMvxWpfSetup : IMvxSetup
    {
        /// <summary>The UI thread, given before the setup runs.</summary>
        void PlatformInitialize(Dispatcher uiThreadDispatcher);

        /// <summary>The control the presenter shows views in (the main window), given once it exists.</summary>
        void SetRoot(ContentControl root);

        bool HasRoot { get; }
    }

    public abstract class MvxWpfSetup<TApplication> : MvxSetup<TApplication>, IMvxWpfSetup where TApplication : class, IMvxApplication, new()
    {
        private Dispatcher _UiThreadDispatcher;
        private ContentControl _Root;
        private IMvxWpfViewPresenter _Presenter;

        public virtual void PlatformInitialize(Dispatcher uiThreadDispatcher)
        {
            _UiThreadDispatcher = uiThreadDispatcher;
        }

        public void SetRoot(ContentControl root)
        {
            _Root = root;
        }

        public bool HasRoot => _Root != null;

        protected virtual IMvxWpfViewPresenter CreateViewPresenter(ContentControl root)
        {
            return new MvxWpfViewPresenter(root);
        }

        protected virtual IMvxWpfViewsContainer CreateWpfViewsContainer()
        {
            return new MvxWpfViewsContainer();
        }

        protected override IMvxViewsContainer CreateViewsContainer(IMvxIoCProvider iocProvider)
        {
            var container = CreateWpfViewsContainer();
            iocProvider.RegisterSingleton<IMvxWpfViewLoader>(container);
            iocProvider.RegisterSingleton<IMvxWpfViewsContainer>(container);
            return container;
        }

        protected override IMvxViewDispatcher CreateViewDispatcher()
        {
            return new MvxWpfViewDispatcher(_UiThreadDispatcher ?? Dispatcher.CurrentDispatcher, Presenter);
        }

        /// <summary>
        /// Built on first use, on the root given by then, and registered as the program's presenter.
        /// </summary>
        private IMvxViewPresenter Presenter()
        {
            if (_Presenter == null)
            {
                if (_Root == null)
                    throw new MvvmCross.Exceptions.MvxException("No root window to present views in");
                _Presenter = CreateViewPresenter(_Root);
                Mvx.IoCProvider.RegisterSingleton<IMvxWpfViewPresenter>(_Presenter);
                Mvx.IoCProvider.RegisterSingleton<IMvxViewPresenter>(_Presenter);
            }
            return _Presenter;
        }
    }
}
