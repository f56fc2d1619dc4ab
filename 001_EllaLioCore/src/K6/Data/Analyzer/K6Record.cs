/*
 * Wraps one stored K6 record as a structure decoded from raw bytes, exposing its plant fields
 * through the Record base properties, with every setter writing straight back into that structure.
 * ToRawByte re-encodes the structure, so the bytes carry every setter change made so far. Copy
 * rebuilds a new record from those bytes and then copies each sample. There are two comparisons:
 * Equals matches a whole record, including number, date, time and analysis count, while EqualsDB
 * matches only plant, client and meter details. Compatible tells whether this record's family and
 * version bytes match a given triple.
 */
using System;
using EllaLio.Core.Data.Analyzer;
using EllaLio.Core.Data.Utils;

namespace EllaLio.Core.K6.Data.Analyzer
{
    public class K6Record : Record
    {

        public static readonly int MAX_RECORD_NUMBER = 2000;
        /// <summary>
        /// Decoded structure that holds every plant field of the record; all properties below read
        /// and write it directly and ToRawByte serializes it.
        /// </summary>
        private K6DataStructs.RECORD instance;


        private K6Record() : base(e_AnalyzerType.K6)
        { }

        /// <summary>
        /// Decodes the bytes into instance through the base FromRawByte helper; the bytes must be
        /// laid out as a K6 RECORD structure.
        /// </summary>
        public K6Record(byte[] rawData) : base(e_AnalyzerType.K6)
        {
            instance = FromRawByte<K6DataStructs.RECORD>(rawData);
        }

        /// <summary>
        /// Record number
        /// </summary>
        public override uint Number
        {
            get
            {
                return instance.plant.number;
            }
            set
            {
                // The cast keeps only the low 16 bits, so in an unchecked context 70000 is stored
                // and read back as 4464.
                instance.plant.number = (UInt16)value;
            }
        }

        /// <summary>
        /// Client name
        /// </summary>
        public override string Client
        {
            get
            {
                // Every text field in this class is read with GetString4Class and written with
                // SetString4Class into the same plant field, passing 255; the same pattern repeats
                // for the burner, operator, address, phone and meter fields.
                return instance.plant.client_name.GetString4Class();
            }
            set
            {
                value.SetString4Class(instance.plant.client_name, 255);
            }
        }

        /// <summary>
        /// Burner model
        /// </summary>
        public override string Burner
        {
            get
            {
                return instance.plant.burner_model.GetString4Class();
            }
            set
            {
                value.SetString4Class(instance.plant.burner_model, 255);
            }
        }

        /// <summary>
        /// Account operator
        /// </summary>
        public override string Operator
        {
            get
            {
                return instance.plant.operator_name.GetString4Class();
            }
            set
            {
                value.SetString4Class(instance.plant.operator_name, 255);
            }
        }

        /// <summary>
        /// Accessor for Plant Altitude
        /// </summary>
        public override float Altitude
        {
            get
            {
                return instance.plant.altitude;
            }
            set
            {
                // Values outside 0..65535, and NaN, which fails both comparisons, are dropped
                // silently and the old altitude is kept; accepted values lose their fraction, so
                // 1234.7 is stored as 1234.
                if (value >= 0 && value <= UInt16.MaxValue)
                    instance.plant.altitude = (ushort)value;
            }
        }

        /// <summary>
        /// Relative humidity of air
        /// </summary>
        public override uint RHAir
        {
            get
            {
                // A stored value above 100 is reported as 0 rather than passed on, so 150 reads
                // back as 0; 0 through 100 come back unchanged.
                return instance.plant.rh_air >= 0 && instance.plant.rh_air <= 100 ? instance.plant.rh_air : 0u;
            }
            set
            {
                // No range check here: the byte cast keeps the low 8 bits, so in an unchecked
                // context 300 is stored as 44, which the getter then returns because it lies
                // within 0..100.
                instance.plant.rh_air = (byte)value;
            }
        }

        /// <summary>
        /// First address line of the client
        /// </summary>
        public override string ClientAddr1
        {
            get
            {
                return instance.plant.client_addr1.GetString4Class();
            }
            set
            {
                value.SetString4Class(instance.plant.client_addr1, 255);
            }
        }

        /// <summary>
        /// Second address line of the client
        /// </summary>
        public override string ClientAddr2
        {
            get
            {
                return instance.plant.client_addr2.GetString4Class();
            }
            set
            {
                value.SetString4Class(instance.plant.client_addr2, 255);
            }
        }

