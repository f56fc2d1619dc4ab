/*
 * Shows a filterable, sorted list of J1 customers loaded from the memories service and hands the
 * picked customer back to the page that opened it. Prepare stores the incoming parameter, whose
 * optional customer id is left out of the list. Initialize loads the customers into a private
 * backing list, then UpdateItemsOrder rebuilds the bound collection from it for the current search
 * term and order. Picking a customer, by command or by setting CustomerSelected, sends its id on a
 * messenger channel named after this type and navigates back one level. OnAppearing clears the
 * selection so the same customer can be picked again.
 */
using System.Linq;
using System.Threading.Tasks;
using System.Collections.Generic;
using System;
using AASW15.Extensions;
using AASW15.Functions;
using AASW15.Interfaces;
using AASW15.Models;
using AASW15.Services;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Extensions.Logging;
using MITEVEX.Lang.Core;
using MITEVEX.Utility.Core;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace AASW15.ViewModels.J1;

public class CustomerListViewModelParameter
{
    public CustomerListViewModelParameter(uint? customerId)
    {
        CustomerId = customerId;
    }

    public uint? CustomerId { get; private set; }
}

public class CustomerListViewModelParameterOut
{
    public CustomerListViewModelParameterOut(uint customerId)
    {
        SelectedCustomerId = customerId;
    }

    public uint SelectedCustomerId { get; private set; }
}

public sealed class CustomerListViewModel : BaseContentViewModel<CustomerListViewModelParameter, CustomerListViewModelParameterOut>
{
    private readonly IMemoriesService _MemoriesService;

    private CustomerListViewModelParameter _Parameter;

    public ObservableCollection<TabCustomer> Customers { get; } = new();

    private e_AnalysisArchiveOrder _ItemsOrder;
    private string _SearchTerm;
    /// <summary>
    /// Unfiltered source list. Customers is rebuilt from it on each search, so narrowing the search
    /// never loses entries.
    /// </summary>
    private List<TabCustomer> _Customers;

    private TabCustomer _CustomerSelected;
    public CustomerListViewModel(ILoggerFactory logP, IShellNavigationService navigation, IUtilInfo util, IMessenger messenger, IPrefService prefs,
                                                IUIService uiService, IUIDialog dialog,
                                                IVComService vcomService,
                                                IMemoriesService memoriesService) : base(logP, navigation, util, messenger, prefs, uiService, dialog, vcomService, true)
    {
        _MemoriesService = memoriesService;
        // Initial sort order used for every rebuild of the displayed list.
        _ItemsOrder = e_AnalysisArchiveOrder.DateDes;
        _SearchTerm = "";
        _Customers = new List<TabCustomer>();
        HeaderText = string.Format(LanguageManager.Instance[3714], LanguageManager.Instance[262]);
        FooterVisibled = false;
    }


    public override void Prepare(CustomerListViewModelParameter parameter)
    {
        _Parameter = parameter;
    }

    public override async Task Initialize()
    {
        try
        {
            await base.Initialize();

            Busy = true;
            var customers = (await _MemoriesService.GetAllMemories()).J1Customers();
            // When the caller passes a customer id, that customer is excluded from the choices.
            // For example, id 7 keeps every customer except the one whose Id is 7.
            if (_Parameter?.CustomerId is { } id)
                customers = customers.Where(c => c.Id.Value != id);
            // Clearing first keeps a repeated Initialize from duplicating entries.
            _Customers.Clear();
            _Customers.AddRange(customers);
            UpdateItemsOrder(SearchTerm, _ItemsOrder);
            CST_LIST_I($"Loaded {_Customers.Count} customers");
        }
        catch (Exception ex)
        {
            CST_LIST_E("Generic", ex);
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
            base.OnAppearing();
            CustomerSelected = null;
        }
        catch (Exception ex)
        {
            CST_LIST_E("Generic", ex);
        }
    }

