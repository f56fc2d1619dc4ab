/*
 * Wraps one K2 sample, a marshalled SAMPLE struct, exposing its analysis through a K2Analysis
 * built from the struct and its mass flow through a separate field. Edits to MassFlow stay in that
 * field until ToRawByte writes them back into the struct before serializing. ProbeSwitchLine1 and
 * ProbeSwitchLine2 live only in the object, so they are neither serialized nor carried by Copy.
 */
using EllaLio.Core.Data.Analyzer;
using static EllaLio.Core.K2.Data.Analyzer.K2DataStructs;

namespace EllaLio.Core.K2.Data.Analyzer
{

  /// <summary>
  /// classe to show all filed int the sample
  /// </summary>
  public class K2Sample : Sample
  {
    private SAMPLE instance;
    protected MASS_FLOW_K2 massflow;

    public override uint Number
    {
      get => analysis.Number;
      // Writes both the struct field and the analysis wrapper, so reads (which come from the
      // wrapper) and serialization agree; values above 65535 are cut to ushort.
      set
      {
        instance.analysis.number = (ushort)value;
        analysis.Number = (ushort)value;
      }
    }

    public MASS_FLOW_K2 MassFlow
    {
      get => massflow;
      set => massflow = value;
    }

    public override byte Version
    {
      get => instance.version;
    }
    public bool ProbeSwitchLine1 { get; set; }
    public bool ProbeSwitchLine2 { get; set; }

    private K2Sample() { }

    public K2Sample(byte[] rawData)
    {
      instance = FromRawByte<SAMPLE>(rawData);
      massflow = instance.massflow;
      analysis = new K2Analysis(ref instance.analysis);
    }

    public override void updatePlantMeasures(Sample updated)
    {
      // Applies only when both the given sample and its analysis are K2 types; otherwise nothing
      // changes. Number and the analysis values not listed keep their current values.
      if (updated != null && updated is K2Sample && updated.Analysis != null && updated.Analysis is K2Analysis)
      {
        Analysis.Draft = updated.Analysis.Draft;
        Analysis.Smoke = updated.Analysis.Smoke;
        Analysis.AmbientGas = updated.Analysis.AmbientGas;
        Analysis.Temperature = updated.Analysis.Temperature;
        Analysis.Pressure = updated.Analysis.Pressure;
        Analysis.Ionization = updated.Analysis.Ionization;
        Analysis.Pitot = updated.Analysis.Pitot;
        Analysis.Tightness = updated.Analysis.Tightness;
        Analysis.ThermalPower = updated.Analysis.ThermalPower;
        ((K2Analysis)Analysis).HeatedProbe = ((K2Analysis)updated.Analysis).HeatedProbe;
          
        if (updated != null && updated is K2Sample)
          massflow = (updated as K2Sample).massflow;
      }
    }

    public override MemorySlotSampleLib Copy()
    {
      var copy = new K2Sample();
      copy.instance = instance;
      copy.Analysis = analysis.Copy();
      copy.Calculation = Calculation.Copy();
      copy.massflow = massflow;
      return copy;
    }

    public override byte[] ToRawByte()
    {
      instance.massflow = massflow;
      return ToRawByte(instance);
    }
  }
}
