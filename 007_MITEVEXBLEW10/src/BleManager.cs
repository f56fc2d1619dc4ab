/*
 * Wraps the Windows Bluetooth LE stack behind IBleManager so a caller can scan for named devices,
 * connect to one, exchange bytes and read a module's modbus address. A DeviceWatcher feeds
 * DeviceWatcher_Added and Devwatcher_Updated, and both pass each device to FoundOrConnect. While
 * scanning, FoundOrConnect only reports names through DeviceFound. While connecting, it hands the
 * device whose name matches the ConnectStart target to ConnectStartInternal, which discovers the
 * service, subscribes the characteristics, sizes the MTU and sets Connected. Two System.Timers
 * timers guard the scan and the connection, and ScanStopInternal, ConnectStartInternal and
 * CancelConnection all share the job of tearing them down.
 */
using MITEVEX.BLE.Core;
using MITEVEX.Utility.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading.Tasks;
using System.Timers;
using Windows.Devices.Bluetooth;
using Windows.Devices.Bluetooth.Advertisement;
using Windows.Devices.Bluetooth.GenericAttributeProfile;
using Windows.Devices.Enumeration;
using Windows.Foundation;
using Windows.Storage.Streams;

namespace MITEVEX.BLE.W10
{
    public class BleManager : IBleManager, IDisposable
    {
        protected string _ConnectedDeviceId = null;
        /// <summary>
        /// Stays 0 until DetectMtuSize, Session_MaxPduSizeChanged or CancelConnection assigns it.
        /// </summary>
        private int _MTU;

        private e_BLEStatus _StatusRO;
        private e_BLEErrors _ErrorsRO;
        
        /// <summary>
        /// Recreated by every ScanStartInternal call and torn down (unsubscribed, disposed, nulled)
        /// by ScanStopInternal, CancelConnection or a completed ConnectStartInternal.
        /// </summary>
        protected Timer _TimerScanTimeout;
        /// <summary>
        /// Armed by ConnectStart with CancelConnection as its handler, so a connection that has not
        /// finished setup in time falls back to Idle.
        /// </summary>
        protected Timer _TimerConnectTimeout;
        protected e_BLEModule _BleModule;

        /// <summary>
        /// Passes false so the finalizer thread never runs ConnectStop and touches timers or the
        /// watcher.
        /// </summary>
        ~BleManager()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            BW10_D("[DISPOSE]");
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected bool _Disposed;
        /// <summary>
        /// The _Disposed flag makes repeat calls no-ops; managed teardown through ConnectStop
        /// happens only on the explicit Dispose path.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (_Disposed)
                return;
            
            if (disposing)
            {
                BW10_D("[DISPOSING]");
                ConnectStop();
            }

            _Disposed = true;
        }
        public void DisposeDelegate() => Dispose();
        public string Version => "V2.0.W10";

        /// <summary>
        /// StatusChanged fires only on a real change, so setting Idle while already Idle raises no
        /// event.
        /// </summary>
        public e_BLEStatus Status
        {
            get => _StatusRO;
            protected set
            {
                if (_StatusRO != value)
                {
                    _StatusRO = value;
                    StatusChanged?.Invoke(_StatusRO);
                }
            }
        }

        /// <summary>
        /// Any value other than None forces Status to Error. Setting None leaves Status as it is.
        /// Callers OR flags in, so earlier errors accumulate until someone assigns the property
        /// outright.
        /// </summary>
        public e_BLEErrors Errors
        {
            get { return _ErrorsRO; }
            protected set
            {
                _ErrorsRO = value;
                if (Errors != e_BLEErrors.None)
                {
                    Status = e_BLEStatus.Error;
                }
            }
        }

        public Action<string> DeviceFound { get; set; }

        private string _DeviceName;
        public string CurrentDevice => _DeviceName;

