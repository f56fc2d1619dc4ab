/*
 * Drives device discovery for pairing. It turns a requested connection layer into a scan layer and
 * a tab index, builds a VCom through the VCom service, subscribes to its device-found and status
 * events and starts a scan. Found connection ids become PairViewModel entries in Devices. A
 * placeholder entry is added when a scan ends empty, and picking a real entry stops scanning and
 * navigates to pairing. _Scanning follows the VCom status, _ScanRounds counts scan starts and
 * gates both the automatic scan and the no-device popup, and two permission fields limit how often
 * the permission dialog is shown.
 */
namespace AASW15.ViewModels
{
    using AASW15.Interfaces;
    using AASW15.Models;
    using AASW15.Services;
    using AASW15.Localization;

    using CommunityToolkit.Mvvm.Input;
    using CommunityToolkit.Mvvm.Messaging;

    using Microsoft.Extensions.Logging;
    using Microsoft.Maui.Controls;

    using MITEVEX.Utility.Core;
    using MITEVEX.VCom;

    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Threading.Tasks;

    public partial class ScanViewModel : BaseContentViewModel<ScanParameter>
    {
        #region Private.
        /// <summary>
        /// Passed to AnalyzerServiceFactory each time the layer is rebuilt in ChangeVComLayer;
        /// resolved from DependencyService rather than injected.
        /// </summary>
        private readonly IVComFactory _VComFactory;
        private readonly IMemoriesService _MemoryService;
        private PairViewModel _SelectedDevice;
        /// <summary>
        /// Layer actually scanned on, which can differ from the requested one: SppUsb becomes
        /// NovoSpp, and BluetoothDL2 or GrpcDl2 become Ble.
        /// </summary>
        private e_VComLayer _Layer;
        /// <summary>
        /// Tab index 0 to 2, exposed through ConnectionLayerToTab.
        /// </summary>
        private int _LayerToTab;
        /// <summary>
        /// Scanning task was started.
        /// </summary>
        private Task _ScanTask;
        /// <summary>
        /// Scanning was started (VCom indicated it)
        /// </summary>
        private bool _Scanning;
        // Retry counter.
        private int _ScanRounds;
        /// <summary>
        /// Counts permission dialogs shown; OnAppearing stops asking at 3 and StartScan at 6, both
        /// reading this same counter.
        /// </summary>
        private int _PermissionRounds;
        /// <summary>
        /// Stays -1 until a dialog reports success, then holds perm.Attempts; a value of 0 stops
        /// any further asking in both places.
        /// </summary>
        private int _PermissionResult;
        #endregion

        #region ctor.
        public ScanViewModel(ILoggerFactory logP, IShellNavigationService navigationService, IUtilInfo util, IMessenger messenger, IPrefService prefs, IUIService uiService, IUIDialog dialog, IVComService vcomService)
            : base(logP, navigationService, util, messenger, prefs, uiService, dialog, vcomService, true)
        {

            _MemoryService = DependencyService.Get<IMemoriesService>();
            // Class builder for vcom.
            _VComFactory = DependencyService.Get<IVComFactory>();

            HeaderText = MITEVEX.Lang.Core.LanguageManager.Instance[3104];

            FooterVisibled = true;

            MultiPurposeHeaderIcon = "refresh96";
            // ScannerStartCommand is generated from ScannerStart by RelayCommand, so tapping the
            // refresh icon runs another scan.
            MultiPurposeHeaderCommand = ScannerStartCommand;

            Devices = new ObservableCollection<PairViewModel>();
            _Scanning = false;
            _ScanRounds = 0;
            _PermissionRounds = 0;
            // -1 counts as not yet answered, so the first OnAppearing shows the permission dialog.
            _PermissionResult = -1;
        }

        #endregion

