using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;

using AASW15.Functions;
using AASW15.Services;
using AASW15.ViewModels.WPF;
using MvvmCross;
using MvvmCross.Platforms.Wpf.Presenters;
using MvvmCross.Platforms.Wpf.Views;
using MvvmCross.ViewModels;

namespace AASW17.Mvvm
{
    public partial class MvxMultiRegionWpfViewPresenter : MvxWpfViewPresenter
    {
        private readonly ContentControl _contentControl;

        public MvxMultiRegionWpfViewPresenter(ContentControl contentControl) : base(contentControl)
        {
            this._contentControl = contentControl;
        }

        public override async Task<bool> Show(MvxViewModelRequest request)
        {
            var viewType = GetViewType(request);

            //Force GoBack presentation config reset
            var config = new Mvvm.MvxHamburgerTogglePresentationHint();
            config.SetPresentationHints(Mvvm.MvvmExtension.e_MvxAction.ToggleMasterMenu, 1, false.ToString());
            await this.ChangePresentation(config);

            if (MvxWpfExtensionMethods.HasRegionAttribute(viewType))
            {
                var regionName = MvxWpfExtensionMethods.GetRegionName(viewType);

                FrameworkElement page = null;

                var viewLoader = Mvx.IoCProvider.Resolve<IMvxWpfViewLoader>();

#if !DEBUG
                if (string.IsNullOrEmpty(Microsoft.Maui.Controls.DependencyService.Resolve<IPrefService>().Get<Prefs.API_LOGIN_TOKEN_ACC>("", true)))
                {
                    //Not logged
                    if (regionName == "FullScreenContent" || regionName == "PageContent")
                    {
                        if (viewType.FullName != typeof(Views.UserLoginView).FullName && viewType.FullName != typeof(Views.UserRegisterView).FullName && viewType.FullName != typeof(Views.PrivacyView).FullName && viewType.FullName != typeof(Views.MarketingView).FullName && viewType.FullName != typeof(Views.J1SoftwareUpdateView).FullName)
                        {
                            MITEVEX.Utility.Core.Logger.W("Not logged...");
                            var mvxNavi = Microsoft.Maui.Controls.DependencyService.Resolve<MvvmCross.Navigation.IMvxNavigationService>();
                            return false;
                        }
                    }
                }
#endif
                // Creates an instance of the view.
                page = viewLoader.CreateView(request);

                var host = FindChild<Frame>(this._contentControl, regionName);
                var fsHost = FindChild<Frame>(this._contentControl, "FullScreenContent");

                if (regionName != "FullScreenContent")
                {
                    //Hide FullScreen
                    fsHost.Visibility = System.Windows.Visibility.Hidden;

                    //Empty navigation stack
                    while (fsHost.CanGoBack)
                        fsHost.NavigationService.GoBack();
                }
                else
                {
                    //Reset Page frame navigation!
                    var pageContent = FindChild<Frame>(this._contentControl, "PageContent");

                    //Empty navigation stack
                    while (pageContent.CanGoBack)
                        pageContent.NavigationService.GoBack();

                    //Show fullscreeFrame
                    fsHost.Visibility = System.Windows.Visibility.Visible;
                }

                if (host != null)
                    return host.Navigate(page);
            }

            return await base.Show(request);
        }

        public override Task<bool> Close(IMvxViewModel toClose)
        {
            Views.RootView rootView = this._contentControl.Content as Views.RootView;
            if (rootView != null)
            {
                rootView.GoBackFullScreen();
                rootView.GoBackContentPage("1");
            }

            return base.Close(toClose);
        }

        public override Task<bool> ChangePresentation(MvxPresentationHint hint)
        {
            /*
                Change presentation by hints
            */
            if (hint is MvxPanelPopToRootPresentationHint)
            {
                Views.RootView rootView = this._contentControl.Content as Views.RootView;
                if (rootView != null)
                {
                    rootView.PopToRoot();
                }
            }
            else if (hint is Mvvm.MvxHamburgerTogglePresentationHint)
            {
                /*
                    Master
                */
                var popToRoot = hint.Body.Data[Mvvm.MvvmExtension.MVVM_POP_TO_ROOT];
                var fscreen = hint.Body.Data[Mvvm.MvvmExtension.MVVM_GO_BACK_FULLSCREEN_HINT_KEY];
                var contentPage = hint.Body.Data[Mvvm.MvvmExtension.MVVM_GO_BACK_CONTENTPAGE_HINT_KEY];
                var contentPageHintDepth = hint.Body.Data[Mvvm.MvvmExtension.MVVM_GO_BACK_CONTENTPAGE_DEPTH_HINT_KEY];
                if (!string.IsNullOrWhiteSpace(popToRoot))
                {
                    Views.RootView rootView = this._contentControl.Content as Views.RootView;
                    if (rootView != null)
                    {
                        rootView.PopToRoot();
                    }
                }
                else if (!string.IsNullOrWhiteSpace(fscreen))
                {
                    //Close fullscreen
                    Views.RootView rootView = this._contentControl.Content as Views.RootView;
                    if (rootView != null)
                    {
                        rootView.GoBackFullScreen();
                    }
                }
                else if (!string.IsNullOrWhiteSpace(contentPage))
                {
                    Views.RootView rootView = this._contentControl.Content as Views.RootView;
                    if (rootView != null)
                    {
                        rootView.GoBackContentPage(contentPageHintDepth);
                    }
                }
                else
                {
                    //Toggle master menu
                    var master = FindChild<Frame>(this._contentControl, "MenuMasterContent");
                    var pct = FindChild<Image>(this._contentControl, "pctHamburger");
                    if (master != null && pct != null)
                    {
                        var hintToggle = hint.Body.Data[Mvvm.MvvmExtension.MVVM_MASTER_ENABLE_HINT_KEY];

                        if (master.Opacity != 1 && hintToggle != false.ToString())
                        {
                            master.Opacity = 0.0;
                            master.Visibility = System.Windows.Visibility.Visible;

                            var animation = new DoubleAnimation(1.0, TimeSpan.FromSeconds(0.2));
                            animation.AccelerationRatio = 1;
                            master.BeginAnimation(Canvas.OpacityProperty, animation);

                            pct.Source = new BitmapImage(new Uri("/Assets/freccia64.png", UriKind.Relative));
                        }
                        else
                        {
                            var animation = new DoubleAnimation(0.0, TimeSpan.FromSeconds(0.2));
                            animation.AccelerationRatio = 1;
                            animation.Completed += (s, e) => { master.Visibility = System.Windows.Visibility.Collapsed; };
                            master.BeginAnimation(Canvas.OpacityProperty, animation);

                            pct.Source = new BitmapImage(new Uri("/Assets/menutris.png", UriKind.Relative));
                        }
                    }
                }

            }

            return base.ChangePresentation(hint);
        }

        private static Type GetViewType(MvxViewModelRequest request)
        {
            return Mvx.IoCProvider.Resolve<MvvmCross.Views.IMvxViewsContainer>().GetViewType(request.ViewModelType);
        }
    }
}
