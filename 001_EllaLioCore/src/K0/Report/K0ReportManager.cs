/*
 * Averages a selection of memory-slot samples into one K0 analysis and supplies K0-specific report
 * settings. GetAVGAnalysis copies the last sample's analysis as a template and blanks several
 * blocks to absent. It then passes each sample to calculateAverage with a 1-based count.
 * calculateAverage keeps running sums, types and statuses in static fields and rewrites the
 * template with the mean so far after each sample. The call with num == 1 reseeds that state, so
 * calls must run in order from 1, and one average must finish before another starts because all
 * callers share these fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EllaLio.Core.Data.Analyzer;
using static EllaLio.Core.Data.Analyzer.DataStructs;
using EllaLio.Core.K0.Data.Analyzer;
using MITEVEX.Lang;
using MITEVEX.Utility.Core;
using static EllaLio.Core.Data.Analyzer.Configuration5;
using static EllaLio.Core.Data.Analyzer.e_AnalyzerType;
using static EllaLio.Core.Data.Analyzer.m64;
using static EllaLio.Core.Data.Analyzer.MEAS_STATUS_ENUM;
using static EllaLio.Core.Data.Analyzer.Sensor;
using static EllaLio.Core.K0.Data.Analyzer.K0AnalyzerData;
using static EllaLio.Core.K0.Data.Analyzer.REPORT_LIST_ENUM;

namespace EllaLio.Core.K0.Report;

public partial class K0ReportManager : EllaLio.Core.Report.ReportManager
{
    /// <summary>
    /// Running sums, one per averaged quantity; the num == 1 call overwrites them, and each later
    /// call adds to them.
    /// </summary>
    private static decimal accGas1;
    private static decimal accGas2;
    private static decimal accGas3;
    private static decimal accGas4;
    private static decimal accTair;
    private static decimal accTflue;
    private static decimal accPdraft;
    private static decimal accPgas;
    private static decimal accGasCOAuto;
    private static decimal accGasCOExt;

    /// <summary>
    /// Each quantity's type as read from the first sample; later samples are compared against
    /// these, and they are not updated afterwards.
    /// </summary>
    private static MEAS_TYPE_ENUM typeGas1;
    private static MEAS_TYPE_ENUM typeGas2;
    private static MEAS_TYPE_ENUM typeGas3;
    private static MEAS_TYPE_ENUM typeGas4;
    private static MEAS_TYPE_ENUM typeTair;
    private static MEAS_TYPE_ENUM typeTflue;
    private static MEAS_TYPE_ENUM typePdraft;
    private static MEAS_TYPE_ENUM typePgas;
    private static MEAS_TYPE_ENUM typeGasCOAuto;
    private static MEAS_TYPE_ENUM typeGasCOExt;

    /// <summary>
    /// Each quantity's status, seeded from the first sample and switched to MEAS_ERR_CALC once any
    /// later sample differs in status or type; it stays there for the rest of that average.
    /// </summary>
    private static MEAS_STATUS_ENUM stsGas1;
    private static MEAS_STATUS_ENUM stsGas2;
    private static MEAS_STATUS_ENUM stsGas3;
    private static MEAS_STATUS_ENUM stsGas4;
    private static MEAS_STATUS_ENUM stsTair;
    private static MEAS_STATUS_ENUM stsTflue;
    private static MEAS_STATUS_ENUM stsPdraft;
    private static MEAS_STATUS_ENUM stsPgas;
    private static MEAS_STATUS_ENUM stsGasCOAuto;
    private static MEAS_STATUS_ENUM stsGasCOExt;


    /// <summary>
    /// Passes the dealer and the K0 analyzer type to the base, then replaces the strings manager
    /// with the K0 one for the same dealer.
    /// </summary>
    internal K0ReportManager(DEALER_ENUM? dealer) : base(dealer, e_AnalyzerType.K0)
    {
        reportStringsManager = new K0ReportStringsManager(dealer);
    }
    
    /// <summary>
    /// Returns the average out of a selection of MSS samples
    /// </summary>
    /// <param name="selection"></param>
    /// <returns></returns>
    public static Analysis GetAVGAnalysis(List<MemorySlotSampleLib> selection)
    {
        // A null or empty selection skips the block below and returns this new, default
        // K0Analysis.
        K0Analysis analysis = new K0Analysis();
        
        if (selection != null && selection.Count > 0)
        {
            // Fields that are not averaged or blanked below keep the last sample's values. An item
            // that is not a Sample, or an analysis that is not a K0Analysis, makes this line
            // throw.
            K0Analysis lastAnalysis = (K0Analysis)((object)selection[selection.Count - 1] as Sample).Analysis.Copy();
            // One raw value marked MEAS_ABSENT, reused to blank the blocks below, since none of
            // them is averaged.
            m64 rawM64 = new m64(m64.SetM64RAWStatus(new M64RAW(), MEAS_STATUS_ENUM.MEAS_ABSENT));
            analysis = lastAnalysis;
            analysis.Number = UInt16.MaxValue; // set the default number to max so its clear that there isnt an actual MSS
            analysis.AmbientGas = new AMBIENT_GAS { COmax = rawM64.ToM64RAW() };
            analysis.Temperature = new TEMPERATURE { Tflow = rawM64.ToM64RAW() };
            analysis.Pressure = new PRESSURE { P = rawM64.ToM64RAW() };
            // Only the velocity is blanked; the gas setting is carried over from the copied
            // analysis.
            analysis.Pitot = new PITOT { v = rawM64.ToM64RAW(), gas = analysis.Pitot.gas };
            analysis.Ionization = new IONIZATION { I = rawM64.ToM64RAW() };

            // 1-based sample count; passing 1 tells calculateAverage to reseed its shared state
            // instead of adding to it.
            int num = 1;
            foreach (Sample sample in selection)
            {
                // After each call the analysis holds the mean of the samples seen so far. For
                // Tflue readings 100, 110, 120 the sums are 100, 210, 330 and the stored means are
                // 100, 105, 110.
                calculateAverage(analysis, sample, num);

                num++;
            }
        }

        return analysis;
    }

    /// <summary>
    /// Positions from GAS2_INDEX up to but not including SENSORS_COUNT map to 17 + (pos - 1), so a
    /// position of 3, if in that range, gives 19. Any other position returns 0xFF unchanged.
    /// </summary>
    private byte sensorPositionToReportListEnum(byte pos)
    {
        byte result = 0xFF;

        if (pos >= GAS2_INDEX && pos < SENSORS_COUNT)
        {
            result = (byte)(17 + (pos - 1));
        }

        return result;
    }

    /// <summary>
    /// Fixed order of report entries; only the third entry depends on the sensors, through the
    /// position COAmbientSensorIndexForAde returns. A position outside the mapped range is cast to
    /// the enum as 0xFF.
    /// </summary>
    private REPORT_LIST_ENUM[] ReportListAdE(List<SensorLib> sensors) =>
        new List<REPORT_LIST_ENUM>
        {
            REPORT_LIST_GasCO2, 
            REPORT_LIST_GasO2, 
            (REPORT_LIST_ENUM)sensorPositionToReportListEnum(COAmbientSensorIndexForAde(sensors)), 
            REPORT_LIST_Tflue, 
            REPORT_LIST_Tair, 
            REPORT_LIST_ExcAir,
            REPORT_LIST_Et
        }.ToArray();
    
    /// <summary>
    /// Adds one sample to the shared sums and writes the running means back into analysis. The call
    /// with num == 1 overwrites all sums, types and statuses with that sample's values, so it must
    /// come first.
    /// </summary>
    private static void calculateAverage(K0Analysis analysis, Sample sample, int num)
    {
        if (num == 1)
        {
            accGas1 = new m64((sample.Analysis!.GetGasValue(GAS1_INDEX))).ToDecimal();
            accGas2 = new m64((sample.Analysis!.GetGasValue(GAS2_INDEX))).ToDecimal();
            accGas3 = new m64((sample.Analysis!.GetGasValue(GAS3_INDEX))).ToDecimal();
            accGas4 = new m64((sample.Analysis!.GetGasValue(GAS4_INDEX))).ToDecimal();
            accTair = new m64((sample.Analysis!.Tair)).ToDecimal();
            accTflue = new m64((sample.Analysis!.Tflue)).ToDecimal();
            accPdraft = new m64((sample.Analysis!.Pdraft)).ToDecimal();
            accPgas = new m64((sample.Analysis!.Pgas)).ToDecimal();
            accGasCOAuto = new m64((sample.Analysis!.GasCOAuto)).ToDecimal();
            // GasCOExt exists only on K0Analysis, so the sample's analysis is cast; any other
            // analysis type throws here.
            accGasCOExt = new m64((((K0Analysis)sample.Analysis!).GasCOExt)).ToDecimal();
            
            
            typeGas1 = new m64((sample.Analysis!.GetGasValue(GAS1_INDEX))).Type;
            typeGas2 = new m64((sample.Analysis!.GetGasValue(GAS2_INDEX))).Type;
            typeGas3 = new m64((sample.Analysis!.GetGasValue(GAS3_INDEX))).Type;
            typeGas4 = new m64((sample.Analysis!.GetGasValue(GAS4_INDEX))).Type;
            typeTair = new m64((sample.Analysis!.Tair)).Type;
            typeTflue = new m64((sample.Analysis!.Tflue)).Type;
            typePdraft = new m64((sample.Analysis!.Pdraft)).Type;
            typePgas = new m64((sample.Analysis!.Pgas)).Type;
            typeGasCOAuto = new m64((sample.Analysis!.GasCOAuto)).Type;
            typeGasCOExt = new m64((((K0Analysis)sample.Analysis!).GasCOExt)).Type;
            
            
            stsGas1 = new m64((sample.Analysis!.GetGasValue(GAS1_INDEX))).Status;
            stsGas2 = new m64((sample.Analysis!.GetGasValue(GAS2_INDEX))).Status;
            stsGas3 = new m64((sample.Analysis!.GetGasValue(GAS3_INDEX))).Status;
            stsGas4 = new m64((sample.Analysis!.GetGasValue(GAS4_INDEX))).Status;
            stsTair = new m64((sample.Analysis!.Tair)).Status;
            stsTflue = new m64((sample.Analysis!.Tflue)).Status;
            stsPdraft = new m64((sample.Analysis!.Pdraft)).Status;
            stsPgas = new m64((sample.Analysis!.Pgas)).Status;
            stsGasCOAuto = new m64((sample.Analysis!.GasCOAuto)).Status;
            stsGasCOExt = new m64((((K0Analysis)sample.Analysis!).GasCOExt)).Status;
            
        }
        else
        {
            // Later samples add to the sums; nothing divides until the end of this method, so the
            // sums stay exact decimals.
            accGas1 += new m64((sample.Analysis!.GetGasValue(GAS1_INDEX))).ToDecimal();
            accGas2 += new m64((sample.Analysis!.GetGasValue(GAS2_INDEX))).ToDecimal();
            accGas3 += new m64((sample.Analysis!.GetGasValue(GAS3_INDEX))).ToDecimal();
            accGas4 += new m64((sample.Analysis!.GetGasValue(GAS4_INDEX))).ToDecimal();
            accTair += new m64((sample.Analysis!.Tair)).ToDecimal();
            accTflue += new m64((sample.Analysis!.Tflue)).ToDecimal();
            accPdraft += new m64((sample.Analysis!.Pdraft)).ToDecimal();
            accPgas += new m64((sample.Analysis!.Pgas)).ToDecimal();
            accGasCOAuto += new m64((sample.Analysis!.GasCOAuto)).ToDecimal();
            accGasCOExt += new m64((((K0Analysis)sample.Analysis!).GasCOExt)).ToDecimal();
            
            
            // A status or type that differs from the first sample's marks the quantity
            // MEAS_ERR_CALC. Because types are never updated, every sample is compared with the
            // first one's type. A status already at MEAS_ERR_CALC stays there whether or not the
            // next sample matches it.
            if(new m64((sample.Analysis!.GetGasValue(GAS1_INDEX))).Status != stsGas1 || 
               new m64((sample.Analysis!.GetGasValue(GAS1_INDEX))).Type != typeGas1)
            {
                stsGas1 = MEAS_STATUS_ENUM.MEAS_ERR_CALC;
            }
            if(new m64((sample.Analysis!.GetGasValue(GAS2_INDEX))).Status != stsGas2 || 
               new m64((sample.Analysis!.GetGasValue(GAS2_INDEX))).Type != typeGas2)
            {
                stsGas2 = MEAS_STATUS_ENUM.MEAS_ERR_CALC;
            }
            if(new m64((sample.Analysis!.GetGasValue(GAS3_INDEX))).Status != stsGas3 || 
               new m64((sample.Analysis!.GetGasValue(GAS3_INDEX))).Type != typeGas3)
            {
                stsGas3 = MEAS_STATUS_ENUM.MEAS_ERR_CALC;
            }
            if(new m64((sample.Analysis!.GetGasValue(GAS4_INDEX))).Status != stsGas4 || 
               new m64((sample.Analysis!.GetGasValue(GAS4_INDEX))).Type != typeGas4)
            {
                stsGas4 = MEAS_STATUS_ENUM.MEAS_ERR_CALC;
            }
            if(new m64((sample.Analysis!.Tair)).Status != stsTair || 
               new m64((sample.Analysis!.Tair)).Type != typeTair)
            {
                stsTair = MEAS_STATUS_ENUM.MEAS_ERR_CALC;
            }
            if(new m64((sample.Analysis!.Tflue)).Status != stsTflue || 
               new m64((sample.Analysis!.Tflue)).Type != typeTflue)
            {
                stsTflue = MEAS_STATUS_ENUM.MEAS_ERR_CALC;
            }
            if(new m64((sample.Analysis!.Pdraft)).Status != stsPdraft || 
               new m64((sample.Analysis!.Pdraft)).Type != typePdraft)
            {
                stsPdraft = MEAS_STATUS_ENUM.MEAS_ERR_CALC;
            }
            if(new m64((sample.Analysis!.Pgas)).Status != stsPgas || 
               new m64((sample.Analysis!.Pgas)).Type != typePgas)
            {
                stsPgas = MEAS_STATUS_ENUM.MEAS_ERR_CALC;
            }
            if(new m64((sample.Analysis!.GasCOAuto)).Status != stsGasCOAuto || 
               new m64((sample.Analysis!.GasCOAuto)).Type != typeGasCOAuto)
            {
                stsGasCOAuto = MEAS_STATUS_ENUM.MEAS_ERR_CALC;
            }
            if(new m64((((K0Analysis)sample.Analysis!).GasCOExt)).Status != stsGasCOExt || 
               new m64((((K0Analysis)sample.Analysis!).GasCOExt)).Type != typeGasCOExt)
            {
                stsGasCOExt = MEAS_STATUS_ENUM.MEAS_ERR_CALC;
            }
        }
        
        // The mean is the sum divided by the count so far. The second argument is the analysis's
        // current value for this field, which is the copied last sample's value on the first call
        // and the previous mean afterwards. The status is then replaced with the tracked one.
        m64 value = new m64(accGas1 / num, new m64(analysis.GetGasValue(GAS1_INDEX)));
        value.Status = stsGas1;
        m64 value2 = new m64(accGas2 / num, new m64(analysis.GetGasValue(GAS2_INDEX)));
        value2.Status = stsGas2;
        m64 value3 = new m64(accGas3 / num, new m64(analysis.GetGasValue(GAS3_INDEX)));
        value3.Status = stsGas3;
        m64 value4 = new m64(accGas4 / num, new m64(analysis.GetGasValue(GAS4_INDEX)));
        value4.Status = stsGas4;
        m64 value5 = new m64(accTair / num, new m64(analysis.Tair));
        value5.Status = stsTair;
        m64 value6 = new m64(accTflue / num, new m64(analysis.Tflue));
        value6.Status = stsTflue;
        m64 value7 = new m64(accPdraft / num, new m64(analysis.Pdraft));
        value7.Status = stsPdraft;
        m64 value8 = new m64(accPgas / num, new m64(analysis.Pgas));
        value8.Status = stsPgas;
        m64 value9 = new m64(accGasCOAuto / num, new m64(analysis.GasCOAuto));
        value9.Status = stsGasCOAuto;
        m64 value10 = new m64(accGasCOExt / num, new m64(analysis.GasCOExt));
        value10.Status = stsGasCOExt;
        
        // Writing the means back means the next call builds on these values, and the final call
        // leaves the mean of the whole selection.
        analysis.SetGasValue(GAS1_INDEX, value.ToM64RAW());
        analysis.SetGasValue(GAS2_INDEX, value2.ToM64RAW());
        analysis.SetGasValue(GAS3_INDEX, value3.ToM64RAW());
        analysis.SetGasValue(GAS4_INDEX, value4.ToM64RAW());
        analysis.Tair = value5.ToM64RAW();
        analysis.Tflue = value6.ToM64RAW();
        analysis.Pdraft = value7.ToM64RAW();
        analysis.Pgas = value8.ToM64RAW();
        analysis.GasCOAuto = value9.ToM64RAW();
        analysis.GasCOExt = value10.ToM64RAW();
    }
}
