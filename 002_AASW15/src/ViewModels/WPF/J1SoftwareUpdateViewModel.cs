/*
 * Drives the J1 firmware update page. It is a thin view over the shared AnalyzerSoftwareUpdate
 * session reached through _SessionService, and all state, such as the status, the file path and
 * the progress, lives in that session. LoadFwFile stores the chosen file there. StartFwUpdate runs
 * UnzipAndCheck to turn the file into a checked temporary .swu, puts that path in the session and
 * calls StartSwUpdate. The status-derived properties are recomputed on each read, so OnAppearing,
 * LoadFwFile and each MessageSoftwareUpdate re-raise change notifications for all of them.
 * OnAppearing and ReconnectCommand start the session's IP check.
 */
using System.IO.Compression;
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using EllaLio;
using EllaLio.Core.Data.Analyzer;
using AASW15.Functions;
using AASW15.Interfaces;
using AASW15.Models;
using AASW15.Services;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Extensions.Logging;
using sw.j1grpc.Core;
using MITEVEX.Lang.Core;
using MITEVEX.Utility.Core;
using MITEVEX.VCom;

namespace AASW15.ViewModels.WPF;

public partial class J1SoftwareUpdateViewModel : BaseContentViewModel
{
    private System.Threading.CancellationTokenSource _CancelTokenSource = new System.Threading.CancellationTokenSource();

    public J1SoftwareUpdateViewModel(ILoggerFactory
                          logP, IUtilInfo util, IMessenger messenger,
                          IPrefService prefs, IUIService uiService,
                          IUIDialog dialog, IShellNavigationService navigation,
                          IVComService vcomService)
                          : base(logP, navigation, util, messenger, prefs,
                          uiService, dialog, vcomService, true)
    {

    }

    /// <summary>
    /// Subscribes before awaiting the IP check, so status messages sent during the check already
    /// reach SoftwareUpdating. Afterwards it re-raises every bound property to match the session
    /// state.
    /// </summary>
    public override async void OnAppearing()
    {
        try
        {
            base.OnAppearing();
            SubscribeOnMainThread<MessageSoftwareUpdate>(
                SoftwareUpdating, this.ToString(), true);
            await SwUpSession.StartCheckIPForSwUpdate();
            // now need to update...
            OnPropertyChanged(nameof(Status));
            OnPropertyChanged(nameof(FwFile));
            OnPropertyChanged(nameof(FwFileEnabled));
            OnPropertyChanged(nameof(FwUploadEnabled));
            OnPropertyChanged(nameof(FwUploadIsBusy));
            OnPropertyChanged(nameof(FwUploadingProgress));
            OnPropertyChanged(nameof(RebootWarning));
            OnPropertyChanged(nameof(ReconnectEnabled));
        }
        catch (Exception ex)
        {
            SWU_E("appearing error", ex, "OnAppearing");
        }
    }

    public override void OnDisappearing()
    {
        try
        {
            // Cancels the view model's token source before the base page teardown runs.
            _CancelTokenSource?.Cancel();
            base.OnDisappearing();
        }
        catch (Exception ex)
        {
            SWU_E("disappearing error", ex, "OnDisappearing");
        }
    }

    /// <summary>
    /// Records the file and whether it is deleted on exit in the session, then refreshes every
    /// dependent property. A failure clears the path, which turns FwUploadEnabled off.
    /// </summary>
    public void LoadFwFile(string file, bool deleteOnExit)
    {
        try
        {
            SwUpSession.FwFile = file;
            SwUpSession.FwFileDeleteOnExit = deleteOnExit;
            OnPropertyChanged(nameof(Status));
            OnPropertyChanged(nameof(FwFile));
            OnPropertyChanged(nameof(FwFileEnabled));
            OnPropertyChanged(nameof(FwUploadEnabled));
            OnPropertyChanged(nameof(FwUploadIsBusy));
            OnPropertyChanged(nameof(FwUploadingProgress));
            OnPropertyChanged(nameof(RebootWarning));
            OnPropertyChanged(nameof(ReconnectEnabled));
        }
        catch (Exception ex)
        {
            SWU_E("loading file error", ex, "LoadFwFile");
            SwUpSession.FwFile = "";
        }
    }

