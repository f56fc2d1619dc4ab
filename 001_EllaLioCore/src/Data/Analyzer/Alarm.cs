/*
 * Base for one analyzer alarm setting. It is built from a DataStructs.SINGLE_ALARM record and
 * converted back with ToSingleAlarm. Each setter marks IsChanged only when the stored value
 * differs, and ResetIsChanged clears the flag, so callers can detect edits made since a load or
 * save. The threshold is kept as an integer plus a signed power-of-ten exponent, which
 * ThresholdForHumans turns into and from a decimal. Derived classes supply the texts for type,
 * mode, unit and threshold.
 */
using MITEVEX.Lang.Core;
using System;

namespace EllaLio.Core.Data.Analyzer
{

    /// <summary>
    /// Modello K0 o K6
    /// </summary>
    public abstract class Alarm
    {
        private Int32       id;
        protected Byte      type;
        protected ALARM_MODE_ENUM    mode;
        protected Byte      unit;
        /// <summary>
        /// Raw exponent byte; Resol reads it as a signed value from -128 to 127.
        /// </summary>
        private Byte        resol;
        protected Int32     thres;

        public bool IsChanged { get; protected set; }

        /// <summary>
        /// Allarm ID 1 based
        /// </summary>
        public Int32 ID { get => id; set => id = value; }
        /// <summary>
        /// Alarm TYPE_ENUM value.
        /// </summary>
        public abstract String          TypeS { get; }
        public          String          UnitS {
            get {
                return getMUByAlarm();
            }
        }
        public Byte  Type
        {
            get 
            { 
                return type; 
            }
            set 
            { 
                if (type != value)
                    IsChanged = true;
                type = value; 
            }
        }
        /// <summary>
        /// Alarm ALARM_MODE_ENUM value.
        /// </summary>
        public ALARM_MODE_ENUM  Mode
        {
            get 
            { 
                return mode; 
            }
            set 
            { 
                if (mode != value)
                    IsChanged = true;
                mode = value; 
            }
        }
        public abstract String   ModeS   { get; }
        public Byte  Unit
        {
            get 
            { 
                return unit; 
            }
            set 
            { 
                if (unit != value)
                    IsChanged = true;
                unit = value; 
            }
        }
        public Int32 Resol
        {
            get 
            {
                // Sign-extends the stored byte: 0xFE has bit 0x80 set, so it becomes 0xFFFFFFFE,
                // that is -2, while 0x03 stays 3.
                int toRet = resol & 0xFF;
                if ((toRet & 0x80) != 0)
                {
                    toRet = (int)(0xFFFFFF00 | toRet);
                }
                return toRet; 
            }
            set 
            { 
                if (resol != value)
                    IsChanged = true;
                // Only the low byte is kept, so -2 is stored as 0xFE and read back as -2 by the
                // getter.
                resol = (Byte)value; 
            }
        }

        public Int32 Threshold
        {
            get 
            { 
                return thres; 
            }
            set 
            { 
                if (thres != value)
                    IsChanged = true;
                thres = value; 
            }
        }

        public void ResetIsChanged()
        {
            IsChanged = false;
        }

        public decimal ThresholdForHumans
        {
            get 
            { 
                // Scales the integer threshold by ten to the exponent: thres 1234 with Resol -2
                // gives 12.34.
                return (decimal)(thres * Math.Pow(10, Resol)); 
            }
            set 
            { 
                // Writes through the property setters so IsChanged updates; if GetDecimal reports
                // 2 for 12.34, the threshold becomes 1234 and Resol becomes -2.
                Byte decimals = DataStructsFunctions.GetDecimal(value);
                // The product is cast to Int32, so any digits beyond the reported decimals are
                // dropped.
                Int32 threshold = (Int32)((int)Math.Pow(10, decimals) * value);
                Threshold = threshold;
                Resol = -decimals;
            }
        }

        public abstract String ThresholdS { get; }

        protected Alarm(int id, DataStructs.SINGLE_ALARM singleAlarm)
        {
            ID                  = id;

            Type                = singleAlarm.type;
            Mode                = singleAlarm.mode;
            Unit                = singleAlarm.unit;
            Resol               = singleAlarm.resol;
            Threshold           = singleAlarm.thres;

            // The property setters above mark IsChanged while copying the record, so the flag is
            // cleared last to make a freshly loaded alarm count as unchanged.
            IsChanged = false;
        }

        /// <summary>
        /// Get mu singular name by alarm.
        /// </summary>
        /// <returns>String</returns>
        protected abstract string getMUByAlarm();

        /// <summary>
        /// The default relay is RELAY_1 and assignments are ignored; derived types may override
        /// both.
        /// </summary>
        public virtual RELAY_ENUM VolatileRelay { get => RELAY_ENUM.RELAY_1; set { } }

        public virtual DataStructs.SINGLE_ALARM ToSingleAlarm(out RELAY_ENUM relay)
        {
            DataStructs.SINGLE_ALARM toRet = new DataStructs.SINGLE_ALARM();
            toRet.type = Type;
            toRet.mode = Mode;
            toRet.unit = Unit;
            // Converts back to the raw byte, so Resol -2 is written as 0xFE.
            toRet.resol = (byte)Resol;
            toRet.thres = Threshold;
            // Only a K2Alarm reports its relay; every other alarm yields RELAY_NONE.
            if (this is K2.Data.Analyzer.K2Alarm k2Alarm)
            {
                relay = k2Alarm.VolatileRelay;
            }
            else
            {
                relay = RELAY_ENUM.RELAY_NONE;
            }
            return toRet;
        }
    }

}
