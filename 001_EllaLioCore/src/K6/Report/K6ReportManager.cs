/*
 * Builds K6 report data, chiefly one analysis that averages a selection of memory-slot samples.
 * GetAVGAnalysis copies the last sample's analysis, marks the blocks it does not average as
 * absent, then passes every sample in order to calculateAverage with a 1-based counter.
 * calculateAverage keeps running sums, first-seen measurement types and running statuses in static
 * fields, resets them when the counter is 1, and after each call writes the mean so far back into
 * the result. The instance members give the base report manager K6 strings and map sensor
 * positions to report list entries.
 */
namespace EllaLio.Core.K6.Report
{
    using EllaLio.Core.Data.Analyzer;
    using EllaLio.Core.K6.Data.Analyzer;
    using EllaLio.Core.Report;
    using System;
    using System.Collections.Generic;
    using static EllaLio.Core.Data.Analyzer.Sensor;

    public partial class K6ReportManager : ReportManager
    {
        /// <summary>
        /// Running sums, one per gas sensor index plus one per scalar reading. They are reset only
        /// when calculateAverage gets num 1, and being static they are shared by every call and
        /// every instance.
        /// </summary>
        private static decimal[] accGas;
        private static decimal accTair;
        private static decimal accTflue;
        private static decimal accPdraft;
        private static decimal accPgas;
        private static decimal accGasCOAuto;
        private static decimal accGasCOExt;

        /// <summary>
        /// Measurement types taken from the first sample only; they are never updated afterwards
        /// and act as the reference every later sample must match.
        /// </summary>
        private static MEAS_TYPE_ENUM[] typeGas;
        private static MEAS_TYPE_ENUM typeTair;
        private static MEAS_TYPE_ENUM typeTflue;
        private static MEAS_TYPE_ENUM typePdraft;
        private static MEAS_TYPE_ENUM typePgas;
        private static MEAS_TYPE_ENUM typeGasCOAuto;
        private static MEAS_TYPE_ENUM typeGasCOExt;

        /// <summary>
        /// Running statuses: they start as the first sample's status and turn into MEAS_ERR_CALC as
        /// soon as a later sample differs in status or type, after which they stay MEAS_ERR_CALC
        /// whatever later samples hold.
        /// </summary>
        private static MEAS_STATUS_ENUM[] stsGas;
        private static MEAS_STATUS_ENUM stsTair;
        private static MEAS_STATUS_ENUM stsTflue;
        private static MEAS_STATUS_ENUM stsPdraft;
        private static MEAS_STATUS_ENUM stsPgas;
        private static MEAS_STATUS_ENUM stsGasCOAuto;
        private static MEAS_STATUS_ENUM stsGasCOExt;

