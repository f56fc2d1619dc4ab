/*
 * Builds per-product factory defaults for PM4 devices from a CSV export of a Google Sheets
 * spreadsheet. The public entry point, LoadSpreadsheetDefaults, checks its gating arguments and,
 * if the static cache is empty or older than one hour, reloads the whole sheet synchronously. The
 * reload has PowerShell fetch the CSV into a temp file, CsvHelper maps each row onto CSVRow by its
 * Italian header names, and the ConfigurationExtensions helpers turn the text cells into enums,
 * numbers and flags. Each row becomes a PM4FactoryDefaults keyed by product code, and every later
 * lookup reads that shared static dictionary.
 */
using System.Diagnostics;
using System.Globalization;
using System.Net;
using EllaLio.Core.PM;
using CsvHelper;
using CsvHelper.Configuration;
using CsvHelper.Configuration.Attributes;
using DataStructs;
using Newtonsoft.Json;
using MITEVEX.Utility.Core;
using MITEVEX.Utility.Extensions;

namespace EllaLio.Core.PM
{
    #region spreadsheet csv parsing

    /// <summary>
    /// One record of the CSV, bound by header text through CsvHelper's Name attribute, so the
    /// strings in the attributes must match the sheet's header row exactly. Every cell stays a
    /// string here and is parsed later by the extension methods.
    /// </summary>
    public class CSVRow
    {
        /// <summary>
        /// Product codes are the dictionary keys, so a duplicate code in the sheet is overwritten
        /// by the later row.
        /// </summary>
        [Name("Codice Prodotto")] public string ProductCode { get; set; }
        [Name("Unità di misura Temperatura")] public string TempUdm { get; set; }
        [Name("Lingua")] public string Lang { get; set; }
        [Name("Password di Default")] public string Password { get; set; }
        [Name("Formato data")] public string DateFormat { get; set; }
        [Name("Formato ora")] public string TimeFormat { get; set; }

        // Sensor 1
        [Name("S1 - GAS")] public string S1Gas { get; set; }
        /// <summary>
        /// For sensors 1 and 2 the unit column decides whether the alarm cells are converted to ppm
        /// during loading.
        /// </summary>
        [Name("S1 - Unità di misura")] public string S1Udm { get; set; }
        [Name("S1 - Alarm Low (% v/v)")] public string S1LowAlarm { get; set; }
        [Name("S1 - Alarm High (% v/v)")] public string S1HighAlarm { get; set; }

        // Sensor 2
        [Name("S2 - GAS COMBUSTIBILE")] public string S2Comb { get; set; }
        [Name("S2 - Unità di misura")] public string S2Udm { get; set; }
        [Name("S2 - Alarm Low (% LEL)")] public string S2LowAlarm { get; set; }
        [Name("S2 - Alarm High (% LEL)")] public string S2HighAlarm { get; set; }

        // Sensor 3
        [Name("S3 - GAS")] public string S3Gas { get; set; }
        [Name("S3 - Unità di misura")] public string S3Udm { get; set; }
        /// <summary>
        /// Sensors 3 to 5 carry STEL and TWA thresholds as well, and their values are stored as
        /// read, with no unit conversion.
        /// </summary>
        [Name("S3 - Low Alarm (ppm)")] public string S3LowAlarm { get; set; }
        [Name("S3 - High Alarm (ppm)")] public string S3HighAlarm { get; set; }
        [Name("S3 - STEL Alarm (ppm)")] public string S3STELAlarm { get; set; }
        [Name("S3 - TWA Alarm (ppm)")] public string S3TWAAlarm { get; set; }

        // Sensor 4
        [Name("S4 - GAS")] public string S4Gas { get; set; }
        [Name("S4 - Unità di misura")] public string S4Udm { get; set; }
        [Name("S4 - Low Alarm (ppm)")] public string S4LowAlarm { get; set; }
        [Name("S4 - High Alarm (ppm)")] public string S4HighAlarm { get; set; }
        [Name("S4 - STEL Alarm (ppm)")] public string S4STELAlarm { get; set; }
        [Name("S4 - TWA Alarm (ppm)")] public string S4TWAAlarm { get; set; }

