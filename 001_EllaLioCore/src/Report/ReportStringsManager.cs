/*
 * Abstract base for turning analyzer samples into report text. It maps unit enums to display
 * strings, fetches gas readings with unit conversion, builds gas labels and fills ReportData
 * plant-measure tables. Concrete subclasses supply tag, label, unit and value lookups, snapshot
 * conversion and most per-analysis binders. BindAuxiliaryMeasures is the entry point: it looks up
 * a memory slot's samples by analysis type and sends each one found to its binder. Each binder
 * builds a string[rows,4] table indexed by ReportData's tag, label and unit column constants, puts
 * the value one column past the unit, and appends the table to rd.PlantMeasures.
 */
using EllaLio.Core.Data.Analyzer;
using EllaLio.Core.K1.Data.Analyzer;
using sw.j1grpc;
using MITEVEX.Lang;
using MITEVEX.Lang.Core;
using MITEVEX.Utility.Core;
using Analysis = EllaLio.Core.Data.Analyzer.Analysis;
using System;
using System.Collections.Generic;
using static EllaLio.Core.Data.Analyzer.DataStructs;

namespace EllaLio.Core.Report
{
    public abstract class ReportStringsManager
    {
        /// <summary>
        /// Tag keys that identify report fields; of these, the shown binders use only TAG_CO_MAX
        /// and write their other tags as literal strings.
        /// </summary>
        public static readonly string TAG_DATE = "date";
        public static readonly string TAG_TIME = "time";
        public static readonly string TAG_02_PERC = "O2percentual";
        public static readonly string TAG_C02_PERC = "CO2percentual";
        public static readonly string TAG_T_FLUE = "tFlue";
        public static readonly string TAG_T_AIR = "tAir";
        public static readonly string TAG_T_DT = "deltaT";
        public static readonly string TAG_CO_MAX = "coMax";
        public static readonly string TAG_P_DIFF = "pDiff";
        public static readonly string TAG_GAS2 = "gas2";
        public static readonly string TAG_GAS2REFO2 = "gas2RefO2";
        public static readonly string TAG_GAS3 = "gas3";
        public static readonly string TAG_GAS3REFO2 = "gas3RefO2";
        public static readonly string TAG_LAMBDA = "lambda";
        public static readonly string TAG_AIRXS = "airExcess";
        public static readonly string TAG_QS = "qs";
        public static readonly string TAG_ES = "es";
        public static readonly string TAG_EC = "ec";
        public static readonly string TAG_ET = "et";
        public static readonly string TAG_QSHHV = "qsPCS";
        public static readonly string TAG_QTHHV = "qtPCS";
        public static readonly string TAG_ESHHV = "esPCS";
        public static readonly string TAG_ECHHV = "ecPCS";
        public static readonly string TAG_ETHHV = "etPCS";        
        public static readonly string TAG_GASNOX = "gasNOx";
        public static readonly string TAG_GASNOXREFO2 = "gasNOxRefO2";
        public static readonly string TAG_POISON_INDEX = "pi";
        public static readonly string TAG_T_FLOW = "tFlow";
        public static readonly string TAG_DRAFT = "draft";
        public static readonly string TAG_DRAFT_T_OUT = "tOutdoor";
        public static readonly string TAG_DRAFT_P_RIF = "pComp";
        public static readonly string TAG_PRESSURE = "p";
        public static readonly string TAG_PRESSURE_AUX = "pressure";
        public static readonly string TAG_T_AUX = "temperature";
        public static readonly string TAG_TFLUE_AUX = "tFlueAux";
        public static readonly string TAG_TAIR_AUX = "tAirAux";
        public static readonly string TAG_T_DT_AUX = "deltaTaux";
        public static readonly string TAG_NDIRHC = "NDIRHC";
        public static readonly string TAG_NDIRHCREFO2 = "NDIRHCRefO2";
        public static readonly string TAG_NDIRHCppm = "NDIRHCppm";
        public static readonly string TAG_NDIRHCREFO2ppm = "NDIRHCRefO2ppm";

        public static readonly string TAG_NUMBER = "number";
        public static readonly string TAG_MODEL = "model";
        public static readonly string TAG_SERIAL_NUMBER = "serialNumber";
        public static readonly string TAG_LOCATION = "location";

