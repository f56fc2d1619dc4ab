/*
 * Turns a session stage into display text: listed stages map to language-table entries by numeric
 * id, SerialNumber and BootStrap share one text, as do Pinging and Snap, Print gets a trailing
 * ellipsis, and any other stage shows its enum name.
 */
using AASW15.Services;
using MITEVEX.Lang.Core;

namespace AASW15.Resources;

public static class TranslateSessionStage
{
    public static string TranslateSession(this e_SessionStage stage)
    {
        return stage switch
        {
            e_SessionStage.PowerOff => LanguageManager.Instance[3173, false],
            e_SessionStage.Idle => LanguageManager.Instance[3111, false],
            e_SessionStage.SerialNumber or e_SessionStage.BootStrap => LanguageManager.Instance[3115, false],
            e_SessionStage.Print => LanguageManager.Instance[3130, false] + "...",
            e_SessionStage.Pinging or e_SessionStage.Snap => LanguageManager.Instance[3116, false],
            e_SessionStage.FatalBlockingError => LanguageManager.Instance[702, false],
            _ => stage.ToString(),
        };
    }
}
