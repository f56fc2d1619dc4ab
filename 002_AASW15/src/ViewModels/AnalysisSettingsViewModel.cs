/*
 * Backs the analysis settings page. It loads the analyzer session's data logger mode, interval,
 * time unit, samples, periodic plan, fuel, operator and engine efficiency into fields, lets bound
 * controls edit them, and writes them back as one AnalyzerConfiguration. OnAppearing subscribes
 * FuelsLoaded to MessagePrefsChanged before OnAppeared fills the fields, so FuelsLoaded messages
 * that arrive afterwards reach the handler. Most setters clamp their input where bounds exist and
 * call PreferencesChangedByUser, which compares every edited value with the session and sets
 * IsChanged; IsChanged broadcasts MessageSettingsChanged when it flips. OnDisappearing starts
 * SaveSettings, which sends a Saved status on each exit path, and that message, routed back
 * through FuelsLoaded, is what clears Busy.
 */
using System.Linq;
using System.Threading.Tasks;
using System.Collections.Generic;
using System;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using EllaLio;
using EllaLio.Core.Data.Analyzer;
using EllaLio.Core.Data.Models;
using AASW15.Functions;
using AASW15.Interfaces;
using AASW15.Models;
using AASW15.Services;
using AASW15.ViewModels.WPF;
using AASW15.ViewModels.WPF.H2;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Extensions.Logging;
using MITEVEX.Utility.Core;

namespace AASW15.ViewModels
{
    public partial class AnalysisSettingsViewModel : BaseContentViewModel
    {
        #region Variables
        /// <summary>
        /// The mode list is rebuilt on every OnAppeared from the platform and the analyzer family,
        /// and _AnalysisMode holds one of its entries. The radio-button properties compare the
        /// chosen entry's Enum against list positions 0 and 1, so the order of the list matters.
        /// </summary>
        private List<EllaLio.Core.Data.Models.EnumTransDL>? _AnalysisModes;
        private EllaLio.Core.Data.Models.EnumTransDL? _AnalysisMode;

        /// <summary>
        /// The chosen entry's position in H2AnalysisModes, not the entry itself, is what gets
        /// persisted, under APP_H2_DATALOGGER_MODE.
        /// </summary>
        private EllaLio.Core.Data.Models.EnumTransDL? _H2AnalysisMode;

        /// <summary>
        /// These two flags are kept complementary by their setters: writing one stores the negation
        /// in the other. Only AnalysisValueData is persisted, as APP_ANALYSIS_TEXTUAL.
        /// </summary>
        private bool _AnalysisValueData;
        private bool _AnalysisGraphData;

        /// <summary>
        /// PreferencesChangedByUser compares this with AnaSrv.FuelCurrent using reference equality,
        /// so an equal-looking but different FuelLib instance counts as a change.
        /// </summary>
        private FuelLib? _Fuel;
        /// <summary>
        /// Interval, unit and samples are used for the non-periodic modes; in periodic mode
        /// SaveSettings takes these three values from _Periodic instead.
        /// </summary>
        private ushort _DataLoggerInterval;
        private UNIT_TIME_ENUM _DataLoggerTimeUnit;
        private ushort _DataLoggerSamples;

        private List<MITEVEX.Lang.EnumTrans<EllaLio.Core.Data.Analyzer.UNIT_TIME_ENUM>>? _TimeUnits;

        /// <summary>
        /// Stays null until OnAppeared finds Configuration4K2 or the user picks the periodic mode.
        /// While it is null, the Periodic* getters return fallback values, and their setters only
        /// raise notifications and rerun the change check.
        /// </summary>
        private AnalysisSettingsPeriodicCalculator? _Periodic = null;

        private System.Collections.ObjectModel.ObservableCollection<Operator>? _Operators;

        /// <summary>
        /// Appearing is true from OnAppearing to OnDisappearing, and Appeared is true from a
        /// successful OnAppeared to OnDisappeared. OnAppeared leaves Appeared false when there is
        /// no analyzer session.
        /// </summary>
        public bool Appeared;
        public bool Appearing;

        /// <summary>
        /// A value of -1 means no operator is selected; any other value is an index into
        /// _Operators. SaveSettings turns -1 into a null Operator and casts any other value to
        /// byte.
        /// </summary>
        private int _OperatorSelected = -1;

        /// <summary>
        /// A value of exactly 1.0 is treated as "not set": SaveSettings leaves EngineEfficiency
        /// null in the configuration unless this value differs from 1.0.
        /// </summary>
        private decimal _EngineEfficiency = 1.0M;

