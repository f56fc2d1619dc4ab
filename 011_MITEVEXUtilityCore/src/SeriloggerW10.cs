/*
 * Builds Serilog loggers that send application and communication events to one rolling file sink,
 * with each group held to its own minimum level. The same output goes to
 * Microsoft.Extensions.Logging through Provider and Factory. Those two wrap one logger, which is
 * made lazily on first use. The Change and Default methods move the shared level switches.
 */
using System;
using System.IO;
using MITEVEX.Utility.Core;
using Microsoft.Extensions.Logging;
using Serilog;
using Serilog.Core;
using Serilog.Events;
using Serilog.Extensions.Logging;

namespace SW.Log.W10
{
    /// <summary>
    /// Desktop logger creator: writes the log and the com-log files given by name into the given
    /// log directory (same rolling sink as WindowsUserLogDirectorySerilogCreator), with one level for
    /// the application log and one for the communication log, and hands the same output to
    /// Microsoft.Extensions.Logging through Provider() and Factory().
    /// </summary>
    public sealed class SeriloggerW10 : ISerilogCreator
    {
        private readonly LoggingLevelSwitch _levelSwitch;
        private readonly LoggingLevelSwitch _levelSwitchCom;
        /// <summary>
        /// The root switch is kept at the lower, more verbose of the two group levels, so the top
        /// logger lets through every event either sub-logger could want. Each sub-logger then
        /// applies its own switch.
        /// </summary>
        private readonly LoggingLevelSwitch _levelSwitchRoot;
        private readonly LogEventLevel _defaultLogLevel;
        private readonly LogEventLevel _defaultLogLevelCom;
        private readonly WindowsUserLogDirectorySerilogCreator.RollingFileSink _sink;
        private Serilog.ILogger _Shared;

        public SeriloggerW10(
            string prefix,
            string logDirectory,
            string logFile,
            string logComFile,
            LogEventLevel defaultLogLevel,
            LogEventLevel defaultLogLevelCom,
            string databaseFullPath,
            bool singleFileFlat,
            long fileSizeLimit = 10 * 1024 * 1024,
            int fileCountLimit = 7)
        {
            _defaultLogLevel = defaultLogLevel;
            _defaultLogLevelCom = defaultLogLevelCom;
            _levelSwitch = new LoggingLevelSwitch(defaultLogLevel);
            _levelSwitchCom = new LoggingLevelSwitch(defaultLogLevelCom);
            // With application Information and com Debug the root is Debug. A Debug event carrying
            // COM passes both stages; a Debug event without COM passes the root and is then
            // dropped by the application sub-logger.
            _levelSwitchRoot = new LoggingLevelSwitch(Min(defaultLogLevel, defaultLogLevelCom));

            Prefix = prefix;
            SingleFileFlat = singleFileFlat;
            FileSizeLimit = fileSizeLimit;
            FileCountLimit = fileCountLimit;

            Folder = logDirectory;
            // Creates the folder when it is missing and does nothing when it exists, so the sink
            // can open its files inside it.
            Directory.CreateDirectory(Folder);

            File = logFile;
            FileCom = logComFile;
            FullPath = Path.Combine(Folder, File);
            FullPathCom = Path.Combine(Folder, FileCom);
            DatabaseFullPath = databaseFullPath;

            // The size and count limits, 10 MiB and 7 files by default, are only passed through to
            // the sink here.
            _sink = new WindowsUserLogDirectorySerilogCreator.RollingFileSink(FullPath, FileSizeLimit, FileCountLimit, FullPathCom, SingleFileFlat);
        }

        public long FileSizeLimit { get; }

        public int FileCountLimit { get; }

        /// <summary>
        /// Reports the application level only; the com level has no getter.
        /// </summary>
        public LogEventLevel LogLevel => _levelSwitch.MinimumLevel;

        public string Prefix { get; }
        public string Folder { get; }
        public string File { get; }
        public string FileCom { get; }
        public string FullPath { get; }
        public string FullPathCom { get; }
        public string DatabaseFullPath { get; }
        public bool SingleFileFlat { get; }

        /// <summary>
        /// Events carrying the "COM" property follow the com level, the others the application level.
        /// </summary>
        public Serilog.ILogger Create()
        {
            // Each call builds a new logger, but all of them share the three switches and the one
            // sink instance, so a level change reaches every logger already handed out. The two
            // sub-loggers split events on whether they carry a COM property, so each event reaches
            // the sink at most once.
            return new LoggerConfiguration()
                .MinimumLevel.ControlledBy(_levelSwitchRoot)
                .WriteTo.Logger(lc => lc
                    .MinimumLevel.ControlledBy(_levelSwitch)
                    .Filter.ByExcluding(e => e.Properties.ContainsKey("COM"))
                    .WriteTo.Sink(_sink))
                .WriteTo.Logger(lc => lc
                    .MinimumLevel.ControlledBy(_levelSwitchCom)
                    .Filter.ByIncludingOnly(e => e.Properties.ContainsKey("COM"))
                    .WriteTo.Sink(_sink))
                .CreateLogger();
        }

        public ILoggerProvider Provider()
        {
            // The false argument keeps disposing the provider from disposing the shared logger;
            // the factory below does the same.
            return new SerilogLoggerProvider(Shared(), false);
        }

        public ILoggerFactory Factory()
        {
            return new SerilogLoggerFactory(Shared(), false);
        }

        public void ChangeLogLevel(LogEventLevel level)
        {
            _levelSwitch.MinimumLevel = level;
            // The root is recomputed from both current levels, so changing one group never hides
            // events the other group still wants.
            _levelSwitchRoot.MinimumLevel = Min(_levelSwitch.MinimumLevel, _levelSwitchCom.MinimumLevel);
        }

        public void ChangeLogLevelCom(LogEventLevel level)
        {
            _levelSwitchCom.MinimumLevel = level;
            _levelSwitchRoot.MinimumLevel = Min(_levelSwitch.MinimumLevel, _levelSwitchCom.MinimumLevel);
        }

        public void DefaultLogLevel()
        {
            _levelSwitch.MinimumLevel = _defaultLogLevel;
            _levelSwitchCom.MinimumLevel = _defaultLogLevelCom;
            _levelSwitchRoot.MinimumLevel = Min(_defaultLogLevel, _defaultLogLevelCom);
        }

        private Serilog.ILogger Shared()
        {
            // Built on the first call and reused after it, so Provider and Factory feed the same
            // pipeline.
            return _Shared ??= Create();
        }

        private static LogEventLevel Min(LogEventLevel a, LogEventLevel b)
        {
            // LogEventLevel runs from Verbose up to Fatal, so the smaller value is the more
            // verbose level.
            return a < b ? a : b;
        }
    }
}
