/*
 * Holds the customer, site and intervention for a site edit page, plus whether a site-list button
 * shows. One constructor takes typed flags; the JSON constructor takes every flag as a string,
 * passes the shared ones to the base and parses the button flag itself.
 */
using AASW15.Models;

namespace AASW15.ViewModels.J1
{
  public class SiteEditInfo : AnalysisEditInfo
  {
    /// <summary>
    /// The base gets customer.Id, so a null customer throws here.
    /// </summary>
    public SiteEditInfo(TabCustomer customer, TabSito sito, TabIntervento intervento, bool showBack, bool gotoArchive, bool showNext, bool showSiteListButton) : base(customer.Id, showBack, gotoArchive, showNext)
    {
      this.Customer = customer;
      this.Sito = sito;
      this.Intervento = intervento;
      this.ShowSiteListButton = showSiteListButton;
    }

    [Newtonsoft.Json.JsonConstructor]
    public SiteEditInfo(TabCustomer customer, TabSito sito, TabIntervento intervento, string showSiteListButton, string creatingNewEmptyCustomer, string pageHeaderText, string memoryId, string showBack, string goToArchive, string showNext) : base(creatingNewEmptyCustomer, pageHeaderText, memoryId, showBack, goToArchive, showNext)
    {
      this.Customer = customer;
      this.Sito = sito;
      this.Intervento = intervento;
      // Text that does not parse, such as null or "yes", leaves ShowSiteListButton false.
      if (bool.TryParse(showSiteListButton, out var result))
      {
        this.ShowSiteListButton = result;
      }
    }

    public TabCustomer Customer { get; private set; }
    public TabSito Sito { get; set; }
    public TabIntervento Intervento { get; private set; }
    public bool ShowSiteListButton { get; private set; }
  }
}
