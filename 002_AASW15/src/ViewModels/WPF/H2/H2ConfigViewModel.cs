/*
 * A view model for editing an analyzer's K2 configuration settings and its dealer-enabled parts.
 * The constructor copies the current analyzer data into an editable AnalyzerConfigurationH2 and a
 * copy of Configuration2. Bound properties read and write those working copies and raise change
 * notifications for themselves and for IsChanged. SaveCommand sends any dealer-part edits and then
 * the configuration through the session service, clears the change flag and returns to the root
 * page. OnDisappearing asks whether to save when edits are still pending and, on yes, runs the
 * same command.
 */
using System.Linq;
using Microsoft.Maui.Controls;
using AASW15.Functions;
using AASW15.Interfaces;
using AASW15.Models;
using AASW15.Services;
using System.Collections.Generic;
using System;
using EllaLio.Core.Data.Analyzer;
using EllaLio.Core.Data.Models;
using EllaLio.Core.K2.Data.Analyzer;
using EllaLio.Core.K2.Report;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Extensions.Logging;
using MITEVEX.Lang;
using MITEVEX.Lang.Core;
using MITEVEX.Utility.Core;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;

namespace AASW15.ViewModels.WPF.H2
{
    public class H2ConfigViewModel : BaseContentViewModel
    {
        #region Constructor

        /// <summary>
        /// Builds every working copy once, at construction; edits stay in these copies and do not
        /// reach the analyzer until SaveCommand runs.
        /// </summary>
        public H2ConfigViewModel(ILoggerFactory logP, IUtilInfo util, IShellNavigationService navigation, IMessenger messenger, IPrefService prefs, IUIService uiService, IUIDialog dialog, IVComService vcomService)
             : base(logP, navigation, util, messenger, prefs, uiService, dialog, vcomService, true)
        {
            HeaderText = LanguageManager.Instance[(int)TranslatorEnum.T_K2PARAMS_CONFIGURATION_TITLE, false];
            FooterVisibled = false;

            IsBusy = false;

            // The probe switch choices are fixed here, and the get-only list is bound as the
            // selection source for SwitchProbeSelected.
            SwitchProbes = K2Configuration4.SwitchProbes();

            HeatedProbeMUs = Configuration5.TemperatureUnits;

            // The allowed heated probe range follows the analyzer's temperature unit, so the
            // limits bound to the editor use the same unit as the value HeatedProbeT displays.
            if (AnalyzerDataProvider.AnalyzerData.Configuration5.UnitT == UNIT_TEMP_ENUM.T_F)
            {
                HeatedProbeTMin = Configuration5.MIN_F;
                HeatedProbeTMax = Configuration5.MAX_F;
            }
            else
            {
                HeatedProbeTMin = Configuration5.MIN_C;
                HeatedProbeTMax = Configuration5.MAX_C;
            }

            // Takes a snapshot of the live Configuration4K2 and Configuration6K2 values, including
            // both 4-20 mA output sources. Every setter below writes to this object instead of to
            // AnalyzerDataProvider, so the live data stays untouched while the user edits.
            _ConfigH2 = new AnalyzerConfigurationH2(
                AnalyzerDataProvider.AnalyzerData.Configuration4K2.GasLineSwitchMode,
                        AnalyzerDataProvider.AnalyzerData.Configuration4K2.GasLineSwitchTimeMin,
                        AnalyzerDataProvider.AnalyzerData.Configuration4K2.PeltierOn,
                        AnalyzerDataProvider.AnalyzerData.Configuration4K2.HeatedProbeOn,
                        AnalyzerDataProvider.AnalyzerData.Configuration4K2.HeatedProbeT,
                        AnalyzerDataProvider.AnalyzerData.Configuration4K2.AutozeroAuto,
                        AnalyzerDataProvider.AnalyzerData.Configuration4K2.AutozeroAutoCycleMin,
                        AnalyzerDataProvider.AnalyzerData.Configuration4K2.ModbusSpeed,
                        AnalyzerDataProvider.AnalyzerData.Configuration4K2.ModbusAddress,
                        AnalyzerDataProvider.AnalyzerData.Configuration4K2.ModbusDelay,
                        AnalyzerDataProvider.AnalyzerData.Configuration4K2.ModbusParity,
                        AnalyzerDataProvider.AnalyzerData.Configuration6K2.Out_4_20mA,
                        AnalyzerDataProvider.AnalyzerData.Configuration6K2.Out_4_20mA_list2,
                        AnalyzerDataProvider.AnalyzerData.Configuration4K2.AutoZeroAfterStandBy,
                        AnalyzerDataProvider.AnalyzerData.Configuration4K2.InputStandByH2,
                        AnalyzerDataProvider.AnalyzerData.Configuration4K2.AlarmsDuringStandBy,
                        AnalyzerDataProvider.AnalyzerData.Configuration4K2.DilutionPumpForO2Autozero,
                        AnalyzerDataProvider.AnalyzerData.Configuration4K2.AutozeroAtStartup,
                        AnalyzerDataProvider.AnalyzerData.Configuration4K2.AutozeroInstant
                        );

            // Offers only these four parities, labelled with fixed English text rather than
            // translated strings. ModbusParitySelected maps any other stored parity to None so the
            // selection always matches an item in this list.
            ModbusParities = new List<EnumTrans<MODBUS_PARITY_ENUM>>
            {
                new EnumTrans<MODBUS_PARITY_ENUM>() { @Enum = MODBUS_PARITY_ENUM.MODBUS_PARITY_MARK, Trans = "Mark" },
                new EnumTrans<MODBUS_PARITY_ENUM>() { @Enum = MODBUS_PARITY_ENUM.MODBUS_PARITY_EVEN, Trans = "Even" },
                new EnumTrans<MODBUS_PARITY_ENUM>() { @Enum = MODBUS_PARITY_ENUM.MODBUS_PARITY_ODD, Trans = "Odd" },
                new EnumTrans<MODBUS_PARITY_ENUM>() { @Enum = MODBUS_PARITY_ENUM.MODBUS_PARITY_NONE, Trans = "None" },
            };

            // _Manuf keeps a reference to the live Configuration0 and only supplies the enable
            // flags. _C02 is a copy of Configuration2 that the dealer-part setters change, and
            // DealerPartsChanged compares it with the live Configuration2.
            _Manuf = AnalyzerDataProvider.AnalyzerData.Configuration0;
            _C02 = AnalyzerDataProvider.AnalyzerData.Configuration2.Copy();

            H2S_I("Done");
        }

