/*
 * Runs the WPF application object for the MvvmCross host and also serves as its IAppLifecycle.
 * RegisterSetup must run before anything else that logs, because it hands the shared Serilogger to
 * Logger.Init. It also stores this instance in the static _AppLifecycle, which Setup later
 * registers with both containers. MvxApplication_Startup can end the process early with an exit
 * code that answers a command-line query. The static session field is filled by Init, cleared by
 * KeepAlive, tested by HasSession and stopped in OnExit.
 */
using System;
using System.Reflection;
using System.Windows;
using AASW15.Functions;
using AASW15.Interfaces;
using AASW15.Services;
using AASW17.Interfaces;
using MvvmCross;
using MvvmCross.Core;
using MvvmCross.Platforms.Wpf.Views;
using MITEVEX.ACL;
using MITEVEX.Lang.Core;
using SW.Log.W10;
using MITEVEX.Utility.Core;

namespace AASW17
{
    /// <summary>
    /// Logica di interazione per App.xaml
    /// </summary>
    public partial class App : MvxApplication, IAppLifecycle
    {
        /// <summary>
        /// Static so Setup can read it through AppLifecycle without holding the App instance; it
        /// stays null until RegisterSetup runs.
        /// </summary>
        private static IAppLifecycle _AppLifecycle;
        private static ISessionService _SessionService;

        /// <summary>
        /// Both are cached by Serilogger, so every caller shares one logger and one save location.
        /// </summary>
        private static SeriloggerW10 _LoggerInternal;
        private static SaveW10 _Saver;



        protected override void OnStartup(StartupEventArgs sea)
        {
            Logger.I("#2 App", nameof(OnStartup));

            Logger.I("App init log OK", nameof(OnStartup));

            base.OnStartup(sea);

            Logger.I("App starting appcenter", nameof(OnStartup));
            AppCenterUtils.Start("<APPCENTER_APP_SECRET>");
        }



        protected override void RegisterSetup()
        {
            Logger.Init(Serilogger(), false);
            Logger.I("#1 App", nameof(RegisterSetup));

            _AppLifecycle = this;

            this.RegisterSetupType<Setup>();

        }


        private void MvxApplication_Startup(object sender, StartupEventArgs e)
        {
            try
            {
                Logger.I("#3 App", nameof(MvxApplication_Startup));

                // Only a single argument is inspected; any other argument count, or an unknown
                // value, falls through and the application starts normally.
                if (e != null && e.Args != null && e.Args.Length == 1)
                {
                    if (e.Args[0] == "-p")
                    {
                        Logger.I("Startup.AskingProtocol...", nameof(MvxApplication_Startup));
                        // The protocol number goes back to the caller as the process exit code; if
                        // the constant does not parse, the exit code is -1 instead.
                        if (int.TryParse(Constants.PROTOCOL_NUMBER, out int oValue))
                        {
                            Logger.I("Startup.Protocol: " + oValue.ToString(), nameof(MvxApplication_Startup));
                            Shutdown(oValue);
                            return;
                        }
                        else
                        {
                            Logger.E("Startup.Protocol error", null, nameof(MvxApplication_Startup));
                            Shutdown(-1);
                        }
                    }
                    else if (e.Args[0] == "-v")
                    {
                        Version oVersion = Assembly.GetExecutingAssembly().GetName().Version;
                        // Builds the exit code from the major number followed by the minor number
                        // padded to two digits, e.g. major 3 and minor 7 give "307" and exit code
                        // 307.
                        if (int.TryParse(oVersion.Major.ToString() + oVersion.Minor.ToString().PadLeft(2, '0'), out int oValue))
                        {
                            Shutdown(oValue);
                            return;
                        }
                        else
                        {

                            Shutdown(-1);
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                // Any exception here is only logged, so startup continues as if no argument had
                // been given.
                Logger.E("Startup.Generic", ex, nameof(MvxApplication_Startup));
            }
        }

        protected override void OnExit(ExitEventArgs e)
        {

            try
            {
                Logger.I("App.OnExit", nameof(OnExit));

                if (_SessionService != null)
                {
                    _SessionService.Stop("App.OnExit", false);
                }

            }
            catch (Exception ex)
            {
                Logger.E("App.xaml.cs.OnExit", ex, nameof(OnExit));
            }

            // Placed after the try so the base exit handling is reached even when stopping the
            // session throws.
            base.OnExit(e);
        }

        public static IAppLifecycle AppLifecycle
        {
            get => _AppLifecycle;
        }

        public bool HasSession()
        {
            return _SessionService != null;
        }

        public void Init(ISessionService session)
        {
            // Only the first session is kept; further calls are ignored until KeepAlive clears the
            // field, and passing null leaves the field empty.
            if (_SessionService == null)
            {

                Logger.I("Init=" + session, nameof(Init));
                _SessionService = session;
            }
        }

        public void KeepAlive()
        {
            Logger.I("KeepAlive=" + _SessionService, nameof(KeepAlive));
            // Clearing the field makes HasSession return false and lets the next Init store a new
            // session.
            _SessionService = null;

        }

        public Boolean KeepScreenOn()
        {
            return false;
        }

        internal static SeriloggerW10 Serilogger()
        {
            var logLevel = Serilog.Events.LogEventLevel.Information;
            var logLevelSensitive = Serilog.Events.LogEventLevel.Information;

            // Created lazily on the first call and cached, so Setup's two registrations, the log
            // provider and the log factory all receive this same logger; both log levels are
            // Information.
            if (_Saver == null)
                _Saver = new SaveW10();

            if (_LoggerInternal == null)
                _LoggerInternal = new SeriloggerW10(
                    Constants.PRODUCT_CODE(e_RuntimePlatform.WinUI),
                    _Saver.LogDirectory,
                    Constants.PRODUCT_CODE(e_RuntimePlatform.WinUI) + ".log",
                    Constants.PRODUCT_CODE(e_RuntimePlatform.WinUI) + ".logcom",
                    logLevel,
                    logLevelSensitive,
                    System.IO.Path.Combine(_Saver.DatabasePath, Constants.DB_FILE),
                    false
                    );

            return _LoggerInternal;
        }
    }



}
