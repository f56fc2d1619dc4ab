/*
 * Copies a site's tag, manufacturer, model, serial number and notes, either from another site or
 * from strings, turning null into empty strings. The object overload forwards to the string
 * overload, and a null source site changes nothing.
 */
using AASW15.Models;

namespace AASW15.Extensions;

public static class TabSitoExtensions
{
    public static void UpdateFields(this TabSito sito, TabSito updatedSito)
    {
        if (updatedSito != null)
        {
            sito.UpdateFields(
                updatedSito.Tag,
                updatedSito.Manufacturer,
                updatedSito.Model,
                updatedSito.SerialNumber,
                updatedSito.Notes
            );
        }
    }

    public static void UpdateFields(this TabSito sito, string tag, string manuf, string model, string sn, string notes)
    {
        sito.Tag = tag ?? "";
        sito.Manufacturer = manuf ?? "";
        sito.Model = model ?? "";
        sito.SerialNumber = sn ?? "";
        sito.Notes = notes ?? "";
    }
}
