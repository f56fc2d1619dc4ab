/*
 * Edits one alarm of the paired analyzer. Init deserializes the JSON argument into the alarm
 * subtype that matches the paired device family (K0, K2 or K6) and hands it to Prepare, which
 * keeps it and chooses a default measure. The properties then read and write straight through to
 * that alarm object, and changing Measure re-raises the dependent option lists and resets the
 * unit. SaveCommand puts the edited alarm into the analyzer's alarm list at the slot with the same
 * ID and sends a copy of the alarm set through the session service. An error alert appears when no
 * matching slot is found or the update fails.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Microsoft.Extensions.Logging;
using Microsoft.Maui.Controls;
using Newtonsoft.Json;
using AASW15.Functions;
using AASW15.Interfaces;
using AASW15.Models;
using AASW15.Services;
using MITEVEX.Lang;
using MITEVEX.Lang.Core;
using MITEVEX.Utility.Core;

using CommunityToolkit.Mvvm.Messaging;

using EllaLio.Core.Data.Analyzer;
using EllaLio.Core.K0.Data.Analyzer;
using EllaLio.Core.K2.Data.Analyzer;
using EllaLio.Core.K6.Data.Analyzer;
using AASW15.Localization;

namespace AASW15.ViewModels.WPF {
    public class AlarmEditViewModel : BaseContentViewModel<Alarm> {
        /// <summary>
        /// Fields
        /// </summary>
        private Alarm _AlarmSelected;
        private bool _SaveButtonEnabled;

        /// <summary>
        /// Constructor.
        /// </summary>
        public AlarmEditViewModel(ILoggerFactory logP, IUtilInfo util, IMessenger messenger, IPrefService prefs, IUIService uiService,
            IUIDialog dialog, IShellNavigationService navigation, IVComService vcomService)
            : base(logP, navigation, util, messenger, prefs, uiService, dialog, vcomService, true) {
            _SaveButtonEnabled = true;
        }


        public override void Init(string extra) {
            if (_SessionService.PairedDevice.Family == e_AnalyzerType.K0) {
                _AlarmSelected = JsonConvert.DeserializeObject<K0Alarm>(extra);
            }
            else if (_SessionService.PairedDevice.Family == e_AnalyzerType.K2) {
                _AlarmSelected = JsonConvert.DeserializeObject<K2Alarm>(extra);
            }
            else if (_SessionService.PairedDevice.Family == e_AnalyzerType.K6) {
                _AlarmSelected = JsonConvert.DeserializeObject<K6Alarm>(extra);
            }
            else {
                _AlarmSelected = null;
            }

            Prepare(_AlarmSelected);
        }





        public override void Prepare(Alarm alarm) {
            _AlarmSelected = alarm;

            // A Type of 0 marks a free slot, which AlarmsViewModel hands over when adding, so a
            // new alarm starts on the Enum of the second Measures entry; this needs at least two
            // entries, and going through the setter also resets Mu to 0.
            if (Measure == 0) {
                Measure = Measures[1].Enum;
            }
        }


        /// <summary>
        ///     Alarm
        /// </summary>

        public bool EditingEnabled => (Measure != 0);
        /// <summary>
        /// True only when a measure is chosen and AlarmIsOfKindOnOff reports false for it.
        /// </summary>
        public bool EditingEnabledKindOnOff => (EditingEnabled && !AnalyzerDataProvider.AnalyzerData.AlarmIsOfKindOnOff(Measure));

        public byte Measure {
            get { return _AlarmSelected.Type; }
            set {
                // Modes, Mus and both editing flags are computed from Measure, so each is
                // re-raised here; Mu is reset to 0 because the previous unit came from the old
                // measure's unit list.
                _AlarmSelected.Type = value;
                OnPropertyChanged("EditingEnabled");
                OnPropertyChanged("EditingEnabledKindOnOff");
                OnPropertyChanged("Modes");
                OnPropertyChanged("Mus");
                Mu = 0;
                OnPropertyChanged("Mu");
            }
        }

        public int Number {
            get { return _AlarmSelected.ID; }
            set { _AlarmSelected.ID = value; }
        }
        public List<EnumTrans<byte>> Measures => Alarms.Measures(AnalyzerDataProvider.AnalyzerData);

        public ALARM_MODE_ENUM Mode {
            get => _AlarmSelected.Mode;
            set { _AlarmSelected.Mode = value; }
        }
        /// <summary>
        /// Rebuilt on every read from whether the current measure is of on/off kind, which is why
        /// the Measure setter raises it.
        /// </summary>
        public List<EnumTrans<ALARM_MODE_ENUM>> Modes => Alarms.Modes(AnalyzerDataProvider.AnalyzerData.AlarmIsOfKindOnOff(Measure));


        public decimal ThresholdForHumans {
            get { return _AlarmSelected.ThresholdForHumans; }
            set { _AlarmSelected.ThresholdForHumans = value; }
        }

        public List<EnumTrans<byte>> Mus => Alarms.Mus(AnalyzerDataProvider.AnalyzerData, Measure);

        public byte Mu {
            get { return _AlarmSelected.Unit; }
            set { _AlarmSelected.Unit = value; }
        }


        public RELAY_ENUM Relay {
            get => _AlarmSelected.VolatileRelay;
            set {
                _AlarmSelected.VolatileRelay = value;
            }
        }
        public List<EnumTrans<RELAY_ENUM>> Relays => Alarms.RelaysCombo;
        public string RelayString {
            get {
                Logger.E($"Alarm {_AlarmSelected.ID} {_AlarmSelected.TypeS} --> Relay: {Relay}: trnas: {Relays[(int)Relay].Trans}");
                // Relays is indexed by the enum's numeric value, so RelaysCombo must be ordered by
                // RELAY_ENUM value; a relay whose value is 2 shows the text at index 2.
                return Relays[(int)Relay].Trans;
            }
        }

        public bool GasSwitchOnHide34 {
            get {
                // True only for relays 2 and 3 when the gas line switch mode is not ESBU2; if
                // AnalyzerData or Configuration4K2 is null, the null-conditional yields null,
                // which also differs from ESBU2, so those relays are hidden as well.
                if ((Relay == RELAY_ENUM.RELAY_2) || (Relay == RELAY_ENUM.RELAY_3)) {
                    if (AnalyzerDataProvider.AnalyzerData?.Configuration4K2?.GasLineSwitchMode != GAS_LINE_ENUM.ESBU2)
                        return true;
                }
                return false;
            }
        }

        public bool RelayShow {
            get {
                // Number 4 with H20020 always shows the relay; numbers up to 4 otherwise need
                // H20010 or H20021 and no GasSwitchOnHide34; higher numbers never show it. For
                // example, number 3 with H20010 and relay 2 under a non-ESBU2 mode gives false.
                if (Number == 4 && H20020) return true;
                else if (Number <= 4) {
                    if (H20010 || H20021) return !GasSwitchOnHide34;
                    return false;
                }
                else return false;
            }
        }


        public bool SaveButtonEnabled {
            get { return _SaveButtonEnabled; }
            set { SetProperty(ref _SaveButtonEnabled, value); }
        }

        public ICommand SaveCommand => new Command(async () => {
            try {
                // The button stays disabled during the whole save so a second tap cannot start
                // another update; the finally block re-enables it on every path, including the
                // early returns.
                SaveButtonEnabled = false;
                // An unchanged alarm returns silently with no update and no alert.
                if (_AlarmSelected.IsChanged) {
                    ///Need to set the new alarmInstead of old...
                    var newAlarmList = AnalyzerDataProvider.AnalyzerData.AlarmsToList;

                    // The list returned by AlarmsToList gets the edited alarm at the matching ID
                    // and is then written into a copy of the alarm set through NumberSet, so the
                    // update carries the edit in place of the stored alarm.
                    for (int i = 0; i < newAlarmList.Count; i++) {
                        if (newAlarmList[i].ID == _AlarmSelected.ID) {
                            newAlarmList[i] = _AlarmSelected;

                            var a = AnalyzerDataProvider.AnalyzerData.Alarms.Copy();
                            a.NumberSet(newAlarmList);

                            // On success the change flag is cleared and the method returns without
                            // an alert; a failed update, or no slot with this ID, falls through to
                            // the generic error alert.
                            if (await _SessionService.UpdateAlarms(a)) {
                                _AlarmSelected.ResetIsChanged();
                                return;
                            }
                        }
                    }
                }
                else
                    return;
                await PromptDisplayOnMainThread(new AlertMessage(LanguageManager.Instance[702], LanguageManager.Instance[61], LanguageManager.Instance[LangID.OK]));
            }
            catch (Exception ex) {
                // Any exception during the save is shown to the user with its own message instead
                // of the generic error text.
                await PromptDisplayOnMainThread(new AlertMessage(LanguageManager.Instance[702], ex.Message, LanguageManager.Instance[LangID.OK]));
            }
            finally {
                SaveButtonEnabled = true;
            }
        });
    }
}
