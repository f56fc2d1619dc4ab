/*
 * Presents one K2 analyzer record, a marshalled RECORD struct, as the common Record properties,
 * most of them mapped onto the nested plant fields. Text fields are converted with GetString4Class
 * and SetString4Class. Copy rebuilds the struct from its raw bytes and then copies each sample
 * separately, because ToRawByte serializes only the struct and not Samples. Equals matches
 * identity and plant data, EqualsDB matches only plant data, and Compatible gates a record on
 * family and version bytes.
 */
using System;
using EllaLio.Core.Data.Analyzer;
using EllaLio.Core.Data.Utils;
using static EllaLio.Core.K2.Data.Analyzer.K2DataStructs;

namespace EllaLio.Core.K2.Data.Analyzer
{
  /// <summary>
  /// classe to show all filed
  /// </summary>
  public class K2Record : Record
  {
    private RECORD instance;

    private K2Record() : base(e_AnalyzerType.K2)
    { }

    public K2Record(byte[] rawData) : base(e_AnalyzerType.K2)
    {
      instance = FromRawByte<RECORD>(rawData);
    }

    public static readonly int MAX_RECORD_NUMBER = 8000;

    public override uint Number
    {
      get => instance.plant.number;
      // Stored as ushort, so in an unchecked context numbers above 65535 wrap; for example, 70000
      // becomes 4464.
      set => instance.plant.number = (ushort)value;
    }

    public override string Client
    {
      get => instance.plant.client_name.GetString4Class();
      set => value.SetString4Class(instance.plant.client_name);
    }

    public override string Burner
    {
      get => instance.plant.burner_model.GetString4Class();
      set => value.SetString4Class(instance.plant.burner_model);
    }

    public override string Operator
    {
      get => instance.plant.operator_name.GetString4Class();
      set => value.SetString4Class(instance.plant.operator_name);
    }

    public override float Altitude
    {
      get => instance.plant.altitude;
      set
      {
        // Out-of-range values are ignored and the old altitude is kept; fractions are truncated by
        // the cast, so 12.7 stores 12.
        if (value is >= 0 and <= 65535)
          instance.plant.altitude = (ushort)value;
      }
    }

    public override uint RHAir
    {
      get
      {
        // rh_air is a byte, so only the upper bound matters and stored values above 100 read as 0.
        // The setter does not check, and in an unchecked context 300 is stored as 44.
        if (instance.plant.rh_air is >= 0 and <= 100)
          return instance.plant.rh_air;
        return 0;
      }
      set => instance.plant.rh_air = (byte)value;
    }

    public override string ClientAddr1
    {
      get => instance.plant.client_addr1.GetString4Class();
      set => value.SetString4Class(instance.plant.client_addr1);
    }
    public override string ClientAddr2
    {
      get => instance.plant.client_addr2.GetString4Class();
      set => value.SetString4Class(instance.plant.client_addr2);
    }
    public override string ClientAddr3
    {
      get => instance.plant.client_addr3.GetString4Class();
      set => value.SetString4Class(instance.plant.client_addr3);
    }
    public override string ClientTel
    {
      get => instance.plant.client_tel.GetString4Class();
      set => value.SetString4Class(instance.plant.client_tel);
    }

    public override string BurnerAddr1
    {
      get => instance.plant.burner_addr1.GetString4Class();
      set => value.SetString4Class(instance.plant.burner_addr1);
    }
    public override string BurnerAddr2
    {
      get => instance.plant.burner_addr2.GetString4Class();
      set => value.SetString4Class(instance.plant.burner_addr2);
    }
    public override string BurnerAddr3
    {
      get => instance.plant.burner_addr3.GetString4Class();
      set => value.SetString4Class(instance.plant.burner_addr3);
    }
    public override string BurnerTel
    {
      get => instance.plant.burner_tel.GetString4Class();
      set => value.SetString4Class(instance.plant.burner_tel);
    }

    public override byte Version
    {
      get => instance.version;
      set => instance.version = value;
    }

    public override byte VersionPlant
    {
      get => instance.plant.version;
      set => instance.plant.version = value;
    }

    public override string Meter0
    {
      get => instance.plant.meter_0.GetString4Class();
      set => value.SetString4Class(instance.plant.meter_0);
    }

    public override string Meter1
    {
      get => instance.plant.meter_1.GetString4Class();
      set => value.SetString4Class(instance.plant.meter_1);
    }

