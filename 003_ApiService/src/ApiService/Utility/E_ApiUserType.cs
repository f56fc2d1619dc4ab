namespace ApiService.Utility
{
    /// <summary>
    /// Values 1 and 2 have no member, so casting them yields an unnamed value.
    /// </summary>
    public enum e_ApiUserType
    {
        ANALYZER = 0,
        IOT = 3,
        PM4 = 4,

        /// <summary>
        /// The name the analyzer app's account page loads with: the analyzer account, as it signs in
        /// on the ANALYZER route.
        /// </summary>
        NotENG = ANALYZER
    }
}
