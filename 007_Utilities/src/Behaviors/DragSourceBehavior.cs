/*
 * Lets any UIElement start a drag-and-drop of the IDragSource found in the data context of the
 * element pressed. A mouse press or touch-down records the start position and that data context.
 * Later mouse moves start the drag once the distance passes the CanvasUtilities drag threshold and
 * the source reports IsDragSource. The three fields carry this state between handlers, and
 * _isDragging blocks a second drag while one is running. Pressing Escape during the drag cancels
 * it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;
using Foundation;
using Foundation.Interfaces;
using Utilities.Canvases;

namespace Utilities.Behaviors
{
    /// <summary>
    /// Defines a drag source behavior for any UIElement.
    /// 
    /// Attach it by adding the following namespace definition:
    ///        xmlns:ob="clr-namespace:Utilities.Behaviors;assembly=Utilities"
    /// Include a DragSourceBehavior tag in the interactivity line of an element, e.g.
    ///        <AdornerDecorator.Behaviors>
    /// 	       <ob:DragSourceBehavior />
    /// 	   	</AdornerDecorator.Behaviors>
    /// 
    /// The UIElement provides data context from anywhere in its visual(?) tree.
    /// </summary>
    public class DragSourceBehavior : Behavior<UIElement>
    {
        #region Fields

        protected bool _isDragging = false;
        protected Point _initialMousePosition;
        protected IDragSource _selectedItem;

        #endregion Fields

        #region Public Methods

        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.PreviewMouseLeftButtonDown += PreviewMouseLeftButtonDown;
            AssociatedObject.PreviewMouseMove += PreviewMouseMove;
            AssociatedObject.PreviewQueryContinueDrag += PreviewQueryContinueDrag;
            AssociatedObject.PreviewTouchDown += AssociatedObject_PreviewTouchDown;
        }

        /// <summary>
        /// Touch input fills the same start state as a mouse press. OriginalSource must be a
        /// FrameworkElement, otherwise reading DataContext throws after the assertion.
        /// </summary>
        private void AssociatedObject_PreviewTouchDown(object sender, TouchEventArgs e)
        {
            _initialMousePosition = e.GetTouchPoint(AssociatedObject).Position;
            var fe = e.OriginalSource as FrameworkElement;
            TelnetLog.Assert(fe != null);
            _selectedItem = fe.DataContext as IDragSource;
        }

        /// <summary>
        /// Removes the same four handlers that OnAttached added; the null check skips this when no
        /// element is attached.
        /// </summary>
        protected override void OnDetaching()
        {
            base.OnDetaching();
            if (AssociatedObject != null)
            {
                AssociatedObject.PreviewMouseLeftButtonDown -= PreviewMouseLeftButtonDown;
                AssociatedObject.PreviewMouseMove -= PreviewMouseMove;
                AssociatedObject.PreviewQueryContinueDrag -= PreviewQueryContinueDrag;
                AssociatedObject.PreviewTouchDown -= AssociatedObject_PreviewTouchDown;
            }
        }

        /// <summary>
        /// Try to start a drag operation.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public virtual void PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A data context that is not an IDragSource leaves _selectedItem null, so moves after
            // this press never start a drag.
            _initialMousePosition = e.GetPosition(AssociatedObject);
            var fe = e.OriginalSource as FrameworkElement;
            TelnetLog.Assert(fe != null);
            _selectedItem = fe.DataContext as IDragSource;
        }

        /// <summary>
        /// Detect drag movement.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public virtual void PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (!_isDragging)
            {
                // A non-null StylusDevice lets pen or touch moves start a drag even when the left
                // button does not report pressed.
                if ((e.LeftButton == MouseButtonState.Pressed)
                    || (e.StylusDevice != null))
                {
                    this.DoDragging(e);
                }
            }
        }

        /// <summary>
        /// Called repeatedly during the drag; only Escape changes the action, otherwise the default
        /// decision stands.
        /// </summary>
        public virtual void PreviewQueryContinueDrag(object sender, QueryContinueDragEventArgs e)
        {
            if (e.EscapePressed)
            {
                e.Action = DragAction.Cancel;
            }
        }
        #endregion Public Methods

        #region Protected Methods

        protected void DoDragging(MouseEventArgs e)
        {
            try
            {
                Point currentMousePos = e.GetPosition(AssociatedObject);

                if (CanvasUtilities.IsDragMovement(currentMousePos - _initialMousePosition) && _selectedItem != null && _selectedItem.IsDragSource)
                {
                    // DragDrop.DoDragDrop returns only when the drop finishes or is cancelled, so
                    // _isDragging stays true for the whole operation and is reset after it.
                    _isDragging = true;
                    DragDrop.DoDragDrop(AssociatedObject, _selectedItem.ProvideDataObject(), DragDropEffects.All);
                    _isDragging = false;
                }
            }
            catch (Exception ex)
            {
                // Exceptions are reported and swallowed. If DoDragDrop throws, _isDragging is
                // cleared so later drags can start.
                _isDragging = false;
                ExceptionTracker.Send(ex);
            }
        }

        #endregion Protected Methods
    }
}
