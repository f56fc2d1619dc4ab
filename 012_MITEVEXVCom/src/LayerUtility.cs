/*
 * Chooses a link layer from a device name by testing prefixes in a fixed order, and gives
 * per-layer scan, connect and ping timeouts plus shared write constants.
 */
using System;

namespace MITEVEX.VCom
{
    public static class LayerUtility
    {
        // Timeouts
        #region Timeouts

        public const int COMM_TIMEOUT_WRITE_MS = 3000;
        public const int COMM_WRITE_RETRIES = 3;
        public const int COMM_SESSION_MULTIPACKET_SEND_RETRIES = 4;

        #endregion

        public static e_VComLayer Detect(string deviceName)
        {
            // these strings must be in upper/US culture.
            string ns = deviceName?.ToUpperInvariant();

            // Null or empty names fall to the serial layer, as do port names such as "COM3".
            if (string.IsNullOrEmpty(ns) || ns.StartsWith("COM"))
            {
                return e_VComLayer.Usb;
            }
            else if (ns.StartsWith("W"))
            {
                return e_VComLayer.BleSPP;
            }
            else if (ns.StartsWith("NOVO"))
            {
                return e_VComLayer.GrpcOverBle;
            }
            // A J1 is reached at its network address: its USB network's "192..." or any IPv4 address.
            else if (ns.StartsWith("192") || (ns.Split('.').Length == 4 && System.Net.IPAddress.TryParse(ns, out _)))
            {
                return e_VComLayer.Grpc;
            }
            // Any name matching none of the tests above gets TIO over BLE.
            return e_VComLayer.BleTIO;
        }

        public static int ScanTimeoutMS(e_VComLayer layer)
        {
            if (layer == e_VComLayer.Usb) return 1000;
            return 10000;
        }

        public static int ConnectTimeoutMS(e_VComLayer layer)
        {
            if (layer == e_VComLayer.Usb) return 5000;
            return 20000;
        }

        /// <summary>
        /// Usb and Grpc get 500 ms; every other layer gets 1000 ms.
        /// </summary>
        public static int PingTimeoutMS(e_VComLayer layer)
        {
            if (layer == e_VComLayer.Usb || layer == e_VComLayer.Grpc) return 500;
            return 1000;
        }
    }
}