        #region Public.
        /// <summary>
        /// SoftwareTag "BT" hides the Novo and USB tabs, "USB" hides the BT tab, and any other tag
        /// shows all three; errors are logged, not rethrown.
        /// </summary>
        public override void Prepare(ScanParameter parameter)
        {
            try
            {
                SCANVM_I($"Prering {parameter.SoftwareTag} to layer {parameter.Layer}");

                NovoTabVisibility = (parameter.SoftwareTag != "BT");
                UsbTabVisibility = (parameter.SoftwareTag != "BT");
                BtTabVisibility = (parameter.SoftwareTag != "USB");


                // Default SppUsb is equal to SPP, in connection BLE and DL2 has USB variant.
                if (parameter.Layer == e_VComLayer.SppUsb)
                {
                    _Layer = e_VComLayer.NovoSpp;
                }
                else if (parameter.Layer == e_VComLayer.BluetoothDL2 || parameter.Layer == e_VComLayer.GrpcDl2)
                {
                    _Layer = e_VComLayer.Ble; // BT 4.0 coms.
                }
                else
                {
                    _Layer = parameter.Layer;
                }
                // Computed from the requested layer, not _Layer: GrpcDl2 gives tab 2 with _Layer
                // Ble, and SppUsb gives tab 0 with _Layer NovoSpp.
                _LayerToTab = LayerToTab(parameter.Layer);
                // Raised by hand because the three visibility properties have plain private
                // setters that send no notification.
                OnPropertyChanged("NovoTabVisibility");
                OnPropertyChanged("UsbTabVisibility");
                OnPropertyChanged("BtTabVisibility");
            }
            catch (Exception e)
            {
                SCANVM_E("Generic", e);
            }
        }

        /// <summary>
        /// Being async void, any failure after the first await can only be caught by this method's
        /// own try block.
        /// </summary>
        public override async void OnAppearing()
        {
            try
            {
                base.OnAppearing();

                // Prepare runs again on every appearance with yk, so tabs and _Layer are reset
                // each time.
                Prepare(yk);

                // Asks at most 3 times from here and stops once the stored result is 0.
                if (_PermissionRounds < 3 && _PermissionResult != 0)
                {
                    SCANVM_I("SCAN permission asking");

                    // ConfigureAwait(false) lets the rest of this method resume on a thread-pool
                    // thread.
                    var perm = await _Dialog.CheckPermissions(true, false, false).ConfigureAwait(false);
                    if (perm.Success)
                    {
                        _PermissionResult = perm.Attempts;
                        SCANVM_I("permission result=" + _PermissionResult.ToString());
                    }
                    _PermissionRounds++;
                }



                // The scan starts automatically only when nothing is running and no round has
                // started; VComStatusChanged resets _ScanRounds to 0 after the popup, which lets
                // the next appearance scan again.
                if (!_Scanning && _ScanRounds == 0)
                {
                    // The async lambda becomes an Action, so _ScanTask completes at the lambda's
                    // first incomplete await, not when the scan ends; the session is stopped first
                    // under the "FindVM" tag.
                    _ScanTask = new Task(async () =>
                    {
                        _SessionService.Stop("FindVM", false);
                        await StartScan().ConfigureAwait(false);

                    });
                    _ScanTask.ConfigureAwait(false);
                    _ScanTask.Start();
                }
                else
                {
                    // When no automatic scan is started, the previous task reference is released.
                    _ScanTask?.Dispose();
                    _ScanTask = null;
                }
            }
            catch (Exception generic)
            {
                SCANVM_E("Generic", generic);
            }
        }

        /// <summary>
        /// Stopping clears the list and selection and detaches both VCom handlers, so the page
        /// starts empty when it is shown again.
        /// </summary>
        public override void OnDisappearing()
        {
            try
            {
                base.OnDisappearing();
                if (SelectedDevice != null || Devices.Count > 0 || _Scanning || _ScanRounds > 0)
                {
                    StopScan();
                }
            }
            catch (Exception generic)
            {
                SCANVM_E("Generic", generic);
            }
        }

