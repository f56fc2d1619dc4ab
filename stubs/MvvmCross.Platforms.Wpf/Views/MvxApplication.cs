// Stand-in for MvvmCross.Platforms.Wpf (not served here): the WPF application that registers the
// program's setup and runs it at startup, before the main window is built.
using System.Reflection;
using System.Windows;
using MvvmCross.Core;
using MvvmCross.Platforms.Wpf.Core;

namespace MvvmCross.Platforms.Wpf.Views
{
    public abstract class MvxApplication : Application
    {
        protected MvxApplication()
        {
            RegisterSetup();
        }

        /// <summary>The program registers its setup type here.</summary>
        protected virtual void RegisterSetup()
        {
        }

        public void RegisterSetupType<TMvxSetup>(params Assembly[] assemblies) where TMvxSetup : MvxSetup, new()
        {
            MvxSetup.RegisterSetupType<TMvxSetup>(assemblies);
        }

        /// <summary>
        /// Startup handlers run first; then the setup builds the container and the core
        /// application, so the main window (StartupUri) finds them ready. The first view is shown
        /// by the main window once it is loaded.
        /// </summary>
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            var setup = MvxSetup.Instance();
            (setup as IMvxWpfSetup)?.PlatformInitialize(Dispatcher);
            setup.InitializePrimary();
            setup.InitializeSecondary();
        }
    }
}
