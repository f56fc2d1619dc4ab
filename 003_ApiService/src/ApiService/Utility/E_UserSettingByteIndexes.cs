/*
 * Setting byte positions: integrations at index 0, customization at 1.
 */
namespace ApiService.Utility
{
    public enum e_UserSettingByteIndexes
    {
        UserIntegrations = 0,
        UserCustomization = 1,
    }
}
