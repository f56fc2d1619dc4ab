/*
 * Builds Serilog loggers that write plain-text lines into a Logs folder under the user's local
 * application data, rotating each file by size. The constructor validates its arguments, fixes
 * every path and creates the folder. Create then wires one shared LoggingLevelSwitch and a new
 * RollingFileSink into each logger, so later level changes reach every logger already built. The
 * sink formats each event, picks the main or COM file, and under a process-wide lock rotates that
 * file before appending.
 */
using System;
using System.IO;
using Serilog;
using Serilog.Core;
using Serilog.Events;

namespace MITEVEX.Utility.Core
{
    public sealed class WindowsUserLogDirectorySerilogCreator : ISerilogCreator
    {
        private readonly LoggingLevelSwitch _levelSwitch;
        private readonly LogEventLevel _defaultLogLevel;

        /// <summary>
        /// Rejects null or whitespace names and non-positive limits before any path is built; with
        /// the defaults the files are app.log and app.com.log, each rotated at 10 * 1024 * 1024 =
        /// 10,485,760 bytes with 7 backups.
        /// </summary>
        public WindowsUserLogDirectorySerilogCreator(
            string applicationFolder = "MITEVEX.Utility.Core",
            string prefix = "app",
            LogEventLevel defaultLogLevel = LogEventLevel.Information,
            bool singleFileFlat = true,
            long fileSizeLimit = 10 * 1024 * 1024,
            int fileCountLimit = 7)
        {
            if (string.IsNullOrWhiteSpace(applicationFolder))
                throw new ArgumentException("Value cannot be null or whitespace.", nameof(applicationFolder));

            if (string.IsNullOrWhiteSpace(prefix))
                throw new ArgumentException("Value cannot be null or whitespace.", nameof(prefix));

            if (fileSizeLimit <= 0)
                throw new ArgumentOutOfRangeException(nameof(fileSizeLimit), "Value must be greater than zero.");

            if (fileCountLimit <= 0)
                throw new ArgumentOutOfRangeException(nameof(fileCountLimit), "Value must be greater than zero.");

            _defaultLogLevel = defaultLogLevel;
            _levelSwitch = new LoggingLevelSwitch(defaultLogLevel);

            Prefix = prefix;
            SingleFileFlat = singleFileFlat;
            FileSizeLimit = fileSizeLimit;
            FileCountLimit = fileCountLimit;

            Folder = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                applicationFolder,
                "Logs");

            // Created eagerly because File.AppendAllText in the sink creates a missing file but
            // not a missing directory.
            Directory.CreateDirectory(Folder);

            File = Prefix + ".log";
            FileCom = Prefix + ".com.log";
            FullPath = Path.Combine(Folder, File);
            FullPathCom = Path.Combine(Folder, FileCom);
            DatabaseFullPath = string.Empty;
        }

        public long FileSizeLimit { get; }

        public int FileCountLimit { get; }
        /// <summary>
        /// Read from the switch, so it reflects the most recent level change rather than the
        /// constructor value.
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
        /// Each call builds a separate logger and sink, but all of them share _levelSwitch, so a
        /// level change applies to every logger this instance has created.
        /// </summary>
        public ILogger Create()
        {
            return new LoggerConfiguration()
                .MinimumLevel.ControlledBy(_levelSwitch)
                .WriteTo.Sink(new RollingFileSink(FullPath, FileSizeLimit, FileCountLimit, FullPathCom, SingleFileFlat))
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
            // Restores the level given to the constructor, Information unless overridden.
            _levelSwitch.MinimumLevel = _defaultLogLevel;
        }

        /// <summary>
        /// Writes each event synchronously on the calling thread, opening and closing the file for
        /// every message.
        /// </summary>
        internal sealed class RollingFileSink : ILogEventSink
        {
            private readonly string _appPath;
            private readonly string _comPath;            
            private readonly long _fileSizeLimit;
            private readonly int _fileCountLimit;
            private readonly bool _singleFileFlat;
            private static readonly object _sync = new();

            public RollingFileSink(string appPath, long fileSizeLimit, int fileCountLimit, string comPath, bool singleFileFlat)
            {
                _appPath = appPath;
                _fileSizeLimit = fileSizeLimit;
                _fileCountLimit = fileCountLimit;

                _comPath = comPath;
                _singleFileFlat = singleFileFlat;
            }

            /// <summary>
            /// Events go to the COM file only when SingleFileFlat is false and the event carries a
            /// property named COM; in flat mode, or without that property, everything goes to the
            /// main file.
            /// </summary>
            public void Emit(LogEvent logEvent)
            {
                ArgumentNullException.ThrowIfNull(logEvent);

                //Determine which path to use based on the logEvent properties
                string nPath = (_singleFileFlat || !logEvent.Properties.ContainsKey("COM")) ? _appPath : _comPath;

                // The timestamp keeps milliseconds and the UTC offset, followed by the level name
                // in brackets and the rendered template; an exception's full text follows on the
                // next lines.
                var message =
                    $"{logEvent.Timestamp:yyyy-MM-dd HH:mm:ss.fff zzz} [{logEvent.Level}] {logEvent.RenderMessage()}";

                if (logEvent.Exception != null)
                    message += Environment.NewLine + logEvent.Exception;

                // The lock keeps rotation and append together for every sink in this process; other
                // processes writing the same file are not covered.
                lock (_sync)
                {
                    // Rotation runs before the append, so the size check sees the file as earlier
                    // writes left it; a file can pass the limit by one message and is rotated on
                    // the next write.
                    RotateIfNeeded(nPath);
                    System.IO.File.AppendAllText(nPath, message + Environment.NewLine);
                }
            }

            private void RotateIfNeeded(string path)
            {
                var info = new FileInfo(path);
                // A missing file or one still under the limit is left alone; a file exactly at the
                // limit is rotated.
                if (!info.Exists || info.Length < _fileSizeLimit)
                    return;

                // Shifts backups up from the oldest slot: with a limit of 7, path.6 replaces
                // path.7, dropping the old one, then .5 moves to .6, down to .1 moving to .2; with
                // a limit of 1 the loop does nothing.
                for (var i = _fileCountLimit - 1; i >= 1; i--)
                {
                    var source = $"{path}.{i}";
                    var target = $"{path}.{i + 1}";

                    if (System.IO.File.Exists(target))
                        System.IO.File.Delete(target);

                    if (System.IO.File.Exists(source))
                        System.IO.File.Move(source, target);
                }

                var firstBackup = path + ".1";
                if (System.IO.File.Exists(firstBackup))
                    System.IO.File.Delete(firstBackup);

                // The live file becomes path.1, so the next append starts a new empty file;
                // rotation numbers backups from .1 up to .fileCountLimit.
                System.IO.File.Move(path, firstBackup);
            }
        }
    }
}
