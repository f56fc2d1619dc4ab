/*
 * Implements the app lifecycle contract with do-nothing keep-alive and init, always asks to keep
 * the screen on, and reports no session.
 */
using AASW15.Interfaces;
using AASW15.Services;

namespace AASW17.Interfaces
{
    public class AppLifecycle : IAppLifecycle
    {
        public void KeepAlive()
        {
        }

        public void Init(ISessionService session)
        {
        }

        public bool KeepScreenOn()
        {
            return true;
        }

        public bool HasSession()
        {
            return false;
        }
    }
}
