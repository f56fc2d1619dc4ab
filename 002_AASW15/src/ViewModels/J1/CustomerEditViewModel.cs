using System.Linq;
using System.Threading.Tasks;
using System;
using EllaLio.Core.Data.Analyzer;
using EllaLio.Core.Utils;
using AASW15.Extensions;
using AASW15.Functions;
using AASW15.Interfaces;
using AASW15.Models;
using AASW15.Models.J1;
using AASW15.Services;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Google.Protobuf;
using Microsoft.Extensions.Logging;
using sw.j1grpc;
using MITEVEX.Lang.Core;
using MITEVEX.Utility.Core;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows.Input;
using Command = Microsoft.Maui.Controls.Command;
using IMessenger = CommunityToolkit.Mvvm.Messaging.IMessenger;

namespace AASW15.ViewModels.J1
{
    /// <summary>
    /// Customer editing shell.
    /// </summary>
	public partial class CustomerEditViewModel : BaseContentViewModel<CustomerEditInfo>
    {
        /// <summary>Cached parameter from Prepare for use in Initialize (Initialize has no parameter in interface).</summary>
        private CustomerEditInfo? _Parameter;

        #region Internal data
        /// <summary>The memory interface.</summary>
        private readonly IMemoriesService _MemoriesService;
        /// <summary>The current interface.</summary>
        private TabCustomer? _CustomerTab;
        /// <summary>The current interface old, for changing existing customer.</summary>
        private TabCustomer? _CustomerTabToDelete;
        /// <summary>If is waiting selected customer, to avoid requests when navigating wait.</summary>
        private bool _WaitingCustomerSelected;
        /// <summary>The customer was given from archive</summary>
        private bool _SelectedCustomerExternal;
        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="util">The utility.</param>
        /// <param name="dialog">The dialog.</param>
        public CustomerEditViewModel(ILoggerFactory logP, IShellNavigationService navigation, IUtilInfo util, IMessenger messenger, IPrefService prefs, IUIService uiService, IUIDialog dialog, IVComService vcomService, IMemoriesService memoriesService) : base(logP, navigation, util, messenger, prefs, uiService, dialog, vcomService, true)
        {
            _MemoriesService = memoriesService;
            this.FooterVisibled = false;
        }

        /// <inheritdoc />
        public override void Prepare(CustomerEditInfo parameter)
        {
            CST_I($"Preparing customer #{parameter?.MemoryId}");
            _Parameter = parameter;
            if (_Parameter?.CreatingNewEmptyCustomer is true)
            {
                this.HeaderText = parameter?.PageHeaderText;
            }
            else
            {
                this.HeaderText = LanguageManager.Instance[Localization.Memory.I044_CUSTOMER];
                // We cant call Initialize from here
                // since there is no await and we are depending on async for loading customer from DB.
            }
            OnPropertyChanged(nameof(CustomerListButtonVisible));
        }

        /// <inheritdoc />
        public override async Task Initialize()
        {
            try
            {
                await base.Initialize();
                CST_I($"Initing customer #{_Parameter?.MemoryId}");
                this.Busy = true;

                // ATM we have two entry points: list selection (_WaitingCustomerSelected) and external (_SelectedCustomerExternal)
                // thats why this is needed, also for created from the scratch
                // Only first navigation to this page should do this.
                if (_WaitingCustomerSelected is false && _SelectedCustomerExternal is false)
                {
                    if (_Parameter?.MemoryId is uint id)
                    {
                        // the rest of date is being setted in Save and Sites handling.
                        this._CustomerTab = await _MemoriesService.GetMemoryAndSamples(id);
                        CST_I($"Loaded customer #{_CustomerTab?.Id}, {_CustomerTab?.Sites?.Count} sites");
                        LoadMemorySettingsToView(_CustomerTab, true);
                        // The loaded customer is remembered only when the list button is shown,
                        // since only then can it be swapped out and deleted in Save.
                        if (this.CustomerListButtonVisible)
                        {
                            _CustomerTabToDelete = this._CustomerTab;
                        }
                    }
                    else
                    {
                        CST_I($"Created new customer");
                        var newCustomer = new Cliente();

                        // A new customer built here has no id assigned in this code, and AddSite
                        // dereferences that id, so adding a site needs the id to be set first.
                        this._CustomerTab = newCustomer.ToTabCustomerFromEmtpy(DateTime.Now);
                    }

                }
                else
                {
                    CST_I($"Skipped initialization: back from existing customer selection");
                }

            }
            catch (Exception e)
            {
                CST_E($"Generic", e);
            }
            finally
            {
                this.Busy = false;
                this.OnPropertyChanged(nameof(Busy));
            }
        }

