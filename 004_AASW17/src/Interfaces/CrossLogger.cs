/*
 * Writes log messages to Log/log.txt under the process's current directory, ending each line with
 * the memory usage reported by the system info service when one is registered.
 */
using System;
using AASW15.Functions;
using AASW15.Interfaces;
using AASW15.Services;

using MITEVEX.Lang;
using MITEVEX.Utility.Core;

namespace AASW17.Interfaces
{
    public class CrossLogger : ILog
    {
        private string? _Log = null;
        private MITEVEX.ACL.ISystemInfo? _Sys = null;

        public CrossLogger()
        {
            try
            {
                var logDir = System.IO.Path.Combine(System.IO.Directory.GetCurrentDirectory(), "Log");
                this._Log = System.IO.Path.Combine(logDir, "log.txt");
                if (System.IO.Directory.Exists(logDir))
                {
                    // Emptying the file at construction makes each run start a fresh log; if the
                    // Log folder is absent, no folder is created and logging stays off.
                    System.IO.File.WriteAllBytes(this._Log, new Byte[0]);
                }
                else
                {
                    this._Log = null;
                }

                var sys = Microsoft.Maui.Controls.DependencyService.Resolve<MITEVEX.ACL.ISystemInfo>();
                if (sys != null)
                {
                    this._Sys = sys;
                }
            }
            catch { }
        }

        public void Write(object? message)
        {
            try
            {
                // Without a resolved system info service, the null-conditional call adds nothing
                // to the line.
                if (this._Log != null)
                    System.IO.File.AppendAllText(this._Log, message + this._Sys?.GetMemoryUsage() + Environment.NewLine);
            }
            catch { }
        }
    }
}
