/*
 * Holds the fixed numbers and GATT UUID strings that the BLE layer shares: ATT size limits,
 * service and characteristic UUIDs for each module family, and Telit TIO timeout and credit
 * values. ModuleUtility exposes every internal UUID here, while the sizes, timeouts and credits
 * are public.
 */
namespace MITEVEX.BLE.Core
{
    public static class Constants
	{
		public const int ATT_MTU_SIZE_MAX = 514;
		public const int ATT_MTU_SIZE_S50 = 158;
		public const int ATT_MTU_SIZE_MIN = 23;
		public const int ATT_HEADER_SIZE = 3;
		/// <summary>
		/// Equals ATT_MTU_SIZE_MIN minus ATT_HEADER_SIZE: 23 - 3 = 20 bytes of payload.
		/// </summary>
		public const int ATT_PAYLOAD_SIZE_MIN = 20;

		internal const string ATW_J1_SERVICE_UUID = "00000001-b47c-11eb-8529-0242ac130003";
		internal const string ATW_J1_CH_TXRX_UUID = "00000002-b47c-11eb-8529-0242ac130003";

		/// <summary>
		/// Built on the Bluetooth base UUID. The _SHORT form is its 16-bit part in uppercase
		/// (0000a002 becomes A002), and ModuleUtility upper-cases input before comparing it with a
		/// short form.
		/// </summary>
		internal const string ESP32_ANALYZER_SERVICE_UUID = "0000a002-0000-1000-8000-00805f9b34fb";
		internal const string ESP32_ANALYZER_SERVICE_UUID_SHORT = "A002";
		//ESP32 Analyzer CH_TX stands for TX (from ESP32 to APP)
		internal const string ESP32_ANALYZER_CH_TX_UUID = "0000c306-0000-1000-8000-00805f9b34fb";
		internal const string ESP32_ANALYZER_CH_TX_UUID_SHORT = "C306";
		//ESP32 Analyzer CH_RX stands for RX (from APP to ESP32)
		internal const string ESP32_ANALYZER_CH_RX_UUID = "0000c304-0000-1000-8000-00805f9b34fb";
		internal const string ESP32_ANALYZER_CH_RX_UUID_SHORT = "C304";

		internal const string TELIT_TIO_SERVICE_UUID = "0000fefb-0000-1000-8000-00805f9b34fb";
		internal const string TELIT_TIO_SERVICE_UUID_SHORT = "FEFB";
		/// <summary>
		/// The Telit channel UUIDs use a different suffix from the base UUID and have no short
		/// forms, so only the full strings exist for them.
		/// </summary>
		internal const string TELIT_TIO_CH_DTX_UUID = "00000002-0000-1000-8000-008025000000";
		internal const string TELIT_TIO_CH_DRX_UUID = "00000001-0000-1000-8000-008025000000";
		internal const string TELIT_TIO_CH_CTX_UUID = "00000004-0000-1000-8000-008025000000";
		internal const string TELIT_TIO_CH_CRX_UUID = "00000003-0000-1000-8000-008025000000";
		internal const string TELIT_TIO_CH_MTUTX_UUID = "0000000a-0000-1000-8000-008025000000";
		internal const string TELIT_TIO_CH_MTURX_UUID = "00000009-0000-1000-8000-008025000000";
		public const short WRITE_CRX_TIMEOUT_MS = 2000;
		public const short WRITE_MRX_TIMEOUT_MS = 2000;
		public const byte TIO_INITIAL_CREDITS_FOR_RECEIVE = 100;
		public const byte TIO_TRIGGER_CREDITS_FOR_RECEIVE = 50;

		/// <summary>
		/// It is written in uppercase because ModuleUtility.GasServiceUUID compares upper-cased
		/// input with this string without upper-casing the constant.
		/// </summary>
		internal const string ESP32_GAS_SERVICE_UUID = "0A756F73-8A1F-4A62-A2A4-162D03EA720C";
		internal const string ESP32_GAS_CH_RXTX_UUID = "B381A8F8-9314-6E97-1D49-DFC1A166B031";
		internal const string ESP32_GAS_CH_TX_MODBUSADDRESS_UUID = "21058BDE-B8EF-11ED-AFA1-0242AC120002";

		internal const string ESP32_PRINTER_SERVICE_UUID = "000018F0-0000-1000-8000-00805F9B34FB";
		internal const string ESP32_PRINTER_SERVICE_UUID_SHORT = "18F0";
		internal const string ESP32_PROINTER_CH_RX_UUID = "00002AF1-0000-1000-8000-00805F9B34FB";
		internal const string ESP32_PROINTER_CH_RX_UUID_SHORT = "2AF1";
	}
}
