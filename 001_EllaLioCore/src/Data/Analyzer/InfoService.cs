/*
 * Wraps a fixed-layout INFOSERVICE record of six text rows and converts between the struct's byte
 * arrays and strings through HexUtils. Construction from raw bytes, copying and .NET serialization
 * all pass through the same raw image that ToRawByte produces.
 */
using EllaLio.Core.Data.Utils;
using MITEVEX.Utility.Core;
using System.Runtime.Serialization;
using System;

namespace EllaLio.Core.Data.Analyzer
{

    [Serializable]
    public class InfoService : VComBindable, ISerializable
    {
        /// <summary>
        /// The whole record; each Row property reads or writes one of its arrays.
        /// </summary>
        DataStructs.INFOSERVICE instance;

        /// <summary>
        /// Leaves instance at its default, and no raw data is parsed.
        /// </summary>
        public InfoService() { }
        public InfoService (byte [] rawData)
        {
            instance = FromRawByte<DataStructs.INFOSERVICE> (rawData);
        }

        /// <summary>
        /// Deserialization constructor: rebuilds the record from the "Raw" bytes written by
        /// GetObjectData.
        /// </summary>
        public InfoService(SerializationInfo info, StreamingContext ctxt)
        {
            byte[] rawData = (byte[])info.GetValue("Raw", typeof(byte[]));
            instance = FromRawByte<DataStructs.INFOSERVICE> (rawData);
        }

        public string Row0
        {
            get
            {
                return HexUtils.GetString4Class(instance.row_0);
            }
            set
            {
                // Writes the text into row_0's existing array in place rather than replacing it;
                // Row1 to Row5 work the same way on their own rows.
                HexUtils.SetString4Class(value, instance.row_0, 0xFF);
            }
        }

        public string Row1
        {
            get
            {
                return HexUtils.GetString4Class(instance.row_1);
            }
            set
            {
                HexUtils.SetString4Class(value, instance.row_1, 0xFF);
            }
        }

        public string Row2
        {
            get
            {
                return HexUtils.GetString4Class(instance.row_2);
            }
            set
            {
                HexUtils.SetString4Class(value, instance.row_2, 0xFF);
            }
        }

        public string Row3
        {
            get
            {
                return HexUtils.GetString4Class(instance.row_3);
            }
            set
            {
                HexUtils.SetString4Class(value, instance.row_3, 0xFF);
            }
        }

        public string Row4
        {
            get
            {
                return HexUtils.GetString4Class(instance.row_4);
            }
            set
            {
                HexUtils.SetString4Class(value, instance.row_4, 0xFF);
            }
        }

        public string Row5
        {
            get
            {
                return HexUtils.GetString4Class(instance.row_5);
            }
            set
            {
                HexUtils.SetString4Class(value, instance.row_5, 0xFF);
            }
        }

        /// <summary>
        /// Copies by serializing to raw bytes and parsing a new record from them.
        /// </summary>
        public InfoService Copy ()
        {
            return new InfoService (ToRawByte ());
        }

        public byte [] ToRawByte ()
        {
            return ToRawByte<DataStructs.INFOSERVICE>(instance);
        }


        public void GetObjectData (SerializationInfo info, StreamingContext ctxt)
        {
            info.AddValue("Raw", ToRawByte());
        }
    }

}
