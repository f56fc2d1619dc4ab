/*
 * Holds one K6 configuration block laid out as CONFIGURATION_2, with the same property set,
 * defaults and byte conversion as K6Configuration0. State lives in one record that the
 * constructors fill in one of three ways: from defaults, from a raw byte array via FromRawByte, or
 * from the "Raw" serialization entry. Properties read and write that record field by field, and
 * text fields pass through GetString4Class and SetString4Class on fixed arrays. ToRawByte turns
 * the record back into bytes, and Copy rebuilds a new object from those bytes.
 */
using EllaLio.Core.Data.Analyzer;
using EllaLio.Core.Data.Utils;
using System.Runtime.Serialization;
using static EllaLio.Core.Data.Analyzer.DataStructs;
using static EllaLio.Core.Data.Analyzer.DataStructsFunctions;
using static EllaLio.Core.K6.Data.Analyzer.K6DataStructs;
using System;


namespace EllaLio.Core.K6.Data.Analyzer
{
    /// <summary>
    /// Because the class implements ISerializable, deserialization goes through the
    /// SerializationInfo constructor rather than automatic field restoration.
    /// </summary>
    [Serializable]
    public class K6Configuration2 : Configuration02, ISerializable
    {
        /// <summary>
        /// The one record behind every property. ToRawByte encodes exactly what the setters have
        /// left in it.
        /// </summary>
        private CONFIGURATION_2 instance;

        /// <summary>
        /// Blank state: pattern from K6Constants, product family root K0, and dealer and trademark
        /// 0xFF. Text arrays are filled with 0xFF and closed by a single 0x00, giving sizes 5, 5, 9
        /// and 25. Numeric and flag fields are zero. int_printer_off is not assigned and stays
        /// zero.
        /// </summary>
        public K6Configuration2()
        {
            this.instance.pattern = K6Constants.PATTERN;
            this.instance.type.product_family = PRODUCT_FAMILY_ENUM.PRODUCT_FAMILY_ROOT_K0;
            this.instance.type.dealer = this.instance.type.trademark = (byte)0xFF;
            this.instance.password_calib_standard = [0xFF, 0xFF, 0xFF, 0xFF, 0x00];
            this.instance.password_calib_gas = [0xFF, 0xFF, 0xFF, 0xFF, 0x00];
            this.instance.sernum = [0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0x00];
            this.instance.model = [0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0x00];
            this.instance.gas_position = 0x0000;
            this.instance.standard = this.instance.dilutor = this.instance.evalv_flue = this.instance.evalv_press = this.instance.bluetooth = 0x00;
            this.instance.PlowInt = this.instance.PlowExt = this.instance.Iion = this.instance.std_type = this.instance.pitot = this.instance.peltier = 0x00;
            this.instance.ndir = 0x00;
            // A zero-filled 169-byte array, so the free area is not left null.
            this.instance.free_2 = new byte[169];
        }

        /// <summary>
        /// Unlike the parameterless constructor, no default is set here; every field comes from
        /// FromRawByte's decoding of rawData.
        /// </summary>
        public K6Configuration2(byte[] rawData) : base()
        {
            this.instance = this.FromRawByte<CONFIGURATION_2>(rawData);
        }

        #region ISerialize

        /// <summary>
        /// Reads the byte image stored under "Raw" and decodes it as the byte-array constructor
        /// does. A missing entry makes GetValue throw a SerializationException.
        /// </summary>
        public K6Configuration2(SerializationInfo info, StreamingContext ctxt) : base()
        {
            byte[] tmp = (byte[])info.GetValue("Raw", typeof(byte[]));
            this.instance = this.FromRawByte<CONFIGURATION_2>(tmp);
        }

        #endregion

        #region Pattern

        public override byte Pattern
        {
            get
            {
                return this.instance.pattern;
            }
            set
            {
                this.instance.pattern = value;
            }
        }

        #endregion

        #region Type

        public override CONFIGURATION_TYPE Type
        {
            get
            {
                return this.instance.type;
            }
            set
            {
                this.instance.type = value;
            }
        }

        #endregion

        #region Password Standard

        /// <summary>
        /// Text is written into the existing password_calib_standard array with 0xFF as the fill
        /// byte. The field itself is never replaced, so its length stays as the constructor or
        /// decoder left it. PasswordCalibGas and Model follow the same pattern on their own arrays.
        /// </summary>
        public override string PasswordCalibStandard
        {
            get
            {
                return this.instance.password_calib_standard.GetString4Class();
            }
            set
            {
                value.SetString4Class(this.instance.password_calib_standard, 0xFF);
            }
        }

        #endregion

        #region Password Gas

