/*
 * Lists one customer's sites for picking, leaving out the site given as SiteId and entries marked
 * FakeForAddNew. Prepare stores the parameter and starts Initialize, which rebuilds Sites from
 * IMemoriesService; OnAppearing calls Prepare with yk when no parameter is set yet. Picking a
 * site, through the SiteSelected setter or SelectSiteCommand, sends it on a messenger channel
 * named after this class, and a changed selection also navigates back with "..".
 */
using System.Threading.Tasks;
using System;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using AASW15.Extensions;
using AASW15.Functions;
using AASW15.Interfaces;
using AASW15.Models;
using AASW15.Services;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Extensions.Logging;
using MITEVEX.Lang.Core;
using MITEVEX.Utility.Core;
using System.Windows.Input;

namespace AASW15.ViewModels.J1;

/// <summary>
/// Read-only after construction: the customer whose sites are listed, the name shown in
/// CustomerTagNav, and a site to leave out of the list.
/// </summary>
public class SiteListViewModelParameter
{
    public SiteListViewModelParameter(uint? customerId, string customerName, uint? siteId)
    {
        CustomerId = customerId;
        CustomerName = customerName;
        SiteId = siteId;
    }

    public uint? CustomerId { get; private set; }
    public string CustomerName { get; private set; }
    public uint? SiteId { get; private set; }
}

public sealed class SiteListViewModel : BaseContentViewModel<SiteListViewModelParameter, TabSito>
{
    public ObservableCollection<TabSito> Sites { get; }

    private readonly IMemoriesService _MemoriesService;
    /// <summary>
    /// Null until Prepare runs; while it or its CustomerId is null, Initialize logs a warning and
    /// leaves Sites empty.
    /// </summary>
    private SiteListViewModelParameter _Parameter;

    public SiteListViewModel(ILoggerFactory logP, IShellNavigationService navigation, IUtilInfo util, IMessenger messenger, IPrefService prefs, IUIService uiService, IUIDialog dialog, IVComService vcomService, IMemoriesService memoriesService) : base(logP, navigation, util, messenger, prefs, uiService, dialog, vcomService, true)
    {
        _MemoriesService = memoriesService;
        Sites = new ObservableCollection<TabSito>();

        HeaderText = string.Format(LanguageManager.Instance[3714, false], LanguageManager.Instance[263, false]);

        FooterVisibled = false;
    }

    public override void Prepare(SiteListViewModelParameter parameter)
    {
        _Parameter = parameter;

        // Initialize is started without await, so Prepare returns before loading ends; Initialize
        // catches its own exceptions.
        Initialize();
    }
    public override async Task Initialize()
    {
        try
        {
            await base.Initialize();

            Busy = true;
            Sites.Clear();

            // Example: with SiteId 5 and non-placeholder sites 4, 5 and 6, only 4 and 6 are added.
            if (_Parameter?.CustomerId is uint customerId)
            {
                var memory = await _MemoriesService.GetMemoryAndSamples(customerId);
                foreach (var site in memory.Sites)
                {
                    if (!site.FakeForAddNew && site.Id != _Parameter.SiteId)
                    {
                        Sites.Add(site);
                    }
                }

                SITO_LIST_I($"Loaded {Sites.Count} sites");
            }
            else
                SITO_LIST_W("Wrong customer id");

            // SitesIsEmpty is computed from Sites, so its change is raised by hand after each
            // rebuild.
            OnPropertyChanged("SitesIsEmpty");
        }
        catch (Exception ex)
        {
            SITO_LIST_E("Generic", ex);
        }
        finally
        {
            Busy = false;
        }

    }
    public override void OnAppeared()
    {
        SITO_LIST_I("Appeared");
    }
    public override void OnAppearing()
    {
        try
        {
            if (_Parameter == null && yk != null)
                Prepare(yk);

            base.OnAppearing();

            // Cleared on each appearance so picking the same site again counts as a change and
            // reaches the setter's send and navigation.
            SiteSelected = null;
        }
        catch (Exception ex)
        {
            SITO_LIST_E("Generic", ex);
        }
    }
    public string CustomerTagNav => Logger.Trim(string.IsNullOrWhiteSpace(_Parameter?.CustomerName) ? LanguageManager.Instance[262, false] : _Parameter?.CustomerName, 15);
    private TabSito _SiteSelected;
    public TabSito SiteSelected
    {
        get => _SiteSelected;
        set
        {
            try
            {
                // SetProperty returns false for an unchanged value, so only a real change sends
                // the site and navigates back; a null selection does neither.
                if (SetProperty(ref _SiteSelected, value))
                {
                    if (_SiteSelected?.Id != null)
                    {
                        _Messenger.Send(_SiteSelected, Constants.MessengerChannel(GetType().Name));

                        _shellNavigationService.NavigateToAsync("..");
                    }

                }
            }
            catch (Exception ex)
            {
                SITO_LIST_E("Generic", ex);
            }
        }
    }
    public bool SitesIsEmpty => Sites.Count == 0;
    public string SitesIsEmptyWarning => string.Format(LanguageManager.Instance[3514, false], LanguageManager.Instance[263, false]) + "!";


    public ICommand SelectSiteCommand => new Microsoft.Maui.Controls.Command<TabSito>((TabSito site) =>
    {
        // sentBySetter predicts whether the setter below will send the site itself, i.e. the site
        // has an Id and differs from the current selection. When it won't and a selection exists,
        // the command sends it, so re-picking the current site still notifies listeners, without
        // navigating.
        bool sentBySetter = site?.Id != null && !System.Collections.Generic.EqualityComparer<TabSito>.Default.Equals(SiteSelected, site);
        SiteSelected = site;
        if (SiteSelected != null && !sentBySetter)
            _Messenger.Send(site, Constants.MessengerChannel(GetType().Name));
    });
    public override ICommand GoBackContentPageCommand => new Microsoft.Maui.Controls.Command<int?>((int? depth) =>
    {
        try
        {
            SITO_LIST_I($"Go back on editing sito, depth:{depth}");


            base.GoBackContentPageCommand.Execute(depth);
        }
        catch (Exception ex)
        {
            SITO_LIST_E("Back error", ex);
        }
    });

    private void UpdateItemsOrder(string searchTerm)
    {
        try
        {
            var orderedItems = Sites.ToOrderedItems(searchTerm);

            Sites.Clear();

            foreach (var item in orderedItems)
            {
                Sites.Add(item);
            }

            OnPropertyChanged("SitesIsEmpty");
        }
        catch (Exception ex)
        {
            SITO_LIST_E("Generic", ex);
        }
    }

    /// <summary>
    /// The compiler fills caller with the calling member's name, which prefixes each log line; this
    /// helper separates it with ": ", the warning and error helpers with ".".
    /// </summary>
    private void SITO_LIST_I(string message, [CallerMemberName] string caller = "SITO_LIST_I")
    {
        Logger.I($"{caller}: {message}");
    }

    private void SITO_LIST_W(string message, [CallerMemberName] string caller = "SITO_LIST_W")
    {
        Logger.W($"{caller}.{message}");
    }

    private void SITO_LIST_E(string message, Exception ex = null, [CallerMemberName] string caller = "SITO_LIST_E")
    {
        Logger.E($"{caller}.{message}", ex);
    }
}
