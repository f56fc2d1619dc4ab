/*
 * Backs the page that edits one stored customer memory and its samples. Prepare sets the header
 * from the navigation parameter. Initialize then loads the customer through the memories service,
 * or creates an empty one, and LoadMemorySettingsToView copies its fields into the Slot properties
 * the page binds to. Each Slot setter raises IsChanged when the typed value differs from the
 * stored one, and CheckIsChangedOnClosing turns that flag into a save prompt before printing,
 * editing a sample, deleting or leaving. Save copies the Slot values back with
 * LoadViewSettingsToMemory, persists them and navigates as the parameter asks, while messenger
 * subscriptions made in OnAppearing feed print and upload progress into the view.
 */
using System.Linq;
using System.Threading.Tasks;
using System.Collections.Generic;
using System;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using EllaLio.Core.Data.Analyzer;
using EllaLio.Core.Report;
using EllaLio.Core.Utils;
using AASW15.Functions;
using AASW15.Interfaces;
using AASW15.Models;
using AASW15.Services;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Extensions.Logging;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;
using MITEVEX.J1Comm.Report;
using MITEVEX.Lang.Core;
using MITEVEX.Utility.Core;
using AASW15.Localization;

namespace AASW15.ViewModels;
public partial class AnalysisEditViewModel : BaseContentViewModel<AnalysisEditInfo> {
  #region Variazioni per paginazione
  /// <summary>
  /// Page size shared by every instance; VisibleSamples, PageText, CurrentPage and IncPage all
  /// divide or slice the sample list by it.
  /// </summary>
  private static int _SamplesPerPage = 100;
  #endregion Variazioni per paginazione

  private readonly IMemoriesService    _MemoriesService;
  /// <summary>
  /// Navigation parameter stored by Prepare; Initialize returns early while it is still null, so
  /// nothing loads until Prepare has run.
  /// </summary>
  private          AnalysisEditInfo    _Parameter;
  /// <summary>
  /// Customer record being edited; the Slot setters compare against it and Save writes the Slot
  /// values back into it.
  /// </summary>
  private          TabCustomer         _CustomerTab;
  /// <summary>
  /// Filtered copy of the customer's samples that the list binds to, rebuilt by
  /// LoadMemorySettingsToViewExternal.
  /// </summary>
  private          List<TabSample>     _Samples;
  private          Boolean             _ShowFields;
  private          String              _SlotName;
  private          String              _SlotSurname;
  private          String              _SlotAddress;
  private          String              _SlotPhone;
  private          String              _SlotBoiler;
  private          String              _SlotBoilerAddress;
  private          String              _SlotBoilerPhone;
  private          String              _SlotNotes;
  private          String              _SlotOperator;
  private          String              _SlotOperatorAddress;
  private          String              _SlotOperatorPhone;
  private          String              _SlotOperatorEmail;
  private          String              _SlotSiteName;
  private          String              _SlotEmail;
  private          String              _SlotImport;
  private          Int32               _UploadProgress;
  /// <summary>
  /// Zero-based page index; the page shows _Page + 1.
  /// </summary>
  private          Int32               _Page;
  private          Boolean             _PageEdit;
  #region Constructors

  public AnalysisEditViewModel(ILoggerFactory logP, IUtilInfo util, IShellNavigationService navigation, IMessenger messenger, IMemoriesService memoriesService
                             , IPrefService prefs, IUIService uiService, IUIDialog dialog, IVComService vcomService)
      : base(logP, navigation, util, messenger, prefs, uiService, dialog, vcomService, true) {
    _MemoriesService = memoriesService;
    // Report settings are read once here, and LoadMemorySettingsToViewExternal uses them to decide
    // whether average samples are listed.
    _ReportSettings               = PrefProvider.Instance.ReportSettings(_UtilInfo);
    FooterVisibled   = false;
    _ShowFields      = true;
    _Samples         = new List<TabSample>();
    _Page            = 0;
    _PageEdit        = false;
  }

  #endregion Constructors

  #region Methods

  /// <summary>
  /// HeaderText is chosen at preparation time: a new empty customer takes the header text carried
  /// by the parameter, otherwise language string 500 is used.
  /// </summary>
  public override void Prepare(AnalysisEditInfo parameter) {
    EDT_I($"Preparing customer #{parameter?.MemoryId}");
    _Parameter = parameter;
    if (_Parameter.CreatingNewEmptyCustomer) {
      HeaderText = parameter.PageHeaderText;
    } else {
      // IsQrMemory reads _CustomerTab, so before Initialize has loaded a customer the QR suffix (a
      // space plus string 3358) is not added.
      HeaderText = LanguageManager.Instance[500] + ( IsQrMemory ? " " + LanguageManager.Instance[3358] : "" );
    }
  }

