/*
 * Reports machine identity and process memory for the Windows host. The system id joins the first
 * non-null processor id and the first non-null physical-media serial number, both read through
 * WMI. It is cached in a static field shared by every instance, so the queries run once per
 * process unless the result is blank. Memory usage reuses one Process object and refreshes it on
 * later calls.
 */
using MITEVEX.ACL;

using System.Management;
using System.Security;

namespace AASW17.Interfaces
{
    public class SystemInfo : ISystemInfo
    {
        static string? CACHED = null;

        private System.Diagnostics.Process _Process;

        public string GetSystemId()
        {
            if (string.IsNullOrWhiteSpace(CACHED))
            {
                // Example: processor id ABC and serial XYZ give ABCXYZ; if a query finds nothing
                // its part is simply empty.
                CACHED = GetProcessorInfo() + GetHDDID();
            }
            return CACHED;
        }
        /// <summary>
        /// Returns RAM memory usage in bytes
        /// </summary>
        public string GetMemoryUsage()
        {
            // The first call captures the current process; later calls Refresh, because a Process
            // object keeps its first snapshot of the counters otherwise.
            if (_Process == null)
                _Process = System.Diagnostics.Process.GetCurrentProcess();
            else
                _Process.Refresh();
            // The N format adds group separators and two decimals for the current culture, e.g.
            // 1234567 gives 1,234,567.00 in English cultures.
            return "RAM:" + _Process.PrivateMemorySize64.ToString("N");
        }

        static string GetProcessorInfo()
        {
            string id = "";
            var searcher = new ManagementObjectSearcher("SELECT * FROM Win32_Processor");
            foreach (ManagementObject queryObj in searcher.Get())
            {
                // Only the first object with a non-null ProcessorId counts; when none has one, the
                // id stays empty.
                if (queryObj["ProcessorId"] != null)
                {
                    id = queryObj["ProcessorId"].ToString();
                    break;
                }
            }
            return id;
        }

        static string GetHDDID()
        {
            string id = "";
            var searcher2 = new ManagementObjectSearcher("SELECT * FROM Win32_PhysicalMedia");
            foreach (ManagementObject queryObj in searcher2.Get())
            {
                if (queryObj["SerialNumber"] != null)
                {
                    id = queryObj["SerialNumber"].ToString();
                    break;
                }
            }
            return id;
        }

        /// <summary>
        /// Returns the volume serial of the first logical disk that reports one, or empty when none
        /// does.
        /// </summary>
        static string GetFirstHDDPartitionID()
        {
            string id = "";
            var searcher3 = new ManagementObjectSearcher("SELECT * FROM Win32_LogicalDisk");
            foreach (ManagementObject queryObj in searcher3.Get())
            {
                if (queryObj["VolumeSerialNumber"] != null)
                {
                    id = queryObj["VolumeSerialNumber"].ToString();
                    break;
                }
            }
            return id;
        }
    }
}
