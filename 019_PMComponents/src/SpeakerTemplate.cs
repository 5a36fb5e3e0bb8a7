using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Foundation;
using Foundation.Interfaces;
using TELTANEX.VALRIBEX.Storage;
using PMComponents.Interfaces;
using PMComponents.ViewModels;
using Utilities;

namespace PMComponents
{
    public class SpeakerTemplate : IGroupingItemModel
    {
        /// <summary>
        /// Static, so every instance shares the mediator assigned by the most recently constructed
        /// template.
        /// </summary>
        private static IPMVenueItemMediator _pmVenueMediator;
        private readonly List<IVenueElementKey> _arrayChildrenKeys;
        private string _name;

        /// <summary>
        /// CTOR for SpeakerTemplate class
        /// </summary>
        /// <param name="name"></param>
        /// <param name="parent"></param>
        public SpeakerTemplate(string name, Guid parent)
        {
            _name = name;
            _pmVenueMediator = ServiceLocator.Instance.GetService<IPMVenueItemMediator>();
            ParentGuid = parent;
            GuidId = Guid.NewGuid();
            _arrayChildrenKeys = new List<IVenueElementKey>();
            
            // While refresh actions are suspended, creating a template raises no change event;
            // listeners see only later changes.
            if (SuspendAction.ActionIsSuspended(SuspendAction.SuspendActionType.Refresh))
            {
                return;
            }

            if (SpeakerTemplatesChanged != null)
            {
                SpeakerTemplatesChanged();
            }
        }

        /// <summary>
        /// Gets or sets the name of the SpeakerTemplate
        /// </summary>
        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;

                // The name is stored even when suspended; only the change notification is skipped.
                if (SuspendAction.ActionIsSuspended(SuspendAction.SuspendActionType.Refresh))
                {
                    return;
                }

