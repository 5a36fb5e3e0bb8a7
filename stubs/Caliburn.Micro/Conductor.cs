// Stand-in for Caliburn.Micro (outside library that no package registry serves), written from this program's calls:
// conductors, screens that own other screens and activate, deactivate and close them with themselves.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;

namespace Caliburn.Micro
{
    public interface IParent
    {
        IEnumerable GetChildren();
    }

    public class ActivationProcessedEventArgs : EventArgs
    {
        public object Item { get; set; }
        public bool Success { get; set; }
    }

    public interface IConductor : IParent, INotifyPropertyChangedEx
    {
        void ActivateItem(object item);
        void DeactivateItem(object item, bool close);
        event EventHandler<ActivationProcessedEventArgs> ActivationProcessed;
    }

    public interface IHaveActiveItem
    {
        object ActiveItem { get; set; }
    }

    public interface IConductActiveItem : IConductor, IHaveActiveItem
    {
    }

    public abstract class ConductorBase<T> : Screen, IConductor where T : class
    {
        public event EventHandler<ActivationProcessedEventArgs> ActivationProcessed;

        public abstract IEnumerable<T> GetChildren();
        public abstract void ActivateItem(T item);
        public abstract void DeactivateItem(T item, bool close);

        IEnumerable IParent.GetChildren()
        {
            return GetChildren();
        }

        void IConductor.ActivateItem(object item)
        {
            ActivateItem((T)item);
        }

        void IConductor.DeactivateItem(object item, bool close)
        {
            DeactivateItem((T)item, close);
        }

        protected virtual void OnActivationProcessed(T item, bool success)
        {
            if (item == null)
                return;
            var handler = ActivationProcessed;
            if (handler != null)
                handler(this, new ActivationProcessedEventArgs { Item = item, Success = success });
        }

        /// <summary>Makes this conductor the parent of an item that can have one.</summary>
        protected virtual T EnsureItem(T newItem)
        {
            var child = newItem as IChild;
            if (child != null && child.Parent != this)
                child.Parent = this;
            return newItem;
        }

        /// <summary>
        /// Asks each item that guards its closing, one after another; the callback gets whether all agreed and
        /// the items that agreed. An item that never answers stops the question there.
        /// </summary>
        protected void AskToClose(IEnumerable<T> items, Action<bool, IEnumerable<T>> callback)
        {
            // Caliburn.Micro runs this check through a CloseStrategy property that can be
            // replaced; in this stub the rule is fixed and cannot be swapped.
            AskNext(items.Where(x => x != null).ToList(), 0, true, new List<T>(), callback);
        }

        private static void AskNext(List<T> items, int index, bool allAgreed, List<T> agreed, Action<bool, IEnumerable<T>> callback)
        {
            if (index == items.Count)
            {
                callback(allAgreed, agreed);
                return;
            }

            var item = items[index];
            var guard = item as IGuardClose;
            if (guard == null)
            {
                agreed.Add(item);
                AskNext(items, index + 1, allAgreed, agreed, callback);
                return;
            }

            guard.CanClose(canClose =>
            {
                if (canClose)
                    agreed.Add(item);
                AskNext(items, index + 1, allAgreed && canClose, agreed, callback);
            });
        }

        protected static void TryActivate(object item)
        {
            var activate = item as IActivate;
            if (activate != null)
                activate.Activate();
        }

        protected static void TryDeactivate(object item, bool close)
        {
            var deactivate = item as IDeactivate;
            if (deactivate != null)
                deactivate.Deactivate(close);
        }
    }

    public abstract class ConductorBaseWithActiveItem<T> : ConductorBase<T>, IConductActiveItem where T : class
    {
        private T _activeItem;

        public T ActiveItem
        {
            get { return _activeItem; }
            set { ActivateItem(value); }
        }

        object IHaveActiveItem.ActiveItem
        {
            get { return ActiveItem; }
            set { ActiveItem = (T)value; }
        }

        /// <summary>An item that is already the active one is only activated again (when this is active); true then.</summary>
        protected bool ActivateAgain(T item)
        {
            if (item == null || !item.Equals(ActiveItem))
                return false;
            if (IsActive)
                TryActivate(item);
            OnActivationProcessed(item, true);
            return true;
        }

        /// <summary>Deactivates (or closes) the active item, then makes the new one active.</summary>
        protected virtual void ChangeActiveItem(T newItem, bool closePrevious)
        {
            TryDeactivate(_activeItem, closePrevious);

            newItem = EnsureItem(newItem);
            if (IsActive)
                TryActivate(newItem);

            _activeItem = newItem;
            NotifyOfPropertyChange("ActiveItem");
            OnActivationProcessed(_activeItem, true);
        }
    }