  public override async Task Initialize() {
    try {
      // Covers the case where the page initializes without Prepare having been called, by
      // preparing from yk when that is available.
      if (_Parameter == null && yk != null) Prepare(yk);
      if (_Parameter == null) {
        return;
      }

      base.Initialize();
      EDT_I($"Initing customer #{_Parameter?.MemoryId}");
      Busy = true;
      // A MemoryId means an existing memory that is loaded with its samples; without one a blank
      // TabCustomer is created and no Slot values are filled in.
      if (_Parameter?.MemoryId is { } memoryId) {
        TabCustomer? customer = await _MemoriesService?.GetMemoryAndSamples(memoryId);
        _CustomerTab = customer;
        // Passing true as the initialize flag; the Slot assignments inside do not leave IsChanged
        // altered because that method restores it afterwards.
        LoadMemorySettingsToView(_CustomerTab, true);
        EDT_I($"Loaded customer #{_CustomerTab?.Id}");
      } else {
        EDT_I($"Created new customer");
        _CustomerTab = new TabCustomer();
      }
    } catch (Exception ex) {
      EDT_E("Generic", ex);
    } finally {
      Busy = false;
    }
  }

  public override void OnAppeared() {
    base.OnAppeared();
  }

  /// <summary>
  /// Repeats the Prepare fallback, sets the initial IsChanged state and subscribes to progress and
  /// translation messages each time the page appears.
  /// </summary>
  public override async void OnAppearing() {
    try {
      base.OnAppearing();
      if (_Parameter is null && yk is not null) {
        Prepare(yk);
      }

      // On Android and iOS the Samples and Busy notifications are pushed through the main-thread
      // dispatcher so the list redraws before any print starts.
      await Task.Run(async () => {
        // Refresh schermata prima della stampa
        if (DeviceInfo.Platform == DevicePlatform.Android || DeviceInfo.Platform == DevicePlatform.iOS) {
          Application.Current!.Dispatcher.Dispatch(() => {
            OnPropertyChanged(nameof(Samples));
            OnPropertyChanged(nameof(Busy));
          });
        }
      });

      EDT_I($"Appearing customer #{_CustomerTab?.Id}");
      // An existing memory starts unchanged unless the parameter's ShowNext flag is set; a new
      // customer always starts as changed, so leaving it triggers the save prompt.
      if (_Parameter?.MemoryId is { }) {
        IsChanged = _Parameter?.ShowNext ?? false;
      } else {
        IsChanged = true;
      }

      OnPropertyChanged(nameof(IsChanged));

      // All three subscriptions use this class name as their key; translation messages are shown
      // as a toast.
      SubscribeOnMainThread<MessageProgressPrinting>(PrintProgress, nameof(AnalysisEditViewModel), false);
      SubscribeOnMainThread<MessageTranslation>(msg => { PromptToast(msg.MessageStr); }, nameof(AnalysisEditViewModel),
                                                false);
      SubscribeOnMainThread<MessageProgressMemory>(ProgressMemoryChanged, nameof(AnalysisEditViewModel), false);
    } catch (Exception ex) {
      EDT_E("Generic", ex);
    }
  }

  public override async void OnDisappearing() {
    try {
      base.OnDisappearing();
      EDT_I($"Disappearing customer #{_CustomerTab?.Id}. IsChanged:{IsChanged}");

      // Leaving the page with pending edits asks whether to save them first.
      await CheckIsChangedOnClosing();
    } catch (Exception ex) {
      EDT_E("Generic", ex);
    }
  }

  #endregion Methods

  #region Properties

  // Field Visibility
  public Boolean ShowBack => _Parameter?.ShowBack ?? false;
  public Boolean IsQrMemory => _CustomerTab?.HasQrSample ?? false;

  public Boolean CustomerListButtonVisible {
    get => J1;
  }

  public String SlotDate => _CustomerTab?.DateFormatted ?? "";

  public String SlotAnalyserSN => _CustomerTab?.AnalyserSN ?? "";

  /// <summary>
  /// Every Slot setter below follows the same rule: it sets IsChanged only when the value is
  /// non-null, a customer is loaded and the value differs from the stored field. It never clears
  /// IsChanged, so undoing a change by hand still leaves the page marked as changed.
  /// </summary>
  public String SlotSiteName {
    get => _SlotSiteName;
    set {
      if (value is { } && _CustomerTab is { }) {
        if (_CustomerTab?.SiteName != value) {
          IsChanged = true;
        }
      }

      OnPropertyChanged(nameof(IsChanged));
      SetProperty(ref _SlotSiteName, value);
    }
  }