        public bool NovoTabVisibility { get; private set; }
        public bool UsbTabVisibility { get; private set; }
        public bool BtTabVisibility { get; private set; }


        /// <summary>
        /// List of found devices.
        /// </summary>
        public ObservableCollection<PairViewModel> Devices { get; }
        /// <summary>
        /// SetProperty notifies only when the new value differs from the current one.
        /// </summary>
        public PairViewModel SelectedDevice
        {
            get => _SelectedDevice;
            set
            {
                try
                {
                    SetProperty(ref _SelectedDevice, value);
                }
                catch (Exception e)
                {
                    SCANVM_E("Generic", e);
                }
            }
        }

        /// <summary>
        /// The getter returns false; setting the property only raises a change notification, so a
        /// bound refresh indicator reads back false.
        /// </summary>
        public Boolean ScannerIsRefreshing
        {
            get => false;
            set
            {
                OnPropertyChanged("ScannerIsRefreshing");
            }
        }

        /// <summary>
        /// Setting a different tab maps it to a layer, for example 1 to UsbCDC, and starts a new
        /// scan; setting the current value does nothing.
        /// </summary>
        public int ConnectionLayerToTab
        {
            get => _LayerToTab;
            set
            {
                try
                {
                    if (_LayerToTab != value)
                    {
                        _LayerToTab = value;
                        _Layer = TabToLayer(value);

                        // The previous scan is not stopped here; StartScan calls ChangeVComLayer,
                        // which calls StopScan first.
                        _ScanTask = new Task(async () =>
                        {
                            await StartScan();
                        });
                        _ScanTask.ConfigureAwait(false);
                        _ScanTask.Start();
                    }
                }
                catch (Exception e)
                {
                    SCANVM_E("Generic", e);
                }
            }
        }

        /// <summary>
        /// Localized texts looked up by numeric id; Warning is upper-cased with the invariant
        /// culture.
        /// </summary>
        public string Warning => MITEVEX.Lang.Core.LanguageManager.Instance[2900].ToUpperInvariant();
        public string NoDeviceFound => MITEVEX.Lang.Core.LanguageManager.Instance[3228];
        public string TroubleShooting => MITEVEX.Lang.Core.LanguageManager.Instance[3229];

        /// <summary>
        /// Builds a new list on each read by splitting text 3230 on '|'. Because pos++ passes the
        /// old value first, "a|b" gives (0, "1.", "a") and (1, "2.", "b").
        /// </summary>
        public List<MainMasterPageMenuItem> TroubleShootings
        {
            get
            {
                List<MainMasterPageMenuItem> troubleShootings = new();
                int pos = 0;
                foreach (var ts in MITEVEX.Lang.Core.LanguageManager.Instance[3230].Split('|'))
                {
                    troubleShootings.Add(new MainMasterPageMenuItem(pos++, pos.ToString() + ".", ts));
                }
                return troubleShootings;
            }
        }

        /// <summary>
        /// Set by the view; VComStatusChanged invokes it through UISafe after repeated scans find
        /// nothing.
        /// </summary>
        public Action ShowInfoPopup { get; set; }
        #endregion

        #region Commands.
        [RelayCommand]
        public Task ScannerStart()
        {
            // START SCAN.
            return StartScan();
        }

        /// <summary>
        /// Takes the first item of the MAUI selection, or null when the selection is cleared; the
        /// direct cast throws for items that are not PairViewModel.
        /// </summary>
        public void SelectedDeviceChangedBridgeMaui(object sender, SelectionChangedEventArgs eventArgs)
        {
            SelectedDeviceChanged(sender, (PairViewModel)eventArgs.CurrentSelection.FirstOrDefault());
        }
        public void SelectedDeviceChangedBridgeMvx(object sender, object firstArg)
        {
            SelectedDeviceChanged(sender, (PairViewModel)firstArg);
        }

