using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Foundation.Enumerations;

namespace Storage.Explorer
{
    /// <summary>
    /// One icon brush per link type, cut from a strip of 16-pixel tiles: the state variable link
    /// types first, then the object link types. Brushes are made on first use.
    /// </summary>
    public sealed class LinkIconCache
    {
        private const int TILE_SIZE = 16;
        private const string ICON_URI = "pack://application:,,,/PMShell;component/Resources/LinkIcons.png";
        private readonly Dictionary<int, Brush> _brushes = new Dictionary<int, Brush>();
        private BitmapImage _strip;

        public Brush this[StateVariableLinkTypes linkType]
        {
            get { return GetBrush((int)linkType); }
        }

        public Brush this[ObjectLinkTypes linkType]
        {
            get { return GetBrush(Enum.GetValues(typeof(StateVariableLinkTypes)).Length + (int)linkType); }
        }

        private Brush GetBrush(int index)
        {
            Brush brush;
            if (!_brushes.TryGetValue(index, out brush))
            {
                if (_strip == null)
                {
                    _strip = new BitmapImage(new Uri(ICON_URI, UriKind.Absolute));
                }

                brush = new ImageBrush(_strip)
                {
                    Viewbox = new Rect(index * TILE_SIZE, 0, TILE_SIZE, TILE_SIZE),
                    ViewboxUnits = BrushMappingMode.Absolute,
                    Stretch = Stretch.None
                };
                _brushes.Add(index, brush);
            }

            return brush;
        }
    }
}