  public String SlotName {
    get => _SlotName;
    set {
      if (value is { } && _CustomerTab is { }) {
        if (_CustomerTab?.Name != value) {
          IsChanged = true;
        }
      }

      OnPropertyChanged(nameof(IsChanged));
      SetProperty(ref _SlotName, value);
    }
  }

  public String SlotSurname {
    get => _SlotSurname;
    set {
      if (value is { } && _CustomerTab is { }) {
        if (_CustomerTab?.Surname != value) {
          IsChanged = true;
        }
      }

      OnPropertyChanged(nameof(IsChanged));
      SetProperty(ref _SlotSurname, value);
    }
  }

  public String SlotAddress {
    get => _SlotAddress;
    set {
      if (value is { } && _CustomerTab is { }) {
        if (_CustomerTab?.Address != value) {
          IsChanged = true;
        }
      }

      OnPropertyChanged(nameof(IsChanged));
      SetProperty(ref _SlotAddress, value);
    }
  }

  public String SlotPhone {
    get => _SlotPhone;
    set {
      if (value is { } && _CustomerTab is { }) {
        if (_CustomerTab?.Phone != value) {
          IsChanged = true;
        }
      }

      OnPropertyChanged(nameof(IsChanged));
      SetProperty(ref _SlotPhone, value);
    }
  }

  public String SlotEmail {
    get => _SlotEmail;
    set {
      if (value is { } && _CustomerTab is { }) {
        if (_CustomerTab?.Email != value) {
          IsChanged = true;
        }
      }

      OnPropertyChanged(nameof(IsChanged));
      SetProperty(ref _SlotEmail, value);
    }
  }

  public String SlotBoiler {
    get => _SlotBoiler;
    set {
      if (value is { } && _CustomerTab is { }) {
        if (_CustomerTab?.Boiler != value) {
          IsChanged = true;
        }
      }

      OnPropertyChanged(nameof(IsChanged));
      SetProperty(ref _SlotBoiler, value);
    }
  }

  public String SlotBoilerAddress {
    get => _SlotBoilerAddress;
    set {
      if (value is { } && _CustomerTab is { }) {
        if (_CustomerTab?.BoilerAddress != value) {
          IsChanged = true;
        }
      }

      OnPropertyChanged(nameof(IsChanged));
      SetProperty(ref _SlotBoilerAddress, value);
    }
  }

  public String SlotBoilerPhone {
    get => _SlotBoilerPhone;
    set {
      if (value is { } && _CustomerTab is { }) {
        if (_CustomerTab?.BoilerPhone != value) {
          IsChanged = true;
        }
      }

      OnPropertyChanged(nameof(IsChanged));
      SetProperty(ref _SlotBoilerPhone, value);
    }
  }

  public String SlotNotes {
    get => _SlotNotes;
    set {
      if (value is { } && _CustomerTab is { }) {
        if (_CustomerTab?.Notes != value) {
          IsChanged = true;
        }
      }

      OnPropertyChanged(nameof(IsChanged));
      SetProperty(ref _SlotNotes, value);
    }
  }

  public String SlotOperator {
    get => _SlotOperator;
    set {
      if (value is { } && _CustomerTab is { }) {
        if (_CustomerTab?.Operator != value) {
          IsChanged = true;
        }
      }

      OnPropertyChanged(nameof(IsChanged));
      SetProperty(ref _SlotOperator, value);
    }
  }

  public String SlotOperatorAddress {
    get => _SlotOperatorAddress;
    set {
      if (value is { } && _CustomerTab is { }) {
        if (_CustomerTab?.OperatorAddress != value) {
          IsChanged = true;
        }
      }

      OnPropertyChanged(nameof(IsChanged));
      SetProperty(ref _SlotOperatorAddress, value);
    }
  }

  public String SlotOperatorPhone {
    get => _SlotOperatorPhone;
    set {
      if (value is { } && _CustomerTab is { }) {
        if (_CustomerTab?.OperatorPhone != value) {
          IsChanged = true;
        }
      }

      OnPropertyChanged(nameof(IsChanged));
      SetProperty(ref _SlotOperatorPhone, value);
    }
  }

  public String SlotOperatorEmail {
    get => _SlotOperatorEmail;
    set {
      if (value is { } && _CustomerTab is { }) {
        if (_CustomerTab?.OperatorEmail != value) {
          IsChanged = true;
        }
      }

      OnPropertyChanged(nameof(IsChanged));
      SetProperty(ref _SlotOperatorEmail, value);
    }
  }

