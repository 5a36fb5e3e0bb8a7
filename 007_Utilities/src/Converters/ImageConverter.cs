/*
 * Converts System.Drawing images for WPF. The binding Convert hands the work to ImageHelpers and
 * returns an ImageSource, while the static helpers build a WPF Image control. Each helper copies
 * the source into a Bitmap, takes a GDI bitmap handle from it, wraps that handle in a BitmapSource
 * and then releases it with DeleteObject. Exceptions in the helpers are sent to ExceptionTracker
 * and turned into a null result.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;
using Gdi = System.Drawing;
using System.Windows.Media.Imaging;
using System.Windows.Interop;
using System.Windows;
using System.Windows.Controls;
using Foundation;
using System.Runtime.InteropServices;
using System.Windows.Markup;

namespace Utilities.Converters
{
    [ValueConversion(typeof(Gdi.Image), typeof(ImageSource))]
    public class ImageConverter : IValueConverter
    {
        /// <summary>
        /// GetHbitmap creates a GDI object that the garbage collector does not free, so
        /// DeleteObject releases it after CreateBitmapSourceFromHBitmap has copied the pixels.
        /// </summary>
        [DllImport("gdi32.dll")]
        public static extern bool DeleteObject(IntPtr hObject);

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return null;
            }

            // The cast throws for any non-null value that is not a System.Drawing.Image.
            return ImageHelpers.ImageSourceFromGdiImage((System.Drawing.Image)value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }

        public static Image ConvertToWPFImage(Gdi.Image gdiImage)
        {
            if (gdiImage != null)
            {
                // Copying into a Bitmap gives any Image subtype access to GetHbitmap; the
                // control's Height and Width are then set to the source's pixel dimensions.
                Gdi.Bitmap bitmapImage = new Gdi.Bitmap(gdiImage);
                Image wpfImage = WpfImageFromBitmap(bitmapImage);
                wpfImage.Height = gdiImage.Height;
                wpfImage.Width = gdiImage.Width;
                return wpfImage;
            }
            return null;
        }

        public static Image WpfImageFromBitmap(Gdi.Bitmap bitmap)
        {
            return WpfImageFromBitmap(bitmap, BitmapSizeOptions.FromEmptyOptions());
        }

        public static Image WpfImageFromWin32Image(Gdi.Image fromImage)
        {
            if (fromImage == null)
            {
                return null;
            }

            try
            {
                Gdi.Bitmap bitmap = new Gdi.Bitmap(fromImage);
                return WpfImageFromBitmap(bitmap);
            }
            catch (Exception ex)
            {
                ExceptionTracker.Send(ex);
                return null;
            }
        }

        public static Image WpfImageFromBitmap(Gdi.Bitmap bitmap, BitmapSizeOptions opt)
        {


            if (bitmap == null)
            {
                return null;
            }

            try
            {
                Image result = new Image();

                IntPtr hBitmap = bitmap.GetHbitmap();
                // IntPtr.Zero means no palette, and Int32Rect.Empty converts the whole bitmap; opt
                // controls sizing, and FromEmptyOptions keeps the source size.
                result.Source = Imaging.CreateBitmapSourceFromHBitmap(hBitmap, IntPtr.Zero, Int32Rect.Empty, opt);
                DeleteObject(hBitmap);

                return result;
            }
            catch (Exception ex)
            {
                ExceptionTracker.Send(ex);
                return null;
            }
        }
    }
}
