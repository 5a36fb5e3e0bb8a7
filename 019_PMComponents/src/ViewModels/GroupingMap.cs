/*
 * Keeps the current mapping from grouping tree nodes to their bandpass lists, plus a snapshot of
 * it taken by BackupMap. Loaders add entries through Map, and CheckForPreviousExistingGroup
 * matches new groups against the snapshot by name and bandpass membership. The remaining methods
 * search the current map by GuidId or parent, or remove entries for user groups or for given
 * groups.
 */
using System.Collections.Generic;
using System.Linq;
using TELTANEX.VALRIBEX.Storage;

namespace PMComponents.ViewModels
{
    public class GroupingMap
    {
        private readonly Dictionary<GroupingItemViewModel, List<IBandpass>> _groupingItemToBandpassMap;
        private readonly Dictionary<GroupingItemViewModel, List<IBandpass>> _prevMap;

        public GroupingMap()
        {
            _groupingItemToBandpassMap = new Dictionary<GroupingItemViewModel, List<IBandpass>>();
            _prevMap = new Dictionary<GroupingItemViewModel, List<IBandpass>>();
        }

        public Dictionary<GroupingItemViewModel, List<IBandpass>> Map
        {
            get { return _groupingItemToBandpassMap; }
        }

        public Dictionary<GroupingItemViewModel, List<IBandpass>> PrevMap
        {
            get { return _prevMap; }
        }

        /// <summary>
        /// Copies each list into a new one so later changes to the current lists leave the snapshot
        /// intact; the node keys themselves are shared.
        /// </summary>
        public void BackupMap()
        {
            PrevMap.Clear();

            foreach (var item in _groupingItemToBandpassMap)
            {
                var temp = new List<IBandpass>();
                temp.AddRange(item.Value);
                _prevMap.Add(item.Key, temp);
            }
        }

        /// <summary>
        /// Linear search by GuidId; returns the first matching node in dictionary order, or null.
        /// </summary>
        public GroupingItemViewModel FindGroupVMofTemplate(IGroupingItemModel model)
        {
            foreach (var pair in _groupingItemToBandpassMap)
            {
                var groupVM = pair.Key;
                var groupModel = groupVM.Model;
                if (groupModel.GuidId == model.GuidId)
                    return groupVM;
            }

            return null;
        }

        public List<IGroupingItemModel> FindChildrenOfGroup(IGroupingItemModel model)
        {
            var theModels = new List<IGroupingItemModel>();

            foreach (var key in Map.Keys)
            {
                // Matches the parent's model by reference, so only direct children present in the
                // map are returned.
                var current = key.Parent as GroupingItemViewModel;
                if (current != null && current.Model == model)
                {
                    theModels.Add(key.Model);
                }
            }

            return theModels;
        }

        public GroupingItemViewModel CheckForPreviousExistingGroup(IGroupingItemModel group)
        {
            foreach (var pair in _prevMap)
            {
                // Name match comes first; a group with a null bandpass list returns null at the
                // first same-named entry.
                if (pair.Key.Name != group.Name)
                    continue;

                var bandpasses = group.Bandpasses;
                if (bandpasses == null)
                    return null;

                // Order does not matter: a snapshot list [A, B] matches a group list [B, A], since
                // the counts agree and each snapshot bandpass is contained.
                var hasSameBandpasses = pair.Value.All(bandpasses.Contains) &&
                                        bandpasses.Count == pair.Value.Count;
                if (hasSameBandpasses)
                    return pair.Key;
            }
            return null;
        }

        // User generated groups are saved within the templates. 
        // Clearing them is necessary when switching between venues
        public void ClearUserGroups()
        {
            // Iterating a ToList copy lets entries be removed inside the loop without invalidating
            // the enumerator.
            foreach (var pair in _groupingItemToBandpassMap.ToList())
            {
                var groupVM = pair.Key;
                if (groupVM == null)
                    continue;
                
                var parent = groupVM.Parent as GroupingItemViewModel;
                if (parent == null ||
                    parent.Model.GuidId != GroupingToolboxViewModel.UserGroupingGuid)
                    continue;

                _groupingItemToBandpassMap.Remove(groupVM);
            }
        }

        public void ClearGroupReferences(IEnumerable<IGroupingItemModel> groups)
        {
            foreach (var group in groups)
            foreach (var pair in _groupingItemToBandpassMap.ToList())
            {
                // Every node whose model shares the group's GuidId is removed, not just the first.
                if (pair.Key.Model.GuidId != group.GuidId)
                    continue;
                _groupingItemToBandpassMap.Remove(pair.Key);
            }
        }
    }
}
