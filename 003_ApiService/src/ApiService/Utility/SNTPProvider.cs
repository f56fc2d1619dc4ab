using System;
using System.Net.Sockets;

namespace ApiService.Utility
{
    /// <summary>
    /// The time from a time server (SNTP, RFC 4330). The server is a setting: the environment
    /// variable SNTP_SERVER (host name or address); without it no time is asked for and the call
    /// fails.
    /// </summary>
    public static class SNTPProvider
    {
        public const string SNTP_SERVER_SETTING = "SNTP_SERVER";

        const int SNTP_PORT = 123;
        const uint SECONDS_1900_TO_1970 = 2208988800u;

        /// <summary>
        /// Seconds since 1970-01-01 UTC as the server gives them; false when no server is set or
        /// it doesn't answer within 3 seconds.
        /// </summary>
        public static bool SNTPCurrentTimestampUnixSeconds(out uint secs)
        {
            secs = 0;
            string server = Environment.GetEnvironmentVariable(SNTP_SERVER_SETTING);
            if (string.IsNullOrWhiteSpace(server))
                return false;

            try
            {
                byte[] request = new byte[48];
                request[0] = 0x23; // LI 0, version 4, mode 3 (client)

                using var udp = new UdpClient();
                udp.Client.ReceiveTimeout = 3000;
                udp.Connect(server.Trim(), SNTP_PORT);
                udp.Send(request, request.Length);

                System.Net.IPEndPoint remote = null;
                byte[] reply = udp.Receive(ref remote);
                if (reply.Length < 48)
                    return false;

                // Transmit timestamp: seconds since 1900, big-endian, at bytes 40..43.
                uint seconds1900 = (uint)(reply[40] << 24 | reply[41] << 16 | reply[42] << 8 | reply[43]);
                if (seconds1900 < SECONDS_1900_TO_1970)
                    return false;

                secs = seconds1900 - SECONDS_1900_TO_1970;
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