        #endregion
        #region Construct
        /// <summary>
        /// Only settings that do not depend on the analyzer session are set here. Modes, values,
        /// fuels and operators are loaded in OnAppeared, because the session may not exist yet.
        /// </summary>
        public AnalysisSettingsViewModel(ILoggerFactory logP, AASW15.Interfaces.IUtilInfo util, IShellNavigationService navigation, IMessenger messenger, AASW15.Services.IPrefService prefs,
            AASW15.Services.IUIService uiService, AASW15.Interfaces.IUIDialog dialog, AASW15.Services.IVComService vcomService)
                   : base(logP, navigation, util, messenger, prefs, uiService, dialog, vcomService, true)
        {
            this.HeaderText = MITEVEX.Lang.Core.LanguageManager.Instance[3102];

            FooterVisibled = false;

            Appeared = false;
            Appearing = false;

            _TimeUnits = EllaLio.Core.Utils.Globalization.TimeUnits;
            // The H2 mode list is fixed for the lifetime of this instance, whereas AnalysisModes
            // is rebuilt on each appearance.
            this.H2AnalysisModes = AASW15.Functions.Constants.DataLoggerModesForH2();
            SETS_I("H2 modes Modes " + string.Join(", ", this.H2AnalysisModes), ".ctor");

            // Created once. Fuels has no setter, so FuelsLoaded clears and refills this same
            // collection, and bindings keep pointing at one instance.
            Fuels = new System.Collections.ObjectModel.ObservableCollection<FuelLib>();

            SETS_I("CTOR.Done",".ctor");
        }
        /// <summary>
        /// Routes every MessagePrefsChanged to FuelsLoaded on the main thread. The handler branches
        /// on the message status, so saves, refreshes and operator updates also arrive there, not
        /// only fuel loads.
        /// </summary>
        public void RefreshSubscription()
        {
            SubscribeOnMainThread<MessagePrefsChanged>(FuelsLoaded,ToString());
        }
        /// <summary>
        /// Runs before OnAppeared in the page lifecycle. Subscribing here puts the handler in place
        /// before OnAppeared broadcasts FuelsLoaded or starts a fuel download.
        /// </summary>
        public override void OnAppearing()
        {
            try
            {
                Appearing = true;
                base.OnAppearing();
                RefreshSubscription();
            }
            catch (Exception ex) { SETS_E("Generic", ex, "OnAppearing"); }
        }
        /// <summary>
        /// Reruns the whole OnAppeared load outside the normal lifecycle, after logging who asked
        /// and the current state. Any exception is logged, not thrown.
        /// </summary>
        public  void ViewAppearedForce(string by)
        {
            try
            {
                SETS_I($" by {by} Fuelz={_SessionService?.AnaSrv?.FuelsValid?.Count} Appeared={Appeared} H20020={this.H20020}, H20010={this.H20010}, H20021={this.H20021}", "ViewAppearedForce");
                OnAppeared();
            }
            catch (Exception ex) { SETS_E("Generic", ex, "ViewAppearedForce"); }
        }
        /// <summary>
        /// Loads in a fixed order: modes, the matching mode, logger values, the display flag, the
        /// periodic plan and efficiency, operators, the platform unit override, the H2 mode, and
        /// finally fuels. It ends with a notification for all properties, because many fields are
        /// written directly and bypass their setters. Without an analyzer session it returns before
        /// anything else runs.
        /// </summary>
        public override async void OnAppeared()
        {
            try
            {
                if (_SessionService?.AnaSrv == null)
                {
                    SETS_E("NO DATA", null, nameof(OnAppeared));
                    return;
                }


                Appeared = true;

                base.OnAppeared();


                // The offered modes depend on whether the app runs on Windows and on the analyzer
                // family; UNKNOWN is used when no family is available.
                AnalysisModes = AASW15.Functions.Constants.DataLoggerModesForApps(_UtilInfo?.RuntimePlatform == e_RuntimePlatform.Windows, _SessionService?.AnaSrv.Family ?? EllaLio.Core.Data.Analyzer.e_AnalyzerType.UNKNOWN);
                SETS_I("Modes " + string.Join(", ", this.AnalysisModes), nameof(OnAppeared));

                // IsChanged is reset first. Setters used further down still rerun
                // PreferencesChangedByUser whenever they change a value, so after loading,
                // IsChanged reflects any difference from the session, such as a value that was
                // clamped.
                IsChanged = false;

                SETS_I("Fuel current="+ (_SessionService?.AnaSrv.FuelCurrent?.Name ?? "") +" over "+ (_SessionService?.AnaSrv.FuelsValid?.Count ?? 0) + " total valid fuels", nameof(OnAppeared));
                // The first mode whose Enum matches the session's DataLoggerMode and whose PcMode
                // matches the APP_DATALOGGER_PC preference (default false) wins. It is written
                // straight to the field, so the setter's default interval or periodic values are
                // not applied to a mode loaded from the analyzer.
                foreach (var ds in this.AnalysisModes)
                {
                    SETS_I($"Comparing mode {ds.Enum} PC:{ds.PcMode} {ds.Trans} to {_SessionService?.AnaSrv.DataLoggerMode}. DataloggerPC={_Prefs.Get<Prefs.APP_DATALOGGER_PC>(false)}", nameof(OnAppeared));
                    if (ds.Enum == _SessionService?.AnaSrv.DataLoggerMode && ds.PcMode == _Prefs.Get<Prefs.APP_DATALOGGER_PC>(false))
                    {
                        SETS_I("Loaded mode " + ds, nameof(OnAppeared));
                        _AnalysisMode = ds;
                        break;
                    }
                }

                // This runs only while the field is still null. The field is not cleared between
                // appearances, so a mode chosen earlier stays when nothing matches. The fallback
                // goes through the setter, so it applies that mode's defaults; an empty list
                // throws here and is logged by the outer catch.
                if (_AnalysisMode == null)
                {
                    AnalysisMode = this.AnalysisModes[0];//default mode
                    SETS_E($"Fallback mode[0]: {_AnalysisMode}", null, nameof(OnAppeared));
                }
                // The values are copied through the clamping setters, so out-of-range values from
                // the session are adjusted. For example, a stored interval of 0 becomes
                // MinimumInterval 1, and 300 off Windows becomes 240.
                if (H2AnyKind == false)
                {
                    DataLoggerInterval = _SessionService?.AnaSrv?.DataLoggerInterval ?? 1;
                    DataLoggerTimeUnit = _SessionService?.AnaSrv?.DataLoggerIntervalUnit ?? 0;
                    DataLoggerSamples = _SessionService?.AnaSrv?.DataLoggerSamples ?? 1;

                }

                // Written directly to the fields with the default true, so loading the display
                // choice neither notifies nor triggers a change check.
                _AnalysisValueData = _Prefs.Get<Prefs.APP_ANALYSIS_TEXTUAL>(true);
                _AnalysisGraphData = !_AnalysisValueData;

                // Reset before the optional load below, so an efficiency from an earlier
                // appearance is not kept when Configuration4K2 is absent.
                _EngineEfficiency = 1.0M;

                //Query configuration 4 and 5 for some data
                if (EllaLio.Core.Data.Analyzer.AnalyzerDataProvider.AnalyzerData?.Configuration4K2 != null)
                {
                    // Built from the analyzer's logger values plus Configuration4K2's cycle
                    // fields, with 0, seconds or the default DATE in place of missing values. This
                    // replaces any calculator that the mode fallback above may just have created
                    // with defaults.
                    _Periodic = new AnalysisSettingsPeriodicCalculator(
                                EllaLio.Core.Data.Analyzer.AnalyzerDataProvider.AnalyzerData?.DataLoggerSamples ?? 0,
                                EllaLio.Core.Data.Analyzer.AnalyzerDataProvider.AnalyzerData?.DataLoggerInterval ?? 0,
                                EllaLio.Core.Data.Analyzer.AnalyzerDataProvider.AnalyzerData?.DataLoggerIntervalUnit ?? EllaLio.Core.Data.Analyzer.UNIT_TIME_ENUM.UNIT_TIME_s,
                                EllaLio.Core.Data.Analyzer.AnalyzerDataProvider.AnalyzerData?.Configuration4K2?.DataloggerNumberCycles ?? 0,
                                EllaLio.Core.Data.Analyzer.AnalyzerDataProvider.AnalyzerData?.Configuration4K2?.DataloggerPeriodCycles ?? 0,
                                EllaLio.Core.Data.Analyzer.AnalyzerDataProvider.AnalyzerData?.Configuration4K2?.DataloggerUnitCycles ?? EllaLio.Core.Data.Analyzer.UNIT_TIME_ENUM.UNIT_TIME_s,
                                EllaLio.Core.Data.Analyzer.AnalyzerDataProvider.AnalyzerData?.Configuration4K2?.DataloggerNumberRepeat ?? 0,
                                EllaLio.Core.Data.Analyzer.AnalyzerDataProvider.AnalyzerData?.Configuration4K2?.DataloggerAutozeroTime ?? 0,
                                EllaLio.Core.Data.Analyzer.AnalyzerDataProvider.AnalyzerData?.Configuration4K2?.DataloggerAutocleanTime ?? 0,
                                EllaLio.Core.Data.Analyzer.AnalyzerDataProvider.AnalyzerData?.Configuration4K2?.DataloggerStart ?? default(EllaLio.Core.Data.Analyzer.DataStructs.DATE)
                    );
                    // Efficiency is read from Configuration5 only under the Configuration4K2
                    // condition; PreferencesChangedByUser uses the same condition for its
                    // comparison.
                    _EngineEfficiency = EllaLio.Core.Data.Analyzer.AnalyzerDataProvider.AnalyzerData?.Configuration5?.EngineEfficiency ?? 1.0M;

                }
                // The session index is kept only if it is a byte smaller than the operator count.
                // For example, index 3 with three operators, or no index at all, gives -1. The
                // field is written directly, so no change check runs.
                this._Operators = new System.Collections.ObjectModel.ObservableCollection<Operator>((_SessionService?.AnaSrv.Operators) ?? new List<Operator>());
                {
                    if (_SessionService?.AnaSrv.OperatorCurrentIndex is byte ib && ib < (_Operators?.ToList()?.Count ?? 0))
                        _OperatorSelected = ib;
                    else _OperatorSelected = -1;
                }

                
                // Off Windows the unit is forced to seconds. The setter then reclamps the interval
                // against the 240 limit, and PreferenceChangedByAppRestrictions later flags a save
                // when the session still holds another unit.
                if (_UtilInfo.RuntimePlatform != e_RuntimePlatform.Windows)//Neither Linux
                {
                    this.DataLoggerTimeUnit = UNIT_TIME_ENUM.UNIT_TIME_s;
                }

              

                // For H2 analyzers, the PC preference is forced on and the H2 mode is restored
                // from its stored position. A stored position outside the list leaves the mode as
                // it was, or falls back to entry 0 when it is still null; that fallback goes
                // through the setter, which then stores position 0.
                if (H2AnyKind == true)
                {
                    _Prefs.Set<Prefs.APP_DATALOGGER_PC>(true);
                    int h2index = _Prefs.Get<Prefs.APP_H2_DATALOGGER_MODE>(0);
                    for (int ii = 0; ii < this.H2AnalysisModes.Count; ii++)
                    {
                        if (h2index == ii) this.H2AnalysisMode = this.H2AnalysisModes![ii];
                    }
                    if (this.H2AnalysisMode == null)
                        this.H2AnalysisMode = this.H2AnalysisModes![0];//default mode
                }
                // Fuels count as already loaded only when more than one valid fuel is cached, so a
                // single cached fuel still triggers a download. The FuelsLoaded path is called
                // directly and also broadcast. The download path leaves Busy set until a
                // FuelsLoaded message reaches the handler.
                bool fuelz = (_SessionService?.AnaSrv.FuelsValid?.Count ?? 0) > 1;
                if (fuelz)
                {//Already loaded
                    Busy = false;
                    OnPropertyChanged("Busy");
                    FuelsLoaded(new MessagePrefsChanged(this, MessagePrefsChanged.e_PrefStatus.FuelsLoaded, "Settings.Appeared"));//Reuse common code
                    _Messenger.Send(new MessagePrefsChanged(this, MessagePrefsChanged.e_PrefStatus.FuelsLoaded, "Settings.Appeared"));
                }
                else   //ASK Loading Fuels
                {
                    //Must load fuel in background...
                    Busy = true;
                    OnPropertyChanged("Busy");
                    _Messenger.Send(new MessageSettingsSaving(this, "Settings.Appeared.LoadingFuels"));
                    _SessionService?.DownloadAllFuels(4);
                }
                // An empty property name tells bindings that every property changed, which
                // refreshes all the fields written directly above.
                OnPropertyChanged(string.Empty);

            }
            catch (Exception ex)
            {
                SETS_E("Generic", ex, nameof(OnAppeared));
            }

        }
        /// <summary>
        /// SaveSettings is started without being awaited. It runs synchronously up to its first
        /// await, so Appearing is cleared while the configuration update may still be pending.
        /// </summary>
        public override void OnDisappearing()
        {
            try
            {
                base.OnDisappearing();

                SaveSettings("disappearing");
                Appearing = false;
            }
            catch (Exception ex) { SETS_E("Generic", ex, "OnDisappearing"); }
        }
        public override void OnDisappeared()
        {
            try
            {
                base.OnDisappeared();

                Appearing = false;
                Appeared = false;
            }
            catch (Exception ex) { SETS_E("Generic", ex, "OnDisappeared"); }
        }
        #endregion
        #region SimpleProps
        /// <summary>
        /// The minimum interval is always 1. The maximum is 240 off Windows whatever the unit; on
        /// Windows it is the session's limit for the current unit, or ushort.MaxValue without a
        /// session. It therefore depends on DataLoggerTimeUnit, which re-raises it when the unit
        /// changes.
        /// </summary>
        public ushort MinimumInterval { get { return 1; } }
        public ushort MaximumInterval
        {
            get
            {
                if (_UtilInfo?.RuntimePlatform != e_RuntimePlatform.Windows)
                    return 240;
                else
                    return _SessionService?.AnaSrv?.DataLoggerIntervalMax(DataLoggerTimeUnit) ?? ushort.MaxValue;
            }
        }
        public ushort MinimumSamples { get { return 1; } }
        /// <summary>
        /// Sample bounds are 1 to the session's maximum, or ushort.MaxValue without a session;
        /// DataLoggerSamples enforces them.
        /// </summary>
        public ushort MaximumSamples { get { return _SessionService?.AnaSrv?.DataLoggerSamplesMax ?? ushort.MaxValue; } }

