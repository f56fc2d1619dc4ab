/*
 * A static logging facade over the single ISerilogCreator passed to Init. The Serilog logger is
 * built lazily: every write method first calls Create, which builds _Log from the creator. It also
 * sets a com logger, which is either the same object or that logger tagged with COM=true. While no
 * logger exists, plain writes fall back to Console.WriteLine and com writes are dropped.
 * BugReportStart clears both loggers and blocks Create until BugReportStop rebuilds them and
 * resets the level.
 */
using System;
using System.Runtime.CompilerServices;
using Serilog;
using Serilog.Events;

namespace MITEVEX.Utility.Core;

public class Logger
{
	/// <summary>
	/// These properties forward to the creator without a null check, so reading them before Init
	/// throws a NullReferenceException.
	/// </summary>
	public static string Folder => _LogCreator.Folder;

	public static string File => _LogCreator.File;

	public static string FileCom => _LogCreator.FileCom;

	public static string FullPath => _LogCreator.FullPath;

	public static string FullPathCom => _LogCreator.FullPathCom;

	public static string Prefix => _LogCreator.Prefix;

	public static string DatabaseFullPath => _LogCreator.DatabaseFullPath;

	/// <summary>
	/// Returns false while no logger exists, including during a bug-report pause.
	/// </summary>
	public static bool Verbose => _Log?.IsEnabled(LogEventLevel.Verbose) ?? false;

	public static bool VerboseCom => _LogComm?.IsEnabled(LogEventLevel.Verbose) ?? false;

	public static SerilogConfig.e_RollingInterval RollingInterval = SerilogConfig.e_RollingInterval.Day;

	public static string OutputTemplate = "{Timestamp:yyyy-MM-dd HH:mm:ss.fff zzz} [{Level:u3}] ({Caller}) {Message:lj}{NewLine}{Exception}";

	public static string PropertyNameCaller = "Caller";

	private static ISerilogCreator _LogCreator;

	private static ILogger _Log;

	private static ILogger _LogComm;

	private static bool _ToDebugConsoleWriteLine;

	private static bool _Reporting;

	public static string pippo;

	/// <summary>
	/// Stores the creator only; the first logging call builds the logger.
	/// </summary>
	public static void Init(ISerilogCreator logCreator, bool toDebugConsoleWriteLine = false)
	{
		_LogCreator = logCreator;
		_ToDebugConsoleWriteLine = toDebugConsoleWriteLine;
	}

	/// <summary>
	/// Uses Serilog's global logger for both channels. Because Create only builds when _Log is
	/// null, this logger is kept until a bug report clears it; after that, the creator is used.
	/// </summary>
	public static void InitASP()
	{
		_Log = Serilog.Log.Logger;
		_LogComm = Serilog.Log.Logger;
	}

	/// <summary>
	/// Raises both channels to Verbose for a report, or returns to the creator's default level. The
	/// F call logs the result at Fatal, so it appears at any minimum level.
	/// </summary>
	public static void BugReportLogLevel(bool activate = true)
	{
		if (activate)
		{
			_LogCreator.ChangeLogLevel(LogEventLevel.Verbose);
			_LogCreator.ChangeLogLevelCom(LogEventLevel.Verbose);
			F("Activated log level {FullLog}", _LogCreator.LogLevel);
		}
		else
		{
			_LogCreator.DefaultLogLevel();
			F("Activated log level {FullLog}", _LogCreator.LogLevel);
		}
	}

	public static bool FullLog => _LogCreator.LogLevel == LogEventLevel.Verbose;

	/// <summary>
	/// Logs the pause first, while the logger still exists, and then clears both loggers.
	/// _Reporting stops Create from rebuilding them until BugReportStop.
	/// </summary>
	public static void BugReportStart()
	{
		F("LOG_ZIPPER | Pausing logging for bug report creation");
		_Reporting = true;
		_Log = null;
		_LogComm = null;
	}

	/// <summary>
	/// _Reporting must be cleared before Create runs, or no logger would be rebuilt.
	/// </summary>
	public static void BugReportStop()
	{
		_Reporting = false;
		Create();
		F("LOG_ZIPPER | Restarted logging after bug report creation");
		BugReportLogLevel(activate: false);
	}

	/// <summary>
	/// Does not call Create, so it returns null before the first write or during a report.
	/// </summary>
	public static ILogger CallerLogger(string caller)
	{
		return _Log?.ForContext(PropertyNameCaller, caller);
	}

	/// <summary>
	/// Builds only when no report is running and no logger exists, so repeated calls cost only a
	/// null check. With no creator, both loggers stay null.
	/// </summary>
	private static void Create()
	{
		if (!_Reporting && _Log == null)
		{
			_Log = _LogCreator?.Create();
			if (_LogCreator?.SingleFileFlat ?? false)
			{
				_LogComm = _Log;
			}
			else
			{
				_LogComm = _Log?.ForContext("COM", value: true);
			}
		}
	}

	public static void V(string template, params object[] propertyValues)
	{
		Create();
		if (_Log == null)
		{
			Console.WriteLine("AASWXX.V: " + template + ((propertyValues != null) ? string.Join(",", propertyValues) : ""));
		}
		else
		{
			_Log.Verbose(template, propertyValues);
		}
	}

