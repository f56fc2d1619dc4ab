/*
 * Holds the app's fixed values and per-platform codes, along with dealer-specific links and icon
 * names, feature switches, and lists of translated choices for reports and data-logger modes. Many
 * members read the last remembered dealer, analyzer family and J1 country from
 * PrefProvider.Instance, so their results can change between calls even when the arguments stay
 * the same. DataLoggerModesForApps builds the mode list that DataLoggerModeOperable searches.
 * ReconfigurationRequired combines that check with time-unit and memory-slot rules. The icon
 * helpers turn an analyzer family or a Bluetooth name into a base icon key, which may get a dealer
 * suffix, and GetCutModelIcon maps such keys to their cut variants.
 */
using EllaLio.Core;
using EllaLio.Core.Communication;
using EllaLio.Core.Data.Analyzer;
using EllaLio.Core.Data.Models;
using EllaLio.Core.Report;
using AASW15.Interfaces;
using AASW15.ViewModels;
using AASW15.ViewModels.J1;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;
using MITEVEX.Lang;
using MITEVEX.Lang.Core;
using MITEVEX.Utility.Core;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using static EllaLio.Core.Communication.CommandConstants;

namespace AASW15.Functions
{
    public static class Constants
    {
        // The regions of the desktop RootView that views are shown in (MvxRegion).
        public const string RegionContent = "PageContent";
        public const string RegionFullScreenContent = "FullScreenContent";

        /// <summary>
        /// The only memory position ReconfigurationRequired accepts; any other value, null
        /// included, makes it report that reconfiguration is needed.
        /// </summary>
        public static readonly ushort MEMORY_SLOT_BUFFER = 1;

        public static readonly string DB_FILE = "memoriesEnc.db3";
        public static readonly string SVN_NUMBER = "202504141201-74a5ba54";
        public static readonly int VERSION_DB_SCHEMA = 10;

        /// <summary>
        /// These two are plain static fields rather than readonly ones, so any code can reassign
        /// them at runtime, and every later reader sees the new value.
        /// </summary>
        public static string J1_MIN_FW_VER = "3.0";
        public static uint J1_SDK_VER = 0;

        /// <summary>
        /// Compares against the MAUI DevicePlatform values. UWP and WinUI both map to Windows, and
        /// any other platform throws instead of falling back to a default.
        /// </summary>
        public static AASW15.Interfaces.e_RuntimePlatform Get_RuntimePlatform_FromDevice(Microsoft.Maui.Devices.DevicePlatform device)
        {
            if (device == DevicePlatform.Android)
            {
                return e_RuntimePlatform.Android;
            }
            else if (device == DevicePlatform.iOS)
            {
                return e_RuntimePlatform.iOS;
            }
            else if (device == DevicePlatform.UWP || device == DevicePlatform.WinUI)
            {
                return e_RuntimePlatform.Windows;
            }
            else
            {
                throw new NotImplementedException("Platform " + device.ToString() + " not implemented");
            }
        }

        /// <summary>
        /// Returns one fixed code per runtime platform; an enum value outside the three listed
        /// cases throws NotImplementedException.
        /// </summary>
        public static string PRODUCT_CODE(AASW15.Interfaces.e_RuntimePlatform platform)
        {
            switch (platform)
            {
                case e_RuntimePlatform.Android: return "AASW150000SE";
                case e_RuntimePlatform.iOS: return "AASW160000SE";
                case e_RuntimePlatform.Windows: return "AASW170000SE";
                default: throw new NotImplementedException("Platform " + platform.ToString() + " not implemented");
            }
        }

        /// <summary>
        /// Uses Windows as the platform when no IUtilInfo service is registered, so a missing
        /// service yields the Windows code rather than an exception.
        /// </summary>
        public static string PROTOCOL_NUMBER
        {
            get
            {
                e_RuntimePlatform ee = e_RuntimePlatform.Windows;
                IUtilInfo ui = DependencyService.Get<IUtilInfo>();
                if (ui != null)
                {
                    ee = ui.RuntimePlatform;
                }

                switch (ee)
                {
                    case e_RuntimePlatform.Android: return "037680";
                    case e_RuntimePlatform.iOS: return "037681";
                    case e_RuntimePlatform.Windows: return "037679";
                    default: throw new NotImplementedException("Platform " + ee.ToString() + " not implemented");
                }
            }
        }

        /// <summary>
        /// Compares against Type.Name, which is the simple class name without a namespace. The edit
        /// and list view models of one entity share a channel: for example, "SiteListViewModel" and
        /// "SiteEditViewModel" both give 102. Unknown names, and null, give 0.
        /// </summary>
        public static int MessengerChannel(string vm)
        {
            if (vm == typeof(CustomerEditViewModel).Name || vm == typeof(CustomerListViewModel).Name)
            {
                return 101;
            }
            else if (vm == typeof(SiteEditViewModel).Name || vm == typeof(SiteListViewModel).Name)
            {
                return 102;
            }
            else if (vm == typeof(AnalysisViewModel).Name)
            {
                return 103;
            }
            else if (vm == typeof(MainMasterViewModel).Name)
            {
                return 104;
            }
            else if (vm == typeof(MainDetailViewModel).Name)
            {
                return 105;
            }

            return 0;
        }

