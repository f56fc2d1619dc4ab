/*
 * Configures the application core when MvvmCross initializes it. It registers service and
 * repository types, loads the language and license managers, and installs AppStart as the start
 * object. Preferences, system info and the dialog service are resolved from the MAUI
 * DependencyService, where Setup.InitializeFirstChance placed them. The whole body sits in one
 * try, so an exception skips every later step, including RegisterCustomAppStart, and is only
 * logged.
 */
using AASW15.Functions;
using AASW15.Interfaces;
using AASW15.Services;
using Microsoft.Maui.Controls;
using MvvmCross.IoC;
using MvvmCross.ViewModels;
using MITEVEX.ACL;
using MITEVEX.Lang.Core;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace AASW17
{
    public class CoreApp : MvxApplication
    {
        public override void Initialize()
        {
            try
            {
                MITEVEX.Utility.Core.Logger.D("##3 CoreApp", nameof(Initialize));

                // Device info printing has its own empty catch, so a failure there never stops the
                // rest of initialization.
                try
                {
                    // BugsDebug ----------------------------------------------
                    IBugReporterService oBugs = DependencyService.Resolve<IBugReporterService>();
                    oBugs.PrintDeviceInfo();
                }
                catch
                {

                }


                ///Register Services (default already registered)
                this.CreatableTypes()
                    .EndingWith("Service")
                    .AsInterfaces()
                    .RegisterAsLazySingleton();

                ///Register Repositories  (default already registered)
                this.CreatableTypes()
                    .EndingWith("Repository")
                    .AsInterfaces()
                    .RegisterAsLazySingleton();


                // Linguaggi
                var oLingue = new List<Language>
                {
                    new Language( e_Languages.Italian),
                    new Language( e_Languages.English),
                    new Language( e_Languages.French),
                    new Language( e_Languages.German),
                    new Language( e_Languages.Russian),
                    new Language( e_Languages.Spanish),
                    new Language( e_Languages.Portoguese),

                };
                // The stored override language falls back to the current culture name, e.g. it-IT,
                // when no preference is saved.
                var sOverrideLanguage = DependencyService.Resolve<IPrefService>().Get<Prefs.APP_LANGUAGE_OVERRIDE>(CultureInfo.CurrentCulture.Name, false);
                LanguageManager.Instance.Init(sOverrideLanguage, oLingue, "");



                // Licenza
                string sKey = DependencyService.Resolve<IPrefService>().Get<Prefs.APP_LICENSE_KEY>("", true);

                IUtilInfo utilInfo = DependencyService.Resolve<IUtilInfo>();
                MITEVEX.ACL.ISystemInfo _VideoModel = DependencyService.Resolve<MITEVEX.ACL.ISystemInfo>();

                // The license manager is initialized only when a system info service could be
                // resolved; its product code depends on the runtime platform reported by
                // IUtilInfo.
                if (_VideoModel != null)
                {
                    LicenseLevelManager.Instance.Init(
                        _VideoModel,
                        sKey,
                        Constants.PRODUCT_CODE(utilInfo.RuntimePlatform)
                        );
                }

                DependencyService.Resolve<IUIDialog>().InitApiService();


                // Makes AppStart the object that chooses the first view model once initialization
                // finishes.
                this.RegisterCustomAppStart<AppStart>();

            }
            catch (Exception ex)
            {
                MITEVEX.Utility.Core.Logger.E(ex, nameof(CoreApp) + " initialize error");
            }
        }
    }
}