        #endregion

        #region Methods

        /// <summary>
        /// This is async void, so the try/catch is the only thing that catches failures from the
        /// prompt or the save. Errors are logged, not rethrown.
        /// </summary>
        public override async void OnDisappearing()
        {
            try
            {
                base.OnDisappearing();
                // Prompts only when IsChanged is true. A Yes answer starts SaveCommand. That
                // command was built from a parameterless lambda, so the false argument is not
                // used, and Execute returns at the command's first await, before the save has
                // finished.
                if (IsChanged)
                {
                    if (await this.PromptDisplayOnMainThread(
                        new AlertMessage(LanguageManager.Instance[(int)TranslatorEnum.T_PREFERENCES_TITLE],
                                            LanguageManager.Instance[(int)TranslatorEnum.T_PREFERENCE_SAVE_SETTINGS],
                                            LanguageManager.Instance[(int)TranslatorEnum.AC_YES],
                                            LanguageManager.Instance[(int)TranslatorEnum.AC_NO],
                                            false)))
                    {
                        this.SaveCommand.Execute(false);
                    }
                }
            }
            catch (Exception ex)
            {
                H2S_E("Generic", ex, nameof(OnDisappearing));
            }
        }

        /// <summary>
        /// CallerMemberName fills in the calling member's name, so log lines read as "Caller:
        /// message". Calls that pass a second string argument replace that caller name.
        /// </summary>
        private void H2S_I(string message, [CallerMemberName] string caller = nameof(H2S_I))
        {
            Logger.I($"{caller}: {message}", nameof(H2S_I));
        }

        /// <summary>
        /// Same as H2S_I but at error level, with an optional exception. Here the caller and
        /// message are joined with a dot.
        /// </summary>
        private void H2S_E(string message, Exception ex = null, [CallerMemberName] string caller = nameof(H2S_E))
        {
            Logger.E($"{caller}.{message}", ex, nameof(H2S_E));
        }

        #endregion

        #region Properties

        private AnalyzerConfigurationH2 _ConfigH2;
        private Configuration02 _Manuf;
        private Configuration02 _C02;

