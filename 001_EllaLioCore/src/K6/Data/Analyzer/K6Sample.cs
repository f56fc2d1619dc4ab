/*
 * Wraps one K6 sample decoded from raw bytes. It keeps the raw structure, a separate mass-flow
 * value and a K6Analysis built from the structure's analysis part. Number and updatePlantMeasures
 * write into these parts, and ToRawByte merges the mass flow back before serializing. Copy
 * duplicates the analysis and calculation objects.
 */
using System;
using EllaLio.Core.Data.Analyzer;

#pragma warning disable CS1591

namespace EllaLio.Core.K6.Data.Analyzer
{
    public class K6Sample : Sample
    {
        private K6DataStructs.SAMPLE instance;
        protected K6DataStructs.MASS_FLOW_K6 massflow;


        public override uint Number
        {
            get
            {
                return analysis.Number;
            }
            set
            {
                instance.analysis.number = (UInt16)value;
                // Written both to the raw structure that ToRawByte serializes and to the analysis
                // object the getter reads; the 16-bit cast keeps only the low bits of larger
                // values.
                analysis.Number = (UInt16)value;
            }
        }

        public K6DataStructs.MASS_FLOW_K6 MassFlow
        {
            get
            {
                return massflow;
            }
            set
            {
                massflow = value;
            }
        }

        public override byte Version { get { return instance.version; } }

        private K6Sample() { }
        public K6Sample(byte[] rawData)
        {
            instance = FromRawByte<K6DataStructs.SAMPLE>(rawData);
            // Held apart from instance; ToRawByte writes it back, so later MassFlow or
            // updatePlantMeasures changes are kept.
            massflow = instance.massflow;
            analysis = new K6Analysis(ref instance.analysis);
        }

        public override void updatePlantMeasures(Sample updated)
        {
            // Measurements are copied only when both the sample and its analysis are K6 types;
            // number and calculation stay unchanged, and a null or other-family argument changes
            // nothing.
            if (updated != null && updated is K6Sample && updated.Analysis != null && updated.Analysis is K6Analysis)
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
            }
            // This check is separate from the analysis test, so mass flow is taken from any
            // K6Sample even when its analysis is missing.
            if (updated != null && updated is K6Sample)
            {
                massflow = (updated as K6Sample).massflow;
            }
        }

        public override MemorySlotSampleLib Copy()
        {
            // Built through the private constructor; analysis and calculation are duplicated
            // through their own Copy methods rather than shared.
            return new K6Sample
            {
                instance = instance,
                Analysis = analysis.Copy(),
                Calculation = Calculation.Copy(),
                massflow = massflow
            };
        }

        public override byte[] ToRawByte()
        {
            // Overwrites the structure's mass-flow field on each call, so instance itself changes
            // as a side effect.
            instance.massflow = massflow;
            return ToRawByte<K6DataStructs.SAMPLE>(instance);
        }
    }

}
#pragma warning restore CS1591