        public List<EllaLio.Core.Data.Models.EnumTransDL>? H2AnalysisModes { get; private set; }

        /// <summary>
        /// A null value is ignored. When the mode actually changes, its list position is saved only
        /// if it differs from the stored one, H2PeriodicSelected is re-raised, and a JustRefresh
        /// status is broadcast. FuelsLoaded's last branch receives that status and clears Busy.
        /// </summary>
        public EllaLio.Core.Data.Models.EnumTransDL? H2AnalysisMode { get { return this._H2AnalysisMode; } set { if (value != null)if (SetProperty(ref _H2AnalysisMode, value)) { if (this.H2AnalysisModes.IndexOf(value) != _Prefs.Get<Prefs.APP_H2_DATALOGGER_MODE>(0)) { this.SETS_I("Saving h2 dl mode = " + this.H2AnalysisModes.IndexOf(value).ToString() + " " + value.Enum.ToString() + " " + value.Trans, "H2AnalysisMode"); _Prefs.Set<Prefs.APP_H2_DATALOGGER_MODE>(this.H2AnalysisModes.IndexOf(value)); } OnPropertyChanged("H2PeriodicSelected"); _Messenger.Send<MessagePrefsChanged>(new MessagePrefsChanged(this, MessagePrefsChanged.e_PrefStatus.JustRefresh, "H2AnalysisModechanged")); } } }

        /// <summary>
        /// True only for the periodic H2 mode, and false while no H2 mode is chosen.
        /// </summary>
        public bool H2PeriodicSelected { get { return this.H2AnalysisMode?.Enum == EllaLio.Core.Data.Analyzer.e_DataLoggerModesU.DATA_LOGGER_PERIODIC; } }


