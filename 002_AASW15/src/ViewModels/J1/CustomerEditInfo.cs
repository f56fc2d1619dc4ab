/*
 * Carries the identifiers and the customer-list button flag for a customer edit page, on top of
 * the AnalysisEditInfo base. It has three constructors: one takes typed values, one takes only a
 * page header, and one rebuilds the object from the all-string form read from JSON.
 */
using Newtonsoft.Json;

namespace AASW15.ViewModels.J1
{
    public class CustomerEditInfo : AnalysisEditInfo
    {
        public uint? SitoId { get; private set; }

        public uint? InterventoId { get; private set; }

        public bool ShowCustomerListbutton { get; private set; }

        public CustomerEditInfo(uint? memoryId, uint? sitoId, uint? interventoId, bool showBack, bool gotoArchive, bool showNext, bool showCustomerListbutton) : 
            base(memoryId, showBack, gotoArchive, showNext)
        {
            SitoId = sitoId;
            InterventoId = interventoId;
            ShowCustomerListbutton = showCustomerListbutton;
        }

        /// <summary>
        /// For users not able to charge new customers
        /// </summary>
        /// <param name="pageHeaderText"></param>
        public CustomerEditInfo(string pageHeaderText) : base(pageHeaderText)
        { }

        /// <summary>
        /// Newtonsoft.Json picks this constructor when deserializing, so every value arrives as a
        /// string. bool.Parse throws on creatingNewEmptyCustomer if it is null or not
        /// "true"/"false".
        /// </summary>
        [JsonConstructor]
        public CustomerEditInfo(string sitoId, string interventoId, string showCustomerListButton, 
            string creatingNewEmptyCustomer, string pageHeaderText, string memoryId, string showBack, string goToArchive, string showNext): base(
                creatingNewEmptyCustomer, pageHeaderText, memoryId, showBack, goToArchive, showNext)
        {
            // When a new empty customer is being created, the ids and the flag are not read here,
            // so they stay null and false.
            if (bool.Parse(creatingNewEmptyCustomer) == false)
            {
                // TryParse skips text that is not a valid uint, such as "" or "-1", so MemoryId
                // keeps whatever the base constructor left.
                if (uint.TryParse(memoryId, out uint memId))
                {
                    MemoryId = memId;
                }

                if (uint.TryParse(sitoId, out uint sitoIdParsed))
                {
                    SitoId = sitoIdParsed;
                }

                if (uint.TryParse(interventoId, out uint interventoIdParsed))
                {
                    InterventoId = interventoIdParsed;
                }

                if (bool.TryParse(showCustomerListButton, out bool showListButton))
                {
                    ShowCustomerListbutton = showListButton;
                }
            }
        }
    }
}
