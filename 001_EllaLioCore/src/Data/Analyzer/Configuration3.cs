/*
 * Holds a CONFIGURATION_3 struct parsed from raw bytes and gives access to its logo byte and
 * splash-screen rows, with static helpers that encode and decode a row's alignment in pos. Copy
 * wraps a fresh parse of ToRawByte, and deserialization parses the "Raw" bytes that GetObjectData
 * wrote.
 */
using static EllaLio.Core.Data.Analyzer.DataStructs;
using DataStructsFunctions = EllaLio.Core.Data.Analyzer.DataStructsFunctions;
using System;
using System.Runtime.Serialization;

namespace EllaLio.Core.Data.Analyzer;

[Serializable()]
public class Configuration3 : VComBindable, ISerializable
{
    private CONFIGURATION_3 instance;

    public Configuration3(byte[] rawData)
    {
        instance = this.FromRawByte<CONFIGURATION_3>(rawData);
    }

    public byte Logo { get => instance.logo; set => instance.logo = value; }

    public byte[] ToRawByte() => this.ToRawByte<CONFIGURATION_3>(instance);

    public Configuration3 Copy() => new Configuration3(ToRawByte());

    /// <summary>
    /// A null array or an index at or beyond its length yields a default row; only the upper bound
    /// is tested.
    /// </summary>
    public SPLASHSCREEN_ROW_T GetSplashScreenRowT(int index)
    {
        var result = new SPLASHSCREEN_ROW_T();
        if (instance.splashscreen_r != null && index < instance.splashscreen_r.Length)
            result = instance.splashscreen_r[index];

        return result;
    }

    /// <summary>
    /// An index the array cannot hold leaves the struct unchanged.
    /// </summary>
    public void SetSplashScreenRowT(int index, SPLASHSCREEN_ROW_T row)
    {
        if (instance.splashscreen_r != null && index < instance.splashscreen_r.Length)
            instance.splashscreen_r[index] = row;
    }

    /// <inheritdoc />
    public void GetObjectData(SerializationInfo info, StreamingContext ctxt) => info.AddValue("Raw", this.ToRawByte());

    public Configuration3(SerializationInfo info, StreamingContext ctxt)
    {
        var rawData = (byte[])info.GetValue("Raw", typeof(byte[]));
        instance = this.FromRawByte<CONFIGURATION_3>(rawData);
    }

    /// <summary>
    /// Bits 0 and 1 of pos give the result; 0x03 has no case and reads as 0, while pos 0x05 yields
    /// 0x05 &amp; 0x03 = 1.
    /// </summary>
    public static int GetHorizontalAlignment(SPLASHSCREEN_ROW_T row)
    {
        var result = 0;

        int rawValue = row.pos & 0x03;
        switch (rawValue)
        {
            default:
            case 0x00: result = 0; break;
            case 0x01: result = 1; break;
            case 0x02: result = 2; break;
        }

        return result;
    }

    /// <summary>
    /// Bits 2 and 3 decide: 0x04 gives 1, 0x0C gives 2, and 0x08 reaches the default and gives 0;
    /// pos 0x06 masks to 0x04, so 1.
    /// </summary>
    public static int GetVerticalAlignment(SPLASHSCREEN_ROW_T row)
    {
        var result = 0;

        int rawValue = row.pos & 0x0C;
        switch (rawValue)
        {
            default:
            case 0x00: result = 0; break;
            case 0x04: result = 1; break;
            case 0x0C: result = 2; break;
        }

        return result;
    }

    /// <summary>
    /// Builds pos from the two alignments; out-of-range h stays 2 and out-of-range v stays 12, so
    /// GetPos(0, 1) = 0x04 and GetPos(-1, 7) = 0x0E.
    /// </summary>
    public static int GetPos(int h, int v)
    {
        int hData = 2;
        int vData = 12;

        switch (h)
        {
            case 0: hData = 0x00; break;
            case 1: hData = 0x01; break;
            case 2: hData = 0x02; break;
        }

        switch (v)
        {
            case 0: vData = 0x00; break;
            case 1: vData = 0x04; break;
            case 2: vData = 0x0C; break;
        }

        return hData | vData;
    }
}
