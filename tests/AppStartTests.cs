using AASW17.Mvvm;
using Xunit;

namespace AASW17.Tests
{
    public class AppStartTests
    {
        /// <summary>
        /// One hint instance is shared by the whole program (Setup registers it once): each use must
        /// leave only its own action, or the presenter, which reads pop-to-root, full screen and
        /// content page before the menu toggle, would go back again on a later menu toggle.
        /// </summary>
        [Fact]
        public void SharedHamburgerHintCarriesOnlyTheLastAction()
        {
            var hint = new MvxHamburgerTogglePresentationHint();

            hint.SetPresentationHints(MvvmExtension.e_MvxAction.GoBackContentPage, 3);
            Assert.Equal("True", hint.Body.Data[MvvmExtension.MVVM_GO_BACK_CONTENTPAGE_HINT_KEY]);
            Assert.Equal("3", hint.Body.Data[MvvmExtension.MVVM_GO_BACK_CONTENTPAGE_DEPTH_HINT_KEY]);

            hint.SetPresentationHints(MvvmExtension.e_MvxAction.ToggleMasterMenu, 1, false.ToString());
            Assert.Equal("False", hint.Body.Data[MvvmExtension.MVVM_MASTER_ENABLE_HINT_KEY]);
            Assert.Null(hint.Body.Data[MvvmExtension.MVVM_GO_BACK_CONTENTPAGE_HINT_KEY]);
            Assert.Null(hint.Body.Data[MvvmExtension.MVVM_GO_BACK_CONTENTPAGE_DEPTH_HINT_KEY]);
            Assert.Null(hint.Body.Data[MvvmExtension.MVVM_POP_TO_ROOT]);
        }
    }
}
