/*
 * Defines two ordering choices, Name and Date, as e_AnalysisArchiveOrder.
 */
using MITEVEX.Utility.Core;
using AASW15.Models;
using AASW15.Models.Charts;
using AASW15.ViewModels;
using MimeKit;

namespace AASW17.DesignData
{
    public enum e_AnalysisArchiveOrder { Name, Date }
}