        /// <inheritdoc />
        public override void OnAppearing()
        {
            try
            {
                base.OnAppearing();
                // If we are waiting for Initialize, it cant be meanwhile being viewed
                if (this._Parameter is null && yk is not null)
                    Prepare(this.yk);

                CST_I($"Appearing customer #{_CustomerTab?.Id}");
                // Don't do this if we navigating to customer selection: avoids recentering and screen jumps
                // also returning from SiteEdit if modified would reload everything and cause jumps.
                if (_WaitingCustomerSelected is false && _SelectedCustomerExternal is false)
                {
                    // This is done every time to show changes of previous screens: site edit.
                    LoadMemorySettingsToView(this._CustomerTab);
                }

                // This is done waiting for potential detection of local file selection by the user from "customer list".
                // IMPORTANT: view is updated during saving if required
                // This is not done via SlotFingerprintResult.PropertyChanged because it will need async void
                if (_Parameter?.MemoryId is not null)
                {
                    IsChanged = _Parameter?.ShowNext ?? false;
                }
                else
                {
                    IsChanged = true;
                }

                this.OnPropertyChanged(nameof(IsChanged));
                SubscribeOnMainThread<MessageTranslation>((msg) =>
                {
                    PromptToast(msg.MessageStr);
                }, nameof(CustomerEditViewModel));
                SubscribeOnMainThread<MessageProgressMemory>(ProgressMemoryChanged, nameof(CustomerEditViewModel));

                // Registers on a channel named after this type, so only replies addressed to this
                // view model are received. It is not unregistered in OnDisappearing, which lets
                // the reply arrive while the list page is showing.
                _messenger.Register<CustomerEditViewModel, CustomerListViewModelParameterOut, int>
                (this, Constants.MessengerChannel(GetType().Name), (r, m) => ReceiveExistingCustomer(m));
            }
            catch (Exception e)
            {
                CST_E($"Generic", e);
            }
        }

        /// <inheritdoc />
        public override async void OnDisappearing()
        {
            try
            {
                // The hot observable will stay alive unless we unsubscribe from it.
                _messenger.Unregister<MessageTranslation>(this);
                _messenger.Unregister<MessageProgressMemory>(this);
                // Don't do this if we navigating to customer selection: avoids recentering and screen jumps
                // also returning from SiteEdit if modified would reload everything and cause jumps.
                if (_WaitingCustomerSelected is false)
                {
                    CST_I($"Disappearing customer #{_CustomerTab?.Id}. IsChanged:{IsChanged}");
                    await CheckIsChangedOnClosing();
                }
                else
                {
                    CST_I($"Waiting customer selection");
                }

            }
            catch (Exception e)
            {
                CST_E($"Generic", e);
            }

        }

        #region Properties


        // This is to limit size of text shown in custoner
        public string SlotCustomerNav => Logger.Trim(string.IsNullOrWhiteSpace(SlotCustomer) ? LanguageManager.Instance[Localization.Memory.I044_CUSTOMER] : SlotCustomer, 15);

        public bool CustomerListButtonVisible => _Parameter?.ShowCustomerListbutton is true;

        public string SelectCustomerTitle => string.Format(LanguageManager.Instance[Localization.Memory.T102_ENTER_THE_ANALYSIS_DETAILS], LanguageManager.Instance[Localization.Memory.I044_CUSTOMER]);

        public string SaveCommandText => _Parameter?.ShowNext is true ? LanguageManager.Instance[Localization.Memory.I143_NEXT_SITE] : LanguageManager.Instance[Localization.Memory.I030_SAVE];
        #region Slots
        /// <summary>The date.</summary>
        private string? _SlotDate;
        /// <summary>Gets or sets the Date</summary>
        public string? SlotDate
        {
            get => _SlotDate;
            set => SetProperty(ref _SlotDate, value);
        }