        /// <summary>
        /// Returns 0 when the scan starts, 769 if a scan is already running and 771 if setup threw.
        /// The exception path also adds ScanError, which switches Status to Error.
        /// </summary>
        public int ScanStart(int scanTimeoutMs)
        {
            try
            {
                if (Status == e_BLEStatus.Scanning)
                {
                    BW10_W("Already scanning... timeout=" + scanTimeoutMs);
                    return 769;
                }

                BW10_I("Scanning... timeout=" + scanTimeoutMs);
                // Tears down any previous timer and watcher first, so at most one of each is live;
                // the Scanning check above does not cover a scan running under Connecting.
                ScanStopInternal("ScanStart");
                Status = e_BLEStatus.Scanning;
                
                // Devices cached by earlier scans are reported at once, before the new watcher
                // finds anything.
                KnownDevices.ForEach(cachedDev =>
                {
                    BW10_D($"Added CACHED BLE device {cachedDev.Name}");
                    DeviceFound?.Invoke(cachedDev.Name);
                });

                ScanStartInternal(scanTimeoutMs);

                return 0;
            }
            catch (Exception e)
            {
                BW10_E("start scan", e);
                Errors |= e_BLEErrors.ScanError;
                return 771;
            }
        }

        /// <summary>
        /// The timeout handler is ScanStopInternal itself; because the timer passes non-null
        /// ElapsedEventArgs, only this path turns Scanning back into Idle on its own.
        /// </summary>
        private void ScanStartInternal(int scanTimeoutMs)
        {
            _TimerScanTimeout = new Timer(scanTimeoutMs);
            _TimerScanTimeout.Elapsed += ScanStopInternal;
            _TimerScanTimeout.Start();
            
            var requestedProperties = new string[] { "System.Devices.Aep.DeviceAddress", "System.Devices.Aep.IsConnected", "System.Devices.Aep.Bluetooth.Le.IsConnectable" };
            string aqsFilter = "(System.Devices.Aep.ProtocolId:=\"{bb7bb05e-5972-42b5-94fc-76eaa7084d49}\")";

            // The new watcher replaces the field, and both handlers compare sender with it, so
            // late events from a replaced watcher are dropped.
            devwatcher = DeviceInformation.CreateWatcher(aqsFilter, requestedProperties, DeviceInformationKind.AssociationEndpoint);

            //now install two event handler functions to tell us about new devices, and to tell us about devices that have been updated.
            devwatcher.Added += DeviceWatcher_Added;
            devwatcher.Updated += Devwatcher_Updated;

            //start the devicewatcher - the event handlers above will receive notices of nearby radios as signals 
            //come within range.
            devwatcher.Start();
        }

        /// <summary>
        /// Acts only on devices already in KnownDevices whose name differs after applying the
        /// update. For example, an entry first seen with one name and later renamed is offered
        /// again to FoundOrConnect.
        /// </summary>
        private void Devwatcher_Updated(DeviceWatcher sender, DeviceInformationUpdate args)
        {
            try
            {
                if (sender != devwatcher)
                    return;

                if (KnownDevices.TryGetById(args.Id, out DeviceCache dev) &&
                    dev != null)
                {
                    var devname = dev.Name;
                    dev.Info.Update(args);
                    if(devname != dev.Name)
                    {
                        BW10_D($"UPDATED[{args.Kind}]: {devname} --> {dev.Name}");
                        FoundOrConnect(dev);
                    }
                }
            }
            catch (Exception e)
            {
                BW10_E("update error", e);
            }
        }

        private DeviceWatcher devwatcher;

