/*
 * Edits the maintenance reminder held by the session service. OnAppearing reads the enable flag,
 * the expiry date and the notice days into a backup set and an editable set, and the bound
 * properties change only the editable set. SaveCommand writes the editable set only after a
 * successful read and only when it differs from the backup. On success it copies the editable set
 * into the backup, so later saves compare against what was written. A failed read leaves
 * _ReminderIsOk false, which shows today as the expiry and blocks saving.
 */
using System;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Maui.Controls;
using AASW15.Functions;
using AASW15.Interfaces;
using AASW15.Models;
using AASW15.Services;
using EllaLio.Core.Data.Analyzer;
using MITEVEX.ACL;
using MITEVEX.J1Comm;
using MITEVEX.Lang.Core;
using MITEVEX.Utility.Core;
using AASW15.Localization;

namespace AASW15.ViewModels.WPF
{
    public class MaintenanceViewModel : BaseContentViewModel
    {
        /// <summary>
        /// This is reset to false on every appearing and set to true only once the read succeeds.
        /// </summary>
        private bool _ReminderIsOk;
        #region bkpup
        /// <summary>
        /// These backup fields hold the values last read or successfully written, and
        /// CurrentIsChanged compares the editable fields against them.
        /// </summary>
        private bool _CurrentReminderEnable;
        private UInt16 _CurrentReminderYear;
        private byte _CurrentReminderMonth;
        private byte _CurrentReminderDay;
        private byte _CurrentReminderDayNoticeBeforeToExpire;
        #endregion
        private bool _ReminderEnable;
        private UInt16 _ReminderYear;
        private byte _ReminderMonth;
        private byte _ReminderDay;
        private byte _ReminderDayNoticeBeforeToExpire;

        public MaintenanceViewModel(
        Microsoft.Extensions.Logging.ILoggerFactory logP,
        IUtilInfo util,
        IMessenger messenger,
        IPrefService prefs,
        IUIService uiService,
        IUIDialog dialog,
        IShellNavigationService navigation,
        IVComService vcomService)
        : base(logP, navigation, util, messenger, prefs, uiService, dialog, vcomService, true) { }
        public override async void OnAppearing()
        {
            try
            {
                base.OnAppearing();
                Busy = true;
                _ReminderIsOk = false;
                try
                {
                    (bool reminderEnable, ushort reminderYear, byte reminderMonth, byte reminderDay, byte dayNoticeBeforeToExpire) = await _SessionService.MaintenanceReminderRead();
                    _ReminderIsOk = true;
                    _CurrentReminderEnable = reminderEnable;
                    _CurrentReminderYear = reminderYear;
                    _CurrentReminderMonth = reminderMonth;
                    _CurrentReminderDay = reminderDay;
                    _CurrentReminderDayNoticeBeforeToExpire = dayNoticeBeforeToExpire;
                    _ReminderEnable = _CurrentReminderEnable;
                    _ReminderYear = _CurrentReminderYear;
                    _ReminderMonth = _CurrentReminderMonth;
                    _ReminderDay = _CurrentReminderDay;
                    _ReminderDayNoticeBeforeToExpire = _CurrentReminderDayNoticeBeforeToExpire;
                    // An empty property name raises a change for every property, so all bindings
                    // refresh together after the read.
                    OnPropertyChanged(string.Empty);
                }

                catch (Exception ex)
                {
                    Logger.E("MAINT.Read", ex);
                    // On a read failure the toast is shown and the fields keep whatever they held
                    // before, but saving stays blocked.
                    PromptToast(LanguageManager.Instance[61]);
                }
                Busy = false;

            }
            catch (Exception ex)
            {
                Logger.E("MAINT.Appearing.Generic", ex);
            }
        }

        public bool Retailer => LicenseLevelManager.Instance.IsRetailerOrMore;
        /// <summary>
        /// For J1 the enable switch stays hidden even for a retailer.
        /// </summary>
        public bool RemainderEnableVisible => Retailer && !J1;
        public bool RemainderEnabled
        {
            get
            {
                return _ReminderEnable;
            }
            set
            {
                SetProperty(ref _ReminderEnable, value);
            }
        }
        public System.DateTime RemainderExpire
        {
            get
            {
                // The getter falls back to now when the read failed or when the stored parts form
                // no valid date, such as month 0 or a day past the month's end; the DateTime
                // constructor then throws and the empty catch swallows it.
                DateTime result = System.DateTime.Now;
                try
                {
                    if (_ReminderIsOk)
                        result = new DateTime(_ReminderYear, _ReminderMonth, _ReminderDay);
                }
                catch { }
                return result;
            }
            // The setter raises no change notification and stores only the three date parts; the
            // time of day is dropped.
            set
            {
                _ReminderDay = (byte)value.Day;
                _ReminderMonth = (byte)value.Month;
                _ReminderYear = (ushort)value.Year;
            }
        }
        public byte RemainderNotice
        {
            get
            {
                return _ReminderDayNoticeBeforeToExpire;
            }
            set
            {
                SetProperty(ref _ReminderDayNoticeBeforeToExpire, value);
            }
        }
        public System.Windows.Input.ICommand SaveCommand => new Command(async () =>
         {
             try
             {
                 Busy = true;
                 // Nothing is written when the read failed or when all five values still match the
                 // backup. Busy is still cleared in finally.
                 if (_ReminderIsOk && CurrentIsChanged())
                 {

                     if (!await _SessionService.MaintenanceReminderWrite(_ReminderEnable, _ReminderYear, _ReminderMonth, _ReminderDay, _ReminderDayNoticeBeforeToExpire))
                     {
                         PromptToast(LanguageManager.Instance[61]);
                         Logger.E("Maint.Save failed");
                     }
                     else
                     {
                         // The backup is updated only after the write reports success, so a failed
                         // save still counts as changed on the next try.
                         _CurrentReminderEnable = _ReminderEnable;
                         _CurrentReminderYear = _ReminderYear;
                         _CurrentReminderMonth = _ReminderMonth;
                         _CurrentReminderDay = _ReminderDay;
                         _CurrentReminderDayNoticeBeforeToExpire = _ReminderDayNoticeBeforeToExpire;
                     }
                 }
             }
             catch (Exception ex)
             {
                 Logger.E("Maint.Save", ex);
                 await PromptDisplayOnMainThread(new AlertMessage(LanguageManager.Instance[702], ex.Message, LanguageManager.Instance[LangID.OK], false));
             }
             finally
             {
                 Busy = false;
             }
         });
        private bool CurrentIsChanged()
        {
            // Returns true if any one of the five editable values differs from its backup.
            return _CurrentReminderEnable != _ReminderEnable
                || _CurrentReminderYear != _ReminderYear
                || _CurrentReminderMonth != _ReminderMonth
                || _CurrentReminderDay != _ReminderDay
                || _CurrentReminderDayNoticeBeforeToExpire != _ReminderDayNoticeBeforeToExpire;
        }
    }
}