        public static readonly string TAG_NAME = "name";
        public static readonly string TAG_SURNAME = "surname";
        public static readonly string TAG_ADDRESS = "address";
        public static readonly string TAG_PHONE = "phone";
        public static readonly string TAG_EMAIL = "email";
        public static readonly string TAG_CLIENT = "client";
        public static readonly string TAG_CLIENT_PHONE = "clientPhone";
        public static readonly string TAG_CLIENT_ADDRESS_1 = "clientAddress1";
        public static readonly string TAG_CLIENT_ADDRESS_2 = "clientAddress2";
        public static readonly string TAG_CLIENT_ADDRESS_3 = "clientAddress3";
        public static readonly string TAG_BURNER = "burner";
        public static readonly string TAG_BURNER_PHONE = "burnerPhone";
        public static readonly string TAG_BURNER_ADDRESS_1 = "burnerAddress1";
        public static readonly string TAG_BURNER_ADDRESS_2 = "burnerAddress2";
        public static readonly string TAG_BURNER_ADDRESS_3 = "burnerAddress3";
        public static readonly string TAG_OPERATOR = "operator";
        public static readonly string TAG_FUEL = "fuel";
        public static readonly string TAG_FUEL_PHASE = "fuelPhase";
        public static readonly string TAG_ADE_ADDRESS_FOR_J1 = "AdEJ1Address";
        public static readonly string TAG_OPERATOR_ADDRESS = "operatorAddress";
        public static readonly string TAG_OPERATOR_PHONE = "operatorPhone";
        public static readonly string TAG_OPERATOR_EMAIL = "operatorEmail";

        public static readonly string TAG_TIME_TIGHT_STAB = "stabTime";
        public static readonly string TAG_TIME_TIGHT_TEST = "testTime";
        public static readonly string TAG_VENTILATION = "ventilation";
        public static readonly string TAG_VENTILATION_P_AVG = "ventilationPressAvg";
        public static readonly string TAG_PROBE_SN = "probePressSN";

        /// <summary>
        /// Set only by the constructor through the private setter; null is an accepted value, and
        /// subclasses read it to vary their output.
        /// </summary>
        protected DEALER_ENUM? Dealer { get; private set; }

        public bool AdE { get; set; }

        protected ReportStringsManager(DEALER_ENUM? dealer)
        {
            Dealer = dealer;
        }
        /// <summary>
        /// Maps one gas unit to its display text through a switch; any value without a case returns
        /// an empty string rather than throwing. The normal-cubic-metre units lose the N in
        /// display, so UNIT_mg_Nm3 gives "mg/m3" and UNIT_g_Nm3 gives "g/m3".
        /// </summary>
        public static string GetMUTrans(Data.Analyzer.UNIT_GAS_ENUM mus)
        {
            string trans = "";
            switch (mus)
            {
                case Data.Analyzer.UNIT_GAS_ENUM.UNIT_ppm:
                    trans = "ppm";
                    break;
                case Data.Analyzer.UNIT_GAS_ENUM.UNIT_mg_Nm3:
                    trans = "mg/m3";
                    break;
                case Data.Analyzer.UNIT_GAS_ENUM.UNIT_mg_kWh:
                    trans = "mg/kWh";
                    break;
                case Data.Analyzer.UNIT_GAS_ENUM.UNIT_g_GJ:
                    trans = "g/GJ";
                    break;
                case Data.Analyzer.UNIT_GAS_ENUM.UNIT_g_Nm3:
                    trans = "g/m3";
                    break;
                case Data.Analyzer.UNIT_GAS_ENUM.UNIT_g_kWh:
                    trans = "g/kWh";
                    break;
                case Data.Analyzer.UNIT_GAS_ENUM.UNIT_pct:
                    trans = "%";
                    break;
                case Data.Analyzer.UNIT_GAS_ENUM.UNIT_GAS_ng_J:
                    trans = "ng/J";
                    break;
                case Data.Analyzer.UNIT_GAS_ENUM.UNIT_g_bhp_hr:
                    trans = "g/bhp-hr";
                    break;
            }
            return trans;
        }

        /// <summary>
        /// Returns a new array of the same length, translating each element through the
        /// single-value overload, so unknown units become empty strings in place; an empty input
        /// gives an empty array.
        /// </summary>
        public static string[] GetMUTrans(Data.Analyzer.UNIT_GAS_ENUM[] mus)
        {
            string[] ss = new string[mus.Length];
            for (var i = 0; i < mus.Length; i++)
            {
                ss[i] = GetMUTrans(mus[i]);
            }
            return ss;
        }

