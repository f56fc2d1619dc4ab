/*
 * Ushort diagnostic codes. WifiRescanEnable is 3, the two lower bits together.
 */
namespace ApiService.Utility
{
    public enum e_GCWDiagnosticCommand : ushort
    {
        CertsSoftReset = 1 << 0,
        WifiRescanDisable = 1 << 1,
        WifiRescanEnable = 3
    }
}
