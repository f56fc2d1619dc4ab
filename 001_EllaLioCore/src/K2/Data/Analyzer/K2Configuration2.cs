/*
 * Wraps the K2 configuration block typed K2DataStructs.CONFIGURATION_2 behind the Configuration02
 * properties, following the same scheme as the CONFIGURATION_0 wrapper. The struct is created from
 * defaults, decoded from raw bytes or rebuilt from the "Raw" serialization entry, and ToRawByte
 * encodes it again. Flags are plain byte fields, and passwords, model and serial number are byte
 * buffers converted by HexUtils. Unlike the CO2 pair, this block holds separate HC and CO
 * linearisation tables, each with its own enable flag, its own coordinate array and its own reset.
 */
using EllaLio.Core.Data.Analyzer;
using EllaLio.Core.Data.Utils;
using Newtonsoft.Json.Linq;
using System;
using System.Runtime.Serialization;
using System.Runtime.Versioning;
using System.Security.Cryptography;

namespace EllaLio.Core.K2.Data.Analyzer
{
    [Serializable]
    public class K2Configuration2 : Configuration02, ISerializable
    {
        /// <summary>
        /// Holds all state. Properties read and write it directly, and both Copy and serialization
        /// work from its byte encoding, so nothing outside this field is carried over.
        /// </summary>
        private K2DataStructs.CONFIGURATION_2 instance;

        /// <summary>
        /// Fills a blank block: 5-byte password buffers, a 9-byte serial buffer, a 25-byte model
        /// buffer, zeroed flags and 36 free bytes. The HC and CO tables and dilutor6x are left at
        /// their default values until a reset method or raw data sets them.
        /// </summary>
        public K2Configuration2()
        {
            instance.pattern = 170;
            // Linea di prodotto
            instance.type.product_family = PRODUCT_FAMILY_ENUM.PRODUCT_FAMILY_ROOT_K0;
            // Concessionario (valore test ?)
            instance.type.dealer = 0xFF;
            // Marchio
            instance.type.trademark = 0xFF;
            // Password calibrazione standard
            instance.password_calib_standard = new byte[] { 0xFF, 0xFF, 0xFF, 0xFF, 0X00 };
            // Password calibrazione gas
            instance.password_calib_gas = new byte[] { 0xFF, 0xFF, 0xFF, 0xFF, 0X00 };
            // Numero di serie
            instance.sernum = new byte[] { 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0X00 };
            // Modello analizzatore
            instance.model = new byte[] { 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0X00 };
            // Posizione gas aspirato dalla sonda
            instance.gas_position = 0;
            // Standard
            instance.standard = instance.dilutor = instance.evalv_flue = instance.evalv_press = 0;
            // Bluetooth
            instance.bluetooth = 0;
            // Presenza sensore Plow interno
            instance.PlowInt = instance.PlowExt = instance.Iion = instance.std_type = instance.pitot = 0;
            // Presenza peltier
            instance.peltier = 0;
            // Presenza NDIR
            instance.ndir = 0;
            instance.manufactured = 0;
            // Pompa gas disabilitata
            instance.pumpGasDisabled = 0;
            // Pompa peristaltica disabilitata
            instance.pumpPeristalticDisabled = 0;
            // Free
            instance.free_2 = new byte[36];
        }

        /// <summary>
        /// Every field comes from rawData through FromRawByte; none of the defaults in the
        /// parameterless constructor apply.
        /// </summary>
        public K2Configuration2(byte[] rawData)
        {
            instance = FromRawByte<K2DataStructs.CONFIGURATION_2>(rawData);
        }

        // Costruttore specifico per la serializzazione
        public K2Configuration2(SerializationInfo info, StreamingContext ctxt)
        {
            // Reads the full raw block stored under "Raw" and decodes it the same way as the
            // byte-array constructor.
            byte[] raw = (byte[])info.GetValue("Raw", typeof(byte[]));
            instance = FromRawByte<K2DataStructs.CONFIGURATION_2>(raw);
        }

        public override byte Pattern
        {
            get { return instance.pattern; }
            set { instance.pattern = value; }
        }

        public override DataStructs.CONFIGURATION_TYPE Type
        {
            get { return instance.type; }
            set { instance.type = value; }
        }

        public override string PasswordCalibStandard
        {
            get { return HexUtils.GetString4Class(instance.password_calib_standard); }
            // The buffer is filled in place; the field keeps referring to the same array after the
            // call.
            set { HexUtils.SetString4Class(value, instance.password_calib_standard, 255); }
        }

        public override string PasswordCalibGas
        {
            get { return HexUtils.GetString4Class(instance.password_calib_gas); }
            set { HexUtils.SetString4Class(value, instance.password_calib_gas, 255); }
        }

        /// <summary>
        /// Only a getter exists because the base property has none; SerNumSet is the write path.
        /// TracciabilitàPatchToDecimal parses the stored text.
        /// </summary>
        public override uint Sernum
        {
            get
            {
                try
                {
                    return DataStructsFunctions.TracciabilitàPatchToDecimal(HexUtils.GetString4Class(instance.sernum));
                } catch (Exception)
                {
                    // Any conversion failure yields 0, so callers see 0 both for that value and
                    // for text that could not be parsed.
                    return 0;
                }
            }
        }