        /// <summary>
        /// Same pattern for pressure units; an unlisted unit yields an empty string.
        /// </summary>
        public static string GetMUTrans(Data.Analyzer.UNIT_PRESS_ENUM mus)
        {
            string trans = "";
            switch (mus)
            {
                case Data.Analyzer.UNIT_PRESS_ENUM.UNIT_hPa:
                    trans = "hPa";
                    break;
                case Data.Analyzer.UNIT_PRESS_ENUM.UNIT_Pa:
                    trans = "Pa";
                    break;
                case Data.Analyzer.UNIT_PRESS_ENUM.UNIT_mbar:
                    trans = "mbar";
                    break;
                case Data.Analyzer.UNIT_PRESS_ENUM.UNIT_mmH2O:
                    trans = "mmH2O";
                    break;
                case Data.Analyzer.UNIT_PRESS_ENUM.UNIT_mmHg:
                    trans = "mmHg";
                    break;
                case Data.Analyzer.UNIT_PRESS_ENUM.UNIT_inH2O:
                    trans = "inH2O";
                    break;
                case Data.Analyzer.UNIT_PRESS_ENUM.UNIT_psi:
                    trans = "psi";
                    break;
            }
            return trans;
        }
        public static string[] GetMUTrans(Data.Analyzer.UNIT_PRESS_ENUM[] mus)
        {
            string[] ss = new string[mus.Length];
            for (var i = 0; i < mus.Length; i++)
            {
                ss[i] = GetMUTrans(mus[i]);
            }
            return ss;
        }
        /// <summary>
        /// Only Celsius and Fahrenheit are recognised; the degree sign is part of the returned
        /// text.
        /// </summary>
        public static string GetMUTrans(Data.Analyzer.UNIT_TEMP_ENUM mus)
        {
            string trans = "";
            switch (mus)
            {
                case Data.Analyzer.UNIT_TEMP_ENUM.UNIT_TEMP_oC:
                    trans = "°C";
                    break;
                case Data.Analyzer.UNIT_TEMP_ENUM.UNIT_TEMP_oF:
                    trans = "°F";
                    break;
            }
            return trans;
        }
        public static string[] GetMUTrans(Data.Analyzer.UNIT_TEMP_ENUM[] mus)
        {
            string[] ss = new string[mus.Length];
            for (var i = 0; i < mus.Length; i++)
            {
                ss[i] = GetMUTrans(mus[i]);
            }
            return ss;
        }
        /// <summary>
        /// Only litres per minute has a case, so every other flow unit yields an empty string.
        /// </summary>
        public static string GetMUTrans(Data.Analyzer.UNIT_FLOW_ENUM mus)
        {
            string trans = "";
            switch (mus)
            {
                case Data.Analyzer.UNIT_FLOW_ENUM.UNIT_TIME_lmin:
                    trans = "l/min";
                    break;
            }
            return trans;
        }
        public static string[] GetMUTrans(Data.Analyzer.UNIT_FLOW_ENUM[] mus)
        {
            string[] ss = new string[mus.Length];
            for (var i = 0; i < mus.Length; i++)
            {
                ss[i] = GetMUTrans(mus[i]);
            }
            return ss;
        }

        /// <summary>
        /// Reads the raw gas reading; an absent reading is returned untouched. When the reading is
        /// OK and UnitGasEnergy(cfg5) is true, it is swapped for the calculation's GetM64GasRef0
        /// value before conversion. A present but non-OK reading skips that swap and is still
        /// converted with fuel and cfg5.
        /// </summary>
        public m64 GetGasValue(Analysis analysis, Calculation calculation, FuelLib fuel, byte gasIndexZeroBased, Configuration5 cfg5)
        {
            m64 ret = new m64(analysis.GetGasValue(gasIndexZeroBased));
            if (ret.Status != MEAS_STATUS_ENUM.MEAS_ABSENT)
            {
                if (ret.Status == MEAS_STATUS_ENUM.MEAS_OK && ret.UnitGasEnergy(cfg5))                
                    ret = calculation.GetM64GasRef0(gasIndexZeroBased);
                ret = ret.UnitConvGas(fuel, cfg5);
            }
            return ret;
        }

