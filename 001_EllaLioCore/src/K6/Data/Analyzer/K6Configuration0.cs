/*
 * Holds one K6 configuration block laid out as CONFIGURATION_0 and exposes its fields through the
 * Configuration02 properties. Data enters in one of three ways: from the defaults in the
 * parameterless constructor, from a raw byte image decoded by FromRawByte, or from a serialization
 * entry named "Raw". It leaves through ToRawByte, which encodes the held record back to bytes.
 * Every property reads or writes the single instance field directly, and the text fields go
 * through GetString4Class and SetString4Class against their fixed-size byte arrays.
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
    /// With ISerializable, deserialization rebuilds instances through the SerializationInfo
    /// constructor below rather than by setting fields one by one.
    /// </summary>
    [Serializable]
    public class K6Configuration0 : Configuration02, ISerializable
    {
        /// <summary>
        /// The whole configuration record. Every property, ToRawByte and Copy work on this one
        /// value, so whatever a setter writes here is what the next ToRawByte call encodes.
        /// </summary>
        private CONFIGURATION_0 instance;

        /// <summary>
        /// Builds a blank configuration. Dealer, trademark and every text byte are 0xFF, and flags
        /// and counters are zero. Each text array ends in one 0x00, giving lengths of 5 for each
        /// password, 9 for the serial number and 25 for the model. int_printer_off is not assigned
        /// and keeps its default of zero.
        /// </summary>
        public K6Configuration0()
        {
            this.instance.pattern = K6Constants.PATTERN;
            this.instance.type.product_family = PRODUCT_FAMILY_ENUM.PRODUCT_FAMILY_ROOT_K0;
            this.instance.type.dealer = this.instance.type.trademark  = (byte)0xFF;
            this.instance.password_calib_standard = [0xFF, 0xFF, 0xFF, 0xFF, 0x00];
            this.instance.password_calib_gas = [0xFF, 0xFF, 0xFF, 0xFF, 0x00];
            this.instance.sernum = [0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0x00];
            this.instance.model = [0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0x00];
            this.instance.gas_position = 0x0000;
            this.instance.standard = this.instance.dilutor = this.instance.evalv_flue = this.instance.evalv_press = this.instance.bluetooth = 0x00;
            this.instance.PlowInt = this.instance.PlowExt = this.instance.Iion = this.instance.std_type = this.instance.pitot = this.instance.peltier = 0x00;
            this.instance.ndir = 0x00;
            // Gives the free area a zero-filled 169-byte array instead of leaving it null.
            this.instance.free_0 = new byte[169];
        }

        /// <summary>
        /// None of the defaults above are applied here, so every field, including the text arrays,
        /// comes from rawData as decoded by FromRawByte.
        /// </summary>
        public K6Configuration0(byte[] rawData) : base()
        {
            this.instance = this.FromRawByte<CONFIGURATION_0>(rawData);
        }

        #region ISerialize

        /// <summary>
        /// Expects an entry named "Raw" that holds the byte image, and decodes it exactly like the
        /// byte-array constructor. GetValue throws a SerializationException when the entry is
        /// absent.
        /// </summary>
        public K6Configuration0(SerializationInfo info, StreamingContext ctxt) : base()
        {
            byte[] tmp = (byte[])info.GetValue("Raw", typeof(byte[]));
            this.instance = this.FromRawByte<CONFIGURATION_0>(tmp);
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
        /// The setter writes into the existing password_calib_standard array with 0xFF, the byte
        /// the default constructor uses for unused positions. The field is never reassigned, so the
        /// array keeps its length. The gas password below works the same way on its own array.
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
        /// Read-only. TracciabilitàPatchToDecimal converts the stored text to a number, and any
        /// exception yields 0. A blank or unreadable serial number therefore looks the same to
        /// callers as a stored 0.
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
        /// The only way to change the serial number. TracciabilitàPatchToString8 turns the value
        /// into text, which is written into the existing sernum array with 0xFF as the fill byte.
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
        /// Peltier, NDIR and InternalPrinterOff carry no override, so reaching them takes a
        /// K6Configuration0 reference rather than a Configuration02 one.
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
        /// Backed by int_printer_off, which neither constructor sets explicitly; after the default
        /// constructor it reads 0.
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
            // Encodes the current record with the generic helper. This is the image that Copy
            // feeds back into the byte-array constructor.
            return this.ToRawByte<CONFIGURATION_0>(this.instance);
        }

        // copy

        public override Configuration02 Copy()
        {
            // Round-trips through the byte image instead of copying the record, so the new object
            // holds only what ToRawByte emitted and FromRawByte decoded.
            return new K6Configuration0(this.ToRawByte());
        }

        #endregion
    }
}
