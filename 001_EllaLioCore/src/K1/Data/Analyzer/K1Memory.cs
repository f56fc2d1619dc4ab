/*
 * Holds one K1 memory slot as a MEMORY struct decoded from a raw byte image. Separate setters
 * overwrite its conditions, analyses, average and auxiliary measures from their own raw buffers.
 * Each SetAnalysis call also appends a K1MemorySample to Samples, while the average is kept apart
 * in SampleAvg. ToRawByte serializes only the struct, so Copy rebuilds from those bytes and the
 * copy starts with an empty Samples list and no SampleAvg.
 */
using EllaLio.Core.Communication;
using EllaLio.Core.Data.Analyzer;
using sw.j1grpc;
using System;
using System.Collections.Generic;

namespace EllaLio.Core.K1.Data.Analyzer;

public class K1Memory : MemorySlotLib
{
    public const int MAX_MEMORY_NUMBER = 5;

    public override List<MemorySlotSampleLib> Samples { get; }

    private K1DataStructs.MEMORY _Instance;

    public K1MemorySample SampleAvg { get; set; }

    public K1DataStructs.CONDITIONS Conditions
    {
        get { return _Instance.conditions; }
    }

    public K1DataStructs.EEREP[] AuxiliaryMeasures
    {
        get { return _Instance.analysisAux; }
    }

    public K1DataStructs.MEMORY Instance {
        get { return _Instance; }
    }

    public override DateTime Datetime
    {
        // The date is read from the conditions block on each access, so it changes after
        // SetConditions or SetDate.
        get { K1DataStructs.CONDITIONS cond = Conditions; return cond.timeDate.ToDateTime(); }
    }
    public override uint Number { get; set; }

    /// <summary>
    /// The K1 memory image holds no customer or burner fields: these are kept on the PC side only.
    /// </summary>
    public override string Client { get; set; } = string.Empty;
    public override string ClientAddress => string.Empty;
    public override string Burner { get; set; } = string.Empty;

    /// <summary>
    /// A K1 memory carries no record or plant version, so only the family decides.
    /// </summary>
    public override bool Compatible(e_AnalyzerType family, byte recordVersion, byte plantVersion)
    {
        return family == e_AnalyzerType.K1;
    }

    /// <summary>
    /// K1 analyses keep no analysis status, so none of them qualifies for the AdE report.
    /// </summary>
    public override bool IsAdEValid(uint sampleNumber)
    {
        return false;
    }

    public override byte FuelIndex
    {
        get { return (byte)_Instance.conditions.combustible; }
        // The byte is cast straight to the enum with no range check, so a value without a named
        // member is stored as it is.
        set => _Instance.conditions.combustible = (CombustibleEnum)value;
    }

    public override MemorySlotLib Copy()
    {
        return new K1Memory(ToRawByte(), Number);
    }

    /// <summary>
    /// Starts from a zero-filled image, so every field holds its default value until the setters
    /// fill it.
    /// </summary>
    internal K1Memory(uint number) : this(new byte[1080], number)
    {
        
    }

    public K1Memory(byte[] rawData, uint number)
    {
        Number = number;
        Samples = new List<MemorySlotSampleLib>();
        _Instance = FromRawByte<K1DataStructs.MEMORY>(rawData);
    }

    public override byte[] ToRawByte()
    {
        return ToRawByte(_Instance);
    }

    public void SetConditions(byte[] rawData)
    {
        _Instance.conditions = FromRawByte<K1DataStructs.CONDITIONS>(rawData);
    }
    public void SetAnalysis(int zeroBasedIndex, byte[] rawData)
    {
        // The struct slot is overwritten, but a new sample is appended. Calling this twice for the
        // same index therefore leaves two samples in Samples. Sample numbers are one-based, so
        // index 0 gives sample 1.
        _Instance.analysis[zeroBasedIndex] = FromRawByte<K1DataStructs.ANALYSIS>(rawData);
        Samples.Add(new K1MemorySample(_Instance.analysis[zeroBasedIndex], (uint)(zeroBasedIndex + 1)));
    }

    public void SetAnalysisAvg(byte[] rawData)
    {
        // Null or empty input clears the average instead of decoding it, so callers can pass an
        // absent average.
        if (rawData == null || rawData.Length == 0)
        {
            SampleAvg = null;
            return;
        }

        // K1MemorySample.Type reads the number 65535 as an average.
        SampleAvg = new K1MemorySample(FromRawByte<K1DataStructs.ANALYSIS>(rawData), 65535);
    }

    public void SetAuxMeasures(byte[] rawData)
    {
        // Both branches allocate a fresh 17-entry array, so empty input leaves default entries
        // rather than keeping the previous measures.
        if (rawData == null || rawData.Length == 0)
        {
            _Instance.analysisAux = new K1DataStructs.EEREP[17];
        }
        else
        {
            _Instance.analysisAux = new K1DataStructs.EEREP[17];
            for (int i = 0; i < 17; ++i)
            {
                // Each entry is decoded from the same buffer by passing its index i and the
                // argument 8.
                _Instance.analysisAux[i] = FromRawByte<K1DataStructs.EEREP>(rawData, i, 8);
            }
        }
    }

    public void SetDate(DateTime date)
    {
        _Instance.conditions.timeDate = K1DataStructs.TIMEDATE.FromDateTime(date);
    }

    public override MemorySlotSampleLib GetSampleByType(AnalysisType analysisType)
    {
        return null;
    }
}
