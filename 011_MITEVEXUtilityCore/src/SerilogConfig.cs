/*
 * Holds the e_RollingInterval choices, from Infinite through Minute, that Logger.RollingInterval
 * selects, with Day as its default.
 */
using Serilog;
using Serilog.Events;

namespace MITEVEX.Utility.Core;

public class SerilogConfig
{
	public enum e_RollingInterval
	{
		Infinite = 0,
		Year = 1,
		Month = 2,
		Day = 3,
		Hour = 4,
		Minute = 5
	}
}