        public static string DialogImagesFilter
        {
            get
            {
                // Builds a file-dialog filter in "description|patterns" form: the description is
                // translation 3727, and the patterns are separated by semicolons.
                return LanguageManager.Instance[3727] + "|*.png;*.jpg;*.jpeg;*.bmp;*.gif";
            }
        }

        public static string EVAL_WINDOWS
        {
            get
            {
                // AUTOLOGIN(false) returns false, so the " [AL]" suffix is not added and the
                // property yields an empty string.
                string AL = AUTOLOGIN(false) ? " [AL]" : "";
                return AL ?? "";
            }
        }

        public static string BugReportRecipient
        {
            get
            {
                return "customer.care@vendor.example";
            }
        }

        /// <summary>
        /// Null and every dealer except SE_RU keep the default page; SE_RU gets its own.
        /// </summary>
        public static string URL_CONTACT(DEALER_ENUM? dealerNull)
        {
            string s = "https://www.vendor.example/it/contact";
            if (dealerNull != null)
            {
                switch (dealerNull)
                {
                    case DEALER_ENUM.SE_RU:
                        s = "http://www.vendor-ru.example/kontakty.html";
                        break;

                    default:
                        break;
                }
            }

            return s;
        }

        /// <summary>
        /// SE_BR and SE_FR deliberately fall into a case that keeps the default. SE_RU, the
        /// SE_EN/SE_AR pair and SE_SF each replace it, and a null dealer also keeps the default.
        /// </summary>
        public static string URL_ASSISTANCE(DEALER_ENUM? dealerNull)
        {
            string s = "";
            s = "https://www.vendor.example/it/rete-vendita-e-cat";
            if (dealerNull != null)
            {
                switch (dealerNull)
                {
                    case DEALER_ENUM.SE_BR:
                    case DEALER_ENUM.SE_FR:
                        break;

                    case DEALER_ENUM.SE_RU:
                        s = "http://www.vendor-ru.example/kontakty.html";
                        break;

                    case DEALER_ENUM.SE_EN:
                    case DEALER_ENUM.SE_AR:
                        s = "https://www.vendor.example/en_us/contact-us/";
                        break;

                    case DEALER_ENUM.SE_SF:
                        s = "http://www.partner-cn.example/";
                        break;

                    default:
                        break;
                }
            }

            return s;
        }

        /// <summary>
        /// Follows the same dealer pattern as URL_ASSISTANCE, but SE_RU and SE_EN/SE_AR point to
        /// documentation and service pages instead of contact pages. SE_SF gets the same site in
        /// both methods.
        /// </summary>
        public static string URL_TUTORIAL(DEALER_ENUM? dealerNull)
        {
            string s = "";
            s = "https://www.youtube.com/channel/VENDOR_CHANNEL_ID";
            if (dealerNull != null)
            {
                switch (dealerNull)
                {
                    case DEALER_ENUM.SE_BR:
                    case DEALER_ENUM.SE_FR:
                        break;

                    case DEALER_ENUM.SE_RU:
                        s = "http://www.vendor-ru.example/dokumentatsiya.html";
                        break;

                    case DEALER_ENUM.SE_EN:
                    case DEALER_ENUM.SE_AR:
                        s = "https://www.vendor.example/en_us/analyzers-service/";
                        break;

                    case DEALER_ENUM.SE_SF:
                        s = "http://www.partner-cn.example/";
                        break;

                    default:
                        break;
                }
            }

            return s;
        }

        /// <summary>
        /// A null argument does not match any enum case and goes to the default branch. So only
        /// SE_AR and SE_EN get the fixed "www" icon, and everything else is resolved by
        /// CustomizationUtility.
        /// </summary>
        public static string TUTORIAL_ICON(DEALER_ENUM? dynamicForAmericas = null)
        {
            switch (dynamicForAmericas)
            {
                case DEALER_ENUM.SE_AR: return "www";
                case DEALER_ENUM.SE_EN: return "www";
                default: return CustomizationUtility.GetTutorialIcon(false);
            }
        }

        /// <summary>
        /// Mirrors TUTORIAL_ICON: SE_AR and SE_EN share translation 3265, while null and all other
        /// dealers use the customized translation.
        /// </summary>
        public static string TUTORIAL_TEXT(DEALER_ENUM? dynamicForAmericas = null)
        {
            switch (dynamicForAmericas)
            {
                case DEALER_ENUM.SE_AR: return LanguageManager.Instance[3265];
                case DEALER_ENUM.SE_EN: return LanguageManager.Instance[3265];
                default: return CustomizationUtility.GetTutorialTranslation(false);
            }
        }

