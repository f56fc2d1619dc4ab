namespace EllaLio.Core.K1.Report;
using EllaLio.Core.Data.Analyzer;
using EllaLio.Core.K1.Data.Analyzer;
using EllaLio.Core.K1.GuiElements;
using EllaLio.Core.Report;
using MITEVEX.Lang.Core;
using System;
using System.Collections.Generic;
using System.Globalization;


public class K1ReportStringsManager : ReportStringsManager
{
    public K1ReportStringsManager(DEALER_ENUM? dealer)
        : base(dealer)
    {

    }

    public override string GetLabel(byte analysisIndexEnum, Configuration5 cfg5, List<SensorLib> sensors, K1AnalyzerData k1AData = null, J1MeasLabel j1Meas = null)
    {
        string rslt = "";

        // k1AData is dereferenced without a check, so callers must always pass it even though the
        // parameter defaults to null.
        var k1cfg = k1AData.K1Configuration.Instance;
        var analysis = (AnalysisIndex)analysisIndexEnum;

        switch (analysis)
        {
            case AnalysisIndex.T_FLUE:
                rslt = LanguageManager.Instance[1105];
                break;
            case AnalysisIndex.T_AIR:
                rslt = LanguageManager.Instance[1106];
                break;
            case AnalysisIndex.T_DT:
                rslt += LanguageManager.Instance[1107];
                break;
            case AnalysisIndex.CNC_O2_GAS:
                rslt = LanguageManager.Instance[601];
                break;
            case AnalysisIndex.CNC_CO_GAS:
                rslt = LanguageManager.Instance[602];
                break;
            case AnalysisIndex.CNC_CO_GAS_refO2:
                // The reference-oxygen level is printed with InvariantCulture and one decimal, so
                // a refO2 of 3 gives a label like "CO (3.0%)" whatever the user's culture.
                rslt = LanguageManager.Instance[602] + " (" + k1cfg.analysisUser.refO2[(int)MeasUnitConfig.CO].ToString("0.0", CultureInfo.InvariantCulture) + "%)";
                break;
            case AnalysisIndex.CNC_NO_GAS:
                rslt = LanguageManager.Instance[603];
                break;
            case AnalysisIndex.CNC_NO_GAS_refO2:
                // NO, NOx and NOx refO2 labels all read the reference level from the I_NO slot, so
                // the two labels always show the same percentage.
                rslt = LanguageManager.Instance[603] + " (" + k1cfg.analysisUser.refO2[(int)MeasUnitConfig.NO].ToString("0.0", CultureInfo.InvariantCulture) + "%)";
                break;
            case AnalysisIndex.CNC_CO2_T:
                rslt = LanguageManager.Instance[1102];
                break;
            case AnalysisIndex.LAMBDA:
                rslt = LanguageManager.Instance[1103];
                break;
            case AnalysisIndex.EXC_AIR:        
                // Only the Americas dealer gets its own wording; every other dealer, and a null
                // dealer, takes the else branch.
                if (Dealer == DEALER_ENUM.DEALER_GALRELIA_AMERICAS)
                {
                    rslt = LanguageManager.Instance[1192];
                }
                else
                {
                    rslt = LanguageManager.Instance[1104];
                }
                break;
            case AnalysisIndex.QS:
                if (Dealer == DEALER_ENUM.DEALER_GALRELIA_AMERICAS)
                {
                    // For the Americas dealer the base efficiency labels gain the suffix from
                    // string 1190, while the HHV labels below drop their suffix; other dealers get
                    // the reverse, with string 1191 on the HHV labels.
                    rslt = $"{LanguageManager.Instance[1168]} ({LanguageManager.Instance[1190]})";
                }
                else
                {
                    rslt = LanguageManager.Instance[1108];
                }
                break;
            case AnalysisIndex.ES:
                if (Dealer == DEALER_ENUM.DEALER_GALRELIA_AMERICAS)
                {
                    rslt = $"{LanguageManager.Instance[1169]} ({LanguageManager.Instance[1190]})";
                }
                else
                {
                    rslt = LanguageManager.Instance[1109];
                }
                break;
            case AnalysisIndex.EC:
                if (Dealer == DEALER_ENUM.DEALER_GALRELIA_AMERICAS)
                {
                    rslt = $"{LanguageManager.Instance[1170]} ({LanguageManager.Instance[1190]})";
                }
                else
                {
                    rslt = LanguageManager.Instance[1110];
                }
                break;
            case AnalysisIndex.ET:
                if (Dealer == DEALER_ENUM.DEALER_GALRELIA_AMERICAS)
                {
                    rslt = $"{LanguageManager.Instance[1171]} ({LanguageManager.Instance[1190]})";
                }
                else
                {
                    rslt = LanguageManager.Instance[1111];
                }
                break;
            case AnalysisIndex.QS_HHV:
                if (Dealer == DEALER_ENUM.DEALER_GALRELIA_AMERICAS)
                {
                    rslt = LanguageManager.Instance[1172];
                }
                else
                {
                    rslt = $"{LanguageManager.Instance[1112]} ({LanguageManager.Instance[1191]})";
                }
                break;
            case AnalysisIndex.ES_HHV:
                if (Dealer == DEALER_ENUM.DEALER_GALRELIA_AMERICAS)
                {
                    rslt = LanguageManager.Instance[1174];
                }
                else
                {
                    rslt = $"{LanguageManager.Instance[1114]} ({LanguageManager.Instance[1191]})";
                }
                break;
            case AnalysisIndex.EC_HHV:
                if (Dealer == DEALER_ENUM.DEALER_GALRELIA_AMERICAS)
                {
                    rslt = LanguageManager.Instance[1175];
                }
                else
                {
                    rslt = $"{LanguageManager.Instance[1115]} ({LanguageManager.Instance[1191]})";
                }
                break;
            case AnalysisIndex.ET_HHV:
                if (Dealer == DEALER_ENUM.DEALER_GALRELIA_AMERICAS)
                {
                    rslt = LanguageManager.Instance[1176];
                }
                else
                {
                    rslt = $"{LanguageManager.Instance[1116]} ({LanguageManager.Instance[1191]})";
                }
                break;
            case AnalysisIndex.QT_HHV:
                if (Dealer == DEALER_ENUM.DEALER_GALRELIA_AMERICAS)
                {
                    rslt = LanguageManager.Instance[1173];
                }
                else
                {
                    rslt = $"{LanguageManager.Instance[1113]} ({LanguageManager.Instance[1191]})";
                }
                break;
            case AnalysisIndex.CNC_NOx_GAS:
                rslt = LanguageManager.Instance[1120];
                break;
            case AnalysisIndex.CNC_NOx_GAS_refO2:
                rslt = LanguageManager.Instance[1120] + " (" + k1cfg.analysisUser.refO2[(int)MeasUnitConfig.NO].ToString("0.0", CultureInfo.InvariantCulture) + "%)";
                break;
            case AnalysisIndex.POISON_INDEX:
                rslt = LanguageManager.Instance[1134];
                break;
            case AnalysisIndex.CNC_CO_GAS_ref0:
                // The ref0 variants hard-code a 0.0% reference, giving labels such as "CO (0.0%)";
                // rslt is empty here, so += behaves as plain assignment.
                rslt += LanguageManager.Instance[602] + " (" + 0d.ToString("0.0", CultureInfo.InvariantCulture) + "%)";
                break;
            case AnalysisIndex.CNC_NO_GAS_ref0:
                rslt += LanguageManager.Instance[603] + " (" + 0d.ToString("0.0", CultureInfo.InvariantCulture) + "%)";
                break;
            case AnalysisIndex.CNC_NOx_GAS_ref0:
                rslt += LanguageManager.Instance[1120] + " (" + 0d.ToString("0.0", CultureInfo.InvariantCulture) + "%)";
                break;
            default:
                // Indexes with no case fall back to the enum name, or to the number itself when
                // the byte matches no enum member.
                rslt = analysis.ToString();
                break;
        }

        return rslt;
    }
    public override string GetMU(byte analysisIndexEnum, Configuration5 cfg5, byte? analysesMUForJ1 = null, K1AnalyzerData k1AData = null)
    {
        // As in GetLabel, k1AData must not be null although the parameter is optional.
        var k1cfg = k1AData.K1Configuration.Instance;

        switch ((AnalysisIndex)analysisIndexEnum)
        {
            case AnalysisIndex.T_FLUE:
            case AnalysisIndex.T_AIR:
            case AnalysisIndex.T_DT:
                // Flue, air and differential temperature share the single TEMPERATURE unit
                // setting.
                return K1DataStructsFunctions.MU(k1cfg.analysisUser.unit[(int)MeasUnitConfig.T]);
            case AnalysisIndex.CNC_O2_GAS:
                return K1DataStructsFunctions.MU(k1cfg.analysisUser.unit[(int)MeasUnitConfig.O2]);
            case AnalysisIndex.CNC_CO_GAS:
            case AnalysisIndex.CNC_CO_GAS_refO2:
            case AnalysisIndex.CNC_CO_GAS_ref0:
                return K1DataStructsFunctions.MU(k1cfg.analysisUser.unit[(int)MeasUnitConfig.CO]);
            case AnalysisIndex.CNC_NO_GAS:
            case AnalysisIndex.CNC_NO_GAS_refO2:
            case AnalysisIndex.CNC_NO_GAS_ref0:
                return K1DataStructsFunctions.MU(k1cfg.analysisUser.unit[(int)MeasUnitConfig.NO]);
            case AnalysisIndex.CNC_CO2_T:
                return K1DataStructsFunctions.MU(k1cfg.analysisUser.unit[(int)MeasUnitConfig.CO2T]);
            case AnalysisIndex.LAMBDA:
                // Lambda is a ratio and is reported without a unit.
                return "";
            case AnalysisIndex.EXC_AIR:
            case AnalysisIndex.QS:
            case AnalysisIndex.ES:
            case AnalysisIndex.EC:
            case AnalysisIndex.ET:
            case AnalysisIndex.QS_HHV:
            case AnalysisIndex.ES_HHV:
            case AnalysisIndex.EC_HHV:
            case AnalysisIndex.ET_HHV:
            case AnalysisIndex.QT_HHV:
                return LanguageManager.Instance[235];
            case AnalysisIndex.CNC_NOx_GAS:
            case AnalysisIndex.CNC_NOx_GAS_refO2:
            case AnalysisIndex.CNC_NOx_GAS_ref0:
                // NOx values share the NO unit setting; no separate NOx unit exists in
                // MeasUnitConfig.
                return K1DataStructsFunctions.MU(k1cfg.analysisUser.unit[(int)MeasUnitConfig.NO]);
            case AnalysisIndex.POISON_INDEX:
                return LanguageManager.Instance[235];
            default:
                // Unlisted indexes get string 239 rather than an empty unit.
                return LanguageManager.Instance[239];
        }
    }

