/*
 * Setup stores the designer panel, and RunWizard then collects its IHProReaddressable controls and
 * the distinct device and subconfiguration keys they use, each list sorted by device address. It
 * hands itself to PanelReaddressViewModel, and if that dialog is not cancelled it passes
 * CreateReaddressCommand to Caretaker.ExecuteAdd. CreateReaddressCommand reads ReaddressMap and
 * splits the changed entries into a node-address map and a subconfiguration IQ-address map. Both
 * maps are replayed on the affected controls, and undo replays them inverted. Nodes and
 * subconfigurations are looked up through ServiceLocator on every access, and Cleanup resets all
 * state.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using Caliburn.Micro;
using ControlPanels.ViewModels;
using Foundation;
using Foundation.Interfaces;
using TELTANEX.VALRIBEX.Controls;
using Utilities;

namespace TELTANEX.VALRIBEX.Components
{
    /// <summary>
    /// Moves the controls of a panel being designed from the devices (or subconfigurations) they
    /// show to others of the same kind. It gathers the readdressable controls (the selected ones
    /// with the controls inside them, or all of the panel's), lists the devices and
    /// subconfigurations they are assigned to, lets the user choose a new one for each in the
    /// readdress dialog, and on Finish readdresses the controls as one undoable step.
    /// </summary>
    public class PanelReaddressWizard
    {
        private IDesignerPanel _panel;
        /// <summary>
        /// Replaced on each RunWizard call by GatherReaddressables.
        /// </summary>
        private List<IHProReaddressable> _readdressables = new List<IHProReaddressable>();
        private List<IVenueElementKey> _deviceAssignments = new List<IVenueElementKey>();
        private List<IVenueElementKey> _subconfigAssignments = new List<IVenueElementKey>();
        /// <summary>
        /// Entries map a current key to its chosen replacement; entries that map a key to itself
        /// are ignored. The map is kept across RunWizard calls and is cleared only by Cleanup.
        /// </summary>
        private readonly Dictionary<IVenueElementKey, IVenueElementKey> _readdressMap = new Dictionary<IVenueElementKey, IVenueElementKey>();

        public void Setup(IDesignerPanel panel)
        {
            // Must be called before RunWizard, which does nothing while no panel is set.
            _panel = panel;
        }

        public int DeviceAssignmentCount
        {
            get { return _deviceAssignments.Count; }
        }

        public int SubconfigAssignmentCount
        {
            get { return _subconfigAssignments.Count; }
        }

        /// <summary>
        /// The devices the controls show, by address.
        /// </summary>
        public IList<IVenueElementKey> DeviceAssignments
        {
            get { return _deviceAssignments; }
        }

        /// <summary>
        /// The subconfigurations the controls show, by their device's address.
        /// </summary>
        public IList<IVenueElementKey> SubconfigAssignments
        {
            get { return _subconfigAssignments; }
        }

        /// <summary>
        /// The new device or subconfiguration chosen for each current one.
        /// </summary>
        public Dictionary<IVenueElementKey, IVenueElementKey> ReaddressMap
        {
            get { return _readdressMap; }
        }

        /// <summary>
        /// The venue's devices of the same class as the given one, itself included.
        /// </summary>
        public List<IVenueElementKey> GetDeviceCandidates(IVenueElementKey deviceKey)
        {
            // An unknown key gives an empty list. Otherwise every venue node with the same ClassID
            // is returned, and the current node is included because it matches itself.
            INode current = NodeAggregator.GetNodeByKey(deviceKey);
            if (current == null)
                return new List<IVenueElementKey>();
            return NodeAggregator.VenueNodes.Where(n => n.ClassID == current.ClassID).Select(n => n.Key).ToList();
        }

        /// <summary>
        /// The subconfigurations the given one can be exchanged for, itself included.
        /// </summary>
        public List<IVenueElementKey> GetSubconfigCandidates(IVenueElementKey subconfigKey)
        {
            // A null result counts as no candidates. The original key is put first when missing,
            // so keeping it is always offered.
            var candidates = SubconfigurationTracker.FindCompatibleSubconfigurations(subconfigKey) ?? new List<IVenueElementKey>();
            if (!candidates.Contains(subconfigKey))
                candidates.Insert(0, subconfigKey);
            return candidates;
        }

        public void RunWizard(bool useSelectedControls)
        {
            if (_panel == null)
                return;

            GatherReaddressables(useSelectedControls);
            var subconfigurationTracker = SubconfigurationTracker;
            // Keys with no known node are dropped before sorting, so the address lookup in OrderBy
            // never meets null. Distinct lists a device once even when several controls use it;
            // for example, controls on nodes 5, 3 and 5 give the keys for 3, then 5.
            _deviceAssignments = _readdressables.SelectMany(r => r.GetReaddressableDeviceKeys())
                .Where(k => NodeAggregator.GetNodeByKey(k) != null).Distinct()
                .OrderBy(k => NodeAggregator.GetNodeByKey(k).Address).ToList();
            // Subconfigurations are filtered and deduplicated the same way, then sorted by the
            // address of the node that owns them.
            _subconfigAssignments = _readdressables.SelectMany(r => r.GetReaddressableSubconfigKeys())
                .Where(k => subconfigurationTracker.FindSubconfiguration(k) != null).Distinct()
                .OrderBy(k => subconfigurationTracker.FindSubconfiguration(k).INode.Address).ToList();

            // With nothing to readdress, only an information dialog is built and no readdress
            // dialog or command follows.
            if (DeviceAssignmentCount == 0 && SubconfigAssignmentCount == 0)
            {
                new Dialog<Answer>(DialogType.Information, "Readdress Controls", "None of the controls is assigned to a device.", Answer.OK);
                return;
            }

            var dialog = new PanelReaddressViewModel(this);
            IoC.Get<IWindowGovernor>().ShowDialog(dialog, null, PanelReaddressViewModel.DialogOptions());
            // Cancelling leaves the controls untouched and records no undo step.
            if (!dialog.WasCancelled)
                Caretaker.Instance.ExecuteAdd(CreateReaddressCommand());
        }

        public void Cleanup()
        {
            // Clearing the map here is what stops choices from one run carrying into the next.
            _panel = null;
            _readdressables.Clear();
            _deviceAssignments.Clear();
            _subconfigAssignments.Clear();
            _readdressMap.Clear();
        }

        /// <summary>
        /// The step that moves the chosen controls to the new devices and subconfigurations;
        /// only the controls that show a changed one are moved, and undoing moves those back.
        /// </summary>
        public ICommand CreateReaddressCommand()
        {
            var subconfigurationTracker = SubconfigurationTracker;
            var nodeMap = new Dictionary<ushort, ushort>();
            var objectMap = new Dictionary<IQNetAddress, IQNetAddress>();
            // Pairs whose key maps to itself are skipped. When both keys resolve to nodes, the
            // pair becomes a node-address entry, so node 12 to node 14 gives nodeMap[12] = 14.
            // Otherwise both keys are tried as subconfigurations, and a pair that resolves on only
            // one side is dropped.
            foreach (var pair in _readdressMap.Where(p => !p.Key.Equals(p.Value)))
            {
                INode from = NodeAggregator.GetNodeByKey(pair.Key);
                INode to = NodeAggregator.GetNodeByKey(pair.Value);
                if (from != null && to != null)
                {
                    nodeMap[from.Address] = to.Address;
                    continue;
                }
                ISubConfiguration fromSubconfig = subconfigurationTracker.FindSubconfiguration(pair.Key);
                ISubConfiguration toSubconfig = subconfigurationTracker.FindSubconfiguration(pair.Value);
                if (fromSubconfig != null && toSubconfig != null)
                    objectMap[fromSubconfig.IQAddress] = toSubconfig.IQAddress;
            }

            // Only controls that use at least one changed key go into the command, so undo and
            // redo touch no other control.
            var changedKeys = new HashSet<IVenueElementKey>(_readdressMap.Where(p => !p.Key.Equals(p.Value)).Select(p => p.Key));
            var controls = _readdressables.Where(r => r.GetReaddressableDeviceKeys().Concat(r.GetReaddressableSubconfigKeys()).Any(changedKeys.Contains)).ToList();
            return new ReaddressCommand(controls, nodeMap, objectMap);
        }

        private void GatherReaddressables(bool useSelectedControls)
        {
            // Uses either the designer's selection or every control in the design container except
            // the root component, which is the panel itself.
            IEnumerable<Control> roots = useSelectedControls
                ? _panel.GetSelection().OfType<Control>()
                : _panel.Host.Container.Components.OfType<Control>().Where(c => c != _panel.Host.RootComponent);

            var found = new List<IHProReaddressable>();
            foreach (var control in roots)
                Gather(control, found);
            _readdressables = found;
        }

        private static void Gather(Control control, List<IHProReaddressable> found)
        {
            var readdressable = control as IHProReaddressable;
            // The Contains check keeps a control from being added twice when it is both selected
            // and inside another selected control.
            if (readdressable != null && !found.Contains(readdressable))
                found.Add(readdressable);
            // Descends into child controls, so controls nested in containers are readdressed as
            // well.
            foreach (Control child in control.Controls)
                Gather(child, found);
        }

        private static INodeAggregator NodeAggregator
        {
            // Fetched on each access; nothing is cached.
            get { return ServiceLocator.Instance.GetService<INodeAggregator>(); }
        }

        private static ISubconfigurationTracker SubconfigurationTracker
        {
            get { return ServiceLocator.Instance.GetService<ISubconfigurationTracker>(); }
        }

        private class ReaddressCommand : ICommand
        {
            private readonly List<IHProReaddressable> _controls;
            private readonly Dictionary<ushort, ushort> _nodeMap;
            private readonly Dictionary<IQNetAddress, IQNetAddress> _objectMap;

            public ReaddressCommand(List<IHProReaddressable> controls, Dictionary<ushort, ushort> nodeMap, Dictionary<IQNetAddress, IQNetAddress> objectMap)
            {
                _controls = controls;
                _nodeMap = nodeMap;
                _objectMap = objectMap;
            }

            public bool Execute()
            {
                Apply(_nodeMap, _objectMap);
                return true;
            }

            public bool Unexecute()
            {
                // Undo inverts each map and applies it the same way; for example, node 12 to 14
                // becomes 14 to 12.
                var nodeBack = new Dictionary<ushort, ushort>();
                foreach (var pair in _nodeMap)
                    nodeBack[pair.Value] = pair.Key;
                var objectBack = new Dictionary<IQNetAddress, IQNetAddress>();
                foreach (var pair in _objectMap)
                    objectBack[pair.Value] = pair.Key;
                Apply(nodeBack, objectBack);
                return true;
            }

            private void Apply(Dictionary<ushort, ushort> nodeMap, Dictionary<IQNetAddress, IQNetAddress> objectMap)
            {
                foreach (var control in _controls)
                {
                    // Subconfiguration addresses are applied before node addresses, and an empty
                    // map is not passed on. Undo keeps the same order.
                    if (objectMap.Count > 0)
                        control.Readdress(objectMap);
                    if (nodeMap.Count > 0)
                        control.Readdress(nodeMap);
                }
            }
        }
    }
}
