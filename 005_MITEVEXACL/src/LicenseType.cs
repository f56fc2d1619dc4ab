namespace MITEVEX.ACL
{
    /// <summary>
    /// The licence level as LicenseLevelManager keeps it (0 operator, 1 retailer, 2 manufacturer).
    /// NoLicense / OnlyDeviceInformation / Full are the names another version's callers use for
    /// the same three values.
    /// </summary>
    public enum LicenseType : byte
    {
        NoLicense = 0,
        Retailer = 1,
        Manufacturer = 2,

        OnlyDeviceInformation = Retailer,
        Full = Manufacturer,
    }
}