        private void DeviceWatcher_Added(DeviceWatcher sender, DeviceInformation args)
        {
            try
            {
                if (sender != devwatcher)
                    return;

                // Unnamed endpoints are skipped, since matching and reporting work purely by name.
                if (string.IsNullOrWhiteSpace(args.Name)) 
                    return;

                BW10_D($"Found BLE device {args.Name} ({args.Id})");
                var dev = new DeviceCache(args);

                // FoundOrConnect runs only when TryAdd returns true with added true, so a device
                // already cached is not reported twice in one run.
                if (!string.IsNullOrWhiteSpace(dev.Name) &&
                    KnownDevices.TryAdd(dev, out bool added) &&
                    added)
                {
                    BW10_D($"Added BLE device {args.Name} ({args.Id})");
                    FoundOrConnect(dev);
                }
            }
            catch (Exception e)
            {
                BW10_E("scan error", e);
            }
        }

        /// <summary>
        /// Any status other than Scanning, in practice Connecting from ConnectStart, takes the
        /// connect branch. The _Device == null test inside SafeLocker lets only the first matching
        /// device start a connection, even if both Added and Updated events arrive for it.
        /// </summary>
        private void FoundOrConnect(DeviceCache device)
        {
            if (Status == e_BLEStatus.Scanning)
            {
                DeviceFound?.Invoke(device.Name);
                return;
            }

            MITEVEX.Utility.Core.Utility.SafeLocker(this, 500, () =>
            {
                if (_DeviceName == device.Name && _Device == null)
                {
                    _Device = device;
                    // The scan is stopped before the connection is set up, so no further watcher
                    // events feed FoundOrConnect for this attempt.
                    ScanStopInternal("Connecting " + _Device.Name);
                    ConnectStartInternal(device);
                }
            });
        }

        /// <summary>
        /// Unlike a timeout, an explicit stop always forces Idle, whatever the previous status was.
        /// </summary>
        public void ScanStop()
        {
            ScanStopInternal("ScanStop");
            Status = e_BLEStatus.Idle;
        }

        /// <summary>
        /// The signature matches ElapsedEventHandler so it can serve as the scan timer's handler.
        /// Manual callers pass a string as sender, which only appears in the log.
        /// </summary>
        protected void ScanStopInternal(object sender = null, ElapsedEventArgs e = null)
        {
            try
            {
                BW10_I("Stopping scan by " + sender?.ToString());
                if (_TimerScanTimeout != null)
                {
                    // The handler is detached before Dispose so a tick already queued cannot
                    // re-enter through this timer.
                    _TimerScanTimeout.Elapsed -= ScanStopInternal;
                    _TimerScanTimeout.Dispose();
                    _TimerScanTimeout = null;
                }

                if (devwatcher != null)
                {
                    // Handlers are removed first, so the watcher can no longer call
                    // DeviceWatcher_Added or Devwatcher_Updated even where the status check below
                    // skips Stop.
                    devwatcher.Added -= DeviceWatcher_Added;
                    devwatcher.Updated -= Devwatcher_Updated;
                    // Stop is called only while the watcher is Started or has completed enumeration.
                    if(devwatcher.Status == DeviceWatcherStatus.Started ||
                       devwatcher.Status == DeviceWatcherStatus.EnumerationCompleted)
                        devwatcher?.Stop();
                }

                // e is non-null only when the scan timer fired, so a timeout ends a plain scan in
                // Idle but leaves Connecting untouched for the connect timer to handle.
                if (e != null && Status == e_BLEStatus.Scanning)
                    Status = e_BLEStatus.Idle;
            }
            catch (Exception ex)
            {
                BW10_E("StopScan", ex);
            }
        }

        protected DeviceCache _Device;

