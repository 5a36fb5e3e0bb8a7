/*
 * Builds the tree of grouping nodes beneath one speaker template and records each node's
 * bandpasses in a shared GroupingMap. LoadChildren picks one of two paths: the user-grouping
 * template gets one node per user group, while any other template either recurses into child
 * templates or, when it has array children, adds circuit and bandpass group nodes. Nodes that
 * match a group from the map's previous snapshot take over that group's GuidId, so a reload keeps
 * group identity.
 */
using System.Linq;
using TELTANEX.VALRIBEX.Storage;

namespace PMComponents.ViewModels
{
    public class GroupTemplateViewModel : GroupingItemViewModel
    {
        private readonly GroupingMap _map;

        public GroupTemplateViewModel(SpeakerTemplate template, GroupingItemViewModel parent, GroupingMap map) : base(parent)
        {
            Model = template;
            _map = map;
        }

        public override void LoadChildren()
        {
            var template = Model as SpeakerTemplate;
            if (template == null)
                return;

            // Only the template whose GuidId equals UserGroupingGuid takes the user-group path.
            var isUserGroup = template.GuidId == GroupingToolboxViewModel.UserGroupingGuid;
            // we want to grab the bandpasses to load visually
            // to see if they are supposed to be muted
            Model.Bandpasses = template.GetBandpasses();

            if (isUserGroup)
                LoadUserGroups();
            else
                LoadVenueChildren(template);
        }

        private void LoadVenueChildren(SpeakerTemplate model)
        {
            // A template with no array children only holds sub-templates, found by ParentGuid;
            // each is loaded right away, so the whole subtree is built depth-first.
            if (!model.ArrayChildrenKeys.Any())
            {
                var templates = GroupingToolboxViewModel.AllTemplates.Where(t => t.ParentGuid == model.GuidId).ToList();
                foreach (var template in templates)
                {
                    var group = new GroupTemplateViewModel(template, this, _map);
                    var savedGroup = _map.CheckForPreviousExistingGroup(template);
                    // Reusing the saved GuidId ties the new node to the group recorded before the
                    // last BackupMap.
                    if (savedGroup != null) group.Model.GuidId = savedGroup.Model.GuidId;
                    Children.Add(group);
                    _map.Map.Add(group, template.GetBandpasses());
                    group.LoadChildren();
                }
            }
            else
            {
                var circuitGroups = model.GetCircuitGroups();
                CheckForAddingCircuitBandpassesToMap(circuitGroups);

                var bpGroups = model.GetBandpassGroups();
                CheckForAddingCircuitBandpassesToMap(bpGroups);
            }
        }

        private void CheckForAddingCircuitBandpassesToMap(System.Collections.Generic.IEnumerable<CircuitBandpassGroup> items)
        {
            foreach (var cbpGroup in items)
            {
                var group = new CircuitBandpassGroupViewModel(cbpGroup, this);
                var savedGroup = _map.CheckForPreviousExistingGroup(cbpGroup);                
                if (savedGroup != null) group.Model.GuidId = savedGroup.Model.GuidId;
                Children.Add(group);
                // The map entry shares the group's own list, not a copy.
                _map.Map.Add(group, cbpGroup.Bandpasses);
            }
        }

        private void LoadUserGroups()
        {
            // Stale user-group nodes are removed from both the tree and the map first, so
            // reloading never duplicates them.
            Children.Clear();
            _map.ClearUserGroups();

            foreach (var userCircuitGroup in GroupingToolboxViewModel.UserGroups)
            {
                userCircuitGroup.IsUserGroup = true;
                var vm = new CircuitBandpassGroupViewModel(userCircuitGroup, this);
                Children.Add(vm);
                _map.Map.Add(vm, userCircuitGroup.Bandpasses);
                GroupingToolboxViewModel.DetermineAndUpdateMuteIconStyle(vm);
                GroupingToolboxViewModel.UpdateBandpassToGroupingMap();
            }
        }       
    }
}
