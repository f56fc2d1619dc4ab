/*
 * Declares what every calculation result must provide: each computed quantity as a display string,
 * a few of them also as m64 values, per-gas values looked up by zero-based index, and a raw byte
 * image. Subclasses decide the layout and how values are formatted; Copy is declared to return
 * another Calculation.
 */
using DataStructsFunctions = EllaLio.Core.Data.Analyzer.DataStructsFunctions;

namespace EllaLio.Core.Data.Analyzer;

public abstract class Calculation : VComBindable
{
    /// <summary>
    /// TagID and Version are the only settable members; every other quantity can only be read.
    /// </summary>
    public abstract byte TagID { get; set; }
    public abstract byte Version { get; set; }
    public abstract string GasO2 { get; }
    public abstract string GasNOx { get; }
    public abstract string GasNOxRef0 { get; }
    public abstract string GasNOxRefO2 { get; }
    public abstract string GasCO2 { get; }
    public abstract string Lambda { get; }
    public abstract string ExcAir { get; }
    public abstract string DT { get; }
    public abstract string Qs { get; }
    public abstract string Es { get; }
    public abstract string PAtm { get; }
    public abstract string MAir { get; }
    public abstract string MGas { get; }
    public abstract string XAir { get; }
    public abstract string XGas { get; }
    public abstract string XRes { get; }
    public abstract string Tdew { get; }
    public abstract string RHGas { get; }
    public abstract string QLat { get; }
    public abstract string Qc { get; }
    public abstract string Ec { get; }
    public abstract string Et { get; }
    public abstract string QsHHV { get; }
    public abstract string QtHHV { get; }
    public abstract string EsHHV { get; }
    public abstract string EcHHV { get; }
    public abstract string EtHHV { get; }
    public abstract string RhoGas { get; }
    public abstract string PI { get; }

    /// <summary>
    /// DT, GasNOx, its two reference variants and PI are also offered as m64 values next to their
    /// string form.
    /// </summary>
    public abstract m64 M64DT { get; }
    public abstract m64 M64GasNOx { get; }
    public abstract m64 M64GasNOxRef0 { get; }
    public abstract m64 M64GasNOxRefO2 { get; }
    public abstract m64 M64PI { get; }

    /// <summary>
    /// These four accessors take a gas index counted from zero; the range they accept is up to the
    /// subclass.
    /// </summary>
    public abstract m64 GetM64GasRef0(int gasIndexZeroBased);
    public abstract m64 GetM64GasRefO2(int gasIndexZeroBased);
    public abstract m64 GetM64GasMassFlow(int gasIndexZeroBased);
    public abstract m64 GetM64GasVolumeFlow(int gasIndexZeroBased);

    public abstract byte[] ToRawByte();
    public abstract Calculation Copy();
}