        public override void SerNumSet(uint value)
        {
            // Mirrors the getter: TracciabilitàPatchToString8 produces the text, which
            // SetString4Class writes into the sernum buffer with the 255 argument shared by the
            // other string setters.
            HexUtils.SetString4Class(DataStructsFunctions.TracciabilitàPatchToString8(value), instance.sernum, 255);
        }

        public override string Model
        {
            get { return HexUtils.GetString4Class(instance.model); }
            set { HexUtils.SetString4Class(value, instance.model, 255); }
        }

        public override ushort GasPosition
        {
            get { return instance.gas_position; }
            set { instance.gas_position = value; }
        }

        public override byte Standard
        {
            get { return instance.standard; }
            set { instance.standard = value; }
        }
        public override byte Dilutor
        {
            get { return instance.dilutor; }
            set { instance.dilutor = value; }
        }

        public override byte EvalvFlue
        {
            get { return instance.evalv_flue; }
            set { instance.evalv_flue = value; }
        }

        public override byte EvalvPress
        {
            get { return instance.evalv_press; }
            set { instance.evalv_press = value; }
        }

        public override byte Bluetooth
        {
            get { return instance.bluetooth; }
            set { instance.bluetooth = value; }
        }

        public override byte PlowInt
        {
            get { return instance.PlowInt; }
            set { instance.PlowInt = value; }
        }

        public override byte PlowExt
        {
            get { return instance.PlowExt; }
            set { instance.PlowExt = value; }
        }

        public override byte Iion
        {
            get { return instance.Iion; }
            set { instance.Iion = value; }
        }

        public override byte StdType
        {
            get { return instance.std_type; }
            set { instance.std_type = value; }
        }

        public override byte Pitot
        {
            get { return instance.pitot; }
            set { instance.pitot = value; }
        }

        /// <summary>
        /// These five flags are not part of Configuration02 and are visible only through a
        /// K2Configuration2 reference.
        /// </summary>
        public byte Peltier
        {
            get { return instance.peltier; }
            set { instance.peltier = value; }
        }

        public byte NDIR
        {
            get { return instance.ndir; }
            set { instance.ndir = value; }
        }

        public byte Manufactured
        {
            get { return instance.manufactured; }
            set { instance.manufactured = value; }
        }

        public byte PumpGasDisabled
        {
            get { return instance.pumpGasDisabled; }
            set { instance.pumpGasDisabled = value; }
        }

        public byte PumpPeristalticDisabled
        {
            get { return instance.pumpPeristalticDisabled; }
            set { instance.pumpPeristalticDisabled = value; }
        }

        public bool IRLinearHCEnabled
        {
            get
            {
                // Depends only on the HC table. Enabling CO leaves this value unchanged, and the
                // reverse also holds.
                return instance.correction_coordsHC.enableCorrection != 0;
            }
            set
            {
                // Stores the boolean as 1 or 0, the values the getter compares against 0.
                instance.correction_coordsHC.enableCorrection = (byte)(value == true ? 1 : 0);
            }
        }

        public DataStructs.CORRECTION_TYPE[] IRLinearHCCoordinates
        {
            // Hands out the live array, so callers that edit entries change what ToRawByte writes.
            get { return instance.correction_coordsHC.correctionCoordinates; }
        }

        public void IRLinearHCCoordinatesReset()
        {
            instance.correction_coordsHC.enableCorrection = 0;
            // Disables HC correction and replaces its coordinates with 16 default entries. Arrays
            // fetched earlier stop being part of the configuration, and the CO table is not
            // touched.
            instance.correction_coordsHC.correctionCoordinates = new DataStructs.CORRECTION_TYPE[16];
        }

        public bool IRLinearCOEnabled
        {
            get
            {
                // Nonzero in the stored byte counts as enabled, so a raw value such as 2 read from
                // the device also reports true.
                return instance.correction_coordsCO.enableCorrection != 0;
            }
            set
            {
                instance.correction_coordsCO.enableCorrection = (byte)(value == true ? 1 : 0);
            }
        }

        public DataStructs.CORRECTION_TYPE[] IRLinearCOCoordinates
        {
            // Returns the stored array itself rather than a copy, so changes to its entries
            // persist in this object.
            get { return instance.correction_coordsCO.correctionCoordinates; }
        }

        public void IRLinearCOCoordinatesReset()
        {
            instance.correction_coordsCO.enableCorrection = 0;
            // Clears only the CO table: flag set to 0 and a new 16-entry array, leaving the HC
            // settings as they were.
            instance.correction_coordsCO.correctionCoordinates = new DataStructs.CORRECTION_TYPE[16];
        }

        public byte HighDilutor6X
        {
            get { return instance.dilutor6x; }
            set { instance.dilutor6x = value; }
        }

        public override byte[] ToRawByte()
        {
            // Produces the byte form read back by the byte-array and serialization constructors.
            return ToRawByte<K2DataStructs.CONFIGURATION_2>(instance);
        }

        public override Configuration02 Copy()
        {
            // Goes through ToRawByte and the byte-array constructor, so the new object is decoded
            // from bytes instead of being copied field by field.
            return new K2Configuration2(ToRawByte());
        }
    }
}