	public static void i(string template, params object[] propertyValues)
	{
		Create();
		if (_Log == null)
		{
			Console.WriteLine("AASWXX.i: " + template + ((propertyValues != null) ? string.Join(",", propertyValues) : ""));
		}
		else
		{
			_Log.Information(template, propertyValues);
		}
	}

	public static void E(Exception ex, string template, params object[] propertyValues)
	{
		Create();
		if (_Log == null)
		{
			Console.WriteLine("AASWXX.E: " + template + ((propertyValues != null) ? string.Join(",", propertyValues) : ""));
		}
		else
		{
			_Log.Error(ex, template, propertyValues);
		}
	}

	/// <summary>
	/// The message is appended to the template after the caller property, so any braces in it
	/// become template holes. For example, I("started") called from Run records Run as Callerz,
	/// followed by ".started".
	/// </summary>
	public static void I(string message, [CallerMemberName] string caller = "")
	{
		Create();
		if (_Log == null)
		{
			Console.WriteLine("AASWXX.I: " + caller + ": " + message);
		}
		else
		{
			_Log.Information("{Callerz}." + message, caller);
		}
	}

	public static void D(string message, [CallerMemberName] string caller = "")
	{
		Create();
		if (_Log == null)
		{
			Console.WriteLine("AASWXX.D: " + caller + ": " + message);
		}
		else
		{
			_Log.Debug("{Callerz}." + message, caller);
		}
	}

	public static void W(string message, [CallerMemberName] string caller = "")
	{
		Create();
		if (_Log == null)
		{
			Console.WriteLine("AASWXX.W: " + caller + ": " + message);
		}
		else
		{
			_Log.Warning("{Callerz}." + message, caller);
		}
	}

	public static void E(string message, Exception ex = null, [CallerMemberName] string caller = "")
	{
		Create();
		if (_Log == null)
		{
			Console.WriteLine("AASWXX.E: " + caller + ": " + message + ". " + ex);
		}
		else
		{
			_Log.Error(ex, "{Callerz}." + message, caller);
		}
	}

	/// <summary>
	/// Writes at Fatal, which passes any minimum level; LogZipper and BugReportLogLevel use it for
	/// status lines that must always appear.
	/// </summary>
	public static void F(string template, params object[] propertyValues)
	{
		Create();
		if (_Log == null)
		{
			Console.WriteLine("AASWXX.F: " + template + ((propertyValues != null) ? string.Join(",", propertyValues) : ""));
		}
		else
		{
			_Log.Fatal(template, propertyValues);
		}
	}

	/// <summary>
	/// This and the three following com-channel writers turn the bytes into text with
	/// Utility.Stringify and the optional cut. Nothing is written, not even to the console, when no
	/// com logger exists.
	/// </summary>
	public static void IS(string msg, byte[] comm, int? cut = null, [CallerMemberName] string caller = "")
	{
		Create();
		_LogComm?.Information("{Callerz}." + msg + ": {Raw}", caller, Utility.Stringify(comm, cut));
	}

	public static void DS(string msg, byte[] comm, int? cut = null, [CallerMemberName] string caller = "")
	{
		Create();
		_LogComm?.Debug("{Callerz}." + msg + ": {Raw}", caller, Utility.Stringify(comm, cut));
	}

	public static void VS(string msg, byte[] comm, int? cut = null, [CallerMemberName] string caller = "")
	{
		Create();
		_LogComm?.Verbose("{Callerz}." + msg + ": {Raw}", caller, Utility.Stringify(comm, cut));
	}

	public static void WS(string msg, byte[] comm, int? cut = null, [CallerMemberName] string caller = "")
	{
		Create();
		_LogComm?.Warning("{Callerz}." + msg + ": {Raw}", caller, Utility.Stringify(comm, cut));
	}

	/// <summary>
	/// Falls back to the console when _Log is null, but otherwise writes to _LogComm. The full byte
	/// array is passed to Stringify, with no cut.
	/// </summary>
	public static void ES(string msg, byte[] comm, Exception ex = null, [CallerMemberName] string caller = "")
	{
		Create();
		if (_Log == null)
		{
			Console.WriteLine("AASWXX.ES: " + caller + ": " + msg + ". " + ex);
		}
		else
		{
			_LogComm?.Error(ex, "{Callerz}." + msg + ": {Raw}", caller, Utility.Stringify(comm));
		}
	}

	/// <summary>
	/// Null and strings of at most cut characters come back unchanged. With cut 10, "abcdefghijkl"
	/// becomes "abcdefghij...".
	/// </summary>
	public static string TrimToken(string token, int cut = 10)
	{
		if (!(token?.Length > cut))
		{
			return token;
		}

		return token.Remove(cut) + "...";
	}

	/// <summary>
	/// Follows the same rule but appends a single ellipsis character and defaults to 15, so a
	/// 20-character text keeps its first 15 characters.
	/// </summary>
	public static string Trim(string msg, int cut = 15)
	{
		if (!(msg?.Length > cut))
		{
			return msg;
		}

		return msg.Remove(cut) + "…";
	}
}
