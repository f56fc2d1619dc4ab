using System.Threading.Tasks;
using MITEVEX.VCom;

namespace AASW15.Interfaces
{
    public interface IVComFactory
    {
        /// <summary>
        /// The layer argument selects which IVCom is built.
        /// </summary>
        IVCom BuildVCom(e_VComLayer layer);

        /// <summary>
        /// The analyzer service for a link the shared services don't serve (null when none).
        /// </summary>
        Services.AnalyzerService BuildAnalyzerService(Services.SessionService sessionService, IVCom vcom) => null;

        /// <summary>
        /// The J1 analyzer on the USB network (gRPC): its address, whether it answers there, and the
        /// software update run on it (the program's gRPC link); a factory without that link finds none.
        /// </summary>
        string GetJ1AnalyzerIPFirstOrDefault() => null;
        Task<bool> J1AnalyzerIsConnectedViaGrpc(string ipJ1) => Task.FromResult(false);
        Task<bool> J1AnalyzerSoftwareUpdate(string ipJ1) => Task.FromResult(false);
    }
}
