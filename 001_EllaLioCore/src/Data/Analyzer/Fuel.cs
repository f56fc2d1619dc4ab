/*
 * Wraps a fixed-layout COMBUSTIBLE fuel record as a FuelLib and moves it to and from raw bytes
 * with FromRawByte and ToRawByte. The numeric properties convert between the struct's raw m64
 * fields and decimals. Their setters encode the value with a fixed digit count and then recompute
 * the record's CRC16 through updateCRC. Copying and .NET serialization both go through the raw
 * byte image, so everything a Fuel carries lives inside instance.
 */
using EllaLio.Core.Communication;
using EllaLio.Core.Data.Utils;
using Newtonsoft.Json;
using MITEVEX.Lang;
using MITEVEX.Lang.Core;
using System.Runtime.Serialization;
using static EllaLio.Core.Communication.CommunicationUtils;
using System;

namespace EllaLio.Core.Data.Analyzer
{

    [Serializable]
    public class Fuel : FuelLib, ISerializable
    {
        /// <summary>
        /// The whole record: every property reads or writes one of its fields, and ToRawByte
        /// serializes it as it stands.
        /// </summary>
        DataStructs.COMBUSTIBLE instance;
        public Fuel (byte [] rawData)
        {
            instance = FromRawByte<DataStructs.COMBUSTIBLE> (rawData);
        }

        /// <summary>
        /// Builds a record from a 256-byte zero buffer and sets only Number. Every other field
        /// parses from zeros, and no CRC is computed here.
        /// </summary>
        public static Fuel FromEmpty (byte number)
        {
            byte[] rawData = new byte[256];
            return new Fuel (rawData) { Number = number };
        }

        public Fuel (ref DataStructs.COMBUSTIBLE i)
        {
            instance = i;
        }

        /// <summary>
        /// Deserialization constructor: rebuilds the record from the "Raw" byte array that
        /// GetObjectData stores.
        /// </summary>
        public Fuel(SerializationInfo info, StreamingContext ctxt)
        {
            byte[] rawData = (byte[])info.GetValue("Raw", typeof(byte[]));
            instance = FromRawByte<DataStructs.COMBUSTIBLE> (rawData);
        }

        /// <summary>
        /// Either condition alone marks the fuel empty: a null, empty or whitespace name, or a
        /// pattern byte equal to 0xFF.
        /// </summary>
        public override bool IsEmpty
        {
            get
            {
                return string.IsNullOrWhiteSpace(Name) || Pattern == 0xFF;
            }
        }

        /// <summary>
        /// The field is a single byte, so the setter keeps only the low 8 bits; for example, 0x120
        /// is stored as 0x20.
        /// </summary>
        public override uint Number
        {
            get
            {
                return instance.number;
            }
            set
            {
                instance.number = (byte)value;
            }
        }

        public override string Name
        {
            get
            {
                return HexUtils.GetString4Class(instance.name);
            }
            set
            {
                // Writes the text into the existing name byte array in place, then refreshes the
                // CRC so it matches the new bytes.
                HexUtils.SetString4Class(value, instance.name, 0xFF);
                updateCRC();
            }
        }

        public override bool Editable
        {
            get
            {
                // Numbers 0 to 0x1F report not editable, and 0x20 (32) and above report editable.
                return Number >= 0x20;
            }
        }

        public override byte Pattern 
        { 
            get 
            { 
                return instance.pattern; 
            } 
            set 
            { 
                instance.pattern = value; 
            } 
        }

        public override byte Version
        {
            get
            {
                return instance.version;
            }
            set
            {
                instance.version = value;
            }
        }

        /// <summary>
        /// The getter turns the raw m64 into a decimal. The setter encodes with 3 as the digit
        /// count, matching the 3 that A1s passes to Stored, then updates the CRC. The other decimal
        /// properties follow this pattern with their own counts: B uses 4, CO2t 2, and LHV and HHV
        /// 0.
        /// </summary>
        public override decimal A1
        {
            get
            {
                return new m64(instance.A1).ToDecimal();
            }
            set
            {
                instance.A1 = m64.m64FromDecimal(value, 3).ToM64RAW();
                updateCRC();
            }
        }

