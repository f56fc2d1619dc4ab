/*
 * Sets up and drives a terminal-I/O link over Windows GATT on top of BleManager.
 * ConnectStartInternal discovers the I/O service and probes the MTX and MRX characteristics to
 * pick the S50 or SR module kind. It then subscribes to the credit (CTX), data (DTX) and, on S50,
 * MTU (MTX) characteristics in a fixed order, with 300 ms pauses. On S50 the last steps (writing
 * the pending MTU to MRX, then initial credits to CRX) start only once three flags in
 * _S50TioEnable are set; these are set partly in the connect path and partly in the GATT
 * value-changed handlers, so whichever sets the last flag starts those steps. CancelConnection
 * clears this shared handshake state.
 */
using MITEVEX.BLE.Core;
using MITEVEX.Utility.Core;
using System;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading.Tasks;
using Windows.Devices.Bluetooth;
using Windows.Devices.Bluetooth.GenericAttributeProfile;
using Windows.Foundation;

namespace MITEVEX.BLE.W10
{
    /// <summary>
    /// Extends BleManager with the terminal-I/O setup sequence; the base supplies _Device, Status,
    /// MTU, _BleModule, the timeout timers and SubscribeToRW, all used below.
    /// </summary>
    public sealed class BleTIOManager : BleManager, IBleTIOManager
    {
        #region S50 SR

        #region Properties

        /// <summary>
        /// Bit flags for the S50 handshake. DTX is set after the data subscription, CTX when a
        /// credit indication arrives during setup, and MTX when an MTU indication arrives during
        /// setup. The MRX/CRX steps start only when all three are present; CancelConnection clears
        /// them.
        /// </summary>
        private e_S50TerminalIOEnable _S50TioEnable;
        /// <summary>
        /// MTU decoded from the latest MTX indication, raised to 20 if smaller.
        /// WritePendingMTUToMRX sends it to MRX, and it is reset to 0 on cancel.
        /// </summary>
        private Int32 _PendingMTU;

        #endregion

        public BleTIOManager() : base() { }

        protected override void Dispose(Boolean disposing)
        {
            // Once _Disposed is set, repeat calls do nothing here.
            if (_Disposed)
                return;

            base.Dispose(disposing);
        }

        public Action<Byte> CreditsForSendReceived { get; set; }
        public Action<Int32> MtuReceived { get; set; }

        /// <summary>
        /// Writes a single byte of 100 to the first CRX characteristic with a response and waits
        /// synchronously. Returns 0 on success, 1 when the result is null, carries a protocol error
        /// or is not Success, and 2 when there is no device or no CRX lookup. In this class the CRX
        /// lookup is filled by WriteCreditToCRX.
        /// </summary>
        public int WriteCredits(byte creditsForReceive)
        {
            if (_Device?.ChCrx == null)
            {
                BW10_E("Can't wrote CRX (credits for receive). No device!");
                return 2;
            }

            // GetAwaiter().GetResult() blocks until the write completes and rethrows any exception
            // directly, which this method does not catch.
            GattWriteResult result = _Device.ChCrx.Characteristics[0].WriteValueWithResultAsync(new Byte[] { 100 }.AsBuffer(), GattWriteOption.WriteWithResponse).GetAwaiter().GetResult();
            if (result == null || result.ProtocolError != null || result.Status != GattCommunicationStatus.Success)
            {
                BW10_E($"Can't wrote CRX (credits for receive). wrote={result} protocolError={result?.ProtocolError} status={result?.Status}");
                return 1;
            }

            return 0;
        }
        /// <summary>
        /// Sends an MTU to MRX as two little-endian bytes using a synchronous write-with-response.
        /// Returns 3 for zero or negative input without writing, 1 on a failed write result, 2 on
        /// any exception (such as a null _Device or MRX lookup), else 0.
        /// </summary>
        public int WriteMTU(int mtu)
        {
            try
            {
                if (mtu <= 0)
                    return 3;

                BW10_D($"Writing mtuToRx >> {mtu}");

                // Low byte first: mtu 300 (0x012C) gives values[0]=0x2C and values[1]=0x01. Bits
                // above 16 are dropped, so 65536 would be sent as 0.
                Byte[] values = new Byte[2];
                values[1] = (byte)(mtu >> 8);
                values[0] = (byte)(mtu);

                GattWriteResult result = _Device.ChMrx.Characteristics[0].WriteValueWithResultAsync(values.AsBuffer(), GattWriteOption.WriteWithResponse).GetAwaiter().GetResult();
                if (result == null || result.ProtocolError != null || result.Status != GattCommunicationStatus.Success)
                {
                    BW10_E($"Can't wrote MRX (mtu for receive). wrote={result} protocolError={result?.ProtocolError} status={result?.Status}");
                    return 1;
                }

            return 0;
            }
            catch (Exception ex)
            {
                BW10_E($"Generic MTU", ex);
                return 2;
            }
        }
        /// <summary>
        /// Reads the device's remaining send credits, or 0 when there is no device. Writes are
        /// ignored without a device or when value is 0, so credits can be replaced through this
        /// setter but not cleared to zero.
        /// </summary>
        public byte CreditForSend
        {
            get
            {
                return _Device?.CreditsForSend ?? 0;
            }
            set
            {
                if (_Device != null && value > 0)
                    _Device.CreditsForSend = value;
            }
        }

