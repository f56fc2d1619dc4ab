/*
 * Sets a sample's notes, storing an empty string instead of null.
 */
using AASW15.Models;

namespace AASW15.Extensions;

public static class TabSampleExtensions
{
    public static void UpdateFields(this TabSample sample, string notes)
    {
        sample.Notes = notes ?? "";
    }
}
