/*
 * Gathers database table and column names as static strings, with one nested class for each of the
 * Analyzer, Plant and Analysis tables. The constructors are empty, and reading a name needs no
 * instance. The fields are public static but neither readonly nor const, so an assignment anywhere
 * changes the name for every later reader.
 */
namespace EllaLio.Core.Data.Utils;

public class DBTables
{
	public DBTables() { }

	public class AnalyzerDB
	{
		public AnalyzerDB() { }
		public static string TableName = "Analyzer";
		public static string IdColumn = "AnalyzerId";
		/// <summary>
		/// The same column name appears here and in Analysis.
		/// </summary>
		public static string RawByte = "RawByte";
		public static string Model = "Model";
		public static string SerialNumber = "SerialNumber";
		public static string Firmware = "Firmware";
		public static string Family = "Family";
	}

	public class Plant
	{
		public Plant() { }
		public static string TableName = "Plant";
		public static string IdColumn = "PlantId";
		public static string Version = "Version";
		public static string VersionPlant = "VersionPlant";
		public static string Fuel = "Fuel";
	}

	public class Analysis
	{
		public Analysis() { }
		public static string TableName = "Analysis";
		public static string IdColumn = "AnalysisId";
		public static string RawByte = "RawByte";
		public static string RawByteCalculation = "RawByteCalculation";
		public static string Version = "Version";
		public static string VersionCalc = "VersionCalc";
	}
}