    /// <summary>
    /// Every property below reads this shared session on each access, so nothing here caches state.
    /// </summary>
    private AnalyzerSoftwareUpdate SwUpSession => _SessionService.SoftwareUpdate;
    private e_SwUpdateStatus Status => SwUpSession.Status;
    /// <summary>
    /// Shows "..." when no file is set, otherwise the full path. After StartFwUpdate it shows the
    /// temporary .swu path.
    /// </summary>
    public string FwFile => string.IsNullOrWhiteSpace(
                            SwUpSession.FwFile) ? "..." : System.IO.Path.GetFullPath(
                            SwUpSession.FwFile);

    /// <summary>
    /// A new file can only be picked while the session is IDLE.
    /// </summary>
    public bool FwFileEnabled => Status == e_SwUpdateStatus.IDLE; 

    /// <summary>
    /// The exact negation of FwUploadIsBusy, as both test the same four statuses: START, CHECK_IP,
    /// NEEDS_RECONNECT and SW_UPLOADING.
    /// </summary>
    public bool ReconnectEnabled => Status != e_SwUpdateStatus.START &&
                                Status != e_SwUpdateStatus.CHECK_IP &&
                                Status != e_SwUpdateStatus.NEEDS_RECONNECT &&
                                Status != e_SwUpdateStatus.SW_UPLOADING;

    /// <summary>
    /// Upload needs both a non-blank file and the IDLE status.
    /// </summary>
    public bool FwUploadEnabled => !string.IsNullOrWhiteSpace(
                            SwUpSession.FwFile) && FwFileEnabled;

    public bool FwUploadIsBusy => Status == e_SwUpdateStatus.START ||
                                Status == e_SwUpdateStatus.CHECK_IP || 
                                Status == e_SwUpdateStatus.NEEDS_RECONNECT ||
                                Status == e_SwUpdateStatus.SW_UPLOADING;

    public int FwUploadingProgress => SwUpSession.FwUploadingProgress;

    /// <summary>
    /// Checked in order, and the first match wins. REBOOTING formats its text with a newline and a
    /// fixed name as arguments, and any status not listed falls through to the last text.
    /// </summary>
    public string RebootWarning {
        get
        {
            if (Status == e_SwUpdateStatus.REBOOTING)
            {
                return string.Format(LanguageManager.Instance[3501, false],
                       Environment.NewLine, "Novo");
            }
            if (Status == e_SwUpdateStatus.SW_UPDATED)
            {
                return LanguageManager.Instance[3373, false];
            }
            if (Status == e_SwUpdateStatus.NEEDS_RECONNECT ||
                Status == e_SwUpdateStatus.SW_UPLOADING ||
                Status == e_SwUpdateStatus.CHECK_IP)
            {
                return LanguageManager.Instance[3372, false];
            }
            if (Status == e_SwUpdateStatus.START)
            {
                return LanguageManager.Instance[3115, false];
            }
            if (Status == e_SwUpdateStatus.IDLE)
            {
                return LanguageManager.Instance[3116, false];
            }
            if (Status == e_SwUpdateStatus.FAILED)
            {
                return LanguageManager.Instance[76, false];
            }
            return LanguageManager.Instance[3111, false];
        }
    }

    /// <summary>
    /// Builds a new Command on every get, and it calls Reconnect.
    /// </summary>
    public System.Windows.Input.ICommand ReconnectCommand
    {
        get
        {
            return new Microsoft.Maui.Controls.Command(() => Reconnect());
        }
    }

    private void Reconnect()
    {
        // Starts the same IP check as OnAppearing but does not wait for it to finish.
        SwUpSession.StartCheckIPForSwUpdate();
    }

    /// <summary>
    /// Called for each software-update message; the message content is ignored and all bound
    /// properties are re-raised.
    /// </summary>
    private void SoftwareUpdating(MessageSoftwareUpdate msg)
    {
        try
        {
            OnPropertyChanged(nameof(Status));
            OnPropertyChanged(nameof(FwFile));
            OnPropertyChanged(nameof(FwFileEnabled));
            OnPropertyChanged(nameof(FwUploadEnabled));
            OnPropertyChanged(nameof(FwUploadIsBusy));
            OnPropertyChanged(nameof(FwUploadingProgress));
            OnPropertyChanged(nameof(RebootWarning));
            // Logs the current status and warning text through the error logger with no exception.
            SWU_E("STATUS " + Status + " MESSAGE: " + RebootWarning, null, "SoftwareUpdating");
            OnPropertyChanged(nameof(ReconnectEnabled));
        }
        catch (Exception ex)
        {
            SWU_E("software update rising error", ex, "SoftwareUpdating");
        }
    }

