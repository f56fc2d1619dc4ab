/*
 * Lets a user with the right license view and edit the linearization correction points of one
 * analyzer sensor. H2SensorEditInfo carries the Sensor as the page's navigation parameter. Prepare
 * or OnAppearing stores the sensor. Initialize then loads the points and the enabled flag: for IR
 * sensors of CO2, CxHy or CO it reads the analyzer's cached configuration objects, resetting and
 * saving defaults when the points are missing, and for other sensors it reads them through the
 * session service. LinearSaveCommand calls SaveInternal, which copies the matching configuration,
 * puts the edited points and flag into it and sends it with UpdateManuf or UpdateRetailer. The
 * Busy flag keeps a load and a save from running over each other.
 */
using EllaLio.Core.Data.Analyzer;
using static EllaLio.Core.Data.Analyzer.DataStructs;
using EllaLio.Core.K2.Data.Analyzer;
using AASW15.Functions;
using AASW15.Interfaces;
using AASW15.Models;
using AASW15.Services;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Extensions.Logging;
using Microsoft.Maui.Controls;
using Newtonsoft.Json;
using MITEVEX.ACL;
using MITEVEX.Lang;
using MITEVEX.Lang.Core;
using MITEVEX.Utility.Core;
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using AASW15.Localization;

namespace AASW15.ViewModels.WPF.H2
{
    /// <summary>
    /// With opt-in serialization, only members marked JsonProperty are written, so the private
    /// _Sensor field is serialized and the Sensor property is not.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class H2SensorEditInfo
    {
        [JsonProperty()]
        private Sensor _Sensor;

        /// <summary>
        /// The cast throws InvalidCastException when the SensorLib passed in is not a Sensor.
        /// </summary>
        public H2SensorEditInfo(SensorLib sensor)
        {
            _Sensor = (Sensor)sensor;
        }

        public Sensor Sensor { get { return _Sensor; } }
    }

    public class H2SensorViewModel : BaseContentViewModel<H2SensorEditInfo>
    {
        /// <summary>
        /// _Sensor stays null until Prepare runs. Initialize does nothing while it is null.
        /// </summary>
        private Sensor _Sensor;
        private string _LinearPath;
        /// <summary>
        /// Initialize writes _LinearEnabled and _LinearCoords directly, without SetProperty. The
        /// view learns of those values only from the single OnPropertyChanged(string.Empty) at the
        /// end of the load.
        /// </summary>
        private bool _LinearEnabled;

        public string LinearPath
        {
            get
            {
                return _LinearPath;
            }
            set
            {
                SetProperty(ref _LinearPath, value);
            }
        }
        public bool LinearEnabled
        {
            get
            {
                return _LinearEnabled;
            }
            set
            {
                SetProperty(ref _LinearEnabled, value);
            }
        }

        /// <summary>
        /// K2_OR_H2 comes from the base class. The result is true only when the license level is
        /// retailer or higher.
        /// </summary>
        public bool K2_OR_H2_Dealer
        {
            get
            {
                return K2_OR_H2 && LicenseLevelManager.Instance.IsRetailerOrMore;
            }
        }

        public H2SensorViewModel(ILoggerFactory logP, IUtilInfo util, IMessenger messenger, IPrefService prefs, IUIService uiService, IUIDialog dialog, IShellNavigationService navigation, IVComService vcomService)
            : base(logP, navigation, util, messenger, prefs, uiService, dialog, vcomService, true)
        {
        }

