using MITEVEX.Utility.Core.Models.ProductK;
using System.Collections.Generic;

namespace MITEVEX.Utility.Core.Models.ProductAA
{
    /// <summary>
    /// update.json: latest firmware (FW) and PC software (SW) releases
    /// </summary>
    public class Updater
    {
        public List<Release> FW { get; set; }

        public List<Release> SW { get; set; }
    }
}
