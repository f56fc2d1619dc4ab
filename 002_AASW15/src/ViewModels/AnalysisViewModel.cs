/*
 * Drives the live analysis page. It starts a session analysis when the page appears. It turns each
 * snapshot message from the session service into the on-screen measure list, the alarm banner, the
 * chart buffer, the autozero/clean icon and the data-logger status. When the page goes away it
 * stops the analysis or offers to import it. The start/pause button follows _LastStatus, which
 * only AnalysisRunning updates from the latest snapshot; most button texts and enabled states are
 * computed properties that UpdateUI refreshes. The parameter in _Parameter carries the Saving,
 * Saved, Disappearing, Recovering and analysis flags and the 1-based sample notes across
 * appear/disappear cycles.
 */
using e_AnalysisDataloggerCmd = EllaLio.Core.Communication.CommandConstants.e_AnalysisDataloggerCmd;
using EllaLio.Core.Report;
using static EllaLio.Core.Communication.CommandConstants;
using EllaLio.Core.Data.Analyzer;
using EllaLio.Core.Data.Models;
using EllaLio.Core.K2.Data.Analyzer;
using AASW15.Functions;
using static AASW15.Functions.Prefs;
using AASW15.Interfaces;
using AASW15.Models;
using AASW15.Models.Charts;
using AASW15.Services;
using AASW15.ViewModels.J1;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Extensions.Logging;
using Microsoft.Maui.Controls;
using MITEVEX.Lang.Core;
using MITEVEX.Utility.Core;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using AASW15.Localization;
using EllaLio.Resources;

namespace AASW15.ViewModels
{

	public partial class AnalysisViewModel : BaseContentViewModel<AnalysisViewModelParameter>
	{
		/// <summary>
		/// Measures shown on screen. SnapResponse adds new ones and updates Value and Alarmed in
		/// place, and AnalysisStart clears the list. Items flagged HideOnScreen are never added.
		/// </summary>
		public ObservableCollection<PrintMeasure> Measures { get; } = new ObservableCollection<PrintMeasure>();

		private AnalysisViewModelParameter _Parameter;
		private bool _ChartsRealtimeEnable;
		/// <summary>
		/// Chart points in arrival order. Before adding the newest point, SnapResponse drops every
		/// point at the front that is older than the chart time frame, so the queue holds about the
		/// last ChartRealTimeFrameMinutes of snapshots.
		/// </summary>
		private ConcurrentQueue<ChartPoint> _PrintMeasuresBuffer;
		private ChartPoint _PrintMeasureBufferLast;
		private bool _PumpButtonBusy;
		private bool _AnalysisLoading;
		private bool _Alarmed;
		private string _AlarmDescription;
		private string _AlarmTag;
		/// <summary>
		/// Alarm state per measure tag. An entry's Disabled flag, set by AlarmResetCommand, stops
		/// that tag from raising the banner again, while IsActive keeps following the device.
		/// </summary>
		private ConcurrentDictionary<string, AlarmTriggered> _AlarmTags;
		private string _L1L2;
		private string _AZeroCleanIcon;
		private string _AZeroCleanTooltip;
		/// <summary>
		/// Flipped every second by _BlinkTimer. It only matters while _StatusBlinking is true; see
		/// MeasuresBlinkingVisible.
		/// </summary>
		private bool _MeasuresBlinkOn;
		private bool _StatusBlinking;
		private Timer _BlinkTimer;
		/// <summary>
		/// Firmware version parts of the paired device, one int per dot-separated part, with -1 for
		/// a part that is not a number. It stays empty until OnAppearing fills it.
		/// </summary>
		private List<int> _AnaFwVersion;
		private string _H2TotalTime;
		private string _H2Stage;
		private string _H2Cycles;
		private string _H2PeriodicStartDateCountdown;
		/// <summary>
		/// Previous H2 periodic step seen in SnapResponse, used to react only once to the change
		/// into Done and to the later change back to Idle.
		/// </summary>
		private K2LibSessionManager.H2Steps _LastH2Step;
		private bool _printNewSupported;
		private bool _StorePrintModePreference;
		private bool _AZFailed;
		private bool _ForceAutozeroEnabled;
		private bool _DuringImport;
		private CancellationTokenSource _StopStatsUpdater;
		/// <summary>
		/// Start time and length of the current data-logger sample period. AnalysisRunning resets
		/// both when the acquired-sample count changes, and SmoothOperatorCountdownUpdater reads
		/// them.
		/// </summary>
		private DateTime _LastDataloggerSampleCountdownStart;
		private uint _LastDataloggerSampleCountdownSeconds;
		private Task _StatsUpdater;
		private DataOutput _dOut;
		/// <summary>
		/// Latest data-logger state taken from a snapshot. It is null until the first snapshot
		/// reaches AnalysisRunning, and the start/pause icon and text treat null like any state
		/// other than Running.
		/// </summary>
		private DataOutput.e_DataLoggerSimplifiedState? _LastStatus;
		/// <summary>
		/// Starts at 65535 so that the first snapshot's sample count differs from it (unless it is
		/// exactly 65535) and AnalysisRunning records a fresh countdown start.
		/// </summary>
		private uint _LastDataloggerSampleNum = 65535;

		public string SampleNotesCurrentIndex { get; set; }
		public string SampleNotesCurrentValue { get; set; }

		/// <summary>
		/// PC data-logger mode read from preferences, false when unset. In this mode the
		/// start/pause button toggles CSV or H2 periodic recording instead of sending analysis
		/// commands.
		/// </summary>
		public bool IsPc => this._Prefs.Get<APP_DATALOGGER_PC>(false);

		public bool H2Periodic => PrefProvider.Instance.H2Periodic(H2AnyKind);
		public bool H2DataLoggerPC => H2AnyKind && !H2Periodic;
		/// <summary>
		/// Parsed anew from the APP_H2_PERIODIC preference on every read.
		/// </summary>
		public H2PeriodicCalculator H2PeriodicCalc => H2PeriodicCalculator.Load(base._Prefs.Get<APP_H2_PERIODIC>(), null);
		public bool Charts
		{
			get => _Charts;
			set
			{
				if (SetProperty(ref _Charts, value))
				{
					// The preference stores the textual view, so it is saved as the inverse of
					// Charts. The constructor applies the same inversion when it reads the
					// preference back.
					_Prefs?.Set<APP_ANALYSIS_TEXTUAL>(!_Charts); // IMPORTANT NEGATION!
					OnPropertyChanged(nameof(ShowChartsForAlarm));
				}
			}
		}
		private bool _Charts;
		/// <summary>
		/// Charts are hidden while an alarm banner is shown, so the setters of both Charts and
		/// Alarmed raise this property as well.
		/// </summary>
		public bool ShowChartsForAlarm => this.Charts && !Alarmed; // inverting the logic of boolean
		public bool PauseButtonVisible => _SessionService?.Stage == e_SessionStage.Snap && !_AnalysisLoading;
		public bool StartButtonVisible => !PrefProvider.Instance.H2Periodic(H2AnyKind);
		/// <summary>
		/// Import is offered only in Snap stage, and only when there is something to import: a
		/// finished automatic analysis or a saved manual one.
		/// </summary>
		public bool ImportButtonEnabled
		{
			get
			{
				if (_SessionService?.Stage == e_SessionStage.Snap)
				{
					if (_Parameter?.AutomaticAnalysisFinished ?? false)
						return true;
					return _Parameter?.ManualAnalysisSaved ?? false;
				}
				return false;
			}
		}
		public bool StorePrintModePreference
		{
			get => _StorePrintModePreference;
			set => SetProperty(ref _StorePrintModePreference, value);
		}
		public string StartPauseAnalysisIcon
		{
			get
			{
				if (IsPc)
				{
					if (_SessionService?.CsvRealTime ?? false)
						return "analisi_stop";
					else
						return "analisi_avvia";
				}
				// A non-data-logger analysis always shows the instant icon. A data-logger analysis
				// shows pause (or stop in periodic mode) only while Running, and shows start for
				// every other state, including null.
				if (!(_SessionService?.AnaSrv?.AnalysisIsDataLogger ?? false))
					return "analisi_instant";
				else
				{
					switch (this._LastStatus)
					{
						case DataOutput.e_DataLoggerSimplifiedState.Running:
							if (IsPeriodic)
								return "analisi_stop";
							else
								return "analisi_pausa";
						default:
							return "analisi_avvia";
					}
				}
			}
		}
		/// <summary>
		/// Follows the same branches as StartPauseAnalysisIcon so that the text matches the icon; a
		/// change to one branch needs the same change in the other.
		/// </summary>
		public string StartPauseAnalysisText
		{
			get
			{
				if (IsPc)
				{
					if (_SessionService?.CsvRealTime ?? false)
						return LanguageManager.Instance[204];
					else
						return LanguageManager.Instance[3287];
				}
				if (!_SessionService.AnaSrv.AnalysisIsDataLogger)
					return LanguageManager.Instance[3201];
				else
				{
					switch (this._LastStatus)
					{
						case DataOutput.e_DataLoggerSimplifiedState.Running:
							if (IsPeriodic)
								return LanguageManager.Instance[204];
							else
								return LanguageManager.Instance[203];
						default:
							return LanguageManager.Instance[3287];
					}
				}
			}
		}
		public string SampleNotesCommandText => LanguageManager.Instance[3368];
		/// <summary>
		/// After a manual save this shows '#' followed by the number of notes, which equals the
		/// newest note key; otherwise it shows a fixed language string.
		/// </summary>
		public string SampleNotesCurrent => _Parameter?.ManualAnalysisSaved ?? false ? "#" + _Parameter?.SampleNotes1Based?.Count : LanguageManager.Instance[ID.STAMPA_AVGDAMEMORIA];
		public bool SampleNotesSaving
		{
			get { return sampleNotesSaving; }
			set { SetProperty(ref sampleNotesSaving, value); }
		}
		/// <summary>
		/// Returns the value of the dictionary's last enumerated entry, or an empty string when
		/// there are no notes or no parameter.
		/// </summary>
		public string SampleNotes
		{
			get => _Parameter?.SampleNotes1Based?.Count > 0
					? _Parameter?.SampleNotes1Based?.Last().Value
					: "";
			set
			{
				if (this._Parameter is not null)
				{
					// Manual saves add keys 1..Count, so Count is the key of the newest sample;
					// after three saves the keys are 1, 2, 3 and the note goes to key 3. Otherwise
					// the key comes from Sample.GetAVGNumber for the family, the same key
					// SnapResponse creates when an automatic run finishes.
					if (this._Parameter.ManualAnalysisSaved)
						this._Parameter.SampleNotes1Based[(uint)this._Parameter.SampleNotes1Based.Count] = value;   // index is already +1 here as the analysis was saved
					else
						this._Parameter.SampleNotes1Based[Sample.GetAVGNumber(Family)] = value;
				}
			}
		}
		private bool sampleNotesSaving;
		/// <summary>
		/// Notes can be edited only in Snap stage, after a manual save or a finished automatic run,
		/// and not while a start/pause request is still in progress.
		/// </summary>
		private bool SampleNotesEnabledEval()
		{
			return _SessionService?.Stage == e_SessionStage.Snap &&
						(this._Parameter?.ManualAnalysisSaved == true ||     // manual analysis saved
						 this._Parameter?.AutomaticAnalysisFinished == true) &&  // automatic analysis finished
						!_AnalysisLoading;
		}
		public bool SampleNotesEnabled
		{
			get => _SampleNotesEnabled;
			set
			{
				// The nav bar icon and text are set every time true is assigned, even when the
				// value is unchanged, so the text picks up a new SampleNotesCurrent after each
				// save.
				if (value)
				{
					NavBarIcon = "notesw";
					NavBarText = $"{LanguageManager.Instance[30]} {SampleNotesCurrent} - {SampleNotesCommandText}";
				}
				// An empty property name makes the bindings re-read every property of the view
				// model, not only SampleNotesEnabled.
				if (SetProperty(ref _SampleNotesEnabled, value))
					OnPropertyChanged(string.Empty);
			}
		}
		private bool _SampleNotesEnabled;
		/// <summary>
		/// Measures are always visible while blinking is off. While it is on, they follow the
		/// one-second toggle of _MeasuresBlinkOn.
		/// </summary>
		public bool MeasuresBlinkingVisible => !_StatusBlinking || _MeasuresBlinkOn;
		public int MaxLengthNotes => 128;
		public string PumpButtonText => (_SessionService?.PumpStatus ?? false) ? LanguageManager.Instance[3129] : LanguageManager.Instance[3181];
		/// <summary>
		/// Pump control needs Snap stage and at least one measure already received from a snapshot.
		/// </summary>
		public bool PumpButtonEnabled => (_SessionService?.Stage == e_SessionStage.Snap && Measures?.Count > 0);