        public List<EllaLio.Core.Data.Models.EnumTransDL>? AnalysisModes { get { return _AnalysisModes; } private set { SetProperty(ref _AnalysisModes, value); } }
        /// <summary>
        /// A null value is ignored. A real change applies defaults: the datalogger and UNI10389
        /// modes get 120 s and 3 samples through the clamping setters. The periodic mode gets a new
        /// calculator with 3 samples every 120 s, 10 cycles every 600 s, 1 repetition, 3 minutes
        /// each of autozero and clean, and no start date, which discards any loaded plan. The
        /// change check and the dependent notifications follow.
        /// </summary>
        public EllaLio.Core.Data.Models.EnumTransDL? AnalysisMode
        {
            get
            {
                return _AnalysisMode;
            }
            set
            {
                if (value != null)
                    if (SetProperty(ref _AnalysisMode, value))
                    {
                        switch (_AnalysisMode.Enum)
                        {
                            case EllaLio.Core.Data.Analyzer.e_DataLoggerModesU.DATA_LOGGER_DATALOGGER:
                            case EllaLio.Core.Data.Analyzer.e_DataLoggerModesU.DATA_LOGGER_UNI10389:
                                {
                                    DataLoggerInterval = 120;
                                    DataLoggerTimeUnit = EllaLio.Core.Data.Analyzer.UNIT_TIME_ENUM.UNIT_TIME_s;
                                    DataLoggerSamples = 3;
                                }
                                break;
                            case EllaLio.Core.Data.Analyzer.e_DataLoggerModesU.DATA_LOGGER_PERIODIC:
                                {
                                    _Periodic = new AnalysisSettingsPeriodicCalculator(3, 120, EllaLio.Core.Data.Analyzer.UNIT_TIME_ENUM.UNIT_TIME_s, 10, 600, EllaLio.Core.Data.Analyzer.UNIT_TIME_ENUM.UNIT_TIME_s, 1, 3, 3, default(EllaLio.Core.Data.Analyzer.DataStructs.DATE));
                                    RaisePeriodicDataLoggerAll();
                                }
                                break;
                            default: break;
                        }
                        PreferencesChangedByUser(nameof(AnalysisMode));
                        OnPropertyChanged("PanelTimesEnable");
                        OnPropertyChanged("SettingsSectionTitle");

                        OnPropertyChanged("AnalysisModeMobileManual");//Radiobuttons on Windows
                        OnPropertyChanged("AnalysisModeMobileAutomatic");//Radiobuttons on Windows
                        OnPropertyChanged("AnalysisModePeriodic");//Radiobuttons on Windows

                        OnPropertyChanged("AnalysisModePeriodicShow");
                        OnPropertyChanged("AnalysisModeAutoShow");
                    }

            }
        }
        /// <summary>
        /// APP Automatica  Index[1]
        /// </summary>
        public bool AnalysisModeMobileAutomatic { get { return ((AnalysisModes?.Count > 1) && (_AnalysisMode?.Enum == AnalysisModes?[1].Enum)); } set { if (AnalysisModes?.Count > 1 && value) if (_AnalysisMode?.Enum != AnalysisModes?[1].Enum) AnalysisMode = AnalysisModes?[1]; } }
        /// <summary>
        /// APP Manual  Index[0]
        /// </summary>
        public bool AnalysisModeMobileManual { get { return ((AnalysisModes?.Count > 1) && (_AnalysisMode?.Enum == AnalysisModes?[0].Enum)); } set { if (AnalysisModes?.Count > 1 && value) if (_AnalysisMode?.Enum != AnalysisModes?[0].Enum) AnalysisMode = AnalysisModes?[0]; } }
        /// <summary>
        /// Unlike the two mobile radio properties above, this one is read-only; the periodic mode
        /// is chosen by assigning AnalysisMode.
        /// </summary>
        public bool AnalysisModePeriodic { get { return _AnalysisMode?.Enum == EllaLio.Core.Data.Analyzer.e_DataLoggerModesU.DATA_LOGGER_PERIODIC; } }//Radiobuttons on Windows

        /// <summary>
        /// Both flags are false for H2 analyzers; otherwise exactly one of them is true, depending
        /// on whether the periodic mode is chosen.
        /// </summary>
        public bool AnalysisModePeriodicShow { get { return H2AnyKind == false && AnalysisModePeriodic; } }
        public bool AnalysisModeAutoShow { get { return H2AnyKind == false && AnalysisModePeriodic == false; } }


        /// <summary>
        /// The time panel is enabled only for an operable, non-PC mode that is neither snapshot nor
        /// manual; with no mode chosen it is disabled.
        /// </summary>
        public bool PanelTimesEnable { get { return _AnalysisMode?.Operable == true && _AnalysisMode?.Enum != EllaLio.Core.Data.Analyzer.e_DataLoggerModesU.DATA_LOGGER_SNAPSHOT && _AnalysisMode?.Enum != EllaLio.Core.Data.Analyzer.e_DataLoggerModesU.DATA_LOGGER_MANUAL && _AnalysisMode?.PcMode == false; } }
        /// <summary>
        /// Each setter writes its partner's field directly and notifies it, so the two flags never
        /// agree. The change is persisted only later, by SaveSettings.
        /// </summary>
        public bool AnalysisValueData
        {
            get => _AnalysisValueData;
            set
            { if (SetProperty(ref _AnalysisValueData, value)) { _AnalysisGraphData = !_AnalysisValueData; OnPropertyChanged("AnalysisGraphData"); PreferencesChangedByUser("ValueData"); } }
        }
        public bool AnalysisGraphData
        {
            get => _AnalysisGraphData;
            set
            { if (SetProperty(ref _AnalysisGraphData, value)) { _AnalysisValueData = !_AnalysisGraphData; OnPropertyChanged("AnalysisValueData"); PreferencesChangedByUser("GraphData"); } }
        }

        public string FuelHeaderText { get { return MITEVEX.Lang.Core.LanguageManager.Instance[264]; } }
        public ObservableCollection<FuelLib> Fuels { get; }
        /// <summary>
        /// A new selection reruns the change check; the fuel itself reaches the analyzer only
        /// through SaveSettings, as configAna.Fuel.
        /// </summary>
        public FuelLib? FuelSelected
        {
            get { return _Fuel; }
            set
            {
                if (SetProperty(ref _Fuel, value))
                {
                    PreferencesChangedByUser(nameof(FuelSelected));
                }
            }
        }
        /// <summary>
        /// The value is clamped before it is stored; for example, 0 becomes 1, and 500 off Windows
        /// becomes 240. The string form is re-raised even when nothing changed, so a text box
        /// holding a rejected entry shows the stored value again.
        /// </summary>
        public ushort DataLoggerInterval
        {
            get { return _DataLoggerInterval; }
            set
            {
                if (value < MinimumInterval) value = MinimumInterval;
                if (value > MaximumInterval) value = MaximumInterval;
                if (SetProperty(ref _DataLoggerInterval, value)) PreferencesChangedByUser("Interval");
                OnPropertyChanged("DataLoggerIntervalString");
            }
        }
        public string DataLoggerIntervalString
        {
            get { return DataLoggerInterval.ToString(); }
        }
        public List<MITEVEX.Lang.EnumTrans<EllaLio.Core.Data.Analyzer.UNIT_TIME_ENUM>>? TimeUnits { get { return _TimeUnits; } }

        /// <summary>
        /// Changing the unit can change MaximumInterval. Reassigning the interval to itself runs
        /// the clamp again, which trims a value that is too large for the new unit.
        /// </summary>
        public EllaLio.Core.Data.Analyzer.UNIT_TIME_ENUM DataLoggerTimeUnit
        {
            get { return _DataLoggerTimeUnit; }
            set
            {
                if (SetProperty(ref _DataLoggerTimeUnit, value))
                {
                    PreferencesChangedByUser("TimeUnit");
                }
                OnPropertyChanged(nameof(MinimumInterval));
                OnPropertyChanged(nameof(MaximumInterval));
                DataLoggerInterval = DataLoggerInterval;//force minimum-maximum
            }
        }
        /// <summary>
        /// The lower bound is the literal 1, matching MinimumSamples; the upper bound follows the
        /// session through MaximumSamples.
        /// </summary>
        public ushort DataLoggerSamples
        {
            get { return _DataLoggerSamples; }
            set
            {
                if (value < 1) value = 1;
                if (value > MaximumSamples) value = MaximumSamples;
                if (SetProperty(ref _DataLoggerSamples, value)) PreferencesChangedByUser("DataLoggerSample");
                OnPropertyChanged(nameof(DataLoggerSamplesString));
            }
        }

        public string DataLoggerSamplesString
        {
            get { return DataLoggerSamples.ToString(); }
        }

