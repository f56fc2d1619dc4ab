using MITEVEX.Utility.Core;
using AASW15.Culture;
using AASW15.Models;
using AASW15.Models.Measurements;
using AASW15.Models.Charts;
using AASW15.Models.DTO;
using AASW15.Models.DTOUI;
using AASW15.Models.DTOUI.ApiServices;
using AASW15.Models.DTOUI.Message;
using AASW15.Models.DTOUI.Navigation;
using AASW15.ViewModels;
using AASW15.Models.DTOUI.WrapperRef;
using AASW15.Models.DTOUI.Graph;
using MimeKit;
using MITEVEX.J1Comm.Base.Design;

namespace AASW17.DesignData
{
    /// <summary>
    /// This is the sort order for the analysis archive. Name is 0, so it is the default value.
    /// </summary>
    public enum e_AnalysisArchiveOrder { Name, Date }
}
