/*
 * Lists the paired analyzer's alarms and routes add, edit and delete actions. UpdateGrid refills
 * two collections on the UI thread from AnalyzerData.AlarmsToList: Alarms, the bound list of
 * alarms whose Type is non-zero, and _AlarmsAll, which holds every slot including free ones of
 * Type 0. The grid reloads when the page appears and whenever a MessagePrefsChanged reports
 * AlarmsUpdated. Edit and add open AlarmEditViewModel with the clicked alarm or the first free
 * one, while delete sets the alarm's Type to 0 and sends a copy of the set rebuilt from
 * _AlarmsAll.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using AASW15.Functions;
using AASW15.Interfaces;
using AASW15.Models;
using AASW15.Services;
using MITEVEX.Lang;
using MITEVEX.Lang.Core;
using MITEVEX.Utility.Core;

using CommunityToolkit.Mvvm.Messaging;
using CommunityToolkit.Mvvm.Input;

using Microsoft.Maui.Controls;
using System.Windows.Input;
using EllaLio.Core.Data.Analyzer;
using AASW15.Localization;

namespace AASW15.ViewModels.WPF {
    public partial class AlarmsViewModel : BaseContentViewModel {
        /// <summary>
        /// Bound to the view and only cleared and refilled, so the view keeps the same collection
        /// instance.
        /// </summary>
        private ObservableCollection<Alarm> _Alarms;
        /// <summary>
        /// Holds free slots too, so a delete can send the complete alarm set back.
        /// </summary>
        private List<Alarm> _AlarmsAll;
        private Alarm _AlarmSelected;

        public AlarmsViewModel(ILoggerFactory logP, IUtilInfo util, IMessenger messenger, IPrefService prefs, IUIService uiService, IUIDialog dialog,
            IShellNavigationService navigation, IVComService vcomService)
            : base(logP, navigation, util, messenger, prefs, uiService, dialog, vcomService, true) {
            try {
                HeaderText = LanguageManager.Instance[590];

                /// Clear both
                _Alarms = new ObservableCollection<Alarm>();
                // Both collections must exist before UpdateGrid runs, since it only clears and
                // adds to them.
                _AlarmsAll = [];


                ///Create an array list from the parser
                UpdateGrid();
            }
            catch (Exception ex) {
                ALARM_E("Generic", ex);
            }
        }

        private void UpdateGrid() {
            UISafe(() => {
                _Alarms.Clear();
                _AlarmsAll.Clear();

                foreach (var item in AnalyzerDataProvider.AnalyzerData.AlarmsToList) {
                    // Type 0 marks a free slot, which is hidden from the grid but kept in
                    // _AlarmsAll; with 8 slots of which 3 are set, the log reads "Loaded visible 3
                    // alarms over 8".
                    if (item.Type > 0) {
                        _Alarms.Add(item);
                    }
                    _AlarmsAll.Add(item);
                }
                ALARM_I("Loaded visible " + _Alarms.Count.ToString() + " alarms over " + _AlarmsAll.Count.ToString());
            }, true);

        }

        /// <summary>
        /// Overrides
        /// </summary>
        public override void OnAppearing() {
            try {
                base.OnAppearing();

                // The grid is refreshed on every appearance and is then kept current by
                // alarm-update messages.
                UpdateGrid();

                SubscribeOnMainThread<MessagePrefsChanged>(AlarmUpdated, ToString(), true);
            }
            catch (Exception ex) {
                ALARM_E("Generic", ex);
            }
        }

        private void AlarmUpdated(MessagePrefsChanged obj) {
            try {
                // Other preference-change statuses are ignored.
                if (obj.Status == MessagePrefsChanged.e_PrefStatus.AlarmsUpdated) {
                    ALARM_I("Alarm-updated message. Reloading...");
                    UpdateGrid();
                }
            }
            catch (Exception ex) {
                ALARM_E("Generic", ex);
            }
        }

        /// <summary>
        ///     Properties
        /// </summary>
        public ObservableCollection<Alarm> Alarms => _Alarms;

        public Alarm AlarmSelected {
            get => _AlarmSelected;
            set { SetProperty(ref _AlarmSelected, value); }
        }



        /// <summary>
        /// Commands
        /// </summary>
        [RelayCommand]
        public async Task Edit(Alarm alarmClicked) {
            try {
                await NavigateTo<AlarmEditViewModel, Alarm>(alarmClicked);
            }
            catch (Exception ex) {
                ALARM_E("Generic", ex);
                await PromptDisplayOnMainThread(new AlertMessage(LanguageManager.Instance[702], ex.Message, LanguageManager.Instance[LangID.OK]));
            }
        }

        [RelayCommand]
        public async Task Delete(Alarm alarmClicked) {
            try {
                if (alarmClicked == null)
                    throw new Exception("Null alarm");
                // When alarmClicked is one of the instances UpdateGrid placed in both collections,
                // this change also reaches _AlarmsAll, so the list sent below carries the
                // deletion.
                alarmClicked.Type = 0; /// Request to delete.

                var a = AnalyzerDataProvider.AnalyzerData.Alarms.Copy();
                a.NumberSet(_AlarmsAll.ToList());
                // The grid is not reloaded here; it changes only through UpdateGrid, for example
                // when an AlarmsUpdated message arrives.
                if (await _SessionService.UpdateAlarms(a)) {
                    PromptToast(LanguageManager.Instance[76]);
                    return;
                }
                // A false result shows the generic error alert, and the alarm object keeps its
                // Type of 0.
                await PromptDisplayOnMainThread(new AlertMessage(LanguageManager.Instance[702], LanguageManager.Instance[61], LanguageManager.Instance[LangID.OK]));

            }
            catch (Exception ex) {
                ALARM_E("Generic", ex);
                await PromptDisplayOnMainThread(new AlertMessage(LanguageManager.Instance[702], ex.Message, LanguageManager.Instance[LangID.OK]));
            }
        }

        public ICommand AddAlarmCommand => new Command(async () => {
            try {
                Alarm ToEdit = null;
                /// Find first free alarm.
                foreach (var item in AnalyzerDataProvider.AnalyzerData.AlarmsToList) {
                    if (item.Type == 0) {
                        ToEdit = item;
                        break;
                    }
                }

                if (ToEdit != null) {
                    await NavigateTo<AlarmEditViewModel, Alarm>(ToEdit);
                }
                else
                    PromptToast(LanguageManager.Instance[3263]);
            }
            catch (Exception ex) {
                ALARM_E("Generic", ex);
                await PromptDisplayOnMainThread(new AlertMessage(LanguageManager.Instance[702], ex.Message, LanguageManager.Instance[LangID.OK]));
            }
        });


        /// <summary>
        /// CallerMemberName fills caller with the calling member, including from inside a lambda,
        /// so the line from UpdateGrid reads "UpdateGrid: Loaded visible ...".
        /// </summary>
        private void ALARM_I(string message, [System.Runtime.CompilerServices.CallerMemberName] string caller = "ALARM_I") {
            Logger.I($"{caller}: {message}");
        }

        /// <summary>
        /// Formats as caller.message, for example "Delete.Generic", and passes the exception on to
        /// Logger.E.
        /// </summary>
        private void ALARM_E(string message, Exception ex = null, [System.Runtime.CompilerServices.CallerMemberName] string caller = "ALARM_E") {
            Logger.E($"{caller}.{message}", ex);
        }
    }
}