        /// <summary>
        /// Returns a bare host name with no scheme. SE_IT and EK share one host, SE_RU has its own,
        /// and the rest keep the default.
        /// </summary>
        public static string URL_FOOTER(DEALER_ENUM? dealerNull)
        {
            string s = "vendor.example";
            if (dealerNull != null)
            {
                switch (dealerNull)
                {
                    case DEALER_ENUM.SE_IT:
                    case DEALER_ENUM.EK:
                        s = "partner-us.example";
                        break;

                    case DEALER_ENUM.SE_RU:
                        s = "vendor-ru.example";
                        break;

                    default:
                        break;
                }
            }

            return s;
        }

        // switch custom EJ config
        public static bool CustomEJ
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// On Windows this gives an absolute file path built from the current working directory
        /// with a backslash separator, so the result depends on the working directory at call time.
        /// Other platforms get a bare resource name with no extension.
        /// </summary>
        public static string Logo(e_RuntimePlatform platform)
        {
            if (platform == e_RuntimePlatform.Windows)
            {
                return Path.Combine(Directory.GetCurrentDirectory(), "Images\\logo.png");
            }
            else
            {
                return "galrelia_logo";
            }
        }

        public static bool BugReportEnabled
        {
            get
            {
                return true;
            }
        }

        public static string BannerPdf
        {
            get
            {
                // The value is a manifest resource name in dotted "namespace.folder.file" form,
                // not a file path.
                return "AASW15_VM.Assets.banner_SE.png";
            }
        }

        // CODE QR / BARCODE
        public static bool QrMode
        {
            get
            {
                return false;
            }
        }

        // CODE QR / BARCODE
        public static bool QrAndDataloggerMode
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Fallback icon key returned by the IdentifyModelIcon methods when their validOnly
        /// argument is false.
        /// </summary>
        public static string Kx
        {
            get
            {
                return "kx";
            }
        }

        public static string KxSquare
        {
            get
            {
                return "kxsquare";
            }
        }

        /// <summary>
        /// Returns the base key for a null dealer, III or SE_AR, and otherwise appends "_ne":
        /// K0(SE_IT) gives "k0_ne". K1 to K4, K6 and H2 use the same rule. GetCutModelIcon passes
        /// null to get the base keys and matches them with Contains, so the suffixed keys still
        /// match.
        /// </summary>
        public static string K0(DEALER_ENUM? dealer)
        {
            if (dealer == null || dealer == DEALER_ENUM.III ||
    dealer == DEALER_ENUM.SE_AR)
            {
                return "k0";
            }
            else
            {
                return "k0_ne";
            }
        }

        public static string K1(DEALER_ENUM? dealer)
        {
            if (dealer == null || dealer == DEALER_ENUM.III ||
    dealer == DEALER_ENUM.SE_AR)
            {
                return "k1";
            }
            else
            {
                return "k1_ne";
            }
        }

        public static string K2(DEALER_ENUM? dealer)
        {
            if (dealer == null || dealer == DEALER_ENUM.III ||
    dealer == DEALER_ENUM.SE_AR)
            {
                return "k2";
            }
            else
            {
                return "k2_ne";
            }
        }

        public static string K6(DEALER_ENUM? dealer)
        {
            if (dealer == null || dealer == DEALER_ENUM.III ||
    dealer == DEALER_ENUM.SE_AR)
            {
                return "k6";
            }
            else
            {
                return "k6_ne";
            }
        }

        public static string K3(DEALER_ENUM? dealer)
        {
            if (dealer == null || dealer == DEALER_ENUM.III ||
    dealer == DEALER_ENUM.SE_AR)
            {
                return "k3";
            }
            else
            {
                return "k3_ne";
            }
        }

        public static string K4(DEALER_ENUM? dealer)
        {
            if (dealer == null || dealer == DEALER_ENUM.III ||
    dealer == DEALER_ENUM.SE_AR)
            {
                return "k4";
            }
            else
            {
                return "k4_ne";
            }
        }

        public static string H2(DEALER_ENUM? dealer)
        {
            if (dealer == null || dealer == DEALER_ENUM.III ||
    dealer == DEALER_ENUM.SE_AR)
            {
                return "h2";
            }
            else
            {
                return "h2_ne";
            }
        }

        /// <summary>
        /// Unlike the other icon helpers, this adds no dealer suffix; every dealer, null included,
        /// gets "j1".
        /// </summary>
        public static string J1(DEALER_ENUM? dealer)
        {
            if (dealer != null &&
    dealer != DEALER_ENUM.SE_EN)
            {
                return "j1";
            }
            else
            {
                return "j1";
            }
        }

