using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using AASW15.Functions;
using AASW15.Interfaces;
using AASW15.Models;
using AASW15.Repositories;
using AASW15.Services;
using AASW15.ViewModels;
using AASW15.ViewModels.WPF;
using AASW17.Interfaces;
using CommunityToolkit.Mvvm.Messaging;
using EllaLio.Core.Data.Analyzer;
using Microsoft.Extensions.Logging;
using Microsoft.Maui.Controls;
using MITEVEX.ACL;
using MITEVEX.Lang;
using MITEVEX.Lang.Core;
using MvvmCross.IoC;
using MvvmCross.ViewModels;
using Xunit;

namespace AASW17.Tests
{
    /// <summary>
    /// Issue 13 jobs 4, 9, 18, 19, 20: each screen's view model built by the IoC as navigation
    /// builds it, with the services 004 Setup.InitializeFirstChance registers.
    /// </summary>
    public class MoreJobsTests
    {
        class TempSave : ISave
        {
            public TempSave(string dir) { DatabasePath = dir; LogDirectory = dir; }
            public string DatabasePath { get; }
            public string LogDirectory { get; }
            public string ShareablePath() => DatabasePath;
        }

        /// <summary>The dialog's WPF-bound members: prompts are recorded and answered yes.</summary>
        public class Dialog : DispatchProxy
        {
            public readonly List<string> Prompts = new List<string>();

            protected override object Invoke(MethodInfo method, object[] args)
            {
                if (method.Name.StartsWith("Prompt"))
                    Prompts.Add(args[0] is AlertMessage a ? a.Message : (string)args[0]);
                Type t = method.ReturnType;
                return t == typeof(Task) ? Task.CompletedTask : t == typeof(Task<bool>) ? Task.FromResult(true) : t.IsValueType && t != typeof(void) ? Activator.CreateInstance(t) : null;
            }
        }

        readonly IMessenger _Messenger = new WeakReferenceMessenger();
        readonly IPrefService _Prefs = new PrefService();
        readonly IUIDialog _Dialog = DispatchProxy.Create<IUIDialog, Dialog>();
        readonly MvxIoCProvider _IoC = new MvxIoCProvider();
        readonly IMemoriesService _Memories;

        public MoreJobsTests()
        {
            JobsHarness.Start();
            _Memories = new MemoriesService(new MemoriesRepository(new TempSave(Directory.CreateTempSubdirectory().FullName)), _Prefs);
            IUtilInfo util = new UtilInfo();
            IVComService vcom = new VComService();
            // As Setup: each service in DependencyService and in the MvvmCross container.
            DependencyService.RegisterSingleton(util);
            DependencyService.RegisterSingleton(_Prefs);
            DependencyService.RegisterSingleton(_Messenger);
            DependencyService.RegisterSingleton(_Memories);
            DependencyService.RegisterSingleton(_Dialog);
            DependencyService.RegisterSingleton(vcom);
            _IoC.RegisterSingleton<ILoggerFactory>(new LoggerFactory());
            _IoC.RegisterSingleton(_Messenger);
            _IoC.RegisterSingleton(_Prefs);
            _IoC.RegisterSingleton(util);
            _IoC.RegisterSingleton(vcom);
            _IoC.RegisterSingleton(_Memories);
            _IoC.RegisterSingleton(_Dialog);
            _IoC.RegisterSingleton(typeof(IShellNavigationService), (object)null);
            _IoC.RegisterSingleton(typeof(IUIService), (object)null);
            _IoC.RegisterSingleton(typeof(IBugReporterService), (object)null);
        }

        T Load<T>() where T : IMvxViewModel
        {
            return (T)new MvxViewModelLoader(_IoC).LoadViewModel(new MvxViewModelRequest(typeof(T), null, null), null);
        }

        // 18. Dealer settings and maintenance reminder --------------------------------------------

        /// <summary>
        /// With no licence key that verifies, the level stays below Retailer: the connected
        /// analyzer's menu gets its sensors item but not dealer settings or maintenance, and both
        /// screens keep their retailer parts shut.
        /// </summary>
        [Fact]
        public void Job18_DealerAndMaintenanceRefusedBelowRetailer()
        {
            Assert.False(LicenseLevelManager.Instance.Init(new SystemInfo(), "AAAA" + Guid.NewGuid().ToString("N"), "J"));
            AnalyzerDataProvider.AnalyzerData = new EllaLio.Core.K2.Data.Analyzer.K2AnalyzerData();
            var menu = Load<LeftMenuViewModel>();
            menu.ViewAppearing();
            _Messenger.Send(new MessageSessionStageChanged(this, e_SessionStage.Pinging, null, e_SessionStage.Idle), 0);
            _Messenger.Send(new MessageLicenseChanged(this), 0);

            var icons = menu.MenuItems.Select(i => Path.GetFileName(i.Icon)).ToList();
            Assert.Contains("sensors.png", icons);
            Assert.DoesNotContain("key96.png", icons);
            Assert.DoesNotContain("maintenance.png", icons);
            Assert.False(Load<DealerManufViewModel>().Retailer);
            Assert.False(Load<MaintenanceViewModel>().RemainderEnableVisible);
        }

        // 20. App settings -------------------------------------------------------------------------

        /// <summary>
        /// Language, report banner and backup path saved on the settings screen; the next start
        /// (CoreApp's LanguageManager.Init on the stored language) gives its texts in the new language.
        /// </summary>
        [Fact]
        public void Job20_SettingsSavedLanguageBannerBackupPath()
        {
            _Prefs.Set<Prefs.APP_LIVE_PRINT_MODE>(255);  // no live print mode chosen yet
            StartLanguages();
            var settings = Load<SettingsViewModel>();
            var target = settings.Languages.First(l => l.ISOCodeComplete != settings.Language.ISOCodeComplete && l.ID != e_Languages.English);
            string banner = Path.Combine(Path.GetTempPath(), "banner.png"), backup = Directory.CreateTempSubdirectory().FullName;
            settings.Language = target;
            settings.ReportBannerFile = banner;
            settings.BackupPath = backup;
            settings.SaveCommand.Execute(null);

            Assert.False(settings.IsChanged);
            var next = Load<SettingsViewModel>();
            Assert.Equal(banner, next.ReportBannerFile);
            Assert.Equal(backup, next.BackupPath);

            StartLanguages();
            Assert.Equal(target.ISOCodeComplete, Load<SettingsViewModel>().Language.ISOCodeComplete);
            Assert.Equal(LanguageManager.Instance.GetTranslation(17, target.ID), LanguageManager.Instance[17]);
            Assert.NotEqual(LanguageManager.Instance.GetTranslation(17, e_Languages.English), LanguageManager.Instance[17]);
        }

        /// <summary>CoreApp.Initialize's languages, on the stored language.</summary>
        void StartLanguages()
        {
            var langs = new[] { e_Languages.Italian, e_Languages.English, e_Languages.French, e_Languages.German, e_Languages.Russian, e_Languages.Spanish, e_Languages.Portoguese };
            LanguageManager.Instance.Init(_Prefs.Get<Prefs.APP_LANGUAGE_OVERRIDE>(System.Globalization.CultureInfo.CurrentCulture.Name, false), langs.Select(l => new Language(l)).ToList(), "");
        }
    }
}
