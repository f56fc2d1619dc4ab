/*
 * Sends Serilog events to Debug.WriteLine instead of to files, so every file and path property
 * returns an empty string and both limits return zero. Each logger that Create builds reads the
 * single LoggingLevelSwitch held here. ChangeLogLevel, ChangeLogLevelCom and DefaultLogLevel
 * therefore change the level of loggers that already exist, and the two Change methods act on that
 * same switch.
 */
using System;
using System.Diagnostics;
using Serilog;
using Serilog.Configuration;
using Serilog.Core;
using Serilog.Events;

namespace MITEVEX.Utility.Core;

public sealed class DebugWriteLineSerilogCreator : ISerilogCreator
{
	/// <summary>
	/// Every logger returned by Create shares this switch, so setting MinimumLevel takes effect at
	/// once without rebuilding anything.
	/// </summary>
	private readonly LoggingLevelSwitch _levelSwitch;
	/// <summary>
	/// Kept so that DefaultLogLevel can restore the level passed to the constructor.
	/// </summary>
	private readonly LogEventLevel _defaultLogLevel;

	public long FileSizeLimit => 0L;

	public int FileCountLimit => 0;

	public LogEventLevel LogLevel => _levelSwitch.MinimumLevel;

	public string Prefix { get; }

	public string Folder => string.Empty;

	public string File => string.Empty;

	public string FileCom => string.Empty;

	public string FullPath => string.Empty;

	public string FullPathCom => string.Empty;

	public string DatabaseFullPath => string.Empty;

	public bool SingleFileFlat { get; }

	public DebugWriteLineSerilogCreator(LogEventLevel defaultLogLevel = LogEventLevel.Information, bool singleFileFlat = true, string prefix = "debug")
	{
		_defaultLogLevel = defaultLogLevel;
		_levelSwitch = new LoggingLevelSwitch(defaultLogLevel);
		SingleFileFlat = singleFileFlat;
		Prefix = prefix;
	}

	public ILogger Create()
	{
		return new LoggerConfiguration().MinimumLevel.ControlledBy(_levelSwitch)
			.WriteTo
			.Sink(new DebugWriteLineSink())
			.CreateLogger();
	}

	public void ChangeLogLevel(LogEventLevel level)
	{
		_levelSwitch.MinimumLevel = level;
	}

	public void ChangeLogLevelCom(LogEventLevel level)
	{
		_levelSwitch.MinimumLevel = level;
	}

	public void DefaultLogLevel()
	{
		_levelSwitch.MinimumLevel = _defaultLogLevel;
	}

	private sealed class DebugWriteLineSink : ILogEventSink
	{
		public void Emit(LogEvent logEvent)
		{
			ArgumentNullException.ThrowIfNull(logEvent);
			// Each event becomes one line: the timestamp with milliseconds and UTC offset, the
			// full level name in brackets (the g format prints names such as Warning), then the
			// rendered message. Any exception follows on new lines as its ToString text.
			string message = $"{logEvent.Timestamp:yyyy-MM-dd HH:mm:ss.fff zzz} [{logEvent.Level:g}] {logEvent.RenderMessage()}";
			if (logEvent.Exception != null)
			{
				message = message + Environment.NewLine + logEvent.Exception;
			}

			Debug.WriteLine(message);
		}
	}
}