        /// <summary>
        /// Takes the calculation's O2-referenced value, clears its alarm so the report does not
        /// flag it, then converts units with fuel and cfg5; an absent value keeps its alarm state
        /// and skips conversion.
        /// </summary>
        public m64 GetGasRefO2Value(Calculation calculation, FuelLib fuel, byte gasIndexZeroBased, Configuration5 cfg5)
        {
            m64 ret = calculation.GetM64GasRefO2(gasIndexZeroBased);
            if (ret.Status != MEAS_STATUS_ENUM.MEAS_ABSENT)
            {
                ret.Alarm = false;
                ret = ret.UnitConvGas(fuel, cfg5);
            }
            return ret;
        }
        /// <summary>
        /// Clears the alarm on a present mass-flow value and returns it without any unit
        /// conversion; fuel and cfg5 are not consulted.
        /// </summary>
        public m64 GetGasMassFlowValue(Calculation calculation, FuelLib fuel, byte gasIndexZeroBased, Configuration5 cfg5)
        {
            m64 ret = calculation.GetM64GasMassFlow(gasIndexZeroBased);
            if (ret.Status != MEAS_STATUS_ENUM.MEAS_ABSENT)
            {
                ret.Alarm = false;
            }
            return ret;
        }
        /// <summary>
        /// Same as the mass-flow getter but for volume flow: alarm cleared, no conversion.
        /// </summary>
        public m64 GetGasVolumeFlowValue(Calculation calculation, FuelLib fuel, byte gasIndexZeroBased, Configuration5 cfg5)
        {
            m64 ret = calculation.GetM64GasVolumeFlow(gasIndexZeroBased);
            if (ret.Status != MEAS_STATUS_ENUM.MEAS_ABSENT)
            {
                ret.Alarm = false;
            }
            return ret;
        }


        /// <summary>
        /// Subclasses map a report item code to its tag string, optionally using a J1 measurement
        /// label.
        /// </summary>
        public abstract string GetTag(byte rpt, J1MeasLabel j1Meas = null);

        public abstract string GetLabel(byte reportListEnum, Data.Analyzer.Configuration5 cfg5, List<SensorLib> sensors, K1AnalyzerData k1AData = null, J1MeasLabel j1Meas = null);        
        public abstract string GetMU(byte rpt, Data.Analyzer.Configuration5 cfg5, byte? analysesMUForJ1 = null, K1AnalyzerData k1AData = null);
        /// <summary>
        /// Subclasses format one report item's value from a stored sample; alarmed tells the caller
        /// whether the value should be flagged.
        /// </summary>
        public abstract string GetValue(byte rpt, Data.Analyzer.MemorySlotSampleLib sample, Data.Analyzer.FuelLib fuel, Data.Analyzer.Configuration5 cfg5, J1MeasLabel j1Meas, out bool alarmed);
        /// <summary>
        /// Returns an empty string when cfg5 is null. Otherwise it starts from the gas type's text
        /// and appends, in order, a translated suffix with a one-based index for multiple sensors,
        /// the reference O2 percent, and the engine efficiency for g/bhp-hr. A mass-flow request
        /// for an O2 gas replaces the whole label at the end.
        /// </summary>
        public string GetGasLabel(byte gasIndexZeroBased, bool refO2, Configuration5 cfg5, List<SensorLib> sensors, bool massFlow = false)
        {
            string ret = "";
            if (cfg5 != null)
            {
                ret = cfg5.GetTypeGas(gasIndexZeroBased).MeasTypeToString(true, gasIndexZeroBased);
                UNIT_GAS_ENUM mu = cfg5.GetMUGas(gasIndexZeroBased);
                if (DataStructsFunctions.SensorGasMultiple(gasIndexZeroBased, sensors, cfg5))
                {
                    // The byte index plus 1 is an int, so index 0 shows as 1; the suffix is added
                    // only when the sensor list and cfg5 report more than one sensor of this gas.
                    ret = ret + " " + MITEVEX.Lang.Core.LanguageManager.Instance.GetTranslation("0168") + (gasIndexZeroBased + 1);
                }
                if (refO2)
                {
                    // Reference O2 uses one decimal and invariant culture, so a reference of 3
                    // renders as " (3.0%)" in every locale.
                    ret = ret + " (" + cfg5.GetRefO2(gasIndexZeroBased).ToString("0.0", System.Globalization.CultureInfo.InvariantCulture) + "%)";
                }
                if (mu == UNIT_GAS_ENUM.UNIT_g_bhp_hr)
                {
                    // Efficiency is stored as a fraction: 0.35 times 100 gives "35%", rounded to a
                    // whole number with invariant culture.
                    ret += $" ({LanguageManager.Instance[2947]} {(cfg5.EngineEfficiency * 100).ToString("0", System.Globalization.CultureInfo.InvariantCulture)}%)";
                }
                if(massFlow)
                {
                    if (cfg5.GetTypeGas(gasIndexZeroBased) == MEAS_TYPE_ENUM.TYPE_O2)
                    {
                        // Overwrites everything built above, including any index, reference O2 or
                        // efficiency suffix.
                        ret = LanguageManager.Instance[1102];
                    }
                }
            }
            return ret;
        }
        /// <summary>
        /// Subclasses build a memory slot from a data snapshot, its date, an optional sample
        /// number, the analyzer data and optional notes.
        /// </summary>
        public abstract MemorySlotLib ConvertSnapToMemory(DataOutput dt, DateTime sampleDate, ushort? sampleNumber, AnalyzerData aData, string notes = null);

