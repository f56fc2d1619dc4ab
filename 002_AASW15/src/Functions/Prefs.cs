/*
 * Groups the preference keys as nested classes of Prefs. Most are empty, so only their type
 * identity tells them apart. A few carry the values or helpers that belong to their setting: enums
 * for init steps and the archive upload rule, a platform-dependent default banner path, and
 * conversions between chart settings and text. Prefs itself holds no state.
 */
using System;
using DocumentFormat.OpenXml.Wordprocessing;
using Newtonsoft.Json;
using AASW15;

namespace AASW15.Functions;

public sealed class Prefs
{
    public class APP_INIT_STEPS
    {
        public enum e_AppInit : byte
        {
            OverwriteMessage = 1,
            ShowQuickGuide = 2
        }

        /// <summary>
        /// Steps stored together as bit flags in one int: the presentation read, then the tutorial
        /// (step 2).
        /// </summary>
        public const int READ_PRESENTATION = 1;
        public const int TUTORIAL = 2;
    }

    public class APP_GUIDED_TOUR
    {
        /// <summary>
        /// This is a static field rather than a constant, so it can be reassigned at run time and
        /// its value is not compiled into callers.
        /// </summary>
        public static int Login = 1;
    }

    public class API_LAST_UPLOAD { }

    public class API_LOGIN_EMAIL { }
    public class API_LOGIN_PASSWORD { }
    public class API_LOGIN_TOKEN_ACC { }
    public class API_LOGIN_TOKEN_REF { }

    public class PAIRED_DEVICE_SCAN_NAME { }

    public class APP_REPORT_FORMAT { }

    public class APP_REPORT_BANNER_PATH
    {

        /// <summary>
        /// On Windows the default is an absolute path built from the process's current working
        /// directory at call time plus Constants.BannerPdf. Every other platform gets the bare
        /// constant. iutils is dereferenced, so it must not be null.
        /// </summary>
        public static String PlatformDefault(Interfaces.IUtilInfo iutils)
        {
            if (iutils.RuntimePlatform == Interfaces.e_RuntimePlatform.Windows)
                return System.IO.Path.Combine(System.IO.Directory.GetCurrentDirectory(), Constants.BannerPdf);

            return Constants.BannerPdf;
        }
    }


    public class APP_BACKUP_FULL_PATH { }

    public class APP_REPORT_CSV_SAMPLES_PER_FILE { }

    public class APP_REPORT_CSV_SEPARATOR { }

    public class APP_REPORT_CSV_TICKTIME { }

    public class APP_REPORT_CSV_STARTDATE { }

    public class APP_REPORT_CSV_STOPDATE { }

    public class APP_ANALYSIS_TEXTUAL { }

    public class APP_PC_SCAN_TYPE { }


    public class APP_CHART_SERIES
    {
        /// <summary>
        /// This is the counterpart of SeriesFromString, and both go through the same MITEVEX
        /// utility.
        /// </summary>
        public static string SeriesToString(System.Collections.ObjectModel.ObservableCollection<Models.Charts.ChartSeriesConfig> seriesConfigs)
        {
            return MITEVEX.Utility.Core.Utility.SerializeObject(seriesConfigs);
        }

        public static System.Collections.ObjectModel.ObservableCollection<Models.Charts.ChartSeriesConfig>? SeriesFromString(string serialized)
        {
            // A null result is returned as is. For a non-null list, every entry's ForeColorAuto is
            // cleared, so any stored value for it is discarded on load.
            var lst = MITEVEX.Utility.Core.Utility.DeserializeObject<System.Collections.ObjectModel.ObservableCollection<Models.Charts.ChartSeriesConfig>>(serialized);
            if (lst != null)
                foreach (var vm in lst)
                    vm.ForeColorAuto = null;

            return lst;
        }
    }


    public class APP_CHART_CONFIG
    {
        public static string ConfigToString(Models.Charts.ChartConfig config)
        {
            // Uses Newtonsoft's default settings, matching ConfigFromString.
            return JsonConvert.SerializeObject(config);
        }

        public static Models.Charts.ChartConfig? ConfigFromString(string serialized)
        {
            // Malformed JSON makes Newtonsoft throw rather than return null, while the JSON
            // literal null yields null.
            var config = JsonConvert.DeserializeObject<Models.Charts.ChartConfig>(serialized);
            return config;
        }
    }


    public class APP_CHART_TIME_FRAME_MINUTES { }

    public class APP_LAST_DEALER { }

    public class APP_LAST_DEALER_REMEMBER { }

    public class APP_LAST_J1COUNTRY_REMEMBER { }

    public class APP_LAST_FAMILY_REMEMBER { }

    public class APP_LANGUAGE_OVERRIDE { }

    public class APP_LICENSE_KEY { }

    public class APP_DATALOGGER_PC { }

    public class APP_H2_PERIODIC { }

    public class APP_H2_DATALOGGER_MODE { }

    public class APP_SURNAME_FIRST { }

    public class APP_REPORT_COMPANY_ENABLED { }

    public class APP_REPORT_COMPANY { }

    public class APP_REPORT_COMPANY_PHONE { }

    public class APP_REPORT_COMPANY_ADDRESS1 { }

    public class APP_REPORT_COMPANY_ADDRESS2 { }

    public class APP_REPORT_COMPANY_ADDRESS3 { }

    public class APP_REPORT_SPLIT_STRATEGY { }

    public class APP_REPORT_FILENAME_ADD_TIMESTAMP { }

    public class APP_REPORT_EXPORT_ANALYZER_DATA { }

    public class APP_REPORT_EXPORT_PLANT_DATA { }

    public class APP_REPORT_EXPORT_SAMPLES { }

    public class APP_REPORT_EXPORT_PLANT_MEASURES { }

    public class APP_REPORT_EXPORT_AVG_SAMPLE { }

    public class APP_REPORT_CSV_FLOW { }

    public class APP_REPORT_H2_SKIP_AZ { }

    public class APP_REPORT_USE_PRINT_LIST { }

    public class APP_LIVE_PRINT_MODE { }



    public class APP_BACKUP_FULL_ENABLED { }

    public class APP_BACKUP_FULL_PERIOD { }



    public class APP_ARCHIVE_UPLOAD_RULE
    {
        /// <summary>
        /// Values are implicit byte values: RegistryAndAnalysis is 0, RegistryOnly is 1 and
        /// AskToUser is 2. Reordering them changes any stored number.
        /// </summary>
        public enum e_ArchiveUploadRule : byte
        {
            RegistryAndAnalysis,
            RegistryOnly,
            AskToUser
        }
    }





    /// <summary>
    /// Every member is a nested type, so an instance has nothing to initialise.
    /// </summary>
    public Prefs()
    {

    }
}