    public override string GetTag(byte analysisIndexEnum, J1MeasLabel j1Meas)
    {
        var analysis = (AnalysisIndex)analysisIndexEnum;

        switch (analysis)
        {
            case AnalysisIndex.T_FLUE:
                return ReportStringsManager.TAG_T_FLUE;
            case AnalysisIndex.T_AIR:
                return ReportStringsManager.TAG_T_AIR;
            case AnalysisIndex.T_DT:
                return ReportStringsManager.TAG_T_DT;
            case AnalysisIndex.CNC_O2_GAS:
                return ReportStringsManager.TAG_02_PERC;
            case AnalysisIndex.CNC_CO_GAS:
                return ReportStringsManager.TAG_GAS2;
            case AnalysisIndex.CNC_CO_GAS_refO2:
                return ReportStringsManager.TAG_GAS2REFO2;
            case AnalysisIndex.CNC_NO_GAS:
                return ReportStringsManager.TAG_GAS3;
            case AnalysisIndex.CNC_NO_GAS_refO2:
                return ReportStringsManager.TAG_GAS3REFO2;
            case AnalysisIndex.CNC_CO2_T:
                return ReportStringsManager.TAG_C02_PERC;
            case AnalysisIndex.LAMBDA:
                return ReportStringsManager.TAG_LAMBDA;
            case AnalysisIndex.EXC_AIR:
                return ReportStringsManager.TAG_AIRXS;
            case AnalysisIndex.QS:
                return ReportStringsManager.TAG_QS;
            case AnalysisIndex.ES:
                return ReportStringsManager.TAG_ES;
            case AnalysisIndex.EC:
                return ReportStringsManager.TAG_EC;
            case AnalysisIndex.ET:
                return ReportStringsManager.TAG_ET;
            case AnalysisIndex.QS_HHV:
                return ReportStringsManager.TAG_QSHHV;
            case AnalysisIndex.ES_HHV:
                return ReportStringsManager.TAG_ESHHV;
            case AnalysisIndex.EC_HHV:
                return ReportStringsManager.TAG_ECHHV;
            case AnalysisIndex.ET_HHV:
                return ReportStringsManager.TAG_ETHHV;
            case AnalysisIndex.QT_HHV:
                return ReportStringsManager.TAG_QTHHV;
            case AnalysisIndex.CNC_NOx_GAS:
                return ReportStringsManager.TAG_GASNOX;
            case AnalysisIndex.CNC_NOx_GAS_refO2:
                return ReportStringsManager.TAG_GASNOXREFO2;
            case AnalysisIndex.POISON_INDEX:
                return ReportStringsManager.TAG_POISON_INDEX;
            case AnalysisIndex.CNC_CO_GAS_ref0:
                // The ref0 tags are built by appending "Ref0" to the base gas tag, so report
                // templates must use those exact combined names.
                return ReportStringsManager.TAG_GAS2 + "Ref0";
            case AnalysisIndex.CNC_NO_GAS_ref0:
                return ReportStringsManager.TAG_GAS3 + "Ref0";
            case AnalysisIndex.CNC_NOx_GAS_ref0:
                return ReportStringsManager.TAG_GASNOX + "Ref0";
            default:
                // Unmatched indexes use the enum name as the tag, matching the fallback in
                // GetLabel.
                return analysis.ToString();
        }
    }