        /// <summary>
        /// Runs the whole setup and returns false at the first failed step, leaving Status
        /// unchanged and the timers running. Each step waits 300 ms first, and each characteristic
        /// lookup or descriptor write is tried at most twice.
        /// </summary>
        protected override async Task<Boolean> ConnectStartInternal(DeviceCache device)
        {
            BW10_D($"Connecting BLE={device.Name}, id={device.Id}, cacheservicename={device?.IOService?.Device?.Name} (id:{device?.IOService?.Device?.DeviceId})(ids:{device?.IOService?.Session?.DeviceId.Id})");

            // IOService must be filled by discovery, since every characteristic lookup below goes
            // through it.
            await DiscoverService(device);

            // Check available services
            // Sample(sui telitu) S50 Ctx, Drx, Dtx, Mtx, Mrx
            // Sample SR Ctx, scCtx, Drx, Dtx, Mtx
            if (device?.IOService == null)
            {
                BW10_E("Can't retrieve IO service");
                return false;
            }

            // Both data UUIDs are passed to SubscribeToDtx for either module kind.
            String TelitIOService_ChDTxUUID = ModuleUtility.TelitTIOChDTxUUID();
            String TelitIOService_ChDRxUUID = ModuleUtility.TelitTIOChDRxUUID();

            /// Determine whether module is based on S50 or SR rtls 
            Boolean isMtuModeAvailable = true;
            // Both flags stay true unless their characteristic fails twice; S50 is chosen only
            // when both MTX and MRX are found.
            Boolean isMrxModeAvailable = true;
            /// Validate MTU characteristics existence
            _Device.ChMtx = await _Device.IOService.GetCharacteristicsForUuidAsync(new Guid(ModuleUtility.TelitTIOChMtuTxUUID()));
            // A lookup counts as failed when the result is null, has a protocol error, is not
            // Success or holds no characteristics; it is then retried once after 300 ms.
            if (_Device.ChMtx == null || _Device.ChMtx.ProtocolError != null || _Device.ChMtx.Status != GattCommunicationStatus.Success || !(_Device.ChMtx.Characteristics?.Count > 0))
            {
                BW10_W($@"[MTX] Can't get MTX characteristic. mtx={_Device.ChMtx} protocolError={_Device.ChMtx?.ProtocolError} status={_Device.ChMtx?.Status} characts={_Device.ChMtx?.Characteristics?.Count}");
                /// 1 Bulk repeate
                await Task.Delay(300);
                _Device.ChMtx = await _Device.IOService.GetCharacteristicsForUuidAsync(new Guid(ModuleUtility.TelitTIOChMtuTxUUID()));
                if (_Device.ChMtx == null || _Device.ChMtx.ProtocolError != null || _Device.ChMtx.Status != GattCommunicationStatus.Success || !(_Device.ChMtx.Characteristics?.Count > 0))
                {
                    BW10_W($@"[MTX] Can't get MTX characteristic. mtx={_Device.ChMtx} protocolError={_Device.ChMtx?.ProtocolError} status={_Device.ChMtx?.Status} characts={_Device.ChMtx?.Characteristics?.Count}");
                    isMtuModeAvailable = false;
                }
            }
            _Device.ChMrx = await _Device.IOService.GetCharacteristicsForUuidAsync(new Guid(ModuleUtility.TelitTIOChMtuRxUUID()));
            if (_Device.ChMrx == null || _Device.ChMrx.ProtocolError != null || _Device.ChMrx.Status != GattCommunicationStatus.Success || !(_Device.ChMrx.Characteristics?.Count > 0))
            {
                BW10_W($@"[MRX] Can't get MRX characteristic. mrx={_Device.ChMrx} protocolError={_Device.ChMrx?.ProtocolError} status={_Device.ChMrx?.Status} characts={_Device.ChMrx?.Characteristics?.Count}");
                /// 1 Bulk repeate
                await Task.Delay(300);
                _Device.ChMrx = await _Device.IOService.GetCharacteristicsForUuidAsync(new Guid(ModuleUtility.TelitTIOChMtuRxUUID()));
                if (_Device.ChMrx == null || _Device.ChMrx.ProtocolError != null || _Device.ChMrx.Status != GattCommunicationStatus.Success || !(_Device.ChMrx.Characteristics?.Count > 0))
                {
                    BW10_W($@"[MRX] Can't get MRX characteristic. mrx={_Device.ChMrx} protocolError={_Device.ChMrx?.ProtocolError} status={_Device.ChMrx?.Status} characts={_Device.ChMrx?.Characteristics?.Count}");
                    isMrxModeAvailable = false;
                }
            }

            // Assigns _BleModule and tests it in one expression. For example, MTX found but MRX
            // missing twice gives Telit_SR.
            if ((_BleModule = isMtuModeAvailable && isMrxModeAvailable ? e_BLEModule.Telit_S50 : e_BLEModule.Telit_SR) == e_BLEModule.Telit_S50)
            {
                BW10_D("S50 Detected");

                /// [S50,1/5] Indication for MTX
                await Task.Delay(300);
                // MTX is subscribed first so the MTU indication handler is attached before the
                // credit and data steps.
                if (!await SubscribeToMtx("[S50,1]").ConfigureAwait(false))
                    return false;

                /// [S50,2/6] Indication for CTX
                await Task.Delay(300);
                if (!await SubscribeToCtx("[S50,2]").ConfigureAwait(false))
                    return false;

                /// [S50,3/7] Notification for DTX
                await Task.Delay(300);
                // On S50 a successful subscription sets the DTX flag in _S50TioEnable.
                if (!await SubscribeToDtx(device, TelitIOService_ChDTxUUID, TelitIOService_ChDRxUUID, GattClientCharacteristicConfigurationDescriptorValue.Notify).ConfigureAwait(false))
                    return false;

                // Skipped when a handler has already completed the sequence and set Connected.
                if (Status != e_BLEStatus.Connected)
                {
                    /// [S50,6/10] MRX MTU
                    /// [S50,7/11] Final CRX
                    if ((_S50TioEnable & e_S50TerminalIOEnable.DTX) != 0 && (_S50TioEnable & e_S50TerminalIOEnable.CTX) != 0 && (_S50TioEnable & e_S50TerminalIOEnable.MTX) != 0)
                    {
                        await Task.Delay(300);
                        if (!await WritePendingMTUToMRX("[S50,6]").ConfigureAwait(false))
                            return false;
                    }
                    else BW10_D($"Waiting before starting step [S50,6], tio={_S50TioEnable.ToString("f")}");
                }

            }
            else
            {
                BW10_D("SR Detected");

                /// [SR,1/3] Indication for CTX
                await Task.Delay(300);
                // SR has no MTX/MRX, so only credits and data are subscribed; the credit
                // indication handler may already set Connected.
                if (!await SubscribeToCtx("[SR,1]").ConfigureAwait(false))
                    return false;

                /// [SR,4/3] Notification for DTX
                await Task.Delay(300);
                if (!await SubscribeToDtx(device, TelitIOService_ChDTxUUID, TelitIOService_ChDRxUUID, GattClientCharacteristicConfigurationDescriptorValue.Notify).ConfigureAwait(false))
                    return false;

                /// [SR,5/3] Final CRX
                await Task.Delay(300);
                // On SR this write does not change Status; Connected is set below or by the CTX
                // handler.
                if (!await WriteCreditToCRX("[SR,3]").ConfigureAwait(false))
                    return false;

                // Runs only for SR; on S50 the MTU comes from the MTX indication instead.
                DetectMtuSize(device);
            }

            // The scan and connect timers are stopped only once setup succeeds or, on S50, is left
            // to the indication handlers, so a failed setup can still be cancelled by the connect
            // timeout.
            if (_TimerScanTimeout != null)
            {
                // Detaching before Dispose keeps a late Elapsed from calling ScanStopInternal
                // after setup.
                _TimerScanTimeout.Elapsed -= ScanStopInternal;
                _TimerScanTimeout.Dispose();
                _TimerScanTimeout = null;
            }
            if (_TimerConnectTimeout != null)
            {
                // Detaching here keeps a late Elapsed from calling CancelConnection on a completed
                // setup.
                _TimerConnectTimeout.Elapsed -= CancelConnection;
                _TimerConnectTimeout.Dispose();
                _TimerConnectTimeout = null;
            }

            // On S50 the final CRX step sets Connected, either here or later from a handler.
            if (_BleModule != e_BLEModule.Telit_S50)
            {
                BW10_I($"Setup sequence completed. {Status.ToString()} going connected");
                // Runs for SR only, whether or not the CTX handler set Connected first.
                Status = e_BLEStatus.Connected;
            }
            return true;
        }
        /// <summary>
        /// After the base cancel, clears the S50 flags and the pending MTU so a later connect waits
        /// for fresh indications instead of reusing these.
        /// </summary>
        protected override void CancelConnection(Object sender = null, System.Timers.ElapsedEventArgs e = null)
        {
            base.CancelConnection(sender, e);

            _S50TioEnable = default(e_S50TerminalIOEnable);
            _PendingMTU = 0;
        }
        #endregion

