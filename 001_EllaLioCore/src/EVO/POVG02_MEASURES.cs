/*
 * Packed 16-byte measurement block that has no spare bytes: version, probe state, pressure, tAmb
 * and tEva, units, record interval, battery and storage percentages, errors and the power-off
 * periods.
 */
using System.Runtime.InteropServices;

namespace EllaLio.Core.EVO;

[StructLayout(LayoutKind.Sequential, Pack = 1, Size = 16)]
public struct POVG02_MEASURES
{
    public byte version;

    public e_ProbeStatus state;
    public ushort p;
    public short tAmb;
    public short tEva;

    public e_EvoUdm udmT;
    public e_EvoUdm udmP;

    public e_RecPeriod recInterval;

    // Sezione “beacon-aligned” (raccomandata per RS V2)
    public byte batteryPct;
    public byte storageBusyPct;   // 0..100
    public e_POVG02MeasErrors measErrors;

    // Switch gestione spegnimento
    public e_RecPeriod lcdPowerSave;
    public e_RecPeriod autoShutOff;
}
