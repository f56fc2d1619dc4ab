using Microsoft.Maui.Controls;
using System.Windows.Input;
using System.Threading.Tasks;
using System;
using EllaLio.Core.Report;
using AASW15.Functions;
using AASW15.Interfaces;
using AASW15.Localization;
using AASW15.Services;
using MITEVEX.Lang.Core;
using MITEVEX.Utility.Core;
using Grpc.Core;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Extensions.Logging;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;

namespace AASW15.ViewModels;

public class QrScanViewModel : BaseContentViewModel
{
    private bool _AnySystemError;
    private string _SystemErrorText;

    private int _PermissionRounds;
    private int _PermissionResult;

    public QrScanViewModel(ILoggerFactory logP, IUtilInfo util, IMessenger messenger, IPrefService prefs, IUIService uiService, IUIDialog dialog, IShellNavigationService navigation, IVComService vcomService
#if J1_LITE
        , IOtgArqaService otgArqaService
#endif
                ) :
                        base(logP, navigation, util, messenger, prefs, uiService, dialog, vcomService, true
#if J1_LITE
                , otgArqaService
#endif
                )
    {
        _PermissionRounds = 0;
        _PermissionResult = -1;
    }

    public override async void OnAppearing()
    {
        try
        {
            if (_PermissionRounds < 3 && _PermissionResult != 0)
            {
                QRSCAN_I("QRSCAN permission asking");
                var permResult = await _Dialog.CheckPermissions(ble: false, storage: false, camera: true);
                if (permResult.Success)
                {
                    _PermissionResult = permResult.Attempts;
                    QRSCAN_I("permission result=" + _PermissionResult);
                }
                _PermissionRounds++;
            }

            CheckQrScanErrorStatus();
            base.OnAppearing();
            NavBarText = null;
            NavBarIcon = null;
        }
        catch (Exception ex) { QRSCAN_E("appearing error", ex); }


    }

    public bool AnySystemError => _AnySystemError;
    public string SystemErrorText => _SystemErrorText;

    public ICommand? OnScanResultCommand
    {
        get
        {
            return new Command<string?>(async (res) =>
            {
                await OnScanResult(res);

            });

        }
    }

    private async Task OnScanResult(string? result)
    {
        //Type: "QRCode", Value: "{ "FW1.08","MOD":"MC590A","SN":"234567855502}" }

        var r = new Regex(@"^Type\s*:\s*\w+\s*,\s*Value\s*:\s*(.+)", RegexOptions.Singleline);
        var m = r.Match(result ?? string.Empty);
        string passThrough = string.Empty;
        if (m.Success)
        { // This seems to be the format for the zxing result
            passThrough = m.Groups[1].Value;
        }
        else
        {
            passThrough = result;
        }

        try
        {
            await this.NavigateTo<QrResultViewModel, QrReportInfo>(new(true) { Report = new(passThrough) });
        }
        catch (Exception ex)
        {
            QRSCAN_E("on scan result error, result=" + passThrough, ex);
        }
    }

    private void CheckQrScanErrorStatus()
    {
        try
        {
            var errorStatus = _Dialog.GetGooglePlayServicesStatus();
            _AnySystemError = errorStatus > 0;

            if (_AnySystemError)
                _SystemErrorText = MITEVEX.Lang.Core.LanguageManager.Instance[LangID.ERR_QR_SYS];
            this.OnPropertyChanged(nameof(AnySystemError));
            this.OnPropertyChanged(nameof(SystemErrorText));
        }
        catch (Exception ex) { QRSCAN_E("checking qr status error", ex); }
    }

    #region logger

    private void QRSCAN_I(string message, [CallerMemberName] string caller = "QRSCAN_I") => Logger.I(caller + ": " + message);
    private void QRSCAN_W(string message, [CallerMemberName] string caller = "QRSCAN_W") => Logger.W(caller + ": " + message);
    private void QRSCAN_E(string message, Exception ex = null, [CallerMemberName] string caller = "QRSCAN_E") => Logger.E(caller + "." + message, ex);

    #endregion
}