                if (SpeakerTemplatesChanged != null)
                {
                    SpeakerTemplatesChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the  unique ID for the SpeakerTemplate
        /// </summary>
        public Guid GuidId { get; set; }

        /// <summary>
        /// Gets the list of child arrays
        /// </summary>
        public List<IVenueElementKey> ArrayChildrenKeys
        {
            get { return _arrayChildrenKeys; }
        }

        /// <summary>
        /// Gets or sets the parent for the SpeakerTemplate
        /// </summary>
        public Guid ParentGuid { get; set; }

        /// <summary>
        /// Gets whether the group is a user group or not
        /// </summary>
        public bool IsUserGroup
        {
            get { return false; }
        }

        /// <summary>
        /// Gets or sets the list of bandpasses for export
        /// </summary>
        public List<IBandpass> Bandpasses { get; set; }

        /// <summary>
        /// Event for a Speaker Template Change
        /// </summary>
        public static event SpeakerTemplateChanged SpeakerTemplatesChanged;

        /// <summary>
        /// Gets the list of ICircuits of all
        /// </summary>
        /// <param name="getAll">Gets all or just the array</param>
        /// <returns>The list of ICircuits</returns>
        private List<ICircuit> GetCircuits(bool getAll)
        {
            var list = new List<ICircuit>();

            if (ArrayChildrenKeys.Count > 0)
            {
                //Only go one down if not get all
                var localGetAll = getAll ? ArrayChildrenKeys.Count : 1;

                for (var i = 0; i < localGetAll; i++)
                {
                    var arrayVM = _pmVenueMediator.CircuitableContainers.FirstOrDefault(vm => Equals(vm.Model.Key, ArrayChildrenKeys[i]));

                    if (arrayVM != null)
                    {
                        var array = arrayVM.Model as CircuitableGriddedNodeCollection;
                        if (array != null)
                        {
                            list.AddRange(array.GetCircuitsSortedInsideToOutside());
                        }
                    }
                }
                // A template that holds arrays returns here and never descends into child
                // templates, so arrays and child templates are not combined.
                return list;
            }

            if (!getAll)
            {
                return list;
            }

            //Go through any child templates 
            var children = GroupingToolboxViewModel.AllTemplates.Where(t => t.ParentGuid == GuidId).ToList();
            //Get any circuits on that speaker array
            foreach (var template in children)
            {
                // Recursion goes through every nested level; Distinct drops repeats only within
                // each child's own result, not across children.
                list.AddRange(template.GetCircuits(true).Distinct());
            }

            return list;
        }

        /// <summary>
        /// Determines if the SpeakerTemplate has any circuits underneath of it
        /// </summary>
        /// <returns>Whether or not it has circuits</returns>
        public bool HasCircuits()
        {
            //If it has arrays
            if (ArrayChildrenKeys.Count > 0)
            {
                foreach (var key in ArrayChildrenKeys)
                {
                    //get the array
                    var arrayVM = _pmVenueMediator.CircuitableContainers.FirstOrDefault(
                        vm => Equals(vm.Model.Key, key));
                    if (arrayVM != null)
                    {
                        var array = arrayVM.Model as CircuitableGriddedNodeCollection;
                        if (array != null)
                        {
                            //return true if any of the circuits are not null
                            var circuitLists = array.Circuits.ToList();
                            // Circuit lists and entries inside them may be null; only a non-null
                            // circuit counts.
                            if (circuitLists.Where(list => list != null).SelectMany(list => list, (list, circuit) => circuit).Any(c => c != null))
                            {
                                return true;
                            }
                        }
                    }
                }
            }

            //Otherwise get the child speakertemplates
            var childTemplates = GroupingToolboxViewModel.AllTemplates.Where(t => t.ParentGuid == GuidId).ToList();
            //return true if any of the child templates have circuits
            return childTemplates.Any(template => template.HasCircuits());
        }

        /// <summary>
        /// Gets all arrays within a SpeakerTemplate
        /// </summary>
        /// <returns>List of Speaker Arrays</returns>
        public List<ICircuitableContainerViewModel> GetSpeakerArrays()
        {
            // Keys whose container is not found in the mediator are dropped rather than returned
            // as null.
            var list = ArrayChildrenKeys.Select(key => _pmVenueMediator.CircuitableContainers.FirstOrDefault(vm => Equals(vm.Model.Key, key))).Where(arrayVM => arrayVM != null).ToList();

            return list.Distinct().ToList();
        }

        /// <summary>
        /// Gets all child templates from a SpeakerTemplate
        /// </summary>
        /// <returns>List of child templates</returns>
        public List<SpeakerTemplate> ChildTemplates()
        {
            var list = new List<SpeakerTemplate>();

            var childTemplates = GroupingToolboxViewModel.AllTemplates.Where(template => template.ParentGuid == GuidId);

            foreach (var child in childTemplates)
            {
                list.Add(child);
                // Depth-first: each child is followed by all its descendants before the next
                // sibling.
                list.AddRange(child.ChildTemplates());
            }

            return list;
        }

        /// <summary>
        /// Gets the bandpass groups for the speaker template
        /// </summary>
        /// <returns>the list of bandpass groups</returns>
        public List<CircuitBandpassGroup> GetCircuitGroups()
        {
            var bandpassGroups = new List<CircuitBandpassGroup>();

            var circuits = GetCircuits(true);

            var iCount = circuits.Count;

            for (var i = 0; i < iCount; i++)
            {
                var bandpassList = new List<IBandpass>();
                var name = string.Format("Circuit {0}", i + 1);

                bandpassList.AddRange(circuits[i].Bandpasses);
                // Other circuits sharing this circuit's Id are folded into this group and removed
                // from the list, so each Id yields one group named by its first position. Example:
                // Ids A, B, A give "Circuit 1" with both A circuits' bandpasses, then "Circuit 2"
                // for B.
                var circs = circuits.Where(c => c != circuits[i] && c.Id == circuits[i].Id).ToList();
                if (circs.Count > 0)
                {
                    foreach (var circuit in circs)
                    {
                        bandpassList.AddRange(circuit.Bandpasses);
                        circuits.Remove(circuit);
                        // The bound shrinks with each removal so the loop never indexes past the
                        // shortened list; removed entries always come after i, so earlier
                        // positions are unaffected.
                        iCount--;
                    }
                }

                bandpassGroups.Add(new CircuitBandpassGroup(name, bandpassList, GuidId));
            }
            return bandpassGroups;
        }

        /// <summary>
        /// Gets the list of all the bandpasses in the template
        /// </summary>
        /// <returns>The list of bandpasses</returns>
        public List<IBandpass> GetBandpasses()
        {
            var list = new List<IBandpass>();

            var all = GetCircuits(true);
            foreach (var circuit in all)
            {
                // Only SpeakerBandpass instances are kept; other bandpass kinds on a circuit are
                // ignored.
                list.AddRange(circuit.Bandpasses.OfType<SpeakerBandpass>().ToList());
            }

            return list;
        }

        /// <summary>
        /// Gets the bandpass groups of the speakertemplate sorted by SuperType
        /// </summary>
        /// <returns>The list of bandpass groups</returns>
        public List<CircuitBandpassGroup> GetBandpassGroups()
        {
            var bandpassDictionary = new Dictionary<BandpassSuperType, List<IBandpass>>();

            var bandpasses = GetBandpasses();

            foreach (var bp in bandpasses)
            {
                var superType = FindSuperType(bp);

                if (bandpassDictionary.ContainsKey(superType))
                {
                    bandpassDictionary[superType].Add(bp);
                }
                else
                {
                    bandpassDictionary.Add(superType, new List<IBandpass> { bp });
                }
            }

            // Group order follows the first appearance of each super type in the bandpass list,
            // not the enum order.
            return bandpassDictionary.Select(pair => new CircuitBandpassGroup(GetDisplayName(pair.Key), pair.Value, GuidId)).ToList();
        }

        /// <summary>
        /// Finds the SuperType for a bandpass
        /// </summary>
        /// <param name="b">the IBandpass</param>
        /// <returns>The BandpassSuperType of the bandpass</returns>
        private static BandpassSuperType FindSuperType(IBandpass b)
        {
            // Low, Tweeter, Frontfill, Eq and Full all fall into the Lows group.
            if (b.Type == BandpassChannelTypes.Low ||
                    b.Type == BandpassChannelTypes.Tweeter ||
                    b.Type == BandpassChannelTypes.Frontfill ||
                    b.Type == BandpassChannelTypes.Eq ||
                    b.Type == BandpassChannelTypes.Full)
            {
                return BandpassSuperType.Lows;
            }
            else if (b.Type == BandpassChannelTypes.Passive)
            {
                return BandpassSuperType.Passive;
            }
            else if (b.Type == BandpassChannelTypes.Mid)
            {
                return BandpassSuperType.Mids;
            }
            else if (b.Type == BandpassChannelTypes.MidHigh)
            {
                return BandpassSuperType.MidHighs;
            }
            else if (b.Type == BandpassChannelTypes.High)
            {
                return BandpassSuperType.Highs;
            }
            else if (b.Type.IsSub())
            {
                return BandpassSuperType.Subs;
            }

            // Types matching no branch are grouped under None.
            return BandpassSuperType.None;
        }

        /// <summary>
        /// Gets the display name based on a bandpasssupertype
        /// </summary>
        /// <param name="value">the bandpasssupertype</param>
        /// <returns>The display name as a string</returns>
        private string GetDisplayName(Enum value)
        {
            // Values with a Description attribute, such as MidHighs, show that text; returns an
            // empty string when conversion yields null.
            EnumDescConverter desc = new EnumDescConverter(value.GetType());
            object o = desc.ConvertTo(value, value.GetType());
            if (o == null)
            {
                return string.Empty;
            }
            return o.ToString();
        }

        /// <summary>
        /// Enum for bandpass types
        /// </summary>
        private enum BandpassSuperType
        {
            /// <summary>
            /// Low
            /// </summary>
            Lows,
            /// <summary>
            /// Passive
            /// </summary>
            Passive,
            /// <summary>
            /// Mid
            /// </summary>
            Mids,
            /// <summary>
            /// MidHigh
            /// </summary>
            [Description("Mid-Highs")]
            MidHighs,
            /// <summary>
            /// High
            /// </summary>
            Highs,
            /// <summary>
            /// Subwoofer
            /// </summary>
            Subs,
            /// <summary>
            /// Not used value
            /// </summary>
            None,
        }
    }
}
