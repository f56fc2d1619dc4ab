/*
 * Edits the stored periodic test settings for the H2 view by passing every bindable property
 * through to one H2PeriodicCalculator. The calculator is loaded from the APP_H2_PERIODIC
 * preference in the constructor and given a handler, so its PropertyChanged events are raised
 * again on this view model and bindings refresh. The Min/Max properties are read-only bounds for
 * the editors. Derived values such as duty cycle, total duration and CSV statistics are also
 * read-only. When the page disappears with unsaved edits, the user is asked whether to save, and
 * SaveCommand writes the calculator back into the preferences.
 */
using EllaLio.Core.K2.Data.Analyzer;
using static AASW15.Functions.Prefs;
using AASW15.Interfaces;
using AASW15.Models;
using AASW15.Services;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Extensions.Logging;
using Microsoft.Maui.Controls;
using MITEVEX.Lang;
using MITEVEX.Lang.Core;
using MITEVEX.Utility.Core;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using AASW15.Localization;

namespace AASW15.ViewModels.WPF.H2
{
    public class H2PeriodicConfigViewModel : BaseContentViewModel
    {
        /// <summary>
        /// Holds all the editable state of this view model. It is assigned once in the constructor,
        /// and every property below reads or writes it. This class never checks a value against the
        /// matching Min/Max itself.
        /// </summary>
        private H2PeriodicCalculator _Periodic;
        public H2PeriodicConfigViewModel(ILoggerFactory logP, IUtilInfo util, IShellNavigationService navigation, IMessenger messenger, IPrefService prefs, IUIService uiService, IUIDialog dialog, IVComService vcomService)
            : base(logP, navigation, util, messenger, prefs, uiService, dialog, vcomService, true)
        {
            HeaderText = LanguageManager.Instance[3255];
            FooterVisibled = false;
            IsBusy = false;
            // Load receives both the stored preference value and Periodic_PropertyChanged. Changes
            // made inside the calculator therefore reach the view through this class, and the
            // setters below need no notification of their own.
            _Periodic = H2PeriodicCalculator.Load(_Prefs.Get<APP_H2_PERIODIC>(), Periodic_PropertyChanged);
            PERIODIC_I($"CTOR.Done");
        }

        /// <summary>
        /// Re-raises the calculator's event args unchanged. A binding updates only if the
        /// calculator's property name matches a property name on this class, so renaming either
        /// side breaks that link.
        /// </summary>
        private void Periodic_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnPropertyChanged(e);
        }

