/*
 * Describes a factory for Serilog loggers, along with the file locations, size and count limits,
 * and minimum-level controls that implementations expose for the loggers they build.
 */
using Serilog;
using Serilog.Events;

namespace MITEVEX.Utility.Core
{
    public interface ISerilogCreator
    {
        long FileSizeLimit { get; }

        int FileCountLimit { get; }

        ILogger Create();

        void ChangeLogLevel(LogEventLevel level);
        void ChangeLogLevelCom(LogEventLevel level);
        void DefaultLogLevel();

        LogEventLevel LogLevel { get; }
        string Prefix { get; }
        string Folder { get; }
        string File { get; }
        string FileCom { get; }
        string FullPath { get; }
        string FullPathCom { get; }
        string DatabaseFullPath { get; }
        bool SingleFileFlat { get; }
    }
}