        /// <summary>
        /// The result simply equals the argument: true only when windows7TLSbug is true.
        /// </summary>
        internal static bool AUTOLOGIN(bool windows7TLSbug)
        {
            if (windows7TLSbug)
            {
                return true;
            }
            return false;
        }

        internal static string AUTOLOGIN_IOT_USR()
        {
            return null;
        }

        internal static string AUTOLOGIN_IOT_USR2()
        {
            return null;
        }


        public static bool SKIP_PRESENTATION()
        {
            return false;
        }

        /// <summary>
        /// SE_AR and SE_EN get a comma; every other dealer, and null, get a semicolon.
        /// </summary>
        internal static string CSV_SEPARATOR_DEFAULT(DEALER_ENUM? dealerNull)
        {
            string csvSep = "";
            if (dealerNull == DEALER_ENUM.SE_AR || dealerNull == DEALER_ENUM.SE_EN)
            {
                csvSep = ",";
            }
            else
            {
                csvSep = ";";
            }

            return csvSep;
        }

        public static bool CSV_ADD_NOTES()
        {
            return false;
        }

        internal static bool PUMP_ALWAYS_ON()
        {
            return false;
        }

        /// <summary>
        /// Process-wide counter starting at 0. It can be read publicly but set only from inside
        /// this assembly.
        /// </summary>
        public static int ID_GENERATOR { get; internal set; } = 0;

        /// <summary>
        /// Chooses an embedded .docx template by combustion phase and remembered dealer, then
        /// copies it byte for byte to destinationFullPath.
        /// </summary>
        public static void AdeTemplateGenerate(COMB_PHASE_ENUM phase, string destinationFullPath)
        {
            DEALER_ENUM? DealerLast = PrefProvider.Instance.DealerLast;
            // The suffix starts as "_SE" and becomes "_EJ" for SE_IT, EK, SE_BR and SE_FR. The
            // CYNOTRO_PX check runs afterwards and sets "_KN". For example, FIOUL with SE_FR gives
            // "AASW15.Assets.Attestation_FIOUL_EJ.docx".
            string oferddealerEK = "_SE";
            if (DealerLast == DEALER_ENUM.SE_IT || DealerLast == DEALER_ENUM.EK || DealerLast == DEALER_ENUM.SE_BR || DealerLast == DEALER_ENUM.SE_FR)
            {
                oferddealerEK = "_EJ";
            }
            if (DealerLast == DEALER_ENUM.CYNOTRO_PX) oferddealerEK = "_KN";

            string logoFileName = "AASW15.Assets.";
            switch (phase)
            {
                case COMB_PHASE_ENUM.GAZ:
                    logoFileName += "Attestation_GAZ" + oferddealerEK + ".docx";
                    break;

                case COMB_PHASE_ENUM.FIOUL:
                    logoFileName += "Attestation_FIOUL" + oferddealerEK + ".docx";
                    break;

                case COMB_PHASE_ENUM.BOIS:
                    logoFileName += "Attestation_BOIS" + oferddealerEK + ".docx";
                    break;

                // An unknown phase throws here, before any destination file is opened.
                default:
                    throw new Exception("Invalid phase " + phase.ToString());
            }

            // copy template to destination
            var assembly = typeof(AASW15.Report.IShareService).GetTypeInfo().Assembly;
            // The resource is looked up in the assembly that defines IShareService, so the name
            // must match a resource embedded there.
            using (Stream templateStream = assembly.GetManifestResourceStream(logoFileName))
            {
                // FileMode.Create truncates an existing file at that path or creates a new one.
                using (FileStream fileStream = new FileStream(destinationFullPath, FileMode.Create))
                {
                    Logger.I("Writing " + logoFileName + " to " + destinationFullPath, "Constants.AdeGen");
                    int c = -1;
                    // ReadByte returns -1 only at the end of the stream, so the loop copies every
                    // byte until then.
                    while ((c = templateStream.ReadByte()) >= 0)
                    {
                        fileStream.WriteByte((byte)c);
                    }
                }
            }
            // Logged after both using blocks have disposed their streams, so the destination file
            // is already closed when this message appears.
            Logger.I("Wrote " + logoFileName + " to " + destinationFullPath, "Constants.AdeGen");
        }

        /// <summary>
        /// For K0, K2, K6 and K1, this depends only on the dealer being III; for J1, only on the J1
        /// country being Italy; every other family is false. It reads the remembered family, not
        /// any argument.
        /// </summary>
        public static bool UNI10389_1_Enabled
        {
            get
            {
                e_AnalyzerType family = PrefProvider.Instance.FamilyLastRemember;
                switch (family)
                {
                    case e_AnalyzerType.K0:
                    case e_AnalyzerType.K2:
                    case e_AnalyzerType.K6:
                    case e_AnalyzerType.K1:
                        return PrefProvider.Instance.DealerLast == DEALER_ENUM.III;
                    case e_AnalyzerType.J1:
                        return PrefProvider.Instance.J1CountryLastRemember == sw.j1grpc.J1Country.Italy;
                    default:
                        break;
                }

                return false;
            }
        }