		public bool PumpButtonBusy
		{
			get { return _PumpButtonBusy; }
			set { SetProperty(ref _PumpButtonBusy, value); }
		}
		public bool PrintButtonBusy
		{
			get; set;
		} = false;
		/// <summary>
		/// Printing also needs Snap stage, no print already running and no start/pause in progress.
		/// For a data-logger analysis the automatic run must also have finished.
		/// </summary>
		public override bool PrintSupportedByAna
		{
			get
			{
				return base.PrintSupportedByAna &&
							_SessionService.Stage == e_SessionStage.Snap &&
							( !_SessionService.AnaSrv.AnalysisIsDataLogger ||
							  this._Parameter.AutomaticAnalysisFinished ) &&
							!PrintButtonBusy &&
							!this._AnalysisLoading;
			}
		}
		public bool ChartButtonEnabled => ChartLinesAll?.Count > 0;
		public ChartConfig ChartConfig => _ChartConfig;
		private ChartConfig _ChartConfig = null;
		public ObservableCollection<ChartSeriesConfig> ChartLinesChoosen => _ChartLinesChoosen;
		private ObservableCollection<ChartSeriesConfig> _ChartLinesChoosen = null;
		public ObservableCollection<ChartSeriesConfig> ChartLinesAll => _ChartLinesAll;
		private ObservableCollection<ChartSeriesConfig> _ChartLinesAll = null;
		public string CsvIcon => (_SessionService?.CsvRealTime ?? false) ? "csv30" : "csv30on";
		public bool CsvOn => _SessionService?.CsvRealTime ?? false;
		/// <summary>
		/// CSV recording counts as data-logger CSV only outside H2 periodic mode.
		/// </summary>
		public bool DataLoggerCsvOn => (_SessionService?.CsvRealTime ?? false) && !PrefProvider.Instance.H2Periodic(H2AnyKind);
		public bool ChartsRealTimeEnabled => _ChartsRealtimeEnable;
		public string ChartsRealtimeIcon
		{
			get
			{
				if (this.ChartsRealTimeEnabled)
					return "pause48";
				else
					return "play48";
			}
		}
		public string ChartsRealtimeTooltip
		{
			get
			{
				if (this.ChartsRealTimeEnabled)
					return LanguageManager.Instance[203];
				else
					return LanguageManager.Instance[202];
			}
		}
		/// <summary>
		/// Returns a copy of the queue taken at this moment, so callers can enumerate it while
		/// SnapResponse keeps adding and trimming.
		/// </summary>
		public ChartPoint[] ChartBuffer => _PrintMeasuresBuffer.ToArray();
		public ChartPoint ChartBufferLast => _PrintMeasureBufferLast;
		public int ChartRealTimeFrameMinutes
		{
			// Defaults to 1 minute. SnapResponse reads the same preference on every snapshot to
			// trim the chart buffer.
			get => _Prefs.Get<APP_CHART_TIME_FRAME_MINUTES>(1);
			set => _Prefs.Set<APP_CHART_TIME_FRAME_MINUTES>(value);
		}
		public bool Alarmed
		{
			get => _Alarmed;
			// Raises ShowChartsForAlarm only when the value actually changes.
			set { if (SetProperty(ref _Alarmed, value)) OnPropertyChanged(nameof(ShowChartsForAlarm)); }
		}
		public string AlarmDescription
		{
			get => _AlarmDescription;
			set => SetProperty(ref _AlarmDescription, value);
		}
		public string AlarmTag
		{
			get => _AlarmTag;
			set => SetProperty(ref _AlarmTag, value);
		}
		public string StatusL1L2
		{
			get => _L1L2;
			set => SetProperty(ref _L1L2, value);
		}
		public string AZeroCleanIcon
		{
			get => _AZeroCleanIcon;
			set => SetProperty(ref _AZeroCleanIcon, value);
		}
		public string AZeroCleanTooltip
		{
			get => _AZeroCleanTooltip;
			set => SetProperty(ref _AZeroCleanTooltip, value);
		}
		public string H2TotalTime
		{
			get => _H2TotalTime;
			set => SetProperty(ref _H2TotalTime, value);
		}
		public string H2Stage
		{
			get => _H2Stage;
			set => SetProperty(ref _H2Stage, value);
		}

		public string H2Cycles
		{
			get => _H2Cycles;
			set => SetProperty(ref _H2Cycles, value);
		}

		public string H2PeriodicStartDateCountdown
		{
			get => _H2PeriodicStartDateCountdown;
			set => SetProperty(ref _H2PeriodicStartDateCountdown, value);
		}
		public bool ForceAutozeroEnabled
		{
			get => _ForceAutozeroEnabled;
			set => SetProperty(ref _ForceAutozeroEnabled, value);
		}
		public Action PrintPopupActionWin { get; set; }

		/*****************
		 * 
		 * COMMANDS
		 * 
		 * ***************/

		public ICommand PopupSampleNotesReturnCommand => new Command(() =>
		{
			this._Dialog.PopupReturnAction();
		});
		public ICommand SetViewGraphCommand => new Command(() =>
		{
			this.Charts = true;
		});
		public ICommand SetViewTextCommand => new Command(() =>
		{
			this.Charts = false;
		});

		[RelayCommand]
		public async Task ImportAnalysis()
		{
			try
			{
				// _DuringImport stops SnapResponse from clearing Busy while the import runs. The
				// finally block resets both on every path.
				_DuringImport = true;
				Busy = true;
				UpdateUI();

				// retrieve analysis info into session manager
				// this will wait thread-safety until translation is made.
				ANA_I("Importing current analysis to archive.");
				// Saving is set before the download, so OnDisappeared (which runs when NavigateTo
				// leaves this page) skips its import prompt. Saved is set only after navigation
				// returns without an exception.
				this._Parameter.Saving = true;
				this._Parameter.Saved = false;
				var par = await _SessionService.AnalysisDownload1(this._Parameter?.Customer,
																	this._Parameter?.Sito,
																	this._Parameter.SampleNotes1Based);
				// A null first item means nothing was downloaded. Saving is reset so that a later
				// disappearance can prompt for import again.
				if (par.Item1 == null)
				{
					PromptToast(LanguageManager.Instance[61]);
					this._Parameter.Saving = false;
					return;
				}

				// For J1 the result opens the customer editor. With no customer or site given, it
				// opens the first site and that site's first intervento of the returned customer.
				// Otherwise the new intervento (the second item) is attached to the given customer
				// and site.
				if (this.J1)
				{
					// source customer
					CustomerEditInfo info = null;
					if (_Parameter?.Customer == null ||
						_Parameter?.Sito == null)
					{
						// user selected an existing customer, so just coming back the same with details editing
						var c = par.Item1?.Sites?.FirstOrDefault();
						var s = c?.Interventi?.FirstOrDefault();

						ANA_I($"importing new intervento #{s?.Id} of customer #{par.Item1?.Id}, sito #{c?.Id}");
						info = new CustomerEditInfo(par.Item1?.Id, c?.Id, s?.Id, false, true, true, true);
					}
					else
					{
						// user tapped a magnet -> going back to the original customer, with original sito, but new intervento
						ANA_I($"attaching new intervento #{par.Item2?.Id} to customer {this._Parameter?.Customer?.Id}, site {this._Parameter?.Sito?.Id}");
						info = new CustomerEditInfo(this._Parameter.Customer?.Id, this._Parameter.Sito?.Id, par.Item2?.Id,
							false, true, true, false);
					}
					await NavigateTo<CustomerEditViewModel, CustomerEditInfo>(info);
				}
				else
				{
					// Other families open the analysis editor on the returned record.
					var info = new AnalysisEditInfo(par.Item1?.Id, false, true, true);
					await NavigateTo<AnalysisEditViewModel, AnalysisEditInfo>(info); // navigation after save: anayliss
				}
				this._Parameter.Saved = true;
			}
			catch (Exception ex)
			{
				this.PromptToast(LanguageManager.Instance[61]);
				ANA_E("Generic", ex);
			}
			finally
			{
				this.Busy = false;
				_DuringImport = false;
			}
		}