        /// <summary>The analyser serial number.</summary>
        private string? _SlotAnalyserSN;
        /// <summary>Gets or sets the analyser serial number</summary>
        public string? SlotAnalyserSN
        {
            get => _SlotAnalyserSN;
            set => SetProperty(ref _SlotAnalyserSN, value);
        }

        public string SlotCustomerTitle => $"{LanguageManager.Instance[Localization.Memory.I827_COMPANY_NAME]} / {LanguageManager.Instance[Localization.Memory.I045_CUSTOMER_INFO_CUSTOMER]}";

        /// <summary>The customer.</summary>
        private string? _SlotCustomer;
        /// <summary>Gets or sets the Customer</summary>
        public string? SlotCustomer
        {
            get => _SlotCustomer;
            set
            {
                // value is null: View not ready
                if (value is not null && _CustomerTab is not null)
                {
                    if (_CustomerTab?.Name != value) IsChanged = true;

                }
                OnPropertyChanged(nameof(IsChanged));
                SetProperty(ref _SlotCustomer, value);
            }
        }

        /// <summary>The contact.</summary>
        private string? _SlotContact;
        /// <summary>Gets or sets the Contact</summary>
        public string? SlotContact
        {
            get => _SlotContact;
            set
            {
                // value is null: View not ready
                if (value is not null && _CustomerTab is not null)
                {
                    if (_CustomerTab?.Contact != value) IsChanged = true;
                }
                OnPropertyChanged(nameof(IsChanged));
                SetProperty(ref _SlotContact, value);
            }
        }

        /// <summary>The zip.</summary>
        private string? _SlotZip;
        /// <summary>Gets or sets the Zip</summary>
        public string? SlotZip
        {
            get => _SlotZip;
            set
            {
                // value is null: View not ready
                if (value is not null && _CustomerTab is not null)
                {
                    if (_CustomerTab?.Zip != value) IsChanged = true;
                }
                OnPropertyChanged(nameof(IsChanged));
                SetProperty(ref _SlotZip, value);
            }
        }


        /// <summary>The City.</summary>
        private string? _SlotCity;
        /// <summary>Gets or sets the City</summary>
        public string? SlotCity
        {
            get => _SlotCity;
            set
            {
                // value is null: View not ready
                if (value is not null && _CustomerTab is not null)
                {
                    if (_CustomerTab?.City != value) IsChanged = true;
                }
                OnPropertyChanged(nameof(IsChanged));
                SetProperty(ref _SlotCity, value);
            }
        }

        /// <summary>The state or province.</summary>
        private string? _SlotStateProvince;
        /// <summary>Gets or sets the SlotStateProvince</summary>
        public string? SlotStateProvince
        {
            get => _SlotStateProvince;
            set
            {
                // value is null: View not ready
                if (value is not null && _CustomerTab is not null)
                {
                    if (_CustomerTab?.StateProvince != value) IsChanged = true;
                }
                OnPropertyChanged(nameof(IsChanged));
                SetProperty(ref _SlotStateProvince, value);
            }
        }

        /// <summary>The country.</summary>
        private string? _SlotCountry;
        /// <summary>Gets or sets the SlotCountry</summary>
        public string? SlotCountry
        {
            get => _SlotCountry;
            set
            {
                // value is null: View not ready
                if (value is not null && _CustomerTab is not null)
                {
                    if (_CustomerTab?.Country != value) IsChanged = true;
                }
                OnPropertyChanged(nameof(IsChanged));
                SetProperty(ref _SlotCountry, value);
            }
        }

        /// <summary>The address.</summary>
        private string? _SlotAddress;
        /// <summary>Gets or sets the Address</summary>
        public string? SlotAddress
        {
            get => _SlotAddress;
            set
            {
                // value is null: View not ready
                if (value is not null && _CustomerTab is not null)
                {
                    if (_CustomerTab?.Address != value) IsChanged = true;
                }
                OnPropertyChanged(nameof(IsChanged));
                SetProperty(ref _SlotAddress, value);
            }

        }

