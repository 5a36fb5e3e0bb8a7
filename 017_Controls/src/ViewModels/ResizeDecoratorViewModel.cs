/*
 * Drives the eight resize thumbs and the selection rectangle drawn around a resizable object, and
 * turns thumb drags into size and location changes. Drag start records the initial size and
 * location. Each drag delta is mapped by thumb name to width and height changes, snapped to the
 * grid, and applied only if the minimum size is kept. Drag completion records an undo command
 * built from the initial values. The decorator listens to the object's PropertyChanged to re-raise
 * thumb and rectangle positions, and Dispose removes that subscription.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls.Primitives;
using Caliburn.Micro;
using Foundation;
using Foundation.Extensions;
using Foundation.Interfaces;
using Utilities.Canvases;
using Utilities.ViewModels;

namespace Controls.ViewModels
{
    [UseView("ResizeDecoratorView")]
    public class ResizeDecoratorViewModel<K> : PropertyChangedBase, IBlockMouseCapture, ICapsuleViewModelWithSelection, IDisposable, IResizingThumbsViewModel
        where K : IEquatable<K>
    {
        /// <summary>
        /// The object being resized. Subscribed in the constructor and unsubscribed in Dispose.
        /// </summary>
        protected readonly IResizableObject _viewModel;
        protected readonly IGridInfo _grid;
        protected readonly ISurface _surface;
        protected readonly IViewModelUndoStore _undoStore;

        /// <summary>
        /// Captured when a drag starts and read when it completes, both for the undo command and
        /// for ResizeComplete.
        /// </summary>
        protected Size _initialViewModelSize;
        protected Point _initialViewModelLocation;

        /// <summary>
        /// Passed to the undo command to identify the resized object.
        /// </summary>
        protected K _key;

        public ResizeDecoratorViewModel(IResizableObject viewModel, IGridInfo grid, ISurface surface, K key, IViewModelUndoStore undoStore)
        {
            _viewModel = viewModel;
            _grid = grid;
            _surface = surface;
            _key = key;
            _viewModel.PropertyChanged += OnPropertyChanged;
            _undoStore = undoStore;
            CapsuleView = new ResizeDecoratorCapsuleView<K>(this);
        }

        #region IDispoable

        public void Dispose()
        {
            _viewModel.PropertyChanged -= OnPropertyChanged;
        }

        #endregion

        #region IResizingThumbsViewModel

        [Browsable(false)]
        public bool CanResize { get { return Parent.IsSelected && _viewModel.CanResize; } }

        /// <summary>
        /// Must run before OnThumbDragCompleted for the same drag. Otherwise the undo command would
        /// record values from an earlier drag.
        /// </summary>
        public virtual void OnThumbDragStarted(object source, EventArgs e)
        {
            _initialViewModelSize = new Size(_viewModel.Width, _viewModel.Height);
            _initialViewModelLocation = _viewModel.Location;
            _viewModel.ResizeStarted();
        }

        public virtual void OnThumbDragged(object source, DragDeltaEventArgs e)
        {
            // determine which item called the event
            // - in most cases, it will be the thumb - but there are some, currently,
            //    without a thumb
            string nameToMatch = null;
            var thumb = source as Thumb;
            if (null != thumb)
            {
                nameToMatch = thumb.Name;
            }
            // A name carried in the event args overrides the thumb's own name. With neither
            // available, the drag is ignored and Update is not raised.
            var argsName = e as DragDeltaEventArgsWithThumbName;
            if (null != argsName)
            {
                nameToMatch = argsName.ThumbName;
            }

            // if we found a name to check, then we should be able to 
            // do an actual resize
            if (null != nameToMatch)
            {
                // determine which position within the rectangle and resize accordingly
                switch (nameToMatch)
                {
                    // Dragging up gives a negative VerticalChange, so it is negated to grow the
                    // height. The top flag then moves the location up by the same amount, keeping
                    // the bottom edge fixed. Example: delta -10 → height +10, y -10.
                    case "North":
                        // top middle thumb needs to scale height-wise only
                        ApplyResize(0, -e.VerticalChange, false, true);
                        break;
                    case "East":
                        // right-middle thumb needs to scale width-wise only
                        ApplyResize(e.HorizontalChange, 0);
                        break;
                    case "South":
                        // bottom-middle thumb needs to scale height-wise only
                        ApplyResize(0, e.VerticalChange);
                        break;
                    // Same reasoning as North on the horizontal axis. Dragging left grows the
                    // width and shifts the location left, so the right edge stays put.
                    case "West":
                        // left-middle thumb needs to scale width-wise only
                        ApplyResize(-e.HorizontalChange, 0, true);
                        break;
                    case "Northeast":
                        // top-right thumb needs to scale width- and height-wise
                        ApplyResize(e.HorizontalChange, -e.VerticalChange, false, true);
                        break;
                    case "Northwest":
                        // top-left thumb needs to scale x-, y-, width- and height-wise
                        ApplyResize(-e.HorizontalChange, -e.VerticalChange, true, true);
                        break;
                    case "Southeast":
                        // bottom-right thumb needs to scale width- and height-wise
                        ApplyResize(e.HorizontalChange, e.VerticalChange);
                        break;
                    case "Southwest":
                        // bottom-left thumb needs to scale x-, width- and height-wise
                        ApplyResize(-e.HorizontalChange, e.VerticalChange, true);
                        break;
                }

                // Update what we show on the surface
                Update();
            }
        }

        public void OnThumbDragCompleted(object source, DragCompletedEventArgs e)
        {
            // The undo command is built from the values captured at drag start, before
            // ResizeComplete is told the initial size and location.
            Caretaker.Instance.Add(CreateResizeUndoAction());
            _viewModel.ResizeComplete(_initialViewModelSize, _initialViewModelLocation);
        }

        /// <summary>
        /// Virtual so derived decorators can record a different undo command.
        /// </summary>
        protected virtual ICommand CreateResizeUndoAction()
        {
            return new UndoResizeObject<K>(_initialViewModelSize, _initialViewModelLocation, _key, _surface, _undoStore);
        }

        #endregion

        /// <summary>
        /// Raised by string name, so these names must match the thumb property names below.
        /// </summary>
        protected void Update()
        {
            NotifyOfPropertyChange("NorthThumb");
            NotifyOfPropertyChange("EastThumb");
            NotifyOfPropertyChange("SouthThumb");
            NotifyOfPropertyChange("WestThumb");
            NotifyOfPropertyChange("NortheastThumb");
            NotifyOfPropertyChange("NorthwestThumb");
            NotifyOfPropertyChange("SoutheastThumb");
            NotifyOfPropertyChange("SouthwestThumb");
            NotifyOfPropertyChange("SelectionRectangle");
        }

        /// <summary>
        /// Each axis is handled on its own. A change that would drop below the minimum is skipped
        /// entirely, not clamped. Example: width 50, minimum 40, snapped offset -20 → 30 &lt; 40,
        /// so the width stays 50.
        /// </summary>
        private void ApplyResize(double horizontalChange, double verticalChange, bool isLeftThumb = false, bool isTopThumb = false)
        {
            // Enforce grid snap movements when resizing
            var offset = SnapToGrid.SnapPointToGrid(new Point(horizontalChange, verticalChange), _grid);
            if (offset.X != 0)
            {
                if (_viewModel.Width + offset.X >= _viewModel.MinimumWidth)
                {
                    _viewModel.Width += offset.X;
                    // Left and top thumbs also move the location by the same amount, so the
                    // opposite edge does not move.
                    if (isLeftThumb)
                        _viewModel.Location -= new Vector(offset.X, 0);
                }
            }
            if (offset.Y != 0)
            {
                if (_viewModel.Height + offset.Y >= _viewModel.MinimumHeight)
                {
                    _viewModel.Height += offset.Y;
                    if (isTopThumb)
                        _viewModel.Location -= new Vector(0, offset.Y);
                }
            }
        }

        /// <summary>
        /// Size changes move the thumbs, and selection changes affect CanResize and IsVisible.
        /// Location only moves the rectangle, because thumb positions are relative to the object.
        /// </summary>
        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals("Width") || e.PropertyName.Equals("Height"))
        {
            Update();
        }
            if (e.PropertyName.Equals("IsSelected"))
            {
                NotifyOfPropertyChange(() => CanResize);
                NotifyOfPropertyChange(() => IsVisible);
            }
            if (e.PropertyName.Equals("Location"))
        {
            NotifyOfPropertyChange(() => SelectionRectangle);
        }
        }

        #region IBlockMouseCapture
        public IResizableObject Parent { get { return _viewModel; } }

        /// <summary>
        /// The object's location and size, inflated by Thickness on each side. Example: location
        /// (100,50), size 40×20, thickness 2 → (98,48) with size 44×24.
        /// </summary>
        public Rect SelectionRectangle
        {
            get
            {
                var rect = new Rect(_viewModel.Location, Parent.RectangleBounds.Size);
                rect.Inflate(Thickness, Thickness);

                return rect;
            }
        }

        public double SelectionRectangleOffset
        {
            get { return -Thickness; }
        }
        #endregion

        #region ICapsuleViewModelWithSelection

        public virtual bool IsVisible { get { return Parent.IsSelected; } }

        /// <summary>
        /// Thumb points are relative to the object's top-left corner. Edge thumbs are centred by
        /// subtracting half the thickness. Example: width 40 and thickness 2 put North at x 19.
        /// </summary>
        public Point NorthwestThumb
        {
            get
            {
                return new Point(-Thickness, -Thickness);
            }
        }

        public Point NorthThumb
        {
            get
            {
                return new Point(_viewModel.Width / 2 - Thickness / 2, -Thickness);
            }
        }

        public Point NortheastThumb
        {
            get
            {
                return new Point(_viewModel.Width, -Thickness);
            }
        }

        public Point EastThumb
        {
            get
            {
                return new Point(_viewModel.Width, _viewModel.Height / 2 - Thickness / 2);
            }
        }

        public Point SoutheastThumb
        {
            get
            {
                return new Point(_viewModel.Width, _viewModel.Height);
            }
        }

        public Point SouthThumb
        {
            get
            {
                return new Point(_viewModel.Width / 2 - Thickness / 2, _viewModel.Height);
            }
        }

        public Point SouthwestThumb
        {
            get
            {
                return new Point(-Thickness, _viewModel.Height);
            }
        }

        public Point WestThumb
        {
            get
            {
                return new Point(-Thickness, _viewModel.Height / 2 - Thickness / 2);
            }
        }

        protected double Thickness { get { return _viewModel.SelectionStrokeThickness; } }
        #endregion

        #region ICapsuleViewModel

        /// <summary>
        /// Starts at the parent's bounds shifted up and left by Thickness, and uses the selection
        /// rectangle's size.
        /// </summary>
        public Rect RectangleBounds
        {
            get
            {
                Rect ret;
                var parentRect = Parent.RectangleBounds;
                ret = new Rect(
                    parentRect.Left + SelectionRectangleOffset,
                    Parent.RectangleBounds.Top + SelectionRectangleOffset,
                    SelectionRectangle.Width,
                    SelectionRectangle.Height);
                return ret;
            }
        }

        public ICapsuleView CapsuleView
        {
            get;
            private set;
        }

        /// <summary>
        /// A cast, so the resized object must also implement ICapsuleViewModel, or an
        /// InvalidCastException is thrown.
        /// </summary>
        public ICapsuleViewModel ParentCapsule
        {
            get { return (ICapsuleViewModel)_viewModel; }
        }
        #endregion
    }
}