        /// <summary>
        /// True only for J1 with Italy, so whenever this is true, UNI10389_1_Enabled is true as
        /// well.
        /// </summary>
        public static bool UNI10389_2_Enabled
        {
            get
            {
                e_AnalyzerType family = PrefProvider.Instance.FamilyLastRemember;
                return ((family == e_AnalyzerType.J1) &&
                    (PrefProvider.Instance.J1CountryLastRemember == sw.j1grpc.J1Country.Italy));
            }
        }

        /// <summary>
        /// For K0, K2, K6 and K1, the five accepted dealers are the same ones that get the "_EJ" or
        /// "_KN" template suffix in AdeTemplateGenerate. For J1, only France enables it.
        /// </summary>
        public static bool AdeEnabled
        {
            get
            {
                e_AnalyzerType family = PrefProvider.Instance.FamilyLastRemember;
                switch (family)
                {
                    case e_AnalyzerType.K0:
                    case e_AnalyzerType.K2:
                    case e_AnalyzerType.K6:
                    case e_AnalyzerType.K1:
                        return (PrefProvider.Instance.DealerLast == DEALER_ENUM.CYNOTRO_PX
                        || PrefProvider.Instance.DealerLast == DEALER_ENUM.SE_IT
                        || PrefProvider.Instance.DealerLast == DEALER_ENUM.EK
                        || PrefProvider.Instance.DealerLast == DEALER_ENUM.SE_BR
                        || PrefProvider.Instance.DealerLast == DEALER_ENUM.SE_FR);
                    case e_AnalyzerType.J1:
                        return PrefProvider.Instance.J1CountryLastRemember == sw.j1grpc.J1Country.France;
                    default:
                        break;
                }

                return false;
            }
        }

        /// <summary>
        /// Builds a new list on every call in a fixed order. The labels are read from
        /// LanguageManager at call time, so a language change shows on the next call.
        /// </summary>
        public static List<EnumTrans<e_PrintTicket>> LivePrintModes() => new List<EnumTrans<e_PrintTicket>>()
        {
            new EnumTrans<e_PrintTicket>()
            {
                Enum = e_PrintTicket.RECEIPT_DISABLE,
                Trans = LanguageManager.Instance[1666]
            },
            new EnumTrans<e_PrintTicket>()
            {
                Enum = e_PrintTicket.RECEIPT_ON_EACH_LINE,
                Trans = LanguageManager.Instance[1667]
            },
            new EnumTrans<e_PrintTicket>()
            {
                Enum = e_PrintTicket.RECEIPT_ONCE,
                Trans = LanguageManager.Instance[1668]
            },
            new EnumTrans<e_PrintTicket>()
            {
                Enum = e_PrintTicket.RECEIPT_DYNAMIC,
                Trans = LanguageManager.Instance[1669],
            },
        };

        /// <summary>
        /// PDF, XML and CSV are always present in that order, and AdE is appended last only while
        /// AdeEnabled is true for the remembered family and dealer.
        /// </summary>
        public static List<EnumTrans<AnalyzerReportType>> ReportTypes(DEALER_ENUM? dealerNull)
        {
            List<EnumTrans<AnalyzerReportType>> ret = new List<EnumTrans<AnalyzerReportType>>();
            ret.Add(new EnumTrans<AnalyzerReportType>()
            {
                Enum = AnalyzerReportType.PDF,
                Trans = "PDF"
            });
            ret.Add(new EnumTrans<AnalyzerReportType>()
            {
                Enum = AnalyzerReportType.XML,
                Trans = "XML"
            });
            ret.Add(new EnumTrans<AnalyzerReportType>()
            {
                Enum = AnalyzerReportType.CSV,
                Trans = "CSV"
            });
            if (AdeEnabled) ret.Add(new EnumTrans<AnalyzerReportType>()
            {
                Enum = AnalyzerReportType.ADE,
                Trans = "AdE"
            });

            return ret;
        }

        /// <summary>
        /// Returns the two CSV layouts in fixed order, with labels translated at call time.
        /// </summary>
        public static List<EnumTrans<CSV_REPORT_TYPE_FORMAT>> ReportCSVFlows() => new List<EnumTrans<CSV_REPORT_TYPE_FORMAT>>()
        {
            new EnumTrans<CSV_REPORT_TYPE_FORMAT>()
            {
                Enum = CSV_REPORT_TYPE_FORMAT.MULTILINE1,
                Trans = LanguageManager.Instance[2011]
            },
            new EnumTrans<CSV_REPORT_TYPE_FORMAT>()
            {
                Enum = CSV_REPORT_TYPE_FORMAT.MULTILINE2,
                Trans = LanguageManager.Instance[2012]
            }
        };

