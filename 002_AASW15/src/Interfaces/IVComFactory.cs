using MITEVEX.VCom;

namespace AASW15.Interfaces
{
    public interface IVComFactory
    {
        /// <summary>
        /// The layer argument selects which IVCom is built.
        /// </summary>
        IVCom BuildVCom(e_VComLayer layer);
    }
}
