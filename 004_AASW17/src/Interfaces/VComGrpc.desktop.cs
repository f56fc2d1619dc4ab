/*
 * Connects a desktop client to an analyzer over gRPC and finds the analyzer through USB network
 * adapters. Scanning reads Windows adapter settings via WMI, keeps addresses of adapters whose
 * description contains "NDIS", rewrites the last part of each to 1 and probes it with a streaming
 * HeaderStateGet call; the first that answers is reported through DeviceFound. ConnectStart then
 * builds one plain-HTTP channel on port 50051 and four service clients sharing it. Status tracks
 * the phase, and StatusChanged fires on each actual change, possibly from the scan task or the
 * timer thread.
 */
using AASW15.Functions;
using AASW17.Interfaces;
using Grpc.Core;
using Grpc.Net.Client;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Serilog;
using Serilog.Events;
using Serilog.Formatting;
using Serilog.Formatting.Display;
using Serilog.Formatting.Json;
using MITEVEX.Utility.Core;
using sw.j1grpc;
using MITEVEX.VCom;
using System;
using System.Buffers.Text;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Management;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Runtime;
using System.Runtime.Versioning;
using System.Threading;
using System.Threading.Tasks;

namespace AASW17.Interfaces
{
    /// <summary>
    /// Implementation of layer5 comm
    /// </summary>
    public class VComGrpc : IVCom
    {
        /// <summary>
        /// Null until ConnectStart; the channel and the four clients below are replaced together on
        /// each ConnectStart and all share that channel.
        /// </summary>
        public GrpcChannel Channel { get; private set; }
        public Analyzer.AnalyzerClient AnaClient {  get; private set; }
        public Sdk.SdkClient SdkClient { get; private set; }
        public DB.DBClient DbClient { get; private set; }
        public Printer.PrinterClient PrintClient { get; private set; }

        e_VComStatus _StatusRO;
        e_VComErrors _ErrorsRO;
        /// <summary>
        /// Holds the running scan loop, so a second ScanStart while it runs does not start another.
        /// </summary>
        Task _ScanTask;
        /// <summary>
        /// One-shot timer armed by ScanStart that calls ScanStop when the scan time runs out.
        /// </summary>
        private System.Threading.Timer? _ScanTimeout;
        /// <summary>
        /// Pause after each pass in Scan, so passes over the adapters are one second apart plus the
        /// probe time.
        /// </summary>
        const int SCAN_SLEEP_MS = 1000;
        const int GRPC_TIMEOUT_S = 3; //https://learn.microsoft.com/en-us/aspnet/core/grpc/troubleshoot?view=aspnetcore-8.0
        /// <summary>
        /// Searched for, case-sensitively, in each adapter's Description by GetCurrentRNDISIPs.
        /// </summary>
        const string NDIS = "NDIS";

