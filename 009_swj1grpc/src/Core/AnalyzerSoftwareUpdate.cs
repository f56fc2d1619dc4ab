using System;
using System.IO;
using System.Threading.Tasks;

namespace sw.j1grpc.Core
{
    /// <summary>
    /// Runs a J1 analyzer software update: finds the analyzer on the USB network, then hands the
    /// firmware file to the update job. Every change of step is told through the notify delegate.
    /// </summary>
    public class AnalyzerSoftwareUpdate
    {
        readonly Action<string> _Log;
        readonly Action<AnalyzerSoftwareUpdate> _Notify;
        readonly Func<Task<(string ip, bool isActualConnection)>> _CheckIp;
        readonly Func<string, Task<bool>> _Update;
        e_SwUpdateStatus _Status = e_SwUpdateStatus.IDLE;

        public AnalyzerSoftwareUpdate(Action<string> log, Action<AnalyzerSoftwareUpdate> notify,
            Func<Task<(string ip, bool isActualConnection)>> checkIp, Func<string, Task<bool>> update)
        {
            _Log = log;
            _Notify = notify;
            _CheckIp = checkIp;
            _Update = update;
        }

        public e_SwUpdateStatus Status
        {
            get => _Status;
            private set
            {
                _Status = value;
                _Log?.Invoke("status " + value);
                _Notify?.Invoke(this);
            }
        }

        /// <summary>The analyzer's address found by the last check.</summary>
        public string Ip { get; private set; }

        public string FwFile { get; set; } = "";

        public bool FwFileDeleteOnExit { get; set; }

        public int FwUploadingProgress { get; private set; }

        /// <summary>
        /// Looks for the analyzer: IDLE when it answers over gRPC, NEEDS_RECONNECT otherwise.
        /// </summary>
        public async Task StartCheckIPForSwUpdate()
        {
            Status = e_SwUpdateStatus.CHECK_IP;
            var (ip, connected) = await _CheckIp().ConfigureAwait(false);
            Ip = ip;
            Status = (!string.IsNullOrWhiteSpace(ip) && connected) ? e_SwUpdateStatus.IDLE : e_SwUpdateStatus.NEEDS_RECONNECT;
        }

        /// <summary>
        /// Starts the update with FwFile on the analyzer found by the last check; the work goes on
        /// in the background and ends in SW_UPDATED or FAILED.
        /// </summary>
        public Task StartSwUpdate()
        {
            return Task.Run(async () =>
            {
                Status = e_SwUpdateStatus.START;
                if (string.IsNullOrWhiteSpace(Ip) || string.IsNullOrWhiteSpace(FwFile) || !File.Exists(FwFile))
                {
                    _Log?.Invoke($"no analyzer or no file: ip={Ip}, file={FwFile}");
                    Status = e_SwUpdateStatus.FAILED;
                    return;
                }
                FwUploadingProgress = 0;
                Status = e_SwUpdateStatus.SW_UPLOADING;
                bool ok;
                try
                {
                    ok = await _Update(Ip).ConfigureAwait(false);
                }
                catch (Exception ex)
                {
                    _Log?.Invoke("update " + Ip + ": " + ex.Message);
                    ok = false;
                }
                if (ok)
                {
                    FwUploadingProgress = 100;
                    Status = e_SwUpdateStatus.REBOOTING;
                }
                if (FwFileDeleteOnExit)
                {
                    try { File.Delete(FwFile); }
                    catch (Exception ex) { _Log?.Invoke("delete " + FwFile + ": " + ex.Message); }
                    FwFile = "";
                    FwFileDeleteOnExit = false;
                }
                Status = ok ? e_SwUpdateStatus.SW_UPDATED : e_SwUpdateStatus.FAILED;
            });
        }
    }
}