        #region Private & Internal Logic

        /// <summary>
        /// Attaches the MTU handler to the first MTX characteristic and turns on indications,
        /// retrying the descriptor write once after 300 ms. Relies on ConnectStartInternal having
        /// found MTX with at least one characteristic.
        /// </summary>
        private async Task<Boolean> SubscribeToMtx(String stepToLog)
        {
            BW10_D($"{stepToLog}Got MTX={_Device.ChMtx.Characteristics[0]?.ToString()}");

            // Removing before adding keeps a single attachment when setup runs again on the same
            // characteristic object.
            _Device.ChMtx.Characteristics[0].ValueChanged -= MtuForSendReceivedW10;
            _Device.ChMtx.Characteristics[0].ValueChanged += MtuForSendReceivedW10;

            // Indication for Write MTX
            GattCommunicationStatus status = await _Device.ChMtx.Characteristics[0].WriteClientCharacteristicConfigurationDescriptorAsync(GattClientCharacteristicConfigurationDescriptorValue.Indicate);
            if (status != GattCommunicationStatus.Success)
            {
                BW10_E($"{stepToLog}[MTX] Can't indicate. status={status.ToString()}");
                await Task.Delay(300);
                status = await _Device.ChMtx.Characteristics[0].WriteClientCharacteristicConfigurationDescriptorAsync(GattClientCharacteristicConfigurationDescriptorValue.Indicate);
                if (status != GattCommunicationStatus.Success)
                {
                    BW10_E($"{stepToLog}[MTX] Can't indicate. status={status.ToString()}");
                    return false;
                }
            }
            else
            {
                BW10_D($"{stepToLog}[MTX] Indicating={status.ToString()}");
            }

            // OK
            return true;
        }
        /// <summary>
        /// Looks up CTX itself, at most twice, then attaches the credit handler and enables
        /// indications with one retry. Returns false on either failure; used by both module kinds.
        /// </summary>
        private async Task<Boolean> SubscribeToCtx(String stepToLog)
        {
            _Device.ChCtx = await _Device.IOService.GetCharacteristicsForUuidAsync(new Guid(ModuleUtility.TelitTIOChCTxUUID()));
            if (_Device.ChCtx == null || _Device.ChCtx.ProtocolError != null || _Device.ChCtx.Status != GattCommunicationStatus.Success || !(_Device.ChCtx.Characteristics?.Count > 0))
            {
                BW10_E($@"{stepToLog}[CTX] Can't get CTX characteristic. ctx={_Device.ChCtx} protocolError={_Device.ChCtx?.ProtocolError} status={_Device.ChCtx?.Status} characts={_Device.ChCtx?.Characteristics?.Count}");
                await Task.Delay(300);
                _Device.ChCtx = await _Device.IOService.GetCharacteristicsForUuidAsync(new Guid(ModuleUtility.TelitTIOChCTxUUID()));
                if (_Device.ChCtx == null || _Device.ChCtx.ProtocolError != null || _Device.ChCtx.Status != GattCommunicationStatus.Success || !(_Device.ChCtx.Characteristics?.Count > 0))
                {
                    BW10_E($@"{stepToLog}[CTX] Can't get CTX characteristic. ctx={_Device.ChCtx} protocolError={_Device.ChCtx?.ProtocolError} status={_Device.ChCtx?.Status} characts={_Device.ChCtx?.Characteristics?.Count}");
                    return false;
                }
            }

            BW10_D($"{stepToLog}Got CTX={_Device.ChCtx.Characteristics[0]?.ToString()}");

            // Same remove-then-add pattern as MTX, so a repeated setup never doubles the credit
            // counting.
            _Device.ChCtx.Characteristics[0].ValueChanged -= CreditsForSendReceivedW10;
            _Device.ChCtx.Characteristics[0].ValueChanged += CreditsForSendReceivedW10;

            GattCommunicationStatus status = await _Device.ChCtx.Characteristics[0].WriteClientCharacteristicConfigurationDescriptorAsync(GattClientCharacteristicConfigurationDescriptorValue.Indicate);
            if (status != GattCommunicationStatus.Success)
            {
                BW10_E($"{stepToLog}[CTX] Can't indicate. status={status.ToString()}");
                await Task.Delay(300);
                status = await _Device.ChCtx.Characteristics[0].WriteClientCharacteristicConfigurationDescriptorAsync(GattClientCharacteristicConfigurationDescriptorValue.Indicate);
                if (status != GattCommunicationStatus.Success)
                {
                    BW10_E($"{stepToLog}[CTX] Can't indicate. status={status.ToString()}");
                    return false;
                }
            }
            else
            {
                BW10_D($"{stepToLog}[CTX] Indicating={status.ToString()}");
            }

            // OK
            return true;
        }
        /// <summary>
        /// Delegates to the base SubscribeToRW with the data UUIDs and the given mode. The DTX flag
        /// is recorded only on S50, because only the S50 handshake waits on it.
        /// </summary>
        private async Task<Boolean> SubscribeToDtx(DeviceCache device, String dtx, String drx, GattClientCharacteristicConfigurationDescriptorValue mode)
        {
            Boolean result = await SubscribeToRW(device, dtx, drx, mode);
            if (result && _BleModule == e_BLEModule.Telit_S50)
                _S50TioEnable |= e_S50TerminalIOEnable.DTX;

            return result;
        }
        /// <summary>
        /// S50 steps 6 and 7. Writes _PendingMTU to MRX with one retry after 300 ms, publishes it
        /// as MTU, then chains to the CRX write that sets Connected. It is awaited from
        /// ConnectStartInternal and started without awaiting from the two handlers.
        /// </summary>
        private async Task<Boolean> WritePendingMTUToMRX(String stepToLog)
        {
            Byte[] mtus = new byte[2];
            // Same low-byte-first layout as WriteMTU: 247 becomes { 0xF7, 0x00 }.
            mtus[1] = (byte)(_PendingMTU >> 8);
            mtus[0] = (byte)(_PendingMTU);

            GattWriteResult result = await _Device.ChMrx.Characteristics[0].WriteValueWithResultAsync(mtus.AsBuffer());
            if (result == null || result.ProtocolError != null || result.Status != GattCommunicationStatus.Success)
            {
                BW10_E($"{stepToLog}[MRX] Can't wrote MRX (mtu for receive). wrote={result} protocolError={result?.ProtocolError} status={result?.Status}");
                await Task.Delay(300);
                result = await _Device.ChMrx.Characteristics[0].WriteValueWithResultAsync(mtus.AsBuffer());
                if (result == null || result.ProtocolError != null || result.Status != GattCommunicationStatus.Success)
                {
                    BW10_E($"{stepToLog}[MRX] Can't wrote MRX (mtu for receive). wrote={result} protocolError={result?.ProtocolError} status={result?.Status}");
                    return false;
                }
            }
            else
            {
                BW10_D($"{stepToLog}[MRX] Wrote={result.Status.ToString()}");
            }

            BW10_D($"Required sucessfully {_PendingMTU} MTU");
            // MTU is updated only after MRX accepts the value.
            MTU = _PendingMTU;

            await Task.Delay(300);
            return await WriteCreditToCRX("[S50,7]").ConfigureAwait(false);
        }
        /// <summary>
        /// Looks up CRX, then writes one byte of 100 as the initial credits; each is tried twice
        /// with 300 ms pauses. On S50 this is the last step and sets Connected; on SR it returns
        /// without changing Status.
        /// </summary>
        private async Task<Boolean> WriteCreditToCRX(String stepToLog)
        {
            _Device.ChCrx = await _Device.IOService.GetCharacteristicsForUuidAsync(new Guid(ModuleUtility.TelitTIOChCRxUUID()));
            if (_Device.ChCrx == null || _Device.ChCrx.ProtocolError != null || _Device.ChCrx.Status != GattCommunicationStatus.Success || !(_Device.ChCrx.Characteristics?.Count > 0))
            {
                BW10_E($@"{stepToLog}[CRX] Can't get CRX characteristic. crx={_Device.ChCrx} protocolError={_Device.ChCrx?.ProtocolError} status={_Device.ChCrx?.Status} characts={_Device.ChCrx?.Characteristics?.Count}");
                await Task.Delay(300);
                _Device.ChCrx = await _Device.IOService.GetCharacteristicsForUuidAsync(new Guid(ModuleUtility.TelitTIOChCRxUUID()));
                if (_Device.ChCrx == null || _Device.ChCrx.ProtocolError != null || _Device.ChCrx.Status != GattCommunicationStatus.Success || !(_Device.ChCrx.Characteristics?.Count > 0))
                {
                    BW10_E($@"{stepToLog}[CRX] Can't get CRX characteristic. crx={_Device.ChCrx} protocolError={_Device.ChCrx?.ProtocolError} status={_Device.ChCrx?.Status} characts={_Device.ChCrx?.Characteristics?.Count}");
                    return false;
                }
            }

            BW10_D($"{stepToLog}Got CRX={_Device.ChCrx.Characteristics[0]?.ToString()}");

            await Task.Delay(300);
            // Waits 300 ms after the lookup before writing, matching the pause used between every
            // other step.
            GattWriteResult result = await _Device.ChCrx.Characteristics[0].WriteValueWithResultAsync(new Byte[] { 100/*BLE_MTU_RECEIVE_DEFAULT_VALUE*/}.AsBuffer());

            /// Handle busy state
            if (result == null || result.ProtocolError != null || result.Status != GattCommunicationStatus.Success)
            {
                BW10_E($"{stepToLog}[CRX] Can't wrote CRX (credits for receive). wrote={result} protocolError={result?.ProtocolError} status={result?.Status}");
                await Task.Delay(300);
                result = await _Device.ChCrx.Characteristics[0].WriteValueWithResultAsync(new Byte[] { 100/*BLE_MTU_RECEIVE_DEFAULT_VALUE*/}.AsBuffer());
                if (result == null || result.ProtocolError != null || result.Status != GattCommunicationStatus.Success)
                {
                    BW10_E($"{stepToLog}[CRX] Can't wrote CRX (credits for receive). wrote={result} protocolError={result?.ProtocolError} status={result?.Status}");
                    return false;
                }
            }
            else
            {
                BW10_D($"{stepToLog}[CRX] Wrote={result.Status.ToString()}");
            }

            if (_BleModule == e_BLEModule.Telit_S50)
            {
                BW10_I($"[S50,7/7] Setup sequence completed. Initial credites received. {Status.ToString()} going connected");
                Status = e_BLEStatus.Connected;
            }
            return true;
        }

