/*
 * Describes firmware changelog entries: version, device type, role, severity, update policy and
 * messages in two languages. NormalizeVersion pads a version to four parts and two-digit fields.
 * FromNormalizedVersion reverses that into a short form. ApiChangelogList collects entries for one
 * token and prints them with indexes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using MITEVEX.Utility.Core;
using ApiService.Utility;
using System.Linq;

namespace ApiService.Models
{
    public sealed class ApiChangelog
    {
        public int Id { get; set; }
        public int FirmwareId { get; set; }
        public string FirmwareVersion { get; set; }
        public e_DevId FirmwareDevId { get; set; }
        public string FirmwareVar { get; set; }
        public DateTime FirmwareReleaseDate {get;set;}
        public e_Role Role { get; set; }
        public e_Severity Severity { get; set; }
        public e_UpdatePolicy UpdatePolicy { get; set; }
        public string BreakingChangeVersion { get; set; }
        public string Message_it_IT { get; set; }
        public string Message_en_US { get; set; }
        public string Notes_it_IT { get; set; }
        public string Notes_en_US { get; set; }
        public override string ToString()
        {
            string tempStr = $"Firmware id: {FirmwareId}";
            tempStr += $", FW Version=" + (string.IsNullOrEmpty(FirmwareVersion) ? "---" : FirmwareVersion);
            tempStr += $", type={FirmwareDevId.ToString()}";
            tempStr += $", var={FirmwareVar}";
            tempStr += $", Role={Role.ToString()}";
            tempStr += $", Policy={UpdatePolicy.ToString()}";
            tempStr += $", Severity={Severity.ToString()}";
            tempStr += $", Message={Message_en_US+"--"+Message_it_IT}";
            tempStr += $", Notes={Notes_en_US + "--" + Notes_it_IT}";
            return tempStr;
        }
        /// <summary>
        /// Ignored by Newtonsoft and recomputed on each read. An unparsable FirmwareVersion gives
        /// an empty string.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public string FirmwareNormalizedVersion
        {
            get { return NormalizeVersion(FirmwareVersion); }
        }
        public static string NormalizeVersion(string vIn)
        {
            try
            {
                var versionNums = vIn.Split('.').ToList();   //complete zeros to have all 4 numbers alwayys
                while (versionNums.Count < 4)
                    versionNums.Add("0");
                vIn = string.Join(".", versionNums);
                Version v = Version.Parse(vIn);
                return $"{v.Major:D2}.{v.Minor:D2}.{v.Build:D2}.{v.Revision:D2}";
            }
            catch (System.Exception ex)
            {
                return string.Empty;
            }
        }
        public static string FromNormalizedVersion(string input)   //convert a normalized string (with leading 0s) to a compact string (without leading 0s an no tail zeros)
        {
            try
            {
                var parsed = Version.Parse(input).ToString();
                var versionNums = parsed.Split('.').ToList();

                int relevantLength = 4; // Default to the full length
                for (int i = 3; i >= 0; i--)
                {
                    if (versionNums.ElementAt(i) != "0")
                    {
                        relevantLength = i + 1;
                        break;
                    }
                }

                return string.Join(".", versionNums.Take(relevantLength));
            }
            catch (System.Exception ex)
            {
                return input;
            }
        }

    }

    /// <summary>
    /// Holds changelog entries together with a token.
    /// </summary>
    public class ApiChangelogList
    {
        public List<ApiChangelog> _data { get; set; }
        public string? IdToken { get; set; }
        public ApiChangelogList()
        {
            _data = new List<ApiChangelog>(); 
        }
        /// <summary>
        /// Assigns the same list reference, so both instances share one list, and entries added
        /// through either one appear in both.
        /// </summary>
        public ApiChangelogList(ApiChangelogList copy)  //copy constructor
        {
            _data = copy._data;
        }
        public int Count() { return _data.Count; }
        public void AddChangelog(ApiChangelog changelog)
        {
            _data.Add(changelog);
        }
        /// <summary>
        /// Prefixes each entry with its zero-based index and ends it with a blank line.
        /// </summary>
        public override string ToString()
        {
            int i = 0;
            string str = "[";
            foreach (ApiChangelog changelog in _data)
            {
                str += $"[{i}]: {changelog.ToString()}\n\n";
                i++;
            }
            str += "]";
            return str;
        }
    }
}
