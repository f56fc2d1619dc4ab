/*
 * Builds an averaged K2 analysis from a selection of memory-slot samples and supplies K2-specific
 * report helpers. GetAVGAnalysis takes the analysis of the last sample in the selection as a
 * template and marks several groups as absent. It then passes every K2 sample, in list order, to
 * calculateAverage along with a running count. calculateAverage keeps running sums, plus the first
 * sample's measurement types and statuses, in static fields. It restarts them when the count is 1
 * and, after each sample, writes the current mean back into the template. Because that state is
 * static and shared by all calls, one selection must be processed with counts 1, 2, 3 and so on,
 * without another averaging pass interleaving.
 */
namespace EllaLio.Core.K2.Report
{
    using EllaLio.Core.Data.Analyzer;
    using EllaLio.Core.K2.Data.Analyzer;
    using System.Collections.Generic;

    public partial class K2ReportManager : EllaLio.Core.Report.ReportManager
    {
        /// <summary>
        /// Running sums, one per averaged quantity, built up by calculateAverage. acc_Gas holds one
        /// sum per sensor index from 0 to K2AnalyzerData.SENSORS_COUNT - 1. They are overwritten,
        /// not added to, whenever calculateAverage is called with num equal to 1.
        /// </summary>
        static private decimal[] acc_Gas;
        static private decimal acc_Tair;
        static private decimal acc_Tflue;
        static private decimal acc_Pdraft;
        static private decimal acc_Taux;
        static private decimal acc_Tsen;
        static private decimal acc_flow_rate;
        static private decimal acc_Pgas;
        static private decimal acc_gasCOAuto;
        static private decimal acc_VPitot;
        static private decimal acc_Tpeltier;
        static private decimal acc_Thead;
        static private decimal acc_Those;

        /// <summary>
        /// Measurement type of each quantity as seen in the first counted sample. Every later
        /// sample is compared against these, but they are never updated after num 1.
        /// </summary>
        static private EllaLio.Core.Data.Analyzer.MEAS_TYPE_ENUM[] type_Gas;
        static private EllaLio.Core.Data.Analyzer.MEAS_TYPE_ENUM type_Tair;
        static private EllaLio.Core.Data.Analyzer.MEAS_TYPE_ENUM type_Tflue;
        static private EllaLio.Core.Data.Analyzer.MEAS_TYPE_ENUM type_Pdraft;
        static private EllaLio.Core.Data.Analyzer.MEAS_TYPE_ENUM type_Taux;
        static private EllaLio.Core.Data.Analyzer.MEAS_TYPE_ENUM type_Tsen;
        static private EllaLio.Core.Data.Analyzer.MEAS_TYPE_ENUM type_flow_rate;
        static private EllaLio.Core.Data.Analyzer.MEAS_TYPE_ENUM type_Pgas;
        static private EllaLio.Core.Data.Analyzer.MEAS_TYPE_ENUM type_gasCOAuto;
        static private EllaLio.Core.Data.Analyzer.MEAS_TYPE_ENUM type_VPitot;
        static private EllaLio.Core.Data.Analyzer.MEAS_TYPE_ENUM type_Tpeltier;
        static private EllaLio.Core.Data.Analyzer.MEAS_TYPE_ENUM type_Thead;
        static private EllaLio.Core.Data.Analyzer.MEAS_TYPE_ENUM type_Those;

        /// <summary>
        /// Status of each quantity, taken from the first counted sample. It is set to MEAS_ERR_CALC
        /// as soon as any later sample differs in status or type, and this value is then written
        /// into the averaged result.
        /// </summary>
        static private EllaLio.Core.Data.Analyzer.MEAS_STATUS_ENUM[] status_Gas;
        static private EllaLio.Core.Data.Analyzer.MEAS_STATUS_ENUM status_Tair;
        static private EllaLio.Core.Data.Analyzer.MEAS_STATUS_ENUM status_Tflue;
        static private EllaLio.Core.Data.Analyzer.MEAS_STATUS_ENUM status_Pdraft;
        static private EllaLio.Core.Data.Analyzer.MEAS_STATUS_ENUM status_Taux;
        static private EllaLio.Core.Data.Analyzer.MEAS_STATUS_ENUM status_Tsen;
        static private EllaLio.Core.Data.Analyzer.MEAS_STATUS_ENUM status_flow_rate;
        static private EllaLio.Core.Data.Analyzer.MEAS_STATUS_ENUM status_Pgas;
        static private EllaLio.Core.Data.Analyzer.MEAS_STATUS_ENUM status_gasCOAuto;
        static private EllaLio.Core.Data.Analyzer.MEAS_STATUS_ENUM status_VPitot;
        static private EllaLio.Core.Data.Analyzer.MEAS_STATUS_ENUM status_Tpeltier;
        static private EllaLio.Core.Data.Analyzer.MEAS_STATUS_ENUM status_Thead;
        static private EllaLio.Core.Data.Analyzer.MEAS_STATUS_ENUM status_Those;