        /// <summary>
        /// Returns 0 once the attempt is under way, 770 if one is already connecting and 772 if
        /// setup threw (also adding ConnectionError). Clearing _Device and storing _DeviceName sets
        /// up the match that FoundOrConnect checks.
        /// </summary>
        public int ConnectStart(string deviceName, int scanTimeoutMs, int connectTimeoutMs)
        {
            try
            {
                if (Status == e_BLEStatus.Connecting)
                {
                    BW10_W("Already connecting... timeout=" + connectTimeoutMs);
                    return 770;
                }
                _Device = null;
                _DeviceName = deviceName;

                BW10_I("Connecting to " + deviceName + "... scanTimeOut=" + scanTimeoutMs + " connectTimeOut=" + connectTimeoutMs);
                Status = e_BLEStatus.Connecting;

                // Do a timer guard on the connection
                _TimerConnectTimeout = new Timer(connectTimeoutMs);
                _TimerConnectTimeout.Elapsed += CancelConnection;
                _TimerConnectTimeout.Start();

                // A device cached by an earlier scan connects immediately without scanning.
                if (KnownDevices.TryGet(deviceName, out DeviceCache device) &&
                    device != null)
                {
                    _Device = device;
                    BW10_I("Connecting to CACHED " + device.Name);
                    ConnectStartInternal(device);
                    return 0;
                }

                // The scan runs while Status stays Connecting, so discovered devices reach the
                // connect branch of FoundOrConnect, not DeviceFound.
                ScanStartInternal(scanTimeoutMs);
                return 0;
            }
            catch (Exception e)
            {
                BW10_E("start connect", e);
                Errors |= e_BLEErrors.ConnectionError;
                return 772;
            }
        }

        /// <summary>
        /// Returns false at the first step that fails: no IO service, unknown service UUID or a
        /// failed subscription. Those paths leave Status at Connecting and the timers running, so
        /// the connect timeout later resets everything to Idle through CancelConnection.
        /// </summary>
        protected virtual async Task<bool> ConnectStartInternal(DeviceCache device)
        {
            try
            {
                // Only this diagnostic log line is guarded; its null-conditional chain reads
                // session details of a service that may not exist yet.
                BW10_D($"Connecting BLE={device.Name}, id={device.Id}, cacheservicename={device?.IOService?.Device?.Name} (id:{device?.IOService?.Device?.DeviceId})(ids:{device?.IOService?.Session?.DeviceId.Id})");
            }
            catch (Exception e)
            {
                BW10_E("Can't retrieve IO service", e);
                device.Dispose();
            }

            // Fills device.IOService on first use and keeps an existing one, so a cached device
            // reuses its service on reconnect.
            await DiscoverService(device);

            if (device?.IOService == null)
            {
                BW10_E("Can't retrieve IO service");
                return false;
            }

            BW10_D($"Session=" + device?.IOService?.Session?.SessionStatus.ToString() +
                 ", Stage=" + Status);

            var serviceuuid = device.IOService.Uuid;
            string chDataTxUUID, chDataRxUUID;
            
            // The service UUID picks the module: an ESP32 analyzer service becomes J1 or J2
            // depending on the device name and uses separate TX and RX characteristics, while
            // AtwJ1 uses one characteristic for both directions.
            if (ModuleUtility.Esp32AnalyzerServiceUUID(serviceuuid.ToString()))
            {
                _BleModule = ModuleUtility.AnalyzerIsJ1FromName(device.Name) ? e_BLEModule.ESP32AnalyzerJ1 : e_BLEModule.ESP32AnalyzerJ2;
                chDataTxUUID = ModuleUtility.Esp32AnalyzerChTxUUID();
                chDataRxUUID = ModuleUtility.Esp32AnalyzerChRxUUID();
            }
            else if (ModuleUtility.AtwJ1ServiceUUID(serviceuuid.ToString()))
            {
                _BleModule = e_BLEModule.AtwJ1;
                chDataTxUUID = ModuleUtility.AtwJ1ChUUID();
                chDataRxUUID = ModuleUtility.AtwJ1ChUUID();
            }
            else
            {
                BW10_E("Unknown service " + device?.IOService?.Uuid);
                return false;
            }
            
            // Enable Rx
            if (!await SubscribeToRW(device, chDataTxUUID, chDataRxUUID, GattClientCharacteristicConfigurationDescriptorValue.Indicate))
            {
                BW10_E("Can't subscribe R/W");
                return false;
            }
            
            // MTU is read only after subscription succeeds, once the GATT session is in use.
            DetectMtuSize(device);
            
            //Stop timeout guard
            if (_TimerScanTimeout != null)
            {
                _TimerScanTimeout.Elapsed -= ScanStopInternal;
                _TimerScanTimeout.Dispose();
                _TimerScanTimeout = null;
            }
            if (_TimerConnectTimeout != null)
            {
                _TimerConnectTimeout.Elapsed -= CancelConnection;
                _TimerConnectTimeout.Dispose();
                _TimerConnectTimeout = null;
            }

            BW10_I("Setup sequence completed. " + Status + " going connected");
            Status = e_BLEStatus.Connected;

            return true;
        }