        /// <summary>
        /// Hands the dealer and the K6 analyzer type to the base manager, then sets
        /// reportStringsManager to the K6 strings manager for the same dealer.
        /// </summary>
        internal K6ReportManager(DEALER_ENUM? dealer) : base(dealer, e_AnalyzerType.K6)
        {
            reportStringsManager = new K6ReportStringsManager(dealer);
        }
        public static Analysis GetAVGAnalysis(List<MemorySlotSampleLib> selection)
        {
            K6Analysis r = new K6Analysis();

            // A null or empty selection skips all averaging and returns a freshly constructed
            // K6Analysis.
            if (selection != null && selection.Count > 0)
            {
                // The last sample supplies every field that is not averaged, so those fields in
                // the result reflect the most recent sample.
                K6Analysis lastAnalysis = (K6Analysis)(selection[selection.Count - 1] as Sample).Analysis.Copy();

                // Azzero valori
                m64 m64 = new m64(m64.SetM64RAWStatus(new DataStructs.M64RAW(), MEAS_STATUS_ENUM.MEAS_ABSENT));
                // These blocks are not averaged, so they get an m64 with status MEAS_ABSENT rather
                // than showing the last sample's single readings as if they were means.
                lastAnalysis.AmbientGas = new DataStructs.AMBIENT_GAS() { COmax = m64.ToM64RAW() };
                lastAnalysis.Temperature = new DataStructs.TEMPERATURE() { Tflow = m64.ToM64RAW() };
                lastAnalysis.Pressure = new DataStructs.PRESSURE() { P = m64.ToM64RAW() };
                // Pitot keeps the copied gas and only its velocity is marked absent.
                lastAnalysis.Pitot = new DataStructs.PITOT() { v = m64.ToM64RAW(), gas = lastAnalysis.Pitot.gas };
                lastAnalysis.Ionization = new DataStructs.IONIZATION() { I = m64.ToM64RAW() };
                // Fine azzeramenti

                r = lastAnalysis;
                // The result carries ushort.MaxValue as its number instead of the last sample's
                // number.
                r.Number = ushort.MaxValue;

                // num starts at 1 so the first call resets the static accumulators; each pass
                // overwrites r's averaged fields, so after the last sample r holds the mean of all
                // N. For Tair readings 20, 22, 24 the written values are 20, 21 (42/2), then 22
                // (66/3).
                int num = 1;
                foreach (Sample s in selection)
                {
                    calculateAverage(r, s, num);
                    num++;
                }
            }
            return r;
        }
        private byte sensorPositionToReportListEnum(byte pos)
        {
            byte ret = byte.MaxValue;
            // Only positions from GAS1_INDEX up to, but not including, SENSORS_COUNT map to an
            // entry; for example a valid pos of 3 yields 20. Any other position yields
            // byte.MaxValue.
            if (pos >= Configuration5.GAS1_INDEX && pos < K6AnalyzerData.SENSORS_COUNT)
            {
                ret = (byte)(17 + pos);
            }
            return ret;
        }
        private REPORT_LIST_ENUM[] ReportListAdE(List<SensorLib> sensors)
        {
            // Seven fixed entries; only the third depends on the sensor list, and if the CO
            // ambient index is out of range it becomes byte.MaxValue cast to REPORT_LIST_ENUM.
            List<REPORT_LIST_ENUM> ret = new List<REPORT_LIST_ENUM>() {
                REPORT_LIST_ENUM.REPORT_LIST_GasCO2,
                REPORT_LIST_ENUM.REPORT_LIST_GasO2,
                (REPORT_LIST_ENUM)sensorPositionToReportListEnum(COAmbientSensorIndexForAde(sensors)),
                REPORT_LIST_ENUM.REPORT_LIST_Tflue,
                REPORT_LIST_ENUM.REPORT_LIST_Tair,
                REPORT_LIST_ENUM.REPORT_LIST_ExcAir,
                REPORT_LIST_ENUM.REPORT_LIST_Et
            };
            return ret.ToArray();
        }
        /// <summary>
        /// Calls must come in the order num = 1, 2, 3 and so on with the same analysis; with num
        /// above 1 and no earlier num 1 call, accGas is still null or holds sums from a previous
        /// selection.
        /// </summary>
        private static void calculateAverage(K6Analysis analysis, Sample sample, int num)
        {
            if (num == 1)
            {
                accGas = new decimal[K6AnalyzerData.SENSORS_COUNT];
                for (int i = 0; i < K6AnalyzerData.SENSORS_COUNT; i++)
                {
                    accGas[i] = new m64(sample.Analysis.GetGasValue(i)).ToDecimal();
                }
                accTair = new m64(sample.Analysis.Tair).ToDecimal();
                accTflue = new m64(sample.Analysis.Tflue).ToDecimal();
                accPdraft = new m64(sample.Analysis.Pdraft).ToDecimal();
                accPgas = new m64(sample.Analysis.Pgas).ToDecimal();
                accGasCOAuto = new m64(sample.Analysis.GasCOAuto).ToDecimal();
                // GasCOExt exists only on K6Analysis, so the sample's analysis is cast here and in
                // every later GasCOExt read.
                accGasCOExt = new m64(((K6Analysis)sample.Analysis).GasCOExt).ToDecimal();

                typeGas = new MEAS_TYPE_ENUM[K6AnalyzerData.SENSORS_COUNT];
                for (int i = 0; i < K6AnalyzerData.SENSORS_COUNT; i++)
                {
                    typeGas[i] = new m64(sample.Analysis.GetGasValue(i)).Type;
                }
                typeTair = new m64(sample.Analysis.Tair).Type;
                typeTflue = new m64(sample.Analysis.Tflue).Type;
                typePdraft = new m64(sample.Analysis.Pdraft).Type;
                typePgas = new m64(sample.Analysis.Pgas).Type;
                typeGasCOAuto = new m64(sample.Analysis.GasCOAuto).Type;
                typeGasCOExt = new m64(((K6Analysis)sample.Analysis).GasCOExt).Type;

                stsGas = new MEAS_STATUS_ENUM[K6AnalyzerData.SENSORS_COUNT];
                for (int i = 0; i < K6AnalyzerData.SENSORS_COUNT; i++)
                {
                    stsGas[i] = new m64(sample.Analysis.GetGasValue(i)).Status;
                }
                stsTair = new m64(sample.Analysis.Tair).Status;
                stsTflue = new m64(sample.Analysis.Tflue).Status;
                stsPdraft = new m64(sample.Analysis.Pdraft).Status;
                stsPgas = new m64(sample.Analysis.Pgas).Status;
                stsGasCOAuto = new m64(sample.Analysis.GasCOAuto).Status;
                stsGasCOExt = new m64(((K6Analysis)sample.Analysis).GasCOExt).Status;
            }
            else
            {
                for (int i = 0; i < K6AnalyzerData.SENSORS_COUNT; i++)
                {
                    accGas[i] += new m64(sample.Analysis.GetGasValue(i)).ToDecimal();
                }
                accTair += new m64(sample.Analysis.Tair).ToDecimal();
                accTflue += new m64(sample.Analysis.Tflue).ToDecimal();
                accPdraft += new m64(sample.Analysis.Pdraft).ToDecimal();
                accPgas += new m64(sample.Analysis.Pgas).ToDecimal();
                accGasCOAuto += new m64(sample.Analysis.GasCOAuto).ToDecimal();
                accGasCOExt += new m64(((K6Analysis)sample.Analysis).GasCOExt).ToDecimal();

                for (int i = 0; i < K6AnalyzerData.SENSORS_COUNT; i++)
                {
                    // A reading whose status or type differs from the reference marks the average
                    // as a calculation error, while its value is still added to the sum.
                    if (new m64(sample.Analysis.GetGasValue(i)).Status != stsGas[i] ||
                        new m64(sample.Analysis.GetGasValue(i)).Type != typeGas[i])
                    {
                        stsGas[i] = MEAS_STATUS_ENUM.MEAS_ERR_CALC;
                    }
                }
                if (new m64(sample.Analysis.Tair).Status != stsTair ||
                    new m64(sample.Analysis.Tair).Type != typeTair)
                {
                    stsTair = MEAS_STATUS_ENUM.MEAS_ERR_CALC;
                }
                if (new m64(sample.Analysis.Tflue).Status != stsTflue ||
                    new m64(sample.Analysis.Tflue).Type != typeTflue)
                {
                    stsTflue = MEAS_STATUS_ENUM.MEAS_ERR_CALC;
                }
                if (new m64(sample.Analysis.Pdraft).Status != stsPdraft ||
                    new m64(sample.Analysis.Pdraft).Type != typePdraft)
                {
                    stsPdraft = MEAS_STATUS_ENUM.MEAS_ERR_CALC;
                }
                if (new m64(sample.Analysis.Pgas).Status != stsPgas ||
                    new m64(sample.Analysis.Pgas).Type != typePgas)
                {
                    stsPgas = MEAS_STATUS_ENUM.MEAS_ERR_CALC;
                }
                if (new m64(sample.Analysis.GasCOAuto).Status != stsGasCOAuto ||
                    new m64(sample.Analysis.GasCOAuto).Type != typeGasCOAuto)
                {
                    stsGasCOAuto = MEAS_STATUS_ENUM.MEAS_ERR_CALC;
                }
                if (new m64(((K6Analysis)sample.Analysis).GasCOExt).Status != stsGasCOExt ||
                    new m64(((K6Analysis)sample.Analysis).GasCOExt).Type != typeGasCOExt)
                {
                    stsGasCOExt = MEAS_STATUS_ENUM.MEAS_ERR_CALC;
                }
            }

            m64[] resultGas = new m64[K6AnalyzerData.SENSORS_COUNT];
            for (int i = 0; i < K6AnalyzerData.SENSORS_COUNT; i++)
            {
                // The mean is the sum divided by the count of samples so far; the analysis's
                // current m64 for the same field is passed in as the second argument.
                resultGas[i] = new m64(accGas[i] / num, new m64(analysis.GetGasValue(i)));
                // The status is set from the running status, so a mismatch anywhere in the
                // selection shows as MEAS_ERR_CALC on the result.
                resultGas[i].Status = stsGas[i];
            }
            m64 resultTair = new m64(accTair / num, new m64(analysis.Tair));
            resultTair.Status = stsTair;
            m64 resultTflue = new m64(accTflue / num, new m64(analysis.Tflue));
            resultTflue.Status = stsTflue;
            m64 resultPdraft = new m64(accPdraft / num, new m64(analysis.Pdraft));
            resultPdraft.Status = stsPdraft;
            m64 resultPgas = new m64(accPgas / num, new m64(analysis.Pgas));
            resultPgas.Status = stsPgas;
            m64 resultGasCOAuto = new m64(accGasCOAuto / num, new m64(analysis.GasCOAuto));
            resultGasCOAuto.Status = stsGasCOAuto;
            m64 resultGasCOExt = new m64(accGasCOExt / num, new m64(analysis.GasCOExt));
            resultGasCOExt.Status = stsGasCOExt;

            // Writing back into analysis makes these means the values that the next call passes as
            // its second argument and that GetAVGAnalysis finally returns.
            for (int i = 0; i < K6AnalyzerData.SENSORS_COUNT; i++)
            {
                analysis.SetGasValue(i, resultGas[i].ToM64RAW());
            }
            analysis.Tair = resultTair.ToM64RAW();
            analysis.Tflue = resultTflue.ToM64RAW();
            analysis.Pdraft = resultPdraft.ToM64RAW();
            analysis.Pgas = resultPgas.ToM64RAW();
            analysis.GasCOAuto = resultGasCOAuto.ToM64RAW();
            analysis.GasCOExt = resultGasCOExt.ToM64RAW();
        }
    }
}