        /// <summary>
        /// Returns at once when rd is null; memSlot must not be null. The order of the lookups
        /// fixes the order of the tables appended to rd.PlantMeasures. Draft and DraftTal are bound
        /// independently, so a slot holding both yields two draft tables.
        /// </summary>
        public void BindAuxiliaryMeasures(MemorySlotLib memSlot, ReportData rd, Data.Analyzer.Configuration5 cfg5, ANALYSIS_AVAIL_ENUM fraAnalysisAvail, byte altitudeMu, List<J1MeasLabel> j1Meas = null)
        {
            if (rd == null)
                return;

            Data.Analyzer.MemorySlotSampleLib sample;
            sample = memSlot.GetSampleByType(AnalysisType.Draft);
            if (sample != null)
                bindDraft(sample, rd, cfg5, j1Meas);

            sample = memSlot.GetSampleByType(AnalysisType.DraftTal);
            if (sample != null)
                bindDraft(sample, rd, cfg5, j1Meas);

            sample = memSlot.GetSampleByType(AnalysisType.Smoke);
            if (sample != null)
                bindSmoke(sample, rd, j1Meas);

            sample = memSlot.GetSampleByType(AnalysisType.Coamb);
            if (sample != null)
                bindAmbientCO(sample, rd, memSlot, fraAnalysisAvail, j1Meas);

            sample = memSlot.GetSampleByType(AnalysisType.Temperature);
            if (sample != null)
                bindTemperature(sample, rd, cfg5, j1Meas);

            sample = memSlot.GetSampleByType(AnalysisType.Pressure);
            if (sample != null)
                bindPressure(sample, rd, cfg5, j1Meas);

            sample = memSlot.GetSampleByType(AnalysisType.Iono);
            if (sample != null)
                bindIonization(sample, rd, j1Meas);

            sample = memSlot.GetSampleByType(AnalysisType.PitotVelocity);
            if (sample != null)
                bindVelocity(sample, rd, cfg5, altitudeMu, j1Meas);

            // Only the first tightness variant found is bound, tried as plain, then kPa, then
            // inH2O, so at most one tightness table is added.
            sample = memSlot.GetSampleByType(AnalysisType.TightnessFlow);
            if (sample == null)
                sample = memSlot.GetSampleByType(AnalysisType.TightnessFlowKPa);
            if (sample == null)
                sample = memSlot.GetSampleByType(AnalysisType.TightnessFlowInh2o);
            if (sample != null)
                bindTightness(sample, rd, cfg5,j1Meas);

            sample = memSlot.GetSampleByType(AnalysisType.ThermoPower);
            if (sample != null)
                bindBurnerPower(sample, rd, j1Meas);

            sample = memSlot.GetSampleByType(AnalysisType.Weighing);
            if (sample != null)
                bindVentilation(sample, rd, cfg5, j1Meas);

            sample = memSlot.GetSampleByType(AnalysisType.Premix);
            if (sample != null)
                bindPGas(sample, rd, cfg5, j1Meas);

            // The PitotVelocity sample is looked up a second time so the mass-flow table comes
            // last, after the velocity table bound earlier from the same sample.
            sample = memSlot.GetSampleByType(AnalysisType.PitotVelocity);
            if (sample != null)
                bindMassFlow(sample, rd, cfg5, j1Meas);
            
        }
        