        // Sensor 5
        [Name("S5 - GAS")] public string S5Gas { get; set; }
        [Name("S5 - Unità di misura")] public string S5Udm { get; set; }
        [Name("S5 - Low Alarm (ppm)")] public string S5LowAlarm { get; set; }
        [Name("S5 - High Alarm (ppm)")] public string S5HighAlarm { get; set; }
        [Name("S5 - STEL Alarm (ppm)")] public string S5STELAlarm { get; set; }
        [Name("S5 - TWA Alarm (ppm)")] public string S5TWAAlarm { get; set; }
    }

    #endregion

    /// <summary>
    /// Holds the static, process-wide spreadsheet cache and the code that downloads and parses it.
    /// Nothing in these members locks, so concurrent callers may each trigger a reload.
    /// </summary>
    public class ConfigurationPM4
    {
        // CSV file URL - directly accessible CSV export
        private static readonly string SpreadsheetUrl =
            "https://docs.google.com/spreadsheets/d/SPREADSHEET_ID/export?format=csv";

        /// <summary>
        /// Cache age is measured with DateTime.Now against _lastCacheRefresh, so entries are reused
        /// for up to one hour after a successful load.
        /// </summary>
        private static readonly TimeSpan CacheTimeout = TimeSpan.FromHours(1);

        /// <summary>
        /// Null until the first load starts, then replaced with a new dictionary on each reload;
        /// maps product code to its parsed defaults.
        /// </summary>
        private static Dictionary<string, PM4FactoryDefaults> _spreadsheetCache;
        /// <summary>
        /// Path of the last successfully parsed CSV, used only in the cache-hit log message.
        /// </summary>
        private static string _tempPath;
        /// <summary>
        /// Set only after every row has been parsed, so a failed first load leaves it at
        /// DateTime.MinValue and the next call reloads.
        /// </summary>
        private static DateTime _lastCacheRefresh;


        #region csv downloader

