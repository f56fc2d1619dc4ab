/*
 * Byte notification kinds, with 0 for None and 255 for Generic.
 */
namespace ApiService.Utility;

public enum e_NotificationId : byte
{
    None = 0,
    SentInvite = 1,
    BeagleAlarm = 2,
    AdminMessage = 3,
    Generic = 255,
}
