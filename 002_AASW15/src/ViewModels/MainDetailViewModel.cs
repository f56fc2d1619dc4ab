/*
 * Backs the main detail page of a device session. It exposes the display text, flags and commands
 * that the page binds to, and it starts a background device bootstrap when the page is prepared
 * for a logged-in, paired session that is idle or disconnected. Page lifecycle calls drive the
 * flow: Prepare stores the analyzer and may launch the bootstrap, OnAppearing subscribes to
 * preference, settings, progress, error, recovery and session-stage messages, and the disappearing
 * callbacks stop the bootstrap retry and pass the event on to the settings view model. The
 * settings view model is created lazily and feeds the busy, changed and start checks.
 * Session-stage messages refresh the bound flags and reset or force the settings view as the
 * connection drops and returns.
 */
using EllaLio.Core.Utils;
using Microsoft.Maui.Controls;
using System.Threading.Tasks;
using System;
using EllaLio.Core.Data.Analyzer;
using AASW15.Extensions;
using AASW15.Functions;
using AASW15.Interfaces;
using AASW15.Services;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Extensions.Logging;
using MITEVEX.Lang.Core;
using MITEVEX.Utility.Core;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using AASW15.Localization;
using static AASW15.Functions.MessageProgressMemory;
using static AASW15.Services.IPrefService;
namespace AASW15.ViewModels;

public partial class MainDetailViewModel : BaseContentViewModel<Models.Device>
{
	#region PRIVATE MEMBERS
	/// <summary>
	/// Created only on the first read of SettingsVM. Most members test this field directly, so they
	/// treat settings that were never opened as absent.
	/// </summary>
	private AnalysisSettingsViewModel _SettingsVM = null;
	private Models.Device _Analyzer;
	/// <summary>
	/// Set inside the bootstrap task and cleared in its finally block and in OnDisappeared. Prepare
	/// reads it to decide whether to start a new task, and the task reads it before its delayed
	/// second attempt.
	/// </summary>
	private bool _BootstrapTaskRunning = false;
	private Task _BootstrapTask;
	#endregion