        public bool IsBusy { get; set; }
        /// <summary>
        /// True only when H2AnyKind is set and H2Periodic returns false for it. L1L2 adds the same
        /// H2Periodic check to the H20021/H20010 test.
        /// </summary>
        public bool H2CsvMode { get { return H2AnyKind && !PrefProvider.Instance.H2Periodic(H2AnyKind); } }
        public bool L1L2 { get { return (H20021 || H20010) && !PrefProvider.Instance.H2Periodic(H2AnyKind); } }
        /// <summary>
        /// The null-conditional makes a missing Configuration2K2 compare as null, which is not
        /// equal to 1, so the result is false instead of an exception.
        /// </summary>
        public bool Peltier { get { return AnalyzerDataProvider.AnalyzerData.Configuration2K2?.Peltier == 1; } }

        /// <summary>
        /// Pending edits are either flagged by the working configuration object or seen as a
        /// difference in the dealer parts. The setters raise IsChanged so that bindings re-read
        /// this computed value.
        /// </summary>
        public override bool IsChanged
        {
            get
            {
                return _ConfigH2.IsChanged || DealerPartsChanged;
            }
        }

        public bool AutoZeroAfterStandBy
        {
            // The byte-backed flags store 1 for true and 0 for false. Their getters compare with
            // 1, so any other stored byte reads as false.
            get { return _ConfigH2.AutoZeroAfterStandBy == 1; }
            set { _ConfigH2.AutoZeroAfterStandBy = (byte)(value ? 1 : 0); OnPropertyChanged(nameof(AutoZeroAfterStandBy)); OnPropertyChanged(nameof(IsChanged)); }
        }

        public bool InputRelePresent
        {
            get
            {
                return H20020 || H20021;
            }
        }

        public bool InputStandBy
        {
            get { return _ConfigH2.InpuStandBy == 1; }
            set { _ConfigH2.InpuStandBy = (byte)(value ? 1 : 0); OnPropertyChanged(nameof(InputStandBy)); OnPropertyChanged(nameof(IsChanged)); }
        }

        public bool AlarmsDuringStandBy
        {
            get { return _ConfigH2.AlarmsDuringStandBy == 1; }
            set { _ConfigH2.AlarmsDuringStandBy = (byte)(value ? 1 : 0); OnPropertyChanged(nameof(AlarmsDuringStandBy)); OnPropertyChanged(nameof(IsChanged)); }
        }

        public bool AutozeroO2WithDilutor
        {
            get { return _ConfigH2.AutozeroO2WithDilutor == 1; }
            set { _ConfigH2.AutozeroO2WithDilutor = (byte)(value ? 1 : 0); OnPropertyChanged(nameof(AutozeroO2WithDilutor)); OnPropertyChanged(nameof(IsChanged)); }
        }

        public bool AutozeroAtStartup
        {
            get { return _ConfigH2.AutozeroAtStartup; }
            // This setter raises notifications for AutozeroInstant and IsChanged, and not for
            // AutozeroAtStartup.
            set { _ConfigH2.AutozeroAtStartup = value ? true : false; OnPropertyChanged(nameof(AutozeroInstant)); OnPropertyChanged(nameof(IsChanged)); }
        }

        public bool AutozeroInstant
        {
            get { return _ConfigH2.AutozeroInstant == 1; }
            set { _ConfigH2.AutozeroInstant = (byte)(value ? 1 : 0); OnPropertyChanged(nameof(AutozeroInstant)); OnPropertyChanged(nameof(IsChanged)); }
        }

        public List<EnumTrans<GAS_LINE_ENUM>> SwitchProbes { get; }

        public GAS_LINE_ENUM SwitchProbeSelected
        {
            get { return _ConfigH2.ProbeSwitchMode; }
            // Changing the switch mode also raises SwitchProbeTimeVisible, because the time field
            // is only shown when the mode is GAS_LINE_T.
            set
            {
                _ConfigH2.ProbeSwitchMode = value;
                OnPropertyChanged(nameof(SwitchProbeSelected));
                OnPropertyChanged(nameof(SwitchProbeTimeVisible));
                OnPropertyChanged(nameof(IsChanged));
            }
        }

        public ushort SwitchProbeTimeMin
        {
            get { return _ConfigH2.ProbeSwitchTimeMin; }
            set { _ConfigH2.ProbeSwitchTimeMin = value; OnPropertyChanged(nameof(SwitchProbeTimeMin)); OnPropertyChanged(nameof(IsChanged)); }
        }