        /// <summary>
        /// The method is async void, so the try block is the only place that catches failures from
        /// the awaited prompt. base.OnDisappearing runs before the question is asked, which means
        /// the prompt appears as the page is leaving.
        /// </summary>
        public override async void OnDisappearing()
        {
            try
            {
                base.OnDisappearing();

                // IsChanged comes from the calculator, so the prompt appears only when the
                // calculator reports unsaved edits.
                if (IsChanged == true)
                {
                    // A true result from the prompt means the user confirmed, and only then is the
                    // save run. Declining leaves the preferences as they were.
                    if (await PromptDisplayOnMainThread(new AlertMessage(LanguageManager.Instance[2900],
                                                                         LanguageManager.Instance[3243],
                                                                         LanguageManager.Instance[47],
                                                                         LanguageManager.Instance[LangID.CANCEL],
                                                                         false)))
                    {
                        // The argument false is ignored, because the command wraps a parameterless
                        // action.
                        SaveCommand.Execute(false);
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures while leaving the page are only logged and are not shown to the user.
                Logger.E("MLVM.Disapp.Generic", ex);
            }
        }

        /// <summary>
        /// IsBusy is a plain auto-property with no change notification. The constructor sets it to
        /// false.
        /// </summary>
        public bool IsBusy { get; set; }

        /// <summary>
        /// Supplies the translated choices of gas line mode for a picker. The selected one is bound
        /// through InputMode.
        /// </summary>
        public List<EnumTrans<GAS_LINE_ENUM>> InputModes { get { return _Periodic.InputModes; } }

        public override bool IsChanged
        {
            get
            {
                return _Periodic.IsChanged;
            }
        }

        /// <summary>
        /// The settable properties from here on write straight into the calculator. Any change
        /// notification comes back through Periodic_PropertyChanged.
        /// </summary>
        public ushort AutoZeroMinutes
        {
            get
            {
                return _Periodic.AutoZeroMinutes;
            }
            set
            {
                _Periodic.AutoZeroMinutes = value;
            }
        }

        /// <summary>
        /// The Min/Max pairs are read-only and expose the calculator's limits so the view can bound
        /// its inputs.
        /// </summary>
        public ushort AutoZeroMinutesMin
        {
            get
            {
                return _Periodic.AutoZeroMinutesMin;
            }
        }

        public ushort AutoZeroMinutesMax
        {
            get
            {
                return _Periodic.AutoZeroMinutesMax;
            }
        }


        public ushort L1TestLengthMinutesMin
        {
            get
            {
                return _Periodic.L1TestLengthMinutesMin;
            }
        }

        public ushort L1TestLengthMinutesMax
        {
            get
            {
                return _Periodic.L1TestLengthMinutesMax;
            }
        }

        public ushort L1TestLengthMinutes
        {
            get
            {
                return _Periodic.L1TestLengthMinutes;
            }
            set
            {
                _Periodic.L1TestLengthMinutes = value;
            }
        }

        public ushort FrequencySec
        {
            get
            {
                return _Periodic.FrequencySec;
            }
            set
            {
                _Periodic.FrequencySec = value;
            }
        }

        public GAS_LINE_ENUM InputMode
        {
            get
            {
                return _Periodic.InputMode;
            }
            set
            {
                _Periodic.InputMode = value;
            }
        }

        /// <summary>
        /// L2Visible is derived inside the calculator and has no setter. Views bind to it to show
        /// or hide the second-line settings.
        /// </summary>
        public bool L2Visible
        {
            get
            {
                return _Periodic.L2Visible;
            }
        }

        public string LineMode { get { return _Periodic.LineMode; } }

        public bool L1L2Clean
        {
            get
            {
                return _Periodic.L1L2Clean;
            }
            set
            {
                _Periodic.L1L2Clean = value;
            }
        }

        public ushort L2TestLengthMinutesMin
        {
            get
            {
                return _Periodic.L2TestLengthMinutesMin;
            }
        }

        public ushort L2TestLengthMinutesMax
        {
            get
            {
                return _Periodic.L2TestLengthMinutesMax;
            }
        }

        public ushort L2TestLengthMinutes
        {
            get
            {
                return _Periodic.L2TestLengthMinutes;
            }
            set
            {
                _Periodic.L2TestLengthMinutes = value;
            }
        }

        public ushort CleanMinutesMin
        {
            get
            {
                return _Periodic.CleanMinutesMin;
            }
        }

        public ushort CleanMinutesMax
        {
            get
            {
                return _Periodic.CleanMinutesMax;
            }
        }

        public ushort CleanMinutes
        {
            get
            {
                return _Periodic.CleanMinutes;
            }
            set
            {
                _Periodic.CleanMinutes = value;
            }
        }

        public ushort PauseMinutesMin
        {
            get
            {
                return _Periodic.PauseMinutesMin;
            }
        }

        public ushort PauseMinutesMax
        {
            get
            {
                return _Periodic.PauseMinutesMax;
            }
        }

        public ushort PauseMinutes
        {
            get
            {
                return _Periodic.PauseMinutes;
            }
            set
            {
                _Periodic.PauseMinutes = value;
            }
        }

        /// <summary>
        /// DutyCycleMinutes and DutyCycleStats are computed by the calculator from the other
        /// settings and cannot be set here.
        /// </summary>
        public ushort DutyCycleMinutes
        {
            get
            {
                return _Periodic.DutyCycleMinutes;
            }
        }

        public string DutyCycleStats
        {
            get
            {
                return _Periodic.DutyCycleStats;
            }
        }

        public ushort CyclesMin
        {
            get
            {
                return _Periodic.CyclesMin;
            }
        }

        public ushort CyclesMax
        {
            get
            {
                return _Periodic.CyclesMax;
            }
        }

        /// <summary>
        /// Cycles is the editable count. CyclesTotalDuration below is its derived text.
        /// </summary>
        public ushort Cycles
        {
            get
            {
                return _Periodic.Cycles;
            }
            set
            {
                _Periodic.Cycles = value;
            }
        }

        public string CyclesTotalDuration
        {
            get
            {
                return _Periodic.CyclesTotalDuration;
            }
        }

        /// <summary>
        /// The CSV statistics are read-only figures computed by the calculator, and they change as
        /// CSVSamplesPerFile and the cycle settings change.
        /// </summary>
        public int CSVFilesGeneratedStatistic
        {
            get
            {
                return _Periodic.CSVFilesGeneratedStatistic;
            }
        }

        public int CSVSamplesGeneratedStatistic { 
            get
            {
                return _Periodic.CSVSamplesGeneratedStatistic;
            }
        }

        public bool StartDateEnabled
        {
            get
            {
                return _Periodic.StartDateEnabled;
            }
            set
            {
                _Periodic.StartDateEnabled = value;
            }
        }

        public int CSVSamplesPerFile
        {
            get
            {
                return _Periodic.CSVSamplesPerFile;
            }
            set
            {
                _Periodic.CSVSamplesPerFile = value;
            }
        }

        public string CSVSeparator
        {
            get
            {
                return _Periodic.CSVSeparator;
            }
            set
            {
                _Periodic.CSVSeparator = value;
            }
        }

        /// <summary>
        /// StartDate is nullable, and whether it is used is controlled separately by
        /// StartDateEnabled.
        /// </summary>
        public DateTime? StartDate
        {
            get
            {
                return _Periodic.StartDate;
            }
            set
            {
                _Periodic.StartDate = value;
            }
        }

        /// <summary>
        /// A new Command is built on every read. Save writes the calculator into _Prefs. If Save
        /// throws, the exception message is shown in an alert rather than logged, and the prefs may
        /// already be partly written depending on the calculator.
        /// </summary>
        public ICommand SaveCommand
        {
            get
            {
                return new Command(async () =>
                {
                    try
                    {
                        _Periodic.Save(_Prefs);

                    }
                    catch (Exception ex)
                    {
                        await PromptDisplayOnMainThread(new AlertMessage(LanguageManager.Instance[702], ex.Message, LanguageManager.Instance[LangID.OK], false));
                    }
                });
            }
        }

        #region Log

        /// <summary>
        /// CallerMemberName fills caller with the calling member's name. For example, the
        /// constructor's call logs ".ctor: CTOR.Done" under the "PERIODIC_I" tag.
        /// </summary>
        private void PERIODIC_I(string message, [CallerMemberName] string caller = "PERIODIC_I")
        {
            Logger.I($"{caller}: {message}", "PERIODIC_I");
        }

        /// <summary>
        /// Joins the caller and the message with a dot instead of a colon, and passes the optional
        /// exception to Logger.E under the "PERIODIC_E" tag.
        /// </summary>
        private void PERIODIC_E(string message, Exception ex = null, [CallerMemberName] string caller = "PERIODIC_E")
        {
            Logger.E($"{caller}.{message}", ex, "PERIODIC_E");
        }
        
        #endregion
    }
}
