namespace Foundation.Interfaces
{
    public interface IPassiveDeviceViewModel : Caliburn.Micro.INotifyPropertyChangedEx
    {
        bool HasRotatedImage { get; set; }
        void SetupImage();
    }
}