  /// <summary>
  /// Each read builds a new ObservableCollection copied from _Samples, so a binding only sees list
  /// changes after a Samples notification.
  /// </summary>
  public ObservableCollection<TabSample> Samples => new(_Samples);

  /// <summary>
  /// Slices the current page, e.g. with 250 samples and _Page = 2 it skips 200 and takes the
  /// remaining 50.
  /// </summary>
  public ObservableCollection<TabSample> VisibleSamples => new(Samples?.Skip(_Page * _SamplesPerPage)
                                                                     ?.Take(_SamplesPerPage) ?? Array.Empty<TabSample>());

  public Boolean SamplesAreVisible => Samples?.Count > 0;

  /// <summary>
  /// True only when there is more than one page, e.g. 101 samples or more at 100 per page.
  /// </summary>
  public Boolean NeedsPagination => Samples?.Count > _SamplesPerPage;

  /// <summary>
  /// Integer division gives the page count, e.g. 250 samples at 100 per page yield 250 / 100 + 1 =
  /// 3, shown as "1/3" on the first page.
  /// </summary>
  public String PageText => $"{_Page + 1}/{Samples?.Count / _SamplesPerPage + 1}";

  /// <summary>
  /// Bound to the page-number entry box; the text is one-based while _Page is zero-based.
  /// </summary>
  public String CurrentPage {
    get => ( _Page + 1 ).ToString();
    set {
      if (int.TryParse(value, out int inputPage)) {
        // Out-of-range or non-numeric input leaves _Page unchanged, e.g. "5" with 250 samples is
        // rejected because the limit is 3.
        if (inputPage >= 1 && inputPage <= ( Samples?.Count / _SamplesPerPage + 1 )) {
          _Page = inputPage - 1;
        }
      }

      // Edit mode is always closed and the page views refreshed, whether or not the input was
      // accepted.
      PageEdit = false;
      OnPropertyChanged(nameof(PageEdit));
      OnPropertyChanged(nameof(PageText));
      OnPropertyChanged(nameof(VisibleSamples));
    }
  }

  public String SlotImport {
    get => _SlotImport;
    set {
      // Unlike the other Slot setters, this one raises no separate IsChanged notification.
      if (value is { } && _CustomerTab is { } && _CustomerTab.ImportBatch != value) {
        IsChanged = true;
      }

      SetProperty(ref _SlotImport, value);
    }
  }

  /// <summary>
  /// A memory counts as imported when it has a non-empty import batch.
  /// </summary>
  public Boolean IsImported => !string.IsNullOrEmpty(SlotImport);

  /// <summary>
  /// Per-memory print progress, driven by ProgressUpdate through the customer record.
  /// </summary>
  public Boolean SampleProgressVisible => _CustomerTab?.ProgressVisible ?? false;

  public Int32 SampleProgressValue => _CustomerTab?.Progress ?? 0;

  /// <summary>
  /// Input length limits bound by the entry fields: 48 characters for most, 128 for notes and 146
  /// for the three address fields.
  /// </summary>
  public Int32 MaxLengthName => 48;
  public Int32 MaxLengthAnalyserModel => 48;
  public Int32 MaxLengthAnalyserSN => 48;
  public Int32 MaxLengthOperator => 48;
  public Int32 MaxLengthSurname => 48;
  public Int32 MaxLengthAddress => 146;
  public Int32 MaxLengthPhone => 48;
  public Int32 MaxLengthBoiler => 48;
  public Int32 MaxLengthBoilerAddress => 146;
  public Int32 MaxLengthBoilerPhone => 48;
  public Int32 MaxLengthNotes => 128;
  public Int32 MaxLengthEmail => 48;
  public Int32 MaxLengthSiteName => 48;
  public Int32 MaxLengthOperatorAddress => 146;
  public Int32 MaxLengthOperatorPhone => 48;
  public Int32 MaxLengthOperatorEmail => 48;

  [Obsolete("Come gestire il back multiplo")]
  public Boolean ShowFields {
    get => _ShowFields;
    set => SetProperty(ref _ShowFields, value);
  }

  public Boolean PageEdit {
    get => _PageEdit;
    set => SetProperty(ref _PageEdit, value);
  }

  public String LabelBurner => LangConsts.Burner(( byte? )DealerOrLocale);
  public String LabelBurnerAddress => LangConsts.BurnerAddress(( byte? )DealerOrLocale);

  public String LabelName => LangConsts.Name;
  public String LabelSurname => LangConsts.Surname;

