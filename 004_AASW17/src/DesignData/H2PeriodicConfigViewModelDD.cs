/*
 * Wraps one H2PeriodicCalculator built with fixed arguments and forwards each property to it. The
 * calculator holds all state and computes the derived values, such as duty cycle and total
 * duration. IsChanged and IsBusy are constants.
 */
using EllaLio.Core.K2.Data.Analyzer;
using AASW15.Functions;
using AASW15.Models;
using MITEVEX.Lang;
using System.Collections.Generic;

namespace AASW17.DesignData
{
    public class H2PeriodicConfigViewModelDD : BaseViewModelDD
    {
        /// <summary>
        /// Created once in the constructor and never replaced; every forwarded property reads or
        /// writes this instance.
        /// </summary>
        private H2PeriodicCalculator _Periodic;


        public H2PeriodicConfigViewModelDD() :base()
        {
           _Periodic = new H2PeriodicCalculator((ushort)1, GAS_LINE_ENUM.Both, (ushort)10, (ushort)5, true, (ushort)5, (ushort)1, (ushort)10, (ushort)10, 10, ";");
        }

        

        public List<EnumTrans<GAS_LINE_ENUM>> InputModes { get => _Periodic.InputModes; }

        public ushort AutoZeroMinutes { 
            get => _Periodic.AutoZeroMinutes;
            set
            {
                _Periodic.AutoZeroMinutes = value;
                this.RaisePeriodicAll();
            }
        }

        /// <summary>
        /// A fixed upper limit that is not taken from the calculator, unlike the L2 and clean
        /// limits below.
        /// </summary>
        public ushort AutoZeroMinutesMax {  get => 22; }

        public ushort FrequencySec
        {
            get => _Periodic.FrequencySec;
            set
            {
                _Periodic.FrequencySec = value;
                this.RaisePeriodicAll();
            }
        }

        public ushort L1TestLengthMinutes
        {
            get => this._Periodic.L1TestLengthMinutes;
            set
            {
                this._Periodic.L1TestLengthMinutes = value;
                this.RaisePeriodicAll();
            }
        }

        public GAS_LINE_ENUM InputMode => this._Periodic.InputMode;

        /// <summary>
        /// True only when the calculator's input mode is Both.
        /// </summary>
        public bool L2Visible => this._Periodic.InputMode == GAS_LINE_ENUM.Both;

        /// <summary>
        /// Both and Line1 give "L1 ", Line2 gives "L2 ", and any other mode gives an empty string;
        /// the trailing space is part of the text.
        /// </summary>
        public string LineMode => this._Periodic.InputMode == GAS_LINE_ENUM.Line1 || this._Periodic.InputMode == GAS_LINE_ENUM.Both ? "L1 " : (this._Periodic.InputMode == GAS_LINE_ENUM.Line2 ? "L2 " : "");

        public bool L1L2Clean
        {
            get => this._Periodic.L1L2Clean;
            set => this._Periodic.L1L2Clean = value;
        }
        public ushort L2TestLengthMinutesMin => this._Periodic.L2TestLengthMinutesMin;

        public ushort L2TestLengthMinutesMax => this._Periodic.L2TestLengthMinutesMax;

        public ushort L2TestLengthMinutes
        {
            get => this._Periodic.L2TestLengthMinutes;
            set => this._Periodic.L2TestLengthMinutes = value;
        }

        public ushort CleanMinutesMin => this._Periodic.CleanMinutesMin;

        public ushort CleanMinutesMax => this._Periodic.CleanMinutesMax;

        public ushort CleanMinutes
        {
            get => this._Periodic.CleanMinutes;
            set => this._Periodic.CleanMinutes = value;
        }

        public ushort PauseMinutes
        {
            get => this._Periodic.PauseMinutes;
            set
            {
                this._Periodic.PauseMinutes = value;
                this.RaisePeriodicAll();
            }
        }

        /// <summary>
        /// Read-only values computed by the calculator from the settings above; this class adds no
        /// calculation of its own.
        /// </summary>
        public int DutyCycleMinutes => this._Periodic.DutyCycleMinutes;

        public string DutyCycleStats => this._Periodic.DutyCycleStats;

        public ushort Cycles
        {
            get => this._Periodic.Cycles;
            set => this._Periodic.Cycles = value;
        }

        public string CyclesTotalDuration => this._Periodic.CyclesTotalDuration;


        public bool IsChanged => true;
        public bool IsBusy => false;

        /// <summary>
        /// Called by the AutoZeroMinutes, FrequencySec, L1TestLengthMinutes and PauseMinutes
        /// setters; its body is empty, so those setters act like the plain forwarding ones.
        /// </summary>
        private void RaisePeriodicAll()
        {
        }
    }

}
