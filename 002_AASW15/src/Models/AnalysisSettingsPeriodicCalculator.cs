using System;
using EllaLio.Core.Data.Analyzer;
using static EllaLio.Core.Data.Analyzer.DataStructs;

namespace AASW15.Models
{
    public class AnalysisSettingsPeriodicCalculator
    {
        ushort _Samples;
        /// <summary>
        /// The SampleInterval and TCycleNext getters return these same objects, and the Set*
        /// methods and escalation change them in place instead of replacing them.
        /// </summary>
        Duration _SampleInterval;
        ushort _Cycles;
        Duration _TCycleNext;
        ushort _Repetitions;
        ushort _Autozero_m;
        ushort _Clean_m;
        bool _PeriodicScheduled;
        DateTime _PeriodicScheduledTime;

        /// <summary>
        /// The span that MaxCycles, MaxTCycleNext and MaxAutozeroOrPurgeMin divide among the
        /// cycles.
        /// </summary>
        const int SECONDS_PER_DAY = 86400;

        /// <summary>
        /// Only Clean_m and the schedule fields go through their setters here, so only the cleaning
        /// time is clamped at construction; the other values are stored as given, in their own
        /// units.
        /// </summary>
        public AnalysisSettingsPeriodicCalculator(ushort samples, ushort sampleInterval, UNIT_TIME_ENUM sampleIntervalMU, ushort cycles, ushort cycleInterval, UNIT_TIME_ENUM cycleMU, ushort repetitions, ushort autozero_m, ushort clean_m, DATE dataLoggerStart)
        {
            _Samples = samples;
            _SampleInterval = new Duration { DurationAdimensional = sampleInterval, MU = sampleIntervalMU };
            _Cycles = cycles;
            _TCycleNext = new Duration { DurationAdimensional = cycleInterval, MU = cycleMU };
            _Repetitions = repetitions;
            _Autozero_m = autozero_m;
            Clean_m = clean_m;
            bool ps;
            // The time is assigned before the flag so that a start that failed to load (MinValue,
            // flag false) is not replaced by the current time in the PeriodicScheduled setter.
            PeriodicScheduledTime = PeriodicScheduledTimeLoad(dataLoggerStart, out ps);
            PeriodicScheduled = ps;

            // The setters used above may have raised the flag, so it is cleared to make a freshly
            // built object count as unchanged.
            IsChanged = false;
        }

        /// <summary>
        /// Set by any setter or Set* method whose stored value differs; only the constructor clears
        /// it.
        /// </summary>
        public bool IsChanged { get; private set; }

        /// <summary>
        /// Numero totale di campionamenti per singolo ciclo
        /// </summary>
        public ushort Samples
        {
            get => _Samples;
            set
            {
                ushort val;
                // The cycle duty is computed with the requested count and compared in seconds.
                // Example: cycle 3600 s, clean 5 min, interval 60 s, request 100 gives 300 + 99*60
                // = 6240 > 3600, so MaxSamples (56) is stored.
                if (TCycleDuty(Autozero_m, Clean_m, value, SampleInterval).DurationSeconds > TCycleNext.DurationSeconds)
                {
                    val = MaxSamples;
                }
                else
                {
                    val = value;
                }

                if (_Samples != val)
                    IsChanged = true;

                _Samples = val;
            }
        }


        /// <summary>
        /// Intervallo tra due campionamenti all'interno di un ciclo
        /// </summary>
        public Duration SampleInterval => _SampleInterval;

        /// <summary>
        /// Numero di cicli di campionamento da produrre
        /// </summary>
        public ushort Cycles
        {
            get => _Cycles;
            set
            {
                ushort val;
                // MaxCycles depends only on TCycleNext, so this clamp ignores the samples and
                // cleaning times.
                if (value > MaxCycles)
                {
                    val = MaxCycles;
                }
                else
                {
                    val = value;
                }

                if (_Cycles != val)
                    IsChanged = true;

                _Cycles = val;
            }
        }
        /// <summary>
        /// Intervallo tra due cicli di campionamento
        /// </summary>
        public Duration TCycleNext => _TCycleNext;


        /// <summary>
        /// Numero di ripetizioni di un campionamento (in verticale)
        /// </summary>
        public ushort Repetitions
        {
            get => _Repetitions;
            set
            {
                ushort val;
                // The limit uses the current Samples and Cycles, so changing those later does not
                // shrink a stored repetition count.
                if (value > MaxRepetitions)
                {
                    val = MaxRepetitions;
                }
                else
                {
                    val = value;
                }

                if (_Repetitions != val)
                    IsChanged = true;

                _Repetitions = val;
            }
        }

