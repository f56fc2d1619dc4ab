using System.Threading.Tasks;
using System;
using EllaLio.Core.Report;
using AASW15.Functions;
using AASW15.Interfaces;
using AASW15.Localization;
using AASW15.Models;
using AASW15.Services;
using MITEVEX.Lang.Core;
using MITEVEX.Utility.Core;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Extensions.Logging;
using Microsoft.Maui;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;

namespace AASW15.ViewModels;

public class QrReportInfo
{
    public bool ShowSaveButton { get; set; }
    public QrReport? Report { get; set; }

    public QrReportInfo(bool showSave)
    {
        ShowSaveButton = showSave;
    }
}

public class QrReportResult
{
    public bool Saved { get; set; }
}

public partial class QrResultViewModel : BaseContentViewModel<QrReportInfo>
{
    private QrReportInfo? _QrReportInfo;
    private IMemoriesService _MemoryService;
    private ObservableCollection<QrReport.QrReportItem> _QrReportItems;
    private TabCustomer? _MemorySlot;

    public QrResultViewModel(ILoggerFactory logP, IUtilInfo util, IMessenger messenger, IPrefService prefs, IUIService uiService, IUIDialog dialog, IShellNavigationService navigation, IVComService vcomService, IMemoriesService memoryService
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
        _MemoryService = memoryService;
        _QrReportItems = new();
    }

    public override void Prepare(QrReportInfo qrReport)
    {
        _QrReportInfo = qrReport;

        // For animation
        if (_QrReportInfo?.Report?.Items is { } items)
            foreach (var i in items)
                _QrReportItems.Add(i);

        Busy = false;
        this.OnPropertyChanged(nameof(Busy));
        this.OnPropertyChanged(nameof(ShowSaveButton));
    }

    public override void OnAppearing()
    {
        try
        {
            Busy = false;
            this.OnPropertyChanged(nameof(Busy));

            base.OnAppearing();
            NavBarText = null;
            NavBarIcon = null;
        }
        catch (Exception ex) { QRRES_E("appearing error", ex); }
    }

    public override async void OnDisappearing()
    {
        try
        {
            if (ShowSaveButton == true && _MemorySlot == null)
            {
                var ask = await PromptDisplayOnMainThread(new AlertMessage(LanguageManager.Instance[LangID.ACTN_DISCARD_TITLE],
                LanguageManager.Instance[LangID.ACTN_DISCARD_QR_BODY],
                LanguageManager.Instance[LangID.CANCEL],
                LanguageManager.Instance[LangID.ACTN_SAVE]));
                if (ask == true)
                {
                    SaveQrResultCommand.Execute(null);
                    return;
                }
            }
            base.OnDisappearing();
        }
        catch (Exception ex) { QRRES_E("disappearing error", ex); }
    }

    public ObservableCollection<QrReport.QrReportItem> QrReportItems => _QrReportItems;
    public bool ShowSaveButton => _QrReportInfo?.ShowSaveButton ?? false;

    [RelayCommand]
    public async Task SaveQrResult()
    {
        try
        {
            Busy = true;
            QRRES_I($"Importing qr analysis to archive", "SaveQrResult");
            _MemorySlot = await _MemoryService.AddNewMemoryQR(_QrReportInfo.Report.RawContent);
            QRRES_I($"Saved Qr mem id={_MemorySlot?.Id}", "SaveQrResult");
            if (_MemorySlot?.Id > 0)
                await NavigateTo<AnalysisEditViewModel, AnalysisEditInfo>(new(_MemorySlot.Id, false, true, false));
            else
                PromptToast(LanguageManager.Instance[LangID.QR_IMPORT_NOK]);
        }
        catch (Exception ex) { QRRES_E("save qr error", ex); }
        finally { Busy = false; }
    }

    #region logger

    private void QRRES_I(string message, [CallerMemberName] string caller = "QRRES_I") => Logger.I(caller + ": " + message);
    private void QRRES_E(string message, Exception ex = null, [CallerMemberName] string caller = "QRRES_E") => Logger.E(caller + "." + message, ex);

    #endregion
}