        /// <summary>
        /// Third address line of the client
        /// </summary>
        public override string ClientAddr3
        {
            get
            {
                return instance.plant.client_addr3.GetString4Class();
            }
            set
            {
                value.SetString4Class(instance.plant.client_addr3, 255);
            }
        }

        /// <summary>
        /// Client phone
        /// </summary>
        public override string ClientTel
        {
            get
            {
                return instance.plant.client_tel.GetString4Class();
            }
            set
            {
                value.SetString4Class(instance.plant.client_tel, 255);
            }
        }

        /// <summary>
        /// First address line of the burner
        /// </summary>
        public override string BurnerAddr1
        {
            get
            {
                return instance.plant.burner_addr1.GetString4Class();
            }
            set
            {
                value.SetString4Class(instance.plant.burner_addr1, 255);
            }
        }

        /// <summary>
        /// Second address line of the burner
        /// </summary>
        public override string BurnerAddr2
        {
            get
            {
                return instance.plant.burner_addr2.GetString4Class();
            }
            set
            {
                value.SetString4Class(instance.plant.burner_addr2, 255);
            }
        }

        /// <summary>
        /// Third address line of the burner
        /// </summary>
        public override string BurnerAddr3
        {
            get
            {
                return instance.plant.burner_addr3.GetString4Class();
            }
            set
            {
                value.SetString4Class(instance.plant.burner_addr3, 255);
            }
        }

        /// <summary>
        /// Burner phone
        /// </summary>
        public override string BurnerTel
        {
            get
            {
                return instance.plant.burner_tel.GetString4Class();
            }
            set
            {
                value.SetString4Class(instance.plant.burner_tel, 255);
            }
        }

        /// <summary>
        /// Record version
        /// </summary>
        public override byte Version
        {
            get
            {
                // Record structure version byte, one of the two bytes Compatible checks.
                return instance.version;
            }
            set
            {
                instance.version = value;
            }
        }

        /// <summary>
        /// Plant version
        /// </summary>
        public override byte VersionPlant
        {
            get
            {
                // Plant structure version byte, the other byte Compatible checks.
                return instance.plant.version;
            }
            set
            {
                instance.plant.version = value;
            }
        }

        /// <summary>
        /// First free field of the plant data
        /// </summary>
        public override string Meter0
        {
            get
            {
                return instance.plant.meter_0.GetString4Class();
            }
            set
            {
                value.SetString4Class(instance.plant.meter_0, 255);
            }
        }

        /// <summary>
        /// Second free field of the plant data
        /// </summary>
        public override string Meter1
        {
            get
            {
                return instance.plant.meter_1.GetString4Class();
            }
            set
            {
                value.SetString4Class(instance.plant.meter_1, 255);
            }
        }

        /// <summary>
        /// Third free field of the plant data
        /// </summary>
        public override string Meter2
        {
            get
            {
                return instance.plant.meter_2.GetString4Class();
            }
            set
            {
                value.SetString4Class(instance.plant.meter_2, 255);
            }
        }

        /// <summary>
        /// Fourth free field of the plant data
        /// </summary>
        public override string Meter3
        {
            get
            {
                return instance.plant.meter_3.GetString4Class();
            }
            set
            {
                value.SetString4Class(instance.plant.meter_3, 255);
            }
        }

        /// <summary>
        /// Fuel index used during the measurements  
        /// </summary>
        public override byte FuelIndex
        {
            get
            {
                // Kept in the plant's combustible field and passed through without any range
                // check.
                return instance.plant.combustible;
            }
            set
            {
                instance.plant.combustible = value;
            }
        }

        public override DateTime Datetime
        {
            get
            {
                // Converted from the stored DATE on each read; there is no setter, so changes go
                // through RecordingDate, which writes the same field.
                return instance.plant.date.ToDateTime();
            }
        }

        public override DataStructs.DATE RecordingDate { get { return instance.plant.date; } set { instance.plant.date = value; } }

        /// <summary>
        /// To internal representation for analyzer communication    
        /// </summary>
        /// <returns>The internal representation.</returns>
        public override byte[] ToRawByte()
        {
            // Serializes the current instance, so every setter change made before this call is
            // included in the bytes.
            return ToRawByte<K6DataStructs.RECORD>(instance);
        }

