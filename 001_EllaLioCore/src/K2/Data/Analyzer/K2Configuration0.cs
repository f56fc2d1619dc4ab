/*
 * Wraps a K2 analyzer configuration block, a K2DataStructs.CONFIGURATION_0 value held in one
 * field, behind the Configuration02 property set. An object is built from defaults, from a raw
 * byte array, or from serialization info whose "Raw" entry is decoded the same way. ToRawByte
 * turns the current field back into bytes. Numeric flags pass straight through, while the
 * passwords, model and serial number sit in byte buffers that HexUtils converts to and from
 * strings. The two CO2 linearisation tables share one on/off switch exposed as a single boolean,
 * and Copy duplicates the object through a byte round trip.
 */
using EllaLio.Core.Data.Analyzer;
using EllaLio.Core.Data.Utils;
using Newtonsoft.Json.Linq;
using System;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Runtime.Versioning;
using System.Security.Cryptography;

namespace EllaLio.Core.K2.Data.Analyzer
{
    [Serializable]
    public class K2Configuration0 : Configuration02, ISerializable
    {
        /// <summary>
        /// Single backing store for every property: each getter and setter reads or writes its
        /// fields, and ToRawByte encodes exactly this value, so any change made here reaches the
        /// raw bytes.
        /// </summary>
        private K2DataStructs.CONFIGURATION_0 instance;

        /// <summary>
        /// Builds a blank configuration with text buffers of 5 bytes for each password, 9 for the
        /// serial number and 25 for the model, all flags zeroed and 36 free bytes. The CO2
        /// correction tables and dilutor6x are not touched here and keep their default values until
        /// IRLinearCO2CoordinatesReset or a byte-array constructor fills them.
        /// </summary>
        public K2Configuration0()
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
            instance.free_0 = new byte[36];
        }

        /// <summary>
        /// Decodes a whole CONFIGURATION_0 from device bytes through the base FromRawByte helper;
        /// no defaults are applied first, so every field comes from rawData.
        /// </summary>
        public K2Configuration0(byte[] rawData)
        {
            instance = FromRawByte<K2DataStructs.CONFIGURATION_0>(rawData);
        }

        // Costruttore specifico per la serializzazione
        public K2Configuration0(SerializationInfo info, StreamingContext ctxt)
        {
            // Expects the serialized form to hold the complete raw block under the "Raw" key,
            // which is decoded exactly as in the byte-array constructor.
            byte[] raw = (byte[])info.GetValue("Raw", typeof(byte[]));
            instance = FromRawByte<K2DataStructs.CONFIGURATION_0>(raw);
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
            // The result of SetString4Class is not used and the field is not reassigned, so the
            // text goes into the existing buffer, whose length is not changed here.
            set { HexUtils.SetString4Class(value, instance.password_calib_standard, 255); }
        }

        public override string PasswordCalibGas
        {
            get { return HexUtils.GetString4Class(instance.password_calib_gas); }
            set { HexUtils.SetString4Class(value, instance.password_calib_gas, 255); }
        }

        /// <summary>
        /// Read-only because the base property is; writes go through SerNumSet. The stored text is
        /// turned into a number by TracciabilitàPatchToDecimal.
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
                    // Any exception during conversion reads as 0, so a serial number of 0 cannot
                    // be told apart from one that failed to convert.
                    return 0;
                }
            }
        }

        /// <summary>
        /// Inverse of the Sernum getter: the number becomes text through
        /// TracciabilitàPatchToString8 and is written into the sernum buffer with the same 255
        /// argument as the other string setters.
        /// </summary>
        public override void SerNumSet(uint value)
        {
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
        /// Peltier, NDIR, Manufactured and the two pump flags are not overrides, so they can be
        /// reached only through a K2Configuration0 reference, not through Configuration02.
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

        public bool IRLinearCO2Enabled
        {
            get 
            {
                // Reports true only when both tables are on. With 0015 at 1 and 1631 at 0 it
                // returns false, even though one table is active in the stored bytes.
                return instance.correction_coords0015.enableCorrection != 0 && instance.correction_coords1631.enableCorrection != 0;
            }
            set
            {
                // Writes the same 0 or 1 to both tables, so after any set the two agree with what
                // the getter reports.
                instance.correction_coords0015.enableCorrection = (byte)(value == true ? 1 : 0);
                instance.correction_coords1631.enableCorrection = (byte)(value == true ? 1 : 0);
            }
        }

        /// <summary>
        /// Returns the stored array itself rather than a copy, so editing its entries changes the
        /// configuration that ToRawByte later encodes.
        /// </summary>
        public DataStructs.CORRECTION_TYPE[] IRLinearCO2Coordinates0015
        {
            get { return instance.correction_coords0015.correctionCoordinates; }
        }

        public DataStructs.CORRECTION_TYPE[] IRLinearCO2Coordinates1631
        {
            get { return instance.correction_coords1631.correctionCoordinates; }
        }

        /// <summary>
        /// Disables both tables and gives each a fresh 16-entry array of default values. Arrays
        /// handed out earlier by the coordinate getters are detached, so later edits to them are
        /// not encoded.
        /// </summary>
        public void IRLinearCO2CoordinatesReset()
        {
            instance.correction_coords0015.enableCorrection = 0;
            instance.correction_coords0015.correctionCoordinates = new DataStructs.CORRECTION_TYPE[16];
            instance.correction_coords1631.enableCorrection = 0;
            instance.correction_coords1631.correctionCoordinates = new DataStructs.CORRECTION_TYPE[16];
        }

        public byte HighDilutor6X
        {
            get { return instance.dilutor6x; }
            set { instance.dilutor6x = value; }
        }

        /// <summary>
        /// Encodes the current field with the base generic helper; this is the form that the
        /// byte-array and serialization constructors read back.
        /// </summary>
        public override byte[] ToRawByte()
        {
            return ToRawByte<K2DataStructs.CONFIGURATION_0>(instance);
        }

        /// <summary>
        /// Copies by encoding to bytes and decoding them into a new object instead of copying the
        /// fields one by one.
        /// </summary>
        public override Configuration02 Copy()
        {
            return new K2Configuration0(ToRawByte());
        }
    }
}
