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
        Services.AnalyzerService BuildAnalyzerService(Services.SessionService sessionService, IVCom vcom);
    }
}