		public ICommand PrintCommand => new Command(() =>
		{
			try
			{
				PrintButtonBusy = true;
				UpdateUI();
				// 255 is the default when no print mode has been stored. ChoosePrintMode stores a
				// real mode only when StorePrintModePreference is set.
				e_PrintTicket printFlags = (e_PrintTicket)this._Prefs.Get<APP_LIVE_PRINT_MODE>(255);
				// With no stored mode, new printing supported and at least one sample note, the
				// user picks a mode in a popup (or through PrintPopupActionWin when it is set),
				// and ChoosePrintMode starts the print. This path returns with PrintButtonBusy
				// still set.
				if ((int)printFlags == 255 && this._printNewSupported && this._Parameter?.SampleNotes1Based?.Count > 0)
				{
					if (PrintPopupActionWin == null)
						this._Dialog.OpenPopup<PrintModePopupViewModel, AnalysisViewModel>(this, null);
					else
						PrintPopupActionWin();
					return;
				}
				// Without a stored mode, or without any sample notes, the ticket falls back to
				// none_Pending; a stored 1 with no notes still prints as none_Pending.
				if ((int)printFlags == 255 || (this._Parameter?.SampleNotes1Based?.Count ?? 0) == 0)
					printFlags = e_PrintTicket.none_Pending;
				// On success the busy state stays on. SessionChangedBase clears it once the stage
				// moves away from Print.
				bool res = _SessionService.PrintCurrentStart(printFlags, this._printNewSupported, 1);
				if (!res)
				{
					ANA_E("Print error=" + res.ToString());
					PrintButtonBusy = false;
					UpdateUI();
				}
			}
			catch (Exception ex)
			{
				// Logging and the UI refresh are guarded again, so a second failure here cannot
				// escape the command.
				try
				{
					ANA_E("Generic", ex);
					PromptToast(LanguageManager.Instance[3165]);
					PrintButtonBusy = false;
					UpdateUI();
				}
				catch { }
			}
		});

		/// <summary>The print choices of the print popup, in the numbers ChoosePrintMode takes.</summary>
		public enum ePrintMode { REALTIME = 0, LAST_PERIODIC = 1, AVG_PERIODICS = 2 }

		[RelayCommand]
		public void ChoosePrintMode(int mode)
		{
			// Maps popup choices 0, 1 and 2 to print tickets; any other number is treated like 0.
			e_PrintTicket printFlags = mode switch
			{
				0 => e_PrintTicket.none_Pending,
				1 => e_PrintTicket.without_SampleNumber_SampleNotes,
				2 => e_PrintTicket.without_SampleNumber_SampleNotes__without_EfficiencyGraph,
				_ => e_PrintTicket.none_Pending,
			};
			this._Dialog.ClosePopup();
			if (StorePrintModePreference)
				this._Prefs.Set<APP_LIVE_PRINT_MODE>((int)printFlags);
			try
			{
				// The last argument is the number of sample notes, or 1 when the notes dictionary
				// is null; PrintCommand always passes 1.
				bool res = _SessionService.PrintCurrentStart(printFlags, this._printNewSupported, this._Parameter?.SampleNotes1Based?.Count ?? 1);
				if (!res)
				{
					ANA_E("Print error=" + res.ToString());
					PrintButtonBusy = false;
					UpdateUI();
				}
			}
			catch (Exception ex)
			{
				try
				{
					ANA_E("Generic", ex);
					PromptToast(LanguageManager.Instance[3165]);
					PrintButtonBusy = false;
					UpdateUI();
				}
				catch { }
			}
		}

		[RelayCommand]
		public async Task PumpToggle()
		{
			try
			{
				PumpButtonBusy = true;
				// The pump state is read before the call. PumpButtonBusy is cleared by
				// PumpResponse when the device answers, not here.
				var running = _SessionService?.PumpStatus ?? false;
				if (running)
				{
					await _SessionService?.PumpStop(true);

					// On J1, outside data-logger mode, with firmware that passes the MeasureFreeze
					// check, stopping the pump starts the measure blink, shows the header icon and
					// sets a status text. Starting the pump again undoes all three.
					if (Family == e_AnalyzerType.J1 &&   // y21 can't resume
						!_SessionService.AnaSrv.AnalysisIsDataLogger &&
						J1FeatureSupportCheck(_AnaFwVersion, e_J1Feature.MeasureFreeze))
					{
						_StatusBlinking = true;
						MultiPurposeHeaderIconVisible = true;
						LogoVisible = false;
						DataLoggerStatistics = LanguageManager.Instance[3876];
					}
				}
				else
				{
					await _SessionService?.PumpStart(true);

					if (Family == e_AnalyzerType.J1 &&
						!_SessionService.AnaSrv.AnalysisIsDataLogger &&     // DL need two-steps for resume
						J1FeatureSupportCheck(_AnaFwVersion, e_J1Feature.MeasureFreeze))
					{
						_StatusBlinking = false;
						MultiPurposeHeaderIconVisible = false;
						LogoVisible = true;
					}
				}
			}
			catch (Exception ex)
			{
				ANA_E("Pump generic", ex);
				PromptToast(LanguageManager.Instance[3180]);
			}
		}

		/// <summary>
		/// Minimum firmware per J1 feature, as four version parts compared by
		/// J1FeatureSupportCheck. MeasureFreeze is all int.MaxValue, so it passes only when all
		/// four parts equal int.MaxValue. MAX_FEAT is all zeros, so any four non-negative parts
		/// pass it.
		/// </summary>
		public static Dictionary<e_J1Feature, int[]> FeatureSupportMatrix = new Dictionary<e_J1Feature, int[]> {
			{ e_J1Feature.MeasureFreeze, new int[]{int.MaxValue,int.MaxValue,int.MaxValue,int.MaxValue } },
			{ e_J1Feature.PrintAfterPopup, new int[]{6,3,0,0} },
			{ e_J1Feature.MAX_FEAT, new int[4] }
		};

		public static bool J1FeatureSupportCheck(List<int> versions, e_J1Feature feat)
		{
			if (versions.Count != 4) return false;
			int[] minimalSupportedVersion;
			try { minimalSupportedVersion = FeatureSupportMatrix[feat]; } catch (Exception) { return false; }

			for (int i = 0; i < 4; i++)
			{
				if (versions[i] > minimalSupportedVersion[i]) return true;
				if (versions[i] < minimalSupportedVersion[i]) return false;
			}
			return true;
		}

		[RelayCommand]
		public async Task StartPauseAnalysis(CSVClientSettings csvSettings)
		{
			try
			{
				// _AnalysisLoading hides the pause button and disables notes and printing until
				// the request resolves. The branches below clear it when they finish or fail, and
				// AnalysisRunning clears it when the device reports Idle, Running or
				// WaitingToPause.
				ANA_I($"StartPause analysis. {SMStatus}");
				_AnalysisLoading = true;
				UpdateUI();
				ANA_D($"StartPause analysis. GUI updated {SMStatus}");

				// In PC mode the button toggles recording to the given CSV path, as H2 periodic
				// when that preference is on. No analysis command is sent in this mode.
				if (IsPc)
				{
					if (PrefProvider.Instance.H2Periodic(H2AnyKind))
					{
						ANA_I($"Starting H2 periodic. CSVOn={CsvOn} {SMStatus}");
						_SessionService?.H2PeriodicToggle(csvSettings.CompletePath,csvSettings.Notes);
					}
					else
					{
						ANA_I($"Starting CSV. CSVOn={CsvOn} {SMStatus}");
						_SessionService?.CsvRealTimeToggle(csvSettings.CompletePath, csvSettings.Notes);
					}
					OnPropertyChanged(nameof(StartPauseAnalysisIcon));
					OnPropertyChanged(nameof(StartPauseAnalysisText));
					OnPropertyChanged(nameof(CsvOn));
					_AnalysisLoading = false;
					UpdateUI();

				}
				else if (!_SessionService.AnaSrv.AnalysisIsDataLogger)
				{
					ANA_D($"Manual {SMStatus}");
					// In manual mode each press saves one sample and adds an empty note under the
					// next key; with 2 notes the new key is 3. Keys stay 1..Count, so Add never
					// meets a duplicate.
					if (_Parameter is not null)	// null on C1 as does not have measures freeze
					{
						_Parameter.ManualAnalysisSaved = await _SessionService.AnalysisSaveManual();
						ANA_D($"Manual save ok={_Parameter.ManualAnalysisSaved} {SMStatus}");
						_Parameter.SampleNotes1Based.Add((uint)(_Parameter.SampleNotes1Based.Count + 1), "");// u32 key, update GUI
						_Parameter.Saved = false; // can discard automatically if going back again after having imported once. Needed for post importing restart commands
						_AnalysisLoading = false;
						UpdateUI();
						SampleNotesEnabled = SampleNotesEnabledEval();
					}
					ANA_D($"GUI 3 {SMStatus}");
				}
				else
				{
					// DataLogger mode
					bool ok;
					// From Idle a new automatic run starts. If a run had already started, the user
					// must first confirm discarding it: a plain prompt on J1, otherwise
					// DeleteRecord1 with a prompt. Declining leaves everything as it was.
					if (_LastStatus == DataOutput.e_DataLoggerSimplifiedState.Idle)
					{
						if (_Parameter?.AutomaticAnalysisStarted ?? false)
						{
							ANA_I($"Restarting auto-analysis {SMStatus}");
							bool deleteRes;
							if (J1)
							{
								deleteRes = await PromptDisplayOnMainThread(new AlertMessage(LanguageManager.Instance[230]!, "Discard current analysis?",
												LanguageManager.Instance[LangID.OK]!,
												LanguageManager.Instance[LangID.CANCEL]!));	// discard
								ANA_I($"User J1 discarding={deleteRes} {SMStatus}");
							}
							else
							{
								deleteRes = await DeleteRecord1("Restart auto-analysis", true, 3178, 2945);   // OCIO deleterecord does not use SetBusy(true)!
								ANA_I($"User discarding={deleteRes} {SMStatus}");
							}
							if (!deleteRes)
							{
								_AnalysisLoading = false;
								UpdateUI();
								ANA_I($"Gui 2 {SMStatus}");
								return;
							}
						}
						// The flags are reset before the start command. SnapResponse sets
						// AutomaticAnalysisStarted again once the device reports Running.
						if (_Parameter is not null)
						{
							this._Parameter.Saved = false;	// can discard automatically if going back again after having imported once. Needed for post importing restart commands
							this._Parameter.AutomaticAnalysisStarted = false;
							this._Parameter.AutomaticAnalysisFinished = false;
						}
						ANA_D($"Starting auto {SMStatus}");
						if (await _SessionService.AnalysisSaveAutomaticStartPauseStop(e_AnalysisDataloggerCmd.dl_start))
						{
							AnalysisRunning();  // on going
						}
						else
						{
							ANA_W($"Undone {SMStatus}");
							_AnalysisLoading = false;
							UpdateUI();
						}
					}
					else if (_LastStatus == DataOutput.e_DataLoggerSimplifiedState.Running ||
							_LastStatus == DataOutput.e_DataLoggerSimplifiedState.WaitingToPause ||
							_LastStatus == DataOutput.e_DataLoggerSimplifiedState.Paused)
					{


						// From Running, periodic mode stops and other modes pause. From Paused or
						// WaitingToPause, periodic mode stops and other modes resume, with J1
						// using its own resume command. On success AnalysisRunning refreshes from
						// the last snapshot; on failure the loading state is cleared here.
						if (_LastStatus == DataOutput.e_DataLoggerSimplifiedState.Running)
						{
							ANA_D($"Running {SMStatus}");
							if (IsPeriodic)
							{
								ok = await _SessionService.AnalysisSaveAutomaticStartPauseStop(e_AnalysisDataloggerCmd.dl_stop);
								if (ok)
									AnalysisRunning(); // pausing
							}
							else
							{
								ok = await _SessionService.AnalysisSaveAutomaticStartPauseStop(e_AnalysisDataloggerCmd.dl_pause);
								if (ok)
									AnalysisRunning(); // pausing
							}
						}
						else
						{
							ANA_D($"Pause {SMStatus}");
							if (IsPeriodic)
							{
								ok = await _SessionService.AnalysisSaveAutomaticStartPauseStop(e_AnalysisDataloggerCmd.dl_stop);
								if (ok)
									AnalysisRunning(); // pausing
							}
							else
							{
								var resultFromJ1 = e_AnalysisDataloggerCmd.dl_resume;
								if (J1)
								{
									resultFromJ1 = e_AnalysisDataloggerCmd.dl_resume1_rewa_resume2_only_on_blocco;
									ok = await _SessionService.AnalysisSaveAutomaticStartPauseStop(resultFromJ1);
								}
								else
									ok = await _SessionService.AnalysisSaveAutomaticStartPauseStop(e_AnalysisDataloggerCmd.dl_resume);

								if (ok)
									AnalysisRunning();//resume
							}
						}
						if (!ok)
						{
							_AnalysisLoading = false;
							UpdateUI();
						}
					}
				}
				ANA_D($"Bye bye {SMStatus}");
			}
			catch (Exception ex)
			{
				ANA_E($"Generic {SMStatus}", ex);
				_AnalysisLoading = false;
				UpdateUI();
			}
		}

