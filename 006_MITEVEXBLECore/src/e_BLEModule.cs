/*
 * Identifies BLE module hardware by a byte code. The second group are aliases that share values:
 * AtwJ1 equals ATWILC3000 (0x03) and ESP32AnalyzerJ2 equals ESP32_Chemist (0x04), so both names
 * compare equal.
 */
namespace MITEVEX.BLE.Core {
//===============================================================================================
// Defines
//===============================================================================================
public enum e_BLEModule : byte {
		Unknown				= 0x00,
		BlueModSR			= 0x01,
		BlueModS50			= 0x02,
		ATWILC3000			= 0x03,
		ESP32_Chemist		= 0x04,
		ESP32_J1			= 0x05,
		ESP32_Gas			= 0x06,
		ESP32_Printer		= 0x07,

		Telit_SR			= BlueModSR,
		Telit_S50			= BlueModS50,
		AtwJ1				= ATWILC3000,
		ESP32AnalyzerJ1		= ESP32_J1,
		ESP32AnalyzerJ2		= ESP32_Chemist
	}
}