        /// <summary>
        /// Called for both Draft and DraftTal samples.
        /// </summary>
        protected abstract void bindDraft(Data.Analyzer.MemorySlotSampleLib sample, ReportData rd, Data.Analyzer.Configuration5 cfg5, List<J1MeasLabel> j1Meas);
        

        protected abstract void bindTemperature(Data.Analyzer.MemorySlotSampleLib sample, ReportData rd, Data.Analyzer.Configuration5 cfg5, List<J1MeasLabel> j1Meas);

        protected abstract void bindPressure(Data.Analyzer.MemorySlotSampleLib sample, ReportData rd, Data.Analyzer.Configuration5 cfg5, List<J1MeasLabel> j1Meas);

        /// <summary>
        /// Also receives the altitude unit code passed to BindAuxiliaryMeasures.
        /// </summary>
        protected abstract void bindVelocity(Data.Analyzer.MemorySlotSampleLib sample, ReportData rd, Data.Analyzer.Configuration5 cfg5, byte altitudeMu, List<J1MeasLabel> j1Meas);

        protected abstract void bindTightness(Data.Analyzer.MemorySlotSampleLib sample, ReportData rd, Data.Analyzer.Configuration5 cfg5, List<J1MeasLabel> j1Meas);

        protected abstract void bindVentilation(Data.Analyzer.MemorySlotSampleLib sample, ReportData rd, Data.Analyzer.Configuration5 cfg5, List<J1MeasLabel> j1Meas);

        protected abstract void bindPGas(Data.Analyzer.MemorySlotSampleLib sample, ReportData rd, Data.Analyzer.Configuration5 cfg5, List<J1MeasLabel> j1Meas);

        /// <summary>
        /// Receives the PitotVelocity sample, the same one given to bindVelocity.
        /// </summary>
        protected abstract void bindMassFlow(Data.Analyzer.MemorySlotSampleLib sample, ReportData rd, Data.Analyzer.Configuration5 cfg5, List<J1MeasLabel> j1Meas);

        /// <summary>
        /// Row 0 holds the characters to replace and row 1 their ASCII substitutes, paired by
        /// column. Being expression-bodied, the property builds a new array on every access.
        /// </summary>
        public static string[,] REDUCED_CHARACTERS_MOBILE => new string[2, 5] {
            { "λ", "Δ", "η", "³", "₂" },
            { "l", "d", "e", "3", "2" }
        };
        public static string[,] REDUCED_CHARACTERS_WIN => new string[2, 2] {
            { "³", "₂" },
            { "3", "2" }
        };

        /// <summary>
        /// Replaces each special character column by column, so "CO₂ mg/m³" becomes "CO2 mg/m3" and
        /// "λ" becomes "l". A null input stays null through the null-conditional Replace.
        /// </summary>
        public static string ReduceFontMobile(string input)
        {
            for (int i = 0; i < REDUCED_CHARACTERS_MOBILE.GetLength(1); i++)
                input = input?.Replace(REDUCED_CHARACTERS_MOBILE[0, i], REDUCED_CHARACTERS_MOBILE[1, i]);
            return input;
        }
        /// <summary>
        /// Windows reduction only rewrites superscript three and subscript two; Greek letters such
        /// as λ are left as they are.
        /// </summary>
        public static string ReduceFontWindows(string input)
        {
            for (int i = 0; i < REDUCED_CHARACTERS_WIN.GetLength(1); i++)
                input = input?.Replace(REDUCED_CHARACTERS_WIN[0, i], REDUCED_CHARACTERS_WIN[1, i]);
            return input;
        }

        #region bind measures