		public ICommand AddChartSeriesConfigCommand => new Command<ChartSeriesConfig>((cc) =>
		{
			try
			{
				// Every change to the chosen series is written to preferences at once through
				// SaveChartSeriesConfigCommand.
				ChartLinesChoosen.Add(cc);
				SaveChartSeriesConfigCommand.Execute(null);
			}
			catch (Exception ex)
			{
				ANA_E("Generic", ex);
			}
		});
		public ICommand RemoveChartSeriesConfigCommand => new Command<ChartSeriesConfig>((cc) =>
		{
			try
			{
				ChartLinesChoosen.Remove(cc);
				SaveChartSeriesConfigCommand.Execute(null);
			}
			catch (Exception ex)
			{
				ANA_E("Generic", ex);
			}
		});
		public ICommand SaveChartSeriesConfigCommand => new Command(() =>
		{
			try
			{
				// Serialized through APP_CHART_SERIES. The constructor reads it back with
				// SeriesFromString and falls back to an empty list.
				this._Prefs.Set<APP_CHART_SERIES>(APP_CHART_SERIES.SeriesToString(ChartLinesChoosen));
			}
			catch (Exception ex)
			{
				ANA_E("Generic", ex);
			}

		});

		public ICommand SaveChartConfig => new Command(() =>
		{
			try
			{
				this._Prefs.Set<APP_CHART_CONFIG>(APP_CHART_CONFIG.ConfigToString(ChartConfig));
			}
			catch (Exception ex)
			{
				ANA_E("Generic", ex);
			}
		});
		public ICommand ChartsRealTimeToggle => new Command(() =>
		{
			try
			{
				// Only flips the flag and refreshes its icon, tooltip and state. SnapResponse
				// keeps filling the chart buffer either way.
				_ChartsRealtimeEnable = !_ChartsRealtimeEnable;
				OnPropertyChanged(nameof(ChartsRealtimeIcon));
				OnPropertyChanged(nameof(ChartsRealTimeEnabled));
				OnPropertyChanged(nameof(ChartsRealtimeTooltip));
			}
			catch (Exception ex)
			{
				this.ANA_E("Generic", ex);
			}
		});
		public ICommand AlarmResetCommand => new Command<string>((tag) =>
		{
			try
			{
				// Clears the banner at once. The tag's entry is marked Disabled, so SnapResponse
				// no longer raises the banner for that tag while it stays alarmed. An empty or
				// blank tag only clears the banner.
				Alarmed = false;
				AlarmDescription = "";
				AlarmTag = "";
				// we disable the alarm by tag, so if it retriggers we turn vcolor red again
				if (!string.IsNullOrWhiteSpace(tag))
				{
					_AlarmTags.AddOrUpdate(tag, new AlarmTriggered(tag, true, true), (s, a1) =>
					{
						try
						{
							a1.Disabled = true;
						}
						catch (Exception ex)
						{
							ANA_E("Generic", ex);
						}
						return a1;
					});
				}
			}
			catch (Exception ex)
			{
				this.ANA_E("Generic", ex);
			}
		});

		public ICommand ForceAutozeroCommand => new Command(() =>
		{
			try
			{
				ANA_I("Starting forced autozero");
				// The button stays disabled until the next snapshot, which re-enables it in
				// SnapResponse; AZResponse disables it again.
				ForceAutozeroEnabled = false;
				_SessionService.AutozeroH2ForcedStart();
			}
			catch (Exception ex)
			{
				this.ANA_E("Generic", ex);
			}
		});
		public ICommand SampleNotesCommand => new Command(() =>
		{
			try
			{
				ANA_I($"Starting sample notes for {_Parameter?.SampleNotes1Based?.Count}");
				// SampleNotesSaving is switched only on Windows. On other platforms this command
				// and SampleNotesSaveCommand just log.
				if (this._UtilInfo?.RuntimePlatform == e_RuntimePlatform.Windows)
					SampleNotesSaving = true;
			}
			catch (Exception ex)
			{
				this.ANA_E("Generic", ex);
			}
		});
		public ICommand SampleNotesSaveCommand => new Command(() =>
		{
			try
			{
				ANA_I($"Saving sample notes for {_Parameter?.SampleNotes1Based?.Count}");
				if (this._UtilInfo?.RuntimePlatform == e_RuntimePlatform.Windows)
					SampleNotesSaving = false;
			}
			catch (Exception ex)
			{
				this.ANA_E("Generic", ex);
			}
		});
		public override ICommand NavBarIconCommand => new Command(() =>
		{
			try
			{
				// Copies the newest note into SampleNotesCurrentValue for the popup to edit, and
				// SampleNotesDone writes it back when the popup closes. With an empty notes
				// dictionary, Last throws and the catch shows a toast.
				if (this._Parameter != null)
				{
					this.SampleNotesCurrentIndex = this.SampleNotesCurrent + " - " + LanguageManager.Instance[277];
					this.SampleNotesCurrentValue = this._Parameter?.SampleNotes1Based?.Last().Value;
					this._Dialog.OpenPopup<SampleNotesPopupViewModel, AnalysisViewModel>(this, SampleNotesDone);
				}
			}
			catch (Exception ex)
			{
				this.ANA_E("Sample notes popup error", ex);
				this.PromptToast(LanguageManager.Instance[61]);
			}
		});

		/// <summary>
		/// Writes the popup's value back under the same key rule as the SampleNotes setter.
		/// </summary>
		private void SampleNotesDone()
		{
			if (this._Parameter is not null)
			{
				if (this._Parameter.ManualAnalysisSaved)
					this._Parameter.SampleNotes1Based[(uint)this._Parameter.SampleNotes1Based.Count] = this.SampleNotesCurrentValue; // index is already +1 here as the analysis was saved
				else
					this._Parameter.SampleNotes1Based[Sample.GetAVGNumber(Family)] = this.SampleNotesCurrentValue;

			}
		}
		/// <summary>
		/// Deletes info in record 1, and prompts also for analysis information in previous session (not detectable)
		/// </summary>
		/// <param name="caller">who is calling?</param>
		/// <param name="ask">ask user confirmation?</param>
		private async Task<bool> DeleteRecord1(string caller, bool ask = false, int message = 3185, int accept = 3186)
		{
			try
			{
				// For white-listed dealers nothing is deleted and true is returned, so callers go
				// on as if the record had been cleared.
				if (EllaLio.Core.LibConstants.K1WhiteList(Dealer, Family == e_AnalyzerType.K1))
				{
					ANA_E("Ignoring deletion 1 " + Dealer);    // could happen if user presses ANALIZZA from the eventual alarms view (only in the past two months, too..)
					return true;
				}

				// Bit 0 of APP_INIT_STEPS records that the one-time confirmation was accepted.
				// Without ask, the prompt shows only while that bit is clear, and accepting sets
				// it; with ask, the prompt always shows and the bit is left alone. A steps value
				// of 0 prompts; a value of 1 goes straight to deletion.
				if (ask || (_Prefs.Get<APP_INIT_STEPS>(0) & (1 << 0)) != 1)
				{
					bool answ = await PromptDisplayOnMainThread(new AlertMessage(
						LanguageManager.Instance[230]!, LanguageManager.Instance[message]!,
											 LanguageManager.Instance[accept]!, LanguageManager.Instance[LangID.CANCEL]!));
					ANA_I("Used confirmation=" + answ);
					if (!answ)
						return false;

					if (!ask)
						_Prefs.Set<APP_INIT_STEPS>(_Prefs.Get<APP_INIT_STEPS>(0) | (1 << 0));
				}
				// A false result is turned into an exception so it shares the error alert below,
				// and the method then returns false.
				if (!await _SessionService.DeleteChemistRecordAsync("AnalysisVM.Delete[" + caller + "]", 1))
					throw new Exception("False return deleteRecord");

				return true;
			}
			catch (Exception ex)
			{
				ANA_E("Generic", ex);
				await PromptDisplayOnMainThread(new AlertMessage(
												LanguageManager.Instance[230]!,
												LanguageManager.Instance[3145] + " 1", LanguageManager.Instance[LangID.CANCEL]!));
			}
			return false;
		}