    public override string GetValue(byte analysesIndex, MemorySlotSampleLib sampleLib, FuelLib fuel, Configuration5 cfg5, J1MeasLabel j1Meas, out bool alarmed)
    {
        // alarmed is always false for this family; no alarm state is read from the sample.
        alarmed = false;

        // A sample that is not a K1MemorySample gives null here, and reading Measures then throws.
        var sample = sampleLib as K1MemorySample;

        // analysesIndex addresses the stored measures array directly, so it must be below that
        // array's length, which is 32 for records made by ConvertSnapToMemory.
        EERep value = new EERep(ref sample.Measures[analysesIndex]);

        return value.ToString();
    }

    internal string GetAuxTag(AuxiliaryIndex aux)
    {
        switch (aux)
        {
            case AuxiliaryIndex.T_MEAS_FLUE:
                return ReportStringsManager.TAG_TFLUE_AUX;
            case AuxiliaryIndex.T_MEAS_AIR:
                return ReportStringsManager.TAG_TAIR_AUX;
            case AuxiliaryIndex.T_MEAS_DT:
                return ReportStringsManager.TAG_T_DT_AUX;
            case AuxiliaryIndex.P_MEAS_PRESSURE:
                return ReportStringsManager.TAG_PRESSURE_AUX;
            case AuxiliaryIndex.CNC_CO_MAX:
                return ReportStringsManager.TAG_CO_MAX;
            case AuxiliaryIndex.P_MEAS_DRAFT:
                return ReportStringsManager.TAG_DRAFT;
            case AuxiliaryIndex.P_MEAS_DRAFT_RIF:
                // For the Americas dealer the draft reference pressure and draft temperature get
                // no tag, so null means the row is left out of reports.
                return Dealer == DEALER_ENUM.DEALER_GALRELIA_AMERICAS ? null : ReportStringsManager.TAG_DRAFT_P_RIF;
            case AuxiliaryIndex.T_MEAS_DRAFT:
                return Dealer == DEALER_ENUM.DEALER_GALRELIA_AMERICAS ? null : ReportStringsManager.TAG_DRAFT_T_OUT;
            default:
                // Null means no tag for this auxiliary value; callers should treat it as not
                // reported.
                return null;
        }
    }
    internal string GetAuxLabel(AuxiliaryIndex aux)
    {
        switch (aux)
        {
            case AuxiliaryIndex.T_MEAS_FLUE:
                return LanguageManager.Instance[1303];
            case AuxiliaryIndex.T_MEAS_AIR:
                return LanguageManager.Instance[1304];
            case AuxiliaryIndex.P_MEAS_PRESSURE:
                return LanguageManager.Instance[482];
            case AuxiliaryIndex.CNC_CO_MAX:
                return LanguageManager.Instance[1127];
            case AuxiliaryIndex.P_MEAS_DRAFT:
                return LanguageManager.Instance[1125];
            case AuxiliaryIndex.P_MEAS_DRAFT_RIF:
                return LanguageManager.Instance[1125] + " " + LanguageManager.Instance[1299];
            case AuxiliaryIndex.T_MEAS_DRAFT:
                return LanguageManager.Instance[1301];
            default:
                // T_MEAS_DT has a tag but no label case, so its label comes back empty.
                return "";
        }
    }

