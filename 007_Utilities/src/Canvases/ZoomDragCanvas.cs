using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Threading;

namespace Utilities.Canvases
{
    /// <summary>
    /// The selection canvas of a design surface that hands itself to its surface when loaded
    /// and passes drags and drops to it; what is dragged over it is shown in a drag adorner that
    /// follows the pointer.
    /// </summary>
    public class ZoomDragCanvas : SelectionCanvas
    {
        private readonly List<ContentAdorner> _dragAdorners = new List<ContentAdorner>();

        public ZoomDragCanvas()
        {
            AllowDrop = true;
            Loaded += (s, e) =>
            {
                if (Surface != null)
                    Surface.InitializeZoomDragCanvas(this);
            };
        }

        /// <summary>
        /// The adorner of the drag in progress (the latest), or null when nothing is dragged.
        /// </summary>
        public ContentAdorner GetTopMostDragAdorner()
        {
            return _dragAdorners.LastOrDefault();
        }

        protected override void OnDragEnter(DragEventArgs e)
        {
            base.OnDragEnter(e);
            if (Surface != null)
                Surface.HandleDragEnter(e);
            AdornerLayer layer = AdornerLayer.GetAdornerLayer(this);
            if (layer == null)
                return;
            var adorner = new ContentAdorner(this, null) { Location = e.GetPosition(this) };
            layer.Add(adorner);
            _dragAdorners.Add(adorner);
        }

        protected override void OnDragOver(DragEventArgs e)
        {
            base.OnDragOver(e);
            var adorner = GetTopMostDragAdorner();
            if (adorner != null)
                adorner.Location = e.GetPosition(this);
            if (Surface != null)
                Surface.HandleDragOver(e);
        }

        protected override void OnDragLeave(DragEventArgs e)
        {
            base.OnDragLeave(e);
            RemoveDragAdorners();
        }

        protected override void OnDrop(DragEventArgs e)
        {
            base.OnDrop(e);
            var adorner = GetTopMostDragAdorner();
            if (adorner != null)
                adorner.Location = e.GetPosition(this);
            if (Surface != null)
                Surface.HandleDrop(e);
            // The drop handlers read the adorner's location, so it goes once they are done.
            Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(RemoveDragAdorners));
        }

        private void RemoveDragAdorners()
        {
            AdornerLayer layer = AdornerLayer.GetAdornerLayer(this);
            foreach (var adorner in _dragAdorners)
            {
                if (layer != null)
                    layer.Remove(adorner);
            }
            _dragAdorners.Clear();
        }
    }
}
