/*
 * Wraps one analyzer measurement, packed in a DataStructs.M64RAW (value plus flags), for GUI
 * binding: a signed integer mantissa, a power-of-ten exponent (Resol), alarm and 6x-dilution
 * flags, a status and a measure type. The raw, byte-array and copy constructors unpack the flags
 * the same way, and ToM64RAW packs them back, so the bit layout must stay in step across them.
 * ToDecimal and SetDecimal convert between the mantissa/exponent pair and a decimal, and ToString
 * turns the status into a formatted number or a translated status text.
 */
using System;

using MITEVEX.Lang;
using MITEVEX.Lang.Core;

namespace EllaLio.Core.Data.Analyzer
{
    /// <summary>
    /// "Measures prototipe"
    /// This class wraps the DataStructs structure to GUI data binding 
    /// </summary>
    public class m64 : VComBindable
    {
        private int value;
        
        private int resol;
        private bool alarm;
        private bool diluted6X;
        private MEAS_STATUS_ENUM status;    
        private MEAS_TYPE_ENUM type;

        public static m64 m64FromDecimal(decimal decimalValue, int decimalPlaces)
        {
            // Scales by 10^decimalPlaces and casts, which truncates toward zero: 12.345 with 2
            // places gives value 1234 and resol -2; type is set to 0xFF and status to OK.
            return new m64((Int32)(decimalValue * (decimal)Math.Pow(10, decimalPlaces)), -1 * decimalPlaces, false, MEAS_STATUS_ENUM.MEAS_OK, (MEAS_TYPE_ENUM)0xFF, false);
        }
        
        /// <summary>
        /// Without error this gives an all-zero OK measurement of dummy type; with error the status
        /// is MEAS_ERR_CALC, and dummy type makes Alarm and Diluted6X read false.
        /// </summary>
        public m64( Boolean error = false )
        {
            this.value = 0;
            this.resol = 0;
            this.alarm = false;
            this.diluted6X = false;
            if (error)
                this.status = MEAS_STATUS_ENUM.MEAS_ERR_CALC;
            else
                status = MEAS_STATUS_ENUM.MEAS_OK;
            this.type = MEAS_TYPE_ENUM.TYPE_DUMMY;
        }

        public m64(Int32 value, Int32 resol, Boolean alarm, MEAS_STATUS_ENUM status, MEAS_TYPE_ENUM type, Boolean diluted6X)
        {
            this.value = value;
            this.resol = resol;
            this.alarm = alarm;
            this.diluted6X = diluted6X;
            this.status = status;
            this.type = type;
        }

        public m64( DataStructs.M64RAW m64Value )
        {
            this.value = m64Value.value;
            // The mantissa is a 29-bit two's-complement field: when bit 28 is set the top three
            // bits are filled with ones, so 0x1FFFFFFF becomes -1.
            if((this.value & 0x10000000) != 0)
            {
                this.value = (Int32)(0xE0000000L | this.value);
            }
            // Resol is a 5-bit signed exponent in bits 0-4; bit 4 set sign-extends it, so 0x1E
            // becomes -2.
            this.resol = (Int32)(m64Value.flags & (UInt32)0x0000001f);
            if ((this.resol & 0x10) != 0)
            {
                this.resol = (Int32)(0xFFFFFFE0L | this.resol);
            }

            this.alarm = m64Value.Alarmed;
            this.diluted6X = m64Value.Diluted6X;
            // Status comes from bits 18-23 of flags and type from bits 24-31.
            this.status = (MEAS_STATUS_ENUM)((m64Value.flags >> 18) & (UInt32)0x3f);
            this.type = (MEAS_TYPE_ENUM)((m64Value.flags >> 24) & (UInt32)0xff);
         }

        /// <summary>
        /// Copies by packing the source with ToM64RAW and unpacking again; a null source leaves
        /// every field at its default.
        /// </summary>
        public m64(m64 val)
        {  
            if(val != null)
            {
                DataStructs.M64RAW m64Value ;
                m64Value = val.ToM64RAW();

                this.value = m64Value.value;
                if ((this.value & 0x10000000) != 0)
                {
                    this.value = (Int32)(0xE0000000L | this.value);
                }
               
                this.resol = (Int32)(m64Value.flags & (UInt32)0x0000001f);
                if ((this.resol & 0x10) != 0)
                {
                    this.resol = (Int32)(0xFFFFFFE0L | this.resol);
                }
                this.alarm = m64Value.Alarmed;
                this.diluted6X = m64Value.Diluted6X;

                this.status = (MEAS_STATUS_ENUM)((m64Value.flags >> 18) & (UInt32)0x3f);
                this.type = (MEAS_TYPE_ENUM)((m64Value.flags >> 24) & (UInt32)0xff);
            }
        }

