/*
 * Defines the sort orders offered for the analysis archive and the strategies for importing
 * records. In both enums, some later members are aliases that reuse earlier values.
 */
using EllaLio.Core.Data;
using AASW15.Models;

using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Storage;

using SQLite;
using MITEVEX.Utility.Core;

using static AASW15.Models.TabCustomer;

using static AASW15.Models.TabIntervento;


namespace AASW15.ViewModels
{
    /// <summary>
    /// Ascending and descending members alternate, so even values are ascending and odd values
    /// descending: DateAsc 0, DateDes 1, through BurnerDes 11.
    /// </summary>
    public enum e_AnalysisArchiveOrder
    {
        DateAsc = 0,
        DateDes,
        NameAsc,
        NameDes,
        SurnameAsc,
        SurnameDes,
        NotesAsc,
        NotesDes,
        AddressAsc,
        AddressDes,
        BurnerAsc,
        BurnerDes,

        // Names the archive view uses.
        DateDesc = DateDes,
        NameDesc = NameDes,
        SurnameDesc = SurnameDes,
        AddressDesc = AddressDes,
        NotesDesc = NotesDes,
        BoilerAsc = BurnerAsc,
        BoilerDesc = BurnerDes,
    }


   

    public enum e_ImportStrategy
    {
        Ignore=0,
        Duplicate,
        Overwrite,
        Merge,
        // Name of Ignore used by callers written for another version.
        Skip = Ignore,
        MAX_IMPORT_STRATEGY    
    }
}