        public override async Task Initialize()
        {
            try
            {
                // This early return still passes through the finally below, so Busy is set to
                // false even though it was never set to true.
                if (_Sensor == null)
                {
                    return;
                }

                // Busy stays true during the load and is cleared in finally.
                Busy = true;

                HeaderText = LanguageManager.Instance[5045] + ": " + _Sensor.Name;

                if (_Sensor.IR == true)
                {
                    Logger.I($"IR sensor {_Sensor.Gas}");
                    if (_Sensor.Gas == SENS_GAS_TYPE_ENUM.SENS_GAS_CO2IR)
                    {
                        // The "as" cast gives null when Configuration0 is missing or of another
                        // type. The thrown exception is then caught below and shown in an alert.
                        var cfg0 = AnalyzerDataProvider.AnalyzerData.Configuration0 as K2Configuration0
                            ?? throw new Exception("Configuration0 not loaded");
                        _LinearEnabled = cfg0.IRLinearCO2Enabled;

                        Logger.I($"Loaded CO2IR config0. Linearization enabled={_LinearEnabled}. 0015={cfg0.IRLinearCO2Coordinates0015} 1631={cfg0.IRLinearCO2Coordinates1631}");
                        // The CO2 points are kept in two arrays, and a reset happens if either
                        // array is missing.
                        if (cfg0.IRLinearCO2Coordinates0015 == null ||
                            cfg0.IRLinearCO2Coordinates1631 == null)
                        {
                            Logger.E("CO2IR Linearization coordinates not loaded. Resetting...");
                            await PromptDisplayOnMainThread(new AlertMessage(LanguageManager.Instance[702],
                                                                             LanguageManager.Instance[3874],
                                                                             LanguageManager.Instance[LangID.OK],
                                                                             false));
                            cfg0.IRLinearCO2CoordinatesReset();
                            // Busy has to be cleared before calling SaveInternal, because
                            // SaveInternal returns at once while Busy is true. When SaveInternal
                            // finishes, its finally leaves Busy false for the rest of this load.
                            Busy = false;
                            _LinearEnabled = cfg0.IRLinearCO2Enabled;
                            // LinearCoords must be filled before SaveInternal, which reads its
                            // Length and entries to build the configuration it sends. The
                            // concatenation order has to match SaveInternal, where indexes past
                            // the first array go into the second at i - 16.
                            _LinearCoords = cfg0.IRLinearCO2Coordinates0015.Concat(cfg0.IRLinearCO2Coordinates1631).ToArray();
                            await SaveInternal(false);
                        }

                        // This runs on both paths and takes the points again from the
                        // configuration as it stands, reset or not.
                        _LinearCoords = cfg0.IRLinearCO2Coordinates0015.Concat(cfg0.IRLinearCO2Coordinates1631).ToArray();
                    }
                    else if (_Sensor.Gas == SENS_GAS_TYPE_ENUM.SENS_GAS_CxHy)
                    {
                        var cfg2 = AnalyzerDataProvider.AnalyzerData.Configuration2 as K2Configuration2
                            ?? throw new Exception("Configuration2 not loaded");
                        _LinearEnabled = cfg2.IRLinearHCEnabled;

                        Logger.I($"Loaded HCIR config2. Linearization enabled={_LinearEnabled}. coords={cfg2.IRLinearHCCoordinates}");
                        // The HC and CO branches follow the same pattern as CO2, but with one
                        // array of points held in Configuration2.
                        if (cfg2.IRLinearHCCoordinates == null)
                        {
                            Logger.E("HCIR Linearization coordinates not loaded. Resetting...");
                            await PromptDisplayOnMainThread(new AlertMessage(LanguageManager.Instance[702],
                                                                             LanguageManager.Instance[3874],
                                                                             LanguageManager.Instance[LangID.OK],
                                                                             false));
                            cfg2.IRLinearHCCoordinatesReset();
                            Busy = false;
                            _LinearEnabled = cfg2.IRLinearHCEnabled;
                            _LinearCoords = cfg2.IRLinearHCCoordinates;
                            await SaveInternal(false);
                        }

                        _LinearCoords = cfg2.IRLinearHCCoordinates;
                    }
                    else if (_Sensor.Gas == SENS_GAS_TYPE_ENUM.SENS_GAS_CO)
                    {
                        var cfg2 = AnalyzerDataProvider.AnalyzerData.Configuration2 as K2Configuration2
                            ?? throw new Exception("Configuration2 not loaded");
                        _LinearEnabled = cfg2.IRLinearCOEnabled;

                        Logger.I($"Loaded CO config2. Linearization enabled={_LinearEnabled}. coords={cfg2.IRLinearCOCoordinates}");
                        if (cfg2.IRLinearCOCoordinates == null)
                        {
                            Logger.E("COIR Linearization coordinates not loaded. Resetting...");
                            await PromptDisplayOnMainThread(new AlertMessage(LanguageManager.Instance[702],
                                                                             LanguageManager.Instance[3874],
                                                                             LanguageManager.Instance[LangID.OK],
                                                                             false));
                            cfg2.IRLinearCOCoordinatesReset();
                            Busy = false;
                            _LinearEnabled = cfg2.IRLinearCOEnabled;
                            _LinearCoords = cfg2.IRLinearCOCoordinates;
                            await SaveInternal(false);
                        }

                        _LinearCoords = cfg2.IRLinearCOCoordinates;
                    }
                }
                else
                {
                    // Sensors that are not IR read their points and enable flag from the analyzer,
                    // addressed by the sensor's 1-based position.
                    _CoorStruct = await _SessionService.SensorLinearizationRead(_Sensor.PositionVolatile1Based);
                    SENSOR_I($"Loaded {_CoorStruct.correctionCoordinates.Length} coordinates");

                    // Any nonzero enableCorrection counts as enabled.
                    _LinearEnabled = _CoorStruct.enableCorrection != 0;
                    _LinearCoords = _CoorStruct.correctionCoordinates;

                }
                
                // An empty property name tells the view that every property changed, which
                // refreshes the values written straight to the fields above.
                OnPropertyChanged(string.Empty);
            }
            catch (Exception ex)
            {
                SENSOR_E("Generic", ex);
                await PromptDisplayOnMainThread(new AlertMessage(LanguageManager.Instance[702],
                                                                 ex.Message,
                                                                 LanguageManager.Instance[LangID.OK],
                                                                 false));
            }
            finally
            {
                Busy = false;
            }
        }