        /// <summary>
        /// Passes the dealer and the K2 analyzer type to the base manager, then sets
        /// reportStringsManager to a K2-specific strings manager for the same dealer.
        /// </summary>
        internal K2ReportManager(DEALER_ENUM? dealer) : base(dealer, Core.Data.Analyzer.e_AnalyzerType.K2)
        {
            reportStringsManager = new K2ReportStringsManager(dealer);
        }

        /// <summary>
        /// Returns a default K2Analysis when selection is null or empty. If the selection holds
        /// elements but none of them is a K2 sample, it returns the prepared template with no
        /// averaging applied. Otherwise every measured value is the mean over all counted samples.
        /// </summary>
        public static EllaLio.Core.Data.Analyzer.Analysis GetAVGAnalysis(List<EllaLio.Core.Data.Analyzer.MemorySlotSampleLib> selection)
        {
            K2Analysis resultAnalysis = new K2Analysis();

            if (selection != null && selection.Count > 0)
            {
                // The last element is the template. Any field that calculateAverage does not touch
                // keeps that sample's value in the result.
                K2Analysis sampleAnalysis = (K2Analysis)(selection[selection.Count - 1] as EllaLio.Core.Data.Analyzer.Sample).Analysis.Copy();

                // A single measurement whose status is MEAS_ABSENT. Its raw form is reused below
                // for every member that is not averaged.
                EllaLio.Core.Data.Analyzer.m64 notApplicableMeas = new Core.Data.Analyzer.m64(EllaLio.Core.Data.Analyzer.m64.SetM64RAWStatus(new Core.Data.Analyzer.DataStructs.M64RAW(), Core.Data.Analyzer.MEAS_STATUS_ENUM.MEAS_ABSENT));

                // Each group is replaced by a new instance in which only one member is set to
                // absent. Other members take their default values, except Pitot, which keeps gas
                // from the template.
                sampleAnalysis.AmbientGas = new Core.Data.Analyzer.DataStructs.AMBIENT_GAS() { COmax = notApplicableMeas.ToM64RAW() };
                sampleAnalysis.Temperature = new Core.Data.Analyzer.DataStructs.TEMPERATURE() { Tflow = notApplicableMeas.ToM64RAW() };
                sampleAnalysis.Pressure = new Core.Data.Analyzer.DataStructs.PRESSURE() { P = notApplicableMeas.ToM64RAW() };
                sampleAnalysis.Pitot = new Core.Data.Analyzer.DataStructs.PITOT() { v = notApplicableMeas.ToM64RAW(), gas = sampleAnalysis.Pitot.gas };
                sampleAnalysis.Ionization = new Core.Data.Analyzer.DataStructs.IONIZATION() { I = notApplicableMeas.ToM64RAW() };

                resultAnalysis = sampleAnalysis;
                // The template's own sample number is replaced by a fixed value, so the result
                // does not carry the number of the last sample.
                resultAnalysis.Number = 65535;

                // num is the divisor for the mean. It starts at 1 so that the first accepted
                // sample resets the static accumulators.
                int num = 1;
                foreach (Sample sample in selection)
                {
                    // Null and non-K2 entries are skipped before num is incremented. With samples
                    // A, null, B, A is averaged with num 1 and B with num 2, so the final mean is
                    // (A + B) / 2.
                    if (sample == null || !(sample.Analysis is K2Analysis))
                    {
                        continue;
                    }

                    // Each call rewrites resultAnalysis with the mean so far. Only the call for
                    // the last accepted sample leaves the full average.
                    calculateAverage(resultAnalysis, sample, num);

                    ++num;
                }
            }

            return resultAnalysis;
        }

