/*
 * Creates a presentation hint whose bundle holds all five MvvmExtension keys set to null, which is
 * the layout SetPresentationHints requires before it writes any action.
 */
using System.Collections.Generic;

using MvvmCross.ViewModels;

namespace AASW17.Mvvm
{
    public class MvxHamburgerTogglePresentationHint : MvxPresentationHint
    {
        public MvxHamburgerTogglePresentationHint() : base(
            new MvxBundle(new Dictionary<string, string?>() { { MvvmExtension.MVVM_MASTER_ENABLE_HINT_KEY, null }, { MvvmExtension.MVVM_GO_BACK_FULLSCREEN_HINT_KEY, null }, { MvvmExtension.MVVM_POP_TO_ROOT, null }, { MvvmExtension.MVVM_GO_BACK_CONTENTPAGE_HINT_KEY, null }, { MvvmExtension.MVVM_GO_BACK_CONTENTPAGE_DEPTH_HINT_KEY, null } }))
        {
        }
    }
}
