/*
 * Wraps a raw K0 RECORD structure so the shared Record API can read and change it. The byte
 * constructor parses the buffer, each property reads or writes a field of instance, mostly inside
 * instance.plant, and ToRawByte serializes the structure back. Text fields pass through
 * HexUtils.GetString4Class and SetString4Class. Copy rebuilds a record from those bytes and then
 * copies the samples, which are kept in the Samples collection rather than in the structure.
 * Equals, EqualsDB and Compatible decide whether two records match and whether one fits a given
 * analyzer family and structure versions.
 */
using EllaLio.Core.Data.Analyzer;
using static EllaLio.Core.Data.Analyzer.DataStructs;
using EllaLio.Core.Data.Utils;
using System;

namespace EllaLio.Core.K0.Data.Analyzer
{
    public class K0Record : Record
    {        
        public static readonly int MAX_RECORD_NUMBER = 1000;
       
        /// <summary>
        /// Parsed structure holding all the record data; it is the only state the properties touch,
        /// and ToRawByte writes it out.
        /// </summary>
        K0DataStructs.RECORD instance;
        private K0Record() : base(e_AnalyzerType.K0)
        {

        }
        /// <summary>
        /// rawData is parsed by FromRawByte into a RECORD; this constructor does no length check of
        /// its own.
        /// </summary>
        public K0Record(byte[] rawData):base(e_AnalyzerType.K0)
        {
            this.instance = FromRawByte<K0DataStructs.RECORD>(rawData);
        }

        /// <summary>
        /// Stored in a 16-bit field: in an unchecked context the setter cast keeps only the low 16
        /// bits, so 70000 is read back as 4464.
        /// </summary>
        public override UInt32 Number { 
            get
            {
                return instance.plant.number;
            }
            set
            {
                instance.plant.number = (UInt16)value;
            }
        }
        /// <summary>
        /// The text properties all follow this pattern: read a fixed field of instance.plant
        /// through GetString4Class and write it through SetString4Class, passing 255 on every
        /// write.
        /// </summary>
        public override String Client { 
            get {
                return HexUtils.GetString4Class(instance.plant.client_name);
            }
            set
            {
                HexUtils.SetString4Class(value, instance.plant.client_name, 255);
            }
        }
        public override String Burner {
            get
            {
                return HexUtils.GetString4Class(instance.plant.burner_model);
            }
            set
            {
                HexUtils.SetString4Class(value, instance.plant.burner_model, 255);
            }
        }
        public override String Operator {
            get
            {
                return HexUtils.GetString4Class(instance.plant.operator_name);
            }
            set
            {
                HexUtils.SetString4Class(value, instance.plant.operator_name, 255);
            }
        }
        /// <summary>
        /// The setter silently ignores values below 0 or above 65535 and truncates fractions, so
        /// 1234.7 is stored as 1234 and -5 leaves the previous altitude in place.
        /// </summary>
        public override float Altitude { 
            get 
            { 
                return instance.plant.altitude;
            }
            set
            {                
                if (value >= 0 && value <= UInt16.MaxValue)
                    instance.plant.altitude = (UInt16)value;
            }
        }
        /// <summary>
        /// The getter reports 0 for any stored value above 100, so 150 reads as 0. The setter casts
        /// to byte without that check: 300 is stored as 44, and 150 is stored as is but then reads
        /// as 0.
        /// </summary>
        public override UInt32 RHAir
        {
            get
            {
                return (instance.plant.rh_air >= 0 && instance.plant.rh_air <= 100) ? instance.plant.rh_air : 0u;
            }
            set
            {
                instance.plant.rh_air = (byte)value;
            }
        }
        public override String ClientAddr1
        {
            get
            {
                return HexUtils.GetString4Class(instance.plant.client_addr1);
            }
            set
            {
                HexUtils.SetString4Class(value, instance.plant.client_addr1, 255);
            }
        }
        public override String ClientAddr2
        {
            get
            {
                return HexUtils.GetString4Class(instance.plant.client_addr2);
            }
            set
            {
                HexUtils.SetString4Class(value, instance.plant.client_addr2, 255);
            }
        }
        public override String ClientAddr3
        {
            get
            {
                return HexUtils.GetString4Class(instance.plant.client_addr3);
            }
            set
            {
                HexUtils.SetString4Class(value, instance.plant.client_addr3, 255);
            }
        }
        public override String ClientTel
        {
            get
            {
                return HexUtils.GetString4Class(instance.plant.client_tel);
            }
            set
            {
                HexUtils.SetString4Class(value, instance.plant.client_tel, 255);
            }
        }
        public override String BurnerAddr1
        {
            get
            {
                return HexUtils.GetString4Class(instance.plant.burner_addr1);
            }
            set
            {
                HexUtils.SetString4Class(value, instance.plant.burner_addr1, 255);
            }
        }
        public override String BurnerAddr2
        {
            get
            {
                return HexUtils.GetString4Class(instance.plant.burner_addr2);
            }
            set
            {
                HexUtils.SetString4Class(value, instance.plant.burner_addr2, 255);
            }
        }
        public override String BurnerAddr3
        {
            get
            {
                return HexUtils.GetString4Class(instance.plant.burner_addr3);
            }
            set
            {
                HexUtils.SetString4Class(value, instance.plant.burner_addr3, 255);
            }
        }
        public override String BurnerTel
        {
            get
            {
                return HexUtils.GetString4Class(instance.plant.burner_tel);
            }
            set
            {
                HexUtils.SetString4Class(value, instance.plant.burner_tel, 255);
            }
        }
        /// <summary>
        /// Version comes from the top-level structure and VersionPlant from the plant block;
        /// Compatible compares both against the expected pair.
        /// </summary>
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
        public override byte VersionPlant
        {
            get
            {
                return instance.plant.version;
            }
            set
            {
                instance.plant.version = value;
            }
        }
        public override String Meter0 
        {
            get
            {
                return HexUtils.GetString4Class(instance.plant.meter_0);
            }
            set
            {
                HexUtils.SetString4Class(value, instance.plant.meter_0, 255);
            }
        }
        public override String Meter1
        {
            get
            {
                return HexUtils.GetString4Class(instance.plant.meter_1);
            }
            set
            {
                HexUtils.SetString4Class(value, instance.plant.meter_1, 255);
            }
        }
        public override String Meter2
        {
            get
            {
                return HexUtils.GetString4Class(instance.plant.meter_2);
            }
            set
            {
                HexUtils.SetString4Class(value, instance.plant.meter_2, 255);
            }
        }

