/*
 * Maps each report entry of the family onto the K2 entry of the same name, so the K2 strings
 * manager supplies the tag, label and unit, and handles CO_EXT itself because K2 has no such
 * entry. Every lookup starts from EntryName, which K0 overrides, so the same name-based mapping
 * serves the K0 list too. GetValue does not go through K2: it reads the sample's Analysis and
 * Calculation directly and uses type switches to reach fields that only the K6 and K0 types carry.
 * ConvertSnapToMemory wraps a live snapshot in a one-sample memory slot, and NewSample chooses the
 * sample type.
 */
using EllaLio.Core.Data.Analyzer;
using EllaLio.Core.K0.Data.Analyzer;
using EllaLio.Core.K1.Data.Analyzer;
using EllaLio.Core.K6.Data.Analyzer;
using EllaLio.Core.Report;
using MITEVEX.Lang;
using MITEVEX.Lang.Core;
using System;
using System.Collections.Generic;
using K2Entry = EllaLio.Core.K2.Data.Analyzer.REPORT_LIST_ENUM;

namespace EllaLio.Core.K6.Report
{
    /// <summary>
    /// Tag, label, unit and value of each K6 REPORT_LIST_ENUM entry, and the plant tables. The K6
    /// list is the K2 list without the heated probe, the extra gases and the flows, plus CO_EXT; the
    /// entries have other numbers but the same names, so tags, labels and units are the K2 ones
    /// looked up by name (the label texts are numbered on the K2 list). The values are read from
    /// the K6 sample; the plant tables are the K2 ones, which read the common Sample fields.
    /// </summary>
    public class K6ReportStringsManager : K2.Report.K2ReportStringsManager
    {
        public K6ReportStringsManager(DEALER_ENUM? dealer) : base(dealer) { }

        /// <summary>
        /// The entry's name in the family's REPORT_LIST_ENUM.
        /// </summary>
        protected virtual string EntryName(byte rpt)
        {
            // A byte that is not a defined member turns into its number as text, which matches no
            // K2 name, so ToK2 maps it to REPORT_LIST_DUMMY.
            return ((K6.Data.Analyzer.REPORT_LIST_ENUM)rpt).ToString();
        }

        /// <summary>
        /// The K2 entry of the same name; REPORT_LIST_DUMMY for an entry K2 has not (CO_EXT).
        /// </summary>
        protected K2Entry ToK2(byte rpt)
        {
            string name = EntryName(rpt);
            // The names differ only in case, and this Enum.TryParse overload is case-sensitive, so
            // this one entry is matched by hand.
            if (name == "REPORT_LIST_Empty")
                return K2Entry.REPORT_LIST_EMPTY;
            // TryParse also accepts numeric text, so a name like "250" would parse to an undefined
            // K2 value; IsDefined rejects it, and anything unmatched becomes REPORT_LIST_DUMMY.
            return Enum.TryParse(name, out K2Entry k2) && Enum.IsDefined(k2) ? k2 : K2Entry.REPORT_LIST_DUMMY;
        }

        /// <summary>
        /// CO_EXT is recognised by name, not by number, so the check holds for any family whose
        /// EntryName yields this name, K0 included.
        /// </summary>
        private const string CO_EXT = "REPORT_LIST_CO_EXT";

        public override string GetTag(byte measType, J1MeasLabel j1Meas = null)
        {
            if (EntryName(measType) == CO_EXT)
                return "COExt";
            // The base receives the K2 number, not measType, because the two lists number the same
            // names differently; passing measType through would select a different K2 entry.
            return base.GetTag((byte)ToK2(measType), j1Meas);
        }

        public override string GetLabel(byte reportListEnum, Configuration5 cfg5, List<SensorLib> sensors, K1AnalyzerData k1AData = null, J1MeasLabel j1Meas = null)
        {
            // CO_EXT takes its label straight from the language table, since there is no K2 entry
            // to borrow one from.
            if (EntryName(reportListEnum) == CO_EXT)
                return LanguageManager.Instance[2944];
            return base.GetLabel((byte)ToK2(reportListEnum), cfg5, sensors, k1AData, j1Meas);
        }

