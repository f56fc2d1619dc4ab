/*
 * Filters and sorts customer, site and intervention lists for display. Each filter is a
 * case-insensitive substring match over a few text fields, and a blank search term matches every
 * item. Customers are then sorted by the key that the archive order selects. Sites are only
 * filtered. Interventions are sorted by date only. Every result is a deferred LINQ query, so it
 * reads the source list when it is enumerated, not when the method is called.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using EllaLio.Core.Data.Analyzer;
using AASW15.Models;
using AASW15.ViewModels;
using System.Collections.ObjectModel;

namespace AASW15.Extensions;

public static class J1Extensions
{
    public static IEnumerable<TabCustomer> ToOrderedItems(this List<TabCustomer> customers, string searchTerm, e_AnalysisArchiveOrder archiveOrder)
    {
        // The filter is chosen once. A null, empty or whitespace term gives a match-all lambda.
        // Otherwise "ROSSI" matches a Surname of "Rossi", because both sides are lowered with the
        // current culture. A null field counts as no match through "?? false".
        Func<TabCustomer, bool> filter = string.IsNullOrWhiteSpace(searchTerm) ?
            avc => true :
            avc =>
                (avc.Name?.ToLower().Contains(searchTerm.ToLower()) ?? false) ||
                (avc.Surname?.ToLower().Contains(searchTerm.ToLower()) ?? false) ||
                (avc.Address?.ToLower().Contains(searchTerm.ToLower()) ?? false) ||
                (avc.Notes?.ToLower().Contains(searchTerm.ToLower()) ?? false) ||
                (avc.Boiler?.ToLower().Contains(searchTerm.ToLower()) ?? false);

        // Each case filters first and then sorts. OrderBy is stable, so ties keep their list
        // order. With the default string comparer, null keys come first in ascending order.
        switch (archiveOrder)
        {
            case e_AnalysisArchiveOrder.NameAsc:
                return customers.Where(filter).OrderBy(x => x.Name);
            case e_AnalysisArchiveOrder.NameDes:
                return customers.Where(filter).OrderByDescending(x => x.Name);
            case e_AnalysisArchiveOrder.DateAsc:
                return customers.Where(filter).OrderBy(x => x.Date);
            case e_AnalysisArchiveOrder.DateDes:
                return customers.Where(filter).OrderByDescending(x => x.Date);
            case e_AnalysisArchiveOrder.SurnameAsc:
                return customers.Where(filter).OrderBy(x => x.Surname);
            case e_AnalysisArchiveOrder.SurnameDes:
                return customers.Where(filter).OrderByDescending(x => x.Surname);
            case e_AnalysisArchiveOrder.NotesAsc:
                return customers.Where(filter).OrderBy(x => x.Notes);
            case e_AnalysisArchiveOrder.NotesDes:
                return customers.Where(filter).OrderByDescending(x => x.Notes);
            case e_AnalysisArchiveOrder.AddressAsc:
                return customers.Where(filter).OrderBy(x => x.Address);
            case e_AnalysisArchiveOrder.AddressDes:
                return customers.Where(filter).OrderByDescending(x => x.Address);
            case e_AnalysisArchiveOrder.BurnerAsc:
                return customers.Where(filter).OrderBy(x => x.Boiler);
            case e_AnalysisArchiveOrder.BurnerDes:
                return customers.Where(filter).OrderByDescending(x => x.Boiler);
        }

        // Any archive order not listed above returns an empty list, not the unsorted customers.
        return new List<TabCustomer>();
    }

    /// <summary>
    /// The result keeps the collection's own order, and SerialNumber is not searched.
    /// </summary>
    public static IEnumerable<TabSito> ToOrderedItems(this ObservableCollection<TabSito> sites, string searchTerm)
    {
        Func<TabSito, bool> filter = string.IsNullOrWhiteSpace(searchTerm) ?
            avc => true :
            avc =>
                (avc.Tag?.ToLower().Contains(searchTerm.ToLower()) ?? false) ||
                (avc.Manufacturer?.ToLower().Contains(searchTerm.ToLower()) ?? false) ||
                (avc.Model?.ToLower().Contains(searchTerm.ToLower()) ?? false) ||
                (avc.Notes?.ToLower().Contains(searchTerm.ToLower()) ?? false);

        return sites.Where(filter);
    }

    /// <summary>
    /// Only the two date orders sort. Any other value returns the same list instance unsorted.
    /// </summary>
    public static IEnumerable<TabIntervento> ToOrderedItems(this List<TabIntervento> interventi, e_AnalysisArchiveOrder archiveOrder)
    {
        

        switch (archiveOrder)
        {
            case e_AnalysisArchiveOrder.DateAsc:
                return interventi.OrderBy(x => x.Date);
            case e_AnalysisArchiveOrder.DateDes:
                return interventi.OrderByDescending(x => x.Date);
        }

        return interventi;
    }

    /// <summary>
    /// Keeps only customers of the J1 family, using the same predicate as J1Customers.
    /// </summary>
    public static IEnumerable<TabCustomer> FilterToJ1Items(this List<TabCustomer> customers)
    {
        return customers.Where(c => c.Family == e_AnalyzerType.J1);
    }
}
