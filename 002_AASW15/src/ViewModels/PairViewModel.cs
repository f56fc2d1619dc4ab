using Command = Microsoft.Maui.Controls.Command;
using System.Threading.Tasks;
using System;
using System.Windows.Input;
using AASW15.Functions;
using AASW15.Interfaces;
using AASW15.Localization;
using AASW15.Models;
using AASW15.Services;
using MITEVEX.Lang.Core;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Extensions.Logging;
using System.Runtime.CompilerServices;
using MITEVEX.Utility.Core;

namespace AASW15.ViewModels;

public class PairViewModel : BaseContentViewModel<Device>
{
    #region object
    private Device _Analyzer;
    private bool _Bootstrapped;
    private string _Errors;

    private const int RETRIES = 3;
    private int _Retries;
    private bool _BootstrapTaskRunning;
    private Task _BootstrapTask;
    #endregion

    public PairViewModel(ILoggerFactory logP, IUtilInfo util, IShellNavigationService navigation, IMessenger messenger, IPrefService prefs, IUIService uiService, IUIDialog dialog, IVComService vcomService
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
        PAIRVM("nav=" + navigation?.ToString() +
            ", sessService=" + (BaseContentViewModel._SessionService?.ToString() ?? null) +
            ", msg=" + (messenger?.ToString() ?? null)
            );
        HeaderText = LanguageManager.Instance[LangID.PAIR_TITLE];
        FooterVisibled = true;
    }

    #region base

    public override void Prepare(Device analyzer)
    {
        PAIRVM("Pair.Analyzer=" + analyzer?.ToString());

        _Analyzer = analyzer;
        _Bootstrapped = false;
        _Errors = "";
        _Retries = 0;

        _Busy = true;

        this.OnPropertyChanged(nameof(Busy));
        this.OnPropertyChanged(nameof(AnalyzerIcon));
        this.OnPropertyChanged(nameof(AnalyzerIconValid));
        this.OnPropertyChanged(nameof(AnalyzerName));
        this.OnPropertyChanged(nameof(AnalyzerSerial));
        this.OnPropertyChanged(nameof(AnalyzerFirmware));
    }

    public override void OnAppearing()
    {
        try
        {
            base.OnAppearing();
            if (_Analyzer == null && yk != null)
                Prepare(yk);
            Busy = Bootstrapped == false;
            if (Bootstrapped == false && _Retries <= PairViewModel.RETRIES)
                Errors = "";

            this.SubscribeOnMainThread<MessageErrors>(PairViewModel_MessageErrorsReceived, ToString(), false);
        }
        catch (Exception ex)
        {
            PAIRVM_ERR("Generic", ex);
        }
    }

    public override async void OnAppeared()
    {
        try
        {
            base.OnAppeared();

            try
            {
                if (_BootstrapTaskRunning)
                {
                    _BootstrapTask?.Dispose();
                    _BootstrapTask = null;
                    PAIRVM("OnAppeared.BootstrapTask disposed");
                }
                else
                {
                    _BootstrapTask = new(async () =>
                    {
                        try
                        {
                            PAIRVM($"OnAppeared.BootstrapTask starting fast bootstrap, stage={_SessionService.Stage}");
                            _BootstrapTaskRunning = true;

                            _Retries = 1;
                            while (Bootstrapped == false && _Retries <= RETRIES)
                            {
                                PAIRVM($"##>>BOOTSTRAP ATTEMPTS#{_Retries}/{RETRIES} for {Analyzer}");
                                var sessionResult = await _SessionService.Bootstrap(Analyzer, true, false).ConfigureAwait(false);
                                if (sessionResult.Item1)
                                    Bootstrapped = sessionResult.Item2;

                                if (Bootstrapped == false && _Retries <= RETRIES)
                                {
                                    if (sessionResult.Item1 == false) // We need to waaaay the app from exceptions to handle retries etc
                                        _Retries--; //not incremented

                                    // Be sure to close the Analyzer connection service
                                    if (_SessionService.AnaSrv != null)
                                        _SessionService.AnaSrv.Stop("PAIR for SN");
                                    await Task.Delay(2000);
                                }
                                _Retries++;
                            }
                        }
                        catch (Exception ex) { PAIRVM_ERR($"OnAppeared.BootstrapTask", ex); }
                        finally
                        {
                            _BootstrapTaskRunning = false;
                            Busy = false;
                            OnPropertyChanged(nameof(Busy));
                        }

                    });
                    _BootstrapTask.ConfigureAwait(false);
                    _BootstrapTask.Start();
                }


            }
            catch (Exception ex) { PAIRVM_ERR($"OnAppeared.BootstrapTask task start failure, status={_BootstrapTask?.Status}", ex); }

        }
        catch (Exception ex)
        {
            PAIRVM_ERR("Generic", ex);
            Busy = false;
            Errors = ex.Message;
            await PromptDisplayOnMainThread(new AlertMessage(LanguageManager.Instance[LangID.GENERIC_ERROR], ex.Message, LanguageManager.Instance[LangID.OK]));
        }
    }

