namespace sw.j1grpc.Core
{
    /// <summary>
    /// Steps of a J1 analyzer software update (AnalyzerSoftwareUpdate.Status).
    /// </summary>
    public enum e_SwUpdateStatus
    {
        IDLE,
        CHECK_IP,
        NEEDS_RECONNECT,
        START,
        SW_UPLOADING,
        REBOOTING,
        SW_UPDATED,
        FAILED,

        Idle = IDLE,
        Completed = SW_UPDATED,
        Failed = FAILED,
    }
}
