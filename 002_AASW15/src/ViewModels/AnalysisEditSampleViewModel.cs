/*
 * Shows one stored sample for editing its notes, next to read-only header data and measures.
 * Prepare stores the navigation parameter and works out the navigation labels, Initialize copies
 * the sample's notes into the view, and edits through Notes raise the shared IsChanged flag.
 * Leaving by the back command or on disappearing goes through CheckIsChangedOnClosing, which
 * offers to save while IsChanged is set. Save writes the notes into the sample, persists it and
 * clears IsChanged before any navigation.
 */
using EllaLio.Core.Report;
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using EllaLio.Core.Data.Analyzer;
using EllaLio.Core.Data.Models;
using AASW15.Extensions;
using AASW15.Functions;
using AASW15.Interfaces;
using AASW15.Models;
using AASW15.Services;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Extensions.Logging;
using Microsoft.Maui.Storage;
using Newtonsoft.Json;
using MITEVEX.Lang.Core;
using MITEVEX.Utility.Core;
using Command = Microsoft.Maui.Controls.Command;
using Exception = System.Exception;
using AASW15.Localization;
using EllaLio.Resources;

namespace AASW15.ViewModels
{
    /// <summary>
    /// Opt-in serialization writes only members marked JsonProperty; ShowNext has no mark, so it is
    /// left out of the JSON.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class AnalysisEditSampleViewModelParameter
    {
        public AnalysisEditSampleViewModelParameter(TabCustomer customer,
            TabSample sample, bool showNext)
        {
            Customer = customer;
            Sample = sample;
            ShowNext = showNext;
        }

        [Newtonsoft.Json.JsonConstructor]
        public AnalysisEditSampleViewModelParameter(TabCustomer customer,
            TabSito sito, TabIntervento intervento,
            TabSample sample, bool showNext)
        {
            Customer = customer;
            Sito = sito;
            Intervento = intervento;
            Sample = sample;
            ShowNext = showNext;
        }

        [JsonProperty]
        public TabCustomer Customer { get; private set; }
        [JsonProperty]
        public TabSito Sito { get; private set; }
        [JsonProperty]
        public TabIntervento Intervento { get; private set; }

        [JsonProperty]
        public TabSample Sample { get; private set; }

        public bool ShowNext { get; private set; }
    }

