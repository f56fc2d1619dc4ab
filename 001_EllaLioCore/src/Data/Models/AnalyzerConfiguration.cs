using System;
using System.Collections.Generic;
using EllaLio.Core.Data.Analyzer;

namespace EllaLio.Core.Data.Models;

/// <summary>
/// Analysis settings the program sends to a K analyzer: the user configuration (fuel, operator,
/// memory slot, data logger and periodic test settings, engine efficiency) and the lists of the
/// measures shown and printed.
/// </summary>
public class AnalyzerConfiguration
{
	public ushort MemorySlotNumber { get; set; }
	public FuelLib Fuel { get; set; }
	/// <summary>
	/// null leaves the operator unset (0 on the analyzer).
	/// </summary>
	public byte? Operator { get; set; }

	public e_DataLoggerModesU DataLoggerMode { get; set; }
	public ushort DataLoggerUNIInterval { get; set; }
	public UNIT_TIME_ENUM DataLoggerTimeUnit { get; set; }
	public ushort DataLoggerSamples { get; set; }

	public UNIT_TIME_ENUM PeriodicCycleTimeUnit { get; set; }
	public ushort PeriodicCycleInterval { get; set; }
	public ushort PeriodicCycleSamples { get; set; }
	public ushort PeriodicRepeats { get; set; }
	public ushort PeriodicAutoZeroMin { get; set; }
	public ushort PeriodicCleanMin { get; set; }
	public bool PeriodicScheduled { get; set; }
	public DateTime PeriodicScheduledTime { get; set; }

	/// <summary>
	/// null keeps the analyzer's value.
	/// </summary>
	public decimal? EngineEfficiency { get; set; }

	/// <summary>
	/// Measures shown (analysis list) and printed (report list): the measure code and its position data.
	/// </summary>
	public List<(byte, short)> AnalysesList { get; set; }
	public List<(byte, short)> ReportsList { get; set; }
}