        public override string Meter3
        {
            get
            {
                return HexUtils.GetString4Class(instance.plant.meter_3);
            }
            set
            {
                HexUtils.SetString4Class(value, instance.plant.meter_3, 255);
            }
        }
        /// <summary>
        /// FuelIndex is the raw combustible byte of the plant block; both Equals and EqualsDB
        /// compare it.
        /// </summary>
        public override byte FuelIndex
        {
            get
            {
                return instance.plant.combustible;
            }
            set
            {
                instance.plant.combustible = value;
            }
        }
        /// <summary>
        /// Read-only view of plant.date converted with ToDateTime; change the date through
        /// RecordingDate.
        /// </summary>
        public override DateTime Datetime
        {
            get
            {
                    return instance.plant.date.ToDateTime();                                                    
            }
        }

        public override DATE RecordingDate
        {
            get
            {
                return instance.plant.date;
            }
            set
            {
                instance.plant.date=value;
            }
        }

        /// <summary>
        /// Only the RECORD structure is serialized; samples are not part of these bytes.
        /// </summary>
        public override byte[] ToRawByte()
        {
            return base.ToRawByte<K0DataStructs.RECORD>(instance);
        }

        /// <summary>
        /// Round-tripping through ToRawByte gives the copy its own parsed RECORD. Because the bytes
        /// carry no samples, each sample is then added as the result of its own Sample.Copy.
        /// </summary>
        public override MemorySlotLib Copy()
        {
            var ret = new K0Record(this.ToRawByte());
            foreach(Sample sample in Samples)
                ret.Samples.Add(sample.Copy());
            return ret;
        }

