/*
 * Exposes the same BLE-backed virtual port as its base, but reports the GRPC_OVER_BLE layer, which
 * sets the timeouts used by IsAlive and IsPingable.
 */
using MITEVEX.BLE.Core;
using MITEVEX.VCom;

namespace MITEVEX.VComOverBle
{
    /// <summary>
    /// Socket BLE
    /// </summary>
    public class VComGrpcOverBLE : VComOverBLE
    {
        public VComGrpcOverBLE(IBleManager bleManager) : base(bleManager)
        {
        }

        public override e_VComLayer Layer => e_VComLayer.GRPC_OVER_BLE;
    }
}