        public m64( byte [] rawData )
        {
            // Parses the byte array as an M64RAW struct, then decodes it exactly like the struct
            // constructor.
            DataStructs.M64RAW m64Value = FromRawByte<DataStructs.M64RAW>(rawData);

            this.value = m64Value.value;
            if ((this.value & 0x10000000) != 0)
            {
                this.value = (Int32)(0xE0000000L | this.value);
            }
            
            this.resol = (Int32)(m64Value.flags & (UInt32)0x0000001f);
            if ((this.resol & 0x10) != 0)
            {
                this.resol = (Int32)(0xFFFFFFE0L | this.resol);
            }

            this.alarm = m64Value.Alarmed;
            this.diluted6X = m64Value.Diluted6X;

            this.status = (MEAS_STATUS_ENUM)((m64Value.flags >> 18) & (UInt32)0x3f);
            this.type = (MEAS_TYPE_ENUM)((m64Value.flags >> 24) & (UInt32)0xff);
        }

        /// <summary>
        /// Takes resolution, status, type and flags from reference, then stores dValue at that
        /// resolution through SetDecimal.
        /// </summary>
        public m64(Decimal dValue, m64 reference)
            : this(reference)
        {
            SetDecimal(dValue);
        }

        public MEAS_STATUS_ENUM Status
        {
            get
            {
                return this.status;
            }
            set
            {
                this.status = value;
            }
        }

        public Int32 Value
        {
            get
            {
                return this.value;
            }
            set
            {
                this.value = value;
            }
        }

        public Int32 Resol
        {
            get
            {
                return this.resol;
            }
            set
            {
                this.resol = value;

            }
        }

        public MEAS_TYPE_ENUM Type
        {
            get
            {
                return this.type;
            }
            set
            {
                this.type = value;

            }
        }

        public Boolean Alarm
        {
            get
            {
                // Reads false whenever the measure is absent or of dummy type, whatever was
                // stored; the setter still stores the value.
                if (Status == MEAS_STATUS_ENUM.MEAS_ABSENT || 
                    this.Type == MEAS_TYPE_ENUM.TYPE_DUMMY)
                    return false;

                return this.alarm;
            }
            set
            {
                this.alarm = value;
            }
        }
        public Boolean Diluted6X
        {
            get
            {
                // Same masking as Alarm: absent or dummy measures never report dilution.
                if (Status == MEAS_STATUS_ENUM.MEAS_ABSENT ||
                    this.Type == MEAS_TYPE_ENUM.TYPE_DUMMY)
                    return false;

                return this.diluted6X;
            }
            set
            {
                this.diluted6X = value;
            }
        }


        public Decimal ToDecimal()
        {
            // value × 10^resol, e.g. 1234 with resol -2 gives 12.34.
            return (Decimal)value * (Decimal)Math.Pow(10, resol);
        }

        public Decimal ToDecimal(Int32 res)
        {
            // Uses the given exponent instead of the stored Resol.
            return (Decimal)value * (Decimal)Math.Pow(10, res);
        }

        public void SetDecimal(Decimal dec)
        {
            // Only OK measures take a new value; any other status just zeroes the mantissa and
            // keeps the status.
            if (this.Status != MEAS_STATUS_ENUM.MEAS_OK)
            {
                this.Value = 0;
                return;
            }

            // Amounts above int.MaxValue mark the measure as a calculation error rather than
            // overflowing the cast.
            if (dec > int.MaxValue)
            {
                this.Status = MEAS_STATUS_ENUM.MEAS_ERR_CALC;
                this.Value = 0;
                return;
            }
            try
            {
                // Rounds to -resol decimals, then scales to the integer mantissa: 12.345 with
                // resol -2 becomes 12.35 and value 1235. An exception here, such as an overflowing
                // cast, leaves value 0 with the status unchanged.
                dec = RoundAwayFromZero(dec, -resol);
                this.Value = (Int32)Math.Round((dec * (Decimal)Math.Pow(10, -resol)), 0);
            }
            catch (Exception)
            {
                this.Value = 0;
            }
        }

