/*
 * Fixed design-time values for the root view's header, status and progress bindings.
 */
namespace AASW17.DesignData
{
    public class RootViewModelDD
    {
        public string UserName => "sample.user@example.com";
        public string Model => "CHEMIST 503 BE GREEN";
        public string NavBarIcon => "batt2";
        public string PairButtonText => "Unpair";
        public string Logo => "../Assets/logo.png";

        public bool LoginVisible => true;
        public bool UpdateAvailable => true;
        public bool Busy => true;

        /// <summary>
        /// Writes are discarded, so Progress always reads 22.
        /// </summary>
        public int Progress { get => 22; set { } }
    }
}
