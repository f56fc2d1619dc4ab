/*
 * Tracks the manager lifecycle from PowerOff to Error. PowerOff is 0, so an unset e_BLEStatus
 * field reads as PowerOff.
 */
namespace MITEVEX.BLE.Core {
//===============================================================================================
// Defines
//===============================================================================================
public enum e_BLEStatus
	{
		PowerOff			= 0x00,
		Idle				= 0x01,
		Scanning			= 0x02,
		Connecting			= 0x03,
		Connected			= 0x04,
		Error				= 0x05
	}
}