        /// <summary>
        /// Maps a sensor position to a report-list value by adding 21, but only for positions from
        /// GAS1_INDEX up to, but not including, SENSORS_COUNT. For example, an in-range position of
        /// 3 gives 24. Any position outside that range gives 0xFF.
        /// </summary>
        private byte sensorPositionToReportListEnum(byte pos)
        {
            byte result = (byte)0xFF;

            if (pos >= Core.Data.Analyzer.Configuration5.GAS1_INDEX && pos < K2AnalyzerData.SENSORS_COUNT)
            {
                result = (byte)(21 + pos);
            }

            return result;
        }

        /// <summary>
        /// Builds a fixed seven-entry report list. The third entry is the CO ambient sensor chosen
        /// by Sensor.COAmbientSensorIndexForAde for the given sensors, converted through
        /// sensorPositionToReportListEnum. If that index is out of range, the entry is
        /// (REPORT_LIST_ENUM)0xFF.
        /// </summary>
        private Core.K2.Data.Analyzer.REPORT_LIST_ENUM[] ReportListAdE(List<SensorLib> sensors)
        {
            List<REPORT_LIST_ENUM> list = new List<REPORT_LIST_ENUM>
            {
                REPORT_LIST_ENUM.REPORT_LIST_GasCO2,
                REPORT_LIST_ENUM.REPORT_LIST_GasO2,
                (REPORT_LIST_ENUM)sensorPositionToReportListEnum(Core.Data.Analyzer.Sensor.COAmbientSensorIndexForAde(sensors)),
                REPORT_LIST_ENUM.REPORT_LIST_Tflue,
                REPORT_LIST_ENUM.REPORT_LIST_Tair,
                REPORT_LIST_ENUM.REPORT_LIST_ExcAir,
                REPORT_LIST_ENUM.REPORT_LIST_Et };

            return list.ToArray();
        }