        public VComGrpc()
        {
            _StatusRO = e_VComStatus.Closed;
            CurrentDevice = "";
        }
        public void DisposeDelegate()
        {
            ///no dispose implementation
        }
        public string Version => "V2.0.W10";
        public e_VComLayer Layer => e_VComLayer.Grpc;
        /// <summary>
        /// The setter raises StatusChanged only when the value changes, so assigning the same state
        /// again is silent; the event runs on whichever thread sets the status.
        /// </summary>
        public e_VComStatus Status
        {
            get => _StatusRO;
            set
            {
                if (_StatusRO != value)
                {
                    _StatusRO = value;
                    StatusChanged?.Invoke(_StatusRO);
                }
            }
        }
        /// <summary>
        /// Any error other than None also forces Status to Error; going back to None leaves Status
        /// as it is.
        /// </summary>
        public e_VComErrors Errors
        {
            get => _ErrorsRO;
            protected set
            {
                if (_ErrorsRO != value)
                {
                    _ErrorsRO = value;
                    if (_ErrorsRO != e_VComErrors.None)
                        Status = e_VComStatus.Error;
                }
            }
        }
        public Action<string>? DeviceFound { get; set; }
        public string CurrentDevice { get; private set; } //f=fullportname  "COM7" for serial or "192.168.99.1" for network
        public Action<e_VComStatus> StatusChanged { get; set; }
        /// <summary>
        /// These three report true whether or not a channel exists or the device answers.
        /// </summary>
        public bool IsOpen => true;
        public bool IsAlive => true;
        public bool IsPingable => true;
        /// <summary>
        /// Start device scan expecting a DeviceFound event
        /// </summary>
        /// <param name="timeoutMs"></param>
        /// <returns>0 = ok, running in another thread</returns>
        public int ScanStart(int timeoutMs)
        {
            // A zero or negative timeout returns 256 with Status unchanged and no timer or task
            // started.
            if (timeoutMs <= 0)
            {
                W(true, "timeout too short");
                return 256; //command parameters error
            }
            Status = e_VComStatus.Scanning;
            //manage scan timeout
            _ScanTimeout = new System.Threading.Timer(obj =>
            {
                // The timer fires once (period -1); e.g. timeoutMs = 5000 calls ScanStop after
                // five seconds only if Status is still Scanning, meaning no device was found and
                // nothing else changed the state.
                if (Status == e_VComStatus.Scanning)
                {
                    W(true, "timeout[" + timeoutMs.ToString() + "ms] expired");
                    ScanStop();
                }

            }, null, timeoutMs, -1);
            // A previous loop that is still running keeps going because Status was set back to
            // Scanning above, so only a log line is written.
            if (_ScanTask == null || _ScanTask.IsCompleted)
                _ScanTask = Task.Run(Scan);
            else
                I(true, "scan running");
            return 0;
        }
        /// <summary>
        /// Setting Closed makes the Scan loop exit at its next check, after its current pass and
        /// sleep; Change(-1, -1) disarms the timer.
        /// </summary>
        public void ScanStop()
        {
            Status = e_VComStatus.Closed;
            _ScanTimeout?.Change(-1, -1);
        }

        public int ConnectStart(string ip, int scanTimeoutMs, int connectTimeoutMs, int serialPortTimeoutMs = 0)
        {
            // Only the two timeouts are checked; 256 is returned before Status or CurrentDevice
            // change.
            if (scanTimeoutMs <= 0 || connectTimeoutMs <= 0)
            {
                W(true, "timeout too short");
                return 256; //command parameters error
            }
            Status = e_VComStatus.Connecting;
            CurrentDevice = ip;
            
            // make connection
            Uri address = new Uri($"http://{ip}:{50051}");

            // Creating a gRPC channel does not contact the device; it connects on the first call,
            // so Connected below means the channel and clients were built, not that the analyzer
            // answered.
            Channel = GrpcChannel.ForAddress(address, new GrpcChannelOptions
            {
                Credentials = ChannelCredentials.Insecure
            });

            SdkClient = new Sdk.SdkClient(Channel);
            AnaClient = new Analyzer.AnalyzerClient(Channel);
            DbClient = new DB.DBClient(Channel);
            PrintClient = new Printer.PrinterClient(Channel);

            I(true, "GRPC connected to " + ip + ": 👍");
            Status = e_VComStatus.Connected;

            return 0; //grpc has no symbol version check (opened means ok?)
        }
        public void ConnectStop()
        {
            try
            {
                // Blocks the caller until shutdown completes; with no earlier ConnectStart Channel
                // is null and nothing is shut down, and the finally sets Closed even when shutdown
                // throws.
                Channel?.ShutdownAsync().GetAwaiter().GetResult();
            }
            catch (Exception ex)
            {
                E(true, "Disconnect", null, ex);
            }
            finally
            {
                Status = e_VComStatus.Closed;
            }
        }
        public Task<int> WriteData(byte[] cmd)
        {
            // Sends nothing and always completes with 0.
            return Task.FromResult(0); //eos35 has no data w
        }
        public Action<byte[]> ReceivedData { get; set; }
        public bool PrintBleSupported => true;

        public void ClearBuffer()
        {
        }