  /// <summary>
  /// Clamps incoming values to the range 0 to 100, e.g. 130 is stored as 100 and -5 as 0.
  /// </summary>
  public Int32 UploadProgress {
    get => _UploadProgress;
    set {
      if (value < 0) {
        value = 0;
      }

      if (value > 100) {
        value = 100;
      }

      SetProperty(ref _UploadProgress, value);
    }
  }

  public String ArchiveToString => CustomizationUtility.GetArchiveTranslation(Nortadex, false);

  #endregion Properties

  #region Commands

  /// <summary>
  /// A new command is built on every read; the last page index is count / page size, e.g. 250
  /// samples allow _Page up to 2, and increments beyond that are ignored.
  /// </summary>
  public ICommand IncPage {
    get => new Command(() => {
                         int maxpage = ( Samples?.Count ?? 0 ) / _SamplesPerPage;
                         if (_Page < maxpage) {
                           _Page++;
                         }

                         OnPropertyChanged(nameof(VisibleSamples));
                         OnPropertyChanged(nameof(PageText));
                       });
  }

  /// <summary>
  /// Stops at the first page; the views are refreshed even when _Page did not move.
  /// </summary>
  public ICommand DecPage {
    get => new Command(() => {
                         if (_Page > 0) {
                           _Page--;
                         }

                         OnPropertyChanged(nameof(VisibleSamples));
                         OnPropertyChanged(nameof(PageText));
                       });
  }

  public ICommand PrintCommand {
    // Pending edits are offered for saving before the print starts, so the printed record matches
    // what is on screen.
    get => new Command<TabSample>(async singleSample => {
                                    try {
                                      await CheckIsChangedOnClosing();

                                      uint? singleSampleNumber = singleSample?.Number;
                                      // For average-type samples no single sample number is passed
                                      // to the print call.
                                      if (Record.IsAverage(singleSample?.Type)) {
                                        singleSampleNumber = null;
                                      }

                                      EDT_I($"Print memory #{_CustomerTab?.Id}, sample: {singleSampleNumber} (ONLY for Chemist)");

                                      // A false result, or a missing session service, is only
                                      // logged; a customer without an Id makes .Value throw, which
                                      // ends in the catch and its toast.
                                      if (!( _SessionService?.PrintDbStart(_CustomerTab!.Id.Value, null, singleSampleNumber)
                                                            ?? false )) {
                                        EDT_E("Print error");
                                      }
                                    } catch (Exception ex) {
                                      EDT_E("Print error", ex);
                                      PromptToast(LanguageManager.Instance[3165]);
                                    }
                                  });
  }

  public ICommand SaveWpfCommand {
    // Runs the generated SaveCommand with onlySave set to true, so it saves without navigating.
    get => new Command(async () => { await SaveCommand.ExecuteAsync(true); });
  }

  /// <summary>
  /// The RelayCommand attribute generates SaveCommand, which CheckIsChangedOnClosing and
  /// SaveWpfCommand also run.
  /// </summary>
  [RelayCommand]
  public async Task Save(Boolean onlySave) {
    try {
      Busy = true;
      // Copies the Slot values into _CustomerTab before the service saves it.
      LoadViewSettingsToMemory(ref _CustomerTab);
      _MemoriesService.SaveCustomer(_CustomerTab);
      EDT_I($"Saved memory id:{_CustomerTab?.Id}. OnlySave={onlySave}");

      // IsChanged is cleared before any navigation so the back command and OnDisappearing do not
      // prompt again for data already saved.
      IsChanged = false;
      PromptToast(string.Format(LanguageManager.Instance[3717], LanguageManager.Instance[30]));

      if (onlySave) {
        EDT_I($"Saving memory #{_CustomerTab?.Id} OK. No further navigation required");
        return;
      }

      // Only an explicit true for GotoArchive leads to the archive flow; false or null goes back
      // one page.
      if (_Parameter.GotoArchive is true) {
        EDT_I($"Saving memory #{_CustomerTab?.Id} OK. Going to archive.");
        if (_CustomerTab?.HasQrSample ?? false) {
          // The comparison is false when the session service is null, so in that case the paired
          // branch below runs.
          if (_SessionService?.IsPaired == false) {
            EDT_I($"Saving memory #{_CustomerTab?.Id} OK. Going to archive - not paired.");
            ClearNavigationStack();
            EDT_I($"Saving memory #{_CustomerTab?.Id} OK. Going to archive - not paired - 2.");
            await this.NavigateTo<AnalysisArchiveViewModel>();
            return;
          }
        }

        EDT_I($"Saving memory #{_CustomerTab?.Id} OK. Going to archive - paired.");
        ClearNavigationStack();
        // Waits 300 ms after clearing the navigation stack before opening the main dialog with the
        // paired device.
        await Task.Delay(300);
        await _Dialog.Main(_shellNavigationService, _SessionService?.PairedDevice);
      } else {
        EDT_I($"Saving memory #{_CustomerTab?.Id} OK. Going back.");
        // Goes back through the overridden back command; since IsChanged is already false, it does
        // not prompt again.
        GoBackContentPageCommand.Execute(null);
      }
    } catch (Exception ex) {
      EDT_E("Save error", ex);
      PromptToast(LanguageManager.Instance[3359]);
    } finally {
      Busy = false;
      // Busy is notified again here after being reset.
      OnPropertyChanged(nameof(Busy));
    }
  }

