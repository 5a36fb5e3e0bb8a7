/*
 * Supplies the subconfiguration form of the readdress candidate control. Its count comes from the
 * wizard's subconfiguration assignments, and its candidate and review rows wrap subconfiguration
 * keys. Both lists are rebuilt from keys, then ordered by owning node address and then by display
 * text. The nested row types resolve each key through the service-located tracker on first use and
 * cache the result, and their display properties read from that cached object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Caliburn.Micro;
using Foundation;
using Foundation.Interfaces;
using TELTANEX.VALRIBEX.Storage;
using Utilities;

namespace ControlPanels.ViewModels
{
    public class SubconfigReaddressCandidateControlViewModel : AbstractReaddressCandidateControlViewModel
    {
        public SubconfigReaddressCandidateControlViewModel(TELTANEX.VALRIBEX.Components.PanelReaddressWizard wizard, int startingCandidateIndex) :
            base(wizard, startingCandidateIndex)
        {

        }

        public override int TotalCandidateCount { get { return Wizard.SubconfigAssignmentCount; } }
        public override ReaddressType ReaddressType { get { return ReaddressType.Subconfig; } }

        /// <summary>
        /// ReaddressCandidates is reassigned to a new sorted collection rather than sorted in
        /// place. The sort key is the owning node address, with ties broken by Name. For example,
        /// candidates on nodes 5 and 2 list node 2 first, and two subconfigurations on node 2 order
        /// by their "node: subconfiguration" names.
        /// </summary>
        public override void SetCandidates(List<IVenueElementKey> candidateKeys)
        {
            ClearCandidates();

            SubconfigReaddressCandidate candidate;
            // Populate the list
            foreach (var key in candidateKeys)
            {
                candidate = new SubconfigReaddressCandidate(key);
                ReaddressCandidates.Add(candidate);
            }

            // Sort it
            var sortedCandidates = ReaddressCandidates.OrderBy(x => (x as SubconfigReaddressCandidate).NodeAddress)
                .ThenBy(x => x.Name);
            ReaddressCandidates = new System.Collections.ObjectModel.ObservableCollection<AbstractReaddressCandidate>(sortedCandidates);
        }

        /// <summary>
        /// Each map entry becomes one review row pairing a current subconfiguration with its
        /// replacement. Rows sort by the current side's node address, then by CurrentCandidateText.
        /// </summary>
        public override void SetReviewCandidates(Dictionary<IVenueElementKey, IVenueElementKey> candidateToCandidateMap)
        {
            ReviewCandidatesMap.Clear();

            SubconfigReviewCandadate candidate;
            // Populate the list
            foreach (var key in candidateToCandidateMap)
            {
                candidate = new SubconfigReviewCandadate(key.Key, key.Value);
                ReviewCandidatesMap.Add(candidate);
            }

            // Sort it
            var sortedCandidates = ReviewCandidatesMap.OrderBy(x => (x as SubconfigReviewCandadate).CurrentNodeAddress)
                .ThenBy(x => x.CurrentCandidateText);
            ReviewCandidatesMap = new System.Collections.ObjectModel.ObservableCollection<AbstractReviewCandidate>(sortedCandidates);
        }

        public override string ReaddressTypeName { get { return "subconfiguration"; } }

        public class SubconfigReaddressCandidate : AbstractReaddressCandidate
        {
            public SubconfigReaddressCandidate(IVenueElementKey candidateKey) : base(candidateKey)
            { }

            ISubConfiguration _subconfiguration;
            /// <summary>
            /// Looked up once and cached. Because the cache test is a null check, a null lookup
            /// result is retried on the next read.
            /// </summary>
            ISubConfiguration Subconfiguration
            {
                get
                {
                    if (_subconfiguration == null)
                    {
                        _subconfiguration = SubconfigurationTracker.FindSubconfiguration(CandidateKey);
                    }
                    return _subconfiguration;
                }
            }

            /// <summary>
            /// Fetched from the service locator on every access rather than stored.
            /// </summary>
            static ISubconfigurationTracker SubconfigurationTracker
            {
                get { return ServiceLocator.Instance.GetService<ISubconfigurationTracker>(); }
            }

            #region IAbstractReaddressCandidate
            public override string DeviceID { get { return Subconfiguration.INode.Address.ToString(); } }
            public override string Name { get { return Subconfiguration.INode.Name + ": " + Subconfiguration.Name; } }
            public override string DeviceType { get { return Subconfiguration.INode.ClassName; } }
            #endregion

            /// <summary>
            /// Sort key used by SetCandidates.
            /// </summary>
            public int NodeAddress { get { return Subconfiguration.INode.Address; } }
        }

        public class SubconfigReviewCandadate : AbstractReviewCandidate
        {
            public SubconfigReviewCandadate(IVenueElementKey currentCandidate, IVenueElementKey newCandidate) : base(currentCandidate, newCandidate)
            { }

            ISubConfiguration _currentSubconfiguration;
            ISubConfiguration _newSubconfiguration;
            /// <summary>
            /// The current and new sides are cached separately, each looked up on its first read.
            /// </summary>
            ISubConfiguration CurrentSubconfiguration
            {
                get
                {
                    if (_currentSubconfiguration == null)
                    {
                        _currentSubconfiguration = SubconfigurationTracker.FindSubconfiguration(CurrentCandidate);
                    }
                    return _currentSubconfiguration;
                }
            }

            ISubConfiguration NewSubconfiguration
            {
                get
                {
                    if (_newSubconfiguration == null)
                    {
                        _newSubconfiguration = SubconfigurationTracker.FindSubconfiguration(NewCandidate);
                    }
                    return _newSubconfiguration;
                }
            }

            static ISubconfigurationTracker SubconfigurationTracker
            {
                get { return ServiceLocator.Instance.GetService<ISubconfigurationTracker>(); }
            }

            public int CurrentNodeAddress { get { return CurrentSubconfiguration.INode.Address; } }

            #region AbstractReaddressCandidateControlViewModel.AbstractReviewCandidate
            /// <summary>
            /// A key equal to CurrentCandidate shows the current subconfiguration, and any other
            /// key shows the new one. The text is address, node name and subconfiguration name, for
            /// example "12: NodeA: Sub1".
            /// </summary>
            protected override string GetDisplayForCandidate(IVenueElementKey candidateKey)
            {
                ISubConfiguration subconfiguration = null;
                if (candidateKey.Equals(CurrentCandidate))
                {
                    subconfiguration = CurrentSubconfiguration;
                }
                else
                {
                    subconfiguration = NewSubconfiguration;
                }

                return string.Format("{0}: {1}: {2}", subconfiguration.INode.Address.ToString(), subconfiguration.INode.Name, subconfiguration.Name);
            }
            #endregion
        }
    }
}
