/*
 * Wraps one K1 ANALYSIS struct as a memory sample with a number chosen by the caller. The struct
 * is either passed in directly or decoded from raw bytes. The number 65535 marks the average
 * sample, and any other number marks a standard one.
 */
using EllaLio.Core.Data.Analyzer;
using sw.j1grpc;
using System;
using static EllaLio.Core.K1.K1DataStructs;

namespace EllaLio.Core.K1.Data.Analyzer;

public class K1MemorySample : MemorySlotSampleLib
{
    public ANALYSIS Instance { get; }

    public EEREP[] Measures
    {
        get { return Instance.measures; }
    }

    private uint _FakeNumber;

    public override uint Number {
        get => _FakeNumber;
        set => _FakeNumber = value;
    }

    public override AnalysisType Type
    {
        get => Number == 65535 ? AnalysisType.Avg : AnalysisType.Std;
    }

    public override byte Version
    {
        get { return 0; }
    }

    public override DateTime Datetime
    {
        get
        {
            // If the stored fields form no valid date, for example month 0, the DateTime
            // constructor throws and the current time is returned instead.
            DateTime dt = DateTime.Now;
            try
            {
                dt = new DateTime((int)Instance.timeDate.date.year,
                    (int)Instance.timeDate.date.month,
                    (int)Instance.timeDate.date.dayMonth,
                    (int)Instance.timeDate.time.hrs,
                    (int)Instance.timeDate.time.min,
                    (int)Instance.timeDate.time.sec);
            }
            catch
            {
            }
            return dt;
        }
    }

    public K1MemorySample(K1DataStructs.ANALYSIS instance, uint number)
    {
        Instance = instance;
        Number = number;
    }

    public K1MemorySample(byte[] rawData, uint number)
    {
        Instance = FromRawByte<K1DataStructs.ANALYSIS>(rawData);
        Number = number;
    }

    public override byte[] ToRawByte()
    {
        return ToRawByte(Instance);
    }

    public override MemorySlotSampleLib Copy()
    {
        // The copy keeps the same number, so an average sample stays an average.
        return new K1MemorySample(Instance, Number);
    }
}
