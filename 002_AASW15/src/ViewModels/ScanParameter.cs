/*
 * An immutable VCom layer with an optional software tag, built either from an enum value or by
 * Json.NET with the layer as a string.
 */
using Newtonsoft.Json;
using MITEVEX.VCom;

namespace AASW15.ViewModels
{
    public class ScanParameter
    {
        public ScanParameter(e_VComLayer layer, string tag = null)
        {
            Layer = layer;
            SoftwareTag = tag;
        }

        [JsonConstructor]
        public ScanParameter(string layer, string softwareTag)
        {
            try
            {
                // byte.Parse accepts only whole numbers from 0 to 255, so "3" gives layer 3, while
                // null, "x" or "300" throw and set Layer to 0.
                Layer = (e_VComLayer)byte.Parse(layer);
            }
            catch (System.Exception)
            {
                Layer = 0;
            }
            SoftwareTag = softwareTag;
        }

        public e_VComLayer Layer { get; }

        public string SoftwareTag { get; }
    }
}