        /// <summary>
        /// The periodic properties all proxy _Periodic. In each setter, only the assignment sits
        /// under the null check; RaisePeriodicDataLoggerAll runs in every case, so notifications
        /// and the change check happen even without a calculator.
        /// </summary>
        public ushort PeriodicSamples
        { get { if (_Periodic != null) return _Periodic.Samples; return 1; }
            set
            {
                if (_Periodic != null) _Periodic.Samples = value; RaisePeriodicDataLoggerAll();
            }
        }
        public ushort MaximumPeriodicSamples { get { if (_Periodic != null) return _Periodic.MaxSamples; return ushort.MaxValue; } }

        /// <summary>
        /// The getter converts the calculator's SampleInterval with DurationConv into the unit
        /// reported by PeriodicTimeUnit. Writes go through SampleIntervalSetInterval rather than a
        /// plain assignment.
        /// </summary>
        public ushort PeriodicSampleInterval
        { get { if (_Periodic != null) return _Periodic.SampleInterval.DurationConv(PeriodicTimeUnit); return 1; }
            set { _Periodic?.SampleIntervalSetInterval(value); RaisePeriodicDataLoggerAll(); }
        }
        public UNIT_TIME_ENUM PeriodicTimeUnit
        { get { if (_Periodic != null) return _Periodic.SampleInterval.MU; return UNIT_TIME_ENUM.UNIT_TIME_s; }
            set { _Periodic?.SampleIntervalSetMU(value); RaisePeriodicDataLoggerAll(); }
        }
        /// <summary>
        /// The maximum is converted into the same unit as PeriodicSampleInterval, so the bound and
        /// the value the user edits are comparable.
        /// </summary>
        public ushort MaximumPeriodicSampleInterval { get { if (_Periodic != null) return _Periodic.MaxSampleInterval.DurationConv(PeriodicTimeUnit); return ushort.MaxValue; } }

        //CICLOS
        public ushort PeriodicCycles
        { get { if (_Periodic != null) return _Periodic.Cycles; return 1; }
            set
            {
                if (_Periodic != null) _Periodic.Cycles = value; RaisePeriodicDataLoggerAll();
            }
        }
        public ushort MaximumCycles { get { if (_Periodic != null) return _Periodic.MaxCycles; return ushort.MaxValue; } }

        /// <summary>
        /// The cycle interval and its unit follow the same pattern as the sample interval, using
        /// TCycleNext and its setter methods.
        /// </summary>
        public ushort PeriodicCycleInterval
        { get { if (_Periodic != null) return _Periodic.TCycleNext.DurationConv(PeriodicCycleTimeUnit); return 1; }
            set { _Periodic?.TCycleNextSetInterval(value); RaisePeriodicDataLoggerAll(); }
        }
        public UNIT_TIME_ENUM PeriodicCycleTimeUnit
        { get { if (_Periodic != null) return _Periodic.TCycleNext.MU; return UNIT_TIME_ENUM.UNIT_TIME_s; }
            set { _Periodic?.TCycleNextSetMU(value); RaisePeriodicDataLoggerAll(); }
        }
        public ushort MaximumCycleInterval { get { if (_Periodic != null) return _Periodic.MaxTCycleNext.DurationConv(PeriodicCycleTimeUnit); return ushort.MaxValue; } }
        /// <summary>
        /// Without a calculator, the minimum and maximum both read ushort.MaxValue, as do
        /// repetitions, autozero and clean further down. Samples, cycles and the two intervals fall
        /// back to 1 instead.
        /// </summary>
        public ushort MinimumCycleInterval { get { if (_Periodic != null) return _Periodic.MinTCycleNext.DurationConv(PeriodicCycleTimeUnit); return ushort.MaxValue; } }

        //REPETITIONS
        public ushort PeriodicRepetitions
        { get { if (_Periodic != null) return _Periodic.Repetitions; return ushort.MaxValue; }
            set
            {
                if (_Periodic != null) _Periodic.Repetitions = value; RaisePeriodicDataLoggerAll();
            }
        }
        public ushort MaximumRepetitions { get { if (_Periodic != null) return _Periodic.MaxRepetitions; return ushort.MaxValue; } }

        //AUTOZERO
        public ushort PeriodicAutoZeroMin
        { get { if (_Periodic != null) return _Periodic.Autozero_m; return ushort.MaxValue; }
            set
            {
                if (_Periodic != null) _Periodic.Autozero_m = value; RaisePeriodicDataLoggerAll();
            }
        }
        /// <summary>
        /// Autozero and clean share one limit, MaxAutozeroOrPurgeMin.
        /// </summary>
        public ushort MaximumAutozero { get { if (_Periodic != null) return _Periodic.MaxAutozeroOrPurgeMin; return ushort.MaxValue; } }

        public ushort PeriodicCleanMin
        { get { if (_Periodic != null) return _Periodic.Clean_m; return ushort.MaxValue; }
            set
            {
                if (_Periodic != null) _Periodic.Clean_m = value; RaisePeriodicDataLoggerAll();
            }
        }
        public ushort MaximumClean { get { if (_Periodic != null) return _Periodic.MaxAutozeroOrPurgeMin; return ushort.MaxValue; } }

        /// <summary>
        /// Without a calculator, scheduling reads false and the scheduled time reads
        /// DateTime.MinValue.
        /// </summary>
        public bool PeriodicScheduled
        { get { return (_Periodic?.PeriodicScheduled ?? false); }
            set
            {
                if (_Periodic != null) _Periodic.PeriodicScheduled = value; RaisePeriodicDataLoggerAll();
            }
        }
        public DateTime PeriodicScheduledTime
        { get { if (_Periodic != null) return _Periodic.PeriodicScheduledTime; return DateTime.MinValue; }
            set
            {
                if (_Periodic != null) _Periodic.PeriodicScheduledTime = value; RaisePeriodicDataLoggerAll();
            }
        }




        /// <summary>
        /// Every periodic setter ends up here. Limits are notified before values, so bindings
        /// re-read both after any single edit. The final change check also picks up
        /// _Periodic.IsChanged.
        /// </summary>
        private void RaisePeriodicDataLoggerAll()
        {
            OnPropertyChanged(nameof(MaximumPeriodicSampleInterval));
            OnPropertyChanged(nameof(MaximumPeriodicSamples));


            OnPropertyChanged(nameof(MinimumCycleInterval));
            OnPropertyChanged(nameof(MaximumCycleInterval));
            OnPropertyChanged(nameof(MaximumCycles));
            OnPropertyChanged(nameof(MaximumRepetitions));

            OnPropertyChanged(nameof(MaximumAutozero));
            OnPropertyChanged(nameof(MaximumClean));


            OnPropertyChanged(nameof(PeriodicSamples));
            OnPropertyChanged(nameof(PeriodicSampleInterval));
            OnPropertyChanged(nameof(PeriodicTimeUnit));


            OnPropertyChanged(nameof(PeriodicCycles));
            OnPropertyChanged(nameof(PeriodicCycleInterval));
            OnPropertyChanged(nameof(PeriodicCycleTimeUnit));


            OnPropertyChanged(nameof(PeriodicRepetitions));


            OnPropertyChanged(nameof(PeriodicAutoZeroMin));
            OnPropertyChanged(nameof(PeriodicCleanMin));


            OnPropertyChanged(nameof(PeriodicScheduledTime));
            OnPropertyChanged(nameof(PeriodicScheduled));

            PreferencesChangedByUser("Periodic");
        }