        /// <summary>
        /// Results are cached on the DeviceCache, so a reconnect takes the recovering branches and
        /// only re-attaches the handler. Detaching and then attaching DataReceivedW10 keeps exactly
        /// one subscription per characteristic. DTX gets two lookup attempts and two descriptor
        /// writes, each retry 300 ms apart. DRX gets one lookup.
        /// </summary>
        protected async Task<bool> SubscribeToRW(DeviceCache device, string chDataTxUUID, string chDataRxUUID, GattClientCharacteristicConfigurationDescriptorValue mode)
        {
            // DTX. Notification. Mobile << Device
            if (device.ChDtx == null)
            {
                GattCommunicationStatus stt;
                int maxtries = 2;
                GattCharacteristicsResult chResult;
                int k;
                // k reaches maxtries only when every attempt hit continue. For example, a success
                // on the second try breaks with k = 1 and goes on.
                for (k = 0; k < maxtries; ++k)
                {
                    BW10_I($"[DTX] Subscribing DTX characteristic {chDataTxUUID} attempt #{k + 1}");
                    chResult = await device.IOService.GetCharacteristicsForUuidAsync(new Guid(chDataTxUUID));
                    device.ChDtx = chResult;

                    if (device.ChDtx == null ||
                        device.ChDtx.ProtocolError != null || device.ChDtx.Status != GattCommunicationStatus.Success ||
                        !(device.ChDtx.Characteristics?.Count > 0))
                    {
                        BW10_E($"[DTX] Can't get DTX characteristic. dtx={device.ChDtx} protocolError={device.ChDtx?.ProtocolError} " +
                            $"status={device.ChDtx?.Status} characts={device.ChDtx?.Characteristics?.Count}");
                        await Task.Delay(300);
                        continue;
                    }
                    break;
                }
                if (k == maxtries)
                {
                    BW10_E("[DTX] Can't get DTX characteristic, attempts overflow");
                    return false;
                }

                BW10_D("Got DTX=" + device.ChDtx.Characteristics[0].ToString());
                device.ChDtx.Characteristics[0].ValueChanged -= DataReceivedW10;
                device.ChDtx.Characteristics[0].ValueChanged += DataReceivedW10;
                // Writing the client configuration descriptor with the given mode (Indicate from
                // ConnectStartInternal) is what makes the device push values to DataReceivedW10.
                stt = await device.ChDtx.Characteristics[0].WriteClientCharacteristicConfigurationDescriptorAsync(mode);
                if (stt != GattCommunicationStatus.Success)
                {
                    BW10_E("[DTX] Can't notify. status=" + stt);
                    await Task.Delay(300);
                    stt = await device.ChDtx.Characteristics[0].WriteClientCharacteristicConfigurationDescriptorAsync(mode);
                    if (stt != GattCommunicationStatus.Success)
                    {
                        BW10_E("[DTX] Can't notify. status=" + stt);
                        return false;
                    }
                }
                else
                    BW10_D("[DTX] Notifying=" + stt);
            }
            else
            {
                // The descriptor is not written again here; only the local handler is re-attached.
                BW10_D($"[DTX] Recovering={device?.ChDtx?.Status}");
                device.ChDtx.Characteristics[0].ValueChanged -= DataReceivedW10;
                device.ChDtx.Characteristics[0].ValueChanged += DataReceivedW10;
            }

            // DRX. Write/WWoutResp/. Mobile >> Device
            if (device.ChDrx == null)
            {
                // WriteData later writes to Characteristics[0] of this result.
                var chResult = await device.IOService.GetCharacteristicsForUuidAsync(new Guid(chDataRxUUID));
                device.ChDrx = chResult;

                if (device.ChDrx == null ||
                    device.ChDrx.ProtocolError != null || device.ChDrx.Status != GattCommunicationStatus.Success ||
                    !(device.ChDrx.Characteristics?.Count > 0))
                {
                    BW10_E($"[CRX] Can't get CRX characteristic. crx={device.ChDrx} " +
                        $"protocolError={device.ChDrx?.ProtocolError} " +
                        $"status={device.ChDrx?.Status} " +
                        $"characts={device.ChDrx?.Characteristics?.Count}");
                    return false;
                }
                BW10_D($"Got DRX={device.ChDrx.Characteristics[0]}");
            }
            else
            {
                BW10_D($"[DRX] Recovering={device?.ChDrx?.Status}");
            }

            return true;
        }

