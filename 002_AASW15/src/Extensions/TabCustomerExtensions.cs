/*
 * Copies a customer's editable contact fields, either from another customer or from separate
 * strings, and stores an empty string wherever the input is null. The object overload forwards to
 * the string overload, and a null source customer leaves the target unchanged. Only the ten listed
 * fields are written, so others such as Surname or Family keep their values. Also selects
 * J1-family customers as a deferred query.
 */
using System.Collections.Generic;
using System.Linq;
using EllaLio.Core.Data.Analyzer;
using AASW15.Models;

namespace AASW15.Extensions;

public static class TabCustomerExtensions
{
    public static void UpdateFields(this TabCustomer customer, TabCustomer updatedCustomer)
    {
        if (updatedCustomer != null)
        {
            customer.UpdateFields(
                updatedCustomer.Name,
                updatedCustomer.Contact,
                updatedCustomer.Address,
                updatedCustomer.Phone,
                updatedCustomer.Email,
                updatedCustomer.Zip,
                updatedCustomer.City,
                updatedCustomer.StateProvince,
                updatedCustomer.Country,
                updatedCustomer.Notes
            );
        }
    }

    public static void UpdateFields(this TabCustomer customer, string name, string contact, string address, string phone, string email, string zip, string city, string province, string country, string notes)
    {
        customer.Name = name ?? "";
        customer.Contact = contact ?? "";
        // Newlines become spaces and the ends are trimmed, so "A\nB " is stored as "A B".
        customer.Address = address?.Replace('\n', ' ')?.Trim() ?? "";
        customer.Phone = phone ?? "";
        customer.Email = email ?? "";
        customer.Zip = zip ?? "";
        customer.City = city ?? "";
        customer.StateProvince = province ?? "";
        customer.Country = country ?? "";
        customer.Notes = notes ?? "";
    }

    public static IEnumerable<TabCustomer> J1Customers(this List<TabCustomer> customers)
    {
        return customers.Where(c => c.Family == e_AnalyzerType.J1);
    }
}