    public override void OnDisappearing()
    {
        try
        {
            base.OnDisappearing();
            _Retries = RETRIES + 1;
            _BootstrapTaskRunning = false;
            _BootstrapTask?.Dispose();
            _BootstrapTask = null;
        }
        catch (Exception ex) { PAIRVM_ERR("Generic", ex); }
    }

    #endregion

    public Device Analyzer
    {
        get { return _Analyzer; }
    }

    public bool Bootstrapped
    {
        get { return _Bootstrapped; }
        set
        {
            if (SetProperty(ref _Bootstrapped, value))
            {
                OnPropertyChanged(nameof(AnalyzerName));
                OnPropertyChanged(nameof(AnalyzerIcon));
                OnPropertyChanged(nameof(AnalyzerIconValid));
                OnPropertyChanged(nameof(AnalyzerSerial));
                OnPropertyChanged(nameof(AnalyzerFirmware));
            }
        }
    }

    public string Errors
    {
        get { return _Errors; }
        set
        {
            SetProperty(ref _Errors, value);
        }
    }

    public string ConnectionStatus
    {
        get { return SessionService.TranslateGlobalSession(_SessionService.Stage); }
    }

    public bool AnalyzerEmptyPlaceHolder => Analyzer?.EmptyPlaceHolder ?? false;
    public string AnalyzerName => Analyzer?.Model;
    public string? AnalyzerIcon => Analyzer?.Icon;
    public string? AnalyzerIconValid => Analyzer?.IconValid;
    public string AnalyzerSerial => LanguageManager.Instance[LangID.SN] + " " + Analyzer?.Serial;
    public string AnalyzerFirmware => LanguageManager.Instance[LangID.FW] + " V." + Analyzer?.Firmware;

    public int StopVisible => 14;

    public ICommand PairCommand
    {
        get { return new Command(() => PairAndNavigateHome()); }
    }
    public ICommand CancelCommand
    {
        get
        {
            return new Command(() =>
            {
                try
                {
                    PAIRVM_ERR("Windows user stop!");
                    _Retries = RETRIES + 1;
                }
                catch (Exception ex) { PAIRVM_ERR("Generic", ex); }
            });
        }
    }

    protected override void SessionChangedBase(MessageSessionStageChanged m)
    {
        base.SessionChangedBase(m);
        OnPropertyChanged(nameof(ConnectionStatus));
    }

    private async void PairViewModel_MessageErrorsReceived(MessageErrors obj)
    {
        try
        {
            switch (obj.ErrorStage)
            {
                // Probably we are internally supposed to take care of this
                case MessageErrors.e_ErrorStage.BluetoothPairedAndroid:
                    if (_Retries >= RETRIES)
                        await PromptDisplayOnMainThread(obj.GetAlertMessage(LangID.OK));
                    break;

                // Small errors that doesn't terminate the app
                case MessageErrors.e_ErrorStage.BootstrapFailed:
                    if (_Retries >= RETRIES)
                        Errors = obj.ErrorTranslated;
                    break;

                // Interrupt to the natural course of events, we need to tell the user, new firmware needed or outdated display
                case MessageErrors.e_ErrorStage.FirmwareIncompatible:
                case MessageErrors.e_ErrorStage.DeviceNotCompatible:
                    _Retries = RETRIES + 1;
                    await PromptDisplayOnMainThread(obj.GetAlertMessage(LangID.OK)); // Needs approval from user, blocking
                    Errors = obj.ErrorTranslated;
                    break;

                case MessageErrors.e_ErrorStage.SessionService:
                case MessageErrors.e_ErrorStage.BluetoothMissingCharacteristic:
                    break;
            }
        }
        catch (Exception ex) { PAIRVM_ERR("Generic", ex); }

    }

    private async Task PairAndNavigateHome()
    {
        try
        {
            PAIRVM(">> PAIRING " + Analyzer?.ToString());

            _SessionService.Pair();
            await _Dialog.Main(_shellNavigationService, Analyzer);

        }
        catch (Exception ex) { PAIRVM_ERR("Generic", ex); }
    }

    #region logger

    private void PAIRVM(string message, [CallerMemberName] string caller = "PAIRVM") => Logger.I(caller + ": " + message);
    private void PAIRVM_ERR(string message, Exception ex = null, [CallerMemberName] string caller = "PAIRVM_ERR") => Logger.E(caller + "." + message, ex);

    #endregion
}