        /// <summary>
        /// Null and placeholder selections only update SelectedDevice. A real device stops
        /// scanning, which clears the list and selection, then navigates using the local selection,
        /// so that clearing does not affect the navigation target.
        /// </summary>
        public async void SelectedDeviceChanged(object sender, PairViewModel selection)
        {
            try
            {
                SelectedDevice = selection;
                if (selection is not null && !selection.AnalyzerEmptyPlaceHolder)
                {
                    StopScan();

                    // On BluetoothDL2, GrpcDl2 and Ble layers, the session's connection layer is
                    // updated with the analyzer name before pairing.
                    if (_VComService.VCom?.Layer == e_VComLayer.BluetoothDL2
                        || _VComService.VCom?.Layer == e_VComLayer.GrpcDl2
                        || _VComService.VCom?.Layer == e_VComLayer.Ble)
                    {

                        // Not awaited, so navigation goes ahead without waiting for the session
                        // update.
                        _SessionService.UpdateConnectionLayer("ToPairVM", selection.AnalyzerName).ConfigureAwait(false);
                    }

                    await NavigateTo<PairViewModel, Models.Device>(selection.Analyzer);
                }
            }
            catch (Exception e)
            {
                SCANVM_E("Generic", e);
            }
        }

        #endregion

        #region Private.
        /// <summary>
        /// Initialize the serial connection.
        /// </summary>
        private async Task<bool> ChangeVComLayer(e_VComLayer layer)
        {
            try
            {
                // Stopping first detaches the handlers from the old VCom before the factory
                // replaces it.
                StopScan();
                SCANVM_I($"Setting connection layer to {layer}");

                // A factory result of 0 means a VCom was built. Each handler is removed before it
                // is added, so repeated calls never subscribe twice. The method returns true even
                // when the factory fails; only an exception gives false, and StartScan ignores the
                // result.
                if (await _VComService.AnalyzerServiceFactory(layer, _VComFactory, _SessionService as SessionService).ConfigureAwait(false) == 0)
                {
                    _VComService.VCom.DeviceFound -= DeviceFoundVcom;
                    _VComService.VCom.DeviceFound += DeviceFoundVcom;

                    _VComService.VCom.StatusChanged -= VComStatusChanged;
                    _VComService.VCom.StatusChanged += VComStatusChanged;
                    SCANVM_I("VCom=" + _VComService.VCom?.ToString());
                }
                else
                {
                    SCANVM_W("VCom layer is null");
                }
                return true;
            }
            catch (Exception generic)
            {
                SCANVM_E("Generic", generic);
                return false;
            }
        }

        /// <summary>
        /// Runs for each connection id reported by the VCom; an id already held as an AnalyzerName
        /// is ignored.
        /// </summary>
        private void DeviceFoundVcom(string connectionId)
        {
            try
            {
                SCANVM_I("new device event connectionId='" + connectionId + "'");
                foreach (var dev in Devices)
                {
                    if (dev.AnalyzerName == connectionId)
                    {
                        // Already in list.
                        return;
                    }
                }

                // A device is dropped with an error log when CreateFromScanInfo gives it no icon.
                Models.Device device = Models.Device.CreateFromScanInfo(connectionId);

                if (device.Icon is null)
                {
                    SCANVM_E("Non KIPA K1 detected. Ignoring " + device.ConnectionId);
                    return;
                }

                var vm = new PairViewModel(_Logs, _UtilInfo, _shellNavigationService, _Messenger, _Prefs, _uiService, _Dialog, _VComService);
                vm.Prepare(device);

                // The "no device found" placeholder is removed so that the list shows only real
                // devices once one arrives.
                var empty = Devices.FirstOrDefault(dev => dev.AnalyzerEmptyPlaceHolder);
                if (empty is not null)
                {

                    UISafe(() =>
                    {
                        Devices.Remove(empty);
                    });
                }

                // Collection changes go through UISafe because the event may come from a non-UI
                // thread.
                UISafe(() =>
                {
                    Devices.Add(vm);
                });
                SCANVM_I("new device event: now= '" + Devices.Count.ToString() + "'");
            }
            catch (Exception generic)
            {
                SCANVM_E("Generic", generic);
            }
        }