    /// <summary>
    /// Sets Busy while the file is unpacked and checked, then passes the resulting .swu path to the
    /// session and starts the update.
    /// </summary>
    [RelayCommand]
    private async Task StartFwUpdate()
    {
        try
        {
            Busy = true;
            // FwFile is the full path, or "..." when none is set, and a missing path makes
            // UnzipAndCheck fail.
            var res = await UnzipAndCheck(FwFile);
            if (!res.Item1)
            {
                SWU_E("sw unzip failed for " + FwFile + ". Unzipped to " + res.Item2, null, "StartFwUpdate");
                await _Dialog.PromptDisplayOnMainThread(
                    AlertMessage.ErrorNotice(
                    LanguageManager.Instance[3339, false]));
                // On a failed check the selection is cleared so the user must choose a file again.
                // The return still goes through finally, which clears Busy.
                SwUpSession.FwFile = "";
                SwUpSession.FwFileDeleteOnExit = false;
                return;
            }
            Busy = false;
            // Replaces the user's file with the checked temporary .swu, so the session uploads
            // that copy.
            SwUpSession.FwFile = res.Item2;
            SWU_I("start sw update, logged=" + _SessionService.IsLogged + 
                    ", paired=" + _SessionService.IsPaired +
                    ", status=" + Status, "StartFwUpdate");
            SwUpSession.StartSwUpdate();
        }
        catch (Exception ex)
        {
            SWU_E("start sw update error", ex, "StartFwUpdate");
            await _Dialog.PromptDisplayOnMainThread(
                    AlertMessage.ErrorNotice(
                    LanguageManager.Instance[3339, false]));
        }
        finally
        {
            Busy = false;
        }
    }