        /// <summary>
        /// Returns the Operable flag of the first matching entry. Manual snapshot can appear twice
        /// for K2 on PC, and only the first entry counts.
        /// </summary>
        public static bool DataLoggerModeOperable(e_DataLoggerModesU? analysisMode, bool pcApp, e_AnalyzerType family)
        {
            // Rebuilds the list on each call and scans it in order. A null mode, or a mode that is
            // not in the list for this platform and family, gives false.
            List<EnumTransDL> dataLoggerModes = DataLoggerModesForApps(pcApp, family);
            foreach (var mode in dataLoggerModes)
            {
                if (mode.Enum == analysisMode)
                {
                    return mode.Operable;
                }
            }

            return false;
        }

        public static string TranslManualSnapshot
        {
            get
            {
                // Re-evaluates J1Americas on every read, so the wording follows the currently
                // remembered family and country.
                return LangConsts.ManualSnapshot(J1Americas);
            }
        }

        /// <summary>
        /// Manual snapshot always comes first. The UNI checks use the remembered family from
        /// preferences, while the K2 check uses the family argument. For example, J1 with Italy
        /// gives manual and UNI 10389 on mobile, but manual, datalogger, "UNI 10389 (UNI 10389-1)"
        /// and UNI 10389-2 on PC.
        /// </summary>
        public static List<EnumTransDL> DataLoggerModesForApps(bool pcApp, e_AnalyzerType family)
        {
            List<EnumTransDL> ret = new List<EnumTransDL>();
            ret.Add(new EnumTransDL(e_DataLoggerModesU.DATA_LOGGER_MANUAL, TranslManualSnapshot, false, true));

            // Datalogger mode is offered on PC always, but on mobile only when UNI 10389-1 is off,
            // so the two never appear together on mobile.
            if ((pcApp) || (!UNI10389_1_Enabled))
            {
                ret.Add(new EnumTransDL(e_DataLoggerModesU.DATA_LOGGER_DATALOGGER, LanguageManager.Instance.GetTranslation("3254"), false, true));
            }

            if (UNI10389_1_Enabled)
            {
                ret.Add(new EnumTransDL(e_DataLoggerModesU.DATA_LOGGER_UNI10389, LanguageManager.Instance.GetTranslation("3140") + (pcApp ? " (UNI 10389-1)" : ""), false, true));
            }

            // Everything in this block is added only for the PC app, so mobile lists hold at most
            // three entries.
            if (pcApp)
            {
                if (UNI10389_2_Enabled)
                {
                    ret.Add(new EnumTransDL(e_DataLoggerModesU.DATA_LOGGER_UNI10389_2, "UNI 10389-2", false, false));
                }

                if (family == e_AnalyzerType.K2)
                {
                    ret.Add(new EnumTransDL(e_DataLoggerModesU.DATA_LOGGER_PERIODIC, LanguageManager.Instance.GetTranslation("3255"), false, true));
                    // A second DATA_LOGGER_MANUAL entry with a different label and different
                    // flags. DataLoggerModeOperable stops at the first entry, so this one's flags
                    // do not affect that check.
                    ret.Add(new EnumTransDL(e_DataLoggerModesU.DATA_LOGGER_MANUAL, LanguageManager.Instance[3256], true, true));
                }

                if (AdeEnabled)
                {
                    ret.Add(new EnumTransDL(e_DataLoggerModesU.DATA_LOGGER_ATESTATION, "AdE", false, false));
                }
            }

            return ret;
        }

        /// <summary>
        /// Fixed two-entry list that does not depend on platform or preferences. Its manual entry
        /// uses the same label and flags as the second K2 manual entry on PC.
        /// </summary>
        public static List<EnumTransDL> DataLoggerModesForH2()
        {
            List<EnumTransDL> ret = new List<EnumTransDL>();
            ret.Add(new EnumTransDL(e_DataLoggerModesU.DATA_LOGGER_MANUAL, LanguageManager.Instance[3256], true, true));
            ret.Add(new EnumTransDL(e_DataLoggerModesU.DATA_LOGGER_PERIODIC, LanguageManager.Instance.GetTranslation("3255"), false, true));
            return ret;
        }