        /// <summary>
        /// Returns a string representation for the analyzer measure value, computed from Decimal value stored in m64.
        /// </summary>
        /// <returns>The String representation of value.</returns>
        public override String ToString()
        {
            String str = "";

            switch (this.status)
            {
                case MEAS_STATUS_ENUM.MEAS_OK:
                    // Values below -10000 show the same translation key as a calculation error
                    // instead of a number; otherwise the number is formatted with -Resol decimals
                    // in the current culture.
                    if (this.ToDecimal() >= -10000)
                    {
                        str = NumUtils.Stored(this.ToDecimal(), -1 * Resol, LanguageManager.Instance.Culture.Name);                        
                    }
                    else
                    {
                        str = LanguageManager.Instance.GetTranslation("1000");
                    }

                    break;

                case MEAS_STATUS_ENUM.MEAS_ERR_CALC:
                    str = LanguageManager.Instance.GetTranslation("1000");
                    break;

                case MEAS_STATUS_ENUM.MEAS_ERR_SENS:
                    str = LanguageManager.Instance.GetTranslation("1001");
                    break;

                case MEAS_STATUS_ENUM.MEAS_LIM_INF:
                    str = LanguageManager.Instance.GetTranslation("1002");
                    break;

                case MEAS_STATUS_ENUM.MEAS_LIM_SUP:
                    str = LanguageManager.Instance.GetTranslation("1003");
                    break;

                case MEAS_STATUS_ENUM.MEAS_ABSENT:
                    str = LanguageManager.Instance.GetTranslation("1000");
                    break;

                case MEAS_STATUS_ENUM.MEAS_AZ_RUN:
                    str = LanguageManager.Instance.GetTranslation("1005");
                    break;

                case MEAS_STATUS_ENUM.MEAS_AZ_ERR:
                    str = LanguageManager.Instance.GetTranslation("1006");
                    break;
                
                case MEAS_STATUS_ENUM.MEAS_NO_MEAS:
                    // This status uses the indexer lookup with key 1007 instead of GetTranslation;
                    // a status with no case returns an empty string.
                    str = LanguageManager.Instance[1007, false];
                    break;
            }

            return str;

        }

        public DataStructs.M64RAW ToM64RAW()
        {
            DataStructs.M64RAW m64Value;

            m64Value.value = this.value;
            m64Value.flags = 0;

            // Packing layout mirrored by the decoding constructors: bits 0-4 resol, bit 5 alarm,
            // bit 6 diluted6X, bits 18-23 status, bits 24-31 type; the value is written as is.
            m64Value.flags |= (uint)((uint)(this.resol & 0x1f));
            m64Value.flags |= (uint)((((uint)(this.alarm == true ? 0x01 : 0)) & 1) << 5);
            m64Value.flags |= (uint)((((uint)(this.diluted6X == true ? 0x01 : 0)) & 1) << 6);
            m64Value.flags |= (uint)((((uint)this.status) & 0x3f) << 18);
            m64Value.flags |= (uint)((((byte)this.type) & 0xff) << 24);

            return m64Value;
        }
        
        public static MEAS_STATUS_ENUM GetM64RAWStatus(DataStructs.M64RAW m64Value)
        {
            // Reads only the status bits without building an m64.
            return ((MEAS_STATUS_ENUM)(((m64Value.flags & (UInt32)0xFFFC0000) >> 18) & (UInt32)0x3f));
        }

        public static DataStructs.M64RAW SetM64RAWStatus(DataStructs.M64RAW m64Value, MEAS_STATUS_ENUM newStatus)
        {
            // ORs the status into bits 18-23 of the struct passed by value and returns that copy;
            // the caller's own variable is not modified.
            m64Value.flags |= (uint)((((uint)newStatus) & 0x3f) << 18);
            return m64Value;
        }

        public static MEAS_TYPE_ENUM GetM64RAWType(DataStructs.M64RAW m64Value)
        {
            // Reads only the type byte from bits 24-31.
            return ((MEAS_TYPE_ENUM)(((m64Value.flags & (UInt32)0xff000000) >> 24) & (UInt32)0xff));
        }

        private decimal RoundAwayFromZero(decimal startValue, int digits)
        {
            // Scales so the first dropped digit becomes the units digit, takes it, truncates, and
            // adds one when it is 5 or more; Floor makes this round half upward, so 12.345 at 2
            // digits gives 12.35 while -12.345 gives -12.34.
            startValue *= Convert.ToDecimal(Math.Pow(10, digits + 1));
            int lastDigit = Convert.ToInt32(Decimal.Floor(startValue) - (Decimal.Floor(startValue / 10) * 10));
            startValue = Decimal.Floor(startValue / 10);

            if (lastDigit >= 5)
                startValue += 1;

            startValue /= Convert.ToDecimal(Math.Pow(10, digits));

            return startValue;
        }

    }//class
}//namespace
