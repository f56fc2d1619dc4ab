namespace ApiService.Utility
{
    /// <summary>
    /// Values 1 and 2 have no member, so casting them yields an unnamed value.
    /// </summary>
    public enum e_ApiUserType
    {
        ANALYZER = 0,
        IOT = 3,
        PM4 = 4
    }
}
