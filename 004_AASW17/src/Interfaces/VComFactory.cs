using MITEVEX.VCom;
using MITEVEX.BLE.W10;
using MITEVEX.VComSerial;
using MITEVEX.VComOverBle;

using AASW15.Interfaces;

namespace AASW17.Interfaces
{
    public class VComFactory : IVComFactory
    {
        /// <summary>
        /// Each BLE-based layer gets a new manager per call. Unknown layers return null, so callers
        /// must check the result.
        /// </summary>
        public IVCom? BuildVCom(e_VComLayer layer)
        {
            return layer switch
            {
                e_VComLayer.SERIAL => new VComSerial(),
                e_VComLayer.TIO => new VComTIOOverBLE(new BleTIOManager()),
                e_VComLayer.BLE => new VComOverBLE(new BleManager()),
                e_VComLayer.GRPC => new VComGrpc(),
                e_VComLayer.GRPC_OVER_BLE => new VComGrpcOverBLE(new BleManager()),
                _ => null,
            };
        }
    }
}