        public override MemorySlotLib Copy()
        {
            // Round-trips through the byte form so the new record is built from its own decoded
            // structure rather than from this record's fields.
            Record record = new K6Record(ToRawByte());

            // Samples are copied one by one with their own Copy, so the new record does not hold
            // this record's sample objects.
            foreach (Sample sample in this.Samples)
            {
                record.Samples.Add(sample.Copy());
            }
            return record;
        }

        /// <summary>
        /// Standard equality comparator
        /// </summary>
        /// <param name="obj">Object tested</param>
        /// <returns>True if equal</returns>
        public override bool Equals(object obj)
        {
            // Any argument that is not a K6Record, including null, yields false.
            if (obj == null && this == null)
                return true;
            else if (obj == null && this != null)
                return false;
            else if (obj is K6Record)
            {

                K6Record compare = (K6Record)obj;
                // Compares number, altitude, date, time, fuel index, analysis count and the
                // client, burner and operator strings. Meter fields and version bytes are not
                // compared. String CompareTo is culture-aware, so strings that the current culture
                // treats as equal count as equal.
                if (this.Number == compare.Number &&
                    this.Altitude == compare.Altitude &&
                    this.Date.CompareTo(compare.Date) == 0 &&
                    this.Time.CompareTo(compare.Time) == 0 &&
                    this.FuelIndex.CompareTo(compare.FuelIndex) == 0 &&
                    this.AnalysesCountWithoutAverage == compare.AnalysesCountWithoutAverage &&
                    this.Client.CompareTo(compare.Client) == 0 &&
                    this.ClientAddr1.CompareTo(compare.ClientAddr1) == 0 &&
                    this.ClientAddr2.CompareTo(compare.ClientAddr2) == 0 &&
                    this.ClientAddr3.CompareTo(compare.ClientAddr3) == 0 &&
                    this.ClientTel.CompareTo(compare.ClientTel) == 0 &&
                    this.Burner.CompareTo(compare.Burner) == 0 &&
                    this.BurnerAddr1.CompareTo(compare.BurnerAddr1) == 0 &&
                    this.BurnerAddr2.CompareTo(compare.BurnerAddr2) == 0 &&
                    this.BurnerAddr3.CompareTo(compare.BurnerAddr3) == 0 &&
                    this.BurnerTel.CompareTo(compare.BurnerTel) == 0 &&
                    this.Operator.CompareTo(compare.Operator) == 0)
                    return true;
                else
                    return false;
            }
            else
                return false;
        }

        public override bool EqualsDB(Record compare)
        {
            if (compare == null && this == null)
                return true;
            else if (compare == null && this != null)
                return false;
            // Unlike Equals, this ignores number, date, time and analysis count and adds the four
            // meter fields, so two records of the same plant made on different occasions match
            // when every plant detail agrees. The argument may be a record of any family, since
            // only base properties are read.
            if (this.Altitude == compare.Altitude &&
                this.FuelIndex.CompareTo(compare.FuelIndex) == 0 &&
                this.Client.CompareTo(compare.Client) == 0 &&
                this.ClientAddr1.CompareTo(compare.ClientAddr1) == 0 &&
                this.ClientAddr2.CompareTo(compare.ClientAddr2) == 0 &&
                this.ClientAddr3.CompareTo(compare.ClientAddr3) == 0 &&
                this.ClientTel.CompareTo(compare.ClientTel) == 0 &&
                this.Burner.CompareTo(compare.Burner) == 0 &&
                this.BurnerAddr1.CompareTo(compare.BurnerAddr1) == 0 &&
                this.BurnerAddr2.CompareTo(compare.BurnerAddr2) == 0 &&
                this.BurnerAddr3.CompareTo(compare.BurnerAddr3) == 0 &&
                this.BurnerTel.CompareTo(compare.BurnerTel) == 0 &&
                this.Operator.CompareTo(compare.Operator) == 0 &&
                this.Meter0.CompareTo(compare.Meter0) == 0 &&
                this.Meter1.CompareTo(compare.Meter1) == 0 &&
                this.Meter2.CompareTo(compare.Meter2) == 0 &&
                this.Meter3.CompareTo(compare.Meter3) == 0
                )
                return true;
            return false;
        }

        public override bool Compatible(e_AnalyzerType family, byte recordVersion, byte plantVersion)
        {
            // All three must match: a K6 record with versions 3 and 2 is compatible with (K6, 3,
            // 2) but not with (K6, 3, 1) or with any other family.
            return family == e_AnalyzerType.K6 && Version == recordVersion && VersionPlant == plantVersion;
        }
    }
}
