/*
 * Adds credit-based flow control to the BLE port for the TIO layer. Send credits start at 0 and
 * are granted by the peer through CreditsForSendReceived; WriteData spends one per MTU-sized
 * packet and waits when none are left. Receive credits start at 100, drop by one per notification,
 * and are topped up by requesting 100 more once they fall to 50. MTU and credit events also
 * restart the keep-alive timer. ResetCreditsCounters runs on construction and before every
 * connection, so no credits carry over.
 */
using MITEVEX.BLE.Core;
using MITEVEX.VCom;
using MITEVEX.Utility.Core;
using System;
using System.Diagnostics;
using System.Threading.Tasks;

namespace MITEVEX.VComOverBle
{
    public class VComTIOOverBLE : VComOverBLE
    {
        /// <summary>
        /// Counts the notifications this side has granted the peer; BleDataReceived compares it
        /// against 50.
        /// </summary>
        int _CreditForReceive;
        /// <summary>
        /// Times the wait for send credits. ConnectStop stops it, which ends any pending wait in
        /// WriteData at once.
        /// </summary>
        private Stopwatch _CreditForSendTimeout;

        /// <summary>
        /// The constructor takes an IBleTIOManager, so this cast holds until disposal sets the
        /// manager to null.
        /// </summary>
        private IBleTIOManager BleTIOManager => _BleManager as IBleTIOManager;

        public VComTIOOverBLE(IBleTIOManager bleManager) : base(bleManager)
        {
            BleTIOManager.MtuReceived = MtuReceived;
            BleTIOManager.CreditsForSendReceived = CreditsForSendReceived;
            ResetCreditsCounters();
        }

        protected override void Dispose(bool disposing)
        {
            if (_Disposed) return;

            if (disposing)
            {
                _CreditForSendTimeout?.Stop();
                _CreditForSendTimeout = null;
            }

            base.Dispose(disposing);
        }

        public override e_VComLayer Layer => e_VComLayer.TIO;

        public override int ConnectStart(string deviceName, int scanTimeoutMs, int connectTimeoutMs, int serialPortRWTimeoutMs = 0)
        {
            ResetCreditsCounters();
            return base.ConnectStart(deviceName, scanTimeoutMs, connectTimeoutMs, serialPortRWTimeoutMs);
        }

        public override void ConnectStop()
        {
            _CreditForSendTimeout?.Stop();
            base.ConnectStop();
        }

        /// <summary>
        /// Unlike the base, packets are plain MTU slices with no split, pause or retry. A failed
        /// write returns 0 at once. Waiting more than 6000 ms without a credit throws, as does
        /// ConnectStop stopping the stopwatch during the wait.
        /// </summary>
        public override async Task<int> WriteData(byte[] command)
        {
            int mtu = BleTIOManager.MTU;
            int packtsCount = command.Length / mtu + (command.Length % mtu > 0 ? 1 : 0);

            for (int i = 0; i < packtsCount; i++)
            {
                int start = i * mtu;
                int packtLen = Math.Min(mtu, command.Length - start);
                byte[] packt = new Byte[packtLen];
                Array.Copy(command, start, packt, 0, packtLen);

                _CreditForSendTimeout = Stopwatch.StartNew();
                while (BleTIOManager.CreditForSend <= 0 && _CreditForSendTimeout.IsRunning && _CreditForSendTimeout.ElapsedMilliseconds < 6000)
                    System.Threading.Thread.Sleep(50);
                _CreditForSendTimeout.Stop();

                // The credit is decremented before the write, so a failed write still uses it up.
                if (BleTIOManager.CreditForSend > 0)
                {
                    VCOM_DS($"CreditForSend={BleTIOManager.CreditForSend} >>", packt);
                    BleTIOManager.CreditForSend--;
                    int wr = await _BleManager.WriteData(packt, 500);
                    if (wr == 0)
                    {
                        VCOM_W("error writing packet " + i);
                        return 0;
                    }
                }
                else
                    throw new Exception("Insufficient credits for send. Waited " + _CreditForSendTimeout.ElapsedMilliseconds + "ms");
            }
            return command.Length;
        }

        private void ResetCreditsCounters()
        {
            BleTIOManager.CreditForSend = 0;
            _CreditForReceive = 100;
        }

        /// <summary>
        /// Writes the MTU the manager reported back through WriteMTU; only the result is logged.
        /// </summary>
        private void MtuReceived(int mtu)
        {
            VCOM_D("MTU to update to " + mtu);
            int wr = BleTIOManager.WriteMTU(mtu);
            _KeepAliveTimer.Restart();
            VCOM_D("MTU updated, result=" + wr);
        }

        /// <summary>
        /// Peer grants add to the send counter that WriteData polls.
        /// </summary>
        private void CreditsForSendReceived(byte credits)
        {
            VCOM_D(BleTIOManager.CreditForSend + "+" + credits + "=" + (BleTIOManager.CreditForSend + credits));
            BleTIOManager.CreditForSend += credits;
            _KeepAliveTimer.Restart();
        }

        /// <summary>
        /// The counter is decremented before the frame logic, and a request is made once it reaches
        /// 50. Starting from 100, the 50th notification triggers WriteCredits(100), and a 0 result
        /// raises the counter to 150. A failed request is logged and tried again on the next
        /// notification, since the counter stays at or below 50.
        /// </summary>
        protected override void BleDataReceived(byte[] data)
        {
            // Notifica da BLE per creditForReceive
            if (_CreditForReceive <= 0)
                VCOM_W("Negative CreditsForReceive=" + _CreditForReceive);
            _CreditForReceive--;
            base.BleDataReceived(data);
            VCOM_D($"CreditForReceive={_CreditForReceive} for {data.Length}");
            if (_CreditForReceive <= 50)
            {
                try
                {
                    VCOM_D("Requiring " + (byte)100 + " 'credits for receive'...");
                    int credits = BleTIOManager.WriteCredits(100);
                    if (credits == 0)
                    {
                        VCOM_D("Required sucessfully " + (byte)100 + " credits");
                        _CreditForReceive += 100;
                    }
                    else
                        throw new Exception("WriteCredits()=" + credits);
                }
                catch (Exception ex)
                {
                    VCOM_E("Required " + (byte)100, ex);
                }
            }
        }



        /// <summary>
        /// These overrides only change the default caller names. The caller argument is passed on,
        /// so the base prefix still names the original calling method.
        /// </summary>
        protected override void VCOM_DS(string message, byte[] pack = null, [System.Runtime.CompilerServices.CallerMemberName] string caller = "VCOM_TIOBLE_DS")
        {
            base.VCOM_DS(message, pack, caller);
        }
        protected override void VCOM_D(string message, [System.Runtime.CompilerServices.CallerMemberName] string caller = "VCOM_TIOBLE_D")
        {
            base.VCOM_D(message, caller);
        }
        protected override void VCOM_E(string message, Exception ex = null, [System.Runtime.CompilerServices.CallerMemberName] string caller = "VCOM_TIOBLE_E")
        {
            base.VCOM_E(message, ex, caller);
        }
        protected override void VCOM_W(string message, [System.Runtime.CompilerServices.CallerMemberName] string caller = "VCOM_TIOBLE_W")
        {
            base.VCOM_W(message, caller);
        }
    }
}
