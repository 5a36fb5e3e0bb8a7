/*
 * Keeps a reorderable list of values, each wrapped with a display name in an observable collection
 * the view binds to. Hovering during a drag sets the above or below drop marker, a drop moves the
 * dragged wrapper, and the up and down buttons move the entry at SelectedActiveIndex. SortedItems
 * reads the values back in their current order. Positions are found with IndexOf, which depends on
 * the wrapper's value-based equality.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Caliburn.Micro;
using Foundation.Interfaces;
using Utilities;

namespace Controls.ViewModels
{
    public class GenericSortingItem<T>
    {
        public T Value;

        public GenericSortingItem(T value, string name)
        {
            this.Value = value;
            this.Name = name;
        }

        public string Name { get; set; }

        /// <summary>
        /// Wrappers are equal when their values are equal, whatever their names, so with duplicate
        /// values IndexOf finds the first one.
        /// </summary>
        public override bool Equals(object obj)
        {
            var other = obj as GenericSortingItem<T>;
            if(other == null)
            {
                return base.Equals(obj);
            }

            return this.Value.Equals(other.Value);
        }

        public override int GetHashCode()
        {
            return Value.GetHashCode();
        }
    }

    public class GenericSortingViewModel<T> : ViewAware, IGenericSortingViewModel<T>, IGenericSorter where T : class
    {
        public GenericSortingViewModel(List<T> sortedItems, Func<T, string> getDisplayName)
        {
            GenericSortingItems = new ObservableCollection<GenericSortingItem<T>>();

            foreach(var item in sortedItems)
            {
                // Each name is computed once here and is not refreshed if the underlying element
                // is renamed later.
                GenericSortingItems.Add(new GenericSortingItem<T>(item, getDisplayName(item)));
            }

            InsertAbove = false;
            InsertBelow = false;
        }

        public IEnumerable<T> SortedItems
        {
            get { return GenericSortingItems.Select(x => x.Value); }
        }

        private bool _insertAbove;
        public bool InsertAbove
        {
            get { return _insertAbove; }
            set
            {
                _insertAbove = value;
                NotifyOfPropertyChange(() => InsertAbove);
            }
        }

        private bool _insertBelow;
        public bool InsertBelow
        {
            get { return _insertBelow; }
            set
            {
                _insertBelow = value;
                NotifyOfPropertyChange(() => InsertBelow);
            }
        }

        public int SelectedActiveIndex { get; set; }

        public ObservableCollection<GenericSortingItem<T>> GenericSortingItems
        {
            get; private set;
        }

        /// <summary>
        /// Example with A, B, C, D: dropping A below C gives desiredIndex 3, which drops to 2
        /// because A sat earlier, and Move(0, 2) yields B, C, A, D. Dropping D above B gives 1,
        /// left unchanged, and yields A, D, B, C.
        /// </summary>
        public void HandleDrop(object displacedItem, object draggedItem, bool clickAbove)
        {
            var displacedSortItem = (displacedItem as GenericSortingItem<T>);
            var draggedSortItem = draggedItem as GenericSortingItem<T>;

            int desiredIndex = GenericSortingItems.IndexOf(displacedSortItem);
            if (!clickAbove)
            {
                ++desiredIndex; // clicked below
            }
            int draggedIndex = GenericSortingItems.IndexOf(draggedSortItem);

            if (draggedIndex < desiredIndex)
            {
                // Move takes the target as an index after removal, so every later slot shifts up
                // by one.
                --desiredIndex; // item removed from collection, subtract my 1
            }

            if(draggedIndex != desiredIndex)
            {
                GenericSortingItems.Move(draggedIndex, desiredIndex);

                //Updates the drop marker
                SelectedActiveIndex = desiredIndex;
                NotifyOfPropertyChange(() => SelectedActiveIndex);
            }
        }

        /// <summary>
        /// Repeats the index arithmetic of HandleDrop without moving anything, and lights a marker
        /// only when a drop here would change the order. Hovering above B while dragging A, which
        /// already sits just above it, clears both markers.
        /// </summary>
        public void HandleHover(object displacedItem, object draggedItem, bool clickAbove)
        {
            var displacedSortItem = (displacedItem as GenericSortingItem<T>);
            var draggedSortItem = draggedItem as GenericSortingItem<T>;

            int desiredIndex = GenericSortingItems.IndexOf(displacedSortItem);
            if (!clickAbove)
            {
                ++desiredIndex; // clicked below
            }
            int draggedIndex = GenericSortingItems.IndexOf(draggedSortItem);

            if (draggedIndex < desiredIndex)
            {
                --desiredIndex; // item removed from collection, subtract my 1
            }

            if(draggedIndex != desiredIndex)
            {
                InsertAbove = clickAbove;
                InsertBelow = !clickAbove;
            }
            else
            {
                InsertAbove = false;
                InsertBelow = false;
            }
        }

        public void UpButtonClicked()
        {
            // Index 0 is the top, so nothing moves up from there. Neither button changes
            // SelectedActiveIndex itself.
            if(SelectedActiveIndex > 0)
            {
                GenericSortingItems.Move(SelectedActiveIndex, SelectedActiveIndex - 1);
            }
        }

        public void DownButtonClicked()
        {
            if (SelectedActiveIndex >= 0 && SelectedActiveIndex < GenericSortingItems.Count - 1)
            {
                GenericSortingItems.Move(SelectedActiveIndex, SelectedActiveIndex + 1);
            }
        }
    }
}
