/*
 * Holds the options for opening the analysis edit page: a memory id, three navigation flags and,
 * for a new empty customer, a header text. It is built from typed values, from a header text
 * alone, or from JSON strings parsed one at a time.
 */
using AASW15.Extensions;
using Newtonsoft.Json;
using System.Runtime.CompilerServices;

namespace AASW15.ViewModels
{
    public class AnalysisEditInfo
    {
        public AnalysisEditInfo(string pageHeaderText)
            : this(null, false, false, false)
        {
            PageHeaderText = pageHeaderText;
        }

        /// <summary>
        /// True whenever a non-empty header was given; the header-only constructor also leaves
        /// MemoryId null and every flag false.
        /// </summary>
        public bool CreatingNewEmptyCustomer => !string.IsNullOrEmpty(PageHeaderText);
        public string PageHeaderText { get; }

        public AnalysisEditInfo(uint? memoryId, bool showBack, bool gotoArchive, bool showNext)
        {
            MemoryId = memoryId;
            ShowBack = showBack;
            GotoArchive = gotoArchive;
            ShowNext = showNext;
        }

        [JsonConstructor]
        public AnalysisEditInfo(string creatingNewEmptyCustomer, string pageHeaderText, string memoryId, string showBack, string gotoArchive, string showNext)
        {
            PageHeaderText = pageHeaderText;

            // Each text is parsed separately, and one that fails keeps the default: memoryId "42"
            // gives 42, while "-1" or null leaves MemoryId null.
            if (uint.TryParse(memoryId, out uint memoriesIdInt))
            {
                MemoryId = memoriesIdInt;
            }

            if (bool.TryParse(showBack, out bool showBackInt))
            {
                ShowBack = showBackInt;
            }

            if (bool.TryParse(gotoArchive, out bool gotoArchiveBool))
            {
                GotoArchive = gotoArchiveBool;
            }

            if (bool.TryParse(showNext, out bool showNextBool))
            {
                ShowNext = showNextBool;
            }
        }

        public uint? MemoryId { get; set; }

        public bool ShowBack { get; }

        public bool GotoArchive { get; }

        public bool ShowNext { get; }
    }
}