        /// <summary>
        /// Does nothing unless the sample is a Sample and rd is not null. The table is built only
        /// when at least one of the three readings differs from 255. It holds a header row, three
        /// reading rows and an average row, each with no unit cell.
        /// </summary>
        protected virtual void bindSmoke(Data.Analyzer.MemorySlotSampleLib sampleLib, ReportData rd, List<J1MeasLabel> j1Meas)
        {
            Data.Analyzer.Sample s = sampleLib as Data.Analyzer.Sample;

            if (s != null && rd != null)
            {
                if (s.Analysis.Smoke.smoke1 != 255
                        || s.Analysis.Smoke.smoke2 != 255
                        || s.Analysis.Smoke.smoke3 != 255)
                {
                    var ii = 0;
                    var pm = new string[5, 4];
                    pm[ii, ReportData.TAG_COLUMN_INDEX] = "smoke";
                    pm[ii, ReportData.LABEL_COLUMN_INDEX] = LanguageManager.Instance.GetTranslation("1126");
                    ii++;
                    pm[ii, ReportData.TAG_COLUMN_INDEX] = "measure1";
                    pm[ii, ReportData.LABEL_COLUMN_INDEX] = LanguageManager.Instance.GetTranslation("1500") + " 1";
                    // Both 0 and 255 display as the default placeholder, so readings of 2, 0 and
                    // 255 render as "2", default, default.
                    pm[ii, ReportData.MU_COLUMN_INDEX + 1] = s.Analysis.Smoke.smoke1 != 0 && s.Analysis.Smoke.smoke1 != 255 ? s.Analysis.Smoke.smoke1.ToString() : LangConsts.DEFAULT_VALUE;
                    ii++;
                    pm[ii, ReportData.TAG_COLUMN_INDEX] = "measure2";
                    pm[ii, ReportData.LABEL_COLUMN_INDEX] = LanguageManager.Instance.GetTranslation("1500") + " 2";
                    pm[ii, ReportData.MU_COLUMN_INDEX + 1] = s.Analysis.Smoke.smoke2 != 0 && s.Analysis.Smoke.smoke2 != 255 ? s.Analysis.Smoke.smoke2.ToString() : LangConsts.DEFAULT_VALUE;
                    ii++;
                    pm[ii, ReportData.TAG_COLUMN_INDEX] = "measure3";
                    pm[ii, ReportData.LABEL_COLUMN_INDEX] = LanguageManager.Instance.GetTranslation("1500") + " 3";
                    pm[ii, ReportData.MU_COLUMN_INDEX + 1] = s.Analysis.Smoke.smoke3 != 0 && s.Analysis.Smoke.smoke3 != 255 ? s.Analysis.Smoke.smoke3.ToString() : LangConsts.DEFAULT_VALUE;
                    ii++;
                    pm[ii, ReportData.TAG_COLUMN_INDEX] = "measureAVG";
                    pm[ii, ReportData.LABEL_COLUMN_INDEX] = LanguageManager.Instance.GetTranslation("1302");
                    // The average follows the same rule and is never computed here; it is read
                    // from the sample, so it can show a value even when some readings show the
                    // placeholder.
                    pm[ii, ReportData.MU_COLUMN_INDEX + 1] = s.Analysis.Smoke.smokeAVG != 0 && s.Analysis.Smoke.smokeAVG != 255 ? s.Analysis.Smoke.smokeAVG.ToString() : LangConsts.DEFAULT_VALUE;
                    rd.PlantMeasures.Add(pm);
                }
            }
        }