        public bool SwitchProbeTimeVisible
        {
            get { return SwitchProbeSelected == GAS_LINE_ENUM.GAS_LINE_T; }
        }

        public bool PeltierOn
        {
            get { return _ConfigH2.PeltierOn == 1; }
            set { _ConfigH2.PeltierOn = (byte)(value ? 1 : 0); OnPropertyChanged(nameof(PeltierOn)); OnPropertyChanged(nameof(IsChanged)); }
        }

        public bool HeatedProbeOn
        {
            get { return _ConfigH2.HeatedProbeOn == 1; }
            set { _ConfigH2.HeatedProbeOn = (byte)(value ? 1 : 0); OnPropertyChanged(nameof(HeatedProbeOn)); OnPropertyChanged(nameof(IsChanged)); }
        }

        public List<EnumTrans<UNIT_TEMP_ENUM>> HeatedProbeMUs { get; }

        /// <summary>
        /// Indexes HeatedProbeMUs by the numeric value of the configured unit. This needs the
        /// list's order to match the enum values, and an out-of-range value throws.
        /// </summary>
        public string HeatedProbeMU { get { return HeatedProbeMUs[(int)AnalyzerDataProvider.AnalyzerData.Configuration5.UnitT].Trans; } }

        public int HeatedProbeTMin { get; }
        public int HeatedProbeTMax { get; }

        /// <summary>
        /// The stored value is kept in the analyzer's base unit. When the unit is T_F, the getter
        /// converts it with convA1*x + convA0 and the setter applies the inverse before storing.
        /// Both directions then round to a multiple of 5.
        /// </summary>
        public ushort HeatedProbeT
        {
            get
            {
                ushort heatedProbeT = _ConfigH2.HeatedProbeT;
                if (AnalyzerDataProvider.AnalyzerData.Configuration5.UnitT == UNIT_TEMP_ENUM.T_F)
                {
                    // The ushort cast truncates the decimal result before the rounding to 5 below,
                    // so fractional degrees are dropped first.
                    heatedProbeT = (ushort)((decimal)_ConfigH2.HeatedProbeT * Conversions.Unit_T.convA1[(int)AnalyzerDataProvider.AnalyzerData.Configuration5.UnitT] + Conversions.Unit_T.convA0[(int)AnalyzerDataProvider.AnalyzerData.Configuration5.UnitT]);
                }
                // An integer divided by 5.0 has a fraction of .0, .2, .4, .6 or .8 and never a
                // midpoint. So 37 gives 7.4, rounds to 7 and yields 35, while 38 gives 7.6, rounds
                // to 8 and yields 40.
                heatedProbeT = (ushort)(Math.Round(heatedProbeT / 5.0) * 5);

                return heatedProbeT;
            }
            set
            {
                if (AnalyzerDataProvider.AnalyzerData.Configuration5.UnitT == UNIT_TEMP_ENUM.T_F)
                {
                    // Subtracts the offset and divides by the factor to undo the getter's
                    // conversion. The result is truncated to ushort and then snapped to a multiple
                    // of 5, so a round trip can shift the value by up to one step.
                    value = (ushort)(((decimal)value - Conversions.Unit_T.convA0[(int)AnalyzerDataProvider.AnalyzerData.Configuration5.UnitT]) / Conversions.Unit_T.convA1[(int)AnalyzerDataProvider.AnalyzerData.Configuration5.UnitT]);
                }
                value = (ushort)(Math.Round(value / 5.0) * 5);
                _ConfigH2.HeatedProbeT = value;
                OnPropertyChanged(nameof(HeatedProbeT));
                OnPropertyChanged(nameof(IsChanged));
            }
        }

        public bool AutoAutozeroOn
        {
            get { return _ConfigH2.AutoAutozeroOn; }
            set { _ConfigH2.AutoAutozeroOn = value; OnPropertyChanged(nameof(AutoAutozeroOn)); OnPropertyChanged(nameof(IsChanged)); }
        }

        public ushort AutoAutozeroMin
        {
            // The getter also rounds, so a stored cycle that is not a multiple of 5 displays as
            // the nearest one, for example 12 as 10, while the stored value stays unchanged until
            // the property is set.
            get { return (ushort)(Math.Round(_ConfigH2.AutoAutozeroCycleMin / 5.0) * 5); }
            set { value = (ushort)(Math.Round(value / 5.0) * 5); _ConfigH2.AutoAutozeroCycleMin = value; OnPropertyChanged(nameof(AutoAutozeroMin)); OnPropertyChanged(nameof(IsChanged)); }
        }

