/*
 * Log levels as separate bits, serial ones in the upper four; All sets all eight.
 */
namespace MITEVEX.Utility.Core
{
    public enum e_LogLevel
    {
        None = 0x00,
        Error = 0x01,
        Warning = 0x02,
        Info = 0x04,
        Debug = 0x08,
        SerialError = 0x10,
        SerialWarning = 0x20,
        SerialInfo = 0x40,
        SerialDebug = 0x80,
        All = 0xFF,
    }
}