        /// <summary>
        /// Durata della fase di pulizia all'inizio di ogni campionamento (lasciato per compatibilita', non utilizzato)
        /// </summary>
        public ushort Autozero_m
        {
            get => _Autozero_m;
            set
            {
                ushort val;
                // Both cleaning setters share one limit that is derived from the duty built with
                // the current autozero and cleaning values.
                if (value > MaxAutozeroOrPurgeMin)
                {
                    val = MaxAutozeroOrPurgeMin;
                }
                else
                {
                    val = value;
                }

                if (_Autozero_m != val)
                    IsChanged = true;

                _Autozero_m = val;
            }
        }
        /// <summary>
        /// Durata della fase di pulizia dopo la fine di ogni campionamento
        /// </summary>
        public ushort Clean_m
        {
            get => _Clean_m;
            set
            {
                ushort val;
                if (value > MaxAutozeroOrPurgeMin)
                {
                    val = MaxAutozeroOrPurgeMin;
                }
                else
                {
                    val = value;
                }

                if (_Clean_m != val)
                    IsChanged = true;

                _Clean_m = val;
            }
        }


        /// <summary>
        /// Data e ora di inizializzazione del logger (e di inizio campionamento periodico se impostato)
        /// </summary>
        public DateTime PeriodicScheduledTime
        {
            get => _PeriodicScheduledTime;
            set
            {
                if(_PeriodicScheduledTime != value)
                {
                    IsChanged = true;
                }
                _PeriodicScheduledTime = value;
            }
        }

        /// <summary>
        /// Programmazione del campionamento periodico
        /// </summary>
        public bool PeriodicScheduled
        {
            get => _PeriodicScheduled;
            set
            {
                if(_PeriodicScheduled != value)
                {
                    IsChanged = true;
                }
                // Turning scheduling on with no loaded start time fills in the current local time;
                // turning it off keeps the time.
                if (value && PeriodicScheduledTime == DateTime.MinValue)
                {
                    PeriodicScheduledTime = DateTime.Now;
                }
                _PeriodicScheduled = value;
            }
        }

        /// <summary>
        /// Numero massimo di campionamenti per singolo ciclo
        /// </summary>
        public ushort MaxSamples
        {
            get
            {
                // Seconds left in a cycle after autozero and cleaning, divided into intervals plus
                // one for the first reading. Example: 3600 - 300 = 3300, 3300 / 60 + 1 = 56.
                int s = TCycleNext.DurationSeconds - Autozero_m * 60 - Clean_m * 60;
                int maxSamples = (s / SampleInterval.DurationSeconds) + 1;
                if (maxSamples > 65535) maxSamples = 65535;
                return (ushort)maxSamples;
            }
        }

        /// <summary>
        /// Intervallo massimo tra due campionamenti all'interno di un ciclo
        /// </summary>
        public Duration MaxSampleInterval
        {
            get
            {
                int s = TCycleNext.DurationSeconds - Autozero_m * 60 - Clean_m * 60;
                int mit = s;//tolleranza di una durata: durata ciclo = durata pulizie + un campionamento di durata massima
                // With one sample or none there is no gap to divide, so the whole remaining time
                // is allowed. Example: 3300 s over 12 samples gives 3300 / 11 = 300 s.
                if (Samples > 1)
                    mit = s / (Samples - 1);
                return new Duration { DurationAdimensional = mit, MU = UNIT_TIME_ENUM.UNIT_TIME_s };
            }
        }

        /// <summary>
        /// Numero massimo di cicli di campionamento da produrre
        /// </summary>
        public ushort MaxCycles
        {
            get
            {
                // DurationSeconds is never below 1, so this cannot divide by zero. Example: a 3600
                // s cycle gives 24.
                int mc = SECONDS_PER_DAY / TCycleNext.DurationSeconds;
                if (mc > 65535) mc = 65535;
                return (ushort)mc;
            }
        }

        /// <summary>
        /// Intervallo massimo tra due cicli di campionamento
        /// </summary>
        public Duration MaxTCycleNext
        {
            get
            {
                // The day minus the time all cycles are busy is shared out equally, and each share
                // is added to one duty. Example: duty 3600 s and 12 cycles give rest 43200, 3600
                // per cycle, result 7200 s.
                int cd = TCycleDuty(Autozero_m, Clean_m, Samples, SampleInterval).DurationSeconds;
                int period = Cycles * cd;
                int rest = SECONDS_PER_DAY - period;
                int dc = Cycles;
                if (dc < 1) dc = 1;
                int dpc = rest / dc;
                int mctn = cd + dpc;
                return new Duration { DurationAdimensional = mctn, MU = UNIT_TIME_ENUM.UNIT_TIME_s };
            }
        }