        /// <summary>
        /// Reads services uncached. For each wanted UUID in list order it scans the device's
        /// services, and break only exits the inner loop, so with list [A, B] and both present
        /// IOService ends as B. Matching compares Guid.ToString(), which is lowercase with hyphens,
        /// so list entries must use that form. With no match, IOService stays null and the caller
        /// gives up.
        /// </summary>
        protected async Task DiscoverService(DeviceCache device)
        {
            if (device.IOService == null)
            {
                var ble = await BluetoothLEDevice.FromIdAsync(device.Id);
                var services = await ble.GetGattServicesAsync(BluetoothCacheMode.Uncached);

                if (services.Status != GattCommunicationStatus.Success ||
                    services == null || !(services.Services?.Count > 0))
                {
                    BW10_E($"Error service discovery BLE={device.Name}, id={device.Id}: {services.Status}");
                    return;
                }

                var serviceuuids = ModuleUtility.AnalyzerModuleServicesGet();
                BW10_D($"Finding BLE device {services.Services.Count} services for {serviceuuids.Count} services");
                foreach (var serviceuuid in serviceuuids)
                {
                    foreach (var service in services.Services)
                    {
                        BW10_D($"Searching UUID {serviceuuid} in service {service?.Uuid}: {service.Device.Name}(id:{service.Device.DeviceId})(ids:{service.Session.DeviceId.Id})");
                        if (service?.Uuid.ToString() == serviceuuid)
                        {
                            BW10_I($"Retrieved new IO service={service?.Uuid}");
                            device.IOService = service;
                            break;
                        }
                    }
                }
            }
            else
            {
                BW10_W($"Recovering old IOService={ device?.IOService?.Uuid}, Status={device.IOService.Session.SessionStatus}");
            }
        }

        /// <summary>
        /// Sizes below 23 are ignored and the previous MTU is kept. For example, a MaxPduSize of
        /// 247 gives an MTU of 244.
        /// </summary>
        private void Session_MaxPduSizeChanged(GattSession session, object args)
        {
            try
            {
                if(session.MaxPduSize >= 23)
                {
                    BW10_I("IO service has changed MTU:" + session.MaxPduSize);
                    MTU = session.MaxPduSize - 3; // -1 for Opcode, -2 for Attribute handle in the packet.
                }
            }
            catch(Exception e)
            {
                BW10_E("IO service has changed MTU but errors occourred", e);
            }
        }

        public void ConnectStop()
        {
            CancelConnection("ConnectStop");
        }

