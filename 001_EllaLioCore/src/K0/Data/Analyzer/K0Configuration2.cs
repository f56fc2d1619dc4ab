/*
 * Wraps the fixed-layout record K0DataStructs.CONFIGURATION_2 behind the Configuration02
 * properties. Each property reads or writes one field of the private struct. Text fields and the
 * serial number are converted between strings and byte buffers through HexUtils. An instance
 * starts from defaults, from raw bytes, or from serialization data holding those bytes under
 * "Raw". ToRawByte turns the struct back into bytes, and Copy feeds that output back into the byte
 * constructor.
 */
using EllaLio.Core.Data;
using EllaLio.Core.Data.Analyzer;
using EllaLio.Core.Data.Utils;
using System;
using System.Runtime.Serialization;
using static EllaLio.Core.Data.Analyzer.DataStructs;
using static EllaLio.Core.Data.Analyzer.DataStructsFunctions;

namespace EllaLio.Core.K0.Data.Analyzer
{
    [Serializable]
    public class K0Configuration2 : Configuration02, ISerializable
    {
        /// <summary>
        /// All state lives in this struct. Its fields are assigned directly, without creating the
        /// struct first, and ToRawByte serializes it as a whole.
        /// </summary>
        private K0DataStructs.CONFIGURATION_2 instance;

        /// <summary>
        /// The text buffers are filled with 255 and end in one 0 byte. The type and int_printer_off
        /// fields are not assigned here, so they keep the default value zero.
        /// </summary>
        public K0Configuration2()
        {
            instance.pattern = 170;
            instance.password_calib_standard = new byte[] { 255, 255, 255, 255, 0 };
            instance.password_calib_gas = new byte[] { 255, 255, 255, 255, 0 };
            instance.sernum = new byte[] { 255, 255, 255, 255, 255, 255, 255, 255, 0 };
            instance.model = new byte[] { 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 0 };
            instance.standard = instance.dilutor = instance.evalv_flue = instance.evalv_press = instance.bluetooth = 0;
            instance.gas_position = 0;
            instance.PlowInt = instance.PlowExt = instance.Iion = instance.std_type = instance.pitot = 0;
            instance.free_2 = new byte[171];
        }

        /// <summary>
        /// No length check is made here, so a buffer of the wrong size is left for FromRawByte to
        /// handle.
        /// </summary>
        public K0Configuration2(byte[] rawData)
        {
            instance = this.FromRawByte<K0DataStructs.CONFIGURATION_2>(rawData);
        }

        /// <summary>
        /// The serialized data must hold the struct bytes as a byte array named "Raw". If that
        /// entry is missing or has another type, GetValue or the cast throws.
        /// </summary>
        public K0Configuration2(SerializationInfo info, StreamingContext ctxt)
        {
            byte[] data = (byte[])info.GetValue("Raw", typeof(byte[]));
            instance = this.FromRawByte<K0DataStructs.CONFIGURATION_2>(data);
        }

        public override byte Pattern { get => instance.pattern; set => instance.pattern = value; }
        public override DataStructs.CONFIGURATION_TYPE Type { get => instance.type; set => instance.type = value; }
        public override string PasswordCalibStandard { get => HexUtils.GetString4Class(instance.password_calib_standard); set => HexUtils.SetString4Class(value, instance.password_calib_standard, 255); }
        public override string PasswordCalibGas { get => HexUtils.GetString4Class(instance.password_calib_gas); set => HexUtils.SetString4Class(value, instance.password_calib_gas, 255); }
        /// <summary>
        /// The getter turns the text stored in sernum into a number and returns 0 if that
        /// conversion throws. A result of 0 can therefore mean a stored zero or text that could not
        /// be converted.
        /// </summary>
        public override UInt32 Sernum 
        {
            get
            {
                try
                {
                    return DataStructsFunctions.TracciabilitàPatchToDecimal(HexUtils.GetString4Class(instance.sernum));
                }
                catch (Exception)
                {
                    return 0;
                }
            }
        }

        /// <summary>
        /// This is the only way to write the serial number, since Sernum has no setter. It formats
        /// the number as text and writes it into sernum, passing 255 as the other string setters
        /// do.
        /// </summary>
        public override void SerNumSet(UInt32 value)
        {
            HexUtils.SetString4Class(DataStructsFunctions.TracciabilitàPatchToString8(value), instance.sernum, 255);
        }

        public override string Model { get => HexUtils.GetString4Class(instance.model); set => HexUtils.SetString4Class(value, instance.model, 255); }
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
        /// This property is not part of Configuration02, so it can only be reached through a
        /// K0Configuration2 reference.
        /// </summary>
        public byte InternalPrinterOff { get => instance.int_printer_off; set => instance.int_printer_off = value; }
        public override byte[] ToRawByte()
        {
            return this.ToRawByte<K0DataStructs.CONFIGURATION_2>(instance);
        }

        /// <summary>
        /// The copy is rebuilt from the serialized bytes, through the same FromRawByte path as the
        /// byte constructor.
        /// </summary>
        public override Configuration02 Copy()
        {
            return new K0Configuration2(ToRawByte());
        }
    }
}
