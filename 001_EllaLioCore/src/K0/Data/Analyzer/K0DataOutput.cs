/*
 * Wraps one K0 DATA_OUTPUT block. The raw constructor reads the bytes into a
 * K0DataStructs.DATA_OUTPUT and builds the analysis, calculation and fuel views from its parts.
 * The overrides read and write that struct's header, averaging range and data logger parts.
 */
using System;
using EllaLio.Core.Data.Analyzer;

namespace EllaLio.Core.K0.Data.Analyzer;

public class K0DataOutput : DataOutput
{
    private K0DataStructs.DATA_OUTPUT instance;

    /// <summary>
    /// Leaves instance at its default: type and version read 0, and its array fields are null.
    /// </summary>
    public K0DataOutput()
    {

    }


    /// <summary>
    /// rawData must hold a full K0 DATA_OUTPUT block.
    /// </summary>
    public K0DataOutput(Byte[] rawData)
    {
        instance = FromRawByte<K0DataStructs.DATA_OUTPUT>(rawData);
        analysis = new K0Analysis(ref instance.analysis);
        calculation = new K0Calculation(ref instance.calculation);
        fuel = new Fuel(ref instance.combustible);
        
    }

    public override Byte Type
    {
        get { return instance.type; }
        set { instance.type = value; }
    }

    public override Byte Version
    {
        get { return instance.version; }
        set { instance.version = value; }
    }

    internal override DataStructs.ANALYSIS_AVG_RANGE AnalysisAVGRange
    {
        get { return instance.analysis_avg_range; }
        set { instance.analysis_avg_range = value; }
    }

    internal override DataStructs.DATA_LOGGER_SAMPLE DataLoggerSample
    {
        get { return instance.datalogger_sample; }
        set { instance.datalogger_sample = value; }
    }

    public override byte[] ToRawByte()
    {
        return ToRawByte(instance);
    }

    /// <summary>
    /// Copying through ToRawByte and the raw constructor builds the new object's struct and views
    /// anew from the bytes.
    /// </summary>
    public override DataOutput Copy()
    {
        return new K0DataOutput(this.ToRawByte());
    }
}