  [RelayCommand]
  public async Task EditSample(TabSample? sample) {
    try {
      EDT_I($"Ssample editing:{sample?.Id}");
      // Pending edits are offered for saving first, so the sample page works from the stored
      // customer data.
      await CheckIsChangedOnClosing();
      // QR samples open a QR result page built from their raw QR data instead of the sample
      // editor.
      if (sample?.IsQrSample ?? false) {
        await NavigateTo<QrResultViewModel, QrReportInfo>(
          new QrReportInfo(false) { Report = new QrReport(sample.QrRaw) });
        EDT_I("edited=");
      } else {
        ReportManager reportManager;
        // A J1-family customer gets a J1ReportManager built from the remembered J1 country; any
        // other family, or UNKNOWN when none is loaded, goes through ReportManager.Factory with
        // the remembered dealer.
        if (_CustomerTab?.Family == e_AnalyzerType.J1) {
          reportManager = new J1ReportManager(PrefProvider.Instance.J1CountryLastRemember);
        } else {
          reportManager = ReportManager.Factory(_CustomerTab?.Family ?? e_AnalyzerType.UNKNOWN,
                                                PrefProvider.Instance.DealerLastRemember);
        }

        List<ReportData> reports = _CustomerTab?.PrintGenerationChemist(reportManager);
        ReportData? reportData = null;
        // With one report it is used directly; otherwise the report whose first data-matrix row
        // holds this sample's number in the column after MU_COLUMN_INDEX is picked, and cells that
        // do not parse as integers are skipped.
        if (reports.Count == 1) {
          reportData = reports[0];
        } else {
          foreach (ReportData data in reports) {
            if (int.TryParse(data.DataMatrix[0, ReportData.MU_COLUMN_INDEX + 1], out int sampleNumberCandidate)) {
              if (sampleNumberCandidate == sample?.Number) {
                reportData = data;
                break;
              }
            }
          }
        }

        // write print measures for average chemist sample
        if (reportData is { }) {
          // Average samples are looked up by language string 1132 and the others by their number
          // as text; when no report matched, no measures are set and the editor still opens.
          sample?.SetVolatileMeasures(reportData.GetValidPrintMeasuresForSampleNumber(Record.IsAverage(sample?.Type)
                                                                                        ? LanguageManager.Instance[
                                                                                          1132]
                                                                                        : sample?.Number.ToString(),
                                                                                      sample?.Type));
        }

        // The sample editor gets the customer, the sample and the ShowNext flag from this page's
        // parameter.
        await NavigateTo<AnalysisEditSampleViewModel, AnalysisEditSampleViewModelParameter>(
          new AnalysisEditSampleViewModelParameter(_CustomerTab, sample, _Parameter.ShowNext));
      }
    } catch (Exception ex) {
      EDT_E($"Open sample '{sample?.Id}' error", ex);
      PromptToast(LanguageManager.Instance[61]);
    }
  }

  /// <summary>
  /// Overrides the back command so pending edits can be saved first; IsChanged is cleared
  /// afterwards so the OnDisappearing check that follows does not prompt a second time.
  /// </summary>
  public override ICommand GoBackContentPageCommand {
    get => new Command<int?>(async void (depth) => {
                               try {
                                 EDT_I($"Analysis back editing #{_CustomerTab?.Id}, depth:{depth}");
                                 await CheckIsChangedOnClosing();
                                 IsChanged = false;
                                 base.GoBackContentPageCommand.Execute(depth);
                               } catch (Exception ex) {
                                 EDT_E("Back error", ex);
                               }
                             });
  }