		/*****************
		 * 
		 * GUI methods
		 * 
		 * ***************/
		private string SMStatus => $"[disap={_Parameter?.Disappearing}, 1Start={_Parameter?.FirstStart}, saving={_Parameter?.Saving}, saved={_Parameter?.Saved}, notes={_Parameter?.SampleNotes1Based?.Count}, stage={_SessionService?.Stage}, Pc={IsPc}, Loading={_AnalysisLoading}, Mode={_SessionService?.AnaSrv?.DataLoggerMode}, LastStatus={_LastStatus}, AutoS/F={_Parameter?.AutomaticAnalysisStarted}/{_Parameter?.AutomaticAnalysisFinished}, ManSaved={_Parameter?.ManualAnalysisSaved}]";

		public AnalysisViewModel(ILoggerFactory logP, IShellNavigationService navigation, IUtilInfo util,
			IMessenger messenger, IPrefService prefs, IUIService uiService, IUIDialog dialog, IVComService vcomService)
			: base(logP, navigation, util, messenger, prefs, uiService, dialog, vcomService, true)
		{
			this.ANA_D("CTOR");
			try
			{
				this.HeaderText = LanguageManager.Instance[500];  // header
				this.FooterVisibled = false;    // show/hide footer
				this.MultiPurposeHeaderIcon = "analisi_stato_pausa";
				// Charts starts off by default, because the textual preference defaults to true.
				_Charts = !_Prefs.Get<APP_ANALYSIS_TEXTUAL>(true);	// IMPORTANT NEGATION!
				_ChartsRealtimeEnable = true;
				_AnalysisLoading = false;
				// A null result from either parser is replaced with an empty config or an empty
				// list, so later code can use both without null checks.
				_ChartConfig = APP_CHART_CONFIG.ConfigFromString(_Prefs.Get<APP_CHART_CONFIG>());
				if (_ChartConfig == null)
					_ChartConfig = new ChartConfig();
				_ChartLinesChoosen = APP_CHART_SERIES.SeriesFromString(_Prefs.Get<APP_CHART_SERIES>());
				if (_ChartLinesChoosen == null)
					_ChartLinesChoosen = new ObservableCollection<ChartSeriesConfig>();
				_PrintMeasuresBuffer = new ConcurrentQueue<ChartPoint>();
				_AlarmTags = new ConcurrentDictionary<string, AlarmTriggered>();
				_DuringImport = false;
				// Fires immediately and then every second on a timer thread, raising
				// MeasuresBlinkingVisible on each tick.
				_BlinkTimer = new Timer((obj) =>
				{
					_MeasuresBlinkOn = !_MeasuresBlinkOn;
					OnPropertyChanged(nameof(MeasuresBlinkingVisible));
				}, this, 0, 1000);
				_AnaFwVersion = new List<int>();
				PrintPopupActionWin = null;

				DataLoggerStatistics = "";
			}
			catch (Exception ex)
			{
				this.ANA_E("Generic", ex);
			}
		}

		public override void Prepare(AnalysisViewModelParameter? par)
		{
			// A null parameter is replaced by a fresh default one, so OnAppearing has a parameter
			// to set flags on.
			if (par == null)
			{
				this.ANA_D("Preparing from null");
				this._Parameter = new AnalysisViewModelParameter();
				return;
			}
			this.ANA_I($"Preparing new intervento to customer #{par?.Customer?.Id} sito #{par?.Sito?.Id}");
			this._Parameter = par;
		}

		public override async void OnAppearing()
		{
			try
			{
				this.Busy = false;
				// When nothing was prepared and yk is set, yk is passed to Prepare. Otherwise
				// _Parameter must already be set, or the lines below throw into the catch.
				if (this._Parameter == null && this.yk != null)
					this.Prepare(yk);

				this.ANA_I($"Appearing");
				base.OnAppearing();

				// Disappearing must be cleared before AnalysisStart, which returns at once while
				// it is set. FirstStart is cleared afterwards, so only the first start on this
				// parameter asks about deleting record 1.
				this._Parameter.Disappearing = false;
				this._Parameter.Saving = false;    // check if goin back in the navigation history
				await this.AnalysisStart("Appearing");
				this._Parameter.FirstStart = false;

				// events
				this.SubscribeOnMainThread<MessageSnapResponse>(this.SnapResponse, "Analysis", false);
				this.SubscribeOnMainThread<MessageAutoZeroing>(this.AZResponse, "Analysis", false);
				this.SubscribeOnMainThread<MessageProgressPrinting>(this.PrintProgress, "Analysis", false);
				this.SubscribeOnMainThread<MessageTranslation>((MessageTranslation msg) =>
				{
					this.PromptToast(msg.MessageStr);
				}, "Analysis", false);
				this.SubscribeOnMainThread<MessagePumpResponse>(this.PumpResponse, "Analysis", false);
				this._messenger.Register<MessageSessionStageChanged, int>(
							this,
							Constants.MessengerChannel(this.GetType().Name),
							(r, m) =>
							{
								SessionChangedRecap(m);
							});   // channel argument, same channel argument used for sending a message

				if (this._AnaFwVersion.Count == 0)
				{
					foreach (var vS in _SessionService.PairedDevice.Firmware.Split("."))
					{
						if (int.TryParse(vS, out int vI))
							this._AnaFwVersion.Add(vI);   // evo
						else
							this._AnaFwVersion.Add(-1);
					}
				}
			}
			catch (Exception ex)
			{
				ANA_E($"Generic", ex);
				PromptToast(LanguageManager.Instance[61]);
			}
		}

		public override void OnAppeared()
		{
			try
			{
				this.ANA_D("Appeared");
				base.OnAppeared();

				// Parsed again locally for the print check. A J1 version that does not split into
				// exactly four parts fails PrintAfterPopup, so that device keeps the older print
				// flow.
				var v = new List<int>();
				foreach (var vS in _SessionService.PairedDevice.Firmware.Split("."))
				{
					if (int.TryParse(vS, out int vI))
						v.Add(vI);   // evo
					else
						v.Add(-1);
				}
				// Only the J1 family is gated by firmware; every other family always gets
				// the newer print flow.
				this._printNewSupported = _SessionService.PairedDevice.Family != e_AnalyzerType.J1 ||
										  J1FeatureSupportCheck(v, e_J1Feature.PrintAfterPopup);

				this.UpdateUI();
			}
			catch (Exception ex)
			{
				this.ANA_E("Generic", ex);
			}
		}

		public override async void OnDisappeared()
		{
			try
			{
				ANA_I("Disappeared " + this.SMStatus);

				// warn: might navigate away at once from disappearing to appearing; mind about target of commands!!!

				// manual save prompt could have happened here in OnDisappearing for the Appearing still to start to the
				//		next customer (because during analysis empty customer is just maintained in session parameter)
				// so at appearing we need to check the request and act as it is needed
				this._Parameter.Disappearing = true;
				// Disappearing was set first, so AnalysisStart and SessionChangedRecap ignore
				// anything that arrives from here on. Without an analyzer service, the page only
				// runs the base cleanup.
				if (_SessionService?.AnaSrv == null)
				{
					ANA_W("Disconnected " + this.SMStatus);
					base.OnDisappeared();
					ANA_W("Disconnected: base disappeared " + this.SMStatus);
					return; // no more here!
				}

				// sleep/resume/disconnection takes also OnDisappeared here, no reason to disrup all if in recovering mode
				//		NB SOURCE OR TARGET BEING THIS PAGE WILL STILL SEND BUT NOT BREAK THE RECOVERY
				bool saved;

				// Off Windows, a short wait lets the session report sleep. If it is sleeping,
				// Recovering is set so the next AnalysisStart keeps the sample notes, and nothing
				// is stopped.
				if (this._UtilInfo.RuntimePlatform != e_RuntimePlatform.Windows) // sleeping sleeps OnDisappear/Appear/Disappear/.. and the _LastStatus not set thus not allowing for saving. But crash within
				{
					this.ANA_D($"Sleep detection: Sleeping={_SessionService?.Sleeping} {SMStatus}");
					await Task.Delay(500); // 500ms not enough for pairing disconnection detection
					ANA_D($"Sleep detection:  Sleeping={_SessionService?.Sleeping} waited for sleep to come? {SMStatus}");
					if (_SessionService?.Sleeping == true)
					{
						this._Parameter.Recovering = true; // book further navigations
						ANA_D($"Sleep detection: booked recovering. " + this.SMStatus);
						base.OnDisappeared();
						ANA_D($"Sleep detection: base disappeared " + this.SMStatus);
						return; // no sense doing below as of sleeping
					}
				}

				ANA_I($"Starting disappeared procedure " + this.SMStatus);

				// CSV recording only shows the file path. Otherwise, when no import is under way
				// and nothing has been saved yet, a finished or manually saved analysis offers an
				// import, which runs ImportAnalysis without awaiting it.
				if (_SessionService.CsvRealTime)
				{
					this.ANA_D($"Session stage={_SessionService?.Stage} CsvRealTimeMode"); // first we stop from CSV then from what isDataLogger says. CSV session does not need analysis stop
					await this.PromptDisplayOnMainThread(new AlertMessage(
							LanguageManager.Instance[2900]!,
							LanguageManager.Instance[242] + ":" + Environment.NewLine + _SessionService.CsvPath,
							LanguageManager.Instance[LangID.OK]!));
				}
				else if (!this._Parameter?.Saving ?? false)
				{
					if (!this._Parameter?.Saved ?? true)
					{
						if ((this._Parameter?.AutomaticAnalysisFinished ?? false) ||
							(this._Parameter?.ManualAnalysisSaved ?? false))
						{
							ANA_D($"Session stage={_SessionService?.Stage} User prompting {SMStatus}");
							saved = await this.PromptDisplayOnMainThread(new AlertMessage(
									LanguageManager.Instance[2900]!,
									LanguageManager.Instance[3231],
									LanguageManager.Instance[47]!, LanguageManager.Instance[3142]));
							ANA_D($"Session stage={_SessionService?.Stage} User prompt saved={saved}");
							if (saved)
							{
								ImportAnalysisCommand.Execute(null);
								ANA_D("Imported " + this.SMStatus);
							}
						}
					}
				}
				// A data-logger state other than Idle, including null before any snapshot, makes
				// the device stop the run before the session analysis itself is stopped.
				if (this._LastStatus != DataOutput.e_DataLoggerSimplifiedState.Idle)
				{
					ANA_D("Stopping auto-analysis " + SMStatus);
					var stopLive = await _SessionService?.AnalysisSaveAutomaticStartPauseStop(
									e_AnalysisDataloggerCmd.dl_stop);
					ANA_D($"Stopped={stopLive} auto-analysis {SMStatus}");
				}

				ANA_D("Stopping session analysis " + SMStatus);
				await _SessionService?.AnalysisStop();
				ANA_I("Stopped session analysis " + SMStatus);
				base.OnDisappeared();
				ANA_D("Bye bye " + SMStatus);
			}
			catch (Exception ex)
			{
				ANA_E("Generic " + SMStatus, ex);
			}
		}