	#region PUBLIC ATTIBUTES
	public string AnalysisMode
	{
		get
		{
			// One branch takes the label from a stored preference index into a fixed mode list.
			// The other takes it from the live data-logger mode reported by the session. Both
			// return an empty string when nothing matches.
			if (H2AnyKind)
			{
				var Modes = Constants.DataLoggerModesForH2();
				int i = 0;
				for (i = 0; i < Modes.Count; i++)
				{
					// The loop looks for the entry whose position equals the stored preference,
					// which defaults to 0. For example, a preference of 1 with Modes[1] periodic
					// returns language entry 3255 in upper case. A preference past the end of the
					// list, or a mode other than manual or periodic, reaches the error log below.
					if (i == _Prefs.Get<Prefs.APP_H2_DATALOGGER_MODE>(0))
					{
						switch (Modes[i].Enum)
						{
							case e_DataLoggerModesU.DATA_LOGGER_MANUAL: return LanguageManager.Instance[3256].ToUpperInvariant();
							case e_DataLoggerModesU.DATA_LOGGER_PERIODIC: return LanguageManager.Instance[3255].ToUpperInvariant();
						}
					}
				}
				MAIN_E($"Cant' find H2 analysis mode description", null);
				return "";
			}
			else
			{
				// Null when there is no analysis service or no mode, which leads to the empty
				// string at the end.
				var Mode = _SessionService.AnaSrv?.DataLoggerMode;
				if (Mode != null)
				{
					switch (Mode)
					{
						case e_DataLoggerModesU.DATA_LOGGER_ATESTATION: return "AdE";
						case e_DataLoggerModesU.DATA_LOGGER_UNI10389: return LanguageManager.Instance[3139];
						case e_DataLoggerModesU.DATA_LOGGER_UNI10389_2: return "UNI 10389-2";
						case e_DataLoggerModesU.DATA_LOGGER_UNDEFINED: return LanguageManager.Instance[1603];
						case e_DataLoggerModesU.DATA_LOGGER_PERIODIC: return LanguageManager.Instance[1604];
						case e_DataLoggerModesU.DATA_LOGGER_MANUAL:
							{
								// The manual mode label depends on a boolean preference that
								// defaults to false.
								if (_Prefs.Get<Prefs.APP_DATALOGGER_PC>(false)) return LanguageManager.Instance[3256].ToUpperInvariant();
								return LangConsts.ManualSnapshotShort(Constants.J1Americas);
							}
						case e_DataLoggerModesU.DATA_LOGGER_SNAPSHOT:
							{
								return LanguageManager.Instance[3712];
							}
					}
				}
			}
			return "";
		}
	}
	public bool IsBootstrapped
	{
		get
		{
			// True only when paired and in the Pinging or Snap stage. Every other stage, including
			// BootStrap, reads false.
			return (_SessionService?.IsPaired == true) && (_SessionService.Stage == e_SessionStage.Pinging || _SessionService.Stage == e_SessionStage.Snap);
		}
	}
	/// <summary>
	/// Busy is set by AnalysisSettingsCommand and cleared by preference messages and by some
	/// transitions into Pinging.
	/// </summary>
	public bool IsBootstrappedOrNotBusyMobile => (IsBootstrapped && !Busy);
	public bool ProgressUnspecified { get; set; }
	public string DeviceIcon
	{
		get
		{
			// Falls back to a constant when the paired device icon is null, empty or whitespace.
			if (!string.IsNullOrWhiteSpace(_SessionService?.PairedDevice?.Icon)) return _SessionService?.PairedDevice?.Icon;
			return Constants.Kx;
		}
	}
	public AnalysisSettingsViewModel SettingsVM
	{
		get
		{
			// Built once with the same services as this view model; later reads return the same
			// instance.
			_SettingsVM = _SettingsVM ?? new(_Logs, _UtilInfo, _shellNavigationService, _Messenger, _Prefs, _uiService, _Dialog, _VComService);
			return _SettingsVM;
		}
	}
	/// <summary>
	/// True while paired and a bootstrap task, BootStrap stage or Print stage is active. On Windows
	/// it also stays true until the settings view model exists, is not busy and has appeared,
	/// because StartAnalysis saves settings directly on that platform.
	/// </summary>
	public bool IsBusyOrInvalidSettings => (_SessionService?.IsPaired == true && (_BootstrapTaskRunning || _SessionService.Stage == e_SessionStage.BootStrap || _SessionService.Stage == e_SessionStage.Print))
		|| (_UtilInfo.RuntimePlatform == e_RuntimePlatform.Windows && (_SettingsVM == null || _SettingsVM.Busy || !_SettingsVM.Appeared));

	/// <summary>
	/// Checks if settings is changed
	/// </summary>
	public override bool IsChanged => _SettingsVM?.IsChanged == true;
	public string AnalysisStartTitle => LanguageManager.Instance[250];
	public string ScanToString => CustomizationUtility.GetQRScanTranslation(Nortadex);
	public string ArchiveToString => CustomizationUtility.GetArchiveTranslation(Nortadex);
	public string FindUsToString => CustomizationUtility.GetFindUsTranslation(Nortadex);
	/// <summary>
	/// Recomputed from the remembered dealer on each read, as is the icon below.
	/// </summary>
	public string TutorialToString => Constants.TUTORIAL_TEXT(PrefProvider.Instance.DealerLastRemember);
	public string TutorialToIcon => Constants.TUTORIAL_ICON(PrefProvider.Instance.DealerLastRemember);
	#endregion

