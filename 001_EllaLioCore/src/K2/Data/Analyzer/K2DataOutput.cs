
/*
 * Parses a K2 device's data-output record from raw bytes into a structure kept by K2DataOutput,
 * and exposes its type, version, averaging range and data-logger sample as overrides of the shared
 * DataOutput base. The byte constructor also builds analysis, calculation and fuel wrappers from
 * that structure's fields, and ToRawByte serializes the structure back. Version constants for
 * other K2 records sit beside it.
 */
namespace EllaLio.Core.K2.Data.Analyzer
{
	/// <summary>
	/// K2 constants
	/// </summary>
	public class K2Constants
	{
		public static readonly byte PATTERN = 0xAA;
		public static readonly byte USER_CFG_VERSION = 2;
		public static readonly byte ALARM_VERSION = 2;
		public static readonly byte MAINTENANCE_VERSION = 1;
		public static readonly byte COMB_VERSION = 1;
		public static readonly byte CALIB_VERSION = 1;
		public static readonly byte PLANT_VERSION = 1;
		public static readonly byte ANALYSIS_VERSION = 1;
		public static readonly byte CALCULATION_VERSION = 2;
		public static readonly byte DATA_OUTPUT_VERSION = 2;
		public static readonly byte RECORD_VERSION = 2;
		public static readonly byte SAMPLE_VERSION = 2;
	}

	/// <summary>
	/// Data output for K2 device
	/// </summary>
	public class K2DataOutput : EllaLio.Core.Data.Analyzer.DataOutput
	{
		/// <summary>
		/// Backing structure for every property here; stays at its default value when the
		/// parameterless constructor is used.
		/// </summary>
		private K2DataStructs.DATA_OUTPUT instance;

		public K2DataOutput()
		{

		}

		/// <summary>
		/// rawData is parsed first, because each of the three wrappers is given a ref to a field of
		/// the parsed structure.
		/// </summary>
		public K2DataOutput(byte[] rawData)
		{
			instance = FromRawByte<K2DataStructs.DATA_OUTPUT>(rawData);

			analysis = new K2Analysis(ref instance.analysis);
			calculation = new K2Calculation(ref instance.calculation);
			fuel = new Core.Data.Analyzer.Fuel(ref instance.combustible);
		}

		#region properties
		public override byte Type
		{
			get => instance.type;
			set => instance.type = value;
		}
		public override byte Version
		{
			get => instance.version;
			set => instance.version = value;
		}
		#endregion

		#region internal
		internal override Core.Data.Analyzer.DataStructs.ANALYSIS_AVG_RANGE AnalysisAVGRange
		{
			get => instance.analysis_avg_range;
			set => instance.analysis_avg_range = value;
		}

		internal override Core.Data.Analyzer.DataStructs.DATA_LOGGER_SAMPLE DataLoggerSample
		{
			get => instance.datalogger_sample;
			set => instance.datalogger_sample = value;
		}
		#endregion

		public override byte[] ToRawByte()
		{
			return ToRawByte<K2DataStructs.DATA_OUTPUT>(instance);
		}

		/// <summary>
		/// Serializes and then reparses, so the copy gets wrappers built anew from the bytes rather
		/// than this object's wrapper instances.
		/// </summary>
		public override Core.Data.Analyzer.DataOutput Copy()
		{
			K2DataOutput copy = new K2DataOutput(ToRawByte());
			return copy;
		}
	}
}