        /// <summary>
        /// Requires the sample to be a Sample and the slot to be a Record, and rd to be present.
        /// The table has three rows, but the third is filled only for AdE records. When the maximum
        /// CO reading is absent, nothing is appended.
        /// </summary>
        protected virtual void bindAmbientCO(Data.Analyzer.MemorySlotSampleLib sampleLib, ReportData rd, Data.Analyzer.MemorySlotLib recLib, ANALYSIS_AVAIL_ENUM fraAnalysisAvail, List<J1MeasLabel> j1Meas)
        {
            Data.Analyzer.Sample s = sampleLib as Data.Analyzer.Sample;

            if (s != null)
            {
                Data.Analyzer.Record r = recLib as Data.Analyzer.Record;

                if (r != null)
                {
                    if (rd != null && r != null)
                    {
                        Data.Analyzer.m64 coValue = new Data.Analyzer.m64(s.Analysis.AmbientGas.COmax);

                        var ii = 0;
                        var pi = new string[3, 4];
                        if (coValue.Status != MEAS_STATUS_ENUM.MEAS_ABSENT)
                        {
                            pi[ii, ReportData.TAG_COLUMN_INDEX] = "ambientCO";
                            pi[ii, ReportData.LABEL_COLUMN_INDEX] = LanguageManager.Instance.GetTranslation("1300");
                            ii++;

                            pi[ii, ReportData.TAG_COLUMN_INDEX] = TAG_CO_MAX;
                            pi[ii, ReportData.LABEL_COLUMN_INDEX] = LanguageManager.Instance.GetTranslation("1127");
                            // The unit is always the first standard concentration label, whatever
                            // unit the reading was taken in.
                            pi[ii, ReportData.MU_COLUMN_INDEX] = DataStructs.MU_STANDARD_CONCENTRATION[0];
                            pi[ii, ReportData.MU_COLUMN_INDEX + 1] = coValue.ToString();
                            ii++;

                            if (r.IsAdE)
                            {                               
                                pi[ii, ReportData.TAG_COLUMN_INDEX] = "result";
                                pi[ii, ReportData.LABEL_COLUMN_INDEX] = LanguageManager.Instance.GetTranslation("1316");
                                float? nco = null;
                                // The displayed text is parsed back to a float; if parsing fails,
                                // null is passed, which lets the result lookup handle a missing
                                // number.
                                if (float.TryParse(coValue?.ToString(), out var coo))
                                    nco = coo;
                                // The result text id comes from the sample, based on the number
                                // and on whether the reading status is OK; the id is then
                                // translated.
                                pi[ii, ReportData.MU_COLUMN_INDEX + 1] = LanguageManager.Instance.GetTranslation(s.GetAdEResultID(nco, coValue?.Status == MEAS_STATUS_ENUM.MEAS_OK));
                                ii++;
                            }

                            rd.PlantMeasures.Add(pi);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds a two-row table, a header and the ionization current with the first ionization
        /// unit label; an absent current leaves rd unchanged.
        /// </summary>
        protected virtual void bindIonization(Data.Analyzer.MemorySlotSampleLib sampleLib, ReportData rd, List<J1MeasLabel> j1Meas)
        {
            Data.Analyzer.Sample s = sampleLib as Data.Analyzer.Sample;

            if (s != null && rd != null)
            {
                Data.Analyzer.m64 ionValue = new Data.Analyzer.m64(s.Analysis.Ionization.I);

                var ii = 0;
                var pm = new string[2, 4];
                if (ionValue.Status != MEAS_STATUS_ENUM.MEAS_ABSENT)
                {
                    pm[ii, ReportData.TAG_COLUMN_INDEX] = "ionization";
                    pm[ii, ReportData.LABEL_COLUMN_INDEX] = LanguageManager.Instance.GetTranslation("1215");
                    ii++;
                    pm[ii, ReportData.TAG_COLUMN_INDEX] = "ionizationCurrent";
                    pm[ii, ReportData.LABEL_COLUMN_INDEX] = LanguageManager.Instance.GetTranslation("1305");
                    pm[ii, ReportData.MU_COLUMN_INDEX] = DataStructs.MU_I_ION[0];
                    pm[ii, ReportData.MU_COLUMN_INDEX + 1] = ionValue.ToString();

                    rd.PlantMeasures.Add(pm);
                }
            }
        }

        /// <summary>
        /// Any stored power above -1 is bound; -1 and below mean no table. The result is a single
        /// row with label, translated unit and value.
        /// </summary>
        protected virtual void bindBurnerPower(Data.Analyzer.MemorySlotSampleLib sampleLib, ReportData rd, List<J1MeasLabel> j1Meas)
        {
            Data.Analyzer.Sample s = sampleLib as Data.Analyzer.Sample;

            if (s != null && rd != null)
            {
                if (s.Analysis.ThermalPower.pwr > -1)
                {
                    // The stored integer is in hundredths: 12345 times 0.01 gives 123.45. Decimal
                    // keeps the two places exact before formatting with two decimals in the
                    // current language's culture.
                    decimal pwr = (decimal)s.Analysis.ThermalPower.pwr * (decimal)Math.Pow(10, -2);
                    var pm = new string[1, 4];
                    pm[0, ReportData.TAG_COLUMN_INDEX] = "burnerPower";
                    pm[0, ReportData.LABEL_COLUMN_INDEX] = LanguageManager.Instance.GetTranslation("1200");
                    pm[0, ReportData.MU_COLUMN_INDEX] = LanguageManager.Instance.GetTranslation("0248");
                    pm[0, ReportData.MU_COLUMN_INDEX + 1] = pwr.Stored(2, LanguageManager.Instance.Culture.Name);

                    rd.PlantMeasures.Add(pm);
                }
            }
        }
        #endregion
    }
}
