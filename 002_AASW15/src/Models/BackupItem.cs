/*
 * Reads the analyzer family, serial number, timestamp and optional element count out of a backup
 * file name, and picks from a list the entries that parsed fully for one serial number. Names are
 * split on underscores into Family_Serial_yyyyMMdd_HHmmss with an optional fifth count field.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using EllaLio.Core.Data.Analyzer;
using System.Globalization;

namespace AASW15.Models
{
    public class BackupItem
    {
        /// <summary>
        /// Defaults are set first, so any name that cannot be parsed still gives an item with
        /// UNKNOWN family, empty serial and MinValue date.
        /// </summary>
        public BackupItem(string fileName)
        {
            Family = e_AnalyzerType.UNKNOWN;
            File = fileName;
            SerialNumber = "";
            Date = DateTime.MinValue;
            ElementsCount = 0;

            if (String.IsNullOrWhiteSpace(fileName))
                return;
            fileName = Path.GetFileNameWithoutExtension(fileName);
            if (String.IsNullOrWhiteSpace(fileName))
                return;
            // At least three underscores are needed, because elements 0 to 3 are indexed below; the
            // count is taken on the file name alone.
            if (fileName.Count(c => c == '_') < 3)
                return;

            string[] elements = fileName.Split('_');
            // An unrecognised family text leaves UNKNOWN, which FilterValids rejects.
            if (Enum.TryParse<e_AnalyzerType>(elements[0], out e_AnalyzerType family))
                Family = family;
            SerialNumber = elements[1];
            // The date and time fields are joined back with an underscore to match the single
            // exact format; a mismatch leaves MinValue.
            if (DateTime.TryParseExact(elements[2] + "_" + elements[3], "yyyyMMdd_HHmmss", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime date))
                Date = date;
            if (elements.Length > 4)
            {
                if (Int32.TryParse(elements[4], out int elementsCount))
                    ElementsCount = elementsCount;
            }
        }

        public e_AnalyzerType Family { get; set; }
        public string File { get; set; }
        public string SerialNumber { get; set; }
        public DateTime Date { get; set; }
        public Int32 ElementsCount { get; set; }

        /// <summary>
        /// Returns a new list, empty for a null or empty input or a blank serial. It keeps items
        /// with a parsed date, a known family and a serial equal to the given one by exact,
        /// case-sensitive comparison.
        /// </summary>
        public static IEnumerable<BackupItem> FilterValids(e_AnalyzerType family, string serialnumber, IEnumerable<BackupItem> rawList)
        {
            List<BackupItem> ret = new List<BackupItem>();

            if (rawList == null || rawList.Count() == 0 || String.IsNullOrWhiteSpace(serialnumber))
                return ret;

            ret.AddRange(rawList.Where(bi => bi.Date > DateTime.MinValue 
                                        && bi.Family != e_AnalyzerType.UNKNOWN 
                                        && bi.SerialNumber == serialnumber));

            return ret;
        }
    }
}
