namespace ApiService.Utility
{
    // ***** IMPORTANT: UPDATE IsMemberOf method if modify this!!! *****
    public enum e_Role : byte
    {
        Customer = 0,       // No specific role.
        Admin = 1,          // Web-app Root
        Maintenance = 2,    // Web-app Custom Support
        ServiceCenter = 4,  // Native-app Service Center
        Newsletter = 8,     // Web-Admin Newsletter service
        /// <summary>
        /// Roles 1, 2, 4 and 8 are single bits. Root is 255, which has every bit set.
        /// </summary>
        Root = 255
    }
}
