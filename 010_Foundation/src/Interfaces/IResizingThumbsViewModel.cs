using System;
using System.Windows.Controls.Primitives;

namespace Foundation.Interfaces
{
    /// <summary>
    /// The resize thumbs around a selected object: whether they may be used, and their drags.
    /// </summary>
    public interface IResizingThumbsViewModel
    {
        bool CanResize { get; }
        void OnThumbDragStarted(object source, EventArgs e);
        void OnThumbDragged(object source, DragDeltaEventArgs e);
        void OnThumbDragCompleted(object source, DragCompletedEventArgs e);
    }
}
