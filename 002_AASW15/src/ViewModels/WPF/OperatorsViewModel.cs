/*
 * Lets the user edit the session's operator list: the constructor copies the operators into an
 * observable collection, Delete removes entries from that copy, and Save sends the whole
 * collection back through the session service. Saving runs both from SaveCommand and when the view
 * disappears. Before sending, Save gives every unnamed operator a localized default name. Errors
 * are logged through the OPS_ helpers, which prefix the calling member's name.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using System;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using EllaLio.Core.Data.Analyzer;
using CommunityToolkit.Mvvm.Messaging;
using AASW15.Interfaces;
using AASW15.Models;
using MITEVEX.Lang.Core;
using AASW15.Services;
using Microsoft.Extensions.Logging;
using Microsoft.Maui.Controls;
using MITEVEX.Utility.Core;
using AASW15.Localization;

namespace AASW15.ViewModels.WPF;

public class OperatorsViewModel : BaseContentViewModel
{
    public OperatorsViewModel(
        ILoggerFactory logP,
        IUtilInfo util,
        IMessenger messenger,
        IPrefService prefs,
        IUIService uiService,
        IUIDialog dialog,

        IShellNavigationService navigation,
        IVComService          vcomService
    ) : base(logP, navigation, util, messenger, prefs, uiService, dialog, vcomService, true)
    {
        // Init HeaderText
        // -----------------------------------------------------------------------------------
        HeaderText = LanguageManager.Instance[532, false];      // Operators
        // When AnaSrv is null the page starts with an empty list, and a later Save then sends that
        // empty collection.
        Operators  = new ObservableCollection<Operator>(
            _SessionService.AnaSrv?.Operators ?? new List<Operator>());   // Create a shallow copy so we can discard changes
    }

    /// <inheritdoc />
    public override async void OnDisappearing()
    {
        // The method is async void, so exceptions cannot reach a caller and must be caught here. A
        // failed save on leaving is only logged; no alert is shown.
        try
        {
            base.OnDisappearing();

            await Save();
        }
        catch (Exception e)
        {
            OPS_E("Generic", e, "OnDisappearing");
        }
    }

    //-------------------------------------------------------------------------------------------
    public ObservableCollection<Operator> Operators { get; }

    //-------------------------------------------------------------------------------------------
    public ICommand SaveCommand
    {
        get
        {
            // A new Command is created on every read of this property. Save catches its own
            // exceptions and returns false, so a failed save reaches the alert below rather than
            // the catch block.
            return new Command(async void () =>
            {
                try
                {
                    Busy = true;
                    var saved = await Save();
                    OPS_I($"Saved={saved}");
                    Busy = false;

                    if (!saved)
                    {
                        await PromptDisplayOnMainThread(new AlertMessage(
                            /*Error*/LanguageManager.Instance[702, false],
                            /*Could not save changes!*/LanguageManager.Instance[3359, false],
                            /*OK*/LanguageManager.Instance[LangID.OK, false],
                            false));
                    }
                }
                catch (Exception e)
                {
                    OPS_E("Generic", e, "SaveCommand");
                    // Busy is reset here because the reset after Save may not have run.
                    Busy = false;
                    await PromptDisplayOnMainThread(new AlertMessage(
                        /*Error*/LanguageManager.Instance[702, false],
                        e.Message,
                        /*OK*/LanguageManager.Instance[LangID.OK, false],
                        false));
                }
            });
        }
    }

    //-------------------------------------------------------------------------------------------
    public async Task Delete(Operator operatorClicked)
    {
        try
        {
            OPS_I($"Deleting operator {operatorClicked?.Id}", "Delete");

            // Removing an item that is null or not in the list returns false without throwing. The
            // removal only changes the local copy and is persisted at the next Save.
            Operators.Remove(operatorClicked);
        }
        catch (Exception e)
        {
            OPS_E("Generic", e, "Delete");
            await PromptDisplayOnMainThread(new AlertMessage(
                /*Error*/LanguageManager.Instance[702, false],
                e.Message,
                /*OK*/LanguageManager.Instance[LangID.OK, false],
                false));
        }
    }

    //-------------------------------------------------------------------------------------------
    private async Task<bool> Save()
    {
        try
        {
            // make sure every operator has a name
            for (int i = 0; i < Operators.Count; i++)
            {
                // The number is the operator's 1-based position in the current list, so an unnamed
                // third entry gets the localized word followed by " 3".
                if (string.IsNullOrEmpty(Operators[i].Name))
                {
                    Operators[i].Name = /*Operator*/LanguageManager.Instance[855, false] + " " + (i + 1);
                }
            }

            // Any exception from the update is turned into a false result by the catch below.
            var vcomTask = _SessionService.UpdateOperators(Operators);
            return await vcomTask;
        }
        catch (Exception e)
        {
            OPS_E("Generic", e, "Save");
            return false;
        }
    }

    //-------------------------------------------------------------------------------------------
    void OPS_I(string message, [CallerMemberName] string caller = "OPS_I")
    {
        // The caller defaults to the invoking member, so Delete logs "Delete: Deleting operator 5"
        // for Id 5.
        Logger.I(caller + ": " + message, "OPS_I");
    }

    //-------------------------------------------------------------------------------------------
    void OPS_E(string message, Exception? ex = null, [CallerMemberName] string caller = "OPS_E")
    {
        // Uses a dot rather than a colon, so Save logs "Save.Generic" with the exception attached.
        Logger.E(caller + "." + message, ex, "OPS_E");
    }
}