        /// <summary>The phone.</summary>
        private string? _SlotPhone;
        /// <summary>Gets or sets the Phone</summary>
        public string? SlotPhone
        {
            get => _SlotPhone;
            set
            {
                // value is null: View not ready
                if (value is not null && _CustomerTab is not null)
                {
                    if (_CustomerTab?.Phone != value) IsChanged = true;
                }
                OnPropertyChanged(nameof(IsChanged));
                SetProperty(ref _SlotPhone, value);
            }
        }

        /// <summary>The email.</summary>
        private string? _SlotEmail;
        /// <summary>Gets or sets the Email</summary>
        public string? SlotEmail
        {
            get => _SlotEmail;
            set
            {
                // value is null: View not ready
                if (value is not null && _CustomerTab is not null)
                {
                    if (_CustomerTab?.Email != value) IsChanged = true;
                }
                OnPropertyChanged(nameof(IsChanged));
                SetProperty(ref _SlotEmail, value);
            }
        }

        /// <summary>The notes.</summary>
        private string? _SlotNotes;
        /// <summary>Gets or sets the Notes</summary>
        public string? SlotNotes
        {
            get => _SlotNotes;
            set
            {
                // value is null: View not ready
                if (value is not null && _CustomerTab is not null)
                {
                    if (_CustomerTab?.Notes != value) IsChanged = true;
                }
                OnPropertyChanged(nameof(IsChanged));
                SetProperty(ref _SlotNotes, value);
            }
        }

        /// <summary>The import.</summary>
        private string? _SlotImport;
        /// <summary>Gets or sets the Import</summary>
        public string? SlotImport
        {
            get => _SlotImport;
            set
            {
                // value is null: View not ready
                if (value is not null && _CustomerTab is not null)
                {
                    if (_CustomerTab?.ImportBatch != value) IsChanged = true;
                }
                // Unlike the other slots, no change notification for IsChanged is raised here.
                SetProperty(ref _SlotImport, value);
            }
        }

        public bool IsImported => !string.IsNullOrEmpty(SlotImport);
        #endregion

        /// <summary>
        /// Gets or sets the number of maximum length for customer name
        /// </summary>
        /// <value>Customer name maximum length</value>
        public int MaxLengthCustomer => 40;

        /// <summary>
        /// Gets or sets the number of maximum length for customer contact
        /// </summary>
        /// <value>Customer contact maximum length</value>
        public int MaxLengthContact => 40;

        /// <summary>
        /// Gets or sets the number of maximum length for customer Address
        /// </summary>
        /// <value>Customer Address maximum length</value>
        public int MaxLengthAddress => 40;

        /// <summary>
        /// Gets or sets the number of maximum length for customer zip
        /// </summary>
        /// <value>Customer zip maximum length</value>
        public int MaxLengthZip => 12;

        /// <summary>
        /// Gets or sets the number of maximum length for customer city
        /// </summary>
        /// <value>Customer city maximum length</value>
        public int MaxLengthCity => 40;

        /// <summary>
        /// Gets or sets the number of maximum length for customer SlotCountry
        /// </summary>
        /// <value>Customer SlotCountry maximum length</value>
        public int MaxLengthCountry => 40;

        /// <summary>
        /// Gets or sets the number of maximum length for customer StateProvince
        /// </summary>
        /// <value>Customer StateProvince maximum length</value>
        public int MaxLengthStateProvince => 40;


        /// <summary>
        /// Gets or sets the number of maximum length for customer phone
        /// </summary>
        /// <value>Customer phone maximum length</value>
        public int MaxLengthPhone => 40;


        /// <summary>
        /// Gets or sets the number of maximum length for customer note
        /// </summary>
        /// <value>Customer note maximum length</value>
        public int MaxLengthNotes => 40;

        /// <summary>
        /// Gets or sets the number of maximum length for customer email
        /// </summary>
        /// <value>Customer email maximum length</value>
        public int MaxLengthEmail => 40;

        /// <summary>
        /// Gets or sets a value indicating whether sites list is visible or not.
        /// </summary>
        /// <value>Sites list visible</value>
        public bool SitesAreVisibles => Sites?.Count > 0;

        /// <summary>
        /// Gets or sets the observable collection of Sites
        /// </summary>
        /// <value>Observable collection of sites</value>
        public ObservableCollection<TabSito> Sites { get; } = new ObservableCollection<TabSito>();

