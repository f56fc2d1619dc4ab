/*
 * Wraps a fixed-layout HEADERS record of six text rows and moves it to and from raw bytes; .NET
 * serialization and copying go through that byte image. A header can instead be given as a single
 * string. While that string is non-empty, FullHeader returns it in place of the rows.
 */
using EllaLio.Core.Data.Utils;
using MITEVEX.Utility.Core;
using System.Runtime.Serialization;
using System;

namespace EllaLio.Core.Data.Analyzer
{

    [Serializable]
    public class Headers : VComBindable, ISerializable
    {
        DataStructs.HEADERS instance;
        /// <summary>
        /// Text given directly; when non-empty it takes precedence over the rows in FullHeader. It
        /// is not part of the raw image.
        /// </summary>
        string j1Header;

        Headers() { }

        public Headers(byte[] rawData)
        {
            instance = FromRawByte<DataStructs.HEADERS>(rawData);
        }

        public Headers(SerializationInfo info, StreamingContext ctxt)
        {
            byte[] rawData = (byte[])info.GetValue("Raw", typeof(byte[]));
            instance = FromRawByte<DataStructs.HEADERS>(rawData);
        }

        /// <summary>
        /// Keeps only the text and leaves instance at its default, so the rows are not filled from
        /// it.
        /// </summary>
        public Headers(string j1Header)
        {
            this.j1Header = j1Header;
        }

        /// <summary>
        /// Returns j1Header if it is non-empty, otherwise the six rows joined in order with no
        /// separator. Setting it only stores the text and leaves the rows unchanged; setting null
        /// or empty makes the getter fall back to the rows.
        /// </summary>
        public string FullHeader { 
            get
            {
                if (!string.IsNullOrEmpty(j1Header))
                {
                    return j1Header;
                }
                return Row0 + Row1 + Row2 + Row3 + Row4 + Row5; 
            } 
            set
            {
                j1Header = value;
            }
        }

        public string Row0
        {
            get
            {
                return HexUtils.GetString4Class(instance.row_0);
            }
            set
            {
                // Writes the text into the row's existing byte array in place; the other row
                // setters do the same for their own rows.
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
        /// Copies through the raw image, so only the struct rows carry over and j1Header does not.
        /// </summary>
        public Headers Copy ()
        {
            return new Headers (ToRawByte ());
        }

        public byte [] ToRawByte ()
        {
            return ToRawByte<DataStructs.HEADERS>(instance);
        }


        /// <summary>
        /// Stores only the raw image, under "Raw", which the deserialization constructor reads
        /// back.
        /// </summary>
        public void GetObjectData (SerializationInfo info, StreamingContext ctxt)
        {
            info.AddValue("Raw", ToRawByte());
        }
    }

}
