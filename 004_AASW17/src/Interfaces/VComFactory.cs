using System.Threading.Tasks;
using MITEVEX.VCom;
using MITEVEX.BLE.W10;
using MITEVEX.VComSerial;
using MITEVEX.VComOverBle;

using AASW15.Interfaces;
using AASW15.Services;
using AASW17.Services;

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

        /// <summary>
        /// The analyzer service for a link the shared library can't serve by itself: the J1
        /// analyzer reached over gRPC (VComGrpc) gets the desktop JGrpcAnalyzerService. Any other
        /// link returns null.
        /// </summary>
        public AnalyzerService? BuildAnalyzerService(SessionService sessionService, IVCom vcom)
        {
            return vcom is VComGrpc grpc ? new JGrpcAnalyzerService(sessionService, grpc) : null;
        }

        /// <summary>
        /// The J1 on the USB network: the first RNDIS address remapped to the analyzer's, its gRPC
        /// ping, and the update reboot sent to it.
        /// </summary>
        public string? GetJ1AnalyzerIPFirstOrDefault() => VComGrpc.GetRNDISIPFirstOrDefault();

        public Task<bool> J1AnalyzerIsConnectedViaGrpc(string ipJ1) => VComGrpc.GrpcPingTest(ipJ1);

        public Task<bool> J1AnalyzerSoftwareUpdate(string ipJ1) => VComGrpc.RunSoftwareUpdate(ipJ1, new sw.j1grpc.RebootRequest { Update = true });
    }
}