        /// <summary>
        /// Returns a new list on every read. 1200 and 2400 are not offered, even though the getter
        /// below can still display them.
        /// </summary>
        public List<string> ModbusSpeeds { get { return new List<string>() { "4800", "9600", "19200", "38400" }; } }
        public List<EnumTrans<MODBUS_PARITY_ENUM>> ModbusParities { get; }

        public string ModbusSpeed
        {
            get
            {
                // A stored baud rate outside the known enum values displays as an empty string.
                switch (_ConfigH2.ModbusSpeed)
                {
                    case MODBUS_BAUD_ENUM.MODBUS_BAUD_1200: return "1200";
                    case MODBUS_BAUD_ENUM.MODBUS_BAUD_2400: return "2400";
                    case MODBUS_BAUD_ENUM.MODBUS_BAUD_4800: return "4800";
                    case MODBUS_BAUD_ENUM.MODBUS_BAUD_9600: return "9600";
                    case MODBUS_BAUD_ENUM.MODBUS_BAUD_19200: return "19200";
                    case MODBUS_BAUD_ENUM.MODBUS_BAUD_38400: return "38400";
                    default: return "";
                }
            }
            set
            {
                // Any string other than the four offered rates is stored as 9600, so an empty or
                // unknown selection sets the default rather than being rejected.
                switch (value)
                {
                    case "4800": _ConfigH2.ModbusSpeed = MODBUS_BAUD_ENUM.MODBUS_BAUD_4800; break;
                    case "9600": _ConfigH2.ModbusSpeed = MODBUS_BAUD_ENUM.MODBUS_BAUD_9600; break;
                    case "19200": _ConfigH2.ModbusSpeed = MODBUS_BAUD_ENUM.MODBUS_BAUD_19200; break;
                    case "38400": _ConfigH2.ModbusSpeed = MODBUS_BAUD_ENUM.MODBUS_BAUD_38400; break;
                    default: _ConfigH2.ModbusSpeed = MODBUS_BAUD_ENUM.MODBUS_BAUD_9600; break;
                }

                OnPropertyChanged(nameof(ModbusSpeed));
                OnPropertyChanged(nameof(IsChanged));
            }
        }

        public byte ModbusAddress
        {
            get { return _ConfigH2.ModbusAddress; }
            set { _ConfigH2.ModbusAddress = value; OnPropertyChanged(nameof(ModbusAddress)); OnPropertyChanged(nameof(IsChanged)); }
        }

        public ushort ModbusDelay
        {
            get { return _ConfigH2.ModbusDelay; }
            set { _ConfigH2.ModbusDelay = value; OnPropertyChanged(nameof(ModbusDelay)); OnPropertyChanged(nameof(IsChanged)); }
        }

        public MODBUS_PARITY_ENUM ModbusParitySelected
        {
            get
            {
                // Only the read is coerced. An unlisted stored parity still reaches the analyzer
                // unchanged unless the user selects a value, which then overwrites it.
                MODBUS_PARITY_ENUM parity = _ConfigH2.ModbusParity;
                if (parity == MODBUS_PARITY_ENUM.MODBUS_PARITY_MARK ||
                    parity == MODBUS_PARITY_ENUM.MODBUS_PARITY_EVEN ||
                    parity == MODBUS_PARITY_ENUM.MODBUS_PARITY_ODD ||
                    parity == MODBUS_PARITY_ENUM.MODBUS_PARITY_NONE) 
                {
                    return _ConfigH2.ModbusParity;
                }
                else
                {
                    return MODBUS_PARITY_ENUM.MODBUS_PARITY_NONE;
                }

            }
            set { _ConfigH2.ModbusParity = value; OnPropertyChanged(nameof(ModbusParitySelected)); OnPropertyChanged(nameof(IsChanged)); }
        }

        /// <summary>
        /// Rebuilt on each read from the dealer preference and the live analyzer data, then boxed
        /// to object so it can serve as a generic picker source for the eight Out420 selectors.
        /// </summary>
        public List<object> AvailableMeasures
        {
            get
            {
                return K2Configuration6.AnalysisListTrans(
                    PrefProvider.Instance.DealerLastRemember,
                    new K2ReportStringsManager(PrefProvider.Instance.DealerLastRemember),
                    AnalyzerDataProvider.AnalyzerData,
                    true, true, H2AnyKind).ToList<object>();
            }
        }

