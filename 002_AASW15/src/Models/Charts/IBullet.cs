/*
 * Exposes a chart item's read-only description, hex colour and measurement unit, with
 * property-change notification.
 */
using System.ComponentModel;

namespace AASW15.Models.Charts;

public interface IBullet : INotifyPropertyChanged
{
    public string Description { get; }
    public string ForeColorHex { get; }
    public string MeasUnit { get; }
}
