using System.Windows.Media;

namespace Utilities
{
    /// <summary>
    /// Shared frozen brushes for dialogs drawn in the program's own colours (white text on a dark
    /// background).
    /// </summary>
    public static class CustomBrushes
    {
        public static readonly Brush DarkBackground = CreateFrozenBrush(Color.FromRgb(0x33, 0x33, 0x33));

        private static Brush CreateFrozenBrush(Color color)
        {
            var brush = new SolidColorBrush(color);
            brush.Freeze();
            return brush;
        }
    }
}