        /// <summary>
        /// The datalogger and UNI10389 modes share one section title, and every other mode,
        /// including none, gets the operator title.
        /// </summary>
        public string SettingsSectionTitle { get { return (_AnalysisMode?.Enum == EllaLio.Core.Data.Analyzer.e_DataLoggerModesU.DATA_LOGGER_DATALOGGER || _AnalysisMode?.Enum == EllaLio.Core.Data.Analyzer.e_DataLoggerModesU.DATA_LOGGER_UNI10389) ? MITEVEX.Lang.Core.LanguageManager.Instance[(int)TypeTransEnum.STR_ANALYZER_DATALOGGER_SEGUIMIENTO] : MITEVEX.Lang.Core.LanguageManager.Instance[(int)TypeTransEnum.STR_OPERATOR]; } }


        /// <summary>
        /// A new list of names is built on each read, in the same order as _Operators, so
        /// OperatorSelected indexes into it directly. It is empty when there are no operators.
        /// </summary>
        public List<string> Operators { get { return _Operators?.ToList()?.Select(o => o.Name)?.ToList() ?? []; } }

        /// <summary>
        /// A new selection reruns the change check, which compares it with the session's
        /// OperatorCurrentIndex.
        /// </summary>
        public int OperatorSelected
        {
            get { return _OperatorSelected; }
            set
            {
                if (SetProperty(ref _OperatorSelected, value))
                {
                    PreferencesChangedByUser(nameof(OperatorSelected));
                }
            }
        }


        public string TranslManualSnapshot { get { return AASW15.Functions.Constants.TranslManualSnapshot; } }

        /// <summary>
        /// The old value is captured before the assignment, so the change-check log reads, for
        /// example, "EngineEfficiency 1.0--&gt;0.95".
        /// </summary>
        public decimal EngineEfficiency { get { return _EngineEfficiency; }
            set
            {
                var v = _EngineEfficiency;
                if (SetProperty(ref _EngineEfficiency, value))
                {
                    OnPropertyChanged(nameof(EngineEfficiency));
                    PreferencesChangedByUser($"{nameof(EngineEfficiency)} {v}-->{_EngineEfficiency}");
                }
            }
        }
        #endregion
        #region Commands
        /// <summary>
        /// A new command is built on each read. Text that is blank or does not parse as ushort (for
        /// example "abc" or "70000") only re-raises the string property, so the entry reverts.
        /// Valid text goes through the clamping setter, so "0" becomes 1.
        /// </summary>
        public ICommand AdjustDataLoggerInterval
        {
            get { return new Microsoft.Maui.Controls.Command<string>((txt) => { try { if (!string.IsNullOrWhiteSpace(txt) && ushort.TryParse(txt, out ushort val)) this.DataLoggerInterval = val; else OnPropertyChanged(nameof(DataLoggerIntervalString)); } catch (Exception ex) { SETS_E("Generic", ex, nameof(AdjustDataLoggerInterval)); } }); }
        }
        /// <summary>
        /// Samples follow the same parse-or-revert rule, clamped to 1 through MaximumSamples.
        /// </summary>
        public ICommand AdjustDataLoggerSamples
        {
            get { return new Microsoft.Maui.Controls.Command<string>((txt) => { try { if (!string.IsNullOrWhiteSpace(txt) && ushort.TryParse(txt, out ushort val)) this.DataLoggerSamples = val; else OnPropertyChanged(nameof(DataLoggerSamplesString)); } catch (Exception ex) { SETS_E("Generic", ex, nameof(AdjustDataLoggerSamples)); } }); }
        }

        /// <summary>
        /// The attribute generates a bindable command for this method. Any exception during
        /// navigation is swallowed silently.
        /// </summary>
        [RelayCommand]
        public async Task ShowFuels()
        {
            try
            {
                AASW15.Functions.AppCenterUtils.TrackEvent("ShowFuelsCommand");
                await this.NavigateTo<FuelsViewModel>();
            }
            catch { }
        }

        public ICommand ShowMeasuresListCommand
        {
            get
            {
                return new Microsoft.Maui.Controls.Command(async () =>
                {
                    try
                    {
                        AppCenterUtils.TrackEvent("ShowMeasuresCommand");
                        // Each analyzer family opens the measures list under its own route prefix.
                        // K1 does nothing, and other families throw and are logged.
                        switch (_SessionService?.AnaSrv?.Family)
                        {
                            case e_AnalyzerType.K1:
                                break;
                            case e_AnalyzerType.K0:
                                await _shellNavigationService.NavigateToAsync($"K0/{typeof(MeasuresListViewModel).Name}");
                                break;
                            case e_AnalyzerType.K2:
                                await _shellNavigationService.NavigateToAsync($"K2/{typeof(MeasuresListViewModel).Name}");
                                break;
                            case e_AnalyzerType.K6:
                                await _shellNavigationService.NavigateToAsync($"K6/{typeof(MeasuresListViewModel).Name}");
                                break;
                            // A missing session or family also lands here, because a null family
                            // matches no case.
                            default:
                                throw new Exception("Model not supported: " + _SessionService?.AnaSrv?.Family);
                        }
                    }
                    catch (Exception ex) { SETS_E("Generic", ex, nameof(ShowMeasuresListCommand)); }
                });
            }
        }

        /// <summary>
        /// This and the three navigation commands after it are rebuilt on each read. A navigation
        /// failure is logged, not rethrown.
        /// </summary>
        public ICommand ShowOperatorsCommand
        {
            get
            {
                return new Microsoft.Maui.Controls.Command(async () =>
                {
                    try
                    {
                        AppCenterUtils.TrackEvent("ShowOperatorsCommand");
                        await this.NavigateTo<OperatorsViewModel>();
                    }
                    catch (Exception ex) { SETS_E("Generic", ex, nameof(ShowOperatorsCommand)); }
                });
            }
        }

        public ICommand ShowAlarmsCommand
        {
            get
            {
                return new Microsoft.Maui.Controls.Command(async () =>
                {
                    try
                    {
                        AppCenterUtils.TrackEvent("ShowAlarmsCommand");
                        await this.NavigateTo<AlarmsViewModel>();
                    }
                    catch (Exception ex) { SETS_E("Generic", ex, nameof(ShowAlarmsCommand)); }
                });
            }
        }
        public ICommand ShowH2SettingsCommand
        {
            get
            {
                return new Microsoft.Maui.Controls.Command(async () =>
                {
                    try
                    {
                        await this.NavigateTo<H2ConfigViewModel>();
                    }
                    catch (Exception ex) { SETS_E("Generic", ex, nameof(ShowH2SettingsCommand)); }
                });
            }
        }
        public ICommand H2PeriodicSettingsCommand
        {
            get
            {
                return new Microsoft.Maui.Controls.Command(async () =>
                {
                    try
                    {
                        await this.NavigateTo<H2PeriodicConfigViewModel>();
                    }
                    catch (Exception ex) { SETS_E("Generic", ex, nameof(H2PeriodicSettingsCommand)); }
                });
            }
        }