        public override string PasswordCalibGas
        {
            get
            {
                return this.instance.password_calib_gas.GetString4Class();
            }
            set
            {
                value.SetString4Class(this.instance.password_calib_gas, 0xFF);
            }
        }

        #endregion

        #region Sernum

        /// <summary>
        /// There is no setter; writing goes through SerNumSet. Any exception while converting the
        /// stored text with TracciabilitàPatchToDecimal yields 0, which cannot be told apart from a
        /// stored 0.
        /// </summary>
        public override uint Sernum
        {
            get
            {
                try
                {
                    return DataStructsFunctions.TracciabilitàPatchToDecimal(this.instance.sernum.GetString4Class());
                }
                catch
                {
                    return 0;
                }
            }
        }

        /// <summary>
        /// Converts the number to text with TracciabilitàPatchToString8 and writes it into the
        /// existing sernum array, padding with 0xFF.
        /// </summary>
        public override void SerNumSet(uint value)
        {
            DataStructsFunctions.TracciabilitàPatchToString8(value).SetString4Class(this.instance.sernum, 0xFF);
        }

        #endregion

        #region Model

        public override string Model
        {
            get
            {
                return this.instance.model.GetString4Class();
            }
            set
            {
                value.SetString4Class(this.instance.model, 0xFF);
            }
        }

        #endregion

        #region Gas Position

        public override ushort GasPosition
        {
            get
            {
                return this.instance.gas_position;
            }
            set
            {
                this.instance.gas_position = value;
            }
        }

        #endregion

        #region Standard

        public override byte Standard
        {
            get
            {
                return this.instance.standard;
            }
            set
            {
                this.instance.standard = value;
            }
        }

        #endregion

        #region Dilutor

        public override byte Dilutor
        {
            get
            {
                return this.instance.dilutor;
            }
            set
            {
                this.instance.dilutor = value;
            }
        }

        #endregion

        #region EvalvFlue

        public override byte EvalvFlue
        {
            get
            {
                return this.instance.evalv_flue;
            }
            set
            {
                this.instance.evalv_flue = value;
            }
        }

        #endregion

        #region EvalvPress

        public override byte EvalvPress
        {
            get
            {
                return this.instance.evalv_press;
            }
            set
            {
                this.instance.evalv_press = value;
            }
        }

        #endregion

        #region Bluetooth

        public override byte Bluetooth
        {
            get
            {
                return this.instance.bluetooth;
            }
            set
            {
                this.instance.bluetooth = value;
            }
        }

        #endregion

        #region Plow Internal

        public override byte PlowInt
        {
            get
            {
                return this.instance.PlowInt;
            }
            set
            {
                this.instance.PlowInt = value;
            }
        }

        #endregion

        #region Plow External

        public override byte PlowExt
        {
            get
            {
                return this.instance.PlowExt;
            }
            set
            {
                this.instance.PlowExt = value;
            }
        }

        #endregion

        #region Iion

        public override byte Iion
        {
            get
            {
                return this.instance.Iion;
            }
            set
            {
                this.instance.Iion = value;
            }
        }

        #endregion

        #region Std Type

        public override byte StdType
        {
            get
            {
                return this.instance.std_type;
            }
            set
            {
                this.instance.std_type = value;
            }
        }

        #endregion

        #region Pitot

        public override byte Pitot
        {
            get
            {
                return this.instance.pitot;
            }
            set
            {
                this.instance.pitot = value;
            }
        }

        #endregion

        #region Peltier

        /// <summary>
        /// Peltier, NDIR and InternalPrinterOff are declared without override, so callers need a
        /// K6Configuration2 reference to use them.
        /// </summary>
        public byte Peltier
        {
            get
            {
                return this.instance.peltier;
            }
            set
            {
                this.instance.peltier = value;
            }
        }

        #endregion

        #region NDIR

        public byte NDIR
        {
            get
            {
                return this.instance.ndir;
            }
            set
            {
                this.instance.ndir = value;
            }
        }

        #endregion

        #region IntPrinterOff

        /// <summary>
        /// Backed by int_printer_off, which neither constructor assigns explicitly; after the
        /// default constructor it is 0.
        /// </summary>
        public byte InternalPrinterOff
        {
            get
            {
                return this.instance.int_printer_off;
            }
            set
            {
                this.instance.int_printer_off = value;
            }
        }

        #endregion

        #region Utils

        // raw

        public override byte[] ToRawByte()
        {
            // Encodes the record with the generic helper. Copy relies on this output to rebuild an
            // equal object.
            return this.ToRawByte<CONFIGURATION_2>(this.instance);
        }

        // copy

        public override Configuration02 Copy()
        {
            // The copy is rebuilt from the encoded bytes rather than from the record, so it
            // contains only what the byte round trip preserves.
            return new K6Configuration2(this.ToRawByte());
        }

        #endregion
    }
}