        /// <summary>
        /// Download CSV using PowerShell
        /// </summary>
        private static async Task<string> DownloadSpreadsheetWithPowerShell()
        {
            try
            {
                // A fixed file name in the temp folder, so each download overwrites the previous
                // one.
                var tempFile = Path.Combine(Path.GetTempPath(), "pm4cfgs.csv");

                // Single quotes are doubled because PowerShell treats '' as a literal quote inside
                // a single-quoted string, keeping the URL and path intact.
                var psCommand =
                    $"Invoke-WebRequest -Uri '{SpreadsheetUrl.Replace("'", "''")}' -OutFile '{tempFile.Replace("'", "''")}' -v";

                // Output is redirected but never read; only the exit code and the file's presence
                // decide success.
                var processStartInfo = new ProcessStartInfo
                {
                    FileName = "powershell.exe",
                    Arguments = $"-Command \"{psCommand}\"",
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true,
                    CreateNoWindow = true
                };

                // Removing the old file first means File.Exists after the run proves that this run
                // wrote it.
                if (File.Exists(tempFile))
                {
                    File.Delete(tempFile);
                }

                int attempts = 10;
                bool downloaded = false;
                do
                {
                    try
                    {
                        using var process = Process.Start(processStartInfo);
                        // WaitForExit returns after 10 seconds even if PowerShell is still
                        // running; the process is then killed so it cannot keep writing the file.
                        if (process.WaitForExit(10000)) // 10 sec timeout
                        {
                            Logger.D($"PowerShell output: {process.ExitCode}");
                            // Both conditions are required, since a zero exit code alone does not
                            // show that the file was written.
                            downloaded = process.ExitCode == 0 && File.Exists(tempFile);
                        }
                        else
                        {
                            // Kill(true) ends the whole process tree, and the second WaitForExit
                            // makes sure it has ended before the file is deleted.
                            process.Kill(true);
                            process.WaitForExit();
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.E(ex, "csv downloader");
                    }

                    if (!downloaded)
                    {
                        // File.Delete does not throw when the file is missing, so this is harmless
                        // after a run that wrote nothing.
                        File.Delete(tempFile);
                    }

                    // The counter is tested before it is decremented, so with 10 the process runs
                    // up to 11 times before giving up. A run counts only if PowerShell exits with
                    // code 0 and the file exists; otherwise any partial file is deleted.
                    if (attempts-- <= 0)
                    {
                        throw new Exception("Failed to download spreadsheet after multiple attempts.");
                    }
                } while (!downloaded);

                Logger.D($"Spreadsheet downloaded successfully into {tempFile}");
                return tempFile;
            }
            catch (Exception ex)
            {
                Logger.E($"Error downloading spreadsheet with PowerShell: {ex.Message}");
                // Rethrowing with a bare throw keeps the original stack trace for
                // LoadSpreadsheetDataAsync and the caller.
                throw;
            }
        }

        #endregion


        /// <summary>
        /// Main method to load spreadsheet defaults for a product code 
        /// </summary>
        public static PM4FactoryDefaults LoadSpreadsheetDefaults(
            bool zzz992,
            string productCode,
            e_SoftwareMissingFeatures featuresMissing)
        {
            try
            {
                // When zzz992 is false, null is returned before the cache is touched or any
                // download happens.
                if (!zzz992)
                {
                    return null;
                }

                // A set CustomDefaults bit in the missing-features flags also means no defaults,
                // whatever other bits are set.
                if ((featuresMissing & e_SoftwareMissingFeatures.CustomDefaults) != 0)
                {
                    return null;
                }


                // Load spreadsheet data if not cached or cache expired
                if (_spreadsheetCache == null || (DateTime.Now - _lastCacheRefresh) > CacheTimeout)
                {
                    // Blocks the caller until the download and parsing finish;
                    // GetAwaiter().GetResult() rethrows the original exception rather than an
                    // AggregateException.
                    LoadSpreadsheetDataAsync().GetAwaiter().GetResult();
                }
                else
                {
                    // Only cache hits are logged here, and LoadSpreadsheetDefaults returns null
                    // for a product code absent from the sheet.
                    Logger.D(
                        $"Looking for product code '{productCode}' in spreadsheet defaults cache loaded on {_lastCacheRefresh} from {_tempPath}.");
                }

                // Return configuration if product code exists
                return _spreadsheetCache?.TryGetValue(productCode, out var defaults) == true ? defaults : null;
            }
            catch (Exception ex)
            {
                Logger.E($"Error loading spreadsheet defaults for product code '{productCode}'", ex);
                // Any failure, including a null productCode rejected by TryGetValue, reaches the
                // caller as a new Exception with an Italian message and the original as its inner
                // exception.
                throw new Exception($"Impossibile caricare il database protocollo 046021.\r\nContattare CALVERIX\r\nErrore: {ex.Message}", ex);
            }
        }

        /// <summary>
        /// Load and parse the Google Sheets data
        /// </summary>
        private static async Task LoadSpreadsheetDataAsync()
        {
            try
            {
                var path = await DownloadSpreadsheetWithPowerShell();

                using var stream = File.OpenRead(path);
                using var reader = new StreamReader(stream);
                // Cells are read with the invariant culture, so decimal commas are handled later
                // by FromItalianString rather than by CsvHelper.
                var config = new CsvConfiguration(CultureInfo.InvariantCulture)
                {
                    Delimiter = ",",
                    HasHeaderRecord = true
                };

                using var csv = new CsvReader(reader, config);
                // ToList reads the whole file while the stream is open, before the using blocks
                // dispose it.
                var rows = csv.GetRecords<CSVRow>().ToList();

                // The fresh dictionary is assigned before the rows are parsed, so if a row throws,
                // the cache keeps only the rows parsed before it.
                _spreadsheetCache = new Dictionary<string, PM4FactoryDefaults>();

                foreach (var row in rows)
                {
                    // Starts from the hard-coded fuel, and keeps it when the S2 cell is missing or
                    // names no known e_COMB member, because the parse exception is swallowed.
                    var combustible = PM4FactoryDefaults.HardCodedComb;
                    try {
                        combustible =
                            row.S2Comb.ToCombustibleType(); // Attempt to parse combustible type for LEL conversion
                    }
                    catch {
                        // ignored
                    }

                    // TempUnitF is true only for the exact text °F; every other general field
                    // falls back to a default when its text is not recognised.
                    PM4FactoryDefaults cfg = new PM4FactoryDefaults
                    {
                        TempUnitF = row.TempUdm.ToFahrenheit(),
                        Lang = row.Lang.ToLanguage(),
                        DateFormat = row.DateFormat.ToDateFormat(),
                        TimeFormat = row.TimeFormat.ToTimeFormat(),
                        Password = row.Password.ToPassword(),
                    };

                    // Sensor 1 (index 0)
                    if (row.S1Gas.IsValidGas())
                    {
                        // The unit is stored unchanged in Udm, while low and high are always kept
                        // in ppm.
                        var unit = row.S1Udm.ToMeasureUnit();
                        double low = row.S1LowAlarm.FromItalianString();
                        double high = row.S1HighAlarm.FromItalianString();
                        // convert to ppm
                        if (unit != e_MEASURE_UNIT.UNIT_ppm)
                        {
                            // Both sensor 1 and sensor 2 convert with the LEL of the fuel parsed
                            // from the S2 column. First throws if Configuration.SenseLELs has no
                            // entry for that fuel, which aborts the whole load.
                            low = MeasureToUIExtension.MUToPpm(low, unit,
                                Configuration.SenseLELs.First(f => f.Fuel == combustible).LEL,
                                e_MEASURE_TYPE.TYPE_GAS_MIN);
                            high = MeasureToUIExtension.MUToPpm(high, unit,
                                Configuration.SenseLELs.First(f => f.Fuel == combustible).LEL,
                                e_MEASURE_TYPE.TYPE_GAS_MIN);
                        }

                        cfg.AddSensorData(0, new SensorDefaultData
                        {
                            LowAlarmPpm = (float)low,
                            HighAlarmPpm = (float)high,
                            Udm = unit
                        });
                    }

                    // Sensor 2 (index 1)
                    if (row.S2Comb.IsValidGas())
                    {
                        var unit = row.S2Udm.ToMeasureUnit();
                        double low = row.S2LowAlarm.FromItalianString();
                        double high = row.S2HighAlarm.FromItalianString();
                        // convert to ppm
                        if (unit != e_MEASURE_UNIT.UNIT_ppm)
                        {
                            low = MeasureToUIExtension.MUToPpm(low, unit,
                            Configuration.SenseLELs.First(f => f.Fuel == combustible).LEL,
                            e_MEASURE_TYPE.TYPE_GAS_MIN);
                            high = MeasureToUIExtension.MUToPpm(high, unit,
                            Configuration.SenseLELs.First(f => f.Fuel == combustible).LEL,
                            e_MEASURE_TYPE.TYPE_GAS_MIN);
                        }

                        // Sensor 2 alone records the fuel, so the device knows which LEL the ppm
                        // values were derived from.
                        cfg.AddSensorData(1, new SensorDefaultData
                        {
                            Comb = combustible,
                            LowAlarmPpm = (float)low,
                            HighAlarmPpm = (float)high,
                            Udm = unit
                        });
                    }

                    // Sensor 3 (index 2)
                    if (row.S3Gas.IsValidGas())
                    {
                        // Empty or non-numeric alarm cells become NaN through FromItalianString.
                        cfg.AddSensorData(2, new SensorDefaultData
                        {
                            LowAlarmPpm = row.S3LowAlarm.FromItalianString(),
                            HighAlarmPpm = row.S3HighAlarm.FromItalianString(),
                            STELAlarmPpm = row.S3STELAlarm.FromItalianString(),
                            TWAAlarmPpm = row.S3TWAAlarm.FromItalianString(),
                            Udm = row.S3Udm.ToMeasureUnit()
                        });
                    }

                    // Sensor 4 (index 3)
                    if (row.S4Gas.IsValidGas())
                    {
                        cfg.AddSensorData(3, new SensorDefaultData
                        {
                            LowAlarmPpm = row.S4LowAlarm.FromItalianString(),
                            HighAlarmPpm = row.S4HighAlarm.FromItalianString(),
                            STELAlarmPpm = row.S4STELAlarm.FromItalianString(),
                            TWAAlarmPpm = row.S4TWAAlarm.FromItalianString(),
                            Udm = row.S4Udm.ToMeasureUnit()
                        });
                    }

                    // Sensor 5 (index 4)
                    if (row.S5Gas.IsValidGas())
                    {
                        cfg.AddSensorData(4, new SensorDefaultData
                        {
                            LowAlarmPpm = row.S5LowAlarm.FromItalianString(),
                            HighAlarmPpm = row.S5HighAlarm.FromItalianString(),
                            STELAlarmPpm = row.S5STELAlarm.FromItalianString(),
                            TWAAlarmPpm = row.S5TWAAlarm.FromItalianString(),
                            Udm = row.S5Udm.ToMeasureUnit()
                        });
                    }

                    // Row order matters: when product codes repeat, the last row wins.
                    _spreadsheetCache[row.ProductCode] = cfg;
                }

                // The refresh time and path are recorded only after every row has been parsed, so
                // the one-hour window starts from a complete load.
                _lastCacheRefresh = DateTime.Now;
                _tempPath = path;
            }
            catch (Exception ex)
            {
                Logger.E($"Error loading spreadsheet data: {ex.Message}");
                throw;
            }
        }
    }