        /// <summary>
        /// The message is sent only when the value actually flips, so repeated change checks with
        /// the same result do not repeat the broadcast.
        /// </summary>
        public override bool IsChanged
        {
            get { return base.IsChanged; }
            set { if (base.IsChanged != value) { base.IsChanged = value; _Messenger.Send<MessageSettingsChanged>(new MessageSettingsChanged(this, "Settings.IsItChanged")); } }
        }
        #endregion
        #region Methods
        /// <summary>
        /// When Busy is set, the method still sends a Saved status so that listeners waiting for
        /// the save can continue, but it writes nothing. Otherwise Busy stays set from here on, and
        /// the Saved message sent at each exit reaches FuelsLoaded's last branch, which clears it.
        /// User edits and app-forced changes are both rechecked before deciding whether to upload.
        /// </summary>
        public async Task SaveSettings(string caller)
        {
            try
            {
                if (Busy)
                {
                    SETS_I($"[{caller}]SavED settings... busy", "SaveSettings");
                    _Messenger.Send<MessagePrefsChanged>(new MessagePrefsChanged(this, MessagePrefsChanged.e_PrefStatus.Saved, "Settings.Save.Busy"));
                    return;
                }
                Busy = true;
                OnPropertyChanged("Busy");

                //Check if any preference has changed...
                PreferencesChangedByUser($"SaveSettingBy({caller})");
                //Check if any forzed preference has changed
                bool usersChanged = PreferenceChangedByAppRestrictions();



                if (IsChanged || usersChanged)
                {
                    SETS_I($"[{caller}]Saving settings... UserChanged={IsChanged}, ForcedChanged={usersChanged}", "SaveSettings");
                    _Messenger.Send(new MessageSettingsSaving(this, "Settings.Save.changed[" + (IsChanged) + "]"));//Signal main sources not to interact, U/D is pending...
                    _Prefs.Set<Prefs.APP_ANALYSIS_TEXTUAL>(AnalysisValueData);

                    // In periodic mode, interval, samples and unit come from the calculator;
                    // otherwise they come from the plain logger values. The periodic cycle,
                    // repeat, autozero, clean and schedule fields are always filled, using the
                    // fallback values when no calculator exists.
                    _Prefs.Set<Prefs.APP_DATALOGGER_PC>(this.AnalysisMode!.PcMode);//This will change DataLoggerMode when upload again
                    //Parameters
                    AnalyzerConfiguration configAna = new AnalyzerConfiguration
                    {
                        MemorySlotNumber = Constants.MEMORY_SLOT_BUFFER,
                        Fuel = _Fuel,
                        DataLoggerUNIInterval = (AnalysisMode?.Enum == EllaLio.Core.Data.Analyzer.e_DataLoggerModesU.DATA_LOGGER_PERIODIC) ? this.PeriodicSampleInterval : this.DataLoggerInterval,
                        DataLoggerMode = _AnalysisMode?.Enum ?? EllaLio.Core.Data.Analyzer.e_DataLoggerModesU.DATA_LOGGER_MANUAL,
                        DataLoggerSamples = (AnalysisMode?.Enum == EllaLio.Core.Data.Analyzer.e_DataLoggerModesU.DATA_LOGGER_PERIODIC) ? this.PeriodicSamples : DataLoggerSamples,
                        DataLoggerTimeUnit = (AnalysisMode?.Enum == EllaLio.Core.Data.Analyzer.e_DataLoggerModesU.DATA_LOGGER_PERIODIC) ? this.PeriodicTimeUnit : this.DataLoggerTimeUnit,

                        PeriodicCycleTimeUnit = PeriodicCycleTimeUnit,
                        PeriodicCycleInterval = PeriodicCycleInterval,
                        PeriodicCycleSamples = PeriodicCycles,
                        PeriodicRepeats = PeriodicRepetitions,

                        PeriodicAutoZeroMin = PeriodicAutoZeroMin,
                        PeriodicCleanMin = PeriodicCleanMin,
                        PeriodicScheduled = PeriodicScheduled,
                        PeriodicScheduledTime = PeriodicScheduledTime,

                        EngineEfficiency = null

                    };

                    // An efficiency of exactly 1.0 is sent as null; for example, 0.95 is sent as
                    // is.
                    if (this._EngineEfficiency != 1.0M) configAna.EngineEfficiency = this._EngineEfficiency;

                    // A selection of -1 becomes a null Operator; any other index is sent as a
                    // byte.
                    if (this.OperatorSelected >= 0) configAna.Operator = (byte)this.OperatorSelected; else configAna.Operator = null;


                    // Success and failure both end in a Saved status, with different reason text,
                    // so listeners are released either way.
                    bool save = await _SessionService.UpdateConfiguration(configAna);
                    if (save)
                    {
                        SETS_I($"[{caller}]Saved settings={save}", "SaveSettings");
                        _Messenger.Send(new MessagePrefsChanged(this, MessagePrefsChanged.e_PrefStatus.Saved, "Settings.Save.Saved"));
                    }
                    else
                    {
                        SETS_E($"[{caller}]Saved settings={save}", null, "SaveSettings");
                        _Messenger.Send(new MessagePrefsChanged(this, MessagePrefsChanged.e_PrefStatus.Saved, "Settings.Save.Failed"));
                    }
                }
                else
                {
                    SETS_I($"[{caller}]Saved settings... no changes", "SaveSettings");
                    await Task.Delay(800);//Necessary forAppleNOV25
                    _Messenger.Send(new MessagePrefsChanged(this, MessagePrefsChanged.e_PrefStatus.Saved, "Settings.Save.NoChanges"));
                }
                // The flag is cleared after either branch, including when UpdateConfiguration
                // returned false.
                IsChanged = false;
            }
            catch (Exception ex)
            {
                SETS_E("Generic", ex, nameof(SaveSettings));
                _Messenger?.Send(new MessagePrefsChanged(this, MessagePrefsChanged.e_PrefStatus.Saved, "Settings.Save.Ex"));
            }
        }
        /// <summary>
        /// Handles every MessagePrefsChanged status. FuelsLoaded refills the fuel list, and
        /// OperatorsUpdated reloads operators. Any other status, including Saved and JustRefresh,
        /// clears Busy.
        /// </summary>
        private async void FuelsLoaded(MessagePrefsChanged msgPrefChanged)
        {
            try
            {
                if (msgPrefChanged.Status == MessagePrefsChanged.e_PrefStatus.FuelsLoaded)
                {
                    // The collection is refilled in place. A warning is shown when the session has
                    // no current fuel. Assigning FuelSelected reruns the change check against that
                    // same current fuel.
                    UISafe(() =>
                    {
                        Fuels.Clear();
                        foreach (var item in _SessionService?.AnaSrv.FuelsValid)
                            Fuels.Add(item);
                        if (_SessionService?.AnaSrv.FuelCurrent == null)
                        {
                            _Dialog.PromptDisplayNonBlocking(new AlertMessage(MITEVEX.Lang.Core.LanguageManager.Instance[(int)TypeTransEnum.STR_TIT_WARNING_1], string.Format(MITEVEX.Lang.Core.LanguageManager.Instance[(int)TypeTransEnum.STR_INFO_20], MITEVEX.Lang.Core.LanguageManager.Instance[(int)TypeTransEnum.CELL_FUEL]) + "!", MITEVEX.Lang.Core.LanguageManager.Instance[(int)TypeTransEnum.STR_BUT_OK], false));
                        }
                        FuelSelected = _SessionService?.AnaSrv?.FuelCurrent;
                    }, true);
                    Busy = false;
                    OnPropertyChanged("Busy");
                    SETS_I($"Downloaded {Fuels?.Count} fuels. Selected={FuelSelected} contains={Fuels?.Contains(FuelSelected)}", "FuelsLoaded");
                }
                else if (msgPrefChanged.Status == MessagePrefsChanged.e_PrefStatus.OperatorsUpdated)
                {
                    // The index rule here is the same as in OnAppeared. The fields are written
                    // directly, so only notifications are raised and no change check runs.
                    this._Operators = new System.Collections.ObjectModel.ObservableCollection<Operator>((_SessionService?.AnaSrv.Operators) ?? new List<Operator>());
                    if (_SessionService?.AnaSrv.OperatorCurrentIndex is byte ib && ib < (_Operators?.ToList()?.Count ?? 0))
                        _OperatorSelected = ib;
                    else _OperatorSelected = -1;
                    OnPropertyChanged(nameof(Operators));
                    OnPropertyChanged(nameof(OperatorSelected));
                    SETS_I($"Operators updated", "FuelsLoaded");
                }
                else
                {//MessagePrefsChanged.e_PrefStatus.Saved
                    Busy = false;
                    OnPropertyChanged("Busy");
                    SETS_I($"Settings saved={msgPrefChanged.Status}", "FuelsLoaded");
                }
            }
            catch (Exception ex)
            {
                SETS_E("Generic", ex, "FuelsLoaded");
            }

        }
        /// <summary>
        /// Compares every editable value with the session or the stored preferences, and sets
        /// IsChanged to whether any of them differ. With no session it returns inside the try, so
        /// IsChanged is left untouched. If a check throws, IsChanged takes whatever differences
        /// were found before the throw.
        /// </summary>
        private void PreferencesChangedByUser(string caller)
        {
            bool prefChanged = false;
            try
            {
                if (_SessionService?.AnaSrv == null) return;
                if (H2AnyKind == false)
                {
                    if (_AnalysisMode?.Enum != _SessionService?.AnaSrv.DataLoggerMode)
                    {
                        prefChanged = true;
                        this.SETS_I($"[{caller}]Preference changed={prefChanged}: AnaMode {_AnalysisMode?.Enum} != {_SessionService?.AnaSrv.DataLoggerMode}", "PreferencesChangedByUser");
                    }
                }
                if (_Fuel != _SessionService?.AnaSrv.FuelCurrent) { prefChanged = true; }

                // The interval is compared only for operable modes other than periodic and
                // snapshot; periodic edits are detected through _Periodic.IsChanged further down.
                if (H2AnyKind == false)
                    if (_AnalysisMode?.Operable ?? false)
                        if (_AnalysisMode?.Enum != EllaLio.Core.Data.Analyzer.e_DataLoggerModesU.DATA_LOGGER_PERIODIC)
                            if (_AnalysisMode?.Enum != EllaLio.Core.Data.Analyzer.e_DataLoggerModesU.DATA_LOGGER_SNAPSHOT)
                                if (_DataLoggerInterval != _SessionService?.AnaSrv.DataLoggerInterval) { prefChanged = true; }
                if (_Prefs.Get<Prefs.APP_ANALYSIS_TEXTUAL>(true) != AnalysisValueData) { prefChanged = true; }
                // The unit is compared here only on Windows; off Windows, the same comparison is
                // made by PreferenceChangedByAppRestrictions, because the unit is forced to
                // seconds there.
                if (H2AnyKind == false)
                    if (_AnalysisMode?.Operable ?? false)
                        if (_AnalysisMode?.Enum != EllaLio.Core.Data.Analyzer.e_DataLoggerModesU.DATA_LOGGER_PERIODIC)
                            if (_AnalysisMode?.Enum != EllaLio.Core.Data.Analyzer.e_DataLoggerModesU.DATA_LOGGER_SNAPSHOT)
                                if (_UtilInfo?.RuntimePlatform == AASW15.Interfaces.e_RuntimePlatform.Windows)
                                    if (_DataLoggerTimeUnit != _SessionService?.AnaSrv.DataLoggerIntervalUnit) { prefChanged = true; }
                if (H2AnyKind == false)
                    if (_AnalysisMode?.Operable ?? false)
                        if (_AnalysisMode?.Enum != EllaLio.Core.Data.Analyzer.e_DataLoggerModesU.DATA_LOGGER_PERIODIC)
                            if (_AnalysisMode?.Enum != EllaLio.Core.Data.Analyzer.e_DataLoggerModesU.DATA_LOGGER_SNAPSHOT)
                                if (_DataLoggerSamples != _SessionService?.AnaSrv.DataLoggerSamples) { prefChanged = true; }

                if (H2AnyKind == false)
                    if (_Periodic?.IsChanged ?? false) { prefChanged = true; }
                // The PC-mode preference is compared only when the session's mode is not periodic.
                if (H2AnyKind == false)
                    if (_SessionService?.AnaSrv.DataLoggerMode != EllaLio.Core.Data.Analyzer.e_DataLoggerModesU.DATA_LOGGER_PERIODIC)
                        if (_AnalysisMode?.PcMode != _Prefs.Get<Prefs.APP_DATALOGGER_PC>(false)) prefChanged = true;
                if (_OperatorSelected != _SessionService?.AnaSrv.OperatorCurrentIndex) prefChanged = true;

                // Efficiency is compared under the same Configuration4K2 condition under which
                // OnAppeared loads it.
                if (EllaLio.Core.Data.Analyzer.AnalyzerDataProvider.AnalyzerData?.Configuration4K2 != null)
                    if (_EngineEfficiency != EllaLio.Core.Data.Analyzer.AnalyzerDataProvider.AnalyzerData?.Configuration5?.EngineEfficiency) prefChanged = true;
                SETS_I($"[{caller}]Preference changed={prefChanged}", "PreferencesChangedByUser");
            }
            catch (Exception ex) { SETS_E($"[{caller}]Generic", ex, "PreferencesChangedByUser"); }
            IsChanged = prefChanged;
        }