    /// <summary>
    /// Produces a temporary .swu and returns (true, path), or returns (false, "") on any error.
    /// GetTempFileName creates two empty files first: one becomes the .swu, and the other holds the
    /// optional hash and is always deleted in finally.
    /// </summary>
    private async Task<(bool, string)> UnzipAndCheck(string zipPath)
    {
        string tempSwu = System.IO.Path.GetTempFileName();    
        string tempHash = System.IO.Path.GetTempFileName();
        await Task.Delay(100);
        SWU_I("Created " + tempSwu + " and " + tempHash, "UnzipAndCheck");
        try
        {
            if (!System.IO.File.Exists(zipPath))
            {
                throw new Exception("No file " + zipPath);
            }
            // Input under 50,000,000 bytes is rejected, and this applies to the zip as well as to
            // a plain file.
            if (new System.IO.FileInfo(zipPath).Length < 50000000)
            {
                throw new Exception("zip lenght short for " + zipPath);
            }
            // The extension is tested without regard to case. A .zip is unpacked, and any other
            // file is copied as the .swu.
            if (System.IO.Path.GetExtension(zipPath).ToUpperInvariant() == ".ZIP")
            {
                using (var archive = System.IO.Compression.ZipFile.OpenRead(zipPath))
                {
                    foreach (var entry in archive.Entries)
                    {
                        if (System.IO.Path.GetExtension(entry.FullName).ToUpperInvariant() == ".SWU")
                        {
                            await Task.Delay(100);
                            SWU_I("Loaded " + entry.FullName, "UnzipAndCheck");
                            System.IO.File.Delete(tempSwu);
                            // The empty temp file is deleted and the path changed to end in .swu.
                            // A second .swu entry maps to the same path, and ExtractToFile without
                            // overwrite then throws, so the whole call fails.
                            tempSwu = System.IO.Path.ChangeExtension(tempSwu, "swu");
                            SWU_I("Extracting " + entry?.FullName + " from " + zipPath +
                                                             " to " + tempSwu, "UnzipAndCheck");
                            entry.ExtractToFile(tempSwu);
                        }
                        else if (System.IO.Path.GetExtension(entry.FullName).ToUpperInvariant() == ".SHA")
                        {
                            await Task.Delay(100);
                            SWU_I("Loaded " + entry.FullName, "UnzipAndCheck");
                            // Deletes the empty temp file first because ExtractToFile will not
                            // overwrite an existing file.
                            System.IO.File.Delete(tempHash);
                            SWU_I("Extracting " + entry?.FullName + " from " + zipPath +
                                                        " to " + tempHash, "UnzipAndCheck");
                            entry.ExtractToFile(tempHash);
                        }
                    }
                }
            }
            else
            {
                // A non-zip input is taken as the .swu itself and copied to a temporary path.
                await Task.Delay(100);
                SWU_I("Copying, deleting " + tempSwu, "UnzipAndCheck");
                System.IO.File.Delete(tempSwu);
                tempSwu = System.IO.Path.ChangeExtension(tempSwu, "swu");
                SWU_I("Copying " + zipPath + " to " + tempSwu, "UnzipAndCheck");
                System.IO.File.Copy(zipPath, tempSwu);
            }
            // A zip with no .swu entry leaves the original empty temp file, which fails the size
            // check below.
            if (!System.IO.File.Exists(tempSwu))
            {
                throw new Exception("No swu copy file: " + tempSwu);
            }
            var swuFi = new System.IO.FileInfo(tempSwu);
            if (swuFi.Length < 50000000)
            {
                throw new Exception("swu lenght short for " + tempSwu);
            }
            // If no .sha entry was extracted, tempHash is still the empty temp file, so its zero
            // length skips hash verification.
            var fiHash = new System.IO.FileInfo(tempHash);
            if(fiHash.Length > 0)
            {
                await Task.Delay(100);
                SWU_I("Hashing " + tempSwu + "...", "UnzipAndCheck");
                // compute hash for the copied swu
                using (var sha256 = System.Security.Cryptography.SHA256.Create())
                {
                    using (var stream = swuFi.Open(System.IO.FileMode.Open))
                    {
                        stream.Position = 0;
                        var hashValue = sha256.ComputeHash(stream);
                        SWU_I("Hashed " + swuFi?.Name + ": " + MITEVEX.Utility.Core.Utility.Stringify(hashValue), "UnzipAndCheck");
                        // The stringified hash is lowercased, dots are removed and the first four
                        // characters are dropped before comparing.
                        string computedHash = MITEVEX.Utility.Core.Utility.Stringify(hashValue).ToLowerInvariant().Replace(".","");
                        computedHash = computedHash.Substring(4, computedHash.Length - 4);
                        string sentHash = System.IO.File.ReadAllText(tempHash);
                        // Exact string comparison with the whole hash file text, so any extra
                        // character in that file, even a trailing newline, gives a mismatch.
                        if (sentHash != computedHash)
                        {
                            SWU_E("Hash compute error for " + tempSwu, null, "UnzipAndCheck");
                            throw new Exception("Compute hash mismatch: " + sentHash + " != " + computedHash);
                        }
                        else
                        {
                            SWU_I("Hash OK=" + computedHash + " for " + tempSwu, "UnzipAndCheck");
                        }
                    }
                }
            }
            await Task.Delay(100);
            return (true, tempSwu);
        }
        catch (Exception ex)
        {
            // On failure the .swu copy is removed, ignoring errors; on success it is kept because
            // its path is returned.
            SWU_E("Unzip error " + ex, null, "UnzipAndCheck");
            try
            {
                System.IO.File.Delete(tempSwu);
            }
            catch
            {

            }
            return (false, "");
        }
        finally
        {
            try
            {
                // The hash file is always removed, ignoring errors.
                System.IO.File.Delete(tempHash);
            }
            catch
            {

            }
        }
    }

    /// <summary>
    /// Log one line as info or as error. With CallerMemberName, the caller name recorded is "l" or
    /// "e".
    /// </summary>
    public void l(string l) => SWU_I(l);
    public void e(string e) => SWU_E(e);

    /// <summary>
    /// Info line formatted as "caller: message".
    /// </summary>
    private void SWU_I(string message, [CallerMemberName]
                         string caller = "SWU_I")
        => Logger.I(caller + ": " +
                                message, "SWU_I");

    private void SWU_W(string message, [CallerMemberName]
                         string caller = "SWU_W")
        => Logger.W(caller + ": " +
                                message, "SWU_W");

    /// <summary>
    /// Error line formatted as "caller.message", with an optional exception.
    /// </summary>
    private void SWU_E(string message, Exception ex = null, 
                        [CallerMemberName] string caller = 
                        "SWU_E") => Logger.E(
                    caller + "." + message, ex, "SWU_E");
}