        /// <summary>
        /// Returns the mapped address of the first NDIS adapter whose address has at least four
        /// dot-separated parts; null when there is none or when the WMI query throws.
        /// </summary>
        public static string? GetRNDISIPFirstOrDefault()
        {
            try
            {
                //if ok, mean Rndis already configured with Ip addr
                foreach (string rndisip in GetCurrentRNDISIPs())
                {
                    //if ok, mean Rndis already configured with Ip addr in J1 network
                    string? j1Ip = RNDISIPtoJ1IP(rndisip);
                    if (!string.IsNullOrEmpty(j1Ip))
                        return j1Ip;
                }

                return null;
            }
            catch (Exception ex)
            {
                Logger.E("GRPC scan for ips", ex);
                return null;
            }
        }
        public static async Task<bool> GrpcPingTest(string ip)
        {
            // Stays false unless a first stream message arrives; any failure ends in the catch and
            // false is returned.
            bool testOk = false;

            try
            {
                // no reply (error subcode?)
                GrpcChannel? grpcChannel = GrpcChannel.ForAddress($"http://{ip}:{50051}", new GrpcChannelOptions
                {
                    Credentials = ChannelCredentials.Insecure,
                });

                var tokenSource = new CancellationTokenSource();

                Analyzer.AnalyzerClient analyzer = new Analyzer.AnalyzerClient(grpcChannel);
                DateTime d1 = DateTime.UtcNow;
                // Three-second deadline on the call: if no message comes in time the call fails
                // with an RpcException, which is logged, and false is returned.
                var deadline = d1.AddSeconds(3);
                
                using var header = analyzer.HeaderStateGet(new Google.Protobuf.WellKnownTypes.Empty(), deadline: deadline, cancellationToken: tokenSource.Token);
                // Only the first message is read; an empty stream ends the loop with false.
                while (await header.ResponseStream.MoveNext(tokenSource.Token))
                {
                    testOk = header?.ResponseStream?.Current != null;
                    break;
                }

                await grpcChannel.ShutdownAsync();
                grpcChannel = null;
            }
            catch (Exception ex)
            {
                Logger.E("GRPC pinging test to " + ip, ex);
            }

            return testOk;
        }

        /// <summary>
        /// Waits on the header stream until a message reports Diluter false (logged as the end of
        /// autozero), waits two more seconds, then sends RebootSet with the given request. The
        /// stream has no deadline, so this waits as long as the device keeps reporting Diluter
        /// true.
        /// </summary>
        public static async Task<bool> RunSoftwareUpdate(string ip, RebootRequest request)
        {
            try
            {
                Logger.I($"GRPC run software update to {ip}:{50051}");

                GrpcChannel grpcChannel = GrpcChannel.ForAddress($"http://{ip}:{50051}", new GrpcChannelOptions
                {
                    Credentials = ChannelCredentials.Insecure,
                });

                DateTime d1 = DateTime.UtcNow;

                Analyzer.AnalyzerClient analyzer = new Analyzer.AnalyzerClient(grpcChannel);
                using var headerStream = analyzer.HeaderStateGet(new Google.Protobuf.WellKnownTypes.Empty());
                while (await headerStream.ResponseStream.MoveNext())
                {
                    if (!headerStream.ResponseStream.Current.Diluter)
                    {
                        Logger.I("End Autozero", "RunSoftwareUpdate");
                        break;
                    }
                    Logger.I("Autozeroing...", "RunSoftwareUpdate");
                }

                await Task.Delay(2000);
                Logger.I($"GRPC RebootSet {ip}:{50051} {grpcChannel.State}", "RunSoftwareUpdate");
                analyzer.RebootSet(request);

                await grpcChannel.ShutdownAsync();
                //if grpc subcode 14: GRPC run software update exception throws replay //Microsoft.AspNetCore.Connections.ConnectionResetException: The client has removed its listening socket.
                return true;
            }
            catch (RpcException ex)
            {
                // An RpcException whose detail is "Stream removed" counts as success; any other
                // RpcException is rethrown to the caller and is not caught by the general catch
                // below, which logs other exceptions and returns false.
                if (ex.Status.Detail == "Stream removed")
                    return true;
                else
                    throw;
            }
            catch (Exception ex)
            {
                Logger.E("GRPC run software update to " + ip, ex);
                return false;
            }
        }