        /// <summary>
        /// Handles only an Idle status that follows a scan on BluetoothDL2, GrpcDl2 or Ble, which
        /// marks the end of a scan. _Scanning is updated only after this check, so the check sees
        /// the state before this event.
        /// </summary>
        private void VComStatusChanged(e_VComStatus vcomStatus)
        {
            SCANVM_I($"VCom Status={vcomStatus} scanning={_Scanning} rounds={_ScanRounds} VcomService.Layer='{_VComService?.VCom?.Layer}', inner={_VComService.VCom?.Layer}");
            if (vcomStatus == e_VComStatus.Idle && _Scanning && (_VComService.VCom?.Layer == e_VComLayer.BluetoothDL2 || _VComService.VCom?.Layer == e_VComLayer.GrpcDl2 || _VComService.VCom?.Layer == e_VComLayer.Ble))
            {
                SCANVM_I("Scan done. Found " + Devices.Count.ToString() + " devices");

                // Example: the first scan finds nothing, so _ScanRounds is 1 and only the
                // placeholder is added. A refresh makes it 2, the popup shows and the counter
                // resets to 0. Count is read before the placeholder is queued.
                if (_ScanRounds > 1 && 0 >= Devices.Count)
                {
                    UISafe(() =>
                    {
                        ShowInfoPopup?.Invoke();
                    });
                    _ScanRounds = 0;
                }

                // Adds a placeholder entry with text 3228, which SelectedDeviceChanged recognizes
                // by AnalyzerEmptyPlaceHolder and ignores.
                if (Devices.Count == 0)
                {
                    SCANVM_I("EMPTY ADD Found " + Devices.Count.ToString() + " devices scanning=" + _Scanning.ToString() + " status=" + vcomStatus);
                    Models.Device emptyDevice = Models.Device.CreateNewEmpty(MITEVEX.Lang.Core.LanguageManager.Instance[3228]);
                    PairViewModel vm = new PairViewModel(_Logs, _UtilInfo, _shellNavigationService, _Messenger, _Prefs, _uiService, _Dialog, _VComService);
                    vm.Prepare(emptyDevice);

                    UISafe(() =>
                    {
                        Devices.Add(vm);
                    });
                }

            }
            // Any status other than Scanning clears the flag; Busy, the logo and the refresh icon
            // then follow it.
            _Scanning = (vcomStatus == e_VComStatus.Scanning);

            // Show progess ring, while scanning
            Busy = _Scanning;
            LogoVisible = _Scanning;
            MultiPurposeHeaderIconVisible = !_Scanning;
        }

