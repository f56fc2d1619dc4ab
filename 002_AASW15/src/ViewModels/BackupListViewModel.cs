/*
 * Lists the backup archives found under the preferred backup folder and restores the selected one
 * to the analyzer, keeping Busy and Progress in step for the page. OnAppearing subscribes to
 * memory-progress and session-stage messages and then runs LoadCommand, which asks the session's
 * analyzer service for the archive list and refills Backups. RestoreItemCommand asks for
 * confirmation when the analyzer already holds analyses, then restores the selected file while its
 * callback and incoming progress messages drive Progress. Both commands share one
 * CancellationTokenSource: leaving the page or CancelCommand cancels it, LoadCommand replaces it
 * if it is already cancelled, and RestoreItemCommand always cancels and replaces it.
 */
using System.Collections.Generic;
using System.Threading;
using System;
using EllaLio.Core;
using AASW15.Functions;
using AASW15.Interfaces;
using AASW15.Models;
using AASW15.Services;
using Microsoft.Extensions.Logging;
using MITEVEX.Lang.Core;
using MITEVEX.Utility.Core;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;

using EllaLio.Core.Utils;

namespace AASW15.ViewModels
{
  public class BackupListViewModel : BaseContentViewModel
  {
    private IMemoriesService _MemoriesService;

    private ObservableCollection<BackupItem> _Backups;
    private BackupItem _BackupSelected;

    /// <summary>
    /// Shared by LoadCommand and RestoreItemCommand and cancelled by CancelCommand and
    /// OnDisappeared; it is replaced with a new source instead of being reset.
    /// </summary>
    private CancellationTokenSource _CancelToken;

    public BackupListViewModel(
      ILoggerFactory logP,
      IUtilInfo util,
      CommunityToolkit.Mvvm.Messaging.IMessenger messenger,
      IPrefService prefs,
      IUIService uiService,
      IUIDialog dialog,
      IShellNavigationService navigation,
      IMemoriesService memoriesService,
      IVComService vcomService) : base(logP, navigation, util, messenger, prefs, uiService, dialog, vcomService, true)
    {
      // Falls back to an empty header when the translation lookup returns null.
      HeaderText = (LanguageManager.Instance[Label.TOOLS_BACKUPS]) ?? "";
      _MemoriesService = memoriesService;
      _Backups = new();
      _CancelToken = new();
    }


    public override void OnAppearing()
    {
      try
      {
        base.OnAppearing();
        // Both subscriptions are non-persistent, so the base OnDisappeared disposes their tokens;
        // base.OnAppearing runs first so the base subscriptions are already in place.
        SubscribeOnMainThread<MessageProgressMemory>(ProgressMemoryChanged, "BackupRestore");
        SubscribeOnMainThread<MessageSessionStageChanged>(SessionChanged, "BackupRestore");
        // The list is reloaded every time the page appears.
        LoadCommand.Execute(null);
      }
      catch (Exception ex)
      {
        BCK_E("Generic", ex);
      }
    }

    public override void OnDisappeared()
    {
      base.OnDisappeared();
      // Cancels any list load or restore still using the token; the next LoadCommand sees
      // IsCancellationRequested and creates a fresh source.
      _CancelToken?.Cancel();
    }


    public ObservableCollection<BackupItem> Backups
    {
      get => _Backups;
    }

    public BackupItem BackupSelected
    {
      get => _BackupSelected;
      set
      {
        // SomethingSelected is computed from BackupSelected, so it is announced on every real
        // change, including when the selection is cleared to null.
        if (SetProperty(ref _BackupSelected, value))
        {
          OnPropertyChanged(nameof(SomethingSelected));
          if (value != null)
          {
            _BackupSelected = value;
          }
        }
      }
    }

    public bool SomethingSelected
    {
      get
      {
        return BackupSelected != null;
      }
    }


    public ICommand CancelCommand
    {
      get => new Microsoft.Maui.Controls.Command(() =>
      {
        try
        {
          BCK_E("Windows user stop!");
          // Only signals the shared token and does not replace it, so the next LoadCommand or
          // RestoreItemCommand creates a new one.
          _CancelToken?.Cancel();
        }
        catch (Exception ex)
        {
          BCK_E("Generic", ex);
        }

      });
    }

    /// <summary>
    /// Load the backup list
    /// </summary>
    public ICommand LoadCommand
    {
      get => new Microsoft.Maui.Controls.Command(async () =>
      {
        try
        {
          Progress = 0;
          Busy = true;

          string fullBackupAll = PrefProvider.Instance.BackupFullPath;
          // A source cancelled earlier, for example by OnDisappeared, is replaced so this load
          // gets an uncancelled token.
          if (_CancelToken.IsCancellationRequested)
          {
            _CancelToken = new();
          }
          BCK_D("Loading list from " + fullBackupAll);

          var (res, backups) = await _SessionService.AnaSrv.BackupArchiveList(fullBackupAll, _CancelToken.Token);

          BCK_D($"Loaded {backups?.Count} elementes: {res}");

          // A result other than None is reported as a warning that carries the enum's numeric
          // value, and the returned list is still shown below.
          if (res != AASW15.Services.AnalyzerService.BackupArchiveErrors.None)
          {
            MessageErrors bckload = new(this, MessageErrors.e_ErrorStage.BackupFailed, MessageErrors.e_ErrorLevel.Warning, LanguageManager.Instance[Label.BACKUP_LIST_PROBLEM] + ": " + ((int)res).ToString());
            _Messenger.Send<MessageErrors, int>(bckload, 0);
          }

          // The collection is cleared and refilled in place, because Backups has no setter that
          // could announce a new instance.
          _Backups.Clear();

          foreach (var b in backups)
          {
            _Backups.Add(b);
          }



        }
        catch (Exception ex)
        {
          BCK_E("Generic load", ex);
          MessageErrors bckload = new(this, MessageErrors.e_ErrorStage.BackupFailed, MessageErrors.e_ErrorLevel.Warning, LanguageManager.Instance[Label.ERROR] + ": " + ex.Message);
          _Messenger.Send<MessageErrors, int>(bckload, 0);
        }
        finally
        {
          // Runs after success and after an exception alike, so the page does not stay busy once a
          // load ends.
          Busy = false;
          Progress = 0;
        }
      });
    }