  public ICommand DeleteSampleCommand {
    get => new Command<TabSample>(async singleSample => {
                                    try {
                                      EDT_I($"Delete sample #{singleSample?.Id}");
                                      Busy = true;

                                      // Qr code non usciranno piu dalla sessione.
                                      if (singleSample?.IsQrSample ?? false) {
                                        return;
                                      }

                                      await CheckIsChangedOnClosing();

                                      // The user must confirm with strings 2931 and 2824;
                                      // cancelling leaves the sample in place and is logged as a
                                      // warning.
                                      if (!await _Dialog?.PromptDisplayOnMainThread(AlertMessage.YesCancelQuestion(
                                              LanguageManager.Instance[2931] + Environment.NewLine
                                            + LanguageManager.Instance[2824]))) {
                                        EDT_W($"User canceled deletion of sample #{singleSample?.Id}");
                                        return;
                                      }

                                      // Deletes the sample through the memories service together
                                      // with the chemist average, then rebuilds the visible list
                                      // from the updated customer.
                                      await _MemoriesService.DeleteSampleAndAverageChemist(_CustomerTab,
                                              singleSample);
                                      LoadMemorySettingsToViewExternal(_CustomerTab);
                                      EDT_I(
                                       $"Deleted sample #{singleSample?.Id} from customer #{_CustomerTab?.Id}");
                                    } catch (Exception ex) {
                                      EDT_E($"Delete sample #{singleSample?.Id} failed", ex);
                                      PromptToast(LanguageManager.Instance[61]);
                                    } finally {
                                      Busy = false;
                                    }
                                  });
  }

  /// <summary>
  /// Shared save prompt: when IsChanged is set it asks whether to save, and on confirmation runs
  /// SaveCommand with onlySave true so no navigation follows. On decline it leaves IsChanged as it
  /// is and the caller decides whether to clear it.
  /// </summary>
  private async Task CheckIsChangedOnClosing() {
    if (IsChanged) {
      EDT_I($"Prompting analysis #{_CustomerTab?.Id}");
      if (await PromptDisplayOnMainThread(new AlertMessage(LanguageManager.Instance[2900],
                                                           string.Format(LanguageManager.Instance[3716],
                                                                         LanguageManager.Instance[30]),
                                                           LanguageManager.Instance[47],
                                                           LanguageManager.Instance[LangID.CANCEL]))) {
        EDT_I($"Saving memory");
        await SaveCommand.ExecuteAsync(true);
        EDT_I($"Saved memory");
      } else {
        EDT_W($"User discaring changed to memory");
      }
    }
  }

  /// <summary>
  /// Forwards progress to the customer record and refreshes the progress bar bindings.
  /// </summary>
  private void ProgressUpdate(Int32 progress) {
    try {
      _CustomerTab.ProgressUpdate(progress);
      OnPropertyChanged(nameof(SampleProgressVisible));
      OnPropertyChanged(nameof(SampleProgressValue));
    } catch (Exception ex) {
      EDT_E("Generic", ex);
    }
  }

  private void PrintProgress(MessageProgressPrinting printMsg) {
    try {
      EDT_I($"Printo progresss={printMsg}" + $", stage={_SessionService?.Stage}");

      // The && binds tighter than the ||, so progress from 0 to 100 is accepted during the Print
      // stage, and a value of 100 is accepted in any stage.
      if (_SessionService?.Stage == e_SessionStage.Print
       && printMsg.Progress      >= 0 && printMsg.Progress                              <= 100
       || printMsg.Progress      == 100) {
        ProgressUpdater(printMsg.Progress, printMsg.MemoryDatabaseId);
      }
    } catch (Exception ex) {
      EDT_E("Generic", ex);
    }
  }

  /// <summary>
  /// Applies progress only when the message carries a memory id equal to the loaded customer's Id;
  /// messages for other memories are ignored.
  /// </summary>
  public void ProgressUpdater(Int32 progress, UInt32? memorySlotId) {
    try {
      if (memorySlotId is { }) {
        uint mId = memorySlotId.Value;
        if (mId == _CustomerTab?.Id) {
          ProgressUpdate(progress);
        }
      }
    } catch { }
  }

