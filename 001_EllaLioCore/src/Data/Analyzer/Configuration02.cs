/*
 * Abstract base for a configuration block whose settings subclasses back with storage and a raw
 * byte image. StdType packs two settings into one byte, Tightness in the low nibble and Analysis
 * in the high nibble, so a write through either must keep the other. Serialization stores only the
 * bytes from ToRawByte, under the key "Raw". The static lists pair enum values with display text.
 */
using DataStructsFunctions = EllaLio.Core.Data.Analyzer.DataStructsFunctions;
using MITEVEX.Lang;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace EllaLio.Core.Data.Analyzer;

[Serializable()]
public abstract class Configuration02 : VComBindable, ISerializable
{
    /// <summary>
    /// The two masks are complementary nibbles, which lets each accessor below clear exactly the
    /// other setting's half.
    /// </summary>
    private static int TIGHTNESS_MASK = 0x0F;
    private static int ANALYSIS_MASK = 0xF0;
    /// <summary>
    /// The setter keeps the analysis nibble and ORs in value without masking it, so callers must
    /// pass 0..15 to leave Analysis intact; e.g. StdType 0x21 with Tightness = 3 gives 0x21 &amp;
    /// 0xF0 = 0x20, then 0x20 | 3 = 0x23.
    /// </summary>
    public byte Tightness { get { return (byte)(StdType & TIGHTNESS_MASK); } set { StdType = (byte)((StdType & (ANALYSIS_MASK)) | (value)); } }
    /// <summary>
    /// Reading shifts the high nibble down by 4, so StdType 0x23 reads as Analysis 2; writing keeps
    /// the low nibble and shifts value up by 4, and only values 0..15 survive the final byte cast
    /// intact.
    /// </summary>
    public ANALYSIS_AVAIL_ENUM Analysis { get { return (ANALYSIS_AVAIL_ENUM)((StdType & ANALYSIS_MASK) >> 4); } set { StdType = (byte)((StdType & (TIGHTNESS_MASK)) | ((byte)value << 4)); } }

    public abstract byte Pattern { get; set; }
    public abstract DataStructs.CONFIGURATION_TYPE Type { get; set; }
    public abstract string PasswordCalibStandard { get; set; }
    public abstract string PasswordCalibGas { get; set; }
    public abstract uint Sernum { get; }
    /// <summary>
    /// Sernum has no setter; the serial number is written only through SerNumSet.
    /// </summary>
    public abstract void SerNumSet(uint value);
    public abstract string Model { get; set; }
    public abstract ushort GasPosition { get; set; }
    public abstract byte Standard { get; set; }
    public abstract byte Dilutor { get; set; }
    public abstract byte EvalvFlue { get; set; }
    public abstract byte EvalvPress { get; set; }
    public abstract byte Bluetooth { get; set; }
    public abstract byte PlowInt { get; set; }
    public abstract byte PlowExt { get; set; }
    public abstract byte Iion { get; set; }
    public abstract byte StdType { get; set; }
    public abstract byte Pitot { get; set; }

    /// <summary>
    /// The bytes returned here are also what GetObjectData stores, so their layout defines the
    /// serialized form.
    /// </summary>
    public abstract byte[] ToRawByte();
    public abstract Configuration02 Copy();

    /// <inheritdoc />
    public void GetObjectData(SerializationInfo info, StreamingContext ctxt) => info.AddValue("Raw", this.ToRawByte());

    /// <summary>
    /// Each read builds a new list, and the first label is fetched from the language manager at
    /// call time, so it follows the active language; the other three entries use fixed standard
    /// names.
    /// </summary>
    public static List<EnumTrans<TIGHTNESS_AVAIL_ENUM>> Tightnesses
    {
        get => new()
        {
            new EnumTrans<TIGHTNESS_AVAIL_ENUM> { Enum = TIGHTNESS_AVAIL_ENUM.TIGHTNESS_NOT_AVAILABLE, Trans = MITEVEX.Lang.Core.LanguageManager.Instance.GetTranslation("0980") },
            new EnumTrans<TIGHTNESS_AVAIL_ENUM> { Enum = TIGHTNESS_AVAIL_ENUM.TIGHTNESS_AVAIL_ITA, Trans = "7129/11137" },
            new EnumTrans<TIGHTNESS_AVAIL_ENUM> { Enum = TIGHTNESS_AVAIL_ENUM.TIGHTNESS_AVAIL_GER, Trans = "TRGI" },
            new EnumTrans<TIGHTNESS_AVAIL_ENUM> { Enum = TIGHTNESS_AVAIL_ENUM.TIGHTNESS_AVAIL_FRA, Trans = "DTU 61.1 P3" },
        };
    }

    /// <summary>
    /// Rebuilt on every read like Tightnesses, but all four labels come from the language manager.
    /// </summary>
    public static List<EnumTrans<ANALYSIS_AVAIL_ENUM>> Analyses
    {
        get => new()
        {
            new EnumTrans<ANALYSIS_AVAIL_ENUM> { Enum = ANALYSIS_AVAIL_ENUM.ANALYSIS_STD_LOW, Trans = MITEVEX.Lang.Core.LanguageManager.Instance.GetTranslation("0980") },
            new EnumTrans<ANALYSIS_AVAIL_ENUM> { Enum = ANALYSIS_AVAIL_ENUM.ANALYSIS_STD01_AVAIL, Trans = MITEVEX.Lang.Core.LanguageManager.Instance.GetTranslation("0981") },
            new EnumTrans<ANALYSIS_AVAIL_ENUM> { Enum = ANALYSIS_AVAIL_ENUM.ANALYSIS_AVAIL_GER, Trans = MITEVEX.Lang.Core.LanguageManager.Instance.GetTranslation("0982") },
            new EnumTrans<ANALYSIS_AVAIL_ENUM> { Enum = ANALYSIS_AVAIL_ENUM.ANALYSIS_AVAIL_FRA, Trans = MITEVEX.Lang.Core.LanguageManager.Instance.GetTranslation("0983") },
        };
    }
}
