using System;
using System.Collections.Generic;
using EllaLio.Core.K2.Data.Analyzer;
using AASW15.Functions;
using AASW15.Services;
using Newtonsoft.Json;
using MITEVEX.Lang;
using MITEVEX.Utility.Core;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace AASW15.Models
{
    public class H2PeriodicCalculator : INotifyPropertyChanged
    {
        // ==== Events ====

        public event PropertyChangedEventHandler PropertyChanged;


        // ==== Properties ====

        [JsonIgnore]
        public bool IsChanged
        {
            get => _IsChanged;
            // Raises its own notification only when the flag actually flips, so repeated edits
            // notify once.
            private set
            {
                if (_IsChanged != value)
                {
                    _IsChanged = value;
                    EventTrigger();
                }
            }
        }

        /// <summary>
        /// Input modes.
        /// </summary>
        [JsonIgnore]
        public List<EnumTrans<GAS_LINE_ENUM>> InputModes { get; }

        public bool L2Visible => InputMode == GAS_LINE_ENUM.L3; // line1 + line2

        public string LineMode
        {
            get
            {
                // Any mode not listed yields an empty string; the trailing space is part of each
                // label.
                var r = "";
                switch (InputMode)
                {
                    default:
                        break;
                    case GAS_LINE_ENUM.L1:
                    case GAS_LINE_ENUM.L3:
                        r = "L1 ";
                        break;
                    case GAS_LINE_ENUM.L2:
                        r = "L2 ";
                        break;
                }
                return r;
            }
        }

        /// <summary>
        /// All values are in minutes.
        /// </summary>
        public ushort DutyCycleMinutes
        {
            get
            {
                // With the Load defaults (auto-zero 1, L1 5, L3, clean between lines, clean 1, L2
                // 5, pause 10): l1Time 6, l2Time 1 + 5 = 6, total 6 + 6 + 1 + 10 = 23 minutes.
                var l1Time = AutoZeroMinutes + L1TestLengthMinutes;
                var l2Time = L2Visible ? (L1L2Clean ? CleanMinutes : 0) + L2TestLengthMinutes : 0;
                return (ushort)(l1Time + l2Time + CleanMinutes + PauseMinutes);
            }
        }

        /// <summary>
        /// Duty cycle duration as text
        /// </summary>
        public string DutyCycleStats => DateTimeUtils.TimeSpanMinutesToString(DutyCycleMinutes);

        /// <summary>
        /// Multiplies as double so that cycles times duty cycle is not held in a ushort; defaults
        /// give 23 * 10 = 230 minutes.
        /// </summary>
        public string CyclesTotalDuration => DateTimeUtils.TimeSpanMinutesToString(DutyCycleMinutes * (double)Cycles);

        public ushort AutoZeroMinutesMin => 1;
        /// <summary>
        /// Each Max is the headroom left for that field once the rest of the duty cycle is counted;
        /// with the defaults 65535 - (23 - 1) = 65513, then capped at 10 for auto-zero.
        /// </summary>
        public ushort AutoZeroMinutesMax => (ushort)Math.Min(10, ushort.MaxValue - (DutyCycleMinutes - AutoZeroMinutes));

        public ushort L1TestLengthMinutesMin => 1;
        public ushort L1TestLengthMinutesMax => (ushort)(ushort.MaxValue - (DutyCycleMinutes - L1TestLengthMinutes));

        public ushort L2TestLengthMinutesMin => 1;
        public ushort L2TestLengthMinutesMax => (ushort)(ushort.MaxValue - (DutyCycleMinutes - L2TestLengthMinutes));

        public ushort CleanMinutesMin => 0;
        public ushort CleanMinutesMax => (ushort)(ushort.MaxValue - (DutyCycleMinutes - CleanMinutes));

        public ushort PauseMinutesMin => 0;
        public ushort PauseMinutesMax => (ushort)(ushort.MaxValue - (DutyCycleMinutes - PauseMinutes));

        public ushort CyclesMin => 1;
        public ushort CyclesMax => ushort.MaxValue;


        /// <summary>
        /// 1 - 10, in minutes
        /// </summary>
        public ushort AutoZeroMinutes
        {
            get => _AutoZeroMinutes;
            set
            {
                // The Max bound reads the other durations as they stand now, so the accepted value
                // depends on what those fields already hold.
                if (value < AutoZeroMinutesMin) value = AutoZeroMinutesMin;
                else if (value > AutoZeroMinutesMax) value = AutoZeroMinutesMax;

                // Only a real change marks the settings dirty and notifies, then refreshes the
                // duty cycle and all bounds.
                if (_AutoZeroMinutes != value)
                {
                    _AutoZeroMinutes = value;
                    IsChanged = true;
                    EventTrigger();

                    RaiseDutyCycle();
                }
            }
        }

        /// <summary>
        /// Gas line source
        /// </summary>
        public GAS_LINE_ENUM InputMode
        {
            get => _InputMode;
            set
            {
                if (_InputMode != value)
                {
                    _InputMode = value;
                    IsChanged = true;
                    EventTrigger();
                    EventTrigger(nameof(L2Visible));   // Special!
                    EventTrigger(nameof(LineMode));    // Special!

                    RaiseDutyCycle();
                }
            }
        }

        /// <summary>
        /// Not clamped, so zero can be stored; CSVSamplesGeneratedStatistic returns 0 in that case.
        /// </summary>
        public ushort FrequencySec
        {
            get => _FrequencySec;
            set
            {
                if (_FrequencySec != value)
                {
                    _FrequencySec = value;
                    IsChanged = true;
                    EventTrigger();

                    EventTrigger(nameof(CSVFilesGeneratedStatistic));
                    EventTrigger(nameof(CSVSamplesGeneratedStatistic));
                }
            }
        }

        /// <summary>
        /// 1-xx
        /// </summary>
        public ushort L1TestLengthMinutes
        {
            get => _L1TestLengthMinutes;
            set
            {
                if (value < L1TestLengthMinutesMin) value = L1TestLengthMinutesMin;
                else if (value > L1TestLengthMinutesMax) value = L1TestLengthMinutesMax;

                if (_L1TestLengthMinutes != value)
                {
                    _L1TestLengthMinutes = value;
                    IsChanged = true;
                    EventTrigger();

                    RaiseDutyCycle();
                }
            }
        }

        /// <summary>
        /// Only affects DutyCycleMinutes when L2Visible is true, where it adds one extra
        /// CleanMinutes between the lines.
        /// </summary>
        public bool L1L2Clean
        {
            get => _L1L2Clean;
            set
            {
                if (_L1L2Clean != value)
                {
                    _L1L2Clean = value;
                    IsChanged = true;
                    EventTrigger();

                    RaiseDutyCycle();
                }
            }
        }

        /// <summary>
        /// 1-xx
        /// </summary>
        public ushort L2TestLengthMinutes
        {
            get => _L2TestLengthMinutes;
            set
            {
                if (value < L2TestLengthMinutesMin) value = L2TestLengthMinutesMin;
                else if (value > L2TestLengthMinutesMax) value = L2TestLengthMinutesMax;

                if (_L2TestLengthMinutes != value)
                {
                    _L2TestLengthMinutes = value;
                    IsChanged = true;
                    EventTrigger();

                    RaiseDutyCycle();
                }
            }
        }

        public ushort CleanMinutes
        {
            get => _CleanMinutes;
            set
            {
                if (value < CleanMinutesMin) value = CleanMinutesMin;
                else if (value > CleanMinutesMax) value = CleanMinutesMax;

                if (_CleanMinutes != value)
                {
                    _CleanMinutes = value;
                    IsChanged = true;
                    EventTrigger();

                    RaiseDutyCycle();
                }
            }
        }

        public ushort PauseMinutes
        {
            get => _PauseMinutes;
            set
            {
                // Stored as given, without clamping to PauseMinutesMin or PauseMinutesMax.
                if (value != PauseMinutes)
                {
                    _PauseMinutes = value;
                    IsChanged = true;
                    EventTrigger();

                    RaiseDutyCycle();
                }
            }
        }

        /// <summary>
        /// 1-xx
        /// </summary>
        public ushort Cycles
        {
            get => _Cycles;
            set
            {
                // Values below 1 become 1; changing Cycles leaves the duty cycle unchanged, so
                // only total duration and the CSV estimates are raised.
                if (value < 1) value = 1;
                else if (value > ushort.MaxValue) value = ushort.MaxValue;

                if (_Cycles != value)
                {
                    _Cycles = value;
                    IsChanged = true;
                    EventTrigger();
                    EventTrigger(nameof(CyclesTotalDuration));

                    EventTrigger(nameof(CSVFilesGeneratedStatistic));
                    EventTrigger(nameof(CSVSamplesGeneratedStatistic));
                }
            }
        }

        public DateTime? StartDate
        {
            get => _StartDate;
            set
            {
                if (_StartDate != value)
                {
                    _StartDate = value;
                    IsChanged = true;
                    EventTrigger();
                    // StartDateEnabled is derived from StartDate being non-null, so it is notified
                    // here too.
                    EventTrigger(nameof(StartDateEnabled));
                }
            }
        }

        /// <summary>
        /// Start date enabled (uses now to initialize when enabled)
        /// </summary>
        [JsonIgnore]
        public bool StartDateEnabled
        {
            // Not serialized; only StartDate is stored, and its presence alone decides this value.
            get => StartDate != null;
            set
            {
                // Goes through the StartDate setter, which marks the settings changed and raises
                // both properties; the event below raises StartDateEnabled once more.
                if (value) StartDate = DateTime.Now;
                else StartDate = null;

                EventTrigger();
            }
        }

        /// <summary>
        /// 1 - int.max
        /// </summary>
        public int CSVSamplesPerFile
        {
            get => _CSVSamplesPerFile;
            set
            {
                // Values below 1 become 1; a change also alters the expected file count.
                if (value < 1) value = 1;
                else if (value > int.MaxValue) value = int.MaxValue;

                if (value != _CSVSamplesPerFile)
                {
                    _CSVSamplesPerFile = value;
                    IsChanged = true;
                    EventTrigger();
                    EventTrigger(nameof(CSVFilesGeneratedStatistic));
                }
            }
        }

        public string CSVSeparator
        {
            get => _CSVSeparator;
            set
            {
                if (value != _CSVSeparator)
                {
                    _CSVSeparator = value;
                    IsChanged = true;
                    EventTrigger();
                }
            }
        }

        public int CSVFilesGeneratedStatistic
        {
            get
            {
                // The constructor can store 0, so this avoids dividing by zero.
                if (CSVSamplesPerFile == 0) return 0;

                // Decimal division lets Ceiling round a partial file up: 600 samples at 250 per
                // file gives 2.4, reported as 3 files.
                return (int)Math.Ceiling(1m * CSVSamplesGeneratedStatistic / CSVSamplesPerFile);
            }
        }

        public int CSVSamplesGeneratedStatistic
        {
            get
            {
                // Only test time produces samples here; auto-zero, clean and pause minutes are not
                // counted.
                var timeInLoopPerLine = L1TestLengthMinutes + (L2Visible ? L2TestLengthMinutes : 0);
               
                // Integer arithmetic, so a remainder is dropped; defaults give 10 cycles * 10
                // minutes * 60 / 10 s = 600 samples.
                return FrequencySec == 0 ? 0 : (Cycles * timeInLoopPerLine * 60) / FrequencySec;
            }
        }


        private bool _IsChanged;
        private ushort _AutoZeroMinutes; // 1-10
        private GAS_LINE_ENUM _InputMode;
        private ushort _FrequencySec;
        private ushort _L1TestLengthMinutes; // 1-xx
        private bool _L1L2Clean;
        private ushort _L2TestLengthMinutes; // 1-xx
        private ushort _CleanMinutes;
        private ushort _PauseMinutes;
        private ushort _Cycles; // 1-xx
        private DateTime? _StartDate = null; // Date

        private int _CSVSamplesPerFile; // 1-xx
        private string _CSVSeparator; // ",", ";"


        /// <summary>
        /// Writes the backing fields directly, so no clamping and no events happen here and
        /// IsChanged stays false.
        /// </summary>
        public H2PeriodicCalculator(ushort az, GAS_LINE_ENUM im, ushort fq, ushort l1tl, bool l1l2c, ushort l2tl, ushort cl, ushort p, ushort c, int spf, string cs)
        {
            InputModes = K2DataStructs.InputModesLangs();

            _IsChanged = false;
            _AutoZeroMinutes = az;
            _InputMode = im;
            _FrequencySec = fq;
            _L1TestLengthMinutes = l1tl;
            _L1L2Clean = l1l2c;
            _L2TestLengthMinutes = l2tl;
            _CleanMinutes = cl;
            _PauseMinutes = p;
            _Cycles = c;
            _CSVSamplesPerFile = spf;
            _CSVSeparator = cs;
        }

        /// <summary>
        /// Falls back to defaults both when deserialization throws (the error is logged with the
        /// settings text) and when it yields null.
        /// </summary>
        public static H2PeriodicCalculator Load(string settings, PropertyChangedEventHandler propertyChanged)
        {
            H2PeriodicCalculator r = null;

            try
            {
                r = Utility.DeserializeObject<H2PeriodicCalculator>(settings);
            }
            catch (Exception ex)
            {
                MITEVEX.Utility.Core.Logger.E($"Load() Can't load periodic, going default.. Settings={settings}", ex, "H2Periodic");
            }

            if (r == null) // default!
            {
                // Defaults match the duty-cycle example above; CSV samples per file and separator
                // come from the general preferences.
                r = new H2PeriodicCalculator(1, GAS_LINE_ENUM.L3, 10, 5, true, 5, 1, 10, 10, PrefProvider.Instance.GeneralCSVSamplesPerFile, PrefProvider.Instance.GeneralCSVSeparator);
            }

            // The handler is attached only after the object is built, so notifications raised
            // while loading never reach the caller.
            r.PropertyChanged += propertyChanged;
            // Any setter run during deserialization may have set IsChanged, so a freshly loaded
            // object starts clean.
            r.IsChanged = false;
            return r;
        }

        public void Save(IPrefService prefs)
        {
            // Properties marked JsonIgnore (IsChanged, InputModes, StartDateEnabled) are left out
            // of the stored JSON; the dirty flag is cleared only after the write returns.
            prefs.Set<Prefs.APP_H2_PERIODIC>(Utility.SerializeObject(this));
            IsChanged = false;
        }


        /// <summary>
        /// A change to any duration moves the duty cycle, the total duration, every other field's
        /// headroom and the sample estimates, so all of them are refreshed together.
        /// </summary>
        private void RaiseDutyCycle()
        {
            EventTrigger(nameof(DutyCycleMinutes));
            EventTrigger(nameof(DutyCycleStats));
            EventTrigger(nameof(CyclesTotalDuration));
            EventTrigger(nameof(AutoZeroMinutesMax));
            EventTrigger(nameof(L1TestLengthMinutesMax));
            EventTrigger("L1L2CleanMinutesMax");
            EventTrigger(nameof(L2TestLengthMinutesMax));
            EventTrigger(nameof(CleanMinutesMax));
            EventTrigger(nameof(PauseMinutesMax));

            EventTrigger(nameof(CSVFilesGeneratedStatistic));
            EventTrigger(nameof(CSVSamplesGeneratedStatistic));
        }

        /// <summary>
        /// CallerMemberName fills in the calling property's name when no name is passed; blank
        /// names are ignored, and nothing is raised while no handler is attached.
        /// </summary>
        private void EventTrigger([CallerMemberName] string prop = "")
        {
            if (!string.IsNullOrWhiteSpace(prop)) PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(prop));
        }
    }
}
