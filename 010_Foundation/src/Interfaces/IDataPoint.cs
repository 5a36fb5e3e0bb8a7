/*
 * Declares a point with settable float X and Y and a blanked flag, raising INotifyPropertyChanged
 * notifications.
 */
using System.ComponentModel;
using Foundation.Interfaces.Panels;

namespace Foundation.Interfaces
{
    public interface IDataPoint 
        : INotifyPropertyChanged
    {
        float Y { get; set; }
        float X { get; set; }
        bool IsBlanked { get; set; }
    }
}
