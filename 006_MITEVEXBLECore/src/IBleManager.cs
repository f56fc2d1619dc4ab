/*
 * Declares the manager contract: status, errors and change callbacks, scanning and connecting by
 * device name with millisecond timeouts, then writing bytes, receiving them through ReceivedData,
 * reading a Modbus address, and reporting MTU and features.
 */
using System;
using System.Threading.Tasks;

namespace MITEVEX.BLE.Core
{
    public interface IBleManager
	{
		void DisposeDelegate();

		string Version { get; }
		e_BLEStatus Status { get; }
		e_BLEErrors Errors { get; }
		Action<e_BLEStatus> StatusChanged { get; set; }
		int ScanStart(int scanTimeoutMs);
		void ScanStop();
		Action<string> DeviceFound { get; set; }

		string CurrentDevice { get; }
		int ConnectStart(string deviceName, int scanTimeoutMs, int connectTimeoutMs);
		void ConnectStop();
		int MTU { get; }
		Task<int> WriteData(byte[] data, int timeout = 500);
		Action<byte[]> ReceivedData { get; set; }
		Task<byte> ModbusAddressRead(int timeout = 500);
		e_BleFeatureSupport Features { get; }
	}
}