  /// <summary>
  /// Pushes a loaded customer into the Slot properties; multi-line addresses are flattened to one
  /// line and trimmed, e.g. "Via\nRoma " becomes "Via Roma".
  /// </summary>
  private async void LoadMemorySettingsToView(TabCustomer? customer, Boolean initialize = false) {
    if (customer is null) {
      return;
    }

    // Assigning the Slots runs their change checks, and a flattened address already differs from
    // the stored text, so the previous IsChanged value is saved here and restored below.
    Boolean lastIsChanged = IsChanged;

    SlotSiteName         = customer.SiteName;
    SlotName             = customer.Name;
    SlotSurname          = customer.Surname;
    SlotAddress          = customer.Address?.Replace('\n', ' ')?.Trim();
    SlotPhone            = customer.Phone;
    SlotEmail            = customer.Email;
    SlotBoiler           = customer.Boiler;
    SlotBoilerAddress    = customer.BoilerAddress?.Replace('\n', ' ')?.Trim();
    SlotBoilerPhone      = customer.BoilerPhone;
    SlotNotes            = customer.Notes;
    SlotOperator         = customer.Operator;
    SlotOperatorAddress  = customer.OperatorAddress?.Replace('\n', ' ')?.Trim();
    SlotOperatorPhone    = customer.OperatorPhone;
    SlotOperatorEmail    = customer.OperatorEmail;
    SlotImport           = customer.ImportBatch;

    IsChanged = lastIsChanged;

    OnPropertyChanged(nameof(IsQrMemory));
    OnPropertyChanged(nameof(SlotDate));
    OnPropertyChanged(nameof(SlotAnalyserSN));
    OnPropertyChanged(nameof(SampleProgressVisible));
    OnPropertyChanged(nameof(IsImported));

    LoadMemorySettingsToViewExternal(customer);
  }

  /// <summary>
  /// Rebuilds _Samples and notifies every paging and list property that depends on it.
  /// </summary>
  private void LoadMemorySettingsToViewExternal(TabCustomer? customer) {
    if (customer is null) {
      return;
    }

    _Samples.Clear();

    // Samples are listed only when the parameter explicitly says false for both GotoArchive and
    // CreatingNewEmptyCustomer; a null parameter or a null flag leaves the list empty.
    if (_Parameter?.GotoArchive == false
     && _Parameter?.CreatingNewEmptyCustomer == false
     && customer.Samples?.Count > 0) {
      foreach (TabSample sample in customer.Samples) {
        if (Record.IsAverage(sample.Type)) {
          // When _ReportSettings is null, or its ReportExportAvgSample is false, average samples are left out.
          if (!_ReportSettings?.ReportExportAvgSample ?? true) {
            continue;
          }
        }

        _Samples.Add(sample);
      }
    }

    OnPropertyChanged(nameof(NeedsPagination));
    OnPropertyChanged(nameof(PageText));
    OnPropertyChanged(nameof(Samples));
    OnPropertyChanged(nameof(VisibleSamples));
    OnPropertyChanged(nameof(SamplesAreVisible));

    OnPropertyChanged(nameof(IsChanged));
  }

  /// <summary>
  /// Copies the fourteen editable Slot values back onto the record; a null record is left
  /// untouched.
  /// </summary>
  private void LoadViewSettingsToMemory(ref TabCustomer? memory) {
    if (memory is null) {
      return;
    }

    memory.SiteName     = SlotSiteName;
    memory.Name         = SlotName;
    memory.Surname      = SlotSurname;
    memory.Address      = SlotAddress;
    memory.Phone        = SlotPhone;
    memory.Email        = SlotEmail;
    memory.Boiler       = SlotBoiler;
    memory.BoilerAddress = SlotBoilerAddress;
    memory.BoilerPhone   = SlotBoilerPhone;
    memory.Notes         = SlotNotes;
    memory.Operator      = SlotOperator;
    memory.OperatorAddress = SlotOperatorAddress;
    memory.OperatorPhone   = SlotOperatorPhone;
    memory.OperatorEmail   = SlotOperatorEmail;
  }

  /// <summary>
  /// Only the three upload progress types move UploadProgress; every other progress type is
  /// ignored.
  /// </summary>
  private void ProgressMemoryChanged(MessageProgressMemory m) {
    try {
      if (m.Type == e_ProgressType.TRANSFER24_UPLOADING
       || m.Type == e_ProgressType.PROSSA_UPLOADING
       || m.Type == e_ProgressType.J1_UPLOADING) {
        UploadProgress = m.Progress;
      }
    } catch (Exception ex) {
      EDT_E("Generic", ex);
    }
  }

  /// <summary>
  /// Log helpers that prefix the message with the calling member's name, supplied by
  /// CallerMemberName.
  /// </summary>
  private void EDT_I(String                 message, [CallerMemberName] String  caller = "EDT_I")
    => Logger.I($"{caller}: {message}", nameof(EDT_I));

  private void EDT_W(String                 message, [CallerMemberName] String  caller = "EDT_W")
    => Logger.I($"{caller}: {message}", nameof(EDT_W));

  private void EDT_E(String message, Exception? ex = null, [CallerMemberName] String caller = "EDT_E")
    => Logger.E($"{caller}.{message}", ex, nameof(EDT_E));

  #endregion Commands
}