	#region PUBLIC COMMANDS
	/// <summary>
	/// Each read of the property builds a new Command. Exceptions thrown while starting navigation
	/// are logged and not rethrown.
	/// </summary>
	public ICommand ScanQrCodeCommand => new Command(() =>
	{
		try
		{
			AppCenterUtils.TrackEvent(nameof(ScanQrCodeCommand));
			NavigateTo<QrScanViewModel>();
		}
		catch (Exception excp)
		{
			MAIN_E("Generic", excp);
		}
	});
	public ICommand ShowArchiveCommand => new Command(() =>
	{
		try
		{
			AppCenterUtils.TrackEvent(nameof(ShowArchiveCommand));
			NavigateTo<AnalysisArchiveViewModel>();
		}
		catch (Exception excp)
		{
			MAIN_E("Generic", excp);
		}
	});
	/// <summary>
	/// Runs only in the Pinging stage. It uses the device's current logger settings, or the pending
	/// ones if there are unsaved edits, and asks whether reconfiguration is required. It then saves
	/// settings, opens settings, warns about a missing fuel, or opens the analysis page.
	/// </summary>
	[RelayCommand]
	public async Task StartAnalysis()
	{
		try
		{
			if (_SessionService?.Stage.Pinging() != true)
			{
				MAIN_I($"Ignoring Start command on stage={_SessionService?.Stage}");
				return;
			}
			var SensorModeIni = _SessionService.AnaSrv.DataLoggerMode;
			var IntervalModeIni = _SessionService.AnaSrv.DataLoggerIntervalUnit;
			var SampleIni = _SessionService.AnaSrv.DataLoggerSamples;
			// Pending edits take precedence, so the reconfiguration check judges the settings that
			// would actually be applied.
			if (IsChanged)
			{
				SensorModeIni = SettingsVM.AnalysisMode.Enum;
				IntervalModeIni = SettingsVM.DataLoggerTimeUnit;
				SampleIni = SettingsVM.DataLoggerSamples;
			}
			var Reconfigure = Constants.ReconfigurationRequired(_SessionService.AnaSrv.MemoryPositionKx, _SessionService.AnaSrv.Family, SensorModeIni, IntervalModeIni, SampleIni, _UtilInfo.RuntimePlatform, Dealer);
			bool ConfirmDefaults = false;
			if (Reconfigure)
			{
				int MessageID = J1 ? 3502 : 3213;
				ConfirmDefaults = await PromptDisplayOnMainThread(Models.AlertMessage.YesCancelQuestion(LanguageManager.Instance[MessageID]));
				// Declining the prompt ends the command with nothing changed.
				if (!ConfirmDefaults) return;
			}
			// On Windows, pending edits or accepted defaults are saved and the command stops
			// there, so the user has to start again afterwards. Accepting defaults first selects
			// the first mode in the list.
			if (_UtilInfo.RuntimePlatform == e_RuntimePlatform.Windows && (IsChanged | ConfirmDefaults))
			{
				MAIN_I($"Windows saving settings. Defaults={ConfirmDefaults}");
				if (ConfirmDefaults) SettingsVM.AnalysisMode = SettingsVM.AnalysisModes[0];
				SettingsVM.SaveSettings("Main.StartAnalysis(applydewfaults=" + ConfirmDefaults + ")");
				return;
			}
			else if (_UtilInfo.RuntimePlatform != e_RuntimePlatform.Windows && ConfirmDefaults)
			{
				MAIN_I($"Apply defaults in settings page");
				await NavigateTo<AnalysisSettingsViewModel>();
				return;
			}
			else if (_UtilInfo.RuntimePlatform == e_RuntimePlatform.Windows && _SessionService.AnaSrv.FuelCurrent == null)
			{
				MAIN_I("No fuel selecetd");
				_Dialog.PromptDisplayNonBlocking(new Models.AlertMessage(
					 LanguageManager.Instance[2900],
					 string.Format(LanguageManager.Instance[3515], LanguageManager.Instance[264]) + "!",
					LanguageManager.Instance[LangID.OK], false));
				return;
			}
			var AnalysisParameter = new AnalysisViewModelParameter();
			// A parameter left in the session's last state resumes that analysis instead of a new
			// one.
			if (_SessionService.LastState is AnalysisViewModelParameter OldState) //Recovering
			{
				MAIN_I($"Recovering");
				AnalysisParameter = OldState;
			}
			MAIN_I($"Start Analysis Command {AnalysisParameter}");
			await NavigateTo<AnalysisViewModel, AnalysisViewModelParameter>(AnalysisParameter);
		}
		catch (Exception excp)
		{
			MAIN_E("Generic", excp);
		}
	}
	public ICommand AnalysisSettingsCommand => new Command(() =>
	{
		try
		{
			// Busy stays set until a preferences message or a session transition into Pinging
			// clears it.
			Busy = true;
			base.OnPropertyChanged(nameof(IsBootstrappedOrNotBusyMobile));
			AppCenterUtils.TrackEvent(nameof(AnalysisSettingsCommand));
			NavigateTo<AnalysisSettingsViewModel>();
		}
		catch (Exception excp)
		{
			MAIN_E("Can't open settings", excp);
		}
	});
	public ICommand FindUsCommand => new Command(() =>
	{
		try
		{
			Logger.D("MENUMASTER.SELECT=" + Constants.URL_ASSISTANCE(DealerOrLocale));
			AppCenterUtils.TrackEvent(nameof(FindUsCommand));
			// Opens the assistance URL built for the current dealer or locale.
			_Dialog.OpenBrowserAsync(Constants.URL_ASSISTANCE(DealerOrLocale));
		}
		catch (Exception excp)
		{
			MAIN_E("Generic", excp);
		}
	});
	public ICommand TutorialCommand => new Command(async () =>
		{
			try
			{
				Logger.D("MENUMASTER.SELECT=" + Constants.URL_TUTORIAL(DealerOrLocale));
				AppCenterUtils.TrackEvent(nameof(TutorialCommand));
				await _Dialog.OpenBrowserAsync(Constants.URL_TUTORIAL(DealerOrLocale)).ConfigureAwait(false);
			}
			catch (Exception excp)
			{
				MAIN_E("Generic", excp);
			}
		});
	public ICommand ShowFuelsCommand
	{
		get
		{
			// Null until SettingsVM has created the settings view model.
			return _SettingsVM?.ShowFuelsCommand;
		}
	}
	#endregion
	public MainDetailViewModel(ILoggerFactory logP, IShellNavigationService navigation, IUtilInfo util, IMessenger messenger, IPrefService prefs, IUIService uiService, IUIDialog dialog, IVComService vcomService) : base(logP, navigation, util, messenger, prefs, uiService, dialog, vcomService, true)
	{
		HeaderText = LanguageManager.Instance[3102];
		FooterVisibled = false;
		MAIN_I($"Ctored new MainDetailViewModel");
		// Only the first instance built registers itself on the session; later instances leave
		// that reference unchanged.
		if (((SessionService)_SessionService).SingletonMain == null)
		{
			MAIN_I($"Ctored new MainDetailViewModel singletoin");
			((SessionService)_SessionService).SingletonMain = this;
		}
	}
	public override void Prepare(Models.Device analyzer)
	{
		_Analyzer = analyzer;
		// A bootstrap starts only when the user is logged in, stored pairing exists and the stage
		// is Disconnected or Idle. Otherwise only the analyzer is stored.
		if (_SessionService.IsLogged && _SessionService.IsPairedPrefs(out var _))
		{
			if (_SessionService.Stage == e_SessionStage.Disconnected || _SessionService.Stage == e_SessionStage.Idle)
			{
				try
				{
					if (!_BootstrapTaskRunning)
					{
						// The task bootstraps once. On Windows, when the result's first flag is
						// true, its second flag is false and the VCom layer is one of the three
						// listed, it waits 2000 ms and bootstraps again, unless OnDisappeared has
						// cleared the running flag in the meantime.
						_BootstrapTask = new Task(async () =>
						{
							try
							{
								MAIN_I($"OnAppearing.BootstrapTask starting not fast bootstrap, stage={_SessionService.Stage}");
								_BootstrapTaskRunning = true;
								var Result = await _SessionService.Bootstrap(_Analyzer, false, false).ConfigureAwait(false);
								if (Result.Item1 && !Result.Item2 && _UtilInfo.RuntimePlatform == e_RuntimePlatform.Windows)
								{
									// Any other layer, or a null VCom, ends the task after the
									// first attempt.
									if (_VComService?.VCom?.Layer != MITEVEX.VCom.e_VComLayer.LAYER_VCOM_UTILITY
											&& _VComService?.VCom?.Layer != MITEVEX.VCom.e_VComLayer.LAYER_VCOM_OVER_BLE
											&& _VComService?.VCom?.Layer != MITEVEX.VCom.e_VComLayer.LAYER_VCOM) return;
									await Task.Delay(2000);
									if (_BootstrapTaskRunning) await _SessionService.Bootstrap(_Analyzer, false, false).ConfigureAwait(false);
								}
							}
							catch (Exception excp)
							{
								MAIN_E("OnAppearing.BootstrapTask", excp);
							}
							finally
							{
								_BootstrapTaskRunning = false;
							}
						});
						_BootstrapTask.ConfigureAwait(false);
						_BootstrapTask.Start();
					}
					else
					{
						// If a bootstrap is already flagged as running, no new task starts and the
						// stored reference is dropped.
						_BootstrapTask?.Dispose();
						_BootstrapTask = null;
						MAIN_I($"OnAppearing.BootstrapTask disposed");
					}
				}
				catch (Exception excp)
				{
					MAIN_E($"OnAppearing.BootstrapTask task start failure, status={_BootstrapTask?.Status}", excp);
				}
			}
		}
	}
	public override void OnAppearing()
	{
		try
		{
			// Prepare runs here when it has not run yet and yk is non-null.
			if (_Analyzer == null && yk != null) Prepare(yk);
			_Dialog.TopPageHasNoHistorySet(true);
			base.OnAppearing();
			// The subscriptions are keyed by ToString(). Stage messages arrive on a channel named
			// after this type and go to SessionChangedBase.
			SubscribeOnMainThread<MessagePrefsChanged>(PrefsChanged, ToString(), false);
			SubscribeOnMainThread<MessageSettingsChanged>(SettingsChanged, ToString(), false);
			SubscribeOnMainThread<MessageSettingsSaving>(SettingsSaving, ToString(), false);
			SubscribeOnMainThread<MessageProgressMemory>(ProgressMemoryChanged, ToString(), false);
			SubscribeOnMainThread<MessageErrors>(MessageErrorsReceived, ToString(), false);
			SubscribeOnMainThread<MessageAnalysisRecover>(MessageAnalysisRecoverReceived, ToString(), false);
			_Messenger.Register<MainDetailViewModel, MessageSessionStageChanged, int>(this, Constants.MessengerChannel(GetType().Name), (r, m) =>
			{
				SessionChangedBase(m);
			});
			// The appearing event is passed on only to a settings view model that exists and is
			// not already appearing.
			if (_SettingsVM != null && !_SettingsVM.Appearing)
				_SettingsVM.OnAppearing();
			OnPropertyChanged(nameof(IsBusyOrInvalidSettings));
			OnPropertyChanged(nameof(IsBootstrappedOrNotBusyMobile));
		}
		catch (Exception excp)
		{
			MAIN_E("Generic", excp);
		}
	}
	public override void OnAppeared()
	{
		try
		{

			base.OnAppeared();
			if (_SettingsVM != null && !_SettingsVM.Appeared)
			{
				// The settings view is forced to appear only once the session is past the
				// Connected stage.
				if (_SessionService?.Stage > e_SessionStage.Connected) _SettingsVM.ViewAppearedForce("Detail.OnAppeared");
			}
			OnPropertyChanged(nameof(IsBootstrappedOrNotBusyMobile));
			MAIN_I("Appeared");

		}
		catch (Exception excp)
		{
			MAIN_E("Generic", excp);
		}
	}
	public async override void OnDisappearing()
	{
		try
		{
			base.OnDisappearing();
			// With unsaved edits and a paired session past Connected, the user is asked first, and
			// only a confirmation runs the settings view model's OnDisappearing.
			if (IsChanged && _SettingsVM != null && _SessionService?.Stage > e_SessionStage.Connected)
				if (_SessionService?.IsPaired == true)
					if (await PromptDisplayOnMainThread(new(LanguageManager.Instance[2900], LanguageManager.Instance[3243],
						LanguageManager.Instance[47], LanguageManager.Instance[LangID.CANCEL]))) _SettingsVM.OnDisappearing();
			// Cleared whether or not the prompt ran, so the next OnAppearing passes the event on
			// again.
			if (_SettingsVM != null) _SettingsVM.Appearing = false;
		}
		catch (Exception excp)
		{
			MAIN_E("Generic", excp);
		}
	}
	public override void OnDisappeared()
	{
		try
		{
			base.OnDisappeared();
			// Clearing the flag stops the delayed second bootstrap attempt in Prepare's task.
			_BootstrapTaskRunning = false;
			_SettingsVM?.OnDisappeared();
		}
		catch (Exception excp)
		{
			MAIN_E("Generic", excp);
		}
	}