        /// <summary>
        /// Adds one sample to the running sums and writes the updated means into analysis. num must
        /// be 1 for the first sample of a pass and must rise by one for each later call. The caller
        /// is responsible for this, because the method never counts on its own.
        /// </summary>
        private static void calculateAverage(K2Analysis analysis, EllaLio.Core.Data.Analyzer.Sample sample, int num)
        {
            // Null samples and samples that are not K2 are skipped. The caller does not count them
            // in num.
            if (sample != null && sample.Analysis != null && sample.Analysis is K2Analysis)
            {
                K2Analysis sampleAnalysis = (K2Analysis)sample.Analysis;

                // With num 1, the accumulators, types and statuses are all replaced by this
                // sample's values, which discards anything left over from an earlier pass. The
                // sums therefore never mix two selections, as long as each pass starts at 1.
                if (num == 1)
                {
                    // The arrays are recreated here, so every later call in the pass indexes
                    // arrays sized to SENSORS_COUNT.
                    acc_Gas = new decimal[K2AnalyzerData.SENSORS_COUNT];
                    for (int i = 0; i < K2AnalyzerData.SENSORS_COUNT; i++)
                    {
                        acc_Gas[i] = new EllaLio.Core.Data.Analyzer.m64(sampleAnalysis.GetGasValue(i)).ToDecimal();
                    }

                    acc_Tair = new EllaLio.Core.Data.Analyzer.m64(sampleAnalysis.Tair).ToDecimal();
                    acc_Tflue = new EllaLio.Core.Data.Analyzer.m64(sampleAnalysis.Tflue).ToDecimal();
                    acc_Pdraft = new EllaLio.Core.Data.Analyzer.m64(sampleAnalysis.Pdraft).ToDecimal();
                    acc_Taux = new EllaLio.Core.Data.Analyzer.m64(sampleAnalysis.Taux).ToDecimal();
                    acc_Tsen = new EllaLio.Core.Data.Analyzer.m64(sampleAnalysis.Tsen).ToDecimal();
                    acc_flow_rate = new EllaLio.Core.Data.Analyzer.m64(sampleAnalysis.FlowRate).ToDecimal();
                    acc_Pgas = new EllaLio.Core.Data.Analyzer.m64(sampleAnalysis.Pgas).ToDecimal();
                    acc_gasCOAuto = new EllaLio.Core.Data.Analyzer.m64(sampleAnalysis.GasCOAuto).ToDecimal();
                    acc_VPitot = new EllaLio.Core.Data.Analyzer.m64(sampleAnalysis.VPitot).ToDecimal();
                    acc_Tpeltier = new EllaLio.Core.Data.Analyzer.m64(sampleAnalysis.HeatedProbe.Tpeltier).ToDecimal();
                    acc_Thead = new EllaLio.Core.Data.Analyzer.m64(sampleAnalysis.HeatedProbe.Thead).ToDecimal();
                    acc_Those = new EllaLio.Core.Data.Analyzer.m64(sampleAnalysis.HeatedProbe.Those).ToDecimal();

                    type_Gas = new EllaLio.Core.Data.Analyzer.MEAS_TYPE_ENUM[K2AnalyzerData.SENSORS_COUNT];
                    for (int i = 0; i < K2AnalyzerData.SENSORS_COUNT; i++)
                    {
                        type_Gas[i] = new EllaLio.Core.Data.Analyzer.m64(sampleAnalysis.GetGasValue(i)).Type;
                    }

                    type_Tair = new EllaLio.Core.Data.Analyzer.m64(sampleAnalysis.Tair).Type;
                    type_Tflue = new EllaLio.Core.Data.Analyzer.m64(sampleAnalysis.Tflue).Type;
                    type_Pdraft = new EllaLio.Core.Data.Analyzer.m64(sampleAnalysis.Pdraft).Type;
                    type_Taux = new EllaLio.Core.Data.Analyzer.m64(sampleAnalysis.Taux).Type;
                    type_Tsen = new EllaLio.Core.Data.Analyzer.m64(sampleAnalysis.Tsen).Type;
                    type_flow_rate = new EllaLio.Core.Data.Analyzer.m64(sampleAnalysis.FlowRate).Type;
                    type_Pgas = new EllaLio.Core.Data.Analyzer.m64(sampleAnalysis.Pgas).Type;
                    type_gasCOAuto = new EllaLio.Core.Data.Analyzer.m64(sampleAnalysis.GasCOAuto).Type;
                    type_VPitot = new EllaLio.Core.Data.Analyzer.m64(sampleAnalysis.VPitot).Type;
                    type_Tpeltier = new EllaLio.Core.Data.Analyzer.m64(sampleAnalysis.HeatedProbe.Tpeltier).Type;
                    type_Thead = new EllaLio.Core.Data.Analyzer.m64(sampleAnalysis.HeatedProbe.Thead).Type;
                    type_Those = new EllaLio.Core.Data.Analyzer.m64(sampleAnalysis.HeatedProbe.Those).Type;

                    status_Gas = new EllaLio.Core.Data.Analyzer.MEAS_STATUS_ENUM[K2AnalyzerData.SENSORS_COUNT];
                    for (int i = 0; i < K2AnalyzerData.SENSORS_COUNT; i++)
                    {
                        status_Gas[i] = new EllaLio.Core.Data.Analyzer.m64(sampleAnalysis.GetGasValue(i)).Status;
                    }

                    status_Tair = new EllaLio.Core.Data.Analyzer.m64(sampleAnalysis.Tair).Status;
                    status_Tflue = new EllaLio.Core.Data.Analyzer.m64(sampleAnalysis.Tflue).Status;
                    status_Pdraft = new EllaLio.Core.Data.Analyzer.m64(sampleAnalysis.Pdraft).Status;
                    status_Taux = new EllaLio.Core.Data.Analyzer.m64(sampleAnalysis.Taux).Status;
                    status_Tsen = new EllaLio.Core.Data.Analyzer.m64(sampleAnalysis.Tsen).Status;
                    status_flow_rate = new EllaLio.Core.Data.Analyzer.m64(sampleAnalysis.FlowRate).Status;
                    status_Pgas = new EllaLio.Core.Data.Analyzer.m64(sampleAnalysis.Pgas).Status;
                    status_gasCOAuto = new EllaLio.Core.Data.Analyzer.m64(sampleAnalysis.GasCOAuto).Status;
                    status_VPitot = new EllaLio.Core.Data.Analyzer.m64(sampleAnalysis.VPitot).Status;
                    status_Tpeltier = new EllaLio.Core.Data.Analyzer.m64(sampleAnalysis.HeatedProbe.Tpeltier).Status;
                    status_Thead = new EllaLio.Core.Data.Analyzer.m64(sampleAnalysis.HeatedProbe.Thead).Status;
                    status_Those = new EllaLio.Core.Data.Analyzer.m64(sampleAnalysis.HeatedProbe.Those).Status;
                }
                else
                {
                    // From the second sample on, each value is added to its sum regardless of its
                    // status or type. Flagged values still contribute to the mean.
                    for (int i = 0; i < K2AnalyzerData.SENSORS_COUNT; i++)
                    {
                        acc_Gas[i] += new EllaLio.Core.Data.Analyzer.m64(sampleAnalysis.GetGasValue(i)).ToDecimal();
                    }

                    acc_Tair += new EllaLio.Core.Data.Analyzer.m64(sampleAnalysis.Tair).ToDecimal();
                    acc_Tflue += new EllaLio.Core.Data.Analyzer.m64(sampleAnalysis.Tflue).ToDecimal();
                    acc_Pdraft += new EllaLio.Core.Data.Analyzer.m64(sampleAnalysis.Pdraft).ToDecimal();
                    acc_Taux += new EllaLio.Core.Data.Analyzer.m64(sampleAnalysis.Taux).ToDecimal();
                    acc_Tsen += new EllaLio.Core.Data.Analyzer.m64(sampleAnalysis.Tsen).ToDecimal();
                    acc_flow_rate += new EllaLio.Core.Data.Analyzer.m64(sampleAnalysis.FlowRate).ToDecimal();
                    acc_Pgas += new EllaLio.Core.Data.Analyzer.m64(sampleAnalysis.Pgas).ToDecimal();
                    acc_gasCOAuto += new EllaLio.Core.Data.Analyzer.m64(sampleAnalysis.GasCOAuto).ToDecimal();
                    acc_VPitot += new EllaLio.Core.Data.Analyzer.m64(sampleAnalysis.VPitot).ToDecimal();
                    acc_Tpeltier += new EllaLio.Core.Data.Analyzer.m64(sampleAnalysis.HeatedProbe.Tpeltier).ToDecimal();
                    acc_Thead += new EllaLio.Core.Data.Analyzer.m64(sampleAnalysis.HeatedProbe.Thead).ToDecimal();
                    acc_Those += new EllaLio.Core.Data.Analyzer.m64(sampleAnalysis.HeatedProbe.Those).ToDecimal();

                    // A status is set to MEAS_ERR_CALC when this sample's status or type differs
                    // from the first sample's. The type comparison is always made against the
                    // first sample. The status comparison is made against the current status, so
                    // once a status is MEAS_ERR_CALC, it only stays that way if the sample matches
                    // MEAS_ERR_CALC, and it never returns to the original.
                    for (int i = 0; i < K2AnalyzerData.SENSORS_COUNT; i++)
                    {
                        if (new EllaLio.Core.Data.Analyzer.m64(sampleAnalysis.GetGasValue(i)).Status != status_Gas[i] || new EllaLio.Core.Data.Analyzer.m64(sampleAnalysis.GetGasValue(i)).Type != type_Gas[i])
                        {
                            status_Gas[i] = EllaLio.Core.Data.Analyzer.MEAS_STATUS_ENUM.MEAS_ERR_CALC;
                        }
                    }

                    if (new EllaLio.Core.Data.Analyzer.m64(sampleAnalysis.Tair).Status != status_Tair || new EllaLio.Core.Data.Analyzer.m64(sampleAnalysis.Tair).Type != type_Tair)
                    {
                        status_Tair = EllaLio.Core.Data.Analyzer.MEAS_STATUS_ENUM.MEAS_ERR_CALC;
                    }

                    if (new EllaLio.Core.Data.Analyzer.m64(sampleAnalysis.Tflue).Status != status_Tflue || new EllaLio.Core.Data.Analyzer.m64(sampleAnalysis.Tflue).Type != type_Tflue)
                    {
                        status_Tflue = EllaLio.Core.Data.Analyzer.MEAS_STATUS_ENUM.MEAS_ERR_CALC;
                    }

                    if (new EllaLio.Core.Data.Analyzer.m64(sampleAnalysis.Pdraft).Status != status_Pdraft || new EllaLio.Core.Data.Analyzer.m64(sampleAnalysis.Pdraft).Type != type_Pdraft)
                    {
                        status_Pdraft = EllaLio.Core.Data.Analyzer.MEAS_STATUS_ENUM.MEAS_ERR_CALC;
                    }

                    if (new EllaLio.Core.Data.Analyzer.m64(sampleAnalysis.Taux).Status != status_Taux || new EllaLio.Core.Data.Analyzer.m64(sampleAnalysis.Taux).Type != type_Taux)
                    {
                        status_Taux = EllaLio.Core.Data.Analyzer.MEAS_STATUS_ENUM.MEAS_ERR_CALC;
                    }

                    if (new EllaLio.Core.Data.Analyzer.m64(sampleAnalysis.Tsen).Status != status_Tsen || new EllaLio.Core.Data.Analyzer.m64(sampleAnalysis.Tsen).Type != type_Tsen)
                    {
                        status_Tsen = EllaLio.Core.Data.Analyzer.MEAS_STATUS_ENUM.MEAS_ERR_CALC;
                    }

                    if (new EllaLio.Core.Data.Analyzer.m64(sampleAnalysis.FlowRate).Status != status_flow_rate || new EllaLio.Core.Data.Analyzer.m64(sampleAnalysis.FlowRate).Type != type_flow_rate)
                    {
                        status_flow_rate = EllaLio.Core.Data.Analyzer.MEAS_STATUS_ENUM.MEAS_ERR_CALC;
                    }

                    if (new EllaLio.Core.Data.Analyzer.m64(sampleAnalysis.Pgas).Status != status_Pgas || new EllaLio.Core.Data.Analyzer.m64(sampleAnalysis.Pgas).Type != type_Pgas)
                    {
                        status_Pgas = EllaLio.Core.Data.Analyzer.MEAS_STATUS_ENUM.MEAS_ERR_CALC;
                    }

                    if (new EllaLio.Core.Data.Analyzer.m64(sampleAnalysis.GasCOAuto).Status != status_gasCOAuto || new EllaLio.Core.Data.Analyzer.m64(sampleAnalysis.GasCOAuto).Type != type_gasCOAuto)
                    {
                        status_gasCOAuto = EllaLio.Core.Data.Analyzer.MEAS_STATUS_ENUM.MEAS_ERR_CALC;
                    }

                    if (new EllaLio.Core.Data.Analyzer.m64(sampleAnalysis.VPitot).Status != status_VPitot || new EllaLio.Core.Data.Analyzer.m64(sampleAnalysis.VPitot).Type != type_VPitot)
                    {
                        status_VPitot = EllaLio.Core.Data.Analyzer.MEAS_STATUS_ENUM.MEAS_ERR_CALC;
                    }

                    if (new EllaLio.Core.Data.Analyzer.m64(sampleAnalysis.HeatedProbe.Tpeltier).Status != status_Tpeltier || new EllaLio.Core.Data.Analyzer.m64(sampleAnalysis.HeatedProbe.Tpeltier).Type != type_Tpeltier)
                    {
                        status_Tpeltier = EllaLio.Core.Data.Analyzer.MEAS_STATUS_ENUM.MEAS_ERR_CALC;
                    }

                    if (new EllaLio.Core.Data.Analyzer.m64(sampleAnalysis.HeatedProbe.Thead).Status != status_Thead || new EllaLio.Core.Data.Analyzer.m64(sampleAnalysis.HeatedProbe.Thead).Type != type_Thead)
                    {
                        status_Thead = EllaLio.Core.Data.Analyzer.MEAS_STATUS_ENUM.MEAS_ERR_CALC;
                    }

                    if (new EllaLio.Core.Data.Analyzer.m64(sampleAnalysis.HeatedProbe.Those).Status != status_Those || new EllaLio.Core.Data.Analyzer.m64(sampleAnalysis.HeatedProbe.Those).Type != type_Those)
                    {
                        status_Those = EllaLio.Core.Data.Analyzer.MEAS_STATUS_ENUM.MEAS_ERR_CALC;
                    }
                }

                // The mean is recomputed after every sample, including the first. For example,
                // Tair values 20, 22 and 24 give sums 20, 42 and 66, and means 20, 21 and 22. The
                // second constructor argument is the analysis's current value for that quantity.
                EllaLio.Core.Data.Analyzer.m64[] gas = new EllaLio.Core.Data.Analyzer.m64[K2AnalyzerData.SENSORS_COUNT];
                for (int i = 0; i < K2AnalyzerData.SENSORS_COUNT; i++)
                {
                    gas[i] = new EllaLio.Core.Data.Analyzer.m64(acc_Gas[i] / num, new Core.Data.Analyzer.m64(analysis.GetGasValue(i)));
                    // The averaged value takes the merged status, not the status carried by the
                    // constructor argument.
                    gas[i].Status = status_Gas[i];
                }

                // The same divide-and-restatus step is repeated for each scalar quantity, using
                // the sum from its own accumulator.
                Core.Data.Analyzer.m64 Tair = new EllaLio.Core.Data.Analyzer.m64(acc_Tair / num, new Core.Data.Analyzer.m64(analysis.Tair));
                Tair.Status = status_Tair;

                Core.Data.Analyzer.m64 Tflue = new EllaLio.Core.Data.Analyzer.m64(acc_Tflue / num, new Core.Data.Analyzer.m64(analysis.Tflue));
                Tflue.Status = status_Tflue;

                Core.Data.Analyzer.m64 Pdraft = new EllaLio.Core.Data.Analyzer.m64(acc_Pdraft / num, new Core.Data.Analyzer.m64(analysis.Pdraft));
                Pdraft.Status = status_Pdraft;

                Core.Data.Analyzer.m64 Taux = new EllaLio.Core.Data.Analyzer.m64(acc_Taux / num, new Core.Data.Analyzer.m64(analysis.Taux));
                Taux.Status = status_Taux;

                Core.Data.Analyzer.m64 Tsen = new EllaLio.Core.Data.Analyzer.m64(acc_Tsen / num, new Core.Data.Analyzer.m64(analysis.Tsen));
                Tsen.Status = status_Tsen;

                Core.Data.Analyzer.m64 flow_rate = new EllaLio.Core.Data.Analyzer.m64(acc_flow_rate / num, new Core.Data.Analyzer.m64(analysis.FlowRate));
                flow_rate.Status = status_flow_rate;

                Core.Data.Analyzer.m64 Pgas = new EllaLio.Core.Data.Analyzer.m64(acc_Pgas / num, new Core.Data.Analyzer.m64(analysis.Pgas));
                Pgas.Status = status_Pgas;

                Core.Data.Analyzer.m64 gasCOAuto = new EllaLio.Core.Data.Analyzer.m64(acc_gasCOAuto / num, new Core.Data.Analyzer.m64(analysis.GasCOAuto));
                gasCOAuto.Status = status_gasCOAuto;

                Core.Data.Analyzer.m64 VPitot = new EllaLio.Core.Data.Analyzer.m64(acc_VPitot / num, new Core.Data.Analyzer.m64(analysis.VPitot));
                VPitot.Status = status_VPitot;

                Core.Data.Analyzer.m64 Tpeltier = new EllaLio.Core.Data.Analyzer.m64(acc_Tpeltier / num, new Core.Data.Analyzer.m64(analysis.HeatedProbe.Tpeltier));
                Tpeltier.Status = status_Tpeltier;

                Core.Data.Analyzer.m64 Thead = new EllaLio.Core.Data.Analyzer.m64(acc_Thead / num, new Core.Data.Analyzer.m64(analysis.HeatedProbe.Thead));
                Thead.Status = status_Thead;

                Core.Data.Analyzer.m64 Those = new EllaLio.Core.Data.Analyzer.m64(acc_Those / num, new Core.Data.Analyzer.m64(analysis.HeatedProbe.Those));
                Those.Status = status_Those;

                // Results are written back only after all means are built. Each mean therefore
                // reads the analysis's prior value, not one already changed in this call.
                for (int i = 0; i < K2AnalyzerData.SENSORS_COUNT; i++)
                {
                    analysis.SetGasValue(i, gas[i].ToM64RAW());
                }

                analysis.Tair = Tair.ToM64RAW();
                analysis.Tflue = Tflue.ToM64RAW();
                analysis.Pdraft = Pdraft.ToM64RAW();
                analysis.Taux = Taux.ToM64RAW();
                analysis.Tsen = Tsen.ToM64RAW();
                analysis.FlowRate = flow_rate.ToM64RAW();
                analysis.Pgas = Pgas.ToM64RAW();
                analysis.GasCOAuto = gasCOAuto.ToM64RAW();
                analysis.VPitot = VPitot.ToM64RAW();

                // HeatedProbe is read into a local, its three members are updated, and it is
                // assigned back. This ensures the new values reach analysis even if the property
                // returns a copy.
                K2DataStructs.HEATED_PROBE heatedProbe = analysis.HeatedProbe;
                heatedProbe.Tpeltier = Tpeltier.ToM64RAW();
                heatedProbe.Thead = Thead.ToM64RAW();
                heatedProbe.Those = Those.ToM64RAW();
                analysis.HeatedProbe = heatedProbe;
            }
        }
	}
}
