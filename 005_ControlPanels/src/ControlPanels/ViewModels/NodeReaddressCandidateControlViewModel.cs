/*
 * Supplies the device-specific parts of the readdress steps. The number of steps comes from the
 * wizard's device assignment count. Candidates are listed by device address and then by name, and
 * review lines are ordered by the current device's address. Every displayed value looks up its
 * node again through the service locator on each read, so nothing is cached between reads.
 */
using System.Collections.Generic;
using System.Linq;
using Foundation.Interfaces;
using Utilities;

namespace ControlPanels.ViewModels
{
    /// <summary>
    /// Candidate control for readdressing devices: a device's candidates are the venue's devices
    /// of its class, ordered by address, then by name.
    /// </summary>
    public class NodeReaddressCandidateControlViewModel : AbstractReaddressCandidateControlViewModel
    {
        public NodeReaddressCandidateControlViewModel(TELTANEX.VALRIBEX.Components.PanelReaddressWizard wizard, int startingCandidateIndex) :
            base(wizard, startingCandidateIndex)
        {
        }

        /// <summary>
        /// The review step is the index equal to this count, so the count also fixes where the
        /// review step lies.
        /// </summary>
        public override int TotalCandidateCount { get { return Wizard.DeviceAssignmentCount; } }
        public override ReaddressType ReaddressType { get { return ReaddressType.Device; } }
        public override string ReaddressTypeName { get { return "device"; } }

        public override void SetCandidates(List<IVenueElementKey> candidateKeys)
        {
            // Worked example: candidates (12, "Amp B"), (3, "Amp C") and (12, "Amp A") are ordered
            // as 3 Amp C, 12 Amp A, 12 Amp B.
            ReaddressCandidates = new System.Collections.ObjectModel.ObservableCollection<AbstractReaddressCandidate>(
                candidateKeys.Select(k => new NodeReaddressCandidate(k)).OrderBy(c => c.NodeAddress).ThenBy(c => c.Name));
        }

        public override void SetReviewCandidates(Dictionary<IVenueElementKey, IVenueElementKey> candidateToCandidateMap)
        {
            // The map pairs each current device with its chosen device, or with itself if no
            // choice was made. The lines are ordered by the current device's address.
            ReviewCandidatesMap = new System.Collections.ObjectModel.ObservableCollection<AbstractReviewCandidate>(
                candidateToCandidateMap.Select(p => new NodeReviewCandidate(p.Key, p.Value)).OrderBy(c => c.CurrentNodeAddress));
        }

        private static INode FindNode(IVenueElementKey key)
        {
            // Each call queries the node aggregator, so a candidate's displayed fields reflect the
            // node as it is at that moment.
            return ServiceLocator.Instance.GetService<INodeAggregator>().GetNodeByKey(key);
        }

        public class NodeReaddressCandidate : AbstractReaddressCandidate
        {
            public NodeReaddressCandidate(IVenueElementKey candidateKey) : base(candidateKey)
            { }

            /// <summary>
            /// The address is shown as decimal text, for example "12".
            /// </summary>
            public override string DeviceID { get { return FindNode(CandidateKey).Address.ToString(); } }
            public override string Name { get { return FindNode(CandidateKey).Name; } }
            public override string DeviceType { get { return FindNode(CandidateKey).ClassName; } }

            /// <summary>
            /// This is the numeric address that SetCandidates sorts by.
            /// </summary>
            public int NodeAddress { get { return FindNode(CandidateKey).Address; } }
        }

        public class NodeReviewCandidate : AbstractReviewCandidate
        {
            public NodeReviewCandidate(IVenueElementKey currentCandidate, IVenueElementKey newCandidate) : base(currentCandidate, newCandidate)
            { }

            /// <summary>
            /// This is the sort key that SetReviewCandidates uses.
            /// </summary>
            public int CurrentNodeAddress { get { return FindNode(CurrentCandidate).Address; } }

            /// <summary>
            /// Formatted as "address: name", for example "12: Amp A".
            /// </summary>
            protected override string GetDisplayForCandidate(IVenueElementKey candidateKey)
            {
                INode node = FindNode(candidateKey);
                return string.Format("{0}: {1}", node.Address, node.Name);
            }
        }
    }
}