        /// <summary>
        /// Busy is set before the layer rebuild. _ScanRounds is logged before it is increased and
        /// goes up even when no VCom was built.
        /// </summary>
        private async Task StartScan()
        {
            try
            {
                Busy = true;
                await ChangeVComLayer(_Layer).ConfigureAwait(false);
                SCANVM_I($"Start scanning round {_ScanRounds}... layer={_VComService.VCom?.Layer}");
                // Retry counter increaced.
                _ScanRounds++;
                // Start new scanning.

                if (_VComService.VCom is not null)
                {
                    // A start counts as failed only when the result is nonzero and the VCom is not
                    // already scanning; every other case only logs a warning.
                    var result = _VComService.VCom.ScanStart(20000);
                    if (result != 0 && _VComService.VCom.Status != e_VComStatus.Scanning)
                    {
                        Busy = false;

                        // A missing Bluetooth permission opens the dialog again, up to 6 shows in
                        // total, with the counter shared with OnAppearing.
                        if (_VComService.VCom.Status == e_VComStatus.NoBTPermission)
                        {

                            if (_PermissionRounds < 6 && _PermissionResult != 0)
                            {
                                SCANVM_I("SCAN permission asking 2");

                                var perm = await _Dialog.CheckPermissions(true, false, false).ConfigureAwait(false);
                                if (perm.Success)
                                {
                                    _PermissionResult = perm.Attempts;
                                    SCANVM_I("permission result=" + _PermissionResult.ToString());
                                }
                                _PermissionRounds++;
                            }
                        }
                        else
                        {
                            // Any other failure shows an alert that includes the numeric result
                            // code.
                            await PromptDisplayOnMainThread(new AlertMessage(MITEVEX.Lang.Core.LanguageManager.Instance[3194], MITEVEX.Lang.Core.LanguageManager.Instance[3137] + ": " + result.ToString(), MITEVEX.Lang.Core.LanguageManager.Instance[LangID.OK], false));
                        }
                    }
                    else
                    {
                        SCANVM_W($"Find start result: {result}, VCom status: {_VComService.VCom.Status}");
                    }
                }
                else
                {
                    SCANVM_W("VCom layer is null");
                }
            }
            catch (Exception generic)
            {
                Busy = false;
                SCANVM_E("Generic", generic);
            }
        }

        /// <summary>
        /// _Scanning is cleared at once, while the list and selection are cleared later on the UI
        /// thread. The handlers are removed before ScanStop, so any status event raised by stopping
        /// is not handled here, and the next StartScan subscribes again through ChangeVComLayer.
        /// </summary>
        private void StopScan()
        {
            try
            {
                SCANVM_I("Stop scanning...");

                _Scanning = false;
                UISafe(() =>
                {
                    Busy = false;
                    SelectedDevice = null;
                    Devices.Clear();
                });
                if (_VComService.VCom is not null)
                {
                    _VComService.VCom.StatusChanged -= VComStatusChanged;
                    _VComService.VCom.DeviceFound -= DeviceFoundVcom;
                    _VComService.VCom.ScanStop();
                }
            }
            catch (Exception generic)
            {
                SCANVM_E("Generic", generic);
            }
        }

        /// <summary>
        /// SppUsb and NovoSpp map to tab 0 and UsbCDC to tab 1; every other layer, Ble included,
        /// maps to tab 2.
        /// </summary>
        private int LayerToTab(e_VComLayer layer)
        {
            switch (layer)
            {
                case e_VComLayer.SppUsb:
                case e_VComLayer.NovoSpp:
                    return 0;
                case e_VComLayer.UsbCDC:
                    return 1;
                case e_VComLayer.GrpcDl2:
                default:
                    return 2;
            }
        }
        /// <summary>
        /// Not an exact inverse of LayerToTab: SppUsb goes to tab 0 and comes back as NovoSpp, and
        /// any tab other than 0 or 1 gives Ble.
        /// </summary>
        private e_VComLayer TabToLayer(int tab)
        {
            switch (tab)
            {
                case 0:
                    return e_VComLayer.NovoSpp;
                case 1:
                    return e_VComLayer.UsbCDC;
                case 2:
                default:
                    return e_VComLayer.Ble;
            }
        }

        /// <summary>
        /// Prefixes each message with the calling member's name, for example "StartScan | Start
        /// scanning round 0...".
        /// </summary>
        private void SCANVM_I(string message, [CallerMemberName] string caller = "SCANVM_I")
        {
            Logger.I(caller + " | " + message);
        }
        private void SCANVM_W(string message, [CallerMemberName] string caller = "SCANVM_W")
        {
            Logger.W(caller + " | " + message);
        }
        private void SCANVM_E(string message, Exception ex = null, [CallerMemberName] string caller = "SCANVM_E")
        {
            Logger.E(caller + " | " + message, ex);
        }
        #endregion
    }
}