    public partial class AnalysisEditSampleViewModel
        : BaseContentViewModel<AnalysisEditSampleViewModelParameter>
    {
        #region Fields
        #endregion

        #region Private Properties

        private IMemoriesService _MemoriesService;
        private AnalysisEditSampleViewModelParameter _Parameter;
        #endregion

        public AnalysisEditSampleViewModel(
            ILoggerFactory logP,
            IUtilInfo util,
            IShellNavigationService navigation,
            IMessenger messenger,
            IPrefService prefs,
            IUIService uiService,
            IUIDialog dialog,
            IVComService vcomService,
            IMemoriesService memoriesService
        )
            : base(logP, navigation, util, messenger, prefs,
                uiService, dialog, vcomService, true)
        {
            _MemoriesService = memoriesService;
            HeaderText = LanguageManager.Instance[3127, false];
            FooterVisibled = false;
        }

        #region Private Methods
        /// <summary>
        /// Stores the parameter and caches the values the navigation bar binds to. An exception is
        /// logged, not rethrown, so the fields set before the failure stay as they are.
        /// </summary>
        public override void Prepare(AnalysisEditSampleViewModelParameter parameter)
        {
            try
            {
                SAM_I($"Preparing sample #{parameter?.Sample?.Number} id #{parameter?.Sample?.Id}");
                _Parameter = parameter;
                
                // Written to the backing field rather than through the setter, so preparing never
                // marks the page as changed.
                _Notes = parameter?.Sample?.Notes ?? "";
                _J1Sample = (_Parameter?.Sample?.Family == e_AnalyzerType.J1);
                
                // A blank customer name falls back to a localized text, and either value goes
                // through Logger.Trim with a limit of 15.
                _SlotCustomerNav = Logger.Trim(string.IsNullOrWhiteSpace(_Parameter?.Customer?.Name)
                    ? LanguageManager.Instance[262, false]
                    : _Parameter?.Customer?.Name, 15);
                // Only J1 samples show a site tag; every other family gets the fixed text XXX.
                _SiteTagNav = _J1Sample ? Logger.Trim(_Parameter?.Sito?.TagUI, 15) : "XXX";
            }
            catch (Exception ex)
            {
                SAM_E("Generic", ex);
            }
        }

        /// <summary>
        /// Busy stays true while the notes load and is reset in finally, even when loading throws.
        /// </summary>
        public override async Task Initialize()
        {
            try
            {
                await base.Initialize();
                
                SAM_I($"Initing sample #{_Parameter?.Sample?.Id}");
                Busy = true;
                
                LoadMemorySettingsToView(_Parameter?.Sample);
                
            }
            catch (Exception edex)
            {
                SAM_E("Generic", edex);
            }
            finally
            {
                Busy = false;
            }
        }

        public override void OnAppearing()
        {
            try
            {
                // Prepare runs here only when no parameter has been stored yet.
                if (_Parameter == null && yk != null)
                {
                    Prepare(yk);
                }

                base.OnAppearing();
                // A page opened with ShowNext starts out as changed, so leaving it prompts to save
                // even without edits; with no parameter the flag is false.
                IsChanged = _Parameter?.ShowNext ?? false;
                OnPropertyChanged(nameof(IsChanged));
            }
            catch (Exception ex)
            {
                SAM_E("Generic", ex);
            }
        }

        /// <summary>
        /// Being async void, the caller does not wait for the save prompt, and any failure inside
        /// is only logged.
        /// </summary>
        public override async void OnDisappearing()
        {
            try
            {
                base.OnDisappearing();
                
                SAM_I($"Disappearing sample #{_Parameter?.Sample?.Number} id #{_Parameter?.Sample?.Id}. " +
                      $"IsChanged:{IsChanged}");
                await CheckIsChangedOnClosing();
            }
            catch (System.Exception ex)
            {
                SAM_E("Generic", ex);
            }
        }
        #endregion

        public bool J1Sample => _J1Sample;
        public string SlotCustomerNav => _SlotCustomerNav;
        public string SiteTagNav => _SiteTagNav;

        public string DateOnlyFormattedNav  => _Parameter?.Sample?.DateOnlyFormatted ?? "";
        public string NumberForUINav => _Parameter?.Sample?.NumberForUI ?? "";
        public string DateFormatted => _Parameter?.Sample?.DateFormatted ?? "";
        /// <summary>
        /// VolatilePrintMeasures is called on every read; with no sample an empty list is returned.
        /// </summary>
        public IEnumerable<PrintMeasure> Measures => _Parameter?.Sample?.VolatilePrintMeasures() ??
                                                     new List<PrintMeasure>();
        
        /// <summary>
        /// A number equal to ushort.MaxValue is replaced by a localized text; a number of 12 gives
        /// the label, a colon and 12.
        /// </summary>
        public string Number => LanguageManager.Instance[3127, false] + ": " +
                                (_Parameter?.Sample?.Number == ushort.MaxValue
                                   ? LanguageManager.Instance[ID.STAMPA_AVGDAMEMORIA, false]
                                   : _Parameter?.Sample?.Number.ToString());
        
        private string _Notes;
        private bool _J1Sample;
        private string _SlotCustomerNav;
        private string _SiteTagNav;

        public string Notes
        {
            get => _Notes;
            set
            {
                // A null value skips the change check but is still stored. Only a value differing
                // from the sample's stored notes raises IsChanged, and this setter never lowers
                // it.
                if (value != null)
                {
                    if (_Parameter?.Sample != null)
                    {
                        if (_Parameter?.Sample.Notes != value)
                        {
                            IsChanged = true;
                            OnPropertyChanged(nameof(IsChanged));
                        }
                    }
                }
                
                SetProperty(ref _Notes, value);
            }
        }
        public int MaxLengthNotes => 128;

        public string ArchiveToString => CustomizationUtility.GetArchiveTranslation(Nortadex);

        /// <summary>
        /// Runs the SaveCommand generated from Save with true, so the page saves and stays open.
        /// </summary>
        public ICommand SaveWpfCommand => new Command(async () => await SaveCommand.ExecuteAsync(true));

        /// <summary>
        /// onlySave true keeps the page open; false goes back, but only after the save succeeded.
        /// </summary>
        [RelayCommand]
        public async Task Save( bool onlySave )
        {
            try
            {
                Busy = true;
                
                //Fully update the model data before saving
                _Parameter?.Sample?.UpdateFields( _Notes );

                // An exception from the update or the save skips the rest of the try, so IsChanged
                // stays set and an error toast is shown.
                await _MemoriesService.SaveSample( _Parameter?.Sample );
                
                SAM_I($"Saved sample #{_Parameter?.Sample?.Id}");
                // Cleared before navigating back, so the back command's own
                // CheckIsChangedOnClosing finds nothing to prompt for.
                IsChanged = false;

                PromptToast(String.Format(LanguageManager.Instance[3717, false],
                    LanguageManager.Instance[30, false]));
                
                if (onlySave)
                {
                    SAM_I($"Saving sample #{_Parameter?.Sample?.Id} OK. No further navigation required");
                }
                else
                {
                    GoBackContentPageCommand.Execute(null);
                }
            }
            catch (Exception x)
            {
                SAM_E("Save error", x);
                PromptToast( LanguageManager.Instance[3359, false] );
            }
            finally
            {
                Busy = false;
            }

        } 
        
        /// <summary>
        /// A new command is built on each read. It awaits the save prompt first and only then runs
        /// the base back navigation with the given depth; an exception from the prompt is logged
        /// and stops the navigation.
        /// </summary>
        public override ICommand GoBackContentPageCommand
        {
            get
            {
                return new Microsoft.Maui.Controls.Command<int?>(async (depth) =>
                {
                    try
                    {
                        SAM_I($"Sample back editing #{_Parameter?.Sample?.Id}, depth:{depth}");
                        await CheckIsChangedOnClosing();
                        base.GoBackContentPageCommand.Execute(depth);
                    }
                    catch (Exception ex)
                    {
                        SAM_E("Back error", ex);
                    }

                });
            }
        }

        /// <summary>
        /// Goes through the Notes setter, but the value equals the sample's own notes, so IsChanged
        /// is not raised. A null sample leaves the view untouched.
        /// </summary>
        private void LoadMemorySettingsToView(TabSample sample)
        {
            if (sample == null)
            {
                return;
            }

            Notes = sample.Notes;
            // An empty property name tells bindings that every property changed, refreshing all
            // the computed header values at once.
            OnPropertyChanged(string.Empty);
        }

        /// <summary>
        /// Does nothing while IsChanged is false. Confirming saves with onlySave true, so Save does
        /// not navigate itself and the caller decides where to go.
        /// </summary>
        private async Task CheckIsChangedOnClosing()
        {
            // Alert the user that there are changed and last chance to Save
            if (IsChanged)
            {
                SAM_I($"Prompting sample #{_Parameter?.Sample?.Number} id #{_Parameter?.Sample?.Id}");
                if (await PromptDisplayOnMainThread(new AlertMessage(LanguageManager.Instance[2900, false], String.Format(LanguageManager.Instance[3716, false], LanguageManager.Instance[30, false]),
                        LanguageManager.Instance[47, false], LanguageManager.Instance[LangID.CANCEL, false])))
                {
                    SAM_I($"Saving sample");
                    await SaveCommand.ExecuteAsync(true);
                    SAM_I($"Saved sample");
                }
                else
                {
                    // Discarding clears IsChanged; the sample keeps its old notes because
                    // UpdateFields was never called.
                    SAM_W("User discaring changed to sample");
                    IsChanged = false;
                }
            }
        }
        
        /// <summary>
        /// CallerMemberName fills caller with the calling method's name, so each log line starts
        /// with where it was written; info joins with a colon, warnings and errors with a dot.
        /// </summary>
        private void SAM_I(string message, [CallerMemberName] string caller="SAM_I") 
            =>  Logger.I(caller + ": " + message);
        
        private void SAM_W(string message, [CallerMemberName] string caller="SAM_W") 
            =>  Logger.W(caller + "." + message);

        private void SAM_E(string message, Exception? ex = null, [CallerMemberName] string caller="SAM_E")
            => Logger.E(caller + "." + message, ex);

    }
}