    internal string GetAuxMU(AuxiliaryIndex aux, AnalyzerData aData)
    {
        // The cast throws when aData is not K1AnalyzerData.
        var k1cfg = ((K1AnalyzerData)aData).K1Configuration.Instance;
        switch (aux)
        {
            case AuxiliaryIndex.T_MEAS_FLUE:
            case AuxiliaryIndex.T_MEAS_AIR:
                return K1DataStructsFunctions.MU(k1cfg.analysisUser.unit[(int)MeasUnitConfig.T]);
            case AuxiliaryIndex.P_MEAS_PRESSURE:
                return K1DataStructsFunctions.MU(k1cfg.analysisUser.unit[(int)MeasUnitConfig.P]);
            case AuxiliaryIndex.CNC_CO_MAX:
                return K1DataStructsFunctions.MU(k1cfg.analysisUser.unit[(int)MeasUnitConfig.CO]);
            case AuxiliaryIndex.P_MEAS_DRAFT:
                return K1DataStructsFunctions.MU(k1cfg.analysisUser.unit[(int)MeasUnitConfig.Pdraft]);
            case AuxiliaryIndex.P_MEAS_DRAFT_RIF:
                return K1DataStructsFunctions.MU(k1cfg.analysisUser.unit[(int)MeasUnitConfig.Pdraft]);
            case AuxiliaryIndex.T_MEAS_DRAFT:
                return K1DataStructsFunctions.MU(k1cfg.analysisUser.unit[(int)MeasUnitConfig.T]);
            default:
                // T_MEAS_DT also falls through to an empty unit here.
                return "";
        }
    }

