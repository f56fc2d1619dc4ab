/*
 * Abstract base for per-gas settings: O2 reference values and units for each gas, temperature and
 * pressure units, and Pitot parameters. Subclasses resolve a zero-based gas slot to its
 * measurement type and stored values. Two static helpers convert a unit index between the full
 * MU_STANDARD_CONCENTRATION list and the shorter list that DataStructsFunctions.GetMULists returns
 * for a type.
 */
using static EllaLio.Core.Data.Analyzer.DataStructs;
using DataStructsFunctions = EllaLio.Core.Data.Analyzer.DataStructsFunctions;
using MITEVEX.Lang;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace EllaLio.Core.Data.Analyzer;

[Serializable()]
public abstract class Configuration5 : VComBindable, ISerializable
{
    /// <summary>
    /// 0xFF marks no slot; 0x00 to 0x08 are the nine GAS slots, and 0x09 to 0x0B the three NDIR
    /// slots.
    /// </summary>
    public static readonly byte GAS_INVALID_INDEX = 0xFF;
    public static readonly byte GAS1_INDEX = 0x00;
    public static readonly byte GAS2_INDEX = 0x01;
    public static readonly byte GAS3_INDEX = 0x02;
    public static readonly byte GAS4_INDEX = 0x03;
    public static readonly byte GAS5_INDEX = 0x04;
    public static readonly byte GAS6_INDEX = 0x05;
    public static readonly byte GAS7_INDEX = 0x06;
    public static readonly byte GAS8_INDEX = 0x07;
    public static readonly byte GAS9_INDEX = 0x08;
    public static readonly byte NDIR_CO2IR_INDEX = 0x09;
    public static readonly byte NDIR_COIR_INDEX = 0x0A;
    public static readonly byte NDIR_HCIR_INDEX = 0x0B;

    public abstract byte RefO2CO { get; set; }
    public abstract byte RefO2NOx { get; set; }
    public abstract byte RefO2SO2 { get; set; }
    public abstract byte RefO2CxHy { get; set; }
    public abstract byte RefO2H2S { get; set; }
    public abstract byte RefO2CO2IR { get; set; }
    public abstract byte RefO2NH3 { get; set; }
    public abstract UNIT_GAS_ENUM UnitCO { get; set; }
    public abstract UNIT_GAS_ENUM UnitNOx { get; set; }
    public abstract UNIT_GAS_ENUM UnitSO2 { get; set; }
    public abstract UNIT_GAS_ENUM UnitCxHy { get; set; }
    public abstract UNIT_GAS_ENUM UnitH2S { get; set; }
    public abstract UNIT_GAS_ENUM UnitCO2IR { get; set; }
    public abstract UNIT_GAS_ENUM UnitNH3 { get; set; }
    public abstract UNIT_GAS_ENUM UnitH2 { get; set; }
    public abstract UNIT_TEMP_ENUM UnitT { get; set; }
    public abstract UNIT_PRESS_ENUM UnitP { get; set; }
    public abstract UNIT_PRESS_ENUM UnitPDraft { get; set; }
    public abstract ushort PitotK { get; set; }
    public abstract byte PitotGas { get; set; }
    public abstract byte PitotTcK { get; set; }
    public abstract byte PitotUnit { get; set; }
    public abstract decimal RefO2NOxDec { get; set; }

    /// <summary>
    /// The base returns 1 and discards writes, so a subclass must override both accessors to store
    /// a real value.
    /// </summary>
    public virtual decimal EngineEfficiency { get => decimal.One; set { } }

    /// <summary>
    /// These bounds are not readonly, so any code can change them at runtime: 90 to 130 for the C
    /// pair, 195 to 270 for the F pair.
    /// </summary>
    public static int MIN_C = 90, MAX_C = 130;
    public static int MIN_F = 195, MAX_F = 270;

    public abstract MEAS_TYPE_ENUM GetTypeGas(int gasIndexZeroBased);
    public abstract bool CheckTypeGas(MEAS_TYPE_ENUM gas);
    public abstract decimal GetRefO2(int gasIndex);
    public abstract void SetRefO2(int gasIndex, decimal value);
    /// <summary>
    /// This protected pair addresses a reference value by measurement type instead of by slot
    /// index.
    /// </summary>
    protected abstract decimal getRefO2ForGas(MEAS_TYPE_ENUM type);
    protected abstract void setRefO2ForGas(MEAS_TYPE_ENUM type, decimal dValue);
    public abstract UNIT_GAS_ENUM GetMUGas(int gasIndexZeroBased);
    public abstract void SetMUGas(int gasIndexZeroBased, UNIT_GAS_ENUM uge);

    public abstract byte[] ToRawByte();
    public abstract Configuration5 Copy();

    /// <inheritdoc />
    public void GetObjectData(SerializationInfo info, StreamingContext ctxt) => info.AddValue("Raw", this.ToRawByte());

    /// <summary>
    /// Reads the entry at index in the full list and returns its position in the type's shorter
    /// list, so if full[5] is the third item of the short list, the result is 2. No match, or an
    /// empty short list, gives 0, the same as a match at position 0. index is not checked against
    /// the full list, so an out-of-range value throws.
    /// </summary>
    public static byte GetNormalizedIndex(byte type, byte index)
    {
        byte result = 0;

        var fullList = MU_STANDARD_CONCENTRATION;
        var innerList = DataStructsFunctions.GetMULists(type);
        if (innerList.Length > 0)
        {
            var valueFromFull = fullList[index];
            for (int i = 0; i < innerList.Length; i++)
            {
                if (innerList[i].CompareTo(valueFromFull) == 0)
                {
                    result = (byte)i;
                    break;
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Reverse of GetNormalizedIndex: an index past the short list is checked here and returns 0
    /// instead of throwing. Matching uses CompareTo == 0, and the first equal entry in the full
    /// list wins.
    /// </summary>
    public static byte GetRealIndex(byte type, byte index)
    {
        byte result = 0;

        var fullList = MU_STANDARD_CONCENTRATION;
        var innerList = DataStructsFunctions.GetMULists(type);
        if (innerList.Length > 0 && index < innerList.Length)
        {
            var valueFromNormalized = innerList[index];
            for (int i = 0; i < fullList.Length; i++)
            {
                if (fullList[i].CompareTo(valueFromNormalized) == 0)
                {
                    result = (byte)i;
                    break;
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Rebuilt on each read, with labels fetched from the language manager by numeric key at call
    /// time.
    /// </summary>
    public static List<EnumTrans<UNIT_TEMP_ENUM>> TemperatureUnits
    {
        get => new()
        {
            new EnumTrans<UNIT_TEMP_ENUM> { Enum = UNIT_TEMP_ENUM.UNIT_CENTIGRADE_GRADES, Trans = MITEVEX.Lang.Core.LanguageManager.Instance[4079, false] },
            new EnumTrans<UNIT_TEMP_ENUM> { Enum = UNIT_TEMP_ENUM.UNIT_FAHRENHEIT_GRADES, Trans = MITEVEX.Lang.Core.LanguageManager.Instance[4080, false] },
        };
    }
}
