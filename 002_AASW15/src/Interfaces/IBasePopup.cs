/*
 * Describes a popup with a settable identifier that can be closed on request.
 */
namespace AASW15.Interfaces;

public interface IBasePopup
{
    public string PopupId { get; set; }
    void Close();
}
