/*
 * Wraps the K0 CONFIGURATION_0 record, which carries passwords, serial number and model text along
 * with option bytes. Properties read and write the record fields directly, and text fields pass
 * through GetString4Class and SetString4Class on fixed byte arrays. A record comes from the
 * defaults in the parameterless constructor, from raw bytes, or from the Raw entry of serialized
 * data, and ToRawByte turns it back into bytes.
 */
using System;
using System.Runtime.Serialization;
using EllaLio.Core.Data.Analyzer;
using EllaLio.Core.Data.Utils;

namespace EllaLio.Core.K0.Data.Analyzer
{
    [Serializable()]
    public class K0Configuration0 : Configuration02, ISerializable
    {
        private K0DataStructs.CONFIGURATION_0 instance;
        /// <summary>
        /// Default record: pattern from K0Constants.PATTERN, each text array filled with 255 and
        /// ending in a 0 byte, gas_position and every option byte set to 0, and free_0 as 171 zero
        /// bytes.
        /// </summary>
        public K0Configuration0()
        {
            instance.pattern = K0Constants.PATTERN;

            instance.password_calib_standard = new byte[] { 255, 255, 255, 255, 0 };
            instance.password_calib_gas = new byte[] { 255, 255, 255, 255, 0 };
            instance.sernum = new byte[] { 255, 255, 255, 255, 255, 255, 255, 255, 0 };
            instance.model = new byte[] { 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 0 };
            
            instance.standard =
            instance.dilutor = 
            instance.evalv_flue = 
            instance.evalv_press =
            instance.bluetooth = 0;

            instance.gas_position = 0;
            instance.PlowInt =
            instance.PlowExt =
            instance.Iion =
            instance.std_type =
            instance.pitot = 0;

            instance.free_0 = new byte[171];
        }

        public K0Configuration0(byte[] rawData)
        {
            instance = this.FromRawByte<K0DataStructs.CONFIGURATION_0>(rawData);
        }

        /// <summary>
        /// Deserialization reads only the Raw byte array and decodes it the same way as the
        /// byte-array constructor, so the stored bytes must match the CONFIGURATION_0 layout.
        /// </summary>
        public K0Configuration0(SerializationInfo info, StreamingContext ctxt)
        {
            byte[] rawData;

            rawData = (byte[])info.GetValue("Raw", typeof(byte[]));

            instance = this.FromRawByte<K0DataStructs.CONFIGURATION_0>(rawData);
        }

        public override byte Pattern { get => instance.pattern; set => instance.pattern = value; }

        public override DataStructs.CONFIGURATION_TYPE Type { get => instance.type; set => instance.type = value; }

        public override string PasswordCalibStandard
        {
            get => instance.password_calib_standard.GetString4Class();
            // Text setters write into the existing array through SetString4Class instead of
            // assigning a new array.
            set => value.SetString4Class(instance.password_calib_standard);
        }

        public override string PasswordCalibGas
        {
            get => instance.password_calib_gas.GetString4Class();
            set => value.SetString4Class(instance.password_calib_gas);
        }

        /// <summary>
        /// Parses the stored text with TracciabilitàPatchToDecimal. Any exception raised there
        /// yields 0 instead of propagating.
        /// </summary>
        public override uint Sernum
        {
            get
            {
                try
                {
                    return instance.sernum.GetString4Class().TracciabilitàPatchToDecimal();
                }
                catch
                {
                    return 0;
                }   
            }
        }

        /// <summary>
        /// Sernum has no setter. This method formats the value with TracciabilitàPatchToString8 and
        /// writes it into the sernum array.
        /// </summary>
        public override void SerNumSet(uint value)
        {
            value.TracciabilitàPatchToString8().SetString4Class(instance.sernum);
        }

        public override string Model
        {
            get => instance.model.GetString4Class();
            set => value.SetString4Class(instance.model);
        }

        public override ushort GasPosition { get => instance.gas_position; set => instance.gas_position = value; }
        public override byte Standard { get => instance.standard; set => instance.standard = value; }
        public override byte Dilutor { get => instance.dilutor; set => instance.dilutor = value; }
        public override byte EvalvFlue { get => instance.evalv_flue; set => instance.evalv_flue = value; }
        public override byte EvalvPress { get => instance.evalv_press; set => instance.evalv_press = value; }
        public override byte Bluetooth { get => instance.bluetooth; set => instance.bluetooth = value; }
        public override byte PlowInt { get => instance.PlowInt; set => instance.PlowInt = value; }
        public override byte PlowExt { get => instance.PlowExt; set => instance.PlowExt = value; }
        public override byte Iion { get => instance.Iion; set => instance.Iion = value; }
        public override byte StdType { get => instance.std_type; set => instance.std_type = value; }
        public override byte Pitot { get => instance.pitot; set => instance.pitot = value; }
        /// <summary>
        /// K0-only field rather than an override, so it can be reached only through a
        /// K0Configuration0 reference.
        /// </summary>
        public byte InternalPrinterOff { get => instance.int_printer_off; set => instance.int_printer_off = value; }

        public override byte[] ToRawByte()
        {
            return ToRawByte(instance);
        }

        /// <summary>
        /// The copy is decoded from this record's bytes, the same path the byte-array constructor
        /// takes.
        /// </summary>
        public override Configuration02 Copy()
        {
            return new K0Configuration0(ToRawByte());
        }
    }
}
