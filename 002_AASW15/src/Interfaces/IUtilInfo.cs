namespace AASW15.Interfaces;

/// <summary>
/// The underlying type is int, with Android = 0, iOS = 1 and Windows = 2 implicitly, so reordering
/// renumbers them.
/// </summary>
public enum e_RuntimePlatform : int
{
    Android,
    iOS,
    Windows,
    // Alias names used by the desktop program for the same platform.
    WINDOWS = Windows,
    WinUI = Windows
}

public interface IUtilInfo
{


    string GetVersionNumber();
    string GetBuildNumber();

    int NavigationBarHeight { get; }
    e_RuntimePlatform RuntimePlatform { get; }
    string RuntimePlatformVersion { get; }
    bool Windows7TLSBug { get; }
}