		private async Task AnalysisStart(string caller)
		{
			ANA_I($"by {caller}, recovering={_Parameter?.Recovering} {SMStatus}");
			_AZFailed = false;
			try
			{
				// Returns early while the page is leaving, or when the session is neither Pinging
				// nor Print, so a late call cannot restart an analysis in any other stage.
				if (_Parameter?.Disappearing ?? false)
				{
					ANA_W($"Exit because disappearing, by {caller}, recovering={_Parameter?.Recovering} {SMStatus}");
					return;
				}
				if (_SessionService.Stage != e_SessionStage.Pinging && _SessionService.Stage != e_SessionStage.Print)
				{
					ANA_W($"Exit because wrong stage, by {caller}, recovering={_Parameter?.Recovering} {SMStatus}");
					return;
				}
				ANA_I($"by {caller}, recovering={_Parameter?.Recovering} {SMStatus}");
				UISafe(Measures.Clear, false);
				Busy = true;
				OnPropertyChanged(nameof(Busy));

				// Outside PC mode and J1, record 1 may be cleared at start. On Windows the user is
				// asked only on the first start. Elsewhere the first start deletes, asking first
				// unless Saved is already true, and DeleteRecord1 may still ask its own one-time
				// question.
				if (!IsPc && !J1)
				{
					bool delete = _Parameter?.FirstStart ?? false;
					if (_UtilInfo.RuntimePlatform == e_RuntimePlatform.Windows)
					{
						if (_Parameter?.FirstStart ?? false)
							delete = await PromptDisplayOnMainThread(new AlertMessage(
									LanguageManager.Instance[2900]!,
									string.Format(LanguageManager.Instance[3252], Constants.MEMORY_SLOT_BUFFER),
									LanguageManager.Instance[3142]!, LanguageManager.Instance[LangID.CANCEL]!));
					}
					else if (delete && !(_Parameter?.Saved ?? false))
					{
						delete = await PromptDisplayOnMainThread(new AlertMessage(
								LanguageManager.Instance[2900]!,
								LanguageManager.Instance[3178]!,
								LanguageManager.Instance[3142]!, LanguageManager.Instance[3179]!));
					}
					if (delete)
					{
						// Setting Saved to true makes OnDisappeared skip its import prompt. A
						// failed deletion ends the start here.
						if (_Parameter != null)
							_Parameter.Saved = true;
						if (!await DeleteRecord1("AnalysisStart[" + caller + "["))
						{
							Busy = false;
							UpdateUI();
							return;
						}
					}
				}

				// A fresh start replaces the notes with an empty dictionary. A recovery keeps them
				// and only re-evaluates whether they can be edited.
				if (_Parameter != null && !_Parameter.Recovering)
				{
					ANA_I($"by {caller}, recovering={_Parameter?.Recovering}, creating samplenotes {SMStatus}");
					_Parameter.SampleNotes1Based = new Dictionary<uint, string>();
				}
				else
					SampleNotesEnabled = SampleNotesEnabledEval();

				// Zero means the analysis started. Any other value is logged as an
				// e_SSReturnCodes, and the page leaves the busy state.
				ulong startRes = await _SessionService.AnalysisStart("AnalysViewModel", _Parameter?.Recovering ?? false, _Parameter);
				if (startRes != 0)
				{
					ANA_E($"by {caller}, recovering={_Parameter?.Recovering}, start error={(e_SSReturnCodes)startRes} {SMStatus}");
					PromptToast(LanguageManager.Instance[61]);
					Busy = false;
					UpdateUI();
					return;
				}
				UpdateUI();
			}
			catch (Exception ex)
			{
				ANA_E("Generic " + SMStatus, ex);
			}
		}

		/// <summary>
		/// Central refresh for the computed button properties. Call it after changing
		/// _AnalysisLoading, PrintButtonBusy, the stage or the parameter flags, because those raise
		/// no change notification of their own.
		/// </summary>
		private void UpdateUI()
		{
			try
			{
				OnPropertyChanged(nameof(Busy));
				OnPropertyChanged(nameof(PauseButtonVisible));
				OnPropertyChanged(nameof(PumpButtonEnabled));
				OnPropertyChanged(nameof(PumpButtonText));
				OnPropertyChanged(nameof(PrintSupportedByAna));
				OnPropertyChanged(nameof(ChartButtonEnabled));
				OnPropertyChanged(nameof(PrintButtonBusy));
				OnPropertyChanged(nameof(ImportButtonEnabled));
				SampleNotesEnabled = SampleNotesEnabledEval();
				OnPropertyChanged(nameof(SampleNotesCurrent));
				OnPropertyChanged(nameof(SampleNotes));
				OnPropertyChanged(nameof(PrintSupportedByAna));
				OnPropertyChanged(nameof(Measures));
			}
			catch (Exception ex)
			{
				ANA_E("Generic", ex);
			}
		}