        /// <summary>
        /// Detects differences that the app imposes rather than the user. Off Windows, a session
        /// unit other than the forced seconds counts. For non-H2 analyzers, a session memory
        /// position other than 1 counts too, since SaveSettings always writes MemorySlotNumber as
        /// MEMORY_SLOT_BUFFER. Either one makes SaveSettings upload even when IsChanged is false.
        /// </summary>
        private bool PreferenceChangedByAppRestrictions()
        {
            if (this.H2AnyKind == false)
                if (_AnalysisMode?.Operable ?? false)
                    if (_AnalysisMode?.Enum != EllaLio.Core.Data.Analyzer.e_DataLoggerModesU.DATA_LOGGER_PERIODIC)
                        if (_AnalysisMode?.Enum != EllaLio.Core.Data.Analyzer.e_DataLoggerModesU.DATA_LOGGER_SNAPSHOT)
                            if (_UtilInfo?.RuntimePlatform != AASW15.Interfaces.e_RuntimePlatform.Windows)//Not Windows
                                if (DataLoggerTimeUnit != _SessionService?.AnaSrv.DataLoggerIntervalUnit) { return true; }
            if (this.H2AnyKind == false)
                if (_SessionService?.AnaSrv.MemoryPositionKx != 1) return true;//Slot is buffer
            return false;
        }

        /// <summary>
        /// Every log line is prefixed with the caller and the OBJECTID value, so lines from
        /// different instances can be told apart. Most calls pass the method name explicitly rather
        /// than relying on CallerMemberName.
        /// </summary>
        private void SETS_I(string message, [CallerMemberName] string caller = nameof(SETS_I))
        {
            MITEVEX.Utility.Core.Logger.I(caller + "[" + OBJECTID.ToString() + "]: " + message, nameof(SETS_I));
        }

        /// <summary>
        /// Same prefix as SETS_I, joined with "." instead of ": ", with an optional exception
        /// passed to the error logger.
        /// </summary>
        private void SETS_E(string message, Exception? ex = null, [CallerMemberName] string caller = nameof(SETS_E))
        {
            MITEVEX.Utility.Core.Logger.E(caller + "[" + OBJECTID.ToString() + "]." + message, ex, nameof(SETS_E));
        }
        #endregion
    }
}