        /// <summary>
        /// The checks run in order, and the first one that decides returns. A whitelisted K1 dealer
        /// skips them all and returns false. Then a mode that is not operable, a non-seconds unit
        /// for non-manual modes off Windows, and a memory slot other than MEMORY_SLOT_BUFFER each
        /// return true.
        /// </summary>
        internal static bool ReconfigurationRequired(
            ushort? memoryPosition,
            e_AnalyzerType family,
            e_DataLoggerModesU? dataLoggerMode,
            UNIT_TIME_ENUM? timeUnit,
            ushort? dataLoggerSamples,
            e_RuntimePlatform utilInfoRuntimePlatform,
            DEALER_ENUM? dealer
            )
        {
            if (LibConstants.K1WhiteList(dealer, family == e_AnalyzerType.K1))
            {
                return false;
            }
            // The Windows platform stands in for the pcApp flag, so mobile platforms are checked
            // against the shorter mobile mode list.
            if (!DataLoggerModeOperable(dataLoggerMode, utilInfoRuntimePlatform == e_RuntimePlatform.Windows, family))
            {
                Logger.W(dataLoggerMode.ToString() + " not operable", "ReconfigurationRequired");
                return true;
            }
            // Off Windows, any mode except manual must use seconds. A null time unit also fails:
            // for example, Android with datalogger mode in minutes returns true.
            if ((utilInfoRuntimePlatform != e_RuntimePlatform.Windows) && (dataLoggerMode != e_DataLoggerModesU.DATA_LOGGER_MANUAL))
            {
                if (timeUnit != UNIT_TIME_ENUM.UNIT_TIME_s)
                {
                    Logger.W(dataLoggerMode.ToString() + " only seconds [" + timeUnit.ToString() + "]", "ReconfigurationRequired");
                    return true;
                }
            }
            // A null position is not equal to 1, so it also reports that reconfiguration is
            // needed.
            if (memoryPosition != MEMORY_SLOT_BUFFER)
            {
                Logger.W("Memory position not supported: " + memoryPosition.ToString(), "ReconfigurationRequired");
                return true;
            }
            return false;
        }

        /// <summary>
        /// This range check relies on the numeric order of the J1Country values. Every country
        /// declared between Canada and Colombia, both included, counts.
        /// </summary>
        public static bool J1Americas
        {
            get
            {
                return PrefProvider.Instance.FamilyLastRemember == e_AnalyzerType.J1
                    && PrefProvider.Instance.J1CountryLastRemember >= sw.j1grpc.J1Country.Canada
                    && PrefProvider.Instance.J1CountryLastRemember <= sw.j1grpc.J1Country.Colombia;
            }
        }

        /// <summary>
        /// beGreen swaps K0 to K3 and K6 to K4, and is ignored for the other families; h2 only
        /// swaps K2 to H2. An unknown family gives "kxinvalid" or Kx; validOnly defaults to false
        /// here but to true in IdentifyModelIconByBLEName.
        /// </summary>
        internal static string IdentifyModelIconAfterPairing(e_AnalyzerType family, bool beGreen, bool h2, bool validOnly = false)
        {
            switch (family)
            {
                case e_AnalyzerType.K0:
                    if (beGreen)
                        return K3(PrefProvider.Instance.DealerLast);
                    else
                        return K0(PrefProvider.Instance.DealerLast);
                case e_AnalyzerType.K2:
                    if (h2)
                        return H2(PrefProvider.Instance.DealerLast);
                    else
                        return K2(PrefProvider.Instance.DealerLast);
                case e_AnalyzerType.K6:
                    if (beGreen)
                        return K4(PrefProvider.Instance.DealerLast);
                    else
                        return K6(PrefProvider.Instance.DealerLast);
                case e_AnalyzerType.K1:
                    return K1(PrefProvider.Instance.DealerLast);
                case e_AnalyzerType.J1:
                    return J1(PrefProvider.Instance.DealerLast);
                default:
                    if (validOnly)
                    {
                        return "kxinvalid";
                    }
                    else
                    {
                        return Kx;
                    }
            }
        }

