using System;
using System.Threading.Tasks;

namespace MITEVEX.VCom
{
    public enum e_VComLayer : byte
    {
        None,
        Usb,
        BleTIO,
        Grpc,
        GrpcOverBle,
        BleSPP,
        BlePure
    }

    public enum e_VComStatus : byte
    {
        PowerOff,
        Idle,
        Scanning,
        Connecting,
        Connected,
        Error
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
        BleMissingCharacteristic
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