        public override void OnAppearing()
        {
            try
            {
                // When no sensor has been set yet and yk is non-null, yk is passed to Prepare
                // before base.OnAppearing runs.
                if (_Sensor == null && yk != null)
                {
                    Prepare(yk);
                }

                base.OnAppearing();
            }
            catch (Exception ex)
            {
                SENSOR_E("Generic", ex);
            }
        }

        protected override void SessionChangedBase(MessageSessionStageChanged m)
        {
            base.SessionChangedBase(m);
        }

        /// <summary>
        /// A new Command is built on every read. It saves with close set to true.
        /// </summary>
        public ICommand LinearSaveCommand
        {
            get
            {
                return new Command(async () =>
                {
                    await SaveInternal(true);
                });
            }
        }

        /// <summary>
        /// Writes a copy of the cached configuration with the edited points, then reports the
        /// result. Returns straight away while Busy is set, leaving it set, which keeps two saves
        /// from overlapping.
        /// </summary>
        private async Task SaveInternal(bool close)
        {
            if (Busy == true) { return; }
            try
            {
                Busy = true;
                var updateSuccess = false;

                if (_Sensor.IR == true)
                {
                    if (_Sensor.Gas == SENS_GAS_TYPE_ENUM.SENS_GAS_CO2IR)
                    {
                        var config = AnalyzerDataProvider.AnalyzerData.Configuration0.Copy() as K2Configuration0;
                        config.IRLinearCO2Enabled = LinearEnabled;
                        // Indexes below the first array's length go into
                        // IRLinearCO2Coordinates0015. The rest go into IRLinearCO2Coordinates1631
                        // shifted by 16. For example, with a first array of 16 entries, index 3
                        // goes to 0015[3] and index 20 goes to 1631[4]. An index past either array
                        // throws, and the catch below shows it.
                        for (int i = 0; i < LinearCoords.Length; i++)
                        {
                            if (i < config.IRLinearCO2Coordinates0015.Length)
                            {
                                config.IRLinearCO2Coordinates0015[i] = LinearCoords[i];
                            }
                            else
                            {
                                config.IRLinearCO2Coordinates1631[i - 16] = LinearCoords[i];
                            }
                        }
                        // CO2 points live in Configuration0 and are sent with UpdateManuf. The HC
                        // and CO branches below send Configuration2 with UpdateRetailer and a null
                        // second argument.
                        updateSuccess = await _SessionService.UpdateManuf(config);
                    }
                    else if (_Sensor.Gas == SENS_GAS_TYPE_ENUM.SENS_GAS_CxHy)
                    {
                        var config = AnalyzerDataProvider.AnalyzerData.Configuration2.Copy();
                        var config2 = config as K2Configuration2;
                        config2.IRLinearHCEnabled = LinearEnabled;
                        for (int i = 0; i < LinearCoords.Length; i++)
                        {
                            config2.IRLinearHCCoordinates[i] = LinearCoords[i];
                        }
                        updateSuccess = await _SessionService.UpdateRetailer(config, null);
                    }
                    else if (_Sensor.Gas == SENS_GAS_TYPE_ENUM.SENS_GAS_CO)
                    {
                        var config = AnalyzerDataProvider.AnalyzerData.Configuration2.Copy();
                        var config2 = config as K2Configuration2;
                        config2.IRLinearCOEnabled = LinearEnabled;
                        for (int i = 0; i < LinearCoords.Length; i++)
                        {
                            config2.IRLinearCOCoordinates[i] = LinearCoords[i];
                        }
                        updateSuccess = await _SessionService.UpdateRetailer(config, null);
                    }
                }
                // When the update reports false, the code throws so that the same catch turns it
                // into the error alert.
                if (updateSuccess == false)
                {
                    Logger.E("DealerManuf.Save failed", null);
                    throw new Exception("Corrections not saved");
                }
                else
                {
                    // Inserts "linearization" into the localized success text and shows it as a
                    // toast.
                    PromptToast(string.Format(LanguageManager.Instance[3717], "linearization"));
                }
            }
            catch (Exception ex)
            {
                await PromptDisplayOnMainThread(new AlertMessage(LanguageManager.Instance[702],
                                                 ex.Message,
                                                 LanguageManager.Instance[LangID.OK],
                                                 false));
            }
            finally
            {
                Busy = false;
            }
        }