        /// <summary>
        /// Two K0Record objects are equal when Number, Altitude, Date, Time, FuelIndex,
        /// AnalysesCountWithoutAverage and every client, burner, operator and meter text field
        /// match. Any object that is not a K0Record gives false. Strings are compared with
        /// CompareTo, which is culture-sensitive, and only a result of 0 counts as a match.
        /// </summary>
        public override bool Equals(object? obj)
        {
            if(obj == null && this == null)
                return true;
            if (obj == null && this != null)
                return false;
            if (obj is K0Record record)
            {
                if(this.Number == record.Number && this.Altitude == record.Altitude && this.Date.CompareTo(record.Date)==0 && this.Time.CompareTo(record.Time)==0 )
                    if(this.FuelIndex.CompareTo(record.FuelIndex)==0 && this.AnalysesCountWithoutAverage == record.AnalysesCountWithoutAverage &&
                        this.Client.CompareTo(record.Client) == 0 && this.ClientAddr1.CompareTo(record.ClientAddr1) == 0 && this.ClientAddr2.CompareTo(record.ClientAddr2) == 0 &&
                        this.ClientAddr3.CompareTo(record.ClientAddr3) == 0 && this.ClientTel.CompareTo(record.ClientTel) == 0 &&
                        this.Burner.CompareTo(record.Burner) == 0 && this.BurnerAddr1.CompareTo(record.BurnerAddr1) == 0 && this.BurnerAddr2.CompareTo(record.BurnerAddr2) == 0 &&
                        this.BurnerAddr3.CompareTo(record.BurnerAddr3) == 0 && this.BurnerTel.CompareTo(record.BurnerTel) == 0 && this.Operator.CompareTo(record.Operator) == 0 &&
                        this.Meter0.CompareTo(record.Meter0) == 0 && this.Meter1.CompareTo(record.Meter1) == 0 && this.Meter2.CompareTo(record.Meter2) == 0 && this.Meter3.CompareTo(record.Meter3) == 0)
                            return true;
                return false;
            }
            else 
                return false;

        }

        /// <summary>
        /// Looser match than Equals: Number, Date, Time and the analysis count are left out, so two
        /// records with the same plant details recorded at different times compare as equal.
        /// compare may be any Record, not only a K0Record.
        /// </summary>
        public override bool EqualsDB(Record? compare)
        {
            if (compare == null && this == null)
                return true;
            if (compare == null && this != null)
                return false;
            if (this.Altitude == compare.Altitude)
                if (this.FuelIndex.CompareTo(compare.FuelIndex) == 0 && this.Client.CompareTo(compare.Client) == 0 && 
                    this.ClientAddr1.CompareTo(compare.ClientAddr1) == 0 && this.ClientAddr2.CompareTo(compare.ClientAddr2) == 0 &&this.ClientAddr3.CompareTo(compare.ClientAddr3) == 0 && 
                    this.ClientTel.CompareTo(compare.ClientTel) == 0 && this.Burner.CompareTo(compare.Burner) == 0 && 
                    this.BurnerAddr1.CompareTo(compare.BurnerAddr1) == 0 && this.BurnerAddr2.CompareTo(compare.BurnerAddr2) == 0 &&this.BurnerAddr3.CompareTo(compare.BurnerAddr3) == 0 && this.BurnerTel.CompareTo(compare.BurnerTel) == 0 && this.Operator.CompareTo(compare.Operator) == 0 &&
                    this.Meter0.CompareTo(compare.Meter0) == 0 && this.Meter1.CompareTo(compare.Meter1) == 0 && this.Meter2.CompareTo(compare.Meter2) == 0 && 
                    this.Meter3.CompareTo(compare.Meter3) == 0 )
                    return true;
            return false;
        }

        /// <summary>
        /// Returns true only when family is K0 and recordVersion and plantVersion equal this
        /// record's Version and VersionPlant. A matching plant version paired with a different
        /// record version gives false.
        /// </summary>
        public override bool Compatible(e_AnalyzerType family, byte recordVersion, byte plantVersion)
        {
            bool retValue = false;
            if (family == e_AnalyzerType.K0 && this.Version == recordVersion && this.VersionPlant == plantVersion)
                retValue = true;
            return retValue;
        }
    }
}