    public string SearchPlaceholder => string.Format(LanguageManager.Instance[3713], LanguageManager.Instance[262]);

    public string SearchTerm
    {
        get => _SearchTerm;
        set
        {
            SetProperty(ref _SearchTerm, value);
            // A null search term is stored but leaves the displayed list unchanged.
            if (value != null)
                UpdateItemsOrder(value, _ItemsOrder);
        }
    }

    public TabCustomer CustomerSelected 
    { 
        get => _CustomerSelected;
        set
        {
            try
            {
                // The send and navigation happen only when the value actually changes. Setting
                // null from OnAppearing changes the value but has no Id, so nothing is sent.
                if (SetProperty(ref _CustomerSelected, value))
                {
                    if (_CustomerSelected?.Id is { } customerId)
                    {
                        // The channel is derived from the runtime type name, so the receiver must
                        // register on the same name to get the selected id.
                        _Messenger.Send(new CustomerListViewModelParameterOut(customerId), Constants.MessengerChannel(GetType().Name));

                        // The returned task is not awaited, so the setter returns before
                        // navigation completes.
                        _shellNavigationService.NavigateToAsync("..");
                    }
                }
            }
            catch (Exception ex)
            {
                CST_LIST_E("Generic", ex);
            }
        }
    }

    /// <summary>
    /// CustomersIsEmpty is refreshed only because UpdateItemsOrder raises its change notification
    /// after rebuilding Customers.
    /// </summary>
    public bool CustomersIsEmpty => Customers.Count == 0;
    public string CustomersIsEmptyWarning => string.Format(LanguageManager.Instance[3514], LanguageManager.Instance[262]) + "!";

    /// <summary>
    /// A new command is created on every read. It logs the depth and then delegates to the base
    /// class command.
    /// </summary>
    public override ICommand GoBackContentPageCommand => new Microsoft.Maui.Controls.Command<int?>((depth) =>
    {
        try
        {
            CST_LIST_I($"Go back on editing customer, depth={depth}");

            base.GoBackContentPageCommand.Execute(depth);
        }
        catch (Exception ex)
        {
            CST_LIST_E("Back error", ex);
        }
    });


    public ICommand SelectCustomerCommand => new Microsoft.Maui.Controls.Command<TabCustomer>((c) =>
    {
        try
        {
            CustomerSelected = c;
        }
        catch (Exception ex)
        {
            CST_LIST_E("Back error", ex);
        }
    });

    /// <summary>
    /// Filters _Customers by searchTerm and sorts them by order through ToOrderedItems. It then
    /// clears and refills the bound collection and notifies CustomersIsEmpty.
    /// </summary>
    void UpdateItemsOrder(string searchTerm, e_AnalysisArchiveOrder order)
    {
        try
        {
            var items = _Customers.ToOrderedItems(searchTerm, order);
            Customers.Clear();
            foreach (var item in items)
            {
                Customers.Add(item);
            }
            OnPropertyChanged(nameof(CustomersIsEmpty));
        }
        catch (Exception ex)
        {
            CST_LIST_E("Generic", ex);
        }
    }

    /// <summary>
    /// Logging helpers that prefix each message with the calling member's name, which the compiler
    /// fills in through CallerMemberName.
    /// </summary>
    private void CST_LIST_I(string message, [System.Runtime.CompilerServices.CallerMemberName] string caller = "CST_LIST_I") => Logger.I($"{caller}: {message}", nameof(CST_LIST_I));
    private void CST_LIST_W(string message, [System.Runtime.CompilerServices.CallerMemberName] string caller = "CST_LIST_W") => Logger.W($"{caller}.{message}", nameof(CST_LIST_W));
    private void CST_LIST_E(string message, Exception ex = null, [System.Runtime.CompilerServices.CallerMemberName] string caller = "CST_LIST_E") => Logger.E($"{caller}.{message}", ex, nameof(CST_LIST_E));
}