        public override decimal A2
        {
            get
            {
                return new m64(instance.A2).ToDecimal();
            }
            set
            {
                instance.A2 = m64.m64FromDecimal(value, 3).ToM64RAW();
                updateCRC();
            }
        }

        public override decimal B
        {
            get
            {
                return new m64(instance.B).ToDecimal();
            }
            set
            {
                instance.B = m64.m64FromDecimal(value, 4).ToM64RAW();
                updateCRC();
            }
        }

        public override decimal CO2t
        {
            get
            {
                return new m64(instance.CO2t).ToDecimal();
            }
            set
            {
                instance.CO2t = m64.m64FromDecimal(value, 2).ToM64RAW();
                updateCRC();
            }
        }

        public override decimal LHV
        {
            get
            {
                return new m64(instance.LHV).ToDecimal();
            }
            set
            {
                instance.LHV = m64.m64FromDecimal(value, 0).ToM64RAW();
                updateCRC();
            }
        }

        public override decimal HHV
        {
            get
            {
                return new m64(instance.HHV).ToDecimal();
            }
            set
            {
                instance.HHV = m64.m64FromDecimal(value, 0).ToM64RAW();
                updateCRC();
            }
        }

        public override decimal MAir
        {
            get
            {
                return new m64(instance.m_air).ToDecimal();
            }
            set
            {
                instance.m_air = m64.m64FromDecimal(value, 2).ToM64RAW();
                updateCRC();
            }
        }

        public override decimal MH2O
        {
            get
            {
                return new m64(instance.m_H2O).ToDecimal();
            }
            set
            {
                instance.m_H2O = m64.m64FromDecimal(value, 3).ToM64RAW();
                updateCRC();
            }
        }

        public override decimal VgasDry
        {
            get
            {
                return new m64(instance.Vgas_dry).ToDecimal();
            }
            set
            {
                instance.Vgas_dry = m64.m64FromDecimal(value, 2).ToM64RAW();
                updateCRC();
            }
        }

        public override decimal Rho
        {
            get
            {
                return new m64(instance.rho).ToDecimal();
            }
            set
            {
                instance.rho = m64.m64FromDecimal(value, 3).ToM64RAW();
                updateCRC();
            }
        }

        /// <summary>
        /// Phase is stored directly as the enum value, and changing it also refreshes the CRC.
        /// </summary>
        public override COMB_PHASE_ENUM Phase
        {
            get
            {
                return instance.phase;
            }
            set
            {
                instance.phase = value;
                updateCRC();
            }
        }

        public override byte[] ToRawByte ()
        {
            return ToRawByte<DataStructs.COMBUSTIBLE> (instance);
        }

        /// <summary>
        /// Copies by serializing to raw bytes and parsing them back, so the result is a new Fuel
        /// built from the current image, including its current crc16.
        /// </summary>
        public override FuelLib Copy ()
        {
            byte[] raw = ToRawByte();
            return new Fuel(raw);
        }


        /// <summary>
        /// Only the raw image is stored, under "Raw", which the deserialization constructor reads
        /// back.
        /// </summary>
        public void GetObjectData (SerializationInfo info, StreamingContext ctxt)
        {
            info.AddValue("Raw", ToRawByte());
        }

        /// <summary>
        /// Takes the first 254 bytes of the current raw image and stores their CRC, computed with
        /// CRC_FLASH_DATA and 0, in crc16. It must run after the changed field has been written,
        /// because it reads the serialized struct. A raw image shorter than 254 bytes makes
        /// Array.Copy throw.
        /// </summary>
        void updateCRC ()
        {
            byte[] data = new byte[254];
            Array.Copy(ToRawByte(), 0, data, 0, data.Length);
            instance.crc16 = CommunicationUtils.CalcCRC(data, CRC_FLASH_DATA, 0);
        }

    }
}
