/*
 * Builds and maintains the side menu. The constructor fills MenuItems with the entries that are
 * always shown and prepares further entries that it keeps aside in fields. Later,
 * SessionChangedBase and LicenseChanged add or remove those kept entries. SessionChangedBase
 * reacts to session-stage messages and shows the analyzer, sensor and licence entries only while
 * the stage lies in the connected range. LicenseChanged, subscribed in OnAppearing, re-inserts the
 * licence entries just before the last item. Each entry carries one of the ICommand properties,
 * which MenuClickCommand runs when the entry is picked; most commands first return to the root
 * content page, then navigate, and log through LEFT_I and LEFT_E.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Maui.Controls;
using AASW15.Functions;
using AASW15.Interfaces;
using AASW15.Models;
using AASW15.Services;
using AASW15.ViewModels.WPF.J1;
using AASW15.ViewModels.WPF.K0;
using AASW15.ViewModels.WPF.K2;
using EllaLio.Core.Data.Analyzer;
using MITEVEX.ACL;
using MITEVEX.Lang.Core;
using MITEVEX.Utility.Core;
using System.Runtime.CompilerServices;

namespace AASW15.ViewModels.WPF
{
    public class LeftMenuViewModel : BaseContentViewModel
    {
        /// <summary>
        /// The handlers insert and remove these same instances again and again, so each entry keeps
        /// one object for the life of the view model and is never duplicated.
        /// </summary>
        private MainMasterPageMenuItem _DealerManuf;
        private MainMasterPageMenuItem _Archive;
        private MainMasterPageMenuItem _ArchiveAnalyzer;
        private MainMasterPageMenuItem _SettingsAnalyzer;
        private MainMasterPageMenuItem _Sensors;
        private MainMasterPageMenuItem _FindUs;
        private MainMasterPageMenuItem _Maintenance;
        private MainMasterPageMenuItem _Tutorial;
        public LeftMenuViewModel(
        Microsoft.Extensions.Logging.ILoggerFactory logP,
        IUtilInfo util,
        IMessenger messenger,
        IPrefService prefs,
        IUIService uiService,
        IUIDialog dialog,
        IShellNavigationService navigation,
        IVComService vcomService)
        : base(logP, navigation, util, messenger, prefs, uiService, dialog, vcomService, true)
        {
            // The whole list is built inside UISafe, and the kept fields are assigned only here;
            // SessionChangedBase checks them for null before touching them.
            UISafe(() =>
            {
                MenuItems = new ObservableCollection<MainMasterPageMenuItem>();
                // Home is added first and nothing shown here removes it, so the stage handler can
                // insert its entries at index 1, just after Home. Each entry receives
                // MenuItems.Count as it stands when that entry is created.
                MenuItems.Add(new MainMasterPageMenuItem(MenuItems.Count, LanguageManager.Instance[3102], typeof(SummaryMenuViewModel).Name, HomeCommand, "pack://application:,,,/AASW17;component/Assets/home90.png"));

                // Every command property builds a new Command on each read, so each entry holds
                // the instance that was read here in the constructor.
                _Archive = new(
                    MenuItems.Count, CustomizationUtility.GetArchiveTranslation(Nortadex),
                    nameof(AnalysesImportViewModel),
                    ArchiveCommand,
                    "pack://application:,,,/AASW17;component/Assets/icona_archivio.png");
                MenuItems.Add(_Archive);

                // Created but not added here; SessionChangedBase inserts it only while the stage
                // lies in the connected stages (Pinging up to FatalBlockingError).
                _ArchiveAnalyzer = new(
              MenuItems.Count, LanguageManager.Instance[3314],
              nameof(AnalysesImportViewModel),
              ArchiveAnalyzerCommand,
                   $"pack://application:,,,/AASW17;component/Assets/{Constants.KxSquare}.png");
                // Like _ArchiveAnalyzer, this entry stays out of the list until a connected stage
                // arrives on a session that is not H2AnyKind.
                _SettingsAnalyzer = new(
                       MenuItems.Count, LanguageManager.Instance[3291],
                        nameof(SettingsViewModel),
                        SettingsAnalyzerCommand,
                $"pack://application:,,,/AASW17;component/Assets/{Constants.KxSquare}-settings.png");

                // Not added here; SessionChangedBase inserts it at index 1 while the stage is
                // connected, whatever H2AnyKind says.
                _Sensors = new(MenuItems.Count, LanguageManager.Instance[150], nameof(SensorsViewModel), SensorsCommand, "pack://application:,,,/AASW17;component/Assets/sensors.png");
                _FindUs = new MainMasterPageMenuItem(

                    MenuItems.Count, LanguageManager.Instance[3239],
                    "",
                    FindUsCommand,
                   "pack://application:,,,/AASW17;component/Assets/icona_find_us.png");
                // FindUs stays in the list, and SessionChangedBase uses its position to put
                // Tutorial back directly after it.
                MenuItems.Add(_FindUs);
                _Tutorial = new MainMasterPageMenuItem(
               MenuItems.Count, Constants.TUTORIAL_TEXT(),
               "",
               TutorialCommand,
               $"pack://application:,,,/AASW17;component/Assets/{Constants.TUTORIAL_ICON()}.png");
                MenuItems.Add(_Tutorial);
                MenuItems.Add(new MainMasterPageMenuItem(
                    MenuItems.Count,
                   LanguageManager.Instance[17],
                   nameof(SettingsViewModel),
                   SettingsCommand,
                   "pack://application:,,,/AASW17;component/Assets/gear-128.png"));


                MenuItems.Add(new MainMasterPageMenuItem(
                    MenuItems.Count,
                    LanguageManager.Instance[354],
                    nameof(ImportExportViewModel),
                    ImportExportCommand,
                    "pack://application:,,,/AASW17;component/Assets/analisi_import.png"));
                MenuItems.Add(new MainMasterPageMenuItem(
                  MenuItems.Count,
                  LanguageManager.Instance[3311],
                  nameof(AnalysesImportViewModel),
                  CSVImportCommand,
                  "pack://application:,,,/AASW17;component/Assets/csv30on.png"));


                // DealerManuf and Maintenance are created but left out; only LicenseChanged
                // inserts them, and SessionChangedBase calls LicenseChanged only in connected
                // stages.
                _DealerManuf = new MainMasterPageMenuItem(MenuItems.Count, LanguageManager.Instance[856], "", DealerManufCommand, $"pack://application:,,,/AASW17;component/Assets/key96.png");
                _Maintenance = new MainMasterPageMenuItem(MenuItems.Count, LanguageManager.Instance[950], "", MaintenanceCommand, $"pack://application:,,,/AASW17;component/Assets/maintenance.png");
                // About is added last, and LicenseChanged inserts at Count - 1, so the licence
                // entries always land just before About.
                MenuItems.Add(new MainMasterPageMenuItem(MenuItems.Count, LanguageManager.Instance[800], "", AboutCommand, $"pack://application:,,,/AASW17;component/Assets/info96.png"));


            });

        }

        public override void OnAppearing()
        {
            base.OnAppearing();
            // The handler is subscribed each time the view appears and runs on the main thread.
            SubscribeOnMainThread<MessageLicenseChanged>(LicenseChanged, "LeftMenuVM");
        }
        public ObservableCollection<MainMasterPageMenuItem> MenuItems { get; set; }
        /// <summary>
        /// If mi is null, reading mi.Icon throws inside the try, and the catch logs it instead of
        /// the click failing outward.
        /// </summary>
        public System.Windows.Input.ICommand MenuClickCommand => new Command<MainMasterPageMenuItem>((mi) =>
                        {
                            try
                            {
                                LEFT_I($"Clicked {mi} {mi.Icon}");
                                mi.Command?.Execute(null);
                            }
                            catch (Exception ex)
                            {
                                LEFT_E($"MENULEFT.SELECT={mi}", ex);
                            }
                        });
        public System.Windows.Input.ICommand HomeCommand => new Command(async () =>
                  {
                      try
                      {
                          LEFT_I($"LEFT.{nameof(HomeCommand)}");
                          // Pops to the root first and then opens the main dialog for the paired
                          // device, so the dialog starts from the root page.
                          await _shellNavigationService.PopToRootAsync();
                          await _Dialog.Main(_shellNavigationService, _SessionService.PairedDevice);
                      }
                      catch (Exception ex)
                      {
                          LEFT_E($"LEFT.{nameof(HomeCommand)}", ex);
                      }
                  });
        public System.Windows.Input.ICommand ArchiveCommand => new Command(async () =>
        {
            try
            {
                LEFT_I($"LEFT.{nameof(ArchiveCommand)}");
                AppCenterUtils.TrackEvent("ShowArchiveCommand");
                // Returns to the root content page before navigating; most of the commands below
                // repeat these two steps.
                GoBackToRootContentPageCommand.Execute(null);
                await NavigateTo(typeof(AnalysisArchiveViewModel));
            }
            catch (Exception ex)
            {
                LEFT_E($"LEFT.{nameof(ArchiveCommand)}", ex);
            }

        });
        public System.Windows.Input.ICommand ArchiveAnalyzerCommand => new Command(() =>
        {
            try
            {
                LEFT_I($"LEFT.{nameof(ArchiveAnalyzerCommand)}");
                AppCenterUtils.TrackEvent("ShowArchiveAnalyzerCommand");
                GoBackToRootContentPageCommand.Execute(null);
                // Here and in the later navigate commands, NavigateTo is not awaited, so the
                // command returns before navigation finishes; only ArchiveCommand awaits it.
                NavigateTo(typeof(AnalysesImportViewModel));

            }
            catch (Exception ex)
            {
                LEFT_E($"LEFT.{nameof(ArchiveAnalyzerCommand)}", ex);
            }
        });
        public System.Windows.Input.ICommand SettingsAnalyzerCommand => new Command(() =>
        {
            try
            {
                LEFT_I($"LEFT.{nameof(SettingsAnalyzerCommand)}");
                AppCenterUtils.TrackEvent("ShowSettingsAnalyzerCommand");
                GoBackToRootContentPageCommand.Execute(null);
                // Family is read through null-conditional access, so a missing session or analyzer
                // service gives null. Null, like any family not listed, falls to the default
                // toast.
                switch (_SessionService?.AnaSrv?.Family)
                {
                    // The route is the family prefix followed by the MeasuresListViewModel class
                    // name, for example "J1/MeasuresListViewModel". K6 uses the K2 namespace's
                    // class under a "K6/" prefix. None of these NavigateToAsync calls are awaited.
                    case e_AnalyzerType.J1: _shellNavigationService.NavigateToAsync($"J1/{nameof(AASW15.ViewModels.WPF.J1.MeasuresListViewModel)}"); break;
                    case e_AnalyzerType.K0: _shellNavigationService.NavigateToAsync($"K0/{nameof(AASW15.ViewModels.WPF.K0.MeasuresListViewModel)}"); break;
                    case e_AnalyzerType.K2: _shellNavigationService.NavigateToAsync($"K2/{nameof(AASW15.ViewModels.WPF.K2.MeasuresListViewModel)}"); break;
                    case e_AnalyzerType.K6: _shellNavigationService.NavigateToAsync($"K6/{nameof(AASW15.ViewModels.WPF.K2.MeasuresListViewModel)}"); break;
                    default:
                        _Dialog.PromptToast(LanguageManager.Instance[3244]);
                        break;

                }
            }
            catch (Exception ex)
            {
                LEFT_E($"LEFT.{nameof(SettingsAnalyzerCommand)}", ex);
            }
        });
        public System.Windows.Input.ICommand FindUsCommand => new Command(() =>
              {
                  try
                  {
                      // The target URL depends on DealerOrLocale. OpenBrowserAsync is not awaited,
                      // so the try covers only failures raised before it returns.
                      string url = Constants.URL_ASSISTANCE(DealerOrLocale);
                      LEFT_I($"LEFT.{nameof(FindUsCommand)}={url}");
                      AppCenterUtils.TrackEvent("FindUsCommand");
                      _Dialog.OpenBrowserAsync(url);
                  }
                  catch (Exception ex)
                  {
                      LEFT_E("LEFT.FindusCmd", ex);
                  }
              });
        public System.Windows.Input.ICommand TutorialCommand => new Command(() =>
        {
            try
            {
                string url = Constants.URL_TUTORIAL(DealerOrLocale);
                LEFT_I($"LEFT.{nameof(TutorialCommand)}={url}");
                AppCenterUtils.TrackEvent("TutorialCommand");
                _Dialog.OpenBrowserAsync(url);
            }
            catch (Exception ex)
            {
                LEFT_E($"LEFT.{nameof(TutorialCommand)}", ex);
            }
        });
        public System.Windows.Input.ICommand SettingsCommand => new Command(() =>
        {
            try
            {
                LEFT_I($"LEFT.{nameof(SettingsCommand)}");
                AppCenterUtils.TrackEvent("AppSettingsCommand");
                GoBackToRootContentPageCommand.Execute(null);
                NavigateTo(typeof(SettingsViewModel));
            }
            catch (Exception ex)
            {
                LEFT_E($"LEFT.{nameof(SettingsCommand)}", ex);
            }
        });
        public System.Windows.Input.ICommand ImportExportCommand => new Command(() =>
       {
           try
           {
               LEFT_I($"LEFT.{nameof(ImportExportCommand)}");
               AppCenterUtils.TrackEvent("ImportExportCommand");
               GoBackToRootContentPageCommand.Execute(null);
               NavigateTo(typeof(ImportExportViewModel));
           }
           catch (Exception ex)
           {
               LEFT_E($"LEFT.{nameof(SettingsCommand)}", ex);
           }
       });

        /// <summary>
        /// Unlike Archive, Settings and ImportExport, this command sends no tracking event.
        /// </summary>
        public System.Windows.Input.ICommand CSVImportCommand => new Command(() =>
          {
              try
              {
                  LEFT_I($"LEFT.{nameof(CSVImportCommand)}");
                  GoBackToRootContentPageCommand.Execute(null);
                  NavigateTo(typeof(CSVMappingViewModel));
              }
              catch (Exception ex)
              {
                  LEFT_E($"LEFT.{nameof(CSVImportCommand)}", ex);
              }
          });
        public System.Windows.Input.ICommand SensorsCommand => new Command(() =>
        {
            try
            {
                LEFT_I($"LEFT.{nameof(SensorsCommand)}");
                GoBackToRootContentPageCommand.Execute(null);
                NavigateTo(typeof(SensorsViewModel));
            }
            catch (Exception ex)
            {
                LEFT_E($"LEFT.{nameof(SensorsCommand)}", ex);
            }

        });
        public System.Windows.Input.ICommand AboutCommand => new Command(() =>
        {
            try
            {
                LEFT_I($"LEFT.{nameof(AboutCommand)}");
                GoBackToRootContentPageCommand.Execute(null);
                NavigateTo(typeof(AboutViewModel));
            }
            catch (Exception ex)
            {
                LEFT_E($"LEFT.{nameof(AboutCommand)}", ex);
            }

        });
        public System.Windows.Input.ICommand DealerManufCommand => new Command(() =>
        {
            try
            {
                LEFT_I($"LEFT.{nameof(DealerManufCommand)}");
                GoBackToRootContentPageCommand.Execute(null);
                NavigateTo(typeof(DealerManufViewModel));
            }
            catch (Exception ex)
            {
                LEFT_E($"LEFT.{nameof(DealerManufCommand)}", ex);
            }
        });
        public System.Windows.Input.ICommand MaintenanceCommand => new Command(() =>
        {
            try
            {
                LEFT_I("LEFT.MaintCommand");
                GoBackToRootContentPageCommand.Execute(null);
                NavigateTo(typeof(MaintenanceViewModel));
            }
            catch (Exception ex)
            {
                LEFT_E("LEFT.MaintCommand", ex);
            }
        });
        /// <summary>
        /// Both entries are removed first, so a repeated call never duplicates them. Removing an
        /// entry that is absent changes nothing. For a retailer or higher the entries go back
        /// before the last item. Trace with [..., CSV, About]: DealerManuf is inserted at Count -
        /// 1, giving [..., CSV, DealerManuf, About]. Maintenance is then inserted at the new Count
        /// - 1, giving [..., DealerManuf, Maintenance, About]. For J1 only Maintenance returns.
        /// </summary>
        private void LicenseChanged(MessageLicenseChanged obj)
        {
            try
            {
                UISafe(() =>
                {
                    MenuItems.Remove(_DealerManuf);
                    MenuItems.Remove(_Maintenance);
                    if (LicenseLevelManager.Instance.IsRetailerOrMore)
                    {
                        if (!J1)
                            MenuItems.Insert(MenuItems.Count - 1, _DealerManuf);
                        MenuItems.Insert(MenuItems.Count - 1, _Maintenance);
                    }
                }, true);
            }
            catch (Exception ex)
            {
                LEFT_E("LEFT.Licensechanged generic", ex);
            }

        }
        /// <summary>
        /// The base handler runs first. Then two independent blocks update the list: one for the
        /// licence entries and one for the archive, analyzer, sensor and tutorial entries.
        /// </summary>
        protected override void SessionChangedBase(MessageSessionStageChanged m)
        {
            base.SessionChangedBase(m);
            try
            {
                UISafe(() =>
                {
                    if (_DealerManuf != null && _Maintenance != null)
                    {
                        // Outside the Pinging..FatalBlockingError range the licence items are hidden;
                        // inside it the licence rule decides.
                        if ((int)m.Stage < (int)e_SessionStage.Pinging || (int)m.Stage >= (int)e_SessionStage.FatalBlockingError)
                        {
                            MenuItems.Remove(_DealerManuf);
                            MenuItems.Remove(_Maintenance);
                        }
                        else
                        {
                            LicenseChanged(new MessageLicenseChanged(this));
                        }
                    }
                    // Those four entries are all removed and then re-inserted at index 1 in
                    // reverse order, so they end up in a fixed order after Home. Trace for a
                    // connected, non-H2AnyKind session: Sensors gives [Home, Sensors]; then
                    // SettingsAnalyzer, ArchiveAnalyzer and Archive each go to index 1, giving
                    // [Home, Archive, ArchiveAnalyzer, SettingsAnalyzer, Sensors, ...].
                    if (_Archive != null && _ArchiveAnalyzer != null && _Sensors != null && _Tutorial != null)
                    {
                        MenuItems.Remove(_Archive);
                        MenuItems.Remove(_ArchiveAnalyzer);
                        MenuItems.Remove(_SettingsAnalyzer);
                        MenuItems.Remove(_Sensors);
                        if ((int)m.Stage >= (int)e_SessionStage.Pinging && (int)m.Stage < (int)e_SessionStage.FatalBlockingError)
                        {
                            MenuItems.Insert(1, _Sensors);
                        }

                        // For an H2AnyKind session neither archive entry nor SettingsAnalyzer is
                        // inserted, so at most Sensors follows Home.
                        if (!H2AnyKind)
                        {
                            if ((int)m.Stage >= (int)e_SessionStage.Pinging && (int)m.Stage < (int)e_SessionStage.FatalBlockingError)
                            {

                                MenuItems.Insert(1, _SettingsAnalyzer);
                                MenuItems.Insert(1, _ArchiveAnalyzer);
                            }
                            MenuItems.Insert(1, _Archive);
                        }
                        // Tutorial is hidden for the two listed dealers. For any other dealer it
                        // is restored right after FindUs.
                        if (PrefProvider.Instance.DealerLastRemember == DEALER_ENUM.DRAVIRIA || PrefProvider.Instance.DealerLastRemember == DEALER_ENUM.EVTENIX)
                            MenuItems.Remove(_Tutorial);
                        else
                        {
                            // Tutorial is not among the entries removed above, so this check keeps
                            // it from being inserted twice.
                            if (!MenuItems.Contains(_Tutorial))
                            {
                                int index = MenuItems.IndexOf(_FindUs);
                                MenuItems.Insert(index + 1, _Tutorial);
                            }
                        }
                    }

                }, true);
            }

            catch (Exception ex)
            {
                LEFT_E("LEFT.SSChangedOverride", ex);
            }

        }

        /// <summary>
        /// CallerMemberName fills caller with the calling member's name, which for a command lambda
        /// is the property name. So HomeCommand logs "HomeCommand: LEFT.HomeCommand". LEFT_E joins
        /// with a dot instead of ": ".
        /// </summary>
        protected void LEFT_I(String message, [CallerMemberName] string caller = "LEFT_I") => Logger.I(caller + ": " + message);
        protected void LEFT_E(String message, Exception ex = null, [CallerMemberName] string caller = "LEFT_E") => Logger.E(caller + "." + message, ex);
    }

}
