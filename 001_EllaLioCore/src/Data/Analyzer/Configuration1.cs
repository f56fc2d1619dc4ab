/*
 * Wraps a CONFIGURATION_1 struct decoded from raw bytes, exposing the logo byte and splash-screen
 * rows, plus static helpers that pack and unpack a row's alignment bits. Copy builds a new wrapper
 * from ToRawByte output, and the serialization constructor rebuilds the struct from the "Raw"
 * bytes GetObjectData stored.
 */
using static EllaLio.Core.Data.Analyzer.DataStructs;
using DataStructsFunctions = EllaLio.Core.Data.Analyzer.DataStructsFunctions;
using System;
using System.Runtime.Serialization;

namespace EllaLio.Core.Data.Analyzer;

[Serializable()]
public class Configuration1 : VComBindable, ISerializable
{
    private CONFIGURATION_1 instance;

    public Configuration1(byte[] rawData)
    {
        instance = this.FromRawByte<CONFIGURATION_1>(rawData);
    }

    public byte Logo { get => instance.logo; set => instance.logo = value; }

    public byte[] ToRawByte() => this.ToRawByte<CONFIGURATION_1>(instance);

    public Configuration1 Copy() => new Configuration1(ToRawByte());

    /// <summary>
    /// A missing array or an index at or past its length returns a default row instead of throwing;
    /// only the upper bound is checked.
    /// </summary>
    public SPLASHSCREEN_ROW_T GetSplashScreenRowT(int index)
    {
        var result = new SPLASHSCREEN_ROW_T();
        if (instance.splashscreen_r != null && index < instance.splashscreen_r.Length)
            result = instance.splashscreen_r[index];

        return result;
    }

    /// <summary>
    /// Writes outside the array are ignored without notice.
    /// </summary>
    public void SetSplashScreenRowT(int index, SPLASHSCREEN_ROW_T row)
    {
        if (instance.splashscreen_r != null && index < instance.splashscreen_r.Length)
            instance.splashscreen_r[index] = row;
    }

    /// <inheritdoc />
    public void GetObjectData(SerializationInfo info, StreamingContext ctxt) => info.AddValue("Raw", this.ToRawByte());

    public Configuration1(SerializationInfo info, StreamingContext ctxt)
    {
        var rawData = (byte[])info.GetValue("Raw", typeof(byte[]));
        instance = this.FromRawByte<CONFIGURATION_1>(rawData);
    }

    /// <summary>
    /// The low two bits of pos give 0, 1 or 2; the pattern 0x03 falls to the default and reads as
    /// 0, and pos 0x06 gives 0x06 &amp; 0x03 = 2.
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
    /// Bits 2 and 3 map 0x04 to 1 and 0x0C to 2, while 0x08 reaches the default and reads 0; pos
    /// 0x0D gives 0x0C, so 2.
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
    /// Inverse of the two getters; an h outside 0..2 keeps 2 and a v outside 0..2 keeps 12, so
    /// GetPos(1, 2) = 0x01 | 0x0C = 0x0D and GetPos(5, 9) = 0x0E.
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
