using System.Collections.Generic;
using AASW15.Models;

namespace AASW15.ViewModels
{
    /// <summary>
    /// Navigation info for the analyzer's memory (import) page: whether it was opened from the
    /// archive, and the app's J1 customers to match the analyzer's records against.
    /// </summary>
    public class AnalysesImportInfo
    {
        public AnalysesImportInfo(bool fromArchive, IEnumerable<TabCustomer> appJ1Clients)
        {
            FromArchive = fromArchive;
            AppJ1Clients = appJ1Clients;
        }

        public bool FromArchive { get; }

        public IEnumerable<TabCustomer> AppJ1Clients { get; }
    }
}
