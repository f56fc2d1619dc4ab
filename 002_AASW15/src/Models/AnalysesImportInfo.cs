using System.Collections.Generic;

namespace AASW15.Models
{
    /// <summary>
    /// Navigation parameter of the analyses import page: whether it was opened from the archive,
    /// and the app's customers already linked to a J1 customer (null makes the page read them from
    /// the memories).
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
