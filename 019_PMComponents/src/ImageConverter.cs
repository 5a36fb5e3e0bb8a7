/*
 * Converts a GDI+ image to a WPF Image by copying it into a Bitmap, then sizes the result to the
 * source's width and height.
 */
using System.Windows.Controls;

using gdi = System.Drawing;
using wpf = System.Windows.Controls;

namespace PMComponents
{
    public class ImageConverter
    {
        public static wpf.Image ConvertToWPFImage(gdi.Image gdiImage)
        {
            var bmp = new gdi.Bitmap(gdiImage);
            var img = Utilities.Converters.ImageConverter.WpfImageFromBitmap(bmp);
            img.Height = gdiImage.Height;
            img.Width = gdiImage.Width;
            return img;

        }
    }
}
