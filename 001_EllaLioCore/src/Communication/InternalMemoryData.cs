namespace EllaLio.Core.Communication
{
    /// <summary>
    /// Kind of a memory node in a records download, in its first byte.
    /// </summary>
    public enum InternalMemoryData : byte
    {
        MEMORY_DATA = 0,
        HEART_DATA = 1,
        CALCULATION_DATA = 2,
    }
}
