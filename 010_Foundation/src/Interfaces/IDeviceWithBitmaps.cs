namespace Foundation.Interfaces
{
    /// <summary>
    /// A device model that supplies its pictures: normal, alternate and rotated.
    /// </summary>
    public interface IDeviceWithBitmaps
    {
        System.Windows.Media.ImageSource ItemBitmapSource { get; }
        System.Windows.Media.ImageSource ItemAlternateBitmapSource { get; }
        System.Windows.Media.ImageSource ItemRotatedBitmapSource { get; }
        System.Drawing.Image ItemAlternateImage { get; }
    }
}
