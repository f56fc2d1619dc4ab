/*
 * Lists BLE failure categories in one byte, with None as zero. ScanError and ConnectionError reuse
 * the values of Scan and Connect, so either name compares equal.
 */
namespace MITEVEX.BLE.Core {
//===============================================================================================
// Defines
//===============================================================================================
public enum e_BLEErrors : byte
    {
        None				= 0x00,
		Init				= 0x01,
		Scan				= 0x02,
		Connect				= 0x03,
		Write_op			= 0x04,
		Read_op				= 0x05,
		BondDevice			= 0x06,
		MissingCharacteristic = 0x07,

		ScanError			= Scan,
		ConnectionError		= Connect
}
}
