// Stand-in for MvvmCross (not served here): the static entry point to the IoC container.
namespace MvvmCross
{
    using MvvmCross.IoC;

    public static class Mvx
    {
        private static IMvxIoCProvider _IoCProvider;

        /// <summary>
        /// The container of the running program; MvxSetup sets it, and a first read creates one.
        /// </summary>
        public static IMvxIoCProvider IoCProvider
        {
            get
            {
                if (_IoCProvider == null)
                    _IoCProvider = new MvxIoCProvider();
                return _IoCProvider;
            }
            set { _IoCProvider = value; }
        }
    }
}