    /// <summary>
    /// Extension methods for parsing CSV field values
    /// </summary>
    public static class ConfigurationExtensions
    {
        public static bool ToFahrenheit(this string csvField)
        {
            return csvField == "°F";
        }

        /// <summary>
        /// Matches Italian language names exactly and case-sensitively; anything else, blanks
        /// included, gives English.
        /// </summary>
        public static e_LANGUAGE ToLanguage(this string csvField)
        {
            return csvField switch
            {
                "Italiano" => e_LANGUAGE.LANGUAGE_ITALIAN,
                "Tedesco" => e_LANGUAGE.LANGUAGE_GERMAN,
                "Spagnolo" => e_LANGUAGE.LANGUAGE_SPANISH,
                "Francese" => e_LANGUAGE.LANGUAGE_FRENCH,
                "Portoghese" => e_LANGUAGE.LANGUAGE_PORTUGUESE,
                "Russo" => e_LANGUAGE.LANGUAGE_RUSSIAN,
                _ => e_LANGUAGE.LANGUAGE_ENGLISH
            };
        }

        /// <summary>
        /// Only the exact text EU (gg/mm/aa) selects the EU format; all other values give the US
        /// format.
        /// </summary>
        public static MITEVEX.Lang.e_DateFormat ToDateFormat(this string csvField)
        {
            return csvField == "EU (gg/mm/aa)" ? MITEVEX.Lang.e_DateFormat.DateFormat_EU : MITEVEX.Lang.e_DateFormat.DateFormat_US;
        }

