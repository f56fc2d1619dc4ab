namespace ApiService.Utility;

// MUST match the off-server-side DB ENUM exactly.
// The MySQL ENUM is 0-based and stores the index — never reorder or insert mid-list.
public enum e_Severity : byte
{
    Feature    = 0,
    Improvement = 1,
    Bugfix     = 2,
    Recall     = 3,
    /// <summary>
    /// MAX_SEVERITY is 4, one past Recall, so it counts the stored values.
    /// </summary>
    MAX_SEVERITY
}
