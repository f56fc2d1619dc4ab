/*
 * Holds the texts of an alert dialog: a title, a message, an optional accept label, a cancel label
 * and an error flag, all set only through the constructors. The static helpers build the common
 * cases, taking localized titles and button labels from LanguageManager by id.
 */
using MITEVEX.Lang.Core;
using AASW15.Localization;

namespace AASW15.Models;

public class AlertMessage
{
    public AlertMessage()
    {
        Title = Message = Cancel = "test";
        Accept = null;
    }
    public AlertMessage(string title, string message, string accept, string cancel, bool error = false)
    {
        Title = title;
        Message = message;
        Accept = accept;
        Cancel = cancel;
        Error = error;
    }

    /// <summary>
    /// Delegates with Accept set to null, so alerts built here carry a cancel label only.
    /// </summary>
    public AlertMessage(string title, string message, string cancel, bool error = false)
        : this(title, message, null, cancel, error)
    {
    }

    public static AlertMessage ErrorNotice(string message) => new
        AlertMessage(
            title: LanguageManager.Instance[702],
            message: message,
            cancel: LanguageManager.Instance[LangID.OK],
            error: false);

    public static AlertMessage WarningNotice(string message) => new
        AlertMessage(
            title: LanguageManager.Instance[2900],
            message: message,
            cancel: LanguageManager.Instance[LangID.OK],
            error: false);

    public static AlertMessage InfoNotice(string message) => new
        AlertMessage(
            title: LanguageManager.Instance[120],
            message: message,
            cancel: LanguageManager.Instance[LangID.OK],
            error: false);

    /// <summary>
    /// The only helper that supplies an accept label, so its alert has both Accept and Cancel set;
    /// the notice helpers above leave Accept null through the four-argument constructor.
    /// </summary>
    public static AlertMessage YesCancelQuestion(string question) => new
        AlertMessage(
            title: LanguageManager.Instance[120],
            message: question,
            accept: MITEVEX.Lang.Core.LanguageManager.Instance[3226],
            cancel: MITEVEX.Lang.Core.LanguageManager.Instance[LangID.CANCEL],
            error: false);

    public string Title { get; private set; }

    public string Message { get; private set; }

    public string? Accept { get; private set; }

    public string Cancel { get; private set; }

    public bool Error { get; private set; }
}
