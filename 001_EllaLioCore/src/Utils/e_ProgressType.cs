namespace EllaLio.Core.Utils
{
    /// <summary>
    /// Kind of progress reported by the analyzer sessions and services. e_Normal (0) is "no
    /// progress to show": callers test a type against default(e_ProgressType). Lower-case and
    /// upper-case names used by other versions are aliases of the same value.
    /// </summary>
    public enum e_ProgressType
    {
        e_Normal = 0,
        Bootstrap,
        CONNECTING,
        Download,
        Fuels,
        Memory,
        MemoriesDownloadAll,
        ClassifySave,
        ProcessWithPercentage,
        Progressing,
        UpdateInProgress,
        RETRIEVING_ADP,
        RETRIEVING_DATA,
        J1_UPLOADING,
        PROSSA_UPLOADING,
        TRANSFER24_UPLOADING,
        list,
        load,
        upload,
        bootstrap = Bootstrap,
        DOWNLOAD = Download
    }
}