        /// <summary>
        /// Only the exact text 24 h selects 24-hour time; all other values give 12-hour time.
        /// </summary>
        public static MITEVEX.Lang.e_TimeFormat ToTimeFormat(this string csvField)
        {
            return csvField == "24 h" ? MITEVEX.Lang.e_TimeFormat.TimeFormat_24 : MITEVEX.Lang.e_TimeFormat.TimeFormat_12;
        }

        /// <summary>
        /// A value that ushort.TryParse rejects gives the hard-coded password, for example "1234"
        /// gives 1234 while "70000" (above 65535) or "" gives the hard-coded value.
        /// </summary>
        public static ushort ToPassword(this string csvField)
        {
            if (ushort.TryParse(csvField, out var password))
                return password;

            return PM4FactoryDefaults.HardCodedPassword;
        }

        /// <summary>
        /// Any unrecognised unit text, blank included, counts as ppm, and for sensors 1 and 2 this
        /// skips the LEL conversion.
        /// </summary>
        public static e_MEASURE_UNIT ToMeasureUnit(this string csvField)
        {
            return csvField switch
            {
                "%Vol" => e_MEASURE_UNIT.UNIT_percVol,
                "%LEL" => e_MEASURE_UNIT.UNIT_percLel,
                "mg/Nm3" => e_MEASURE_UNIT.UNIT_mg_m3,
                _ => e_MEASURE_UNIT.UNIT_ppm
            };
        }

        /// <summary>
        /// Only the first space-separated word is used, trimmed and upper-cased, then prefixed to
        /// build the enum member name. A null field throws NullReferenceException, and a word
        /// matching no member throws ArgumentException.
        /// </summary>
        public static e_COMB ToCombustibleType(this string csvField)
        {
            var c = csvField
                .Split(' ')[0] // remove everything after the first space
                .Trim()
                .ToUpperInvariant();

            return (e_COMB)Enum.Parse(typeof(e_COMB), "TYPE_COMB_" + c);
        }

        /// <summary>
        /// A comma is swapped for a dot before parsing with the invariant culture, so "0,5" becomes
        /// 0.5f. A blank or unparseable value gives NaN rather than throwing.
        /// </summary>
        public static float FromItalianString(this string s)
        {
            if (string.IsNullOrWhiteSpace(s))
                return float.NaN;

            if (float.TryParse(
                    s.Replace(",", "."),
                    NumberStyles.Float,
                    CultureInfo.InvariantCulture,
                    out float result))
                return result;

            return float.NaN;
        }

        /// <summary>
        /// The sensor block is written only when the gas cell holds text other than the literal
        /// n.a.
        /// </summary>
        public static bool IsValidGas(this string csvGasName)
        {
            return !string.IsNullOrWhiteSpace(csvGasName) && csvGasName != "n.a.";
        }
    }
}
