/*
 * Defines the string keys and actions carried in MvvmCross presentation hint bundles, and an
 * extension that writes one action into a hint. SetPresentationHints first clears all five keys to
 * null and then sets only the keys for the requested action, so a reused hint carries no flag from
 * an earlier call. The WPF presenter reads these same keys back to choose between popping to root,
 * leaving full screen, going back in the content page or toggling the master menu.
 */
namespace AASW17.Mvvm
{
    public static class MvvmExtension
    {
        /// <summary>
        /// Keys of the hint bundle; the bundle must already contain each of them before
        /// SetPresentationHints will write anything.
        /// </summary>
        public static readonly string MVVM_MASTER_ENABLE_HINT_KEY = "MASTER_MENU_ENABLE";
        public static readonly string MVVM_GO_BACK_FULLSCREEN_HINT_KEY = "GO_BACK_FULL_SCREEN";
        public static readonly string MVVM_POP_TO_ROOT = "POP_TO_ROOT";
        public static readonly string MVVM_GO_BACK_CONTENTPAGE_HINT_KEY = "GO_BACK_CONTENT_PAGE";
        public static readonly string MVVM_GO_BACK_CONTENTPAGE_DEPTH_HINT_KEY = "GO_BACK_CONTENT_PAGE_DEPTH";

        /// <summary>
        /// Selects which key SetPresentationHints fills after clearing the rest.
        /// </summary>
        public enum e_MvxAction
        {
            ToggleMasterMenu,
            GoBackFullScreen,
            GoBackContentPage,
            PopToRoot
        }

        /// <summary>
        /// The container a hint is aimed at, passed as SetPresentationHints' depth argument (only
        /// GoBackContentPage reads the depth).
        /// </summary>
        public enum e_MvxContainerType
        {
            FlyoutMenu
        }

        /*
            Set MVX presentation hints
        */
        public static void SetPresentationHints(this MvvmCross.ViewModels.MvxPresentationHint hints, e_MvxAction action, int contentPageBackDepth, string? masterMenuToggleValue = null)
        {
            // A hint without a bundle or data dictionary is logged and left untouched.
            if (hints?.Body?.Data == null)
            {
                MITEVEX.Utility.Core.Logger.E($"MvvmExt.SetPresentationHints: null hints");
                return;
            }

            // Keys are checked one at a time. The first missing key ends the call with an error
            // logged, leaving the keys cleared so far null and no action set.
            if (hints.Body.Data.ContainsKey(MVVM_MASTER_ENABLE_HINT_KEY))
                hints.Body.Data[MVVM_MASTER_ENABLE_HINT_KEY] = null;
            else
            {
                MITEVEX.Utility.Core.Logger.E($"MvvmExt.SetPresentationHints: missing key {MVVM_MASTER_ENABLE_HINT_KEY}");
                return;
            }

            if (hints.Body.Data.ContainsKey(MVVM_GO_BACK_FULLSCREEN_HINT_KEY))
                hints.Body.Data[MVVM_GO_BACK_FULLSCREEN_HINT_KEY] = null;
            else
            {
                MITEVEX.Utility.Core.Logger.E($"MvvmExt.SetPresentationHints: missing key {MVVM_GO_BACK_FULLSCREEN_HINT_KEY}");
                return;
            }

            if (hints.Body.Data.ContainsKey(MVVM_POP_TO_ROOT))
                hints.Body.Data[MVVM_POP_TO_ROOT] = null;
            else
            {
                MITEVEX.Utility.Core.Logger.E($"MvvmExt.SetPresentationHints: missing key {MVVM_POP_TO_ROOT}");
                return;
            }

            if (hints.Body.Data.ContainsKey(MVVM_GO_BACK_CONTENTPAGE_HINT_KEY))
                hints.Body.Data[MVVM_GO_BACK_CONTENTPAGE_HINT_KEY] = null;
            else
            {
                MITEVEX.Utility.Core.Logger.E($"MvvmExt.SetPresentationHints: missing key {MVVM_GO_BACK_CONTENTPAGE_HINT_KEY}");
                return;
            }


            if (hints.Body.Data.ContainsKey(MVVM_GO_BACK_CONTENTPAGE_DEPTH_HINT_KEY))
                hints.Body.Data[MVVM_GO_BACK_CONTENTPAGE_DEPTH_HINT_KEY] = null;
            else
            {
                MITEVEX.Utility.Core.Logger.E($"MvvmExt.SetPresentationHints: missing key {MVVM_GO_BACK_CONTENTPAGE_DEPTH_HINT_KEY}");
                return;
            }

            switch (action)
            {
                case e_MvxAction.ToggleMasterMenu:
                    // The toggle value is copied as given and may be null, in which case every key
                    // in the bundle stays null.
                    hints.Body.Data[MVVM_MASTER_ENABLE_HINT_KEY] = masterMenuToggleValue;
                    break;
                case e_MvxAction.GoBackFullScreen:
                    // Flags are written as bool.ToString(), the text "True"; the presenter only
                    // tests that the value is non-blank.
                    hints.Body.Data[MVVM_GO_BACK_FULLSCREEN_HINT_KEY] = true.ToString();
                    break;
                case e_MvxAction.PopToRoot:
                    hints.Body.Data[MVVM_POP_TO_ROOT] = true.ToString();
                    break;
                case e_MvxAction.GoBackContentPage:
                    hints.Body.Data[MVVM_GO_BACK_CONTENTPAGE_HINT_KEY] = true.ToString();
                    // The depth is stored as text, so a depth of 1 becomes "1".
                    hints.Body.Data[MVVM_GO_BACK_CONTENTPAGE_DEPTH_HINT_KEY] = contentPageBackDepth.ToString();
                    break;
                default:
                    MITEVEX.Utility.Core.Logger.E($"MvvmExt.SetPresentationHints: missing action {action.ToString()}");
                    break;
            }
        }
    }
}
