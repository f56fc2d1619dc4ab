/*
 * Sets an intervention's notes, storing an empty string instead of null.
 */
using AASW15.Models;

namespace AASW15.Extensions;

public static class TabInterventoExtensions
{
    public static void UpdateFields(this TabIntervento intervento, string notes)
    {
        intervento.Notes = notes ?? "";
    }
}
