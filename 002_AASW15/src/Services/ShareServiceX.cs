/*
 * Writes one report file for a list of customer records and passes it to the platform share sheet.
 * The file goes into an "analysis" or "analyses" subfolder of the save manager's shareable path,
 * or of app data, and that subfolder is emptied before each export. The name comes from the
 * records' ToFileName and the extension from the report format. Returns 0 after sharing, 1 for an
 * empty list and 2 when the report service gives no path. The log helpers prefix each message with
 * the calling member's name.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using EllaLio.Core.Report;
using AASW15.Interfaces;
using AASW15.Models;
using AASW15.Report;
using Microsoft.Maui.ApplicationModel.DataTransfer;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Storage;
using MITEVEX.Utility.Core;
using System.IO;
using System.Runtime.CompilerServices;
namespace AASW15.Services;

public class ShareServiceX : IShareService
{
  private ISave _SaveManager => DependencyService.Get<ISave>();

  private IReportService _ReportService => DependencyService.Get<IReportService>();

  public async Task<int> ShareReportAsync(List<TabCustomer> memories, AnalyzerReportType reportFormat, ReportSettings reportSettings)
  {
    List<TabCustomer> list = memories;
    AnalyzerReportType reportFormat1 = reportFormat;
    Rect zero;
    // An empty list returns 1 before any folder is created or cleared.
    if (list.Count < 1)
    {
      SHAREX_E("Null list");
      return 1;
    }
    string dir = FileSystem.AppDataDirectory;
    if (!string.IsNullOrEmpty(_SaveManager.ShareablePath()))
      dir = _SaveManager.ShareablePath();
    dir = Path.Combine(dir, list.Count == 1 ? "analysis" : "analyses");
    string ext = reportFormat1.ToString().ToLowerInvariant();
    // The extension is the lowercased format name, except Office08, which writes "docx".
    if (reportFormat1 == AnalyzerReportType.Office08)
      ext = "docx";
    string _general_name;
    if (list.Count == 1)
    {
      TabCustomer _memory = list[0];
      // A site or line is used only when there is exactly one of it; otherwise empty placeholders
      // are passed, and "export" is used if the record itself is null.
      TabSito _site = _memory?.Sites?.Count == 1 ? _memory?.Sites[0] : null;
      TabIntervento _line = _site?.Interventi?.Count == 1 ? _site?.Interventi?.First() : null;
      _general_name = _memory?.ToFileName(_site ?? new TabSito(), _line ?? new TabIntervento()) ?? "export";
    }
    else
    {
      bool allEqual = true;
      TabCustomer memory_0 = list[0];
      TabSito _site = memory_0.Sites.Count == 1 ? memory_0.Sites[0] : null;
      // The name stays specific only if every record has the first record's Id. When the first
      // record has exactly one site, each other record's first site must also match it. For
      // example, three records with the same Id whose first record has two sites give _site null,
      // so every check continues and ToFileName(null, null) is used.
      for (int i = 1; i < list.Count; ++i)
      {
        if (memory_0.Id == list[i].Id)
        {
          if (_site == null)
            continue;
          if (_site.Id == list[i].Sites.FirstOrDefault()?.Id)
            continue;
        }
        allEqual = false;
        break;
      }
      _general_name = allEqual ? memory_0.ToFileName(_site, null) : $"{memory_0.ToFileName(null, null)}_Multi-{MITEVEX.Lang.Core.LanguageManager.Instance[229]}";
    }
    if (!Directory.Exists(dir))
      Directory.CreateDirectory(dir);
    // Only top-level files are deleted, so the share folder holds just the new report; subfolders
    // stay.
    foreach (string file in Directory.GetFiles(dir))
      System.IO.File.Delete(file);
    string name = Path.Combine(dir, $"{_general_name}.{ext}");
    string path1 = _ReportService.GenerateReport(list, name, reportFormat1, reportSettings, out string contentType);
    SHAREX_I($"Reported '{name}' in {reportFormat1} to '{path1}'");
    if (string.IsNullOrEmpty(path1))
    {
      SHAREX_E($"Null report on {name}");
      return 2;
    }
    // On an iOS tablet the share popover is anchored at (0, 20) with zero size; every other device
    // uses Rect.Zero.
    if (Microsoft.Maui.Devices.DeviceInfo.Platform == DevicePlatform.iOS && Microsoft.Maui.Devices.DeviceInfo.Idiom == DeviceIdiom.Tablet)
      zero = new Rect(0.0, 20.0, 0.0, 0.0);
    else
      zero = Rect.Zero;
    await Share.RequestAsync(new ShareFileRequest()
    {
      PresentationSourceBounds = zero,
      File = new ShareFile(path1, contentType),
      Title = list.First().ShareTitle
    });
    return 0;
  }

  private void SHAREX_I(
    string message,
    [CallerMemberName] string caller = "SHAREX_I")
  {
    Logger.I($"{caller}: {message}", nameof (SHAREX_I));
  }

  private void SHAREX_W(
    string message,
    [CallerMemberName] string caller = "SHAREX_W")
  {
    Logger.W($"{caller}: {message}", nameof (SHAREX_W));
  }

  private void SHAREX_E(
    string message,
    [CallerMemberName] string caller = "SHAREX_E")
  {
    Logger.E($"{caller}: {message}", null, nameof (SHAREX_E));
  }
}