        /// <summary>
        /// Scan rndis for ip sscan and discovery
        /// </summary>
        private async Task Scan()
        {
            try
            {
                I(true, "task scan start");
                // Runs on a thread-pool task while Status is Scanning: each pass lists NDIS
                // adapter addresses, maps each and probes it, and the first that answers raises
                // DeviceFound, sets Closed and ends the pass. A failing pass is logged and retried
                // after the sleep.
                while (Status == e_VComStatus.Scanning)
                {
                    try
                    {
                        //ips taken directly from rndis iface
                        List<string> ips = GetCurrentRNDISIPs();
                        foreach (var item in ips)
                        {
                            string? j1Ip = RNDISIPtoJ1IP(item);
                            // An address whose mapping is null or empty is skipped without
                            // probing.
                            if (!string.IsNullOrEmpty(j1Ip))
                                if (await GrpcPingTest(j1Ip).ConfigureAwait(false))
                                {
                                    DeviceFound?.Invoke(j1Ip);
                                    // Closed here ends the outer loop after the sleep and makes
                                    // the timeout callback do nothing when it fires.
                                    Status = e_VComStatus.Closed;
                                    break;
                                }
                                else
                                {
                                    W(true, "grpc ping test failed, ip=" + j1Ip);
                                }
                        }
                    }
                    catch (Exception ex)
                    {
                        E(true, "task ping error", null, ex);
                    }
                    // Thread.Sleep blocks the task's thread; it also runs once after a device is
                    // found, before the loop ends.
                    Thread.Sleep(SCAN_SLEEP_MS); //do not disturb j1 emb system
                }
            }
            catch (Exception ex)
            {
                E(true, "task scan error", null, ex);
            }
        }
        /// <summary>
        /// read current rndis ip a.b.c.d
        /// </summary>
        /// <returns></returns>
        private static List<string> GetCurrentRNDISIPs()
        {
            List<string> ips = new List<string>();

            // Queries Win32_NetworkAdapterConfiguration and keeps, for each IP-enabled adapter
            // whose Description contains NDIS, the first entry of its IPAddress array; WMI errors
            // propagate to the caller, which catches them.
            ManagementClass networkConfiguration = new ManagementClass("Win32_NetworkAdapterConfiguration");
            foreach (ManagementObject adapter in networkConfiguration.GetInstances())
            {
                if ((bool)adapter["IPEnabled"])
                {
                    string caption = adapter["Caption"].ToString(); //"Win 32"
                    string description = adapter["Description"].ToString(); //Rndis/Ethernet/USB4
                    if (description.Contains(NDIS))
                    {
                        string? ip = ((string[])adapter["IPAddress"]).FirstOrDefault();
                        if (!string.IsNullOrWhiteSpace(ip))
                        {
                            Logger.I($"GRPC found already Ip-ed {caption}:{description} to {ip}");
                            ips.Add(ip);
                        }
                    }

                }
            }
            return ips;
        }


        /// <summary>
        /// Example: a.b.c.23 becomes a.b.c.1, while a last part of 0 or 1 stays as it is. A string
        /// with fewer than four dot-separated parts throws IndexOutOfRangeException, caught below
        /// to return null; extra parts are joined back unchanged.
        /// </summary>
        private static string? RNDISIPtoJ1IP(string rndisip /*possible the current rndis ip not already on j1 network*/)
        {
            try
            {
                //j1 ip can be assigned only by dhcp, so we force the last byte to be « assigned », c'est tout
                string[] fields = rndisip.Split('.');
                //remap a.b.c.d to a.b.c.1 
                if (int.TryParse(fields[3], out int dummi) && dummi > 1)
                    fields[3] = "1";
                return string.Join('.', fields);
            }
            catch (Exception ex)
            {
                Logger.E("GRPC rndis to j1 ip error", ex);
                return null;
            }
        }

        #region log

        /// <summary>
        /// Each helper prefixes the message with "LIB.Read " when read is true and "LIB.Write"
        /// otherwise; every call in this class passes true.
        /// </summary>
        void I(bool read, string message, byte[]? raw = null)
        {
            Logger.IS("LIB." + (read ? "Read " : "Write") + message, raw);
        }
        void W(bool read, string message, byte[]? raw = null)
        {
            Logger.WS("LIB." + (read ? "Read " : "Write") + message, raw);
        }
        void E(bool read, string message, byte[]? raw = null, Exception ex = null)
        {
            Logger.ES("LIB." + (read ? "Read " : "Write") + message, raw, ex);
        }
        #endregion

    }

}
