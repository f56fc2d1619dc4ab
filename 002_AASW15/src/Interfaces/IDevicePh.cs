namespace AASW15.Interfaces;

/// <summary>
/// The device handed to IUIDialog.InitApiService; the desktop program passes none.
/// </summary>
public interface IDevicePh
{
}