    public override MemorySlotLib ConvertSnapToMemory(DataOutput dt, DateTime sampleDate, ushort? sampleNumber, AnalyzerData aData, string notes = null)
    {
        // The cast yields null when dt is not a K1DataOutput, and the loop below then throws;
        // callers must pass K1 snapshots only.
        var k1dt = dt as K1DataOutput;
        // FromEmpty is cast straight to K1Memory, so aData must belong to this analyzer family.
        var memory = (K1Memory)aData.FromEmpty();

        // The fuel number is narrowed to a byte, so a fuel number above 255 wraps.
        memory.FuelIndex = (byte)aData.FuelCurrent.Number;
        memory.SetDate(sampleDate);

        K1DataStructs.ANALYSIS analysis = new();
        // The sample carries its own time stamp in the device TIMEDATE form, taken from the same
        // sampleDate as the memory date, so both stay in step.
        analysis.timeDate = K1DataStructs.TIMEDATE.FromDateTime(sampleDate);
        // The measures array is always sized 32 and filled from the first 32 entries of
        // AnalysisMeasures, so the snapshot must expose at least 32 measures or the loop throws.
        analysis.measures = new K1DataStructs.EEREP[32];
        for (int i = 0; i < analysis.measures.Length; i++)
        {
            analysis.measures[i] = k1dt.AnalysisMeasures[i].Instance;
        }
        // The built memory holds exactly one sample; sampleNumber and notes are not used here.
        var k1sample = new K1MemorySample(analysis, 1);

        memory.Samples.Add(k1sample);

        return memory;
    }

    /// <summary>
    /// Mass flow is not bound for this family; the override is left empty on purpose so the base
    /// behaviour does not run.
    /// </summary>
    protected override void bindMassFlow(MemorySlotSampleLib sampleLib, ReportData rd, Configuration5 cfg5, List<J1MeasLabel> j1Meas)
    {
        
    }
}