    /// <summary>Conducts one item at a time, closing the previous one.</summary>
    public class Conductor<T> : ConductorBaseWithActiveItem<T> where T : class
    {
        public override void ActivateItem(T item)
        {
            if (ActivateAgain(item))
                return;

            AskToClose(new[] { ActiveItem }, (canClose, agreed) =>
            {
                if (canClose)
                    ChangeActiveItem(item, true);
                else
                    OnActivationProcessed(item, false);
            });
        }

        public override void DeactivateItem(T item, bool close)
        {
            if (item == null || !item.Equals(ActiveItem))
                return;

            AskToClose(new[] { ActiveItem }, (canClose, agreed) =>
            {
                if (canClose)
                    ChangeActiveItem(default(T), close);
            });
        }

        public override void CanClose(Action<bool> callback)
        {
            AskToClose(new[] { ActiveItem }, (canClose, agreed) => callback(canClose));
        }

        protected override void OnActivate()
        {
            TryActivate(ActiveItem);
        }

        protected override void OnDeactivate(bool close)
        {
            TryDeactivate(ActiveItem, close);
        }

        public override IEnumerable<T> GetChildren()
        {
            return ActiveItem == null ? new T[0] : new[] { ActiveItem };
        }

        public class Collection
        {
            /// <summary>Holds many items, one of them active; the others stay open, deactivated.</summary>
            public class OneActive : ConductorBaseWithActiveItem<T>
            {
                private readonly BindableCollection<T> _items = new BindableCollection<T>();

                public OneActive()
                {
                    _items.CollectionChanged += (sender, e) =>
                    {
                        if (e.Action == NotifyCollectionChangedAction.Reset)
                            _items.OfType<IChild>().Apply(x => x.Parent = this);
                        if (e.NewItems != null)
                            e.NewItems.OfType<IChild>().Apply(x => x.Parent = this);
                        if (e.OldItems != null)
                            e.OldItems.OfType<IChild>().Where(x => x.Parent == this).Apply(x => x.Parent = null);
                    };
                }

                public IObservableCollection<T> Items
                {
                    get { return _items; }
                }

                public override IEnumerable<T> GetChildren()
                {
                    return _items;
                }

                public override void ActivateItem(T item)
                {
                    if (ActivateAgain(item))
                        return;

                    ChangeActiveItem(item, false);
                }

                /// <summary>Deactivating keeps the item; closing asks it, then removes it, activating a neighbour if it was active.</summary>
                public override void DeactivateItem(T item, bool close)
                {
                    if (item == null)
                        return;

                    if (!close)
                    {
                        TryDeactivate(item, false);
                        return;
                    }

                    AskToClose(new[] { item }, (canClose, agreed) =>
                    {
                        if (canClose)
                            CloseItem(item);
                    });
                }

                private void CloseItem(T item)
                {
                    if (item.Equals(ActiveItem))
                        ChangeActiveItem(DetermineNextItemToActivate(_items, _items.IndexOf(item)), true);
                    else
                        TryDeactivate(item, true);

                    _items.Remove(item);
                }

                /// <summary>The item before the one at lastIndex, or the one after it when it was first.</summary>
                protected virtual T DetermineNextItemToActivate(IList<T> list, int lastIndex)
                {
                    var before = lastIndex - 1;
                    if (before == -1 && list.Count > 1)
                        return list[1];
                    if (before > -1 && before < list.Count - 1)
                        return list[before];
                    return default(T);
                }

                /// <summary>Asks every item; those that agree are closed even when others refuse.</summary>
                public override void CanClose(Action<bool> callback)
                {
                    // When some items refuse, Caliburn.Micro first picks a next active item that
                    // did not agree and then removes the agreed items together. This stub instead
                    // closes each agreed item in turn through CloseItem, so a neighbour that also
                    // agreed can be activated and then closed.
                    AskToClose(_items.ToList(), (canClose, agreed) =>
                    {
                        if (!canClose)
                        {
                            foreach (var item in agreed.ToList())
                                CloseItem(item);
                        }
                        callback(canClose);
                    });
                }

                protected override void OnActivate()
                {
                    TryActivate(ActiveItem);
                }

                protected override void OnDeactivate(bool close)
                {
                    if (close)
                    {
                        _items.ToList().Apply(x => TryDeactivate(x, true));
                        _items.Clear();
                    }
                    else
                    {
                        TryDeactivate(ActiveItem, false);
                    }
                }

                /// <summary>An item not yet held is added; none given means the item next to the active one.</summary>
                protected override T EnsureItem(T newItem)
                {
                    // Caliburn.Micro replaces a new item that equals one already held with the
                    // held instance. This stub keeps the instance it was given and makes that the
                    // active item.
                    if (newItem == null)
                        newItem = DetermineNextItemToActivate(_items, ActiveItem != null ? _items.IndexOf(ActiveItem) : 0);
                    else if (!_items.Contains(newItem))
                        _items.Add(newItem);

                    return base.EnsureItem(newItem);
                }
            }
        }
    }
}
