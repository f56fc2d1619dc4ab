/*
 * SQLite row for a site, with UI-only text properties and device state excluded from the table and
 * from JSON. The display name falls back to a localized label plus the J1 id when Tag is blank.
 */
using SQLite;
using Newtonsoft.Json;
using MITEVEX.Lang.Core;
using sw.j1grpc;
using System.Collections.Generic;

namespace AASW15.Models
{
    [Table("sito")]
    public class TabSito
    {
        [PrimaryKey, AutoIncrement]
        public uint? Id { get; set; }

        [Column("cliente")]
        public uint Customer { get; set; }

        [Column("nomegeneratore"), MaxLength(40)]
        public string Tag{ get; set; }

        [Ignore, JsonIgnore]
        public string TagUI => FakeForAddNew ? string.Format(LanguageManager.Instance[3718], LanguageManager.Instance[263]) : FriendlyName(false);

        [Column("produttore"), MaxLength(40)]
        public string Manufacturer { get; set; }

        [Column("modello"), MaxLength(40)]
        public string Model { get; set; }

        [Column("numeroseriale"), MaxLength(40)]
        public string SerialNumber{ get; set; }

        [Column("potenzageneratore"), MaxLength(40)]
        public string Power { get; set; }

        [Column("tipogeneratore"), MaxLength(40)]
        public string Type { get; set; }

        [Column("note"), MaxLength(40)]
        public string Notes { get; set; }

        [Ignore, JsonIgnore]
        public string NotesUI => string.IsNullOrWhiteSpace(Notes) ? LanguageManager.Instance[277] + ": ---" : Notes.Trim();

        public uint J1IdSito { get; set; }

        [Ignore]
        public List<TabIntervento> Interventi { get; set; }

        /// <summary>
        /// The site has been modified
        /// </summary>
        [Ignore, JsonIgnore]
        public bool IsChanged { get; set; } = false;

        [Ignore, JsonIgnore]
        public Sito? StillExists { get; internal set; } = null;

        [Ignore, JsonIgnore]
        public bool FakeForAddNew { get; internal set; } = false;

        public TabSito()
        {
            // The list starts empty, so a new site never has a null intervention list.
            Interventi = [];
        }

        /// <summary>
        /// Example: Tag blank and J1IdSito 7 gives the label for string 263 plus " #7"; with
        /// Manufacturer "Acme" and addManufacturer true, " (Acme)" is appended.
        /// </summary>
        public string FriendlyName(bool addManufacturer = true)
        {
            string tot;

            if (string.IsNullOrWhiteSpace(Tag))
            {
                tot = LanguageManager.Instance[263] + " #" + J1IdSito.ToString();
            }
            else tot = Tag;
            if (addManufacturer && !string.IsNullOrWhiteSpace(Manufacturer)) tot += " (" + Manufacturer + ")";

            return tot;
        }

        public override string ToString()
        {
            // Returns the same localized text for every site, not its name.
            return LanguageManager.Instance[180];
        }
    }
}
