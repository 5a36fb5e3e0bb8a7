using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Explorer
{
    /// <summary>
    /// The explorer icon cache. Caches tiled brushes used to represent icons in Explorer.
    /// </summary>
    public sealed class ExplorerIconCache
        : System.Collections.Generic.Dictionary<int, System.Windows.Media.Brush>
    {
        internal const int EXPLORER_TILE_SIZE = 16;

        internal const string ICON_FILE_PATH = "Resources/ExplorerIcons.png";

        public ExplorerIconCache(int numberOfIcons)
        {
            // This makes WPF resolve a relative URI into the correct assembly (and in the case
            // of a library, ensures that we'll load the one from the program assembly rather than some
            // other Explorer library we happen to be linked into...)
            string iconUriText = string.Format("pack://application:,,,/PMShell;component/{0}", ICON_FILE_PATH);
            BitmapImage iconImageSource = new BitmapImage(new Uri(iconUriText, UriKind.Absolute));

            for (int i = 0; i < numberOfIcons; ++i)
            {
                ImageBrush explorerIcon = new ImageBrush(iconImageSource);
                // Icons sit side by side in one horizontal strip of 16-pixel tiles, so icon i
                // starts at x = 16 * i; for example, icon 29 starts at x 464.
                explorerIcon.Viewbox = new Rect(i * EXPLORER_TILE_SIZE, 0, EXPLORER_TILE_SIZE, EXPLORER_TILE_SIZE);
                explorerIcon.ViewboxUnits = BrushMappingMode.Absolute;
                explorerIcon.Stretch = Stretch.None;
                this.Add(i, explorerIcon);
            }
        }
    }
}
