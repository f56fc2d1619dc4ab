/*
 * Describes a snapshot of a run's progress: its step, cycle counters, elapsed time held as two
 * strings, sample count and completion flags. The two factories build zeroed snapshots with empty
 * strings that differ only in their step, Idle or Datalogger.
 */
using EllaLio.Core.K2.Data.Analyzer;

namespace EllaLio.Core.Data.Models;

public class H2PeriodicStats
{
	public static H2PeriodicStats GetIdle()
	{
		return new H2PeriodicStats(K2LibSessionManager.H2Steps.Idle,
			0, 0, "", "", 0, false, false, false, false, "");
	}
	public static H2PeriodicStats GetSnapDefault()
	{
		return new H2PeriodicStats(K2LibSessionManager.H2Steps.Datalogger,
			0, 0, "", "", 0, false, false, false, false, "");
	}

	public H2PeriodicStats(K2LibSessionManager.H2Steps currentStep,
		int currentCycle, int totalCycles, string minutes, string seconds,
		int samples, bool autoZeroDone, bool cleanDone,
		bool l1, bool l2, string csvPath)
	{
		CurrentStep = currentStep;
		CurrentCycle = currentCycle;
		TotalCycles = totalCycles;
		Minutes = minutes;
		Seconds = seconds;
		Samples = samples;
		AutoZeroDone = autoZeroDone;
		CleanDone = cleanDone;
		L1 = l1;
		L2 = l2;
		CsvPath = csvPath;
	}

	/// <summary>
	/// StopRequest and SaveToCSV are not constructor parameters, so every new snapshot starts with
	/// both false.
	/// </summary>
	public bool StopRequest { get; set; }
	public K2LibSessionManager.H2Steps CurrentStep { get; set; }
	public int CurrentCycle { get; set; }
	public int TotalCycles { get; set; }
	public string Minutes { get; set; }
	public string Seconds { get; set; }
	public int Samples { get; set; }
	public bool AutoZeroDone { get; set; }
	public bool CleanDone { get; set; }
	public bool L1 { get; set; }
	public bool L2 { get; set; }
	public string CsvPath { get; set; }
	public bool SaveToCSV { get; set; }

	/// <summary>
	/// Joins the two strings as given, with no padding: Minutes "3" and Seconds "7" give "3:7".
	/// </summary>
	public string Time => Minutes + ":" + Seconds;
	/// <summary>
	/// True whenever the step is none of the three autozero steps and AutoZeroDone is false, so the
	/// snapshots from both factories report true.
	/// </summary>
	public bool AutoZeroFailed
		=> CurrentStep != K2LibSessionManager.H2Steps.autozero1 &&
		   CurrentStep != K2LibSessionManager.H2Steps.autozero2 &&
		   CurrentStep != K2LibSessionManager.H2Steps.autozero3 &&
		   !AutoZeroDone;
}