        /// <summary>
        /// Return icon name based on bluetooth name
        /// </summary>
        internal static string IdentifyModelIconByBLEName(string bleName, out string bleNameToShow, bool validOnly = true)
        {
            // Null, empty and one-character names all give a null icon and a null display name.
            if (!(bleName?.Length > 1))
            {
                bleNameToShow = null;
                return null;
            }

            string bleNameUpper = bleName.ToUpperInvariant();
            // A leading W is matched case-insensitively, because the check runs on the upper-cased
            // copy. It is stripped from both names, but the display name keeps its original
            // casing: for example, "wE500 KI" shows as "E500 KI".
            if (bleNameUpper.StartsWith("W"))
            {
                bleNameUpper = bleNameUpper.Substring(1);
                bleNameToShow = bleName.Substring(1);
            }
            else
            {
                bleNameToShow = bleName;
            }

            //NOTE hide CA-502
            if (bleNameUpper.StartsWith("CA-502"))
            {
                return null;
            }

            //NOTE hide FLUERANGE
            if (bleNameUpper.StartsWith("FLUE"))
            {
                return null;
            }

            // Cases are tried from top to bottom, and the first matching guard wins, so the more
            // specific prefixes must stay above the general ones. For example, "CHEMIST 5 BG" maps
            // to K3 before the plain "CHEMIST 5" case can map it to K0, and "E6000-NP" maps to K4
            // before "E6000" can map it to K6.
            switch (bleNameUpper)
            {
                case string s3 when (s3.StartsWith("CHEMIST 5") || s3.StartsWith("CHEMIST5")) && s3.Contains("BG"):
                case string s2 when s2.StartsWith("E4500-NP") || s2.StartsWith("E1500-NP") || s2.StartsWith("1500-NP") || s2.StartsWith("SI-CA 1") || s2.StartsWith("SI-CA1") || s2.StartsWith("SI-CA 2") || s2.StartsWith("SI-CA2"):
                    {
                        return K3(PrefProvider.Instance.DealerLast);
                    }
                case string s6 when (s6.StartsWith("CHEMIST 6") || s6.StartsWith("CHEMIST6")) && s6.Contains("BG"):
                case string s5 when s5.StartsWith("E6000-NP") || s5.StartsWith("SI-CA 3") || s5.StartsWith("SI-CA3"):
                    {
                        return K4(PrefProvider.Instance.DealerLast);
                    }
                case string s14 when s14.StartsWith("E500")
                    || s14.StartsWith("CHEMIST 1") || s14.StartsWith("CHEMIST1")
                    || s14.StartsWith("S500") || s14.StartsWith("CA-502")
                    || s14.StartsWith("FLUE"):
                    {
                        // Contains searches anywhere in the name. "E500" alone gives null, while
                        // "E500 KI" maps to K1.
                        if ((!bleNameUpper.Contains("KI")) && (!bleNameUpper.Contains("S500")) &&
                            (!bleNameUpper.Contains("CA-502")) && (!bleNameUpper.Contains("FLUE")))
                        {
                            return null;
                        }
                        return K1(PrefProvider.Instance.DealerLast);
                    }
                case string s15 when s15.StartsWith("1300-") || s15.StartsWith("1500") || s15.StartsWith("4500") || s15.StartsWith("E4500"):
                case string s16 when s16.StartsWith("ECIL 5") || s16.StartsWith("ECIL5"):
                case string s17 when s17.StartsWith("KANE 640") || s17.StartsWith("KANE640"):
                case string s4 when s4.StartsWith("CHEMIST 5") || s4.StartsWith("CHEMIST5"):
                    {
                        return K0(PrefProvider.Instance.DealerLast);
                    }
                case string s18 when s18.StartsWith("E9000") || s18.StartsWith("CHEMIST 9") || s18.StartsWith("CHEMIST9") || s18.StartsWith("S9000"):
                    {
                        return K2(PrefProvider.Instance.DealerLast);
                    }
                case string s19 when s19.StartsWith("MARS 6") || s19.StartsWith("MARS6") || s19.StartsWith("CHEMIST 6") || s19.StartsWith("CHEMIST6") || s19.StartsWith("ECIL 6") || s19.StartsWith("ECIL6") || s19.StartsWith("E6000"):
                    {
                        return K6(PrefProvider.Instance.DealerLast);
                    }
                case string s8 when s8.StartsWith("H2"):
                    {
                        return H2(PrefProvider.Instance.DealerLast);
                    }
                case string s11 when s11.StartsWith("NOVO"):
                    {
                        return J1(PrefProvider.Instance.DealerLast);
                    }
                // Names that begin with this numeric prefix are treated as J1, the same as names
                // starting with NOVO.
                case string s13 when s13.StartsWith("192.168.217"):
                    {
                        return J1(PrefProvider.Instance.DealerLast);
                    }
            }

            // Reached when no case matched. Because validOnly defaults to true here, unknown names
            // give "kxinvalid" unless the caller asks for Kx.
            if (validOnly)
            {
                return "kxinvalid";
            }
            else
            {
                return Kx;
            }
        }

        /// <summary>
        /// Matching uses Contains in this order, so suffixed keys also match: "k6_ne" gives
        /// "k0_cut". A K2 icon maps to "k2" rather than a cut name. Null, blank and unmatched keys
        /// such as "h2", "kxsquare" or "kxinvalid" all give "kx_cut".
        /// </summary>
        internal static string GetCutModelIcon(string analyzerIcon)
        {
            if (!string.IsNullOrWhiteSpace(analyzerIcon))
            {
                if (analyzerIcon.Contains(K0(null)) || analyzerIcon.Contains(K6(null)))
                {
                    return "k0_cut";
                }
                else if (analyzerIcon.Contains(K1(null)))
                {
                    return "k1_cut";
                }
                else if (analyzerIcon.Contains(K2(null)))
                {
                    return "k2";
                }
                else if (analyzerIcon.Contains(K3(null)) || analyzerIcon.Contains(K4(null)))
                {
                    return "k3_cut";
                }
                else if (analyzerIcon.Contains(J1(null)))
                {
                    return "j1_cut";
                }
            }

            return "kx_cut";
        }
    }
}
