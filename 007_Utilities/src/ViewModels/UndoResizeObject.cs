using System;
using System.Windows;
using Foundation;
using Foundation.Interfaces;

namespace Utilities.ViewModels
{
    /// <summary>
    /// Undoes and redoes one resize of a surface object: it keeps the size and location from
    /// before the resize and those after it, and finds the object again by its key, so the entry
    /// works after the view model has been made anew.
    /// </summary>
    public class UndoResizeObject<K> : ICommand where K : IEquatable<K>
    {
        protected readonly K _key;
        protected readonly ISurface _surface;
        protected readonly IViewModelUndoStore _undoStore;
        private readonly Size _oldSize;
        private readonly Point _oldLocation;
        private readonly Size _newSize;
        private readonly Point _newLocation;

        public UndoResizeObject(Size initialSize, Point initialLocation, K key, ISurface surface, IViewModelUndoStore undoStore)
        {
            _oldSize = initialSize;
            _oldLocation = initialLocation;
            _key = key;
            _surface = surface;
            _undoStore = undoStore;

            var item = FindObject();
            if (item != null)
            {
                _newSize = new Size(item.Width, item.Height);
                _newLocation = item.Location;
            }
        }

        public virtual bool Execute()
        {
            return Apply(_newSize, _newLocation);
        }

        public virtual bool Unexecute()
        {
            return Apply(_oldSize, _oldLocation);
        }

        /// <summary>
        /// The object by its key: on the surface, else in the undo store.
        /// </summary>
        protected IResizableObject FindObject()
        {
            var item = _surface.Find(_key) as IResizableObject;
            var venueKey = _key as IVenueElementKey;
            if (item == null && venueKey != null && _undoStore != null)
                item = _undoStore.Get(venueKey) as IResizableObject;
            return item;
        }

        protected virtual bool Apply(Size size, Point location)
        {
            var item = FindObject();
            if (item == null)
                return false;

            item.Width = size.Width;
            item.Height = size.Height;
            item.Location = location;
            return true;
        }
    }

    /// <summary>
    /// The resize of a building, recorded by the building's resize decorator.
    /// </summary>
    public class UndoResizeBuilding<K> : UndoResizeObject<K> where K : IEquatable<K>
    {
        public UndoResizeBuilding(Size initialSize, Point initialLocation, K key, ISurface surface, IViewModelUndoStore undoStore)
            : base(initialSize, initialLocation, key, surface, undoStore)
        {
        }
    }
}