	#region PRIVATE METHODS

	private void PrefsChanged(Functions.MessagePrefsChanged prefs)
	{
		try
		{
			// The body runs through Utility.SafeLocker on this instance with 500 as an argument.
			// Both branches of the returned flag write a log line.
			if (Utility.SafeLocker(this, 500, () =>
			{
				if (prefs.Status == MessagePrefsChanged.e_PrefStatus.Error) MAIN_E($"{prefs.Caller}[{prefs.Status}] from " + prefs.Sender?.ToString());
				else MAIN_I($"{prefs.Caller}[{prefs.Status}] from " + prefs.Sender?.ToString());
				switch (prefs.Status)
				{
					// Error shows an alert and clears Busy, Saved and JustRefresh clear Busy, and
					// other statuses leave it unchanged. The bound flags, mode and icon are then
					// all refreshed, since a preference change can alter any of them.
					case MessagePrefsChanged.e_PrefStatus.Error:
						PromptDisplayOnMainThread(new(LanguageManager.Instance[2900], $"{LanguageManager.Instance[3214]}", LanguageManager.Instance[LangID.OK]));
						Busy = false;
						break;
					case MessagePrefsChanged.e_PrefStatus.Saved: Busy = false; break;
					case MessagePrefsChanged.e_PrefStatus.JustRefresh: Busy = false; break;
				}
				OnPropertyChanged(nameof(IsBootstrapped));
				OnPropertyChanged(nameof(IsBootstrappedOrNotBusyMobile));
				OnPropertyChanged(nameof(IsBusyOrInvalidSettings));
				OnPropertyChanged(nameof(AnalysisMode));
				OnPropertyChanged(nameof(DeviceIcon));
			})) MAIN_I($"DONE||{prefs.Caller}[{prefs.Status}] IsChanged={IsChanged} from " + prefs.Sender?.ToString());
			else MAIN_I($"DONE||{prefs.Caller}[{prefs.Status}] IsChanged={IsChanged} from " + prefs.Sender?.ToString());
		}
		catch (Exception excp)
		{
			MAIN_E("Generic", excp);
		}
	}
	private void SettingsChanged(Functions.MessageSettingsChanged prefs)
	{
		try
		{
			MAIN_I(prefs.Caller + " from " + prefs.Sender?.ToString());
			// Lets the page react to pending settings edits and to the Windows busy check, which
			// depends on them.
			OnPropertyChanged(nameof(IsChanged));
			OnPropertyChanged(nameof(IsBusyOrInvalidSettings));
		}
		catch (Exception excp)
		{
			MAIN_E("Generic", excp);
		}
	}
	private void SettingsSaving(Functions.MessageSettingsSaving prefs)
	{
		try
		{
			MAIN_I(prefs.Caller + " from " + prefs.Sender?.ToString());
			OnPropertyChanged(nameof(IsBootstrapped));
			OnPropertyChanged(nameof(IsBootstrappedOrNotBusyMobile));
			OnPropertyChanged(nameof(IsBusyOrInvalidSettings));
		}
		catch (Exception excp)
		{
			MAIN_E("Generic", excp);
		}
	}
	private void ProgressMemoryChanged(MessageProgressMemory prog)
	{
		try
		{
			Progress = prog.Progress;
			// Any progress type other than Progressing shows progress as unspecified.
			ProgressUnspecified = prog.Type != e_ProgressType.Progressing;
			OnPropertyChanged(nameof(ProgressUnspecified));
		}
		catch (Exception excp)
		{
			MAIN_E("Generic", excp);
		}
	}
	protected override void SessionChangedBase(Functions.MessageSessionStageChanged m)
	{
		try
		{
			MAIN_I($"Staging {m.Stage}. Settings=" + _SettingsVM?.OBJECTID);
			base.SessionChangedBase(m);
			(DependencyService.Get<MainMasterViewModel>())?.UpdateAnalyzer("MainDetail", m);
			OnPropertyChanged(nameof(IsBootstrapped));
			OnPropertyChanged(nameof(IsBusyOrInvalidSettings));
			OnPropertyChanged(nameof(DeviceIcon));
			if (m.Stage == e_SessionStage.Pinging)
			{
				if (_SettingsVM != null && !_SettingsVM.Appeared) _SettingsVM.ViewAppearedForce("Detail.SessionChanged[PINGING]");
				// Busy is cleared on entering Pinging, except when coming from Pinging itself or
				// from Disconnected.
				if (m.PreviousStage != e_SessionStage.Pinging && m.PreviousStage != e_SessionStage.Disconnected)
				{
					Busy = false;
					OnPropertyChanged(nameof(IsBootstrappedOrNotBusyMobile));
				}

			}
			else if (m.Stage <= e_SessionStage.Connected && _SettingsVM != null)
			{
				MAIN_E("Lost connection: resetting settings VM");
				_SettingsVM.Appeared = false;
			}
		}
		catch (Exception excp)
		{
			MAIN_E("Generic", excp);
		}
	}
	private async void MessageErrorsReceived(MessageErrors obj)
	{
		try
		{
			// Only these two error stages show an alert; all others are ignored.
			switch (obj.ErrorStage)
			{
				case MessageErrors.e_ErrorStage.BluetoothPairedAndroid:
					await PromptDisplayOnMainThread(obj.GetAlertMessage());
					break;
				case MessageErrors.e_ErrorStage.FirmwareIncompatible:
					await PromptDisplayOnMainThread(obj.GetAlertMessage());
					break;
			}
		}
		catch (Exception excp)
		{
			MAIN_E("Generic", excp);
		}
	}
	private void MessageAnalysisRecoverReceived(MessageAnalysisRecover obj)
	{
		try
		{
			MAIN_I("Recovering running analysys");
			// The generated StartAnalysis command is started and not awaited; its own try block
			// logs failures.
			StartAnalysisCommand.ExecuteAsync(obj);
		}
		catch (Exception excp)
		{
			MAIN_E("Generic recovering", excp);
		}
	}
	// PRIVATE METHODS
	#endregion

	#region LOG METHODS
	private void MAIN_I(string message, [CallerMemberName] string caller = "MAIN_I")
	{
		// Each line carries the calling member's name and this instance's OBJECTID.
		Logger.I($"{caller}[{OBJECTID}]: {message}");
	}
	private void MAIN_E(string message, Exception ex = null, [CallerMemberName] string caller = "MAIN_E")
	{
		Logger.E($"{caller}[{OBJECTID}].{message}", ex);
	}
	// LOG METHODS
	#endregion
}
