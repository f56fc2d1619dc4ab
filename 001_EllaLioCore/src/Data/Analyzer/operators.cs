/*
 * Keeps eight operator name rows in two forms: the raw DataStructs.OPERATOR value and a
 * List<Operator> mirror built from it. Each row setter writes the raw row and the matching list
 * entry, while names edited directly on the list's entries are pushed back into the raw rows by
 * ToRawByte. Both constructors and Copy go through raw bytes, and ISerializable stores those same
 * bytes under the key Raw, so serialization, copying and export share one path.
 */
using System;
using System.Collections.Generic;

using System.Runtime.Serialization;
using EllaLio.Core.Data.Utils;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using EllaLio.Core.Data.Analyzer;

namespace EllaLio.Core.Data.Analyzer
{
    /// <summary>
    /// Eight operators beign compose of 20 chars
    /// </summary>
    [Serializable()]
    public class Operators : OperatorsLib, ISerializable
    {
        /// <summary>
        /// Mirror of the eight rows; entry i is built from Row i with Order i.
        /// </summary>
        private List<Operator> _operators;
        // Raw data instance host
        DataStructs.OPERATOR instance;

        public Operators(byte[] rawData)
        {
            instance = FromRawByte<DataStructs.OPERATOR>(rawData);
            // The list must exist before any row setter runs, since every setter also writes into
            // _operators.
            _operators = Populate();
        }

        public Operators(SerializationInfo info, StreamingContext ctxt)
        {
            // Rebuilds from the byte array that GetObjectData stored under Raw.
            byte[] rawData = (byte[])info.GetValue("Raw", typeof(byte[]));

            instance = FromRawByte<DataStructs.OPERATOR>(rawData);
            _operators = Populate();
        }

        /// <summary>
        /// Returns the live mirror list, so Name edits made by callers are written out on the next
        /// ToRawByte.
        /// </summary>
        public override List<Operator> List => _operators;

        public string this[int index]
        {
            get
            {
                // Indices 0-7 map to Row0-Row7; any other index reads as an empty string and is
                // ignored on set.
                switch(index)
                {
                    case 0: return Row0;
                    case 1: return Row1;
                    case 2: return Row2;
                    case 3: return Row3;
                    case 4: return Row4;
                    case 5: return Row5;
                    case 6: return Row6;
                    case 7: return Row7;
                    default: return "";
                }
            }
            set
            {
                switch (index)
                {
                    case 0: Row0 = value; break;
                    case 1: Row1 = value; break;
                    case 2: Row2 = value; break;
                    case 3: Row3 = value; break;
                    case 4: Row4 = value; break;
                    case 5: Row5 = value; break;
                    case 6: Row6 = value; break;
                    case 7: Row7 = value; break;
                }
                return;
            }
        }

        public String Row0
        {
            get
            {
                return HexUtils.GetString4Class(instance.row_0);
            }
            set
            {
                // Writes the raw row through HexUtils with 0xff as third argument, then copies the
                // name into list entry 0 so both views agree.
                HexUtils.SetString4Class(value, instance.row_0, 0xff);
                _operators[0].Name = value;
            }
        }

        public String Row1
        {
            get
            {
                return HexUtils.GetString4Class(instance.row_1);
            }
            set
            {
                HexUtils.SetString4Class(value, instance.row_1, 0xff);
                _operators[1].Name = value;
            }
        }

        public String Row2
        {
            get
            {
                return HexUtils.GetString4Class(instance.row_2);
            }
            set
            {
                HexUtils.SetString4Class(value, instance.row_2, 0xff);
                _operators[2].Name = value;
            }
        }

        public String Row3
        {
            get
            {
                return HexUtils.GetString4Class(instance.row_3);
            }
            set
            {
                HexUtils.SetString4Class(value, instance.row_3, 0xff);
                _operators[3].Name = value;
            }
        }

        public String Row4
        {
            get
            {
                return HexUtils.GetString4Class(instance.row_4);
            }
            set
            {
                HexUtils.SetString4Class(value, instance.row_4, 0xff);
                _operators[4].Name = value;
            }
        }

        public String Row5
        {
            get
            {
                return HexUtils.GetString4Class(instance.row_5);
            }
            set
            {
                HexUtils.SetString4Class(value, instance.row_5, 0xff);
                _operators[5].Name = value;
            }
        }

        public String Row6
        {
            get
            {
                return HexUtils.GetString4Class(instance.row_6);
            }
            set
            {
                HexUtils.SetString4Class(value, instance.row_6, 0xff);
                _operators[6].Name = value;
            }
        }

        public String Row7
        {
            get
            {
                return HexUtils.GetString4Class(instance.row_7);
            }
            set
            {
                HexUtils.SetString4Class(value, instance.row_7, 0xff);
                _operators[7].Name = value;
            }
        }

        private List<Operator> Populate()
        {
            // Only Order and Name are filled; Id and Avatar stay at their defaults and are not
            // kept in the raw rows.
            return new List<Operator>()
            {
                new Operator(){Order = 0, Name = Row0},
                new Operator(){Order = 1, Name = Row1},
                new Operator(){Order = 2, Name = Row2},
                new Operator(){Order = 3, Name = Row3},
                new Operator(){Order = 4, Name = Row4},
                new Operator(){Order = 5, Name = Row5},
                new Operator(){Order = 6, Name = Row6},
                new Operator(){Order = 7, Name = Row7}
            };
        }

        /// <summary>
        /// Passes each list entry's Name back through its row setter, so names edited through List
        /// reach the raw rows; each setter also reassigns the same name to its list entry.
        /// </summary>
        private void Riverse()
        {
            // The row setters cannot be called before the _operators field is loaded
            Row0 = _operators[0].Name;
            Row1 = _operators[1].Name;
            Row2 = _operators[2].Name;
            Row3 = _operators[3].Name;
            Row4 = _operators[4].Name;
            Row5 = _operators[5].Name;
            Row6 = _operators[6].Name;
            Row7 = _operators[7].Name;
        }
        
        public override Operators Copy()
        {
            // Copies through ToRawByte, so pending list edits are included in the new instance.
            return new Operators(ToRawByte());
        }

        public byte[] ToRawByte()
        {
            // Syncing first matters: without Riverse, names changed only through List would be
            // missing from the exported bytes.
            Riverse();
            return ToRawByte<DataStructs.OPERATOR>(instance);
        }

        public void GetObjectData(SerializationInfo info, StreamingContext ctxt)
        {
            // Stores only the raw bytes; the list is rebuilt from them on deserialization.
            info.AddValue("Raw", ToRawByte());
        }

    }//class
}//namespace