        #endregion

        #region Commands

        /// <summary>
        /// Receive fom list clients command.
        /// </summary>
        [RelayCommand]
        public async Task CustomerList()
        {
            try
            {
                // Guards against a second tap while the list page is opening; the flag is cleared
                // when a customer is received or navigation fails.
                if (_WaitingCustomerSelected) return;
                _WaitingCustomerSelected = true;
                _SelectedCustomerExternal = false;
                if (IsChanged)
                {
                    // Keep logic in TabCustomerExtensions (model) for testability.
                    _CustomerTab?.UpdateFields(SlotCustomer, SlotContact, SlotAddress, SlotPhone, SlotEmail, SlotZip, SlotCity, SlotStateProvince, SlotCountry, SlotNotes);
                }
                await NavigateTo<CustomerListViewModel, CustomerListViewModelParameter>(new CustomerListViewModelParameter(_CustomerTab?.Id));
            }
            catch (Exception e)
            {
                CST_E("Customer list error", e);
                // if fails disable waiting
                _WaitingCustomerSelected = false;
            }
        }


        /// <summary>
        /// Set back command (command)
        /// SaveCommand cant be triggered directly from the shell page
        /// </summary>
        public ICommand SaveWpfCommand => new Command(async () => await SaveCommand.ExecuteAsync(false));

        /// <summary>
        /// Saves the command.
        /// </summary>
        [RelayCommand]
        public async Task Save(bool onlySave)
        {
            try
            {
                Busy = true;
                //If we are changing an existing customer, the old -that has been loaded and not modified- must be deleted
                //We create a new memory in this case so that it will be put into the archive, with a new ID.
                if (_CustomerTabToDelete?.Id is uint oldId && _CustomerTab?.Id is uint newId && oldId != newId)
                {
                    // Placeholder "add new" rows are UI-only entries and must not be moved or
                    // saved as real sites.
                    var downloadedSites = this._CustomerTabToDelete?.Sites?.Where(s => !s.FakeForAddNew);
                    CST_I($"Deleting memory {_CustomerTabToDelete?.Id} and saving memory {_CustomerTab?.Id} moving {downloadedSites.Count()} sites");
                    // Go to this customer all the sites that already exists.
                    foreach (var site in downloadedSites)
                    {
                        // Sites the target customer already holds, matched by id, are skipped so
                        // moving them twice cannot add duplicates to its list.
                        if (_CustomerTab?.Sites?.Any(s => s.Id == site.Id) is not true)
                        {
                            CST_I($"Deleting memory {_CustomerTabToDelete?.Id} and saving memory {_CustomerTab?.Id} moving site {site.Id} " +
                                $"from customer {site.Customer} to {this._CustomerTab?.Id}");
                            // Set customer to new customer.
                            site.Customer = _CustomerTab?.Id ?? 0;
                            // Save.
                            await _MemoriesService.SaveSito(site);
                            // Add it to in memory list.
                            _CustomerTab?.Sites?.Add(site);
                        }
                    }
                    // Emulate delete in and out
                    // Copy samples
                    _CustomerTab.ToJ1Populate(
                        _CustomerTabToDelete.AnalyserModel,
                        _CustomerTabToDelete.AnalyserSN,
                        _CustomerTabToDelete.Sensors,
                        _CustomerTabToDelete.Fuels,
                        _CustomerTabToDelete?.AltitudeUnit ?? 0,
                        sw.j1grpc.AnalysisDataElements.Parser.ParseFrom(_CustomerTabToDelete.J1AnalysisElementListRaw)?.List);
                    // Delete existing sites
                    _CustomerTabToDelete.Sites.Clear();
                    // The old customer is saved with an empty site list first, so the moved sites
                    // are no longer attached to it when it is deleted.
                    await _MemoriesService.SaveCustomer(_CustomerTabToDelete);
                    // Delete existing customer.
                    await _MemoriesService.DeleteCustomer(_CustomerTabToDelete);
                    CST_I($"Deleted memory {_CustomerTabToDelete?.Id}");
                }
                else
                {
                    CST_I($"Saving memory {_CustomerTab?.Id}");
                }
                // Keep logic in TabCustomerExtensions (model) for testability.
                _CustomerTab?.UpdateFields(SlotCustomer, SlotContact, SlotAddress, SlotPhone, SlotEmail, SlotZip, SlotCity, SlotStateProvince, SlotCountry, SlotNotes);
                await _MemoriesService.SaveCustomer(_CustomerTab);
                CST_I($"Saved memory {_CustomerTab?.Id}");
                // Cleared only after a successful save; on failure the catch leaves IsChanged set
                // and the user is prompted again.
                this.IsChanged = false;
                PromptToast(string.Format(LanguageManager.Instance[Localization.Memory.I406_SAVED_], LanguageManager.Instance[Localization.Memory.I044_CUSTOMER]));

                // True when called from the unsaved-changes prompt, which goes on to its own
                // navigation; a second navigation here would conflict.
                if (onlySave)
                {
                    CST_I($"Saving memory {_CustomerTab?.Id} OK. No further navigation required.");
                }
                else if (_Parameter!.ShowNext)
                {
                    // Edit site is triggered because other commands are not available: only editing.
                    var site = _CustomerTab?.Sites?.FirstOrDefault(s => s.Id == _Parameter?.SitoId);
                    EditSiteCommand.Execute(site);
                }
                else if (_Parameter?.GotoArchive is true)
                {
                    await _Dialog.Main(_shellNavigationService, BaseContentViewModel._SessionService.PairedDevice);
                    await NavigateTo<AnalysisArchiveViewModel>();
                }
                else
                {
                    await GoBackContentPage(null);
                }
            }
            catch (Exception e)
            {
                CST_E("Save error", e);
                PromptToast(LanguageManager.Instance[3359]);
            }
            finally
            {
                Busy = false;
            }
        }

