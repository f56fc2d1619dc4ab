namespace EllaLio.Core.K1.Report;
using EllaLio.Core.Data.Analyzer;
using EllaLio.Core.Report;
using System.Collections.Generic;

/// <summary>
/// The auxiliary tables of the base report. A K1 memory holds no auxiliary analysis samples
/// (K1Memory.GetSampleByType finds none), so BindAuxiliaryMeasures never hands one to these: like
/// bindMassFlow, they bind nothing for this family.
/// </summary>
public partial class K1ReportStringsManager
{
    protected override void bindDraft(MemorySlotSampleLib sample, ReportData rd, Configuration5 cfg5, List<J1MeasLabel> j1Meas)
    {
    }

    protected override void bindTemperature(MemorySlotSampleLib sample, ReportData rd, Configuration5 cfg5, List<J1MeasLabel> j1Meas)
    {
    }

    protected override void bindPressure(MemorySlotSampleLib sample, ReportData rd, Configuration5 cfg5, List<J1MeasLabel> j1Meas)
    {
    }

    protected override void bindVelocity(MemorySlotSampleLib sample, ReportData rd, Configuration5 cfg5, byte altitudeMu, List<J1MeasLabel> j1Meas)
    {
    }

    protected override void bindTightness(MemorySlotSampleLib sample, ReportData rd, Configuration5 cfg5, List<J1MeasLabel> j1Meas)
    {
    }

    protected override void bindVentilation(MemorySlotSampleLib sample, ReportData rd, Configuration5 cfg5, List<J1MeasLabel> j1Meas)
    {
    }

    protected override void bindPGas(MemorySlotSampleLib sample, ReportData rd, Configuration5 cfg5, List<J1MeasLabel> j1Meas)
    {
    }
}
