/*
 * Byte codes naming IoT message kinds: Api invite and device events from 10, v1 device data from
 * 20.
 */
using ApiService.Utility;
using MITEVEX.Lang;


namespace ApiService.Models
{
    public enum e_IotMessageType : byte
    {
        Undefined,

        ApiGuestInviteSent = 10,
        ApiGuestInviteAccepted = 11,

        ApiDeviceAssociate = 12,
        ApiDeviceDelete = 13,
        ApiDeviceEdit = 14,

        DeviceMeasures = 20,       // IOT v1
        DeviceParameters = 21,     // IOT v1
    }
}