        /// <summary>
        /// Edits the site.
        /// </summary>
        [RelayCommand]
        public async Task EditSite(TabSito site)
        {
            try
            {
                CST_I($"Editing site #{site?.Id}. AddNew={site?.FakeForAddNew}");
                // Add new intervention: go there
                if (site?.FakeForAddNew is true)
                {
                    await this.AddSiteCommand.ExecuteAsync(site);
                }
                // If modified: save:
                else
                {
                    // Offers to save first, because the site editor receives the same customer
                    // object and returning reloads the slots from it.
                    await CheckIsChangedOnClosing();

                    await NavigateTo<SiteEditViewModel, SiteEditInfo>(new SiteEditInfo(_CustomerTab, site, site?.Interventi?.FirstOrDefault(i => i.Id == _Parameter?.InterventoId), true, _Parameter?.GotoArchive ?? false, _Parameter?.ShowNext ?? false, _Parameter?.ShowCustomerListbutton ?? false));
                }
            }
            catch (Exception e)
            {
                CST_E($"Failed opening site #{site?.Id}", e);
                PromptToast(LanguageManager.Instance[Localization.Archive.E053_CANT_SAVE]);
            }
        }

        /// <summary>
        /// Set back as command (command)
        /// </summary>
        [RelayCommand]
        public new async Task GoBackContentPage(int? depth)
        {
            try
            {
                CST_I($"Go back editing customer #{_CustomerTab?.Id}, depth:{depth}");
                // Come from analyses archive: go to it.
                if (_Parameter?.GotoArchive is true)
                {
                    await _Dialog.Main(_shellNavigationService, BaseContentViewModel._SessionService.PairedDevice);
                    await NavigateTo<AnalysisArchiveViewModel>();
                }
                else
                {
                    base.GoBackContentPageCommand.Execute(depth);
                }
            }
            catch (Exception e)
            {
                CST_E($"Back error", e);
            }

        }
        /// <summary>
        /// Deletes the site.
        /// </summary>
        [RelayCommand]
        public async Task DeleteSite(TabSito site)
        {
            try
            {
                CST_I($"Delete site #{site?.Id}");
                Busy = true;
                // Pending customer edits are offered for saving before the site list is rebuilt
                // from the model, which would otherwise show stale values.
                await CheckIsChangedOnClosing();
                var resultAllDb = await _Dialog.PromptDisplayOnMainThread(AlertMessage.YesCancelQuestion(LanguageManager.Instance[Localization.Memory.T104_ARE_YOU_SURE_YOU_WANT_TO_DELETE]));
                if (!resultAllDb)
                {
                    CST_W($"User canceled deletion of {site?.Id}");
                    return;
                }

                // The site is removed through the service, and the list is redrawn from the
                // customer's own site collection afterwards.
                await _MemoriesService.DeleteSito(_CustomerTab, site);
                LoadMemorySettingsToViewExternal(_CustomerTab);
                CST_I($"Deleted site #{site?.Id} from customer #{_CustomerTab!.Id}");
            }
            catch (Exception e)
            {
                CST_E($"Delete site #{site?.Id} failed", e);
                PromptToast(LanguageManager.Instance[Localization.Archive.E053_CANT_SAVE]);
            }
            finally
            {
                Busy = false;
            }
        }

