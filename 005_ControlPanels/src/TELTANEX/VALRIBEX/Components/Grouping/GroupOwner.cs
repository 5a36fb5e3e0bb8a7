using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using TELTANEX.VALRIBEX.Controls;

namespace TELTANEX.VALRIBEX.Components
{
    /// <summary>
    /// A group of controls and groups on a custom panel. The live groups are found by their Guid,
    /// which their members hold as ParentGuid. Copies made by DuplicateGroupStructure keep the
    /// Guids and hold only groups until controls are inserted into them; they become live groups
    /// when GenerateNewGuidsForGroupingTree gives them Guids of their own. Aligned and moved as
    /// one element, the group's place is the top left of the controls in it.
    /// </summary>
    public class GroupOwner : IGroupable, IAlignable<Point>
    {
        private static readonly Dictionary<Guid, GroupOwner> _groups = new Dictionary<Guid, GroupOwner>();

        private readonly List<IGroupable> _children = new List<IGroupable>();

        private GroupOwner(Guid guid, Guid parentGuid)
        {
            Guid = guid;
            ParentGuid = parentGuid;
        }

        public Guid Guid { get; private set; }

        public Guid ParentGuid { get; set; }

        public IEnumerable<IGroupable> Children
        {
            get { return _children; }
        }

        /// <summary>
        /// The live group an item sits in, or null at the top level.
        /// </summary>
        public static GroupOwner GetOwner(IGroupable item)
        {
            GroupOwner owner;
            return item.ParentGuid != Guid.Empty && _groups.TryGetValue(item.ParentGuid, out owner) ? owner : null;
        }

        /// <summary>
        /// The outermost group (or the control itself when it is in none) of each item, each once,
        /// in the order the items come.
        /// </summary>
        public static List<IGroupable> GetGroupOwnersForSet(IEnumerable<IGroupable> items)
        {
            var owners = new List<IGroupable>();
            foreach (var item in items)
            {
                IGroupable top = item;
                for (var owner = GetOwner(top); owner != null && owner != top; owner = GetOwner(top))
                    top = owner;
                if (!owners.Contains(top))
                    owners.Add(top);
            }
            return owners;
        }

        /// <summary>
        /// Puts the items into a new group at the top level.
        /// </summary>
        public static GroupOwner MakeNewGroup(List<IGroupable> items)
        {
            var group = new GroupOwner(Guid.NewGuid(), Guid.Empty);
            _groups[group.Guid] = group;
            foreach (var item in items)
            {
                var owner = GetOwner(item);
                if (owner != null)
                    owner._children.Remove(item);
                item.ParentGuid = group.Guid;
                group._children.Add(item);
            }
            return group;
        }

        public IEnumerable<IGroupable> GetDiscreteItems()
        {
            return _children.SelectMany(c => c.GetDiscreteItems());
        }

        public List<IGroupable> Ungroup()
        {
            var released = new List<IGroupable>(_children);
            var parent = GetOwner(this);
            if (_groups.ContainsKey(Guid) && _groups[Guid] == this)
                _groups.Remove(Guid);
            if (parent != null)
                parent._children.Remove(this);
            foreach (var child in released)
            {
                child.ParentGuid = ParentGuid;
                if (parent != null)
                    parent._children.Add(child);
            }
            _children.Clear();
            return released;
        }

        /// <summary>
        /// Copies of the given groups and the groups inside them, with the same Guids and without
        /// their controls; controls and items that are no group are left out.
        /// </summary>
        public static IEnumerable<IGroupable> DuplicateGroupStructure(List<IGroupable> topLevels)
        {
            return topLevels.OfType<GroupOwner>().Select(g => g.CopyGroups()).ToList();
        }

        private GroupOwner CopyGroups()
        {
            var copy = new GroupOwner(Guid, ParentGuid);
            copy._children.AddRange(_children.OfType<GroupOwner>().Select(g => g.CopyGroups()));
            return copy;
        }

        /// <summary>
        /// Adds the control to the group in the copied tree whose Guid it names as its parent.
        /// </summary>
        public static void InsertDiscreetItemsIntoGroupStructure(IGroupable topLevel, IDiscreetGroupable item)
        {
            var group = topLevel as GroupOwner;
            if (group == null || item == null)
                return;
            if (group.Guid == item.ParentGuid)
            {
                if (!group._children.Contains(item))
                    group._children.Add(item);
                return;
            }
            foreach (var child in group._children.OfType<GroupOwner>().ToList())
                InsertDiscreetItemsIntoGroupStructure(child, item);
        }

        /// <summary>
        /// Gives every group of the tree a new Guid, points its members at it and makes it live.
        /// </summary>
        public static void GenerateNewGuidsForGroupingTree(IGroupable topLevel)
        {
            var group = topLevel as GroupOwner;
            if (group == null)
                return;
            group.Guid = Guid.NewGuid();
            _groups[group.Guid] = group;
            foreach (var child in group._children)
            {
                child.ParentGuid = group.Guid;
                GenerateNewGuidsForGroupingTree(child);
            }
        }

        #region IAlignable<Point>

        private Rectangle Bounds
        {
            get
            {
                var items = GetDiscreteItems().OfType<IAlignable<Point>>().ToList();
                if (items.Count == 0)
                    return Rectangle.Empty;
                return items.Select(i => new Rectangle(i.Location, new Size(i.Width, i.Height))).Aggregate(Rectangle.Union);
            }
        }

        /// <summary>
        /// Setting the place moves every control of the group by the same amount.
        /// </summary>
        public Point Location
        {
            get { return Bounds.Location; }
            set
            {
                Point old = Location;
                foreach (var item in GetDiscreteItems().OfType<IAlignable<Point>>())
                    item.Location = new Point(item.Location.X + value.X - old.X, item.Location.Y + value.Y - old.Y);
            }
        }

        public int Width
        {
            get { return Bounds.Width; }
        }

        public int Height
        {
            get { return Bounds.Height; }
        }

        public int Compare(IAlignable<Point> other, LayoutAxis axis, LayoutOrder order, bool useAnchorPoints)
        {
            return TeltaNexControl.PointCompare(Location, other.Location, axis, order);
        }

        #endregion
    }
}