        public override string GetMU(byte measType, Configuration5 cfg5, byte? analysesMUForJ1 = null, K1AnalyzerData k1AData = null)
        {
            // CO_EXT always reports the first standard concentration unit; cfg5 is not consulted
            // for it.
            if (EntryName(measType) == CO_EXT)
                return DataStructs.MU_STANDARD_CONCENTRATION[0];
            return base.GetMU((byte)ToK2(measType), cfg5, analysesMUForJ1, k1AData);
        }

        /// <summary>
        /// As in K2: the value formatted in the units of cfg5, DEFAULT_VALUE for a sample without
        /// analysis or calculation, a null fuel or an entry with no case.
        /// </summary>
        public override string GetValue(byte measType, MemorySlotSampleLib sampleLib, FuelLib fuel, Configuration5 cfg5, J1MeasLabel j1Meas, out bool alarmed)
        {
            // Unless a case below sets them, the defaults are returned: DEFAULT_VALUE and no
            // alarm.
            alarmed = false;
            string result = LangConsts.DEFAULT_VALUE;
            Sample oSample = sampleLib as Sample;
            if (oSample?.Analysis == null || oSample.Calculation == null || fuel == null)
                return result;

            Analysis oAnalysis = oSample.Analysis;
            Calculation oCalculation = oSample.Calculation;
            m64 m;

            if (EntryName(measType) == CO_EXT)
            {
                // Only K6 and K0 analyses carry GasCOExt. Any other analysis type, or a null
                // field, leaves the default text. The reading is shown with no unit conversion.
                DataStructs.M64RAW? coExt = oAnalysis switch { K6Analysis k6 => k6.GasCOExt, K0Analysis k0 => k0.GasCOExt, _ => null };
                if (coExt != null)
                {
                    m = new m64(coExt.Value);
                    alarmed = m.Alarm;
                    result = m.ToString();
                }
                return result;
            }

            // Entries with no case below, REPORT_LIST_DUMMY among them, keep DEFAULT_VALUE.
            K2Entry e = ToK2(measType);
            switch (e)
            {
                case K2Entry.REPORT_LIST_GasO2:
                    // The text comes from the Calculation string, while the alarm comes from the
                    // raw reading; for a calculation that is neither K6 nor K0, calculationRaw is
                    // null and the alarm stays false.
                    alarmed = calculationRaw(oCalculation, true)?.Alarmed ?? false;
                    result = oCalculation.GasO2;
                    break;
                case K2Entry.REPORT_LIST_GasCO2:
                    alarmed = calculationRaw(oCalculation, false)?.Alarmed ?? false;
                    result = oCalculation.GasCO2;
                    break;
                // These entries report strings the Calculation has already formatted, with no
                // alarm.
                case K2Entry.REPORT_LIST_Lambda: result = oCalculation.Lambda; break;
                case K2Entry.REPORT_LIST_ExcAir: result = oCalculation.ExcAir; break;
                case K2Entry.REPORT_LIST_Qs: result = oCalculation.Qs; break;
                case K2Entry.REPORT_LIST_Es: result = oCalculation.Es; break;
                case K2Entry.REPORT_LIST_Ec: result = oCalculation.Ec; break;
                case K2Entry.REPORT_LIST_Et: result = oCalculation.Et; break;
                case K2Entry.REPORT_LIST_Qs_HHV: result = oCalculation.QsHHV; break;
                case K2Entry.REPORT_LIST_Qt_HHV: result = oCalculation.QtHHV; break;
                case K2Entry.REPORT_LIST_Es_HHV: result = oCalculation.EsHHV; break;
                case K2Entry.REPORT_LIST_Ec_HHV: result = oCalculation.EcHHV; break;
                case K2Entry.REPORT_LIST_Et_HHV: result = oCalculation.EtHHV; break;
                case K2Entry.REPORT_LIST_Tflue:
                    // The alarm is read from the raw analysis value; only the displayed value is
                    // converted to cfg5.UnitT.
                    alarmed = oAnalysis.Tflue.Alarmed;
                    result = DataStructsFunctions.UnitConv_T(new m64(oAnalysis.Tflue), cfg5.UnitT).ToString();
                    break;
                case K2Entry.REPORT_LIST_Tair:
                    alarmed = oAnalysis.Tair.Alarmed;
                    result = DataStructsFunctions.UnitConv_T(new m64(oAnalysis.Tair), cfg5.UnitT).ToString();
                    break;
                case K2Entry.REPORT_LIST_dT:
                    // The converted difference is divided by 100 and stored as a decimal; for
                    // example a value of 1234 prints as 12.34.
                    m = DataStructsFunctions.UnitConv_dT(oCalculation.M64DT, cfg5.UnitT);
                    m.Resol = -1;
                    m.SetDecimal((decimal)m.Value / 100);
                    result = m.ToString();
                    break;
                // The gas index is the entry's offset from Gas1, so REPORT_LIST_Gas3 gives
                // GAS1_INDEX + 2. This relies on Gas1 to Gas9 being consecutive in the K2 enum,
                // and the same holds for the three ranges that follow.
                case >= K2Entry.REPORT_LIST_Gas1 and <= K2Entry.REPORT_LIST_Gas9:
                    m = GetGasValue(oAnalysis, oCalculation, fuel, (byte)(Configuration5.GAS1_INDEX + (e - K2Entry.REPORT_LIST_Gas1)), cfg5);
                    alarmed = m.Alarm;
                    result = m.ToString();
                    break;
                // Same index arithmetic, counted from Gas1_ppm.
                case >= K2Entry.REPORT_LIST_Gas1_ppm and <= K2Entry.REPORT_LIST_Gas9_ppm:
                    m = GetGasValue(oAnalysis, oCalculation, fuel, (byte)(Configuration5.GAS1_INDEX + (e - K2Entry.REPORT_LIST_Gas1_ppm)), cfg5);
                    alarmed = m.Alarm;
                    result = m.ToString();
                    break;
                case >= K2Entry.REPORT_LIST_Gas1RefO2 and <= K2Entry.REPORT_LIST_Gas9RefO2:
                    // The O2-referred value comes from the calculation alone; the Analysis is not
                    // passed.
                    m = GetGasRefO2Value(oCalculation, fuel, (byte)(Configuration5.GAS1_INDEX + (e - K2Entry.REPORT_LIST_Gas1RefO2)), cfg5);
                    alarmed = m.Alarm;
                    result = m.ToString();
                    break;
                case >= K2Entry.REPORT_LIST_Gas1RefO2_ppm and <= K2Entry.REPORT_LIST_Gas9RefO2_ppm:
                    m = GetGasRefO2Value(oCalculation, fuel, (byte)(Configuration5.GAS1_INDEX + (e - K2Entry.REPORT_LIST_Gas1RefO2_ppm)), cfg5);
                    alarmed = m.Alarm;
                    result = m.ToString();
                    break;
                case K2Entry.REPORT_LIST_NOx:
                    m = oCalculation.M64GasNOx;
                    // An absent reading skips conversion. A valid one shown in an energy-based
                    // unit, as UnitGasEnergy decides, first switches to the value referred to 0%
                    // O2, and is then converted for the fuel and cfg5.
                    if (m.Status != MEAS_STATUS_ENUM.MEAS_ABSENT)
                    {
                        if (m.Status == MEAS_STATUS_ENUM.MEAS_OK && DataStructsFunctions.UnitGasEnergy(m, cfg5))
                            m = oCalculation.M64GasNOxRef0;
                        m = DataStructsFunctions.UnitConvGas(m, (Fuel)fuel, cfg5);
                    }
                    alarmed = m.Alarm;
                    result = m.ToString();
                    break;
                case K2Entry.REPORT_LIST_NOxRefO2:
                    m = oCalculation.M64GasNOxRefO2;
                    // Unlike plain NOx, the energy check runs before the absent check. The alarm
                    // is cleared before conversion, so only a flag the conversion itself sets can
                    // show.
                    if (DataStructsFunctions.UnitGasEnergy(m, cfg5))
                        m = oCalculation.M64GasNOxRef0;
                    if (m.Status != MEAS_STATUS_ENUM.MEAS_ABSENT)
                    {
                        m.Alarm = false;
                        m = DataStructsFunctions.UnitConvGas(m, (Fuel)fuel, cfg5);
                    }
                    alarmed = m.Alarm;
                    result = m.ToString();
                    break;
                // The ppm variants print the calculated reading as it is, with no unit conversion.
                case K2Entry.REPORT_LIST_NOx_ppm:
                    m = oCalculation.M64GasNOx;
                    alarmed = m.Alarm;
                    result = m.ToString();
                    break;
                case K2Entry.REPORT_LIST_NOxRefO2_ppm:
                    m = oCalculation.M64GasNOxRefO2;
                    alarmed = m.Alarm;
                    result = m.ToString();
                    break;
                case K2Entry.REPORT_LIST_Draft:
                    // Draft.P is preferred, with Pdraft as the fallback when it is absent. Draft
                    // uses cfg5.UnitPDraft, not UnitP.
                    m = new m64(oAnalysis.Draft.P);
                    if (m.Status == MEAS_STATUS_ENUM.MEAS_ABSENT)
                        m = new m64(oAnalysis.Pdraft);
                    if (m.Status != MEAS_STATUS_ENUM.MEAS_ABSENT)
                        m = DataStructsFunctions.UnitConv_P(m, cfg5.UnitPDraft);
                    alarmed = m.Alarm;
                    result = m.ToString();
                    break;
                case K2Entry.REPORT_LIST_Smoke:
                    // Smoke is reported as the analysis's own text and never sets the alarm.
                    result = oAnalysis.SmokeToString;
                    break;
                case K2Entry.REPORT_LIST_COmax:
                    m = new m64(oAnalysis.AmbientGas.COmax);
                    // An absent reading keeps DEFAULT_VALUE and no alarm, unlike NOx, which prints
                    // the absent reading itself.
                    if (m.Status != MEAS_STATUS_ENUM.MEAS_ABSENT)
                    {
                        alarmed = m.Alarm;
                        result = m.ToString();
                    }
                    break;
                case K2Entry.REPORT_LIST_Tflow:
                    m = new m64(oAnalysis.Temperature.Tflow);
                    if (m.Status != MEAS_STATUS_ENUM.MEAS_ABSENT)
                    {
                        alarmed = m.Alarm;
                        result = DataStructsFunctions.UnitConv_T(m, cfg5.UnitT).ToString();
                    }
                    break;
                // Both entries share one reading: Pressure.P first, then Pgas when it is absent,
                // converted to cfg5.UnitP.
                case K2Entry.REPORT_LIST_Pgas:
                case K2Entry.REPORT_LIST_P:
                    m = new m64(oAnalysis.Pressure.P);
                    if (m.Status == MEAS_STATUS_ENUM.MEAS_ABSENT)
                        m = new m64(oAnalysis.Pgas);
                    if (m.Status != MEAS_STATUS_ENUM.MEAS_ABSENT)
                    {
                        alarmed = m.Alarm;
                        result = DataStructsFunctions.UnitConv_P(m, cfg5.UnitP).ToString();
                    }
                    break;
                case K2Entry.REPORT_LIST_Pitot:
                    m = new m64(oAnalysis.Pitot.v);
                    if (m.Status != MEAS_STATUS_ENUM.MEAS_ABSENT)
                    {
                        // Velocity is converted to cfg5.PitotUnit before the alarm is read.
                        m = DataStructsFunctions.UnitConv_Velocity(m, cfg5.PitotUnit);
                        alarmed = m.Alarm;
                        result = m.ToString();
                    }
                    break;
                case K2Entry.REPORT_LIST_ThermalPower:
                    // A negative pwr means no value. The stored number is in hundredths, so a pwr
                    // of 12345 becomes 123.45 and is formatted with two decimals for the current
                    // language culture.
                    if (oAnalysis.ThermalPower.pwr > -1)
                        result = NumUtils.Stored(((decimal)oAnalysis.ThermalPower.pwr) / 100, 2, LanguageManager.Instance.Culture.Name);
                    break;
                case K2Entry.REPORT_LIST_I_ion:
                    m = new m64(oAnalysis.Ionization.I);
                    if (m.Status != MEAS_STATUS_ENUM.MEAS_ABSENT)
                    {
                        alarmed = m.Alarm;
                        result = m.ToString();
                    }
                    break;
                case K2Entry.REPORT_LIST_COAUTO:
                    m = new m64(oAnalysis.GasCOAuto);
                    if (m.Status != MEAS_STATUS_ENUM.MEAS_ABSENT)
                    {
                        if (m.Status == MEAS_STATUS_ENUM.MEAS_OK && DataStructsFunctions.UnitGasEnergy(m, cfg5))
                            m = coAutoRef(oCalculation, true) ?? m;
                        m = DataStructsFunctions.UnitConvGas(m, (Fuel)fuel, cfg5);
                    }
                    alarmed = m.Alarm;
                    result = m.ToString();
                    break;
                case K2Entry.REPORT_LIST_COAUTORefO2:
                    // A null here means the calculation type has no automatic CO, and the entry
                    // keeps DEFAULT_VALUE. As with NOxRefO2, the alarm is cleared before
                    // conversion.
                    m = coAutoRef(oCalculation, false);
                    if (m == null)
                        break;
                    if (DataStructsFunctions.UnitGasEnergy(m, cfg5))
                        m = coAutoRef(oCalculation, true);
                    if (m.Status != MEAS_STATUS_ENUM.MEAS_ABSENT)
                    {
                        m.Alarm = false;
                        m = DataStructsFunctions.UnitConvGas(m, (Fuel)fuel, cfg5);
                    }
                    alarmed = m.Alarm;
                    result = m.ToString();
                    break;
                case K2Entry.REPORT_LIST_PI:
                    m = oCalculation.M64PI;
                    if (m.Status != MEAS_STATUS_ENUM.MEAS_ABSENT)
                        m = DataStructsFunctions.UnitConv_CO(m, (Fuel)fuel, cfg5.UnitCO, cfg5.EngineEfficiency);
                    alarmed = m.Alarm;
                    result = m.ToString();
                    break;
            }
            return result;
        }