        /// <summary>
        /// Shaped like ElapsedEventHandler so the connect timer can call it directly. The finally
        /// block resets the connection id, Status to Idle and MTU to 20 even if teardown threw.
        /// _Device is kept; ConnectStart clears it on the next attempt.
        /// </summary>
        protected virtual void CancelConnection(object sender = null, ElapsedEventArgs e = null)
        {
            try
            {
                BW10_I("Cancel connection by " + sender?.ToString());
                if (_TimerScanTimeout != null)
                {
                    _TimerScanTimeout.Elapsed -= ScanStopInternal;
                    _TimerScanTimeout.Dispose();
                    _TimerScanTimeout = null;
                }
                if (_TimerConnectTimeout != null)
                {
                    _TimerConnectTimeout.Elapsed -= CancelConnection;
                    _TimerConnectTimeout.Dispose();
                    _TimerConnectTimeout = null;
                }
                ScanStopInternal(sender);
            }
            catch (Exception ex)
            {
                BW10_E("CancelConnection", ex);
            }
            finally
            {
                _ConnectedDeviceId = null;
                Status = e_BLEStatus.Idle;
                MTU = 20;
            }
        }

        /// <summary>
        /// Logs only when the value actually changes.
        /// </summary>
        public int MTU
        {
            get => _MTU;
            protected set {
                if(_MTU!= value)
                {
                    _MTU = value;
                    BW10_I("MTU=" + value);
                }
            }
        }

        /// <summary>
        /// Subscribes to session changes first, so later renegotiation updates MTU too. For
        /// example, a MaxPduSize of 185 gives 182, and anything under 23 gives the fallback of 20.
        /// </summary>
        protected void DetectMtuSize(DeviceCache device)
        {
            device.IOService.Session.MaxPduSizeChanged -= Session_MaxPduSizeChanged;
            device.IOService.Session.MaxPduSizeChanged += Session_MaxPduSizeChanged;

            if (device.IOService.Session.MaxPduSize >= 23)
            {
                BW10_I("IO service has MTU:" + device.IOService.Session.MaxPduSize);
                MTU = device.IOService.Session.MaxPduSize - 3; // -1 for Opcode, -2 for Attribute handle in the packet.
            }
            else
                MTU = 20;
        }

        public Action<e_BLEStatus> StatusChanged { get; set; }
        public Action<byte[]> ReceivedData { get; set; }

        /// <summary>
        /// Copies the notified buffer into a new array before logging it and passing it to
        /// ReceivedData; exceptions from the subscriber are caught and logged here.
        /// </summary>
        protected void DataReceivedW10(GattCharacteristic sender, GattValueChangedEventArgs args)
        {
            try
            {
                var data = args.CharacteristicValue.ToArray();
                BW10_DS("Chract=" + sender, data);
                ReceivedData?.Invoke(data);
            }
            catch (Exception e)
            {
                BW10_E("Generic data received", e);
            }
        }

        /// <summary>
        /// Only the module type detected by ConnectStartInternal matters here: every module except
        /// AtwJ1 reports ZL007.
        /// </summary>
        public e_BleFeatureSupport Features
        {
            get
            {
                e_BleFeatureSupport support = 0;

                if (_BleModule != Core.e_BLEModule.AtwJ1)
                {
                    support |= e_BleFeatureSupport.ZL007;
                }

                return support;
            }
        }

        /// <summary>
        /// Returns data.Length on success and 0 after logging any failure: no device, missing
        /// characteristic or a status other than Success. The write uses WriteWithoutResponse, so
        /// Success reflects the local send rather than a device acknowledgement.
        /// </summary>
        public async Task<int> WriteData(byte[] data, int timeout = 500)
        {
            int wroteBytes = 0;
            try
            {
                GattWriteResult wresult;
                if (_Device == null)
                    throw new Exception("Can't wrote data on DRX. No device!");

                wresult = await _Device.ChDrx.Characteristics[0]
                    .WriteValueWithResultAsync(
                               data.AsBuffer(),
                               GattWriteOption.WriteWithoutResponse);

                BW10_DS(">>", data);
                if (wresult == null ||
                    wresult.ProtocolError != null || 
                    wresult.Status != GattCommunicationStatus.Success)
                {
                    throw new Exception("Can't wrote data on DRX. Status=" + wresult);
                }
                wroteBytes = data.Length;
            }
            catch (Exception e)
            {
                BW10_E("Generic", e);
            }

            return wroteBytes;
        }

