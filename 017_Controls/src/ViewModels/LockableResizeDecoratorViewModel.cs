/*
 * Resize decorator that can keep a width to height ratio, either when LockAspectRatio is set or
 * while Shift alone is held. Drag start stores the ratio of the initial size and the cursor's
 * screen position. While the ratio is kept, each drag event ignores the thumb delta and converts
 * the cursor's total travel since the start into surface units. It then maps the thumb name to
 * signed deltas and edge flags for InternalApplyResize and calls Update; otherwise the base class
 * handles the drag.
 */
#region Using Directives

using System;
using System.Drawing;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Utilities;
using Utilities.Canvases;
using Foundation;
using Foundation.Interfaces;

using Point = System.Drawing.Point;

#endregion

namespace Controls.ViewModels
{
    public class LockableResizeDecoratorViewModel<K> : ResizeDecoratorViewModel<K> where K : IEquatable<K>
    {
        #region Private Fields

        private double _aspectRatio;
        private System.Drawing.Point dragStartLocation;
        private bool _lockAspectRatio;

        #endregion

        #region Constructors

	    public LockableResizeDecoratorViewModel(IResizableObject viewModel, IGridInfo grid, ISurface surface, K key, IViewModelUndoStore undoStore)
            : base(viewModel, grid, surface, key, undoStore)
        {
            _lockAspectRatio = false;
        }

        #endregion

        #region Public Properties
        public bool LockAspectRatio
        {
            get
            {
                return _lockAspectRatio;
            }

            set
            {
                _lockAspectRatio = value;
            }
        }

        public bool IsShiftKeyPressed
        {
            get
            {
                // Equality means Shift combined with any other modifier, such as Ctrl, does not
                // count.
                return Keyboard.Modifiers == ModifierKeys.Shift;
            }
        }

        public virtual bool MaintainAspectRatio
        {
            get
            {
                return LockAspectRatio || IsShiftKeyPressed;
            }
        }

        #endregion

        #region Event Handlers

        public override void OnThumbDragStarted(object source, EventArgs e)
        {
            base.OnThumbDragStarted(source, e);

            // For an initial size of 200 by 100 the ratio is 2.0.
            _aspectRatio = _initialViewModelSize.Width / _initialViewModelSize.Height;

            // Save the point in real world coordinates at the start of the drag.  
            // Dragging operations within the Grouping use mouse coordinates dirrectly because 
            // Group decorators apply drag changes to all selected items, regardless of what thumb 
            // received the initial drag.

            dragStartLocation = System.Windows.Forms.Cursor.Position;
        }

        public override void OnThumbDragged(object source, DragDeltaEventArgs e)
        {
            if(!MaintainAspectRatio)
            {
                base.OnThumbDragged(source, e);
                return;
            }

            // Convert pixels to real world measurements and apply the scale as necessary.  
            System.Drawing.Point mousePosition = System.Windows.Forms.Cursor.Position;
            // Dividing by the surface scale turns pixels into surface units, so 30 pixels at scale
            // 1.5 gives 20. The travel is measured from the drag start, not from the previous
            // event.
            double deltaX = (mousePosition.X - dragStartLocation.X) / _surface.Scale;
            double deltaY = (mousePosition.Y - dragStartLocation.Y) / _surface.Scale;

            Thumb draggedThumb = source as Thumb;

		    // A source that is not a Thumb changes nothing and skips Update.
		    if(draggedThumb != null)
		    {
                // Moving toward the west or north must grow the object, so those deltas are
                // negated. Thumbs on the left or top edge also pass flags so that the location
                // shifts. A name that matches no case applies nothing but still reaches Update.
                switch (draggedThumb.Name)
                {
                    case "North":
                        InternalApplyResize(0, -deltaY, false, true);
                        break;
                    case "East":
                        InternalApplyResize(deltaX, 0, false);
                        break;
                    case "South":
                        InternalApplyResize(0, deltaY);
                        break;
                    case "West":
                        InternalApplyResize(-deltaX, 0, true);
                        break;
                    case "Northeast":
                        InternalApplyResize(deltaX, -deltaY, false, true);
                        break;
                    case "Northwest":
                        InternalApplyResize(-deltaX, -deltaY, true, true);
                        break;
                    case "Southeast":
                        InternalApplyResize(deltaX, deltaY);
                        break;
                    case "Southwest":
                        InternalApplyResize(-deltaX, deltaY, true);
                        break;
                }

                Update();
            }
        }

        #endregion

        #region Private Methods
        /// <summary>
        /// Deltas are totals measured against the initial size and location, so each call works out
        /// the result from the drag start instead of adding to the previous one.
        /// </summary>
        private void InternalApplyResize(double deltaX, double deltaY, bool isLeftThumb = false, bool isTopThumb = false)
        {
            // Only one dimension is necessary when that dimension is greater than the other(would cause distortion)... 
            // populate the smaller dimension based on the aspect ratio and the larger dimension.
            if (Math.Abs(deltaX) > Math.Abs(deltaY) && _aspectRatio != 0.0)
            {
                // With ratio 2.0, deltaX 40 and deltaY 10, deltaX dominates and deltaY becomes 20,
                // which turns 200 by 100 into 240 by 120. The else branch also runs when the ratio
                // is 0, and then it sets deltaX to 0.
                deltaY = deltaX / _aspectRatio;
            }
            else
            {
                deltaX = deltaY * _aspectRatio;
            }

            // Check resizing constraints before taking any action.
		    if(_initialViewModelSize.Width + deltaX >= _viewModel.MinimumWidth &&
               _initialViewModelSize.Height + deltaY >= _viewModel.MinimumHeight)
            {
                // Snapping is skipped only for view models that implement ICanDefySnapping and
                // turn SnapToGrid off. Each delta is snapped on its own after the ratio step.
                var viewModelAsSnapping = _viewModel as ICanDefySnapping;
                if (viewModelAsSnapping == null ||
                    viewModelAsSnapping.SnapToGrid)
                {
                    // Apply the grid snapping when appropriate.
                    deltaX = SnapToGrid.Snap(deltaX, _grid, VisualOffsetAxis.XY);
                    deltaY = SnapToGrid.Snap(deltaY, _grid, VisualOffsetAxis.XY);
                }

                // Apply the resize action to the view model.
			    _viewModel.Width = _initialViewModelSize.Width + deltaX;
                _viewModel.Height = _initialViewModelSize.Height + deltaY;

                // Growing from the left or top edge moves the location back by the same delta,
                // which keeps the opposite edge fixed. For example, a West drag that widens the
                // object by 20 moves its location 20 to the left.
                if (isLeftThumb && isTopThumb)
                {
                    _viewModel.Location = _initialViewModelLocation - 
                        new System.Windows.Vector(deltaX, deltaY);
                }
                else if (isLeftThumb)
                {
                    _viewModel.Location = _initialViewModelLocation -
                        new System.Windows.Vector(deltaX, 0);
                }
                else if (isTopThumb)
                {
                    _viewModel.Location = _initialViewModelLocation -
                        new System.Windows.Vector(0, deltaY);
                }
            }
        }
        #endregion
    }
}