        private int _LinearCount;

        public int LinearCount
        {
            get
            {
                return _LinearCount;
            }
            set
            {
                SetProperty(ref _LinearCount, value);
            }
        }

        /// <summary>
        /// _LinearCoords holds the points shown for editing. For CO2 it is the two configuration
        /// arrays joined end to end.
        /// </summary>
        private CORRECTION_TYPE[] _LinearCoords;
        /// <summary>
        /// Keeps the last structure read for a sensor that is not IR.
        /// </summary>
        private SENSOR_CORRECTION _CoorStruct;

        public CORRECTION_TYPE[] LinearCoords
        {
            get
            {
                return _LinearCoords;
            }
            set
            {
                // LinearDump is built from LinearCoords, so it is notified only when SetProperty
                // reports that the array reference changed. Editing entries inside the same array
                // raises neither notification.
                if (SetProperty(ref _LinearCoords, value))
                {
                    OnPropertyChanged(nameof(LinearDump));
                }
            }
        }

        /// <summary>
        /// Builds the text again from the current points on each read.
        /// </summary>
        public string LinearDump
        {
            get
            {
                return DataStructsFunctions.ToDumpLinear(LinearCoords);
            }
        }

        #region Log

        private void SENSOR_I(string message, [CallerMemberName] string caller = "SENSOR_I")
        {
            Logger.I($"{caller}: {message}", "SENSOR_I");
        }

        /// <summary>
        /// Puts the caller and the message together with a dot, under the "SENSOR_E" tag.
        /// </summary>
        private void SENSOR_E(string message, Exception ex = null, [CallerMemberName] string caller = "SENSOR_E")
        {
            Logger.E($"{caller}.{message}", ex, "SENSOR_E");
        }

        #endregion

        public override void Prepare(H2SensorEditInfo parameter)
        {
            try
            {
                // When the parameter is null, the log line shows no name, and the next line throws
                // NullReferenceException. The catch logs it and leaves _Sensor unchanged.
                SENSOR_I($"Preparing sensor {parameter?.Sensor.Name}");
                _Sensor = parameter.Sensor;
            }
            catch (Exception ex)
            {
                SENSOR_E("Generic", ex);
            }
        }
    }
}