		// thread
		private void SnapResponse(MessageSnapResponse m)
		{
			try
			{
				// The snapshot is kept in _dOut for AnalysisRunning and the countdown updater.
				// Then the measures, alarms, chart buffer, run flags, chart series, autozero/clean
				// icon and H2 stats are updated, in that order.
				this._dOut = m.Snap;
				this.ANA_I($"STATUS "
					+ $"DL={this._dOut.DataLoggerRealWorldStatus} "
					+ $"Samples={this._dOut.DataLoggerSamplesAcquiredCount}/{this._dOut.DataLoggerSamplesToAcquireCount} "
					+ $"Times={this._dOut.DataLoggerCountdownSeconds}/{this._dOut.DataLoggerPeriodSeconds}s "
					);
				// Every snapshot re-enables the forced autozero button that ForceAutozeroCommand
				// and AZResponse disable.
				if (!ForceAutozeroEnabled)
				{
					ANA_E("RE-enabled force AZ button");
					ForceAutozeroEnabled = true;
				}

				var anySomeAlarm = false;
				// If PrintReportData is null, res is null and the foreach throws into the catch,
				// which skips the rest of this snapshot.
				var res = m.Snap.PrintReportData?.GetSnapPrintMeasures();
				foreach (KeyValuePair<string, PrintMeasure> meas in res)
				{
					if (!meas.Value.HideOnScreen)
					{
						UISafe(() =>
						{
							// Existing measures are found with IndexOf, and only changed fields
							// are written, so bound items update without being replaced.
							var pos = Measures.IndexOf(meas.Value);
							if (pos < 0)
								Measures.Add(meas.Value);
							else
							{
								if (Measures[pos].Value != meas.Value.Value)
									Measures[pos].Value = meas.Value.Value;
								if (Measures[pos].Alarmed != meas.Value.Alarmed)
									Measures[pos].Alarmed = meas.Value.Alarmed;
							}
							// The Busy state set by AnalysisStart ends with the first snapshot,
							// unless an import is running.
							if (!_DuringImport)
								Busy = false;
							return;
						}, true);

						//avoid race conditions: 
						if (this.H2AnyKind == false || (m.Snap.DataLoggerAutoZeroDone))
						{  // not pressed azero: the measures do not report errors!
							// A tag seen for the first time is only added with its current state.
							// The update path, which runs for tags already known, records IsActive
							// and raises the banner when the measure is alarmed and the tag is not
							// Disabled. The last such tag in a snapshot fills the banner.
							_AlarmTags.AddOrUpdate(meas.Key, new AlarmTriggered(meas.Key, meas.Value.Alarmed, false), (s, a1) =>
							{
								try
								{
									a1.IsActive = meas.Value.Alarmed;
									// Is alarm, not disabled? alarm prompting
									if (meas.Value.Alarmed && !a1.Disabled)
									{   // in analysis is changed in alarm state and not disabled
										anySomeAlarm = true;
										this.Alarmed = true;    // for the moment just one alarm at a time
										this.AlarmDescription = string.Format(LanguageManager.Instance[3260], meas.Value.Description);
										this.AlarmTag = meas.Key;
									}
								}
								catch (Exception ex)
								{
									this.ANA_E("Generic", ex);
								}
								return a1;
							});
						}
					}
				}
				// No tag raised the banner in this snapshot, so any banner still shown is cleared.
				if (!anySomeAlarm)
				{
					Alarmed = false;
					AlarmDescription = "";
					AlarmTag = "";
				}

				// reloading only needed properties
				var frameMinutes = _Prefs.Get<APP_CHART_TIME_FRAME_MINUTES>(1);
				// Trims from the oldest end. With a 1-minute frame, points 90 and 70 seconds old
				// are dequeued, and the loop stops at the first point that is 50 seconds old.
				while (true)
				{
					if (_PrintMeasuresBuffer.TryPeek(out ChartPoint rem))
					{
						if ((DateTime.Now - (rem.Date)).TotalMinutes > frameMinutes)
							_PrintMeasuresBuffer.TryDequeue(out rem);      // removing what's not within the selectable screen
						else break;
					}
					else break;
				}

				// The new point is built from the same measures dictionary and becomes
				// ChartBufferLast.
				this._PrintMeasureBufferLast = new ChartPoint(res);
				this._PrintMeasuresBuffer.Enqueue(this._PrintMeasureBufferLast);
				// AnalysisRunning updates _LastStatus and the status text before the run flags
				// below are set.
				this.AnalysisRunning();
				if (m.Snap.DataLoggerRealWorldStatus == DataOutput.e_DataLoggerSimplifiedState.Running)
				{
					if (this._Parameter is not null)
					{
						this._Parameter.AutomaticAnalysisStarted = true;
						this._Parameter.AutomaticAnalysisFinished = false;
					}
				}
				else
				{
					// coming from the starting state take the stop actions (if leaving page just after the analysis is finished)
					if ((this._Parameter?.Disappearing ?? false) == false && this._Parameter?.AutomaticAnalysisStarted == true)
					{
						// A started run that has left Running while the page is not leaving counts
						// as finished when all samples are acquired with a zero countdown, or
						// always in periodic mode. The finish is handled once, guarded by
						// AutomaticAnalysisFinished, and adds the empty note for the average
						// sample.
						if ((m.Snap.DataLoggerSamplesToAcquireCount == m.Snap.DataLoggerSamplesAcquiredCount &&
						  m.Snap.DataLoggerCountdownSeconds == 0) || IsPeriodic)
						{
							if (this._Parameter?.AutomaticAnalysisFinished == false)
							{
								this._Parameter.AutomaticAnalysisFinished = true;
								this._Parameter.SampleNotes1Based[Sample.GetAVGNumber(Family)] = ""; // don't try to optimize registering it earliar in appereance: when comming from data manager will love to re-find sample notes
																									 // after this line, keep as it is in any case.
								this.OnPropertyChanged(nameof(StartPauseAnalysisText));    // withdraw pause text
								this.OnPropertyChanged(nameof(StartPauseAnalysisIcon));
								this.OnPropertyChanged(nameof(ImportButtonEnabled));
								this.OnPropertyChanged(nameof(PrintSupportedByAna));
								this.SampleNotesEnabled = this.SampleNotesEnabledEval();
								this.OnPropertyChanged(nameof(this.SampleNotesCurrent));
							}
						}
					}
					// Every snapshot that is not Running waits for the countdown task to end.
					this.StopStatsUpdater();
				}

				// The full series list is built once, from the first snapshot's measures. The
				// chosen series are then matched against it: a series whose tag is gone is
				// removed, one whose unit changed gets the new unit and moves to the end, and the
				// rest stay.
				if (this._ChartLinesAll == null)
				{
					this._ChartLinesAll = new ObservableCollection<ChartSeriesConfig>();
					// the curves can only be taken at this time:
					foreach (var index in this.Measures)
						if (!index.HideOnScreen)
							this._ChartLinesAll.Add(new ChartSeriesConfig(index.Name, index.Description, index.Unit));

					UISafe(() =>  // ensure matching
					{
						var replace = new List<ChartSeriesConfig>();
						for (int i = 0; i < ChartLinesChoosen.Count; i++)
						{
							var cc = ChartLinesChoosen[i];
							var fout = false;
							foreach (var trial in Measures)
							{
								if (cc.Tag == trial.Name)
								{
									if (cc.MeasUnit != trial.Unit)
									{
										cc.MeasUnit = trial.Unit;
										replace.Add(cc);
									}
									else fout = true;
									break;
								}
							}
							if (!fout)
							{
								// The i-- keeps the loop on the element that slid into the removed
								// slot.
								ChartLinesChoosen.RemoveAt(i--);
							}
						}
						foreach (var re in replace)
						{
							ChartLinesChoosen.Add(re);
						}
					}, false);
					this.UpdateUI();
				}

				this.OnPropertyChanged(nameof(PumpButtonEnabled));
				// When the session has stopped CSV recording on its own, the start/pause button
				// and the CSV state are refreshed.
				if (m.CSVAutoStop)
				{
					this.OnPropertyChanged(nameof(StartPauseAnalysisText));    // withdraw pause text
					this.OnPropertyChanged(nameof(StartPauseAnalysisIcon));
					this.OnPropertyChanged(nameof(CsvOn));
				}

				// The autozero/clean icon and the L1/L2 status are shown for non-H2 devices, and
				// for K2 in periodic data-logger mode.
				if (this.H2AnyKind == false || (_SessionService?.AnaSrv?.Family == e_AnalyzerType.K2
					&& _SessionService?.AnaSrv?.DataLoggerMode == e_DataLoggerModesU.DATA_LOGGER_PERIODIC)) // before az done: z not done state: still color
				{
					if (m.Snap.DataLoggerAutoZeroDone == false) // now z done state: white again
					{ // not pressed azero: the measures do not report errors!
						// With H2 periodic stats present, a Clean step while autozero is not done
						// marks the autozero as failed, which switches the tooltip to the failure
						// text.
						if (m?.H2PeriodicStats != null)
						{
							if (m.H2PeriodicStats.CurrentStep == K2LibSessionManager.H2Steps.Clean)
								this._AZFailed = true;
							else
								this._AZFailed = false;
						}
						this.AZeroCleanIcon = "azero96";
						if (this._AZFailed)
							this.AZeroCleanTooltip =
								LanguageManager.Instance[1657] + ": " + LanguageManager.Instance[2901];
						else
							this.AZeroCleanTooltip =
							LanguageManager.Instance[3266];
					}
					else if (m.Snap.DataLoggerCleanDone == false)
					{
						this.AZeroCleanIcon = "clean96";
						this.AZeroCleanTooltip = LanguageManager.Instance[3267];
					}
					else
					{
						this.AZeroCleanIcon = null;
						this.AZeroCleanTooltip = "";
					}

					if (m.Snap.DataLoggerL1)
						this.StatusL1L2 = "L1";
					else if (m.Snap.DataLoggerL2)
						StatusL1L2 = "L2";
					else StatusL1L2 = "";
				}

				if (m?.H2PeriodicStats != null)
				{
					this.H2TotalTime = m.H2PeriodicStats.Time;
					this.H2Stage = this.Transl(m.H2PeriodicStats.CurrentStep).ToLowerInvariant();
					this.H2Cycles = (m.H2PeriodicStats.CurrentCycle).ToString() + "/" + (m.H2PeriodicStats.TotalCycles).ToString();
					// The change into Done is detected against _LastH2Step, so the completion
					// alert with the CSV path shows only once. An Idle after Done resets the step
					// and refreshes the button.
					if (m.H2PeriodicStats.CurrentStep == K2LibSessionManager.H2Steps.Done &&
						this._LastH2Step != K2LibSessionManager.H2Steps.Done)
					{
						ANA_I("H2 periodic done.");
						this._LastH2Step = m.H2PeriodicStats.CurrentStep;
						OnPropertyChanged(nameof(StartPauseAnalysisText));
						OnPropertyChanged(nameof(StartPauseAnalysisIcon));
						this.PromptDisplayNonBlocking(new AlertMessage(
							LanguageManager.Instance[2900]!,
							LanguageManager.Instance[242] + ":" + Environment.NewLine + _SessionService.CsvPath,
							LanguageManager.Instance[LangID.OK]!));
					}
					if (m.H2PeriodicStats.CurrentStep == K2LibSessionManager.H2Steps.Idle &&
						this._LastH2Step == K2LibSessionManager.H2Steps.Done)
					{
						this._LastH2Step = m.H2PeriodicStats.CurrentStep;
						OnPropertyChanged(nameof(StartPauseAnalysisText));
						OnPropertyChanged(nameof(StartPauseAnalysisIcon));
					}
				}
				else
				{
					this.H2TotalTime = "";
					this.H2Stage ="";
					this.H2Cycles = "";
				}
				// Copied on every snapshot, whether or not H2 stats are present.
				this.H2PeriodicStartDateCountdown = m.H2Countdown;
			}
			catch (Exception ex)
			{
				ANA_E("Generic", ex);
			}
		}
		private void AZResponse(MessageAutoZeroing m)
		{
			try
			{
				// Disables the forced autozero button until the next snapshot. A failure is kept
				// in _AZFailed and shown as a toast. While autozero is not done, the status line
				// shows the elapsed seconds, unless the measures are blinking after a pump stop.
				this.ForceAutozeroEnabled = false;
				this._AZFailed = m.AZFailed;
				if (this._AZFailed)
				{
					// the icon will continue to report AZ failed
					this.PromptToast(LanguageManager.Instance[1657] + ": " + LanguageManager.Instance[2901]);
				}
				if (m.Snap != null && m.Snap.DataLoggerAutoZeroDone == false) // now z done state: white again
				{
					this.AZeroCleanIcon = "azero96";
					this.AZeroCleanTooltip = LanguageManager.Instance[3266];
					if (!this._StatusBlinking)
						DataLoggerStatistics = LanguageManager.Instance[1657] + ": " + m.AZelapsedSec + " " + LanguageManager.Instance[465];
				}
				else
				{
					this.AZeroCleanIcon = null;
					this.AZeroCleanTooltip = "";
					if (!this._StatusBlinking)
						DataLoggerStatistics = "";
				}
			}
			catch (Exception ex)
			{
				ANA_E("Generic", ex);
			}
		}
		private string Transl(K2LibSessionManager.H2Steps currentStep)
		{
			// Maps an H2 step to its display label; a step without a case gives an empty string.
			switch (currentStep)
			{
				case K2LibSessionManager.H2Steps.autozero1:
					return LanguageManager.Instance[1657];
				case K2LibSessionManager.H2Steps.autozero2:
					return LanguageManager.Instance[1657] + "(2/3)";
				case K2LibSessionManager.H2Steps.autozero3:
					return LanguageManager.Instance[1657] + "(3/3)";
				case K2LibSessionManager.H2Steps.Clean:
				case K2LibSessionManager.H2Steps.CleanL1L2:
					return LanguageManager.Instance[3261];
				case K2LibSessionManager.H2Steps.Datalogger:
				case K2LibSessionManager.H2Steps.L2:
					return LanguageManager.Instance[1658];
				case K2LibSessionManager.H2Steps.Pause:
					return LanguageManager.Instance[203];
				case K2LibSessionManager.H2Steps.Done:
					return LanguageManager.Instance[3283];
				default:
					return "";
			}
		}
		private void AnalysisRunning()
		{
			try
			{
				// Works only from the snapshot SnapResponse stored last; before any snapshot it
				// just clears the status text.
				var stats = _dOut;
				if (stats == null)
				{
					if (!this._StatusBlinking)
						this.DataLoggerStatistics = ""; // first blink stage. no shorter because timer action happened 1s:latency

					return;
				}
				if (_SessionService.AnaSrv.AnalysisIsDataLogger && stats.DataLoggerRealWorldStatus != DataOutput.e_DataLoggerSimplifiedState.Idle)
				{
					// For a data-logger run that is not Idle, shows acquired samples and countdown
					// seconds, for example '12/30'. The blinking pump-stop text takes precedence.
					if (!this._StatusBlinking)
						this.DataLoggerStatistics = $"{stats.DataLoggerSamplesAcquiredCount}/{stats.DataLoggerCountdownSeconds}";
				}
				else
				{
					if (!this._StatusBlinking)
						this.DataLoggerStatistics = "";
				}

				if (_SessionService.AnaSrv.AnalysisIsDataLogger)
				{
					// evo: extra case when datalogger time is 1s: it does not support maui animations
					try
					{
						// A new sample count restarts the countdown. A period of 1 second or less
						// starts no background updater. Otherwise the previous updater is stopped
						// and waited for before a new token source and task replace it.
						if (stats.DataLoggerSamplesAcquiredCount != this._LastDataloggerSampleNum)
						{
							this._LastDataloggerSampleNum = stats.DataLoggerSamplesAcquiredCount;
							this._LastDataloggerSampleCountdownStart = DateTime.Now;
							this._LastDataloggerSampleCountdownSeconds = stats.DataLoggerPeriodSeconds;
							if (stats.DataLoggerPeriodSeconds > 1)
							{
								StopStatsUpdater();
								_StopStatsUpdater = new CancellationTokenSource();
								_StatsUpdater = Task.Run(SmoothOperatorCountdownUpdater, _StopStatsUpdater.Token);
							}
						}
					}
					catch { }
				}

				// On a real status change, the start/pause, import, print and notes states are
				// refreshed. The logo shows only when Idle, and the pause header icon only when
				// Paused or WaitingToPause. A pending start/pause request ends on Idle, Running or
				// WaitingToPause, but not on Paused.
				if (this._LastStatus != stats.DataLoggerRealWorldStatus)
				{
					ANA_W($"Changing status {this._LastStatus} --> ${stats.DataLoggerRealWorldStatus}");
					this._LastStatus = stats.DataLoggerRealWorldStatus;
					OnPropertyChanged(nameof(StartPauseAnalysisText));
					OnPropertyChanged(nameof(StartPauseAnalysisIcon));
					OnPropertyChanged(nameof(ImportButtonEnabled));
					OnPropertyChanged(nameof(PrintSupportedByAna)); // reload all analysis tabbed layout
					OnPropertyChanged(nameof(SampleNotesCurrent));
					LogoVisible = stats.DataLoggerRealWorldStatus == DataOutput.e_DataLoggerSimplifiedState.Idle;
					MultiPurposeHeaderIconVisible = !LogoVisible &&
							(stats.DataLoggerRealWorldStatus == DataOutput.e_DataLoggerSimplifiedState.Paused
								|| stats.DataLoggerRealWorldStatus == DataOutput.e_DataLoggerSimplifiedState.WaitingToPause);
					if (this._AnalysisLoading &&    // since starting any can arrive anytime... ensure quitting wait mode:
						(stats.DataLoggerRealWorldStatus == DataOutput.e_DataLoggerSimplifiedState.Idle ||
						 stats.DataLoggerRealWorldStatus == DataOutput.e_DataLoggerSimplifiedState.Running ||
						 stats.DataLoggerRealWorldStatus == DataOutput.e_DataLoggerSimplifiedState.WaitingToPause))
					{
						this._AnalysisLoading = false;
						this.UpdateUI();
					}

					this.SampleNotesEnabled = SampleNotesEnabledEval(); // NB here prepare and OnAppeard already called
				}
			}
			catch (Exception ex)
			{
				ANA_E("Generic", ex);
			}
		}
		private void SmoothOperatorCountdownUpdater()
		{
			// while (core stats are there and session is still on)
			while (!_StopStatsUpdater.IsCancellationRequested)
			{
				try
				{
					// Polls every 200 ms until cancelled or until the period has run out. With a
					// 10 s period and 4 s elapsed, 6 s remain and the loop continues; at 0 it
					// ends. Each pass only logs the elapsed time and the current status text.
					if (this._dOut == null) { Thread.Sleep(200); continue; }
					var elapsed = ((int)(DateTime.Now - _LastDataloggerSampleCountdownStart).TotalSeconds);
					int countdown = (int)this._LastDataloggerSampleCountdownSeconds - elapsed;
					if (countdown <= 0) countdown = 0;
					if (countdown <= 0)
						break;
					ANA_I("Smooth elapsed " + elapsed + " countdown=" + _LastDataloggerSampleCountdownSeconds + " " + "STATS:" +
						this.DataLoggerStatistics);
					Thread.Sleep(200); // 200ms periodicity
				}
				catch (Exception ex2)
				{
					ANA_E("UPDATER", ex2);
				}
			}  // finishes by parent command, we use polling here. Don't check Ok if state changed
		}
		private void StopStatsUpdater()
		{
			// Cancels the token, then blocks the calling thread in 50 ms steps until the task
			// ends; the updater checks the token every 200 ms. Before the first updater is
			// started, this does nothing.
			if (_StatsUpdater != null)
			{
				this._StopStatsUpdater?.Cancel();    // this is called from time to time, source cancelling be restored
				while (!_StatsUpdater.IsCompleted)
				{
					ANA_W("UPDATER waiting....");
					Thread.Sleep(50);
				}
			}

		}
		private void PrintProgress(MessageProgressPrinting printMsg)
		{
			try
			{
				this.ANA_I($"Printo progresss={printMsg}, stage={_SessionService.Stage}");
				// Only a completed print (progress 100) refreshes the buttons.
				if (printMsg.Progress == 100)
					this.UpdateUI();
			}
			catch (Exception ex)
			{
				ANA_E("Generic", ex);
			}
		}

