namespace EllaLio.Core.K2
{
    /// <summary>
    /// Values the K2 session passes to its requests.
    /// </summary>
    public static class Constants
    {
        /// <summary>The CRC addon of requests that carry none.</summary>
        public const string STRING_EMPTY = "";
    }
}
