/*
 * Tracks a set of level meters drawn into a shared bitmap, and works out for each meter the strip
 * of pixels that changed since the last draw. The outer view model builds a PMQMeterBitmap and
 * asks it to create each MeterMapItem. It keeps those items so Dispose can release them, and it
 * registers itself in a static list guarded by LockObject. Each MeterMapItem prebuilds one row of
 * foreground pixels and one row of background pixels. CalcDirtyRegion compares the current
 * position with the last drawn length and returns the band to paint, the bytes for it and the
 * signed change. ShowMeterMap swaps those rows between the online colors and transparent, then
 * raises VisibilityChanged.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;
using Components;
using Foundation.Interfaces;
using TELTANEX.VALRIBEX.Storage;

namespace PMControls.ViewModels
{
    /// <summary>
    /// Paging Control Meter Mapping Viewmodel
    /// </summary>
    public class QMeterMapViewModel : IDisposable
    {
        /// <summary>
        /// A meter is vertical, with its length along Size.Height, unless the model is stacked on
        /// end; then it is horizontal, with its length along Size.Width. The drawn length along
        /// that axis is kept in _height.
        /// </summary>
        public class MeterMapItem : QSubrangedViewModel
        {
            public delegate void MeterVisibilityChangedHandler(MeterMapItem meter);
            /// <summary>
            /// Scratch buffer one row long (Size.Width pixels). CalcDirtyRegion copies the row to
            /// paint into it and hands it to the caller, so its contents change on each call.
            /// </summary>
            private byte[] _pixels;
            private readonly int _pixelRowLength;
            private readonly int _bytesPerPixel;
            private Color _foreground;
            private Color _background;
            private byte[] _rowForeground;
            private byte[] _rowBackground;
            /// <summary>
            /// Set once in the static constructor to the components of Colors.Transparent, so
            /// offline rows are fully transparent.
            /// </summary>
            private static readonly Color OfflineColor;
            
            public event MeterVisibilityChangedHandler VisibilityChanged;

            private readonly bool _isGsoe;
            private readonly bool _isLeftOrientation;

            /// <summary>
            /// -1 means nothing has been drawn yet, which forces the first CalcDirtyRegion call
            /// into a full redraw.
            /// </summary>
            private int _height = -1;

            public MeterMapItem(CircuitableGriddedNodeCollection model, Point location, Size size,
                                int bytesPerPixel, Color foreground, Color background, int bandpassIndex, IQSubrangedModel submodel)
                : base(submodel)
            {
                _location = location;
                _isGsoe = model.IsStackedOnEnd;
                _isLeftOrientation = model.IsLeftSide;
                _size = size;
                BandpassIndex = bandpassIndex;

                _foreground = foreground;
                _background = background;
                OnlineForeground = foreground;
                OnlineBackground = background;
                _bytesPerPixel = bytesPerPixel;
                _pixelRowLength = (int) _size.Width;
                // All three buffers hold one row; for example, a 20-pixel-wide meter at 4 bytes
                // per pixel gets 80-byte rows.
                int l = _pixelRowLength*_bytesPerPixel;
                _pixels = new byte[l];
                _rowForeground = new byte[l];
                _rowBackground = new byte[l];

                // Each pixel is written in B, G, R, A byte order, starting at i * bytesPerPixel.
                for (int i = 0; i < _pixelRowLength; i++)
                {
                    int j = i*_bytesPerPixel;

                    _rowForeground[j++] = _foreground.B;
                    _rowForeground[j++] = _foreground.G;
                    _rowForeground[j++] = _foreground.R;
                    _rowForeground[j] = _foreground.A;

                    j = i*_bytesPerPixel;
                    _rowBackground[j++] = _background.B;
                    _rowBackground[j++] = _background.G;
                    _rowBackground[j++] = _background.R;
                    _rowBackground[j] = _background.A;
                }

                // Makes the first CalcDirtyRegion call reset the whole meter, whatever
                // redrawWholeMeter says.
                RedrawMeter = true;
            }

            public override void Dispose() {
                _pixels = null;
                _rowForeground = null;
                _rowBackground = null;
                base.Dispose();
            }


            public Color OnlineForeground { get; set; }
            public bool RedrawMeter { get; set; }
            public Color OnlineBackground { get; set; }

            static MeterMapItem()
            {
                OfflineColor = Color.FromArgb(Colors.Transparent.A, Colors.Transparent.R, Colors.Transparent.G,
                                              Colors.Transparent.B);
            }

            /// <summary>
            /// Switches the meters foreground and background colors
            /// to the on or off color of the meter.
            /// </summary>
            /// <param name="showMeter">Switch to the on or off state of the meter</param>
            public void ShowMeterMap(bool showMeter)
            {
                if (showMeter)
                {
                    _foreground = OnlineForeground;
                    _background = OnlineBackground;
                }
                else
                {
                    _foreground = OfflineColor;
                    _background = OfflineColor;
                }

                // Only the prebuilt rows change here; pixels already in the bitmap keep their old
                // color until a later band is painted over them.
                for (int i = 0; i < _pixelRowLength; i++)
                {
                    int j = i*_bytesPerPixel;

                    _rowForeground[j++] = _foreground.B;
                    _rowForeground[j++] = _foreground.G;
                    _rowForeground[j++] = _foreground.R;
                    _rowForeground[j] = _foreground.A;

                    j = i*_bytesPerPixel;
                    _rowBackground[j++] = _background.B;
                    _rowBackground[j++] = _background.G;
                    _rowBackground[j++] = _background.R;
                    _rowBackground[j] = _background.A;
                }

                if (VisibilityChanged != null)
                {
                    VisibilityChanged(this);
                }
            }

            public int BandpassIndex { get; private set; }

            protected override void AssessMixedState()
            {
            }

            protected override void AssessControlAttachMode()
            {
            }

            /// <summary>
            /// Returns the signed change in drawn length, plus the rectangle and source bytes for
            /// that band. A positive result means the bar grew and is painted with the foreground
            /// row; a negative one means it shrank and is painted with the background row; 0 means
            /// nothing to paint.
            /// </summary>
            public int CalcDirtyRegion(out Int32Rect rect, out byte[] pixels, out int pixelByteCount, out int stride, bool redrawWholeMeter)
            {
                if(RedrawMeter)
                    redrawWholeMeter = true;

                int delta;

                int len = _isGsoe ? (int)_size.Width : (int)_size.Height;

                // A full redraw paints the whole length with the background and leaves _height at
                // 0, so later calls grow the bar from empty. With len 100, delta is -100, offset
                // is 0 and the rectangle covers all 100 pixels.
                if (_height == -1 || redrawWholeMeter)
                {
                    _height = len;
                    delta = -_height;

                    RedrawMeter = false;
                }
                else
                {
                    // The relative position is scaled by the meter length and rounded; for
                    // example, 0.5 of a 100-pixel meter gives 50, so a bar at 30 yields delta 20.
                    int newHeight = (int)Math.Round(UnitPositionToRelativePosition(Position) * len);
                    delta = newHeight - _height;
                }
                
                if (delta == 0)
                {
                    rect = Int32Rect.Empty;
                    pixels = null;
                    pixelByteCount = 0;
                    stride = 0;
                    return 0;
                }

                // A horizontal meter changes a band of |delta| columns across its full height; a
                // vertical one changes |delta| full-width rows. Stride is the byte width of one
                // row of that band.
                stride = _bytesPerPixel * (_isGsoe ? Math.Abs(delta) : _pixelRowLength);
                pixelByteCount = stride * (_isGsoe ? (int)_size.Height : Math.Abs(delta));

                pixels = _pixels;

                byte[] pixelRow = delta > 0 ? _rowForeground : _rowBackground;
                // Offsets are measured so the filled part sits at the high end. With len 100,
                // growing from 30 to 50 gives offset 50 and a band over 50..70; shrinking from 50
                // to 30 gives the same band, painted with the background row.
                int offset = delta > 0 ? len - (_height + delta) : len - _height;
                int deltaTotal = Math.Abs(delta);

                if (_isGsoe)
                {
                    if (!_isLeftOrientation)
                    {
                        // Mirrors the band for horizontal meters that are not left-oriented: the
                        // 50..70 band becomes 30..50, so the bar grows from x = 0.
                        offset = len - offset - deltaTotal;
                    }

                    rect = new Int32Rect(offset, 0, deltaTotal, (int)_size.Height);
                }
                else
                    rect = new Int32Rect(0, offset, _pixelRowLength, deltaTotal);

                // Only the first stride bytes of the scratch buffer are written, taken from the
                // start of the chosen row.
                Buffer.BlockCopy(pixelRow, 0, pixels, 0, stride);

                // Records the new drawn length so the next call measures its delta from here.
                _height += delta;
                return delta;
            }
        }

        /// <summary>
        /// Every live instance: added in the constructor and removed in Dispose, both under
        /// LockObject.
        /// </summary>
        private static readonly List<QMeterMapViewModel> Models = new List<QMeterMapViewModel>();
        private readonly List<MeterMapItem> _meters = new List<MeterMapItem>();
        private FrameworkElement _map;
        private static readonly Color alphaBlack = Color.FromArgb(0, 0, 0, 0);

        /// <summary>
        /// Also held while Dispose tears down the bitmap and the meters.
        /// </summary>
        public static object LockObject = new object();

        public QMeterMapViewModel(int pixelWidth, int pixelHeight, Uri imageSource, Color background)
        {
            var dispatcherService = new DispatcherTimerSharingService();

            // The bitmap does the drawing; meters are created through it in AddMeter.
            var map = new PMQMeterBitmap(dispatcherService, pixelWidth, pixelHeight, background);
            
            _map = map;

            lock (LockObject)
            {
                Models.Add(this);
            }
        }

        public void Dispose()
        {
            lock (LockObject)
            {
                Models.Remove(this);

                if (_map != null)
                {
                    (_map as PMQMeterBitmap).Dispose();
                    _map = null;
                }

                // Meters created by AddMeter belong to this view model and are disposed with it.
                foreach (MeterMapItem meter in _meters)
                {
                    meter.Dispose();
                }

                _meters.Clear();
            }
        }

        public FrameworkElement Map
        {
            get { return _map; }
        }

        public List<MeterMapItem> Meters
        {
            get { return _meters; }
        }


        public QSubrangedViewModel AddMeter(CircuitableGriddedNodeCollection model, Point location, Size size, Color foreground, Color background, int bandpassIndex)
        {
            // Needs the bitmap, so this works only before Dispose clears _map.
            var map = _map as PMQMeterBitmap;
            MeterMapItem meter = map.AddMeter(model, location, size, foreground, background, bandpassIndex);
            _meters.Add(meter);

            return meter;
        }
    }
}
