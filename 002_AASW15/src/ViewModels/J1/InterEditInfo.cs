/*
 * Edit context for an intervention that passes every argument to SiteEditInfo and fixes the final
 * flag to false.
 */
using AASW15.Models;

namespace AASW15.ViewModels.J1;

public class InterEditInfo : SiteEditInfo
{
    public InterEditInfo(TabCustomer customer, TabSito sito, TabIntervento intervento, bool showBack, bool gotoArchive, bool showNext) 
        : base(customer, sito, intervento, showBack, gotoArchive, showNext, false)
    {
    }
}
