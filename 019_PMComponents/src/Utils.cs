using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace PMComponents
{
    /// <summary>
    /// Drawing helpers of the rack and speaker builders.
    /// </summary>
    public static class Utils
    {
        /// <summary>
        /// A frozen 96 dpi snapshot of the element at its laid-out size.
        /// </summary>
        public static BitmapSource RenderToBitmap(FrameworkElement element)
        {
            var bitmap = new RenderTargetBitmap(Math.Max(1, (int)Math.Ceiling(element.ActualWidth)),
                Math.Max(1, (int)Math.Ceiling(element.ActualHeight)), 96d, 96d, PixelFormats.Pbgra32);
            bitmap.Render(element);
            bitmap.Freeze();
            return bitmap;
        }
    }
}