    /// <summary>
    /// The restore of a single backup file item
    /// </summary>
    public ICommand RestoreItemCommand
    {
      get => new Microsoft.Maui.Controls.Command(async () =>
      {
        try
        {
          BCK_I("Importing single " + BackupSelected?.File);
          Busy = true;
          // Cancels any load still running on the old token before this restore starts, then gives
          // the restore a fresh token that CancelCommand can signal.
          _CancelToken.Cancel();
          _CancelToken = new();
          Progress = 0;
          // This check comes after Busy is set, and returning here still runs the finally block,
          // which clears Busy and sends a 100 progress message.
          if (BackupSelected == null)
          {
            _Dialog.PromptToast(LanguageManager.Instance[Label.YOU_HAVE_TO_SELECT_SOMETHING]);
            return;
          }

          // A restore while MemorySlots has entries needs a Yes; a Cancel answer returns early,
          // and the finally block still runs.
          if (_SessionService.AnaSrv.MemorySlots?.Count > 0)
          {
            if (await _Dialog.PromptDisplayOnMainThread(
                Models.AlertMessage.YesCancelQuestion(
                   LanguageManager.Instance[Label.COFIRM_RESTORE_WITH_ANALISES]
                )
            ) == false)
            {
              BCK_W($"Restoring {BackupSelected.File} interrupted because analyzer contains {_SessionService.AnaSrv.MemorySlots?.Count} analyses");
              return;
            }
          }

          BCK_I("Restoring " + BackupSelected.File + " item");
          // The callback passes p through the Progress setter, which clamps it to 0..100, so a
          // report of 120 shows as 100.
          var res = await _SessionService.AnaSrv.BackupArchiveRestore(BackupSelected.File, (int p) =>
          {
            Progress = p;
          }, _CancelToken.Token);

          // The event is tracked whatever result the restore returned.
          Functions.AppCenterUtils.TrackEvent("BackupRestoreCommand",
          new Dictionary<string, string>
          {
            { "File", BackupSelected.File }
          });

          if (res != AASW15.Services.AnalyzerService.BackupArchiveErrors.None)
          {
            MessageErrors bckload = new(this, MessageErrors.e_ErrorStage.BackupFailed, MessageErrors.e_ErrorLevel.Warning, LanguageManager.Instance[Label.BACKUP_NOT_LOADED] + ": " + ((int)res).ToString());
            _Messenger.Send<MessageErrors, int>(bckload, 0);
          }
        }
        catch (Exception ex)
        {
          BCK_E("Generic restore", ex);
          MessageErrors bckload = new(this, MessageErrors.e_ErrorStage.BackupFailed, MessageErrors.e_ErrorLevel.Warning, LanguageManager.Instance[Label.ERROR] + ": " + ex.Message);
          _Messenger.Send<MessageErrors, int>(bckload, 0);
        }
        finally
        {
          Busy = false;
          // Broadcasts completion as UpdateInProgress at 100 on channel 0. This view model's
          // ProgressMemoryChanged also receives it, so Progress ends at 100 and Progress0100 turns
          // false.
          MessageProgressMemory pIndex = new(this, e_ProgressType.UpdateInProgress, 100, null, null);
          _Messenger.Send<MessageProgressMemory, int>(pIndex, 0);
          BCK_I("Restore done");
        }


      });
    }


    private void ProgressMemoryChanged(MessageProgressMemory m)
    {
      try
      {
        // Only ClassifySave and UpdateInProgress messages move Progress; other progress types are
        // ignored.
        if (m.Type == e_ProgressType.ClassifySave || m.Type == e_ProgressType.UpdateInProgress)
        {
          Progress = m.Progress;
        }

      }
      catch (Exception ex)
      {
        BCK_E("Generic", ex);
      }
    }

    private void SessionChanged(MessageSessionStageChanged msgStage)
    {
      try
      {
        BCK_I("Recap Stage changed=" + msgStage.Stage.ToString());

        // Busy is cleared only at the Pinging stage; every other stage marks the page busy.
        if (msgStage?.Stage == e_SessionStage.Pinging)
        {
          Busy = false;
        }
        else
        {
          Busy = true;
        }
      }
      catch (Exception ex)
      {
        BCK_E("Generic", ex);
      }
    }

    /// <summary>
    /// caller defaults to the calling member's name, so each log line is prefixed with where it
    /// came from.
    /// </summary>
    private void BCK_D(string message, [CallerMemberName] string caller = "BCK_D")
    {
      Logger.D(caller + ": " + message);
    }

    private void BCK_I(string message, [CallerMemberName] string caller = "BCK_I")
    {
      Logger.I(caller + ": " + message);
    }
    private void BCK_W(string message, [CallerMemberName] string caller = "BCK_W")
    {
      Logger.W(caller + ": " + message);
    }

    /// <summary>
    /// Unlike the other helpers, this one joins caller and message with a dot and passes the
    /// exception on to the logger.
    /// </summary>
    private void BCK_E(string message, Exception ex = null, [CallerMemberName] string caller = "BCK_E")
    {
      Logger.E(caller + "." + message, ex);
    }
  }


}