        /// <summary>
        /// Intervallo minimo tra due cicli di campionamento
        /// </summary>
        public Duration MinTCycleNext
        {
            get
            {
                int cd = TCycleDuty(Autozero_m, Clean_m, Samples, SampleInterval).DurationSeconds;
                // One second above the duty, so a cycle always ends before the next starts.
                return new Duration { DurationAdimensional = cd + 1, MU = UNIT_TIME_ENUM.UNIT_TIME_s };//tolleranza
            }
        }

        /// <summary>
        /// Numero massimo di ripetizioni di un campionamento (in verticale)
        /// </summary>
        public ushort MaxRepetitions
        {
            get
            {
                // Readings across the day are capped at 16000. Example: 56 samples by 24 cycles is
                // 1344, giving 11; a product above 16000 gives 0.
                if (Samples * Cycles > 0)
                    return (ushort)(16000 / (Samples * Cycles));
                return 16000;
            }
        }

        /// <summary>
        /// Massimo tempo di pulizia (lasciato per compatibilita', non utilizzato)
        /// </summary>
        public ushort MaxAutozeroOrPurgeMin
        {
            get
            {
                // Same spare time per cycle as MaxTCycleNext, capped to the ushort range and
                // returned in whole minutes. Example: duty 3600 s with 12 cycles gives 3600 s, so
                // 60 minutes.
                int cd = TCycleDuty(Autozero_m, Clean_m, Samples, SampleInterval).DurationSeconds;
                int period = Cycles * cd;
                int rest = SECONDS_PER_DAY - period;
                int dc = Cycles;
                if (dc < 1) dc = 1;
                int apc = rest / dc;
                if (apc > ushort.MaxValue) apc = ushort.MaxValue;
                return (ushort)(apc / 60);
            }
        }


        /// <summary>
        /// Converts the current interval to the new unit, clamped by DurationConv to 1..65535.
        /// Example: 120 s in minutes gives 2 min. If the duty would then exceed the cycle, the
        /// largest fitting interval is stored in seconds instead.
        /// </summary>
        public void SampleIntervalSetMU(UNIT_TIME_ENUM mu)
        {
            int oldVal = SampleInterval.DurationSeconds;
            int val = SampleInterval.DurationConv(mu);
            if (TCycleDuty(Autozero_m, Clean_m, Samples, new Duration { DurationAdimensional = val, MU = mu }).DurationSeconds > TCycleNext.DurationSeconds)
            {
                _SampleInterval.DurationAdimensional = MaxSampleInterval.DurationAdimensional;
                _SampleInterval.MU = MaxSampleInterval.MU;
            }
            else
            {
                _SampleInterval.DurationAdimensional = val;
                _SampleInterval.MU = mu;
            }
            // Compared in seconds, so a unit change that keeps the same time does not count as a
            // change here; escalation may still flag it.
            if (oldVal != SampleInterval.DurationSeconds)
                IsChanged = true;
            //Escalation obbligatoria:
            EscalateSampleInterval();
        }

        /// <summary>
        /// The amount is read in the interval's current unit. When it is accepted only the number
        /// changes and the unit stays.
        /// </summary>
        public void SampleIntervalSetInterval(ushort amount)
        {
            int oldVal = SampleInterval.DurationSeconds;
            if (TCycleDuty(Autozero_m, Clean_m, Samples, new Duration { DurationAdimensional = amount, MU = SampleInterval.MU }).DurationSeconds > TCycleNext.DurationSeconds)
            {
                _SampleInterval.DurationAdimensional = MaxSampleInterval.DurationAdimensional;
                _SampleInterval.MU = MaxSampleInterval.MU;
            }
            else
            {
                _SampleInterval.DurationAdimensional = amount;
            }
            if (oldVal != SampleInterval.DurationSeconds)
                IsChanged = true;
            //Escalation obbligatoria:
            EscalateSampleInterval();
        }