        /// <summary>
        /// Out420_1 to Out420_8 each map one-to-one onto an output field of the working
        /// configuration and follow the same setter pattern as the other settings.
        /// </summary>
        public ANALYSIS_LIST_ENUM Out420_1
        {
            get { return _ConfigH2.Out_4_20mA_1; }
            set { _ConfigH2.Out_4_20mA_1 = value; OnPropertyChanged(nameof(Out420_1)); OnPropertyChanged(nameof(IsChanged)); }
        }

        public ANALYSIS_LIST_ENUM Out420_2
        {
            get { return _ConfigH2.Out_4_20mA_2; }
            set { _ConfigH2.Out_4_20mA_2 = value; OnPropertyChanged(nameof(Out420_2)); OnPropertyChanged(nameof(IsChanged)); }
        }

        public ANALYSIS_LIST_ENUM Out420_3
        {
            get { return _ConfigH2.Out_4_20mA_3; }
            set { _ConfigH2.Out_4_20mA_3 = value; OnPropertyChanged(nameof(Out420_3)); OnPropertyChanged(nameof(IsChanged)); }
        }

        public ANALYSIS_LIST_ENUM Out420_4
        {
            get { return _ConfigH2.Out_4_20mA_4; }
            set { _ConfigH2.Out_4_20mA_4 = value; OnPropertyChanged(nameof(Out420_4)); OnPropertyChanged(nameof(IsChanged)); }
        }

        public ANALYSIS_LIST_ENUM Out420_5
        {
            get { return _ConfigH2.Out_4_20mA_5; }
            set { _ConfigH2.Out_4_20mA_5 = value; OnPropertyChanged(nameof(Out420_5)); OnPropertyChanged(nameof(IsChanged)); }
        }

        public ANALYSIS_LIST_ENUM Out420_6
        {
            get { return _ConfigH2.Out_4_20mA_6; }
            set { _ConfigH2.Out_4_20mA_6 = value; OnPropertyChanged(nameof(Out420_6)); OnPropertyChanged(nameof(IsChanged)); }
        }

        public ANALYSIS_LIST_ENUM Out420_7
        {
            get { return _ConfigH2.Out_4_20mA_7; }
            set { _ConfigH2.Out_4_20mA_7 = value; OnPropertyChanged(nameof(Out420_7)); OnPropertyChanged(nameof(IsChanged)); }
        }

        public ANALYSIS_LIST_ENUM Out420_8
        {
            get { return _ConfigH2.Out_4_20mA_8; }
            set { _ConfigH2.Out_4_20mA_8 = value; OnPropertyChanged(nameof(Out420_8)); OnPropertyChanged(nameof(IsChanged)); }
        }

        /// <summary>
        /// These gates compare the session's firmware version with float literals. The autozero
        /// disable option needs at least 1.35 and the instant autozero option needs at least 1.38.
        /// </summary>
        public bool AZDisableable { get { return _SessionService.FirmwareVersion >= 1.35f; } }
        public bool AZInstanteable { get { return _SessionService.FirmwareVersion >= 1.38f; } }

        /// <summary>
        /// The manufacturer flag decides whether the dealer may turn the part on. The setter stores
        /// 1 only when both this flag and the requested value are true, so a request to enable a
        /// part the manufacturer has not enabled stores 0.
        /// </summary>
        public bool DilutorEnabled => _Manuf.Dilutor != 0;
        public bool Dilutor
        {
            get => _C02.Dilutor != 0;
            set
            {
                _C02.Dilutor = DilutorEnabled && value ? (byte)1 : (byte)0;
                // Only IsChanged is raised and not Dilutor itself, so a binding to Dilutor does
                // not re-read the forced 0 value after a rejected enable.
                RaisePropertyChanged(nameof(IsChanged));
            }
        }

        /// <summary>
        /// The new modifier hides a base member with the same name. It is true only when the
        /// manufacturer data is a K2Configuration2 with a nonzero Peltier byte.
        /// </summary>
        public new bool PeltierEnabled => _Manuf is K2Configuration2 manCfg2 && manCfg2.Peltier != 0;

