/*
 * Drives an archive page of locally stored customer and analysis records. It loads them, filters
 * and sorts them for display, and lets the user share them as reports, delete or print them, and
 * import records from or upload them to a connected analyzer. _AnalysesBase holds the full loaded
 * list, and every sort or search change rebuilds Analyses from it on the main thread through
 * UpdateItemsOrder. For non-J1 families, import and upload each take two steps: a popup collects a
 * slot number, that slot is requested from the session service, and the reply arrives as a
 * MessageDownloadedChemistBySlot. _MemoryNumberToImport and _MemoryNumberToUpload tell the reply
 * handler which of the two flows started the request. Message subscriptions are registered in
 * OnAppearing under the "Archive" token.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using EllaLio.Core;
using EllaLio.Core.Data;
using EllaLio.Core.Data.Analyzer;
using EllaLio.Core.Report;
using EllaLio.Core.Utils;
using AASW15.Extensions;
using AASW15.Functions;
using static AASW15.Functions.Prefs;
using AASW15.Interfaces;
using AASW15.Models;
using AASW15.Report;
using AASW15.Services;
using AASW15.ViewModels.J1;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Extensions.Logging;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;
using MITEVEX.Lang.Core;
using static AASW15.Functions.AppCenterUtils;
using static AASW15.Functions.Prefs.APP_ARCHIVE_UPLOAD_RULE;
using AASW15.Localization;
using EllaLio.Resources;

namespace AASW15.ViewModels
{
	public partial class AnalysisArchiveViewModel : BaseContentViewModel
	{
		/// <summary>
		/// Reloads full records with their samples, lists all stored records and deletes them; the
		/// share, upload and delete paths all go through it.
		/// </summary>
		private readonly IMemoriesService _MemoriesService;
		private readonly IShareService _ShareService;

		private readonly IAppLifecycle _App;

		/// <summary>
		/// Full unfiltered list loaded in OnAppearing and changed by Delete and by single-slot
		/// import; Analyses is always rebuilt from this list and never edited directly.
		/// </summary>
		private List<TabCustomer> _AnalysesBase;

		private TabCustomer _MemorySlotSelected;
		/// <summary>
		/// Multi-selection backing store; the constructor hooks its CollectionChanged so the
		/// derived count and flag properties are re-notified on every add, remove or clear.
		/// </summary>
		private ObservableCollection<TabCustomer> _MemorySlotsSelected;

		/// <summary>
		/// UpdateItemsOrder assigns this field directly and raises the notifications itself, so the
		/// public setter is not the only way the list changes.
		/// </summary>
		private ObservableCollection<TabCustomer> _Analyses;
		public ObservableCollection<TabCustomer> Analyses
		{
			get { return _Analyses; }
			set
			{
				_Analyses = value;
				OnPropertyChanged();
			}
		}
		private e_AnalysisArchiveOrder _ItemsOrder;
		public e_AnalysisArchiveOrder ItemsOrder
		{
			get => _ItemsOrder;
			set
			{
				// Re-sorts only when the value actually changes, so assigning the current order
				// again does not rebuild the list.
				if (SetProperty(ref _ItemsOrder, value))
				{
					UpdateItemsOrder();
				}
			}
		}
		/// <summary>
		/// Writes the same backing field as ItemsOrder but never re-sorts, so a binding through
		/// this property changes the order value without rebuilding the displayed list.
		/// </summary>
		public e_AnalysisArchiveOrder ItemsOrderWPF
		{
			get => _ItemsOrder;
			set
			{
				SetProperty(ref _ItemsOrder, value);
				// !!! No UpdateItemsOrder() in this setter
			}
		}
		/// <summary>
		/// True either when the global constant enables the mode or when the current family is J1.
		/// </summary>
		public bool QrAndDataloggerMode => Constants.QrAndDataloggerMode || Family == e_AnalyzerType.J1;

		private string _SearchTerm;
		public string SearchTerm
		{
			get => _SearchTerm;
			set
			{
				// The SetProperty result is ignored, so every assignment rebuilds the list, even
				// one that repeats the current term.
				SetProperty(ref _SearchTerm, value);
				UpdateItemsOrder();
			}
		}
		public TabCustomer MemorySelected
		{
			get => _MemorySlotSelected;
			set
			{
				try
				{
					// Navigation runs only on a real change; OnAppearing resets this to null so
					// the same row can be picked again after coming back. Setting null also passes
					// here, but NavigateWhenSelected ignores null.
					if (SetProperty(ref _MemorySlotSelected, value))
					{
						NavigateWhenSelected(_MemorySlotSelected);
					}
				}
				catch (Exception ex) { ARCH_E("Generic", ex); }
			}
		}
		public ObservableCollection<TabCustomer> MemoriesSelected => _MemorySlotsSelected;
		public bool SomethingSelected => MemoriesSelected.Count > 0;
		public bool ConnectedAndSomethingSelected => Connected && SomethingSelected;
		public int AnalysesSelectedCount => MemoriesSelected.Count;

		/// <summary>
		/// Records reloaded by the last Upload call. RecordsDownloaded reads them when a full
		/// memory download finishes, and null there means no upload is pending.
		/// </summary>
		private List<TabCustomer> _Selection;

		/// <summary>
		/// Slot numbers for the two popup flows. Both are zeroed before parsing, so at most one is
		/// nonzero when the slot reply arrives.
		/// </summary>
		private ushort _MemoryNumberToImport;
		private ushort _MemoryNumberToUpload;
		public string AscDesc
		{
			get
			{
				// Picks the arrow icon from the parity of the order value: for example, order
				// value 3 gives 3 % 2 = 1 and returns "frecciagiu", while an even value returns
				// "frecciasu".
				if (((int)_ItemsOrder % 2 != 0))
					return "frecciagiu";

				return "frecciasu";

			}
		}

		public string Kx => _SessionService?.PairedDevice?.IconCut ?? Constants.Kx;
		public string LabelImportAnalysis => LanguageManager.Instance[3144] + " " + LanguageManager.Instance[30];
		public string LabelImportDatabase => LanguageManager.Instance[3144] + " " + LanguageManager.Instance[45];
		public string LabelName => _UtilInfo.RuntimePlatform != e_RuntimePlatform.Windows ? LangConsts.NameMobile : LangConsts.Name;
		public string LabelSurname => _UtilInfo.RuntimePlatform != e_RuntimePlatform.Windows ? LangConsts.SurnameMobile : LangConsts.Surname;
		public string LabelAddCustomer => string.Format(LanguageManager.Instance[3718], LanguageManager.Instance[262]);

		public string MemorySlotNumberPopupTitle { get; set; }
		public string MemorySlotNumber { get; set; }

		public ICommand PopupMemorySlotReturnCommand
		{
			get
			{
				return new Command(() =>
				{
					_Dialog.PopupReturnAction();
				});
			}
		}

		public ICommand OrderCommand
		{
			get
			{
				return new Command<string>((param) =>
				{
					try
					{
						// Parameters that do not parse as an integer are ignored. The cast does
						// not check that the number is a defined enum member.
						if (int.TryParse(param, out var paramInt))
						{
							var newOrder = (e_AnalysisArchiveOrder)paramInt;
							// Re-tapping the current column flips to the next value. For example,
							// with current order 4, parameter "4" becomes 5; with current order 5,
							// parameter "4" stays 4; with current order 5, parameter "2" is used
							// as 2.
							if (newOrder == ItemsOrder || (int)newOrder == (int)_ItemsOrder - 1)
							{
								if (newOrder == _ItemsOrder)
								{
									newOrder = _ItemsOrder + 1;
								}
								else if ((int)newOrder == (int)_ItemsOrder - 1)
								{
									newOrder = _ItemsOrder - 1;
								}
							}
							ItemsOrder = newOrder;
						}
					}
					catch (Exception ex) { ARCH_E("Generic", ex); }
				});
			}
		}

		public ICommand ShareCommand
		{
			get
			{
				return new Command<TabCustomer>(async (singleAnalysis) =>
				{
					// Uses the saved report format, with PDF as the default, and parses it back
					// into the enum by name.
					var eFmt = (AnalyzerReportType)Enum.Parse(typeof(AnalyzerReportType), _Prefs.Get<APP_REPORT_FORMAT>(AnalyzerReportType.PDF.ToString(), true));
					await Share(new List<TabCustomer>{singleAnalysis}, eFmt);
				});
			}
		}

		public ICommand ShareCommandPDF
		{
			get
			{
				return new Command<TabCustomer>(async (singleAnalysis) =>
				{
					await Share(new List<TabCustomer> {singleAnalysis}, AnalyzerReportType.PDF);
				});
			}
		}

		public ICommand ShareCommandCSV
		{
			get
			{
				return new Command<TabCustomer>(async (singleAnalysis) =>
				{
					await Share(new List<TabCustomer> {singleAnalysis}, AnalyzerReportType.CSV);
				});
			}
		}

		public ICommand ShareCommandXML
		{
			get
			{
				return new Command<TabCustomer>(async (singleAnalysis) =>
				{
					await Share(new List<TabCustomer> {singleAnalysis}, AnalyzerReportType.XML);
				});
			}
		}

		public ICommand ShareCommandAdE
		{
			get
			{
				return new Command<TabCustomer>(async (singleAnalysis) =>
				{
					await Share(new List<TabCustomer> {singleAnalysis}, AnalyzerReportType.ADE);
				});
			}
		}

		[RelayCommand]
		public void ChangeSelection(TabCustomer newSel)
		{
			MemorySelected = newSel;
		}

		/// <summary>
		/// Builds the list of records to export and hands it to the share service. Each entry is a
		/// freshly reloaded record; records that would produce an empty report are skipped with a
		/// toast instead of failing the whole share.
		/// </summary>
		private async Task Share(List<TabCustomer> analyses, AnalyzerReportType fmt)
		{
			try
			{
				if(_UtilInfo.RuntimePlatform != e_RuntimePlatform.Windows)
					_App.KeepAlive();
				if (analyses.Count == 0)
				{
					ARCH_E("Sharing empty selection, bye bye");
					return;
				}
				Busy = true;
				var fullSel = new List<TabCustomer>();
				foreach (var a in analyses)
				{
					var memLive = await _MemoriesService.GetMemoryAndSamples(a.Id.Value);
					ARCH_I($"Re-loaded memory #{memLive.Id}, family #{memLive.Family}");

					// J1 records are split so that each intervento of each site becomes its own
					// record in the share list.
					if (a.Family == e_AnalyzerType.J1)
					{
						foreach (var sito in memLive.Sites)
						{
							foreach (var inte in sito.Interventi)
							{
								// The record is reloaded for every intervento because the
								// following lines clear its Sites and Interventi. Pruning memLive
								// itself would empty the collections that the two loops are still
								// iterating.
								var mem = await _MemoriesService.GetMemoryAndSamples(a.Id.Value);
								var site = mem.Sites.First(s => s.Id == sito.Id);
								var nie = site.Interventi.First(i => i.Id == inte.Id);
								ARCH_I($"Re-loaded memory #{mem.Id} and added only site #{site.Id} and intervento #{nie.Id}");
								// An intervento with no samples is skipped and reported by toast
								// with the record and site names.
								if (nie == null || !(nie.Samples?.Count > 0))
								{
									ARCH_W("Empty intervento!");
									PromptToast($"{LanguageManager.Instance[3507]}: {mem.FriendlyName()} ({sito.FriendlyName()})");
									continue;
								}
								mem.Sites.Clear();
								mem.Sites.Add(site);
								site.Interventi.Clear();
								site.Interventi.Add(nie);
								fullSel.Add(mem);
							}
						}
					}
					else if (memLive != null)
					{
						// At least one sample
						if ((memLive.Samples?.Count > 0) && (memLive.IsAde || fmt != AnalyzerReportType.ADE))
						{
							fullSel.Add(memLive);
						}
						else
						{
							PromptToast($"{LanguageManager.Instance[3507]}: {memLive.FriendlyName(true)}");
						}
					}
				}

				if (fullSel.Count <= 0)
				{
					ARCH_E("Sharing empty selection, bye bye");
					return;
				}
				var r = await _ShareService.ShareReportAsync(fullSel, fmt, _ReportSettings);
				ARCH_I($"exported in format={fmt}, result: {r}");
				// Rebuilds the displayed list after sharing, even when the share service reported
				// a failure.
				await UpdateItemsOrder();
				switch (r)
				{
					// Result 0 is tracked as a successful share; 1 and 2 have their own messages;
					// any other value shows the generic error.
					case 0: AppCenterUtils.TrackEvent("SharedReportCommand", new Dictionary<string, string>() { { "Format", fmt.ToString() } }); break;
					case 1: PromptToast(LanguageManager.Instance[3700]); break;
					case 2: PromptToast(LanguageManager.Instance[3701]); break;
					default: PromptToast(LanguageManager.Instance[ID.GENERIC]); break;
				}
			}
			catch (Exception ex)
			{
				ARCH_E("Generic", ex);
				PromptToast(LanguageManager.Instance[ID.GENERIC]);
			}
			finally
			{
				// Busy is cleared on every exit path, including the early returns for an empty
				// selection.
				Busy = false;
			}
		}

		/// <summary>
		/// Only starts printing through the session service. Progress comes back later as
		/// MessageProgressPrinting and is shown through PrintProgress.
		/// </summary>
		public ICommand PrintCommand => new Command<TabCustomer>((singleAnalysis) =>
		{
			try
			{
				ARCH_I("Print AVG (ONLY for Chemist)");
				if (!_SessionService.PrintDbStart(singleAnalysis.Id.Value))
				{
					ARCH_E("Print error");
				}
			}
			catch (Exception ex)
			{
				ARCH_E("Print error", ex);
				PromptToast(LanguageManager.Instance[3165]);
			}
		});
		/// <summary>
		/// Chooses the editor from the last remembered family preference, not from the family of
		/// any record in the list.
		/// </summary>
		[RelayCommand]
		public Task CreateMemory()
		{
			try
			{
				if (PrefProvider.Instance.FamilyLastRemember == e_AnalyzerType.J1)
				{
					return NavigateTo<CustomerEditViewModel, CustomerEditInfo>(new(LabelAddCustomer));
				}
				else
				{
					return NavigateTo<AnalysisEditViewModel, AnalysisEditInfo>(new(LabelAddCustomer));
				}
			}
			catch (Exception ex)
			{
				ARCH_E("Generic", ex);
				return Task.CompletedTask;
			}
		}

		public ICommand UploadCommand
		{
			get
			{
				return new Command<TabCustomer>(async (singleAnalysis) =>
				{
					try
					{
						// The selection is replaced by the single tapped record, so Upload works
						// on that record only. If the analyzer is not connected, the selection is
						// left empty.
						MemoriesSelected.Clear();
						if (!Connected)
						{
							PromptDisplayNonBlocking(new AlertMessage(LanguageManager.Instance[2900], LanguageManager.Instance[3354] + "!", LanguageManager.Instance[LangID.OK]));
							return;
						}

						MemoriesSelected.Add(singleAnalysis);
						
						if (_SessionService.AnaSrv != null)
						{
							// J1 uploads go straight to Upload with no position. Other families
							// first ask for a slot number, and UploadToPosition runs when the
							// popup is confirmed.
							if (J1)
								await Upload();
							else
							{
								MemorySlotNumberPopupTitle = LanguageManager.Instance[3512];
								MemorySlotNumber = string.Empty;
								_Dialog.OpenPopup<MemorySlotNumberPopupViewModel, AnalysisArchiveViewModel>(this, () => UploadToPosition());
							}
						}
						else
							ARCH_I($"Impossible uploading analysis, analyzer={_SessionService.AnaSrv != null} J1={J1}");
					}
					catch (Exception ex) { ARCH_E("Generic", ex); }
				});
			}
		}

		/// <summary>
		/// Deletes from storage, then removes the entry with the same Id from the base list and
		/// rebuilds. DeleteAnalysis catches its own exceptions, so the list entry is removed and
		/// the list rebuilt even if the storage delete threw.
		/// </summary>
		[RelayCommand]
		public async Task Delete(TabCustomer singleAnalysis)
		{
			try
			{
				await DeleteAnalysis(singleAnalysis);
				for (int i = 0; i < _AnalysesBase.Count; i++)
				{
					if (_AnalysesBase[i].Id == singleAnalysis.Id)
					{
						_AnalysesBase.RemoveAt(i);
					}
				}
				await UpdateItemsOrder();
			}
			catch (Exception ex) { ARCH_E("Generic", ex); }
			
		}

		public ICommand DeleteSelectedMemoriesCommand
		{
			get
			{
				return new Command(async () =>
				{
					try
					{
						// The selection is copied before the confirmation dialog opens, so the
						// records deleted are the ones selected when the command started.
						var selected = new List<TabCustomer>();
						if (MemoriesSelected != null)
						{
							for (int i = 0; i < MemoriesSelected.Count; i++)
							{
								selected.Add(MemoriesSelected[i]);
							}
						}

						if (await _Dialog.PromptDisplayOnMainThread(new AlertMessage(LanguageManager.Instance[2900], LanguageManager.Instance[2932], LanguageManager.Instance[3226], LanguageManager.Instance[LangID.CANCEL])))
						{
							ARCH_I($"Bulk deleting {selected.Count} memories");
							foreach (var m in selected)
							{
								// Each record goes through the DeleteCommand that RelayCommand
								// generates from Delete.
								DeleteCommand.Execute(m);
							}
						}
					}
					catch (Exception ex) { ARCH_E("Generic", ex); }
				});
			}
		}

		/// <summary>
		/// Does nothing when the selection is empty; otherwise exports every selected record in the
		/// saved format in a single Share call.
		/// </summary>
		public ICommand ShareSelectedMemoriesCommand
		{
			get
			{
				return new Command(async () =>
				{
					try
					{
						var selected = new List<TabCustomer>();
						if (MemoriesSelected?.Count > 0)
						{
							var fmtStr = _Prefs.Get<APP_REPORT_FORMAT>(AnalyzerReportType.PDF.ToString(), false);
							ARCH_I($"Format={fmtStr} for #{MemoriesSelected?.Count}");
							var fmt = (AnalyzerReportType)Enum.Parse(typeof(AnalyzerReportType), fmtStr);
							for (int i = 0; i < MemoriesSelected.Count; i++)
							{
								selected.Add(MemoriesSelected[i]);
							}
							ARCH_I($"Bulk exporting {selected.Count} memories");
							await Share(selected, fmt);
						}
					}
					catch (Exception ex) { ARCH_E("Generic", ex); }
				});
			}
		}

		/// <summary>
		/// Uploads the current selection with no slot position, so Upload may fall back to a full
		/// memory download when no free slot is known.
		/// </summary>
		public ICommand UploadSelectedMemoriesCommand
		{
			get
			{
				return new Command(async () =>
				{
					await Upload();
				});
			}
		}

		/// <summary>
		/// Runs as async void from the MemorySelected setter. J1 records open the customer editor
		/// and all other records open the analysis editor.
		/// </summary>
		private async void NavigateWhenSelected(TabCustomer memSlot)
		{
			if (memSlot != null)
			{
				if (memSlot?.Family == e_AnalyzerType.J1)
				{
					await NavigateTo<CustomerEditViewModel, CustomerEditInfo>(new(memSlot!.Id, null, null, true, false, false, false));
				}
				else
				{
					await NavigateTo<AnalysisEditViewModel, AnalysisEditInfo>(new(memSlot!.Id, true, false, false));
				}
			}
		}

		public ICommand ImportAnalysesPopup
		{
			get
			{
				return new Command(async () =>
				{
					try
					{
						if (_SessionService.AnaSrv != null)
						{
							if(J1)
							{
								// For J1, opens the import page with the loaded J1 customers whose
								// J1IdCliente is nonzero, instead of asking for a slot number.
								await NavigateTo<AnalysesImportViewModel, AnalysesImportInfo>(new(true, _AnalysesBase.J1Customers().Where(c => c.J1IdCliente != 0)));
								ARCH_I("Opening analyzer's memory page: ");
							}
							else
							{
								MemorySlotNumberPopupTitle = LanguageManager.Instance[3511];
								MemorySlotNumber = string.Empty;
								// The popup binds to this view model's MemorySlotNumber, and
								// ImportSelectedRecord runs when the popup is confirmed.
								_Dialog.OpenPopup<MemorySlotNumberPopupViewModel, AnalysisArchiveViewModel>(this, () => ImportSelectedRecord());
							}
						}
						else
							ARCH_I($"Impossible importing analysis, analyzer={_SessionService.AnaSrv != null} J1={J1}");
						
					}
					catch (Exception ex) { await PromptDisplayOnMainThread(AlertMessage.ErrorNotice(LanguageManager.Instance[61] + ": " + ex.Message)); }
				});
			}
		}

		public AnalysisArchiveViewModel(ILoggerFactory logP, IUtilInfo util, IShellNavigationService navigation, IMessenger messenger, IMemoriesService memoriesService, IShareService shareService, IAppLifecycle appLifecycle, IPrefService prefs, IUIService uiService, IUIDialog dialog, IVComService vcomService) : base(logP, navigation, util, messenger, prefs, uiService, dialog, vcomService, true)
		{
			_MemoriesService = memoriesService;
			_ShareService = shareService;
			_App = appLifecycle;
			_AnalysesBase = new List<TabCustomer>();
			_MemorySlotsSelected = new ObservableCollection<TabCustomer>();
			_Analyses = new ObservableCollection<TabCustomer>();

			// Keeps SomethingSelected, AnalysesSelectedCount and ConnectedAndSomethingSelected in
			// step with the selection collection.
			_MemorySlotsSelected.CollectionChanged += _MemorySlotsSelected_CollectionChanged;
			HeaderText = CustomizationUtility.GetArchiveTranslation(Nortadex);
			FooterVisibled = false;
		}


		/// <summary>
		/// Runs in this order: subscribe to messages, reset the selection, load all records into
		/// the base list, apply the default date order, rebuild, then clear the search. The finally
		/// block re-notifies the bound properties even when loading failed.
		/// </summary>
		public override async void OnAppearing()
		{
			try
			{
				base.OnAppearing();

				this.SubscribeOnMainThread<MessageProgressPrinting>((msg) => PrintProgress(msg), "Archive");
				this.SubscribeOnMainThread<MessageTranslation>((msg) =>
				{
					PromptToast(msg.MessageStr);
				}, "Archive");
				this.SubscribeOnMainThread<MessageRecordsDownloaded>((m) => RecordsDownloaded(m), "Archive");
				this.SubscribeOnMainThread<MessageProgressMemory>((m) => ProgressMemoryChanged(m), "Archive");
				this.SubscribeOnMainThread<MessageDownloadedChemistBySlot>((m) => ImportSingleChemistBySlotDownloaded(m), "Archive");

				MemorySelected = null;
				Busy = true;

				List<TabCustomer> _MemoriesTemp = await _MemoriesService.GetAllMemories();

				_AnalysesBase.Clear();
				_AnalysesBase.AddRange(_MemoriesTemp);
				ARCH_I($"Loaded {_MemoriesTemp?.Count} records");
				// This logs the count from before the rebuild, because Analyses is only replaced
				// by UpdateItemsOrder below.
				ARCH_I($"Analisi: {Analyses.Count}");
				OnPropertyChanged(nameof(Analyses));

				if (_UtilInfo.RuntimePlatform == e_RuntimePlatform.Windows)
				{
					// Report settings are loaded here only on Windows.
					_ReportSettings = PrefProvider.Instance.ReportSettings(_UtilInfo);
					OnPropertyChanged(nameof(PrintSupportedByAna));
				}
				// Assigned to the field so the setter does not trigger its own rebuild; the
				// explicit call on the next line does it.
				_ItemsOrder = e_AnalysisArchiveOrder.DateDes;
				await UpdateItemsOrder();
				// Because the SearchTerm setter always rebuilds, this clears any earlier filter
				// and runs a second rebuild.
				SearchTerm = "";

				if (_UtilInfo.RuntimePlatform == e_RuntimePlatform.Android)
				{
					// On Android the app lifecycle is initialised on appearing; on iOS this
					// happens in OnDisappearing instead.
					_App.Init(_SessionService);
				}
			}
			catch (Exception ex) { ARCH_E("Generic", ex); }
			finally
			{
				Busy = false;
				OnPropertyChanged(nameof(Busy));
				ARCH_I($"Analisi: {Analyses.Count}");
				OnPropertyChanged(nameof(Analyses));

				OnPropertyChanged(nameof(ItemsOrder));
				OnPropertyChanged(nameof(MemorySelected));
				OnPropertyChanged(nameof(AscDesc));
			}
		}

		public override async void OnAppeared()
		{
			try
			{
				ARCH_I($"We are in Realtime?");
				base.OnAppeared();
				ARCH_I($"The answer is: {(Connected?"yes":"no")}");
			}
			catch (Exception ex) { ARCH_E("Generic", ex); }
		}
		public override void OnDisappearing()
		{
			try
			{
				base.OnDisappearing();
				if (_UtilInfo.RuntimePlatform == e_RuntimePlatform.iOS)
				{
					_App.Init(_SessionService);
				}
			}
			catch (Exception ex) { ARCH_E("Generic", ex); }
		}

		/// <summary>
		/// A session stage change can change Connected, so the combined connected-and-selected flag
		/// is re-notified along with the list.
		/// </summary>
		protected override void SessionChangedBase(MessageSessionStageChanged m)
		{
			try
			{
				base.SessionChangedBase(m);
				ARCH_I($"Analisi: {Analyses.Count}");
				OnPropertyChanged(nameof(Analyses));
				OnPropertyChanged(nameof(ConnectedAndSomethingSelected));
			}
			catch (Exception ex) { ARCH_E("Generic", ex); }
		}

		#region PRIVATE

		/// <summary>
		/// Filters and sorts _AnalysesBase by SearchTerm and ItemsOrder through ToOrderedItems. It
		/// replaces _Analyses with a new collection rather than editing the old one, so bindings
		/// pick up a new list instance. The work is marshalled to the main thread through the
		/// IMainThreadFinder dependency service.
		/// </summary>
		private Task UpdateItemsOrder()
		{
			try
			{
				return Microsoft.Maui.Controls.DependencyService.Get<IMainThreadFinder>()?.InvokeOnMainThreadAsync(() =>
				{
					var newItems = _AnalysesBase.ToOrderedItems(SearchTerm, ItemsOrder).ToList();
					_Analyses = new ObservableCollection<TabCustomer>(newItems);
					OnPropertyChanged(nameof(AscDesc));
					OnPropertyChanged(nameof(ItemsOrder));

					OnPropertyChanged(nameof(MemorySelected));
					OnPropertyChanged(nameof(_Analyses));
					ARCH_I($"Analisi: {Analyses.Count}");
					OnPropertyChanged(nameof(Analyses));
				});
			}
			catch (Exception ex) { ARCH_E("Generic", ex); return Task.CompletedTask; }
		}
		/// <summary>
		/// Logs and swallows any failure, so callers continue as if the delete succeeded.
		/// </summary>
		private async Task DeleteAnalysis(TabCustomer slot)
		{
			try
			{
				ARCH_I("analysis=[" + slot.Id + "]" + slot.Name);
				await _MemoriesService.DeleteCustomer(slot);
			}
			catch (Exception ex) { ARCH_E("Generic", ex); }
		}

		private void PrintProgress(MessageProgressPrinting printMsg)
		{
			try
			{
				ARCH_I("Printo progresss=" + printMsg + ", stage=" + _SessionService.Stage);
				// Progress is forwarded in the print stage for values 0 to 100, and a value of 100
				// is forwarded in any stage. For example, 50 outside the print stage is dropped,
				// while 100 outside it is shown.
				if ((_SessionService.Stage == e_SessionStage.Print && printMsg.Progress >= 0 && printMsg.Progress <= 100) || printMsg.Progress == 100)
				{
					ProgressUpdater(printMsg.Progress, printMsg.MemoryDatabaseId);
				}
			}
			catch (Exception ex) { ARCH_E("Generic", ex); }
		}

		private void ProgressMemoryChanged(MessageProgressMemory m)
		{
			try
			{
				// The page-wide Progress changes only outside the print stage and only for
				// non-normal progress types; print progress goes to individual rows instead.
				if (_SessionService.Stage != e_SessionStage.Print && m.Type != e_ProgressType.e_Normal)
				{
					Progress = m.Progress;
					OnPropertyChanged(nameof(Progress));
				}
			}
			catch (Exception ex) { ARCH_E("Generic", ex); }
		}

		/// <summary>
		/// Handles the end of a full analyzer memory download. When _Selection holds records from
		/// an earlier Upload call, it uploads them with no explicit position, using the
		/// registry-only flag carried by the message.
		/// </summary>
		private async void RecordsDownloaded(MessageRecordsDownloaded m)
		{
			try
			{
				ARCH_I($"Downloaded {AnalyzerDataProvider.AnalyzerData?.MemorySlots.Count} records. Success={m.Success} all={!m.Record1}");
				if (_Selection == null)
				{
					ARCH_I("No record selected for upload, ignoring message....");
					return;
				}
				PromptToast(LanguageManager.Instance[240]);
				// Proceeds only when the download succeeded and Record1 is false; any other
				// combination shows the download error.
				if (m.Success && !m.Record1)
				{
					if (_Selection?.Count > 0)
					{
						var memories = new List<TabCustomer>();
						foreach (var mem in _Selection)
						{
							var memId = mem?.Id;
							if (memId != null)
							{
								memories.Add(mem);
							}

						}
						var response = await _SessionService.AnaSrv.MemoriesUpload(memories,
										null,
										null,
										false,
										_Prefs.Get<APP_SURNAME_FIRST>(true),
										null,
										m.RegistryOnly,
										System.Threading.CancellationToken.None);
						if (!response.Success)
						{
							ARCH_E("Can't upload memories");
							await PromptDisplayOnMainThread(AlertMessage.ErrorNotice(LanguageManager.Instance[3302]));
						}
						else
						{
							ARCH_I($"Upload completed with id={response.ToPrint}");
							PromptToast(LanguageManager.Instance[3312]);
						}

					}
					else
					{

						await PromptDisplayOnMainThread(AlertMessage.WarningNotice(LanguageManager.Instance[259]));
						return;
					}
				}
				else
				{
					await PromptDisplayOnMainThread(AlertMessage.ErrorNotice(LanguageManager.Instance[3313]));
					return;
				}
			}
			catch (Exception ex)
			{
				ARCH_E("Generic", ex);
				await PromptDisplayOnMainThread(new AlertMessage(LanguageManager.Instance[702], LanguageManager.Instance[61], LanguageManager.Instance[LangID.OK]));
			}
			finally
			{
				Progress = 0;
			}
		}
		/// <summary>
		/// Reads the slot number from the popup. Zeroing both slot fields first makes the reply
		/// handler treat the reply as an import. A ushort parse means "12" requests slot 12, while
		/// "70000", "-1" or blank request nothing. "0" parses, but the reply handler ignores it
		/// because it checks for values above zero.
		/// </summary>
		private void ImportSelectedRecord()
		{
			string memorySlotNumber = MemorySlotNumber;
			try
			{
				_MemoryNumberToImport = 0;
				_MemoryNumberToUpload = 0;
				ARCH_I("SELECTED FOR IMPRT #" + memorySlotNumber);
				if (!String.IsNullOrWhiteSpace(memorySlotNumber) && UInt16.TryParse(memorySlotNumber, out _MemoryNumberToImport))
				{
					_SessionService.AnalysisDownloadChemistBySlotId(3, _MemoryNumberToImport);
					// Busy stays on until ImportSingleChemistBySlotDownloaded clears it when the
					// slot reply arrives.
					Busy = true;
				}
			}
			catch (Exception ex)
			{
				PromptDisplayOnMainThread(AlertMessage.ErrorNotice(LanguageManager.Instance[61] + ": " + ex.Message));
			}
		}

		/// <summary>
		/// Shared reply handler for both slot flows. An import adds the downloaded record to the
		/// base list and rebuilds. An upload uses the download result to decide whether the target
		/// slot can be written.
		/// </summary>
		private async void ImportSingleChemistBySlotDownloaded(MessageDownloadedChemistBySlot m)
		{
			try
			{
				Busy = false;
				ARCH_I($"Downloaded memory:{m.MemoryDownloaded}. Success={m.Success}");
				if(_MemoryNumberToImport > 0)
				{
					if (m.Success && m.MemoryDownloaded != null)
					{
						_AnalysesBase.Add(m.MemoryDownloaded);
						await UpdateItemsOrder();

						PromptToast(LanguageManager.Instance[242]);
						ARCH_I("Stored new mem " + m.MemoryDownloaded?.ToString());
						AppCenterUtils.TrackEvent("AnalysesImportCommand", new Dictionary<string, string>() { { "Count", "Mobile" } });
					}
					else
					{
						await PromptDisplayOnMainThread(AlertMessage.ErrorNotice(LanguageManager.Instance[3313]));
					}
				}
				else if (_MemoryNumberToUpload > 0)
				{
					// A failed download counts as a free slot. A successful one means the slot is
					// occupied, so the user is asked to delete it first, and the upload runs only
					// after that delete succeeds.
					bool uploadable = !m.Success;
					if(!uploadable)
					{
						var okDel = await _Dialog.PromptDisplayOnMainThread(new AlertMessage(LanguageManager.Instance[2900], string.Format(LanguageManager.Instance[3510], _MemoryNumberToUpload), LanguageManager.Instance[3226], LanguageManager.Instance[LangID.CANCEL]));
						if (okDel)
						{
							var deleted = await _SessionService.DeleteChemistRecordAsync("ArchiveUpload", _MemoryNumberToUpload);
							if (deleted)
							{
								uploadable = true;
							}
							else
							{
								await PromptDisplayOnMainThread(AlertMessage.WarningNotice(LanguageManager.Instance[3145]));
							}
						}
					}
					if(uploadable)
					{
						await Upload(_MemoryNumberToUpload);
					}
				}
			}
			catch (Exception ex)
			{
				ARCH_E("Generic", ex);
				await PromptDisplayOnMainThread(new AlertMessage(LanguageManager.Instance[702], LanguageManager.Instance[61], LanguageManager.Instance[LangID.OK]));
			}
			finally
			{
				Progress = 0;
			}
		}

		/// <summary>
		/// Does not upload directly. It parses the slot as in ImportSelectedRecord, zeroing both
		/// fields first and requesting nothing for a blank or out-of-range value, then asks for
		/// that slot's contents; the reply handler decides whether to upload.
		/// </summary>
		private void UploadToPosition()
		{
			string memorySlotNumber = MemorySlotNumber;
			try
			{
				_MemoryNumberToImport = 0;
				_MemoryNumberToUpload = 0;
				if (!String.IsNullOrWhiteSpace(memorySlotNumber) && UInt16.TryParse(memorySlotNumber, out _MemoryNumberToUpload))
				{
					_SessionService.AnalysisDownloadChemistBySlotId(3, _MemoryNumberToUpload);
						
					Busy = true;
				}
			}
			catch (Exception ex)
			{
				ARCH_E("error uploading to " + memorySlotNumber, ex);
			}
		}

		/// <summary>
		/// Reloads every selected record with its samples, skips records that have a QR sample, and
		/// reconciles the rest with the analyzer's J1 data before uploading them. A null position
		/// uploads only if the session service allows it; otherwise the method returns and leaves
		/// _Selection for RecordsDownloaded.
		/// </summary>
		private async Task Upload(uint? position = null)
		{
			try
			{
				Busy = true;
				if (MemoriesSelected?.Count > 0)
				{
					if (_SessionService.AnaSrv != null)
					{
						// The registry-only rule comes from preferences; for AskToUser, the answer
						// to the dialog decides it instead.
						bool registryOnly = PrefProvider.Instance.ArchiveUploadRule == e_ArchiveUploadRule.RegistryOnly;
						if (PrefProvider.Instance.ArchiveUploadRule == e_ArchiveUploadRule.AskToUser)
						{
							var okReg = await PromptDisplayOnMainThread(new AlertMessage(LanguageManager.Instance[120], LanguageManager.Instance[3866], LanguageManager.Instance[3863], LanguageManager.Instance[2841]));
							registryOnly = okReg;
						}
						ARCH_I($"Upload request for {MemoriesSelected.Count} memories, registryOnly={registryOnly}");
						// Reload complete records
						_Selection = new();
						// One answer covers every record and every level: the first existing
						// customer, site or intervento prompts, and later ones reuse that answer.
						// For example, answering no clears StillExists on all later matches
						// without asking again.
						bool? update = null;
						foreach (var mem in MemoriesSelected)
						{
							uint? memSlotId = mem?.Id;
							if (memSlotId != null)
							{
								uint memId = memSlotId.Value;
								var m = await _MemoriesService.GetMemoryAndSamples(memId);
								if (!m.HasQrSample)
								{
									await _SessionService.MemoriesExistsJ1(m);
									if (m.StillExists != null)
									{
										if (update == null)
											update = await PromptDisplayOnMainThread(new AlertMessage(LanguageManager.Instance[2900], LanguageManager.Instance[3503], LanguageManager.Instance[957], LanguageManager.Instance[660]));
										if (update == false)
											m.StillExists = null;
										ARCH_I($"Reconciliation of customer {m.Id} of J1 client {m.J1IdCliente}: '{update}'");
										// Sites are checked only when the customer itself still
										// exists, and interventi only under sites that still exist
										// and only when the upload is not registry-only.
										foreach (var sito in m.Sites)
										{
											if (sito.StillExists != null)
											{
												if (update == null)
													update = await PromptDisplayOnMainThread(new AlertMessage(LanguageManager.Instance[2900], LanguageManager.Instance[3503], LanguageManager.Instance[957], LanguageManager.Instance[660]));
												if (update == false)
													sito.StillExists = null;
												ARCH_I($"Reconciliation of site {sito.Id} of J1 client {m.J1IdCliente}: '{update}'");

												if (!registryOnly)
												{
													foreach (var inter in sito.Interventi)
													{
														if (inter.StillExists != null)
														{
															if (update == null)
																update = await PromptDisplayOnMainThread(new AlertMessage(LanguageManager.Instance[2900], LanguageManager.Instance[3503], LanguageManager.Instance[957], LanguageManager.Instance[660]));
															if (update == false)
																inter.StillExists = null;
															ARCH_I($"Reconciliation of inter {inter.Id} of J1 client {m.J1IdCliente}: '{update}'");
														}
													}
												}
											}
										}
									}
									_Selection.Add(m);
								}
							}
						}

						if (_Selection.Count <= 0)
						{
							await PromptDisplayOnMainThread(AlertMessage.WarningNotice(LanguageManager.Instance[3509]));
							return;
						}
						// A null position with no upload allowed ends here, leaving the reloaded
						// records in _Selection.
						if (position == null && !_SessionService.MemoriesUploadAllowed(registryOnly))
						{
							ARCH_I($"Can't find first free slot; downloading entire analyzer memory to determine the position to upload");
							return;
						}
						else
						{
							AppCenterUtils.TrackEvent("AnalysesUploadCommand", new Dictionary<string, string>() { { "Count", $"{_Selection.Count}" } });
							var response = await _SessionService.AnaSrv.MemoriesUpload(_Selection,
																   null,
																   position,
																   false,
																   _Prefs.Get<APP_SURNAME_FIRST>(true),
																   null,
																   registryOnly,
																   System.Threading.CancellationToken.None);
							if (!response.Success)
							{
								ARCH_E("Can't upload memories");
								await PromptDisplayOnMainThread(AlertMessage.ErrorNotice(LanguageManager.Instance[2917]));
							}
							else
							{
								ARCH_I($"Upload completed with id={response.ToPrint}");
								PromptToast(LanguageManager.Instance[3312]);
							}

						}
					}
					else
					{
						await PromptDisplayOnMainThread(AlertMessage.WarningNotice(LanguageManager.Instance[3354]));
					}
				}
				else
				{
					await PromptDisplayOnMainThread(AlertMessage.WarningNotice(LanguageManager.Instance[259]));
				}
			}
			catch (Exception ex)
			{
				ARCH_E("Generic", ex);
				await PromptDisplayOnMainThread(AlertMessage.ErrorNotice(LanguageManager.Instance[3508]));
			}
			finally
			{
				Progress = 0;
				Busy = false;
			}
		}

		/// <summary>
		/// Looks only in the displayed, filtered list, so a record hidden by the search gets no row
		/// progress update. Any exception is silently ignored.
		/// </summary>
		private void ProgressUpdater(int progress, uint? memorySlotId)
		{
			try
			{
				if (memorySlotId != null && _Analyses != null)
				{

					foreach (var m in _Analyses)
					{
						if (m.Id == memorySlotId)
						{
							ARCH_I($"Progresss=" + progress);
							m.ProgressUpdate(progress);
							break;
						}
					}
				}
			}
			catch { }
		}
		/// <summary>
		/// Raises change notifications for the properties derived from the selection count and the
		/// connection state.
		/// </summary>
		private void _MemorySlotsSelected_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
		{
			try
			{
				OnPropertyChanged(nameof(SomethingSelected));
				OnPropertyChanged(nameof(AnalysesSelectedCount));
				OnPropertyChanged(nameof(ConnectedAndSomethingSelected));
			}
			catch (Exception ex) { ARCH_E("Generic", ex); }
		}


		/// <summary>
		/// Logging helpers that prefix the calling member's name through CallerMemberName. ARCH_E
		/// joins the caller and message with "." where the other two use ": ".
		/// </summary>
		private void ARCH_I(string message, [CallerMemberName] string caller = "ARCH_I")
		{
			MITEVEX.Utility.Core.Logger.I(caller + ": " + message);
		}
		private void ARCH_W(string message, [CallerMemberName] string caller = "ARCH_W")
		{
			MITEVEX.Utility.Core.Logger.W(caller + ": " + message);
		}
		private void ARCH_E(string message, Exception ex = null, [CallerMemberName] string caller = "ARCH_E")
		{
			MITEVEX.Utility.Core.Logger.E(caller + "." + message, ex);
		} 
		#endregion
	}
}