		protected override void SessionChangedBase(MessageSessionStageChanged m)
		{
			try
			{
				base.SessionChangedBase(m);
				// Any stage other than Print ends the print busy state that PrintCommand set.
				if (m.Stage != e_SessionStage.Print)
					PrintButtonBusy = false;
				this.UpdateUI();
			}
			catch (Exception ex)
			{
				ANA_E("Generic", ex);
			}
		}

		private async void SessionChangedRecap(MessageSessionStageChanged msgStage)
		{
			try
			{
				base.SessionChangedBase(msgStage);
				this.ANA_D($"Recap Stage changed={msgStage.Stage} {SMStatus}");
				// Ignored while the page is leaving. A return to Pinging, as after a
				// disconnection, restarts the analysis with Recovering set, which keeps the sample
				// notes.
				if (this._Parameter.Disappearing) // ignore since it will go away from here soon and exited with parameter not ready (having discarded parameter analysis object)
				{
					this.ANA_W($"Recap Stage changed={msgStage.Stage} Ignoring by disappearing {SMStatus}");
					return;
				}
				if (msgStage.Stage == e_SessionStage.Pinging)
				{
					/*analysis remined paused in time of disconnection, pinging recovered, recall start*/
					this._Parameter.Recovering = true; // attention: AnalysisStart works as the importAnalysis currently does...!
					await this.AnalysisStart("SessionStateChangedRecaping");
				}

				this.OnPropertyChanged(nameof(PrintSupportedByAna));
			}
			catch (Exception ex)
			{
				this.ANA_E("Generic " + SMStatus, ex);
				PromptToast(LanguageManager.Instance[61]);
			}
		}

		private void PumpResponse(MessagePumpResponse obj)
		{
			// Device answer to PumpToggle: clears the busy flag and refreshes the pump button.
			PumpButtonBusy = false;
			OnPropertyChanged(nameof(PumpButtonBusy));
			OnPropertyChanged(nameof(PumpButtonEnabled));
			OnPropertyChanged(nameof(PumpButtonText));
		}
		/// <summary>
		///  In case of a device flagged as h2, further checks as DataLogger and Periodic flags are needed to decide if c1/c2 is a h2 or not
		/// </summary>
		private bool IsPeriodic => _SessionService?.AnaSrv?.DataLoggerMode == e_DataLoggerModesU.DATA_LOGGER_PERIODIC;

		/// <summary>
		/// Logs the method name from where the DEBUG information is logged
		/// </summary>
		/// <param name="message">Message to log</param>
		/// <param name="caller">Method invoking debug</param>
		private void ANA_D(string message, [CallerMemberName] string caller = "ANA_D")
		{
			// CallerMemberName fills caller with the calling member's name, so each log line
			// starts with that name.
			Logger.D(caller + ": " + message, "ANA_D");
		}
		/// <summary>
		/// Logs the method name from where the INFORMATION information is logged
		/// </summary>
		/// <param name="message">Message to log</param>
		/// <param name="caller">Method invoking debug</param>
		private void ANA_I(string message, [CallerMemberName] string caller = "ANA_I")
		{
			Logger.I(caller + ": " + message, "ANA_I");
		}
		/// <summary>
		/// Logs the method name from where the WARNING information is logged
		/// </summary>
		/// <param name="message">Message to log</param>
		/// <param name="caller">Method invoking debug</param>
		private void ANA_W(string message, [CallerMemberName] string caller = "ANA_W")
		{
			Logger.W(caller + ": " + message, "ANA_W");
		}

		/// <summary>
		/// Logs the method name from where the ERROR information is logged
		/// </summary>
		/// <param name="message">Message to log</param>
		/// <param name="ex">Exception, if any (Can be NULL)</param>
		/// <param name="caller">Method invoking debug</param>
		private void ANA_E(string message, Exception? ex = null, [CallerMemberName] string caller = "ANA_E")
		{
			// Uses '.' between caller and message, where the other three helpers use ': '.
			Logger.E(caller + "." + message, ex, "ANA_E");
		}

		/// <summary>
		/// Keys of FeatureSupportMatrix; a value missing from the matrix fails
		/// J1FeatureSupportCheck.
		/// </summary>
		public enum e_J1Feature
		{
			MeasureFreeze,
			PrintAfterPopup,//6.3.0.0
			MAX_FEAT
		}
	}
}