    public override string Meter2
    {
      get => instance.plant.meter_2.GetString4Class();
      set => value.SetString4Class(instance.plant.meter_2);
    }

    public override string Meter3
    {
      get => instance.plant.meter_3.GetString4Class();
      set => value.SetString4Class(instance.plant.meter_3);
    }

    public override byte FuelIndex
    {
      get => instance.plant.combustible;
      set => instance.plant.combustible = value;
    }
    
    public override DateTime Datetime { get => instance.plant.date.ToDateTime(); }
    public override DataStructs.DATE RecordingDate
    {
      get => instance.plant.date;
      set => instance.plant.date = value;
    }

    public override byte[] ToRawByte()
    {
      return ToRawByte(instance);
    }

    public override MemorySlotLib Copy()
    {
      // The raw-byte round trip gives the copy its own struct; each sample is then copied with its
      // own Copy.
      EllaLio.Core.Data.Analyzer.Record copy = new K2Record(ToRawByte());
      foreach (var sample in Samples)
        copy.Samples.Add(sample.Copy());
      return copy;
    }

    public override bool Equals(object obj)
    {
      if (obj == null && this == null)
        return true;
      if (obj == null && this != null)
        return false;

      if (obj is K2Record)
      {
        // The check and the cast are both on K2Record, so a Record of another family returns
        // false.
        var compare = (K2Record)obj;
        // Number, altitude, date, time, fuel, analysis count and all client, burner and operator
        // strings must match; meters are not compared. String.CompareTo is culture-sensitive, so
        // text is compared under the current culture.
        if (Number == compare.Number && Altitude == compare.Altitude && Date.CompareTo(compare.Date) == 0 && Time.CompareTo(compare.Time) == 0)
          if (FuelIndex.CompareTo(compare.FuelIndex) == 0 && AnalysesCountWithoutAverage == compare.AnalysesCountWithoutAverage &&
            Client.CompareTo(compare.Client) == 0 && ClientAddr1.CompareTo(compare.ClientAddr1) == 0 && ClientAddr2.CompareTo(compare.ClientAddr2) == 0 && ClientAddr3.CompareTo(compare.ClientAddr3) == 0 && ClientTel.CompareTo(compare.ClientTel) == 0 &&
            Burner.CompareTo(compare.Burner) == 0 && BurnerAddr1.CompareTo(compare.BurnerAddr1) == 0 && BurnerAddr2.CompareTo(compare.BurnerAddr2) == 0 && BurnerAddr3.CompareTo(compare.BurnerAddr3) == 0 && BurnerTel.CompareTo(compare.BurnerTel) == 0 &&
            Operator.CompareTo(compare.Operator) == 0)
            return true;
        return false;
      }
      return false;
    }

    public override bool EqualsDB(EllaLio.Core.Data.Analyzer.Record compare)
    {
      if (compare == null && this == null)
        return true;
      if (compare == null && this != null)
        return false;

      // Unlike Equals, this ignores Number, date, time and analysis count, adds the four meters
      // and accepts any Record without a type check.
      if (Altitude == compare.Altitude)
          if (FuelIndex.CompareTo(compare.FuelIndex) == 0 &&
            Client.CompareTo(compare.Client) == 0 && ClientAddr1.CompareTo(compare.ClientAddr1) == 0 && ClientAddr2.CompareTo(compare.ClientAddr2) == 0 && ClientAddr3.CompareTo(compare.ClientAddr3) == 0 && ClientTel.CompareTo(compare.ClientTel) == 0 &&
            Burner.CompareTo(compare.Burner) == 0 && BurnerAddr1.CompareTo(compare.BurnerAddr1) == 0 && BurnerAddr2.CompareTo(compare.BurnerAddr2) == 0 && BurnerAddr3.CompareTo(compare.BurnerAddr3) == 0 && BurnerTel.CompareTo(compare.BurnerTel) == 0 &&
            Operator.CompareTo(compare.Operator) == 0
            && Meter0.CompareTo(compare.Meter0) == 0 && Meter1.CompareTo(compare.Meter1) == 0 && Meter2.CompareTo(compare.Meter2) == 0 && Meter3.CompareTo(compare.Meter3) == 0
            )
            return true;
      return false;
    }

    public override bool Compatible(e_AnalyzerType family, byte recordVersion, byte plantVersion)
    {
      // All three must hold: K2 family and matching record and plant version bytes.
      return family == e_AnalyzerType.K2 && Version == recordVersion && VersionPlant == plantVersion;
    }
  }
}
