// Stand-in for MvvmCross.Platforms.Wpf (not served here): the main window: the first one loaded
// becomes the root the presenter shows views in, and then the app start runs.
using System;
using System.Windows;
using MvvmCross.Core;
using MvvmCross.Platforms.Wpf.Core;
using MvvmCross.ViewModels;

namespace MvvmCross.Platforms.Wpf.Views
{
    public class MvxWindow : Window
    {
        public MvxWindow()
        {
            Loaded += MvxWindow_Loaded;
        }

        private async void MvxWindow_Loaded(object sender, RoutedEventArgs e)
        {
            Loaded -= MvxWindow_Loaded;
            if (!(Mvx.IoCProvider.TryResolve<IMvxSetup>(out var registered) && registered is IMvxWpfSetup setup) || setup.HasRoot)
                return;

            setup.SetRoot(this);
            if (Mvx.IoCProvider.TryResolve<IMvxAppStart>(out var appStart) && !appStart.IsStarted)
                await appStart.StartAsync();
        }
    }
}