        /// <summary>
        /// Adds the site.
        /// </summary>
        [RelayCommand]
        public async Task AddSite()
        {
            try
            {
                CST_I($"Add new site");
                Busy = true;
                await CheckIsChangedOnClosing();
                var newSite = new Sito()
                {
                    Nomegeneratore = ByteString.CopyFrom(Encoding.UTF8.GetBytes($"{LanguageManager.Instance[Localization.MainScreen.T065_SITE]} #{_CustomerTab!.Sites.Count + 1}")),
                }.ToTabSito();
                // Throws when the customer has no id yet; the catch then shows the cannot-save
                // toast and no site is stored.
                newSite.Customer = this._CustomerTab!.Id!.Value;
                await _MemoriesService.SaveSito(newSite);
                _CustomerTab?.Sites?.Add(newSite);
                LoadMemorySettingsToViewExternal(_CustomerTab);
                CST_I($"Site added:{newSite?.Id} to customer {_CustomerTab?.Id}");

                // Opens the new site straight away; because it is a real site, EditSite navigates
                // instead of looping back here.
                await EditSiteCommand.ExecuteAsync(newSite);
            }
            catch (Exception e)
            {
                CST_E($"Add site failed", e);
                PromptToast(LanguageManager.Instance[Localization.Archive.E053_CANT_SAVE]);
            }
            finally
            {
                Busy = false;
            }
        }

        #endregion
        #region Helpers
        /// <summary>
        /// Receives the customer selected in the customer list.
        /// </summary>
        /// <param name="existingCustomer">The selected customer.</param>
        public async void ReceiveExistingCustomer(CustomerListViewModelParameterOut existingCustomer)
        {
            try
            {
                if (existingCustomer is null)
                {
                    CST_W("No customer selected");
                    return;
                }

                var loadedCustomer = await _MemoriesService.GetMemoryAndSamples(existingCustomer.SelectedCustomerId);
                // Both the current and the loaded customer need an id; otherwise nothing is
                // replaced and only a warning is logged.
                if (_CustomerTab?.Id is uint currentId && loadedCustomer?.Id is uint loadedId)
                {
                    CST_I($"Loaded from archive {loadedId}, replacing {currentId}");
                    if (currentId != loadedId)
                    {
                        // A different customer replaces the model outright. The earlier one stays
                        // in _CustomerTabToDelete when it was loaded with the list button visible,
                        // and Save merges and deletes it.
                        _CustomerTab = loadedCustomer;
                    }
                    else
                    {
                        // Same id: fields are refreshed in place so the existing object and its
                        // sites are kept.
                        _CustomerTab.UpdateFields(loadedCustomer);
                    }
                    LoadMemorySettingsToView(_CustomerTab);
                    return;
                }
                CST_W($"Failed loading existing customer id:{existingCustomer?.SelectedCustomerId} for {_CustomerTab?.Id}");
            }
            catch (Exception e)
            {
                CST_W("Error in receiving customer " + e.Message);
            }
            finally
            {
                // Runs on every path, including errors. _SelectedCustomerExternal then stops
                // Initialize and OnAppearing from reloading over the received customer.
                _WaitingCustomerSelected = false;
                _SelectedCustomerExternal = true;
            }
        }

