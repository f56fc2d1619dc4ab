/*
 * Builds fixed sample data for an alarms screen: a localized header and two alarm entries, exposed
 * through read-only Alarms and a settable AlarmSelected.
 */
using EllaLio.Core.Data.Analyzer;
using EllaLio.Core.Data.Analyzer.DataStructs;
using EllaLio.Core.K2.Data.Analyzer;
using AASW17.tab;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Maui.Graphics.Text;
using MITEVEX.Lang.Core;
using System;
using System.Collections.ObjectModel;

namespace AASW17.DesignData
{
    public class AlarmsViewModelDD : BaseViewModelDD
    {

        ObservableCollection<Alarm> _Alarms;
        Alarm _AlarmSelected;

        /// <summary>
        /// Setup runs inside try, so a failure is only written to the console and the object still
        /// constructs; if the header lookup throws, Alarms stays null.
        /// </summary>
        public AlarmsViewModelDD() : base()
        {
            try
            {
                HeaderText = LanguageManager.Instance[590/*Alarms*/];

                _Alarms = new ObservableCollection<Alarm>();

                // First entry: number 1, the CO reference type, VALUE_MAJOR_THAN mode, threshold
                // 120 and no relay.
                _Alarms.Add(new K2Alarm(1,
                    new SINGLE_ALARM
                    {
                        type = (byte)e_AlarmType.CO_CO_REF,
                        mode = ALARM_MODE_ENUM.VALUE_MAJOR_THAN,
                        thres = 120,
                    }, RELAY_ENUM.RELAY_NONE));
                // Second entry differs in every field: CO2 type, VALUE_MINOR_THAN mode, threshold
                // 20000 and relay 1.
                _Alarms.Add(new K2Alarm(2,
                    new SINGLE_ALARM
                    {
                        type = (byte)e_AlarmType.CO2,
                        mode = ALARM_MODE_ENUM.VALUE_MINOR_THAN,
                        thres = 20000,
                    }, RELAY_ENUM.RELAY_1));
            }
            catch (Exception ex)
            {
                Console.WriteLine("Generic " + ex?.ToString());
            }
        }

        public ObservableCollection<Alarm> Alarms => _Alarms;

        public Alarm AlarmSelected
        {
            get { return _AlarmSelected; }
            // The setter only stores the value; nothing in this class raises a change notification
            // for it.
            set
            {
                _AlarmSelected = value;
            }

        }
    }
}