        /// <summary>
        /// The calculated O2 (or CO2) reading with its alarm flag.
        /// </summary>
        private static DataStructs.M64RAW? calculationRaw(Calculation calculation, bool o2)
        {
            // Only the K6 and K0 calculations expose these raw readings; null tells callers to
            // leave the alarm false.
            return calculation switch
            {
                K6Calculation k6 => o2 ? k6.instance.gasO2 : k6.instance.gasCO2,
                K0Calculation k0 => o2 ? k0.instance.gasO2 : k0.instance.gasCO2,
                _ => null,
            };
        }

        /// <summary>
        /// The automatic CO referred to 0% (ref0) or to the configured O2.
        /// </summary>
        private static m64 coAutoRef(Calculation calculation, bool ref0)
        {
            // Null for any other calculation type; the callers above check for it.
            return calculation switch
            {
                K6Calculation k6 => ref0 ? k6.M64GasCOAutoRef0 : k6.M64GasCOAutoRefO2,
                K0Calculation k0 => ref0 ? k0.M64GasCOAutoRef0 : k0.M64GasCOAutoRefO2,
                _ => null,
            };
        }

        /// <summary>
        /// Wraps one live snapshot into a memory slot holding a single sample of this family, as in
        /// K2: the fuel in use, the sample number, the notes and a date from sampleDate.
        /// </summary>
        public override MemorySlotLib ConvertSnapToMemory(DataOutput dt, DateTime sampleDate, ushort? sampleNumber, AnalyzerData aData, string notes = null)
        {
            // The slot starts from the analyzer's empty record and is tagged with the number of
            // the fuel currently selected.
            MemorySlotLib res = aData.FromEmpty();
            res.FuelIndex = (byte)aData.FuelCurrent.Number;
            Sample sample = NewSample();
            sample.Analysis = dt.Analysis;
            sample.Calculation = dt.Calculation;
            // The number is set only when one is given; otherwise it stays as NewSample left it.
            if (sampleNumber is ushort)
                sample.Number = (ushort)sampleNumber;
            sample.Notes = notes;

            // The Analysis is read, its Date is set, and it is assigned back, so the change
            // reaches the sample whether Analysis is a class or a struct.
            Analysis analysis = sample.Analysis;
            DataStructs.DATE date;
            // A year 2000 + n is stored as n, so only n from 0 to 255 fits in the byte.
            date.yer = (byte)(sampleDate.Year - 2000);
            date.mth = (byte)sampleDate.Month;
            date.day = (byte)sampleDate.Day;
            date.sec = (byte)sampleDate.Second;
            date.min = (byte)sampleDate.Minute;
            date.hrs = (byte)sampleDate.Hour;
            analysis.Date = date;
            sample.Analysis = analysis;
            res.Samples.Add(sample);
            return res;
        }

        /// <summary>
        /// An empty sample of this family.
        /// </summary>
        protected virtual Sample NewSample()
        {
            // K0 overrides this to return a K0Sample, so its snapshots carry K0 analysis types for
            // the switches above.
            return new K6Sample(new byte[1024]);
        }
    }
}
