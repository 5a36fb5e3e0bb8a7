using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Foundation.Interfaces;
using Infragistics.Windows.Ribbon;
using ModeManager;

namespace TELTANEX.VALRIBEX.Utilities.Ribbons
{
    /// <summary>
    /// Shows a ribbon group while any mode of its visibility-bound tools is active. A group that
    /// holds a tool shown in every mode is removed for good: it stays visible whatever the modes.
    /// </summary>
    public class GroupVisibilityBinder : IGroupVisibilityBinder
    {
        private readonly ModeBindingProvider _modeBindingProvider;
        private readonly Dictionary<RibbonGroup, List<Enum>> _groupModes = new Dictionary<RibbonGroup, List<Enum>>();
        private readonly HashSet<RibbonGroup> _alwaysVisibleGroups = new HashSet<RibbonGroup>();

        public GroupVisibilityBinder(ModeBindingProvider modeBindingProvider)
        {
            _modeBindingProvider = modeBindingProvider;
        }

        public void BindGroupToModes(List<Enum> modes, RibbonGroup group)
        {
            if (_alwaysVisibleGroups.Contains(group))
                return;

            List<Enum> groupModes;
            if (!_groupModes.TryGetValue(group, out groupModes))
            {
                groupModes = new List<Enum>();
                _groupModes.Add(group, groupModes);
            }

            groupModes.AddRange(modes.Where(mode => !groupModes.Contains(mode)));

            _modeBindingProvider.SetBinding(group, UIElement.VisibilityProperty, BindingType.VISIBILITY,
                groupModes.ToArray(), false, false, false);
        }

        public void RemoveBoundGroupForever(RibbonGroup group)
        {
            _alwaysVisibleGroups.Add(group);
            if (_groupModes.Remove(group))
            {
                // The group follows no modes any more; an empty mode list with invert keeps it shown.
                _modeBindingProvider.SetBinding(group, UIElement.VisibilityProperty, BindingType.VISIBILITY,
                    new Enum[0], true, false, false);
            }
        }
    }
}