        /// <summary>
        /// Reads the modbus address byte of a gas module from its address characteristic. Returns 0
        /// after logging on any failure, including no device or no gas service.
        /// </summary>
        public async Task<byte> ModbusAddressRead(int timeout = 500)
        {
            try
            {
                if (_Device?.IOService == null)
                    throw new Exception("Can't read modbus address. No device!");

                // Each of the three GATT calls is bounded separately by timeout through WaitAsync,
                // so the total wait can reach three times that value. An expiry throws, is caught
                // below and yields 0. Only the first gas service UUID in the list is queried.
                var services = await _Device.IOService.Device
                    .GetGattServicesForUuidAsync(new Guid(ModuleUtility.GasModuleServicesGet()[0]), BluetoothCacheMode.Uncached)
                    .AsTask().WaitAsync(TimeSpan.FromMilliseconds(timeout));
                if (services.Status != GattCommunicationStatus.Success || !(services.Services?.Count > 0))
                    throw new Exception("Can't get gas service. Status=" + services.Status);

                var chResult = await services.Services[0]
                    .GetCharacteristicsForUuidAsync(new Guid(ModuleUtility.GasChTxModbusAddressUUID()), BluetoothCacheMode.Uncached)
                    .AsTask().WaitAsync(TimeSpan.FromMilliseconds(timeout));
                if (chResult.Status != GattCommunicationStatus.Success || !(chResult.Characteristics?.Count > 0))
                    throw new Exception("Can't get modbus address characteristic. Status=" + chResult.Status);

                var read = await chResult.Characteristics[0].ReadValueAsync(BluetoothCacheMode.Uncached)
                    .AsTask().WaitAsync(TimeSpan.FromMilliseconds(timeout));
                var value = read.Value?.ToArray();
                if (read.Status != GattCommunicationStatus.Success || !(value?.Length > 0))
                    throw new Exception("Can't read modbus address. Status=" + read.Status);

                BW10_DS("Modbus address", value);
                // Only the first byte of the value is returned; any further bytes are logged but
                // dropped.
                return value[0];
            }
            catch (Exception e)
            {
                BW10_E("ModbusAddressRead", e);
            }

            return 0;
        }

        /// <summary>
        /// Every log line is prefixed with the calling member name and the current Status, so the
        /// state when a message was written can be read from the log.
        /// </summary>
        protected virtual void BW10_I(string message, [System.Runtime.CompilerServices.CallerMemberName] string caller = "BW10_I") => Logger.I(caller + " (" + Status.ToString() + "): " + message);
        protected virtual void BW10_D(string message, [System.Runtime.CompilerServices.CallerMemberName] string caller = "BW10_D") => Logger.D(caller + " (" + Status.ToString() + "): " + message);
        protected virtual void BW10_W(string message, [System.Runtime.CompilerServices.CallerMemberName] string caller = "BW10_W") => Logger.W(caller + " (" + Status.ToString() + "): " + message);
        protected virtual void BW10_E(string message, Exception ex = null, [System.Runtime.CompilerServices.CallerMemberName] string caller = "BW10_E") => Logger.E(caller + " (" + Status.ToString() + "): " + message, ex);
        protected virtual void BW10_DS(string message, byte[] data, [System.Runtime.CompilerServices.CallerMemberName] string caller = "BW10_D") => Logger.DS(caller + " (" + Status.ToString() + "): " + message, data);
    }
}
