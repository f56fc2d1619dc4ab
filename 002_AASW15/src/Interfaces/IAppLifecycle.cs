/*
 * Declares the platform lifecycle hooks: set up with a session, keep alive, keep the screen on,
 * and check for a session.
 */
using AASW15.Services;

namespace AASW15.Interfaces;

public interface IAppLifecycle
{
    void Init(ISessionService session);
    void KeepAlive();
    bool KeepScreenOn();

    bool HasSession();
}