        public bool PeltierDealer
        {
            get
            {
                // When the copied configuration is not a K2Configuration2, this getter reads false
                // and the setter below changes nothing, though IsChanged is still raised.
                return _C02 is K2Configuration2 cfg2 && cfg2.Peltier != 0;
            }
            set
            {
                if (_C02 is K2Configuration2 cfg2)
                {
                    cfg2.Peltier = (byte)(PeltierEnabled && value ? 1 : 0);
                }
                RaisePropertyChanged(nameof(IsChanged));
            }
        }

        public bool EvalveEnabled => _Manuf.EvalvFlue != 0;
        public bool Evalve
        {
            get => _C02.EvalvFlue != 0;
            set
            {
                _C02.EvalvFlue = EvalveEnabled && value ? (byte)1 : (byte)0;
                RaisePropertyChanged(nameof(IsChanged));
            }
        }

        /// <summary>
        /// Compares each dealer flag in the edited copy with the live Configuration2, where only a
        /// stored 1 counts as on. It returns true at the first difference among the dilutor, the
        /// flue valve and the Peltier part.
        /// </summary>
        public bool DealerPartsChanged
        {
            get
            {
                if (Dilutor != (AnalyzerDataProvider.AnalyzerData.Configuration2.Dilutor == 1)) return true;
                if (Evalve != (AnalyzerDataProvider.AnalyzerData.Configuration2.EvalvFlue == 1)) return true;
                if (PeltierDealer != (AnalyzerDataProvider.AnalyzerData.Configuration2 is K2Configuration2 cfg2 && cfg2.Peltier == 1)) return true;

                return false;
            }
        }

        #endregion


        #region Commands

        /// <summary>
        /// Being expression-bodied, this property creates a new Command on each read. The async
        /// lambda runs as a fire-and-forget action, so callers cannot await the save.
        /// </summary>
        public ICommand SaveCommand => new Command(async () =>
        {
            try
            {
                // When busy, the command logs, reports Saved with a busy reason and returns
                // without saving or navigating away.
                if (IsBusy) 
                {
                    H2S_E("Saving settings... busy", null, nameof(SaveCommand));
                    _Messenger.Send(new MessagePrefsChanged(this, MessagePrefsChanged.e_PrefStatus.Saved, "H2Settings.Save.Busy"), 0);
                    return;
                }

                // Dealer parts go first and are awaited. The result is only logged, and a false
                // result does not stop the configuration save that follows.
                if (DealerPartsChanged)
                {
                    H2S_I($"Saving dealer parts", nameof(SaveCommand));
                    bool taskResult = await _SessionService.UpdateRetailer(_C02, null);
                    H2S_I($"Dealer parts saved: {taskResult}", nameof(SaveCommand));
                }

                // IsChanged is evaluated again here after the retailer update. If there are still
                // pending changes, a saving message is broadcast and the working configuration is
                // handed to UpdateConfiguration4 without being awaited.
                if (IsChanged)
                {
                    H2S_I("Saving settings...", nameof(SaveCommand));
                    _Messenger.Send(new MessageSettingsSaving(this, $"H2Settings.Save.changed[{IsChanged.ToString()}]"), 0);
                    _SessionService.UpdateConfiguration4(_ConfigH2);
                }
                else
                {
                    H2S_I("Save settings... no changes", nameof(SaveCommand));
                    _Messenger.Send(new MessagePrefsChanged(this, MessagePrefsChanged.e_PrefStatus.Saved, "H2Settings.Save.NoChanges"), 0);
                }

                // The flag is cleared on both branches before leaving the page, so a later
                // IsChanged check does not see these edits as pending.
                _ConfigH2.IsChanged = false;

                _ConfigH2.IsChanged = false;

                // The command ends by returning to the root page whether or not anything was
                // saved.
                await _shellNavigationService.PopToRootAsync();
            }
            catch (Exception exO)
            {
                // Any exception is shown to the user with its message, and a Saved status with an
                // exception reason is still sent. In this case the command does not navigate away.
                await this.PromptDisplayOnMainThread(new AlertMessage(LanguageManager.Instance[(int)TranslatorEnum.T_Error], exO.Message, LanguageManager.Instance[(int)TranslatorEnum.AC_CONFIRM], false));
                _Messenger?.Send(new MessagePrefsChanged(this, MessagePrefsChanged.e_PrefStatus.Saved, "H2Settings.Save.Ex"));
            }
        });

        #endregion
    }
}
