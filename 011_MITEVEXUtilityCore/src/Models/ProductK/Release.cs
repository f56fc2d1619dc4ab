using Newtonsoft.Json;

namespace MITEVEX.Utility.Core.Models.ProductK
{
    /// <summary>
    /// one entry of update.json
    /// </summary>
    public class Release
    {
        public string ProductCode { get; set; }

        public string CurrentVersion { get; set; }

        public string CurrentProtocol { get; set; }

        public string URL { get; set; }

        [JsonIgnore]
        public int CurrentProtocolParsed => int.TryParse(CurrentProtocol, out int proto) ? proto : 0;
    }
}
