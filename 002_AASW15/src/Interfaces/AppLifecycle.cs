/*
 * Keeps one session reference. Init stores a session only while none is held, and KeepAlive logs
 * the held session and then clears it. HasSession reports whether a session is held, and
 * KeepScreenOn always sets the display's keep-on flag and returns true.
 */
using AASW15.Services;
using Microsoft.Maui.Devices;
using MITEVEX.Utility.Core;

namespace AASW15.Interfaces
{
  public class AppLifecycle : IAppLifecycle
  {
    private ISessionService _Session;

    public AppLifecycle(ISessionService session) => this._Session = session;

    public void Init(ISessionService session)
    {
      if (this._Session != null)
        return;
      Logger.I($"Init={session}");
      this._Session = session;
    }

    public void KeepAlive()
    {
      Logger.I($"KeepAlive={this._Session}");
      this._Session = null;
    }

    public bool KeepScreenOn()
    {
      bool keepOn = true;
      DeviceDisplay.KeepScreenOn = keepOn;
      return keepOn;
    }

    public bool HasSession() => this._Session != null;
  }

}
