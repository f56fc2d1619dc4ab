/*
 * Holds two lists of release records, each Release mapping JSON keys onto its properties through
 * Newtonsoft.Json attributes and exposing its protocol as a parsed integer.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;

namespace MITEVEX.Utility.Core
{
    public class Updater
    {
        public List<Release> FW { get; set; }
        public List<Release> SW { get; set; }
        /// <summary>
        /// Both lists start empty rather than null.
        /// </summary>
        public Updater()
        {
            this.FW = new List<Release>();
            this.SW = new List<Release>();
        }
    }
    public class Release
    {
        [JsonProperty("type")]
        public string ProductCode  { get; set; }
        [JsonProperty("currentVersion")]
        public string CurrentVersion { get; set; }
        [JsonProperty("currentProtocol")]
        public string CurrentProtocol { get; set; }
        public string URL { get; set; }
        /// <summary>
        /// Falls back to 0 when CurrentProtocol is null or not a whole number; for example, "3"
        /// gives 3 and "3.1" gives 0.
        /// </summary>
        public int CurrentProtocolParsed
        {
            get
            {
                if (int.TryParse(this.CurrentProtocol, out int result)) { return result; }
                else { return 0; }
            }
        }
    }
}
