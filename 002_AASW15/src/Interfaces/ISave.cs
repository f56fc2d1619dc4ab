/*
 * Supplies storage locations: a shareable path, the database path and the log directory.
 */
namespace AASW15.Interfaces;

public interface ISave
{
    string ShareablePath();

    string DatabasePath { get; }
    string LogDirectory { get; }
}
