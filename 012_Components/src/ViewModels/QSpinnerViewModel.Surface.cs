/*
 * Width and Height are read from and written to the Size property, selection state is kept in
 * IsSelected, and change notification is passed to OnPropertyChanged. RectangleBounds is also
 * built from Size, so changing either dimension moves the bounds with it. The remaining surface
 * members throw NotImplementedException.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Foundation.Interfaces;
using PMComponents;

namespace Components.ViewModels
{
    /// <summary>
    /// The surface-control members of the spinner. The spinner sits in panels, not on a design
    /// surface: as in QComboViewModel, the surface operations (moving, resizing, mode changes,
    /// the data model) throw; size, selection and change notification work.
    /// </summary>
    public partial class QSpinnerViewModel
    {
        public double Height
        {
            get { return Size.Height; }
            // Size is a struct read through a property, so the setter builds a new one and keeps
            // the other dimension. For example, with Size 100×30, setting Height to 40 gives
            // 100×40.
            set { Size = new Size(Size.Width, value); }
        }

        public double Width
        {
            get { return Size.Width; }
            set { Size = new Size(value, Size.Height); }
        }

        public void Select()
        {
            IsSelected = true;
        }

        public void Unselect()
        {
            IsSelected = false;
        }

        /// <summary>
        /// The offset is ignored because the spinner counts as one element: any point reports the
        /// spinner's own selection state.
        /// </summary>
        public bool IsElementAtOffsetSelected(Point pointOffset)
        {
            return IsSelected;
        }

        public UIElement GetDesiredSelection(Point point)
        {
            // There is no child element to offer as a selection.
            return null;
        }

        public bool IsNotifying { get; set; }

        public void NotifyOfPropertyChange(string propertyName)
        {
            OnPropertyChanged(propertyName);
        }

        public void Refresh()
        {
            // An empty property name follows the INotifyPropertyChanged convention for "all
            // properties changed", so bindings read every property again.
            OnPropertyChanged(string.Empty);
        }

        public void SetSelectability(bool isSelectable)
        {
            throw new NotImplementedException();
        }

        public double MinimumHeight
        {
            get { throw new NotImplementedException(); }
        }

        public double MinimumWidth
        {
            get { throw new NotImplementedException(); }
        }

        public double SelectionStrokeThickness
        {
            get { throw new NotImplementedException(); }
        }

        public Rect RectangleBounds
        {
            // The rectangle starts at (0,0) and has the spinner's size; location is not part of
            // it. For example, Size 100×30 gives Rect(0,0,100,30).
            get { return new Rect(Size); }
        }

        public bool CanResize
        {
            get { throw new NotImplementedException(); }
        }

        public void ResizeStarted()
        {
            throw new NotImplementedException();
        }

        public void ResizeComplete(Size initialSize, Point initialLocation)
        {
            throw new NotImplementedException();
        }

        public Point DoLocationChange(Point newLocation)
        {
            throw new NotImplementedException();
        }

        public bool CanMove
        {
            get { throw new NotImplementedException(); }
        }

        public bool CanDelete
        {
            get { throw new NotImplementedException(); }
        }

        public bool CanCutAndCopy
        {
            get { throw new NotImplementedException(); }
        }

        public IList<ISelectable> Children
        {
            get { throw new NotImplementedException(); }
        }

        public IResizableModel Model
        {
            get { throw new NotImplementedException(); }
        }

        public void Handle(IModeChangedMessage message)
        {
            throw new NotImplementedException();
        }
    }
}