        /// <summary>
        /// Handles MTX indications. The value is a little-endian 16-bit MTU: bytes { 0xF7, 0x00 }
        /// give 247, while { 0x10, 0x00 } give 16, which is raised to 20. A value shorter than two
        /// bytes throws on arg[1] and is only logged, leaving _PendingMTU at 0.
        /// </summary>
        private void MtuForSendReceivedW10(GattCharacteristic sender, GattValueChangedEventArgs args)
        {
            try
            {
                // notify value contain new mtu, need to acknowledge received
                Byte[] arg = args.CharacteristicValue.ToArray();
                BW10_D($"Chract={sender} value={arg.Stringify()}");

                /// Decode mtu received (MTX)
                _PendingMTU = 0;
                _PendingMTU |= (arg[1] << 8);
                _PendingMTU |= arg[0];
                if (_PendingMTU < 20)
                {
                    BW10_W($"Invalid value for MTU, mtu={_PendingMTU}");
                    _PendingMTU = 20;
                }

                /// [S50,6] Write for MRX
                if (Status != e_BLEStatus.Connected)
                {
                    _S50TioEnable |= e_S50TerminalIOEnable.MTX;
                    if ((_S50TioEnable & e_S50TerminalIOEnable.DTX) != 0 && (_S50TioEnable & e_S50TerminalIOEnable.CTX) != 0)
                    {
                        // Not awaited: the handler returns while the MRX and CRX writes continue.
                        WritePendingMTUToMRX("[S50,6]").ConfigureAwait(false);
                    }
                    else BW10_D($"Waiting before starting step [S50,6], tio={_S50TioEnable.ToString("f")}");
                }
                else
                {
                    MtuReceived?.Invoke(_PendingMTU);
                }
            }
            catch (Exception ex)
            {
                BW10_E($"Generic mtu received", ex);
            }
        }
        /// <summary>
        /// Handles CTX indications by adding the first byte to the device's send credits; for
        /// example, 10 credits on hand plus an indication of { 5 } gives 15. An empty value throws
        /// on arg[0] and is only logged.
        /// </summary>
        private void CreditsForSendReceivedW10(GattCharacteristic sender, GattValueChangedEventArgs args)
        {
            try
            {
                // notify value contain new credits, need to acknowledge received
                Byte[] arg = args.CharacteristicValue.ToArray();
                BW10_D($"Chract={sender} value={arg.Stringify()}");

                /// Decode credit received (CTX)
                _Device.CreditsForSend += arg[0];

                /// [S50,5] Write for MTX
                /// [SR,1] Subscription done
                if (Status != e_BLEStatus.Connected)
                {
                    // On S50 the first credits set the CTX flag and may start the MRX step; on SR
                    // they complete setup directly.
                    if (_BleModule == e_BLEModule.Telit_S50)
                    {
                        _S50TioEnable |= e_S50TerminalIOEnable.CTX;
                        if ((_S50TioEnable & e_S50TerminalIOEnable.DTX) != 0 && (_S50TioEnable & e_S50TerminalIOEnable.MTX) != 0)
                        {
                            // Not awaited, as in the MTU handler; the MRX and CRX writes continue
                            // after this returns.
                            WritePendingMTUToMRX("[S50,6]").ConfigureAwait(false);
                        }
                        else BW10_D($"Waiting before starting step [S50,6], tio={_S50TioEnable.ToString("f")}");
                    }
                    else
                    {
                        BW10_I($"[SR,4/3] Setup sequence completed. Initial credites received. {Status.ToString()} going connected");
                        Status = e_BLEStatus.Connected;
                    }
                }
            }
            catch (Exception ex)
            {
                BW10_E($"Generic credit received", ex);
            }
        }

