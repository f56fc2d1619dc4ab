using System;
using System.Threading.Tasks;

namespace MITEVEX.VCom
{
    /// <summary>
    /// Link layer of a VCom. The extra names are the names other versions of the callers use for
    /// the same layer; LayerUtility.Detect, VComFactory.BuildVCom and each VCom's Layer agree on
    /// these values.
    /// </summary>
    public enum e_VComLayer : byte
    {
        None,
        Usb,
        BleTIO,
        Grpc,
        GrpcOverBle,
        BleSPP,
        BlePure,

        // Serial port (USB CDC or a Bluetooth SPP port): VComSerial.
        SERIAL = Usb,
        Serial = Usb,
        USB = Usb,
        UsbCDC = Usb,
        USBOverSerial = Usb,
        LAYER_VCOM = Usb,
        ANALYZERSW_K_IP = Usb,
        // Request framing of the K families over the serial link.
        COBS = Usb,
        DataLink = Usb,
        Hid = Usb,
        VComDirect = Usb,
        L7 = Usb,
        VCOM_LAYER_TCP = Usb,

        // Telit TIO over BLE: VComTIOOverBLE.
        TIO = BleTIO,
        BluetoothDL2 = BleTIO,
        LAYER_VCOM_OVER_BLE = BleTIO,
        ANALYZERSW_K_BT = BleTIO,

        // gRPC over IP: VComGrpc.
        GRPC = Grpc,
        WiFi = Grpc,
        vCom = Grpc,

        // gRPC over BLE: VComGrpcOverBLE.
        GRPC_OVER_BLE = GrpcOverBle,
        NovoSpp = GrpcOverBle,
        ANALYZERSW_J_BLE = GrpcOverBle,

        // Plain BLE (ESP32 modules): VComOverBLE.
        BLE = BleSPP,
        Ble = BleSPP,
        Bluetooth = BleSPP,
        GrpcDl2 = BleSPP,
        LAYER_VCOM_UTILITY = BleSPP,

        // BLE without the analyzer's serial framing (printer, blast frames).
        BlePrinter = BlePure,
        BleBlast = BlePure,
        SppUsb = BlePure
    }

    public enum e_VComStatus : byte
    {
        PowerOff,
        Idle,
        Scanning,
        Connecting,
        Connected,
        Error,

        Open = Connected,
        Closed = Idle,
        Disconnected = Idle,
        DISCONNECTED = Idle,
        NoBTPermission = PowerOff
    }

    public enum e_VComErrors : byte
    {
        None,
        Init,
        Scan,
        /// <summary>
        /// Explicit values from Connect on keep these codes fixed if members are inserted above
        /// them.
        /// </summary>
        Connect = 3,
        Write_op = 4,
        Read_op = 5,
        BleBondDevice,
        BleMissingCharacteristic,

        NONE = None,
        SUCCESS = None,
        ANDROID_BOND_NONE = BleBondDevice,
        MISSING_CHARACTERISTIC_ERROR = BleMissingCharacteristic
    }

    /// <summary>
    /// Results of ConnectStart other than 0 (started): 1 = device not found within the timeout,
    /// 2 = the link could not be opened.
    /// </summary>
    public enum e_VComReturns : int
    {
        TIMEOUT = 1,
        ERROR = 2
    }

    /// <summary>
    /// Common contract for every link layer. Per-layer default timeouts for ScanStart and
    /// ConnectStart come from LayerUtility.
    /// </summary>
    public interface IVCom
    {
        void DisposeDelegate();
        string Version { get; }
        e_VComLayer Layer { get; }
        e_VComStatus Status { get; }
        e_VComErrors Errors { get; }
        Action<e_VComStatus> StatusChanged { get; set; }
        int ScanStart(int scanTimeoutMs);
        void ScanStop();
        Action<string> DeviceFound { get; set; }
        string CurrentDevice { get; }
        int ConnectStart(string deviceName, int scanTimeoutMs, int connectTimeoutMs, int serialPortRWTimeoutMs);
        void ConnectStop();
        bool IsOpen { get; }
        bool IsAlive { get; }
        bool IsPingable { get; }
        void ClearBuffer();
        Task<int> WriteData(byte[] command);
        Action<byte[]> ReceivedData { get; set; }
        bool PrintBleSupported { get; }
    }
}
