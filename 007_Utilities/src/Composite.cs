/*
 * Keeps a process-wide registry of named groups of ICompositable items, split into a visible list
 * and a stealth list, and keeps each group's children flattened and de-duplicated. Groups come
 * from static factories, which add them to the visible list; the ordinary and template factories
 * also raise the shared CompositesListUpdated event. Removing an item strips it from every visible
 * group, recursing into nested groups, and then drops any group left empty. Saving writes each
 * group as a flat XML element that lists its child Guids. Loading hands those Guids to XmlHelper,
 * which attaches each child once both the group and the child have been registered. Equality and
 * hashing use CompositeGuid alone, so Remove, Contains and Distinct treat two instances with the
 * same Guid as one group.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using Foundation;

namespace Utilities
{
    public class Composite : ICompositable
    {
        /// <summary>
        /// Shared list of groups shown to the user; the factories append to it, and removal, reset
        /// and XML loading rewrite it.
        /// </summary>
        private static readonly List<Composite> VisibleComposites = new List<Composite>();
        /// <summary>
        /// Holds groups loaded with Stealth set to true; they appear only through AllCompositesList
        /// and are emptied by ResetComposites.
        /// </summary>
        private static readonly List<Composite> stealthComposites = new List<Composite>();

        /// <summary>
        /// Fixed identity given to every venue composite, so any two venue composites compare equal
        /// and GetComposite can find the venue by this value.
        /// </summary>
        public static readonly Guid VenueCompositeGUID = new Guid("abcdabcd-abcd-abcd-abcd-abcdefabcdef");

        private List<ICompositable> _children;
        private string _name;

        public Composite Instance { get { return this; } }

        /// <summary>
        /// Two composites are equal when their CompositeGuid values match; any object that is not a
        /// Composite is never equal to one here.
        /// </summary>
        public override bool Equals(object obj)
        {
            Composite comp = obj as Composite;
            return comp != null && CompositeGuid == comp.CompositeGuid;
        }

        /// <summary>
        /// Hashes on CompositeGuid to stay consistent with Equals; CompositeGuid has a public
        /// setter, so changing it while the composite is a dictionary key stops lookups from
        /// finding that entry.
        /// </summary>
        public override int GetHashCode()
        {
            return CompositeGuid.GetHashCode();
        }

        /// <summary>
        /// Builds an unlocked group from the items, registers it as visible and notifies listeners;
        /// nested composites in the collection are flattened by the constructor.
        /// </summary>
        public static Composite MakeComposite(IEnumerable<ICompositable> collection)
        {
            var comp = new Composite(collection, false);
            VisibleComposites.Add(comp);
            if (_compositesListUpdated != null)
            {
                _compositesListUpdated();
            }
            return comp;
        }

        /// <summary>
        /// Same path as MakeComposite, except the group starts with IsLocked set to true.
        /// </summary>
        public static Composite MakeTemplateComposite(IEnumerable<ICompositable> collection)
        {
            var comp = new Composite(collection, true);
            VisibleComposites.Add(comp);
            if (_compositesListUpdated != null)
            {
                _compositesListUpdated();
            }
            return comp;
        }

        // only allow one venue composite
        public static Composite MakeVenueComposite(IEnumerable<ICompositable> collection)
        {
            // Every visible top-level group is removed first, so the new venue is the only
            // top-level group. An exception during that removal is reported and logged, and the
            // venue is still created and added.
            try
            {
                // remove any existing venue composites
                List<Composite> currentVenueComposites = VisibleComposites.Where(c => c.IsTopLevel).ToList();
                currentVenueComposites.ForEach(cc => VisibleComposites.Remove(cc));
            }
            catch (Exception ex)
            {
                ExceptionTracker.Send(ex);
                TelnetLog.Fail(ex.ToString());
            }

            // No update event is raised on this path, and the Name set in the constructor stays
            // quiet because IsStealth is on during naming.
            var comp = new Composite(collection, "Venue");
            VisibleComposites.Add(comp);

            return comp;
        }

        /// <summary>
        /// Items pass through Add and the default name counts leaves, so a collection of two leaves
        /// plus a group holding three more yields "Group of 5 items". IsStealth is on only while
        /// Name is assigned, which keeps the setter from raising the update event mid-construction.
        /// A fresh random Guid is assigned last.
        /// </summary>
        private Composite(IEnumerable<ICompositable> collection, bool locked)
        {
            _children = new List<ICompositable>();
            IsLocked = locked;
            collection.ToList().ForEach(Add);
            IsStealth = true;
            Name = "Group of " + GetItems().Count() + " items";
            IsStealth = false;
            CompositeGuid = Guid.NewGuid();
        }

        /// <summary>
        /// Venue variant: locked and top-level from the start, named by the caller, and given
        /// VenueCompositeGUID rather than a fresh Guid.
        /// </summary>
        private Composite(IEnumerable<ICompositable> collection, string name)
        {
            _children = new List<ICompositable>();
            IsLocked = true;
            IsTopLevel = true;
            collection.ToList().ForEach(Add);
            IsStealth = true;
            Name = name;
            IsStealth = false;
            CompositeGuid = VenueCompositeGUID;
        }

        /// <summary>
        /// Performs the same replacement as MakeVenueComposite but without its try/catch, so an
        /// exception during removal reaches the caller and no venue is added.
        /// </summary>
        public static Composite GetVenueComposite(IEnumerable<ICompositable> collection)
        {
            List<Composite> currentVenueComposites = VisibleComposites.Where(c => c.IsTopLevel).ToList();
            currentVenueComposites.ForEach(cc => VisibleComposites.Remove(cc));
            var comp = new Composite(collection, "Venue");
            VisibleComposites.Add(comp);
            return comp;
        }

        /// <summary>
        /// Returns a read-only view over the live list rather than a copy, so it reflects later
        /// additions and removals.
        /// </summary>
        public static IList<Composite> VisibleCompositesList
        {
            get { return VisibleComposites.AsReadOnly(); }
        }

        /// <summary>
        /// Builds a new snapshot on each call, with visible groups first and stealth groups after,
        /// so a lookup on it finds a visible match before a stealth one.
        /// </summary>
        public static IList<Composite> AllCompositesList
        {
            get
            {
                var all = new List<Composite>(VisibleCompositesList);
                all.AddRange(stealthComposites);
                return all.AsReadOnly();
            }
        }

        /// <summary>
        /// A non-composite item is appended as it is. A composite is never stored by this method;
        /// instead each of its direct children is passed back through Add, so nested groups expand
        /// into their non-composite descendants. Example: _children is [a], and G has children [a,
        /// H] with H holding [b]; adding G leaves [a, b].
        /// </summary>
        public void Add(ICompositable addTo)
        {
            if (addTo as Composite == null)
            {
                // item is alone.
                _children.Add(addTo);
            }
            else
            {
                // flatten the composite by adding all of the goodies.
                ((Composite)addTo).DirectChildren.ForEach(Add);
            }
            // Distinct uses each item's Equals. The list object is replaced here, so a reference
            // taken earlier from DirectChildren does not see later additions.
            _children = _children.Distinct().ToList();
        }

        public static void RemoveFromVisibleComposites(ICompositable toRemove)
        {
            // removes the component from any composites in the visible list
            // Need to do it this way because the composite iself may not be in the list and may have to be discarded.
            // i.e the children have to be flattened back into the paret composites.

            VisibleComposites.ForEach(c => c.RemoveHelper(toRemove));
            // Each emptied group is taken out of the list before the recursive call. Otherwise
            // that call would find the same empty group again and recurse without end.
            List<Composite> compTreeHeads =
                VisibleComposites.Where(c2 => c2._children.Count == 0).ToList();
            compTreeHeads.ForEach(c3 =>
            {
                VisibleComposites.Remove(c3);
                RemoveFromVisibleComposites(c3);
            });
            var tmp = toRemove as Composite;
            if (tmp != null)
            {
                VisibleComposites.Remove(tmp);
            }

            if (_compositesListUpdated != null)
            {
                _compositesListUpdated();
            }
        }

        /// <summary>
        /// Returns early when this group equals toRemove by Guid. Otherwise it recurses into child
        /// composites and then drops direct children; this drop uses ==, which compares references,
        /// not Guids.
        /// </summary>
        private void RemoveHelper(ICompositable toRemove)
        {
            if (Equals(toRemove, this))
            {
                return;
            }
            _children.ForEach(icomp =>
            {
                var tmp = icomp as Composite;
                if (tmp != null)
                {
                    tmp.RemoveHelper(toRemove);
                }
            });
            _children.RemoveAll(comp => comp == toRemove);
        }

        /// <summary>
        /// Concatenates each child's GetItems result, recursing through nested composites; the list
        /// is not de-duplicated.
        /// </summary>
        public IEnumerable<ICompositable> GetItems()
        {
            var items = new List<ICompositable>();
            _children.ForEach(item => items.AddRange(item.GetItems()));
            return items;
        }

        /// <summary>
        /// Returns the visible groups whose leaf list contains the item. Contains uses Equals, so a
        /// composite argument matches by Guid.
        /// </summary>
        public static IEnumerable<Composite> GetAliases(ICompositable composite)
        {
            return VisibleCompositesList.Where(c => c.GetItems().Contains(composite));
        }

        public IEnumerable<Composite> GetDirectChildComposites()
        {
            return _children.OfType<Composite>();
        }

        /// <summary>
        /// Searches only the visible groups for one whose CompositeGuid equals this group's
        /// ParentGuid; returns null if none matches.
        /// </summary>
        public static Composite GetParentComposite(Composite compositeItem)
        {
            return VisibleCompositesList.FirstOrDefault(o => o.CompositeGuid == compositeItem.ParentGuid);
        }

        /// <summary>
        /// Searches visible groups, then stealth groups, and returns the first Guid match or null.
        /// </summary>
        public static Composite GetComposite(Guid compGuid)
        {
            return AllCompositesList.FirstOrDefault(c => c.CompositeGuid == compGuid);
        }

        /// <summary>
        /// Exposes the live internal list, so changes made through it skip the flattening and
        /// de-duplication that Add performs.
        /// </summary>
        public List<ICompositable> DirectChildren
        {
            get { return _children; }
        }

        /// <summary>
        /// Lists all direct child composites first, then the results for each child. Example:
        /// children [A, B], with A holding [C], give [A, B, C].
        /// </summary>
        public IEnumerable<Composite> GetRecursiveChildComposites()
        {
            List<Composite> result = new List<Composite>();
            result.AddRange(GetDirectChildComposites());
            List<Composite> subList = new List<Composite>();
            result.ForEach(comp => subList.AddRange(comp.GetRecursiveChildComposites()));
            result.AddRange(subList);
            return result;
        }

        // lock indication
        public bool IsLocked { get; set; }

        // composite alias groups (bandpass groups)
        public bool IsAliasGroup { get; set; }

        public bool IsExpandable { get; set; }

        /// <summary>
        /// Set only from XML, and written back out by WriteCompositeTree.
        /// </summary>
        public bool IsBandpassGroup { get; private set; }

        /// <summary>
        /// Besides marking loaded stealth groups, this flag is briefly set during construction to
        /// silence the Name setter.
        /// </summary>
        public bool IsStealth { get; private set; }

        /// <summary>
        /// Set by the venue constructor or from XML; top-level groups survive the empty-group purge
        /// after loading.
        /// </summary>
        public bool IsTopLevel { get; private set; }

        /// <summary>
        /// Stores the name, then raises the update event unless a BeingSerialized suspension is
        /// active or the group is stealth.
        /// </summary>
        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                if (!SuspendAction.ActionIsSuspended(Foundation.SuspendAction.SuspendActionType.BeingSerialized))
                {
                    if (_compositesListUpdated != null)
                    {
                        if (!IsStealth) _compositesListUpdated();
                    }
                }
            }
        }

        /// <summary>
        /// Identity used by Equals, GetHashCode, XML child references and all Guid lookups.
        /// </summary>
        public Guid CompositeGuid { get; set; }

        /// <summary>
        /// Matched against other groups' CompositeGuid by GetParentComposite; the constructors do
        /// not set it.
        /// </summary>
        public Guid ParentGuid { get; set; }

        public override string ToString()
        {
            return (string.IsNullOrEmpty(Name)) ? base.ToString() : Name;
        }

        /// <summary>
        /// Concatenates the leaves of every entry and removes duplicates. Example: G1 holding [a,
        /// b] and G2 holding [b, c] give [a, b, c].
        /// </summary>
        public static List<ICompositable> GetFlatList(List<ICompositable> compList)
        {
            List<ICompositable> leafItems = new List<ICompositable>();
            compList.ForEach(comp => leafItems.AddRange(comp.GetItems()));

            return leafItems.Distinct().ToList();
        }

        // Get aliased items from composites
        public static List<ICompositable> GetAliasedItems(ICompositable item)
        {
            // For each visible group whose leaves include the item, appends that group's
            // de-duplicated leaves. Results from different groups are not merged, so an item in
            // two groups can appear twice; the list is empty when no group holds the item.
            List<ICompositable> result;
            result = new List<ICompositable>();
            foreach (
                var compositable in
                    VisibleCompositesList.Where(c => c.GetItems().Contains(item)))
            {
                result.AddRange(GetFlatList(compositable.DirectChildren));
            }
            return result;
        }

        /// <summary>
        /// Falls back to a one-element list holding the item itself.
        /// </summary>
        public static List<ICompositable> GetAliasedItemsOrSelf(ICompositable item)
        {
            List<ICompositable> result = GetAliasedItems(item);
            if (result.Count == 0)
            {
                result.Add(item);
            }
            return result;
        }

        public delegate void AllCompositesDelegate();

        /// <summary>
        /// Backing field for CompositesListUpdated; code inside the class raises it directly.
        /// </summary>
        private static event AllCompositesDelegate _compositesListUpdated;

        /// <summary>
        /// The custom accessors skip a handler that is already subscribed and skip removing one
        /// that is not, so each handler runs at most once per raise.
        /// </summary>
        public static event AllCompositesDelegate CompositesListUpdated
        {
            add
            {
                if (_compositesListUpdated == null || !_compositesListUpdated.GetInvocationList().Contains(value))
                {
                    _compositesListUpdated += value;
                }
            }
            remove
            {
                if (_compositesListUpdated != null && _compositesListUpdated.GetInvocationList().Contains(value))
                {
                    _compositesListUpdated -= value;
                }
            }
        }

        /// <summary>
        /// Inside a suspension of serialization, interactive moving and lighting updates, removes
        /// every visible group, clears the stealth list and UserGroupHelper's saved map, then
        /// raises the update event once more after the suspension ends.
        /// </summary>
        public static void ResetComposites()
        {
            using (SuspendAction suspendAction = new SuspendAction(Foundation.SuspendAction.SuspendActionType.BeingSerialized | Foundation.SuspendAction.SuspendActionType.InteractivelyMoving | Foundation.SuspendAction.SuspendActionType.SettingLightingDuringModeChange))

            {
                // A copy is iterated because RemoveFromVisibleComposites changes
                // VisibleComposites, and iterating the live list would throw.
                var workingList = new List<Composite>(VisibleCompositesList);
                workingList.ForEach(RemoveFromVisibleComposites);
                stealthComposites.Clear();
                UserGroupHelper.ResetComposites();
            }
            if (_compositesListUpdated != null)
            {
                _compositesListUpdated();
            }

        }

        /// <summary>
        /// Public trigger for the same notification that the factories and the removal methods
        /// raise.
        /// </summary>
        public static void RaiseUpdateEvent()
        {
            if (_compositesListUpdated != null)
            {
                _compositesListUpdated();
            }
        }

        // xml serializer help writer hook...
        public static void WriteCompositeTree(XmlTextWriter writer)
        {
            // Writes one Composite element per visible and stealth group, with its flags as
            // attributes and a Child element for each direct child. Each Child element carries
            // only the child's Guid, so ReadCompositeTree must relink children by Guid.
            writer.WriteStartElement("CompositeTree");
            IList<Composite> allGroups = AllCompositesList;
            foreach (var compositable in allGroups)
            {
                writer.WriteStartElement("Composite");
                writer.WriteAttributeString("Guid", compositable.CompositeGuid.ToString());
                writer.WriteAttributeString("ParentGuid", compositable.ParentGuid.ToString());
                writer.WriteAttributeString("Name", compositable.Name);
                writer.WriteAttributeString("Locked", compositable.IsLocked.ToString());
                writer.WriteAttributeString("Stealth", compositable.IsStealth.ToString());
                writer.WriteAttributeString("TopLevel", compositable.IsTopLevel.ToString());
                writer.WriteAttributeString("BandpassGroup", compositable.IsBandpassGroup.ToString());

                foreach (var composite in compositable._children)
                {
                    writer.WriteStartElement("Child");
                    writer.WriteAttributeString("Guid", composite.CompositeGuid.ToString());
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }

        // xml serializer help reader hook...
        public static void ReadCompositeTree(XElement groupingTreeElement)
        {
            // Elements are processed in document order. Any attribute that is missing keeps the
            // constructor's default, and a malformed Guid or boolean throws FormatException.
            IEnumerable<XElement> elementList = groupingTreeElement.Elements("Composite");
            foreach (XElement element in elementList)
            {
                // The constructor assigns a random Guid and a default name, which the attributes
                // below then replace.
                Composite comp = new Composite(new List<ICompositable>(), false);

                XAttribute attr;
                attr = element.Attribute("Guid");
                if (attr != null)
                {
                    comp.CompositeGuid = new Guid(attr.Value);
                }
                attr = element.Attribute("ParentGuid");
                if (attr != null)
                {
                    comp.ParentGuid = new Guid(attr.Value);
                }
                attr = element.Attribute("Name");
                if (attr != null)
                {
                    // Unless BeingSerialized is suspended, this setter raises the update event
                    // once for each loaded element.
                    comp.Name = attr.Value;
                }
                attr = element.Attribute("Locked");
                if (attr != null)
                {
                    comp.IsLocked = Convert.ToBoolean(attr.Value);
                }
                attr = element.Attribute("Stealth");
                if (attr != null)
                {
                    comp.IsStealth = Convert.ToBoolean(attr.Value);
                }
                attr = element.Attribute("TopLevel");
                if (attr != null)
                {
                    comp.IsTopLevel = Convert.ToBoolean(attr.Value);
                }
                attr = element.Attribute("BandpassGroup");
                if (attr != null)
                {
                    comp.IsBandpassGroup = Convert.ToBoolean(attr.Value);
                }

                if (comp.IsStealth)
                {
                    stealthComposites.Add(comp);
                }
                else
                {
                    // Remove any duplicate composites.
                    var temp = GetComposite(comp.CompositeGuid);
                    // A visible group with the same Guid is removed first; Remove matches by Guid
                    // through Equals.
                    if (temp != null)
                    {
                        VisibleComposites.Remove(temp);
                    }
                    VisibleComposites.Add(comp);
                }

                IEnumerable<XElement> childElementList = element.Elements("Child");
                var childGuidList = new List<Guid>();
                foreach (XElement childElement in childElementList)
                {
                    attr = childElement.Attribute("Guid");
                    if (attr != null)
                    {
                        childGuidList.Add(new Guid(attr.Value));
                    }
                }
                // The group is registered as a loaded element before its own child list, so groups
                // read earlier can claim it as their child.
                XmlHelper.AddElement(comp);
                if (childGuidList.Count > 0)
                {
                    // Dictionary.Add throws ArgumentException when a group with an equal Guid
                    // already has pending children.
                    XmlHelper.SetChildAssociations(comp, childGuidList);
                }
            }
            // Remove all composites without children.
            VisibleComposites.RemoveAll(cc => !cc.IsTopLevel && cc.DirectChildren.Count == 0);
            // Top-level groups are kept even when they are empty.
            stealthComposites.RemoveAll(cc => !cc.IsTopLevel && cc.DirectChildren.Count == 0);

            if (_compositesListUpdated != null)
            {
                _compositesListUpdated();
            }

        }

        private static void DebugComposite(Composite comp)
        {
            if (comp.DirectChildren.Count <= 0) return;
            foreach (ICompositable compositable in comp.DirectChildren)
            {
            }
        }

        // Enumerate the composite tree to view the associations.
        public static void DebugSerialization()
        {
            foreach (Composite comp in VisibleComposites)
            {
                DebugComposite(comp);
            }
            foreach (Composite comp in stealthComposites)
            {
                DebugComposite(comp);
            }
            UserGroupHelper.DebugUserComposites();

        }

        /// <summary>
        /// Stores, for each owner, a list of child Guids to reattach later. RestoreElement adds a
        /// newly available item to every group whose saved list contains that item's Guid. Only the
        /// first list saved for an owner is kept; later calls for the same owner are ignored.
        /// </summary>
        public static class UserGroupHelper
        {
            private static readonly Dictionary<ICompositable, List<Guid>> SavedCompositeDictionary =
                new Dictionary<ICompositable, List<Guid>>();

            public static void AddUserComposite(ICompositable owner, List<Guid> childGuids)
            {
                if (!SavedCompositeDictionary.ContainsKey(owner))
                {
                    SavedCompositeDictionary.Add(owner, childGuids);
                }
            }

            public static void RemoveUserComposite(ICompositable owner)
            {
                SavedCompositeDictionary.Remove(owner);
            }

            /// <summary>
            /// Owners absent from AllCompositesList are never matched, and saved lists are not
            /// shortened, so repeated calls re-add the item and Add's de-duplication keeps a single
            /// copy.
            /// </summary>
            public static void RestoreElement(ICompositable newComp)
            {
                IList<Composite> allComps = AllCompositesList;
                foreach (Composite comp in allComps)
                {
                    if (SavedCompositeDictionary.ContainsKey(comp))
                    {
                        List<Guid> guidList = SavedCompositeDictionary[comp];
                        if (guidList.Contains(newComp.CompositeGuid))
                        {
                            comp.Add(newComp);
                        }
                    }
                }
            }

            public static void ResetComposites()
            {
                SavedCompositeDictionary.Clear();
            }

            public static void DebugUserComposites()
            {
                foreach (KeyValuePair<ICompositable, List<Guid>> pair in SavedCompositeDictionary)
                {
                    var comp = pair.Key as Composite;
                    if (comp != null)
                    {
                        DebugComposite(comp);
                    }
                }
            }
        }

        /// <summary>
        /// Staging area for XML loading: LoadedElements gathers every registered item, and
        /// CompositeTreeDictionary maps each group to the child Guids it still lacks. Each
        /// registration re-runs BuildPartialTree, so a child gets attached whichever side is read
        /// first. PostLoadCleanup clears both; until it runs, entries carry over into the next
        /// load.
        /// </summary>
        public class XmlHelper
        {
            private static readonly Dictionary<ICompositable, List<Guid>> CompositeTreeDictionary;

            private static List<ICompositable> LoadedElements { get; set; }

            static XmlHelper()
            {
                LoadedElements = new List<ICompositable>();
                CompositeTreeDictionary = new Dictionary<ICompositable, List<Guid>>();
            }

            public static void AddElement(ICompositable newComp)
            {
                LoadedElements.Add(newComp);
                BuildPartialTree();
            }

            /// <summary>
            /// Throws ArgumentException if the owner already has pending Guids.
            /// </summary>
            public static void SetChildAssociations(ICompositable owner, List<Guid> childGuids)
            {
                CompositeTreeDictionary.Add(owner, childGuids);
                BuildPartialTree();
            }

            private static void DebugSetChildAssociations(ICompositable owner, IEnumerable<Guid> childGuids)
            {
                foreach (Guid childGuid in childGuids)
                {
                }
            }

            // work from the "bottom" of the tree up.
            private static void BuildPartialTree()
            {
                // For each group with pending Guids, attaches matching groups, then matching
                // loaded elements, removing each Guid once it is used. Because of that removal, a
                // composite found in both sources is attached only once. Example: owner O waits
                // for {g1, g2}; once g1 is loaded, it is added (flattened by Add) and O waits only
                // for {g2}.
                IList<Composite> allComps = AllCompositesList;
                foreach (Composite comp in allComps)
                {
                    if (CompositeTreeDictionary.ContainsKey(comp))
                    {
                        List<Guid> guidList = CompositeTreeDictionary[comp];

                        foreach (Composite composite in allComps)
                        {
                            if (guidList.Contains(composite.CompositeGuid))
                            {
                                comp.Add(composite);
                                CompositeTreeDictionary[comp].Remove(composite.CompositeGuid);
                            }
                        }
                        foreach (ICompositable item in LoadedElements)
                        {
                            if (guidList.Contains(item.CompositeGuid))
                            {
                                comp.Add(item);
                                CompositeTreeDictionary[comp].Remove(item.CompositeGuid);
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// Clears the staging state only; children already attached stay attached.
            /// </summary>
            public static void PostLoadCleanup()
            {
                LoadedElements.Clear();
                CompositeTreeDictionary.Clear();
            }
        }


    }
}