        /// <summary>
        /// Progress changed on memory progress (import, find fingerprint)
        /// </summary>
        /// <param name="msg"></param>
        private void ProgressMemoryChanged(MessageProgressMemory msg)
        {
            try
            {
                // Only this type of progress is used in MA300.
                if (msg.Type == e_ProgressType.DOWNLOAD)
                    this.Progress = msg.Progress;
            }
            catch (Exception e)
            {
                CST_E($"Generic", e);
            }
        }

        /// <summary>
        /// Reload slot information to view.
        /// </summary>
        /// <remarks>
        /// It is assumed that all other data is stored inside the class itself via event updates.
        /// </remarks>
        private void LoadMemorySettingsToView(TabCustomer? customer, bool initialize = false)
        {
            if (customer is null) return;

            SlotDate = customer.DateFormatted;
            SlotAnalyserSN = customer.AnalyserSN;

            SlotCustomer = customer.Name;
            SlotContact = customer.Contact;
            SlotAddress = customer.Address;
            SlotCity = customer.City;
            SlotZip = customer.Zip;
            SlotStateProvince = customer.StateProvince;
            SlotCountry = customer.Country;

            SlotPhone = customer.Phone;
            SlotEmail = customer.Email;
            SlotNotes = customer.Notes;

            SlotImport = customer.ImportBatch;

            // An empty name refreshes every binding at once, so computed properties such as
            // IsImported and the navigation title update too.
            OnPropertyChanged(string.Empty);

            LoadMemorySettingsToViewExternal(customer);
        }


        /// <summary>
        /// Only sites.
        /// </summary>
        /// <param name="customer"></param>
        private void LoadMemorySettingsToViewExternal(TabCustomer? customer)
        {
            if (customer is null) return;
            // The list is rebuilt from scratch each time, so the placeholder row is never added
            // twice.
            Sites?.Clear();

            // No sites if we come from archive.
            if (_Parameter?.GotoArchive is not true)
            {
                // Save customer to get Id then reload sites.
                // ATM applicable to no customer import and from archive cases: where no Id is setted
                if (_Parameter?.CreatingNewEmptyCustomer is false)
                {
                    if (customer?.Sites?.Count > 0)
                    {
                        foreach (var sample in customer.Sites)
                        {
                            Sites?.Add(sample);
                        }
                    }
                    // Dummy new site: a button to add new elements 
                    Sites?.Add(new TabSito() { FakeForAddNew = true });
                }
            }

            OnPropertyChanged(nameof(Sites));
            OnPropertyChanged(nameof(SitesAreVisibles));

        }

        private async Task CheckIsChangedOnClosing()
        {
            // Prompts only when something changed; answering no leaves IsChanged set, so the next
            // close asks again.
            if (IsChanged)
            {
                CST_I($"Prompting #{_CustomerTab?.Id}, Name:'{_CustomerTab?.Name}'");
                var msg = new AlertMessage(LanguageManager.Instance[Localization.Archive.T037_SAVE_CHANGES_QUESTION], string.Format(LanguageManager.Instance[Localization.Memory.T134_THE_IS_MODIFIED_DO_YOU_WANT_TO_SAVE_THE_CHANGES], LanguageManager.Instance[Localization.Memory.I044_CUSTOMER]), LanguageManager.Instance[Localization.Memory.I030_SAVE], LanguageManager.Instance[Localization.Memory.I119_NO_DONT_SAVE]);
                if (await PromptDisplayOnMainThread(msg))
                {
                    CST_I("Saving memory");
                    // Passes true so the save does not navigate on its own while the caller is
                    // already navigating.
                    await SaveCommand.ExecuteAsync(true);
                    CST_I("Saved memory");
                }
                else
                {
                    CST_W($"User discaring changes to memory");
                }
            }
        }
        #endregion
        #region Log
        /// <summary>
        /// Info lines join caller and message with a colon and space; warning and error lines use a
        /// dot.
        /// </summary>
        private void CST_I(string message, [CallerMemberName] string caller = nameof(CST_I)) => Logger.I($"{caller}: {message}");
        private void CST_W(string message, [CallerMemberName] string caller = nameof(CST_W)) => Logger.W($"{caller}.{message}");
        private void CST_E(string message, Exception? ex = null, [CallerMemberName] string caller = nameof(CST_E)) => Logger.E($"{caller}.{message}", ex);
        #endregion

    }
}
