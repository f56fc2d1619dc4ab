using System.Runtime.CompilerServices;

#pragma warning disable IDE1006   // To disable errors for use of '_' in names


namespace ApiService
{
    /// <summary>
    /// ProjectId.
    ///'any device' can be allocated to 'a customer's project' which is created
    ///for all or one of the customers
    ///Hence 'NONE' means NOT ASSOCIATED to any customer project
    /// </summary>
    public enum e_AppProjectId : byte
    {
        /// <summary>
        /// This null value means NOT IOT ASSOCIATED
        /// </summary>
        NONE = 0,
        /// <summary>
        /// This value means IOT ASSOCIATED to the SMART PROJECT - "apph"
        /// </summary>
        GALRELIA_SMART = 1,
        /// <summary>
        /// This value means IOT ASSOCIATED to the ANALYSIS PROJECT - "apha"
        /// </summary>
        GALRELIA_SMART_ANALYSIS = 2,
        /// <summary>
        /// The default project of a Manager used before Init.
        /// </summary>
        Normevo = 3,
        /// <summary>
        /// The desktop device-support program (analyzer PC software).
        /// </summary>
        DEVICE_SUPPORT = 4,
    }
}

#pragma warning restore IDE1006   // restore warnings for use of '_' in names