        /// <summary>
        /// The cycle interval is clamped between the duty plus one second and the day's share per
        /// cycle. A clamped value is stored in seconds, and escalation then rewrites it, e.g. 7200
        /// s as 2 h.
        /// </summary>
        public void TCycleNextSetMU(UNIT_TIME_ENUM mu)
        {
            int oldVal = TCycleNext.DurationSeconds;
            int val = TCycleNext.DurationConv(mu);

            // Both limits are read before anything is written, because they depend on Samples,
            // Cycles and the sample interval but not on TCycleNext.
            Duration maxCyInt = MaxTCycleNext;
            Duration minCyInt = MinTCycleNext;
            Duration cyInt = new Duration { DurationAdimensional = val, MU = mu };
            if (cyInt.DurationSeconds > maxCyInt.DurationSeconds)
            {
                _TCycleNext.DurationAdimensional = maxCyInt.DurationSeconds;
                _TCycleNext.MU = UNIT_TIME_ENUM.UNIT_TIME_s;
            }
            else if (cyInt.DurationSeconds < minCyInt.DurationSeconds)
            {
                _TCycleNext.DurationAdimensional = minCyInt.DurationSeconds;
                _TCycleNext.MU = UNIT_TIME_ENUM.UNIT_TIME_s;
            }
            else
            {
                _TCycleNext.DurationAdimensional = val;
                _TCycleNext.MU = mu;
            }
            if (oldVal != TCycleNext.DurationSeconds)
                IsChanged = true;
            //Escalation obbligatoria:
            EscalateTCycleNext();
        }

        /// <summary>
        /// Same clamping as TCycleNextSetMU, with the amount taken in the current unit.
        /// </summary>
        public void TCycleNextSetInterval(ushort amount)
        {
            int oldVal = TCycleNext.DurationSeconds;

            Duration maxCyInt = MaxTCycleNext;
            Duration minCyInt = MinTCycleNext;
            Duration cyInt = new Duration { DurationAdimensional = amount, MU = TCycleNext.MU };
            if (cyInt.DurationSeconds > maxCyInt.DurationSeconds)
            {
                _TCycleNext.DurationAdimensional = maxCyInt.DurationSeconds;
                _TCycleNext.MU = UNIT_TIME_ENUM.UNIT_TIME_s;
            }
            else if (cyInt.DurationSeconds < minCyInt.DurationSeconds)
            {
                _TCycleNext.DurationAdimensional = minCyInt.DurationSeconds;
                _TCycleNext.MU = UNIT_TIME_ENUM.UNIT_TIME_s;
            }
            else
            {
                _TCycleNext.DurationAdimensional = amount;
            }
            if (oldVal != TCycleNext.DurationSeconds)
                IsChanged = true;
            //Escalation obbligatoria:
            EscalateTCycleNext();
        }

        /// <summary>
        /// Busy time of one cycle in seconds: cleaning minutes times 60 plus one interval between
        /// each pair of readings. Example: 0 and 5 min, 12 samples at 300 s gives 300 + 11*300 =
        /// 3600.
        /// </summary>
        Duration TCycleDuty(ushort autozero_m, ushort clean_m, ushort samples, Duration sampleInterval)
        {
            int cd = autozero_m * 60 + clean_m * 60 + (samples - 1) * sampleInterval.DurationSeconds;
            return new Duration { MU = UNIT_TIME_ENUM.UNIT_TIME_s, DurationAdimensional = cd };
        }

        DateTime PeriodicScheduledTimeLoad(DATE dataLoggerStart, out bool loaded)
        {
            try
            {
                // Two-digit years count from 2000 and seconds are set to zero. An out-of-range
                // month, day, hour or minute makes the DateTime constructor throw, and that is
                // turned into MinValue with loaded false.
                DateTime dt = new DateTime(2000 + dataLoggerStart.yer, dataLoggerStart.mth, dataLoggerStart.day, dataLoggerStart.hrs, dataLoggerStart.min, 0);
                loaded = true;
                return dt;
            }
            catch
            {
                loaded = false;
                return DateTime.MinValue;
            }
        }

        private void EscalateSampleInterval()
        {
            ushort v;
            UNIT_TIME_ENUM m;
            SampleInterval.DurationEscalation(out v, out m);
            // Escalation only changes the amount together with the unit, so comparing units is
            // enough to detect a change.
            if (m != SampleInterval.MU)
            {
                IsChanged = true;
                SampleInterval.DurationAdimensional = v;
                SampleInterval.MU = m;
            }
        }

        private void EscalateTCycleNext()
        {
            ushort v;
            UNIT_TIME_ENUM m;
            TCycleNext.DurationEscalation(out v, out m);
            if (m != TCycleNext.MU)
            {
                IsChanged = true;
                TCycleNext.DurationAdimensional = v;
                TCycleNext.MU = m;
            }
        }
    }
}
