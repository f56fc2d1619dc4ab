/*
 * Unpacks one raw K1 measurement frame into 49 EEREP records. Records 0 to 31 become the analysis
 * measures, and records 32 to 48 become the auxiliary measures, held both as EERep wrappers and as
 * raw structs. The class only decodes: copying, re-encoding, Type, Version and AnalysisAVGRange
 * all throw NotSupportedException.
 */
using EllaLio.Core.Data;
using EllaLio.Core.Data.Analyzer;
using EllaLio.Core.Data.Utils;
using System.Collections.Generic;
using static EllaLio.Core.K1.K1DataStructs;
using System;

namespace EllaLio.Core.K1.Data.Analyzer
{
    public class K1DataOutput : DataOutput
    {
        public List<EERep> AnalysisMeasures { get; private set; }
        public List<EERep> AuxiliaryMeasures { get; private set; }
        /// <summary>
        /// Seventeen raw auxiliary records, kept as structs so the XML export can wrap them again
        /// by reference.
        /// </summary>
        public EEREP[] AuxMeasures { get; private set; }
        public override byte Type { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        public override byte Version { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        internal override DataStructs.ANALYSIS_AVG_RANGE AnalysisAVGRange { set => throw new NotSupportedException(); get => throw new NotSupportedException(); }
        internal override DataStructs.DATA_LOGGER_SAMPLE DataLoggerSample { get; set; }

        public K1DataOutput(byte[] rawData)
		{
            // A default data-logger sample is set because the frame carries none.
            DataLoggerSample = new DataStructs.DATA_LOGGER_SAMPLE();

            AnalysisMeasures = new List<EERep>();
            AuxiliaryMeasures = new List<EERep>();
            AuxMeasures = new EEREP[17];

            for (int i = 0; i < 49; ++i)
            {
                // Each record is read with the loop index and a size of 8.
                EEREP r = this.FromRawByte<EEREP>(rawData, i, 8);
                if (i < 32)
                {
                    AnalysisMeasures.Add(new EERep( ref r));
                }
                else
                {
                    AuxiliaryMeasures.Add(new EERep(ref r));
                    // Record i lands at aux slot i - 32, so record 40 goes to AuxMeasures[8].
                    AuxMeasures[i - 32] = r;
                }
            }
        }

		public override DataOutput Copy()
		{
			throw new NotSupportedException();
		}

		public override byte[] ToRawByte()
		{
			throw new NotSupportedException();
		}
	}
}
