/*
 * Wraps a raw K0 SAMPLE structure and exposes its analysis part as a K0Analysis built over
 * instance.analysis by reference. Number is kept in both places, updatePlantMeasures pulls
 * plant-side readings from another K0 sample, and ToRawByte writes the structure back.
 */
using EllaLio.Core.Data.Analyzer;
using static EllaLio.Core.Data.Analyzer.DataStructs;
using System;

namespace EllaLio.Core.K0.Data.Analyzer
{
    public class K0Sample : Sample
    {
        K0DataStructs.SAMPLE instance;
        private K0Sample() 
        {
        }
        public K0Sample(byte[] rawData)
        {
            this.instance = FromRawByte<K0DataStructs.SAMPLE>(rawData);
            this.analysis = new K0Analysis(ref instance.analysis);
        }

        public override uint Number
        {
            get => analysis.Number;
            // Writes the number into the raw structure and into the analysis object, so both hold
            // the same 16-bit value; 70000 would become 4464 in each.
            set { 
                instance.analysis.number= (UInt16)value;
                analysis.Number=(UInt16)value;
            }            
        }
        public override byte Version
        {
            get
            {
                return instance.version;
            }
        }

        public override void updatePlantMeasures(Sample updated)
        {
            // Nothing changes when updated is null, is not a K0Sample, or has no K0Analysis;
            // otherwise only the nine measures below are taken from it.
            if(updated!=null && updated is K0Sample && updated.Analysis != null&& updated.Analysis is K0Analysis )
            {
                this.Analysis.Draft = updated.Analysis.Draft;
                this.Analysis.Smoke = updated.Analysis.Smoke;
                this.Analysis.AmbientGas= updated.Analysis.AmbientGas;
                this.Analysis.Temperature= updated.Analysis.Temperature;
                this.Analysis.Pressure= updated.Analysis.Pressure;
                this.Analysis.Ionization= updated.Analysis.Ionization;
                this.Analysis.Pitot= updated.Analysis.Pitot;
                this.Analysis.Tightness= updated.Analysis.Tightness;
                this.Analysis.ThermalPower = updated.Analysis.ThermalPower;
            }
        }

        public override MemorySlotSampleLib Copy()
        {
            // Copies the structure field as is and takes Analysis and Calculation from their own
            // Copy methods.
            return new K0Sample() { instance = this.instance,Analysis=this.analysis.Copy(), Calculation = this.Calculation.Copy() };
        }

        public override byte[] ToRawByte()
        {
            return base.ToRawByte<K0DataStructs.SAMPLE>(instance);
        }
    }
}