        #region Buffering Methods

        /// <summary>
        /// Log overrides prefix each message with "TIO.", the calling member and the current
        /// Status. CallerMemberName fills caller, so the default string appears only where the
        /// compiler supplies no member name.
        /// </summary>
        protected override void BW10_I(String message, [System.Runtime.CompilerServices.CallerMemberName] String caller = "BW10_TIO_I") { Logger.I($"TIO.{caller} ({Status.ToString()}): {message}"); }
        protected override void BW10_D(String message, [System.Runtime.CompilerServices.CallerMemberName] String caller = "BW10_TIO_D") { Logger.D($"TIO.{caller} ({Status.ToString()}): {message}"); }
        protected override void BW10_W(String message, [System.Runtime.CompilerServices.CallerMemberName] String caller = "BW10_TIO_W") { Logger.W($"TIO.{caller} ({Status.ToString()}): {message}"); }
        protected override void BW10_E(String message, Exception ex = null, [System.Runtime.CompilerServices.CallerMemberName] String caller = "BW10_TIO_E") { Logger.E($"TIO.{caller} ({Status.ToString()}): {message}", ex); }
        protected override void BW10_DS(String message, byte[] data, [System.Runtime.CompilerServices.CallerMemberName] String caller = "BW10_TIO_D") { Logger.DS($"TIO.{caller} ({Status.ToString()}): {message}", data); }

        #endregion

        #endregion
    }
}
