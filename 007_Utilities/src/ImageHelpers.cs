using System.IO;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Gdi = System.Drawing;

namespace Utilities
{
    /// <summary>
    /// Moves images between GDI+ (WinForms) and WPF, and to and from PNG bytes.
    /// </summary>
    public static class ImageHelpers
    {
        /// <summary>
        /// A frozen WPF copy of a GDI+ image, or null for null.
        /// </summary>
        public static ImageSource ImageSourceFromGdiImage(this Gdi.Image image)
        {
            if (image == null)
            {
                return null;
            }
            using (var stream = new MemoryStream())
            {
                image.Save(stream, Gdi.Imaging.ImageFormat.Png);
                return ImageFromBuffer(stream.ToArray(), true);
            }
        }

        public static Gdi.Bitmap GdiBitmapFromWpfBitmap(BitmapSource bitmap)
        {
            using (var stream = new MemoryStream(BufferFromImage(bitmap)))
            {
                // The GDI+ bitmap needs its stream for its whole life, so it is copied out.
                return new Gdi.Bitmap(Gdi.Image.FromStream(stream));
            }
        }

        /// <summary>
        /// The image as PNG bytes.
        /// </summary>
        public static byte[] BufferFromImage(BitmapSource image)
        {
            var encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(image));
            using (var stream = new MemoryStream())
            {
                encoder.Save(stream);
                return stream.ToArray();
            }
        }

        /// <summary>
        /// Decodes an image from its encoded bytes; frozen, it can be used on any thread.
        /// </summary>
        public static BitmapSource ImageFromBuffer(byte[] buffer, bool freeze)
        {
            var image = new BitmapImage();
            using (var stream = new MemoryStream(buffer))
            {
                image.BeginInit();
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.StreamSource = stream;
                image.EndInit();
            }
            if (freeze)
            {
                image.Freeze();
            }
            return image;
        }
    }
}
