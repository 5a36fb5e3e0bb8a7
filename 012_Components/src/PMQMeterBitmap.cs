/*
 * Renders a set of meter items into one fixed-size bitmap that the base class draws on a worker
 * thread. AddMeter registers each meter in a local list and also in the base class's drawing list,
 * and the base calls Draw once per meter on each tick. The first instance that sees an empty
 * DispatcherTimerSharingService creates the worker dispatcher and timer and stores them there;
 * later instances sharing that service reuse them. Dispose hands the base cleanup to the worker
 * dispatcher and then releases the meters this class created.
 */
using PMControls.ViewModels;
using GraphicsPlayground;
using Utilities;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using TELTANEX.VALRIBEX.Storage;

namespace Components
{
    public class PMQMeterBitmap 
        : PMSeparatelyThreadedBitmapMeters
    {
        DispatcherTimerSharingService _dispatcherSharingService;

        /// <summary>
        /// Used for AddMeter's duplicate check and for Dispose. The same items are also handed to
        /// the base class through AddMeters.
        /// </summary>
        List<QMeterMapViewModel.MeterMapItem> _meters = new List<QMeterMapViewModel.MeterMapItem>();

        int _pixelWidth;
        int _pixelHeight;
        int _bytesPerPixel;

        public PMQMeterBitmap(DispatcherTimerSharingService dispatcherSharingService, int pixelWidth, int pixelHeight, Color backGround)
            : base()
        {
            _dispatcherSharingService = dispatcherSharingService;
            _pixelHeight = pixelHeight;
            _pixelWidth = pixelWidth;

            this.TurnAutoRefreshOff();
        }

        /// <summary>
        /// A meter whose Location equals one already added is returned as it is. The other
        /// arguments are then ignored, and no second item or event subscription is created.
        /// </summary>
        public QMeterMapViewModel.MeterMapItem AddMeter(CircuitableGriddedNodeCollection model, Point location, Size size, Color foreground, Color background, int bandpassIndex)
        {
            QMeterMapViewModel.MeterMapItem meterMap;
            if ((meterMap = _meters.Find(meter => meter.Location.Equals(location))) != null)
            {
                return meterMap;
            }

            QSubrangedModel meterModel = new QSubrangedModel();
            meterMap = new QMeterMapViewModel.MeterMapItem(model, location, size, 4, foreground, background, bandpassIndex, meterModel);
            meterMap.VisibilityChanged += meter_VisibilityChanged;
            _meters.Add(meterMap);
            AddMeters(meterMap);
            return meterMap;
        }

        private void meter_VisibilityChanged(QMeterMapViewModel.MeterMapItem meter)
        {
            // By setting the meter to "redraw", we signal to the logic that the next cycle should draw the meter
            // regardless of whether its values have changed (that is, we're "forcing" the backbuffer with this one)
            meter.RedrawMeter = true;
        }

        /// <summary>
        /// The first instance asks for a new dispatcher and fills the service through
        /// NewDispatcherAndTimerAreFinished. Later instances see IsDispatcherAlreadyCreated and
        /// share that same dispatcher and timer.
        /// </summary>
        protected override void DecideHowToGetOurDispatcher(IDispatcherChoices choices)
        {
            if (_dispatcherSharingService != null && _dispatcherSharingService.IsDispatcherAlreadyCreated)
                choices.UseExistingDispatcher(_dispatcherSharingService.SharedDispatcher, _dispatcherSharingService.SharedTimer);
            else
                choices.CreateNewDispatcherWithNotification(NewDispatcherAndTimerAreFinished);
        }

        private void NewDispatcherAndTimerAreFinished(Dispatcher dispatcher, DispatcherTimer timer)
        {
            _dispatcherSharingService.ProvideDispatcher(dispatcher, timer);
        }

        /// <summary>
        /// The bitmap always gets the constructor's pixel size and a multiplier of 1, which the
        /// base class turns into 96 DPI.
        /// </summary>
        protected override void SetNewBitmapPositionAndSizeIfNeeded(Action<int, int, double> setBitmapSizeAndResolution)
        {
            setBitmapSizeAndResolution(_pixelWidth, _pixelHeight, 1);
        }

        private Int32Rect DrawMeterIntoBackBuffer(QMeterMapViewModel.MeterMapItem meter, bool redrawWholeMeter, int bytesPerPixel, IntPtr backBufferPointer)
        {
            _bytesPerPixel = bytesPerPixel;
            Int32Rect dirtyRegion;
            byte[] bytesToWrite;
            int heightInPixelsCountToDraw;
            int widthInBytesCountToDraw;

            var backBufferPtr = backBufferPointer;

            // CalcDirtyRegion returns the region relative to the meter, along with the bytes and
            // counts to copy. A zero length means there is nothing to write, so the region is
            // returned without being shifted.
            int bufferLength = meter.CalcDirtyRegion(out dirtyRegion, out bytesToWrite, out heightInPixelsCountToDraw, out widthInBytesCountToDraw, redrawWholeMeter);
            var backBufferStride = _pixelWidth * _bytesPerPixel;

            if (bufferLength == 0)
                return dirtyRegion;

            //Copy the buffer line by line.
            int startOfDirtyRegion = (int)meter.Location.Y * backBufferStride
                + (int)meter.Location.X * _bytesPerPixel
                + dirtyRegion.Y * backBufferStride
                + dirtyRegion.X * _bytesPerPixel;
            // The offset adds the meter's location and the region's origin, each as row times
            // stride plus column times bytes per pixel. With width 200 and 4 bytes per pixel the
            // stride is 800, so a meter at (10,20) with a region at (2,3) starts at
            // 20*800+10*4+3*800+2*4 = 18448.
            var pBackBuffer = IntPtr.Add(backBufferPtr, startOfDirtyRegion);
            var copied = 0;
            do
            {
                Marshal.Copy(bytesToWrite, 0, pBackBuffer, widthInBytesCountToDraw);
                pBackBuffer += backBufferStride;
                copied += widthInBytesCountToDraw;
            }
            while (copied < heightInPixelsCountToDraw);

            // The region is shifted into bitmap coordinates before the base adds it as a dirty
            // rect; in the example above it becomes (12,23).
            dirtyRegion.X += (int)meter.Location.X;
            dirtyRegion.Y += (int)meter.Location.Y;
            return dirtyRegion;
        }

        protected override Int32Rect Draw(IntPtr backBufferPointer, int backBufferStride, int bytesPerPixel, QMeterMapViewModel.MeterMapItem meter)
        {
            var dirtyRegion = new Int32Rect();
            // A null meter yields an all-zero rect. That equals Int32Rect.Empty, so the base tick
            // adds no dirty rect for it.
            if (meter == null)
                return dirtyRegion;

            dirtyRegion = DrawMeterIntoBackBuffer(meter, false, bytesPerPixel, backBufferPointer);
            return dirtyRegion;
        }

        public override void Dispose()
        {
            // because we're on a different thread, I have to give the dispatcher a chance to Dispose itself before I do
            if (WorkerDispatcher != null)
                WorkerDispatcher.BeginInvoke(new Action(base.Dispose));

            if (_meters != null)
            {
                foreach (var meter in _meters)
                {
                    // Unhooking before disposal means the meter no longer references this bitmap
                    // through its event.
                    meter.VisibilityChanged -= meter_VisibilityChanged;
                    meter.Dispose();
                }
                _meters.Clear();
            }
        }
    }
}
