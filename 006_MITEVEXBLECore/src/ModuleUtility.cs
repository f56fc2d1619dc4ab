/*
 * Maps each module family (ATW J1, ESP32 analyzer, Telit TIO, ESP32 gas, ESP32 printer) to the
 * UUID strings in Constants, and classifies advertised names and discovered service UUIDs.
 * Matching upper-cases the input and compares it by ordinal string equality with uppercase text,
 * so the checks ignore case. A null name or UUID throws NullReferenceException. The shortForIOS
 * switch picks the 16-bit short forms where a module has them.
 */
using System.Collections.Generic;

namespace MITEVEX.BLE.Core
{
	public static class ModuleUtility
	{
		/// <summary>
		/// This is a prefix test that ignores case: "Novo-12" becomes "NOVO-12" and returns true.
		/// </summary>
		public static bool AnalyzerIsJ1FromName(string bleName) => bleName.ToUpperInvariant().StartsWith("NOVO");

		/// <summary>
		/// Builds a new list on each call. With shortForIOS, only the Telit entry switches to
		/// "FEFB", and the other two entries stay full-length in both lists.
		/// </summary>
		public static List<string> AnalyzerModuleServicesGet(bool shortForIOS = false) =>
			shortForIOS ?
			new List<string>() { Constants.ATW_J1_SERVICE_UUID, Constants.ESP32_ANALYZER_SERVICE_UUID, Constants.TELIT_TIO_SERVICE_UUID_SHORT } :
			new List<string>() { Constants.ATW_J1_SERVICE_UUID, Constants.ESP32_ANALYZER_SERVICE_UUID, Constants.TELIT_TIO_SERVICE_UUID };

		public static bool AtwJ1ServiceUUID(string serviceUUID) => serviceUUID.ToUpperInvariant() == Constants.ATW_J1_SERVICE_UUID.ToUpperInvariant();
		public static string AtwJ1ChUUID() => Constants.ATW_J1_CH_TXRX_UUID;

		public static bool Esp32AnalyzerServiceUUID(string serviceUUID, bool shortForIOS = false) =>
			shortForIOS ? serviceUUID.ToUpperInvariant() == Constants.ESP32_ANALYZER_SERVICE_UUID_SHORT : serviceUUID.ToUpperInvariant() == Constants.ESP32_ANALYZER_SERVICE_UUID.ToUpperInvariant();

		public static string Esp32AnalyzerChTxUUID(bool shortForIOS = false) => shortForIOS ? Constants.ESP32_ANALYZER_CH_TX_UUID_SHORT : Constants.ESP32_ANALYZER_CH_TX_UUID;

		public static string Esp32AnalyzerChRxUUID(bool shortForIOS = false) => shortForIOS ? Constants.ESP32_ANALYZER_CH_RX_UUID_SHORT : Constants.ESP32_ANALYZER_CH_RX_UUID;

		public static bool TelitTIOServiceUUID(string serviceUUID, bool shortForIOS = false) =>
			shortForIOS ? serviceUUID.ToUpperInvariant() == Constants.TELIT_TIO_SERVICE_UUID_SHORT : serviceUUID.ToUpperInvariant() == Constants.TELIT_TIO_SERVICE_UUID.ToUpperInvariant();

		public static string TelitTIOChDTxUUID() => Constants.TELIT_TIO_CH_DTX_UUID;
		public static string TelitTIOChDRxUUID() => Constants.TELIT_TIO_CH_DRX_UUID;

		public static string TelitTIOChCTxUUID() => Constants.TELIT_TIO_CH_CTX_UUID;
		public static string TelitTIOChCRxUUID() => Constants.TELIT_TIO_CH_CRX_UUID;

		public static string TelitTIOChMtuTxUUID() => Constants.TELIT_TIO_CH_MTUTX_UUID;
		public static string TelitTIOChMtuRxUUID() => Constants.TELIT_TIO_CH_MTURX_UUID;

		/// <summary>
		/// Upper-cases the name once for each prefix test: "sa07" and "SR1" match, while "S50x"
		/// does not.
		/// </summary>
		public static bool GasIsSrFromName(string bleName) => bleName.ToUpperInvariant().StartsWith("SR") || bleName.ToUpperInvariant().StartsWith("SA");

		public static List<string> GasModuleServicesGet() => [Constants.ESP32_GAS_SERVICE_UUID];

		/// <summary>
		/// The constant gets no ToUpperInvariant because it is already written in uppercase, so
		/// lower-case input still matches.
		/// </summary>
		public static bool GasServiceUUID(string serviceUUID) => serviceUUID.ToUpperInvariant() == Constants.ESP32_GAS_SERVICE_UUID;
		public static string GasChRxTxUUID() => Constants.ESP32_GAS_CH_RXTX_UUID;
		public static string GasChTxModbusAddressUUID() => Constants.ESP32_GAS_CH_TX_MODBUSADDRESS_UUID;

		public static List<string> PrinterModuleServicesGet(bool shortForIOS = false) =>
			shortForIOS ? 
			[Constants.ESP32_PRINTER_SERVICE_UUID_SHORT] :
			[Constants.ESP32_PRINTER_SERVICE_UUID];

		/// <summary>
		/// With shortForIOS, "18f0" matches because the input is upper-cased and the short constant
		/// is uppercase. A full 128-bit UUID does not match in that mode.
		/// </summary>
		public static bool PrinterServiceUUID(string serviceUUID, bool shortForIOS = false) =>
			shortForIOS ?
			serviceUUID.ToUpperInvariant() == Constants.ESP32_PRINTER_SERVICE_UUID_SHORT :
			serviceUUID.ToUpperInvariant() == Constants.ESP32_PRINTER_SERVICE_UUID.ToUpperInvariant();

		public static string PrinterChRxUUID(bool shortForIOS = false) => shortForIOS ? Constants.ESP32_PROINTER_CH_RX_UUID_SHORT : Constants.ESP32_PROINTER_CH_RX_UUID;
	}
}
