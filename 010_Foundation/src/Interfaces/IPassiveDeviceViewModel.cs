/*
 * Device view model with change notification, rotated-image and monitor flags, and a SetupImage
 * call.
 */
namespace Foundation.Interfaces
{
    public interface IPassiveDeviceViewModel : Caliburn.Micro.INotifyPropertyChangedEx, IDeviceViewModel
    {
        bool HasRotatedImage { get; set; }
        bool IsMonitor { get; set; }
        void SetupImage();
    }
}
