namespace ApiService.Utility
{
    // MUST match the off-server-side DB ENUM exactly.
    // The MySQL ENUM is 0-based and stores the index — never reorder or insert mid-list.
    public enum e_UpdatePolicy : byte
    {
        Mandatory   = 0,
        Recommended = 1,
        /// <summary>
        /// MAX_POLICY is 2, one past Recommended, so it counts the stored values.
        /// </summary>
        MAX_POLICY
    }
}
