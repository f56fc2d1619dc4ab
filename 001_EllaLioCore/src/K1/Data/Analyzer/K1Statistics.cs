/*
 * Decodes an EEpDataStats block from raw bytes once, in the constructor, and exposes its usage
 * counters and measures through read-only getters.
 */
using EllaLio.Core.Data.Analyzer;
using System;
using static EllaLio.Core.K1.K1DataStructs;

namespace EllaLio.Core.K1.Data.Analyzer;

public class K1Statistics : VComBindable
{
    public EEpDataStats Instance { get; }

    public K1Statistics(byte[] rawData)
    {
        Instance = FromRawByte<K1DataStructs.EEpDataStats>(rawData);
    }

    //Getter
    public DateTime LastPowerup
    {
        get { return Instance.last_powerup.ToDateTime(); }
    }

    public uint WorkingDays
    {
        get =>  Instance.working_days;
    }

    public uint WorkingSeconds
    {
        get =>  Instance.working_secs;
    }

    public uint ChargeCycle
    {
        get =>  Instance.charge_cycles;
    }

    public uint ChargeSeconds
    {
        get =>  Instance.charging_secs;
    }

    public uint[] Analyses
    {
        // Arrays are reference types, so this returns the array held in Instance itself. Changes
        // made through it show up in later reads.
        get =>  Instance.analysisNum;
    }

    public uint Drafts
    {
        get =>  Instance.draftNum;
    }

    public uint[] Tightness
    {
        get =>  Instance.tightnessNum;
    }

    public Measure[] Measures
    {
        get =>  Instance.measures;
    }

    public byte Version
    {
        get { return Instance.version;  }
    }
}
