using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Caliburn.Micro;
using Foundation.Interfaces;

namespace ControlPanels.ViewModels
{
    /// <summary>
    /// The steps of the readdress dialog for one kind of assignment: at each index from 0 to
    /// TotalCandidateCount - 1 the user chooses the new device (or subconfiguration) for one
    /// current assignment from its candidates; at index TotalCandidateCount the choices are
    /// reviewed. Index -1 is the dialog's type selection. The choices go into the wizard's
    /// readdress map, which a new candidate control starts empty.
    /// </summary>
    public abstract class AbstractReaddressCandidateControlViewModel : PropertyChangedBase
    {
        private ObservableCollection<AbstractReaddressCandidate> _readdressCandidates = new ObservableCollection<AbstractReaddressCandidate>();
        private ObservableCollection<AbstractReviewCandidate> _reviewCandidatesMap = new ObservableCollection<AbstractReviewCandidate>();
        private AbstractReaddressCandidate _selectedCandidate;

        protected AbstractReaddressCandidateControlViewModel(TELTANEX.VALRIBEX.Components.PanelReaddressWizard wizard, int startingCandidateIndex)
        {
            Wizard = wizard;
            Wizard.ReaddressMap.Clear();
            CurrentCandidateIndex = startingCandidateIndex;
            LoadCurrentStep();
        }

        protected TELTANEX.VALRIBEX.Components.PanelReaddressWizard Wizard { get; private set; }

        public int CurrentCandidateIndex { get; private set; }

        public abstract int TotalCandidateCount { get; }

        public abstract ReaddressType ReaddressType { get; }

        public abstract string ReaddressTypeName { get; }

        /// <summary>
        /// The current assignments, in the order the steps take them.
        /// </summary>
        private IList<IVenueElementKey> Assignments
        {
            get { return ReaddressType == ReaddressType.Device ? Wizard.DeviceAssignments : Wizard.SubconfigAssignments; }
        }

        private List<IVenueElementKey> GetCandidateKeys(IVenueElementKey assignment)
        {
            return ReaddressType == ReaddressType.Device ? Wizard.GetDeviceCandidates(assignment) : Wizard.GetSubconfigCandidates(assignment);
        }

        public abstract void SetCandidates(List<IVenueElementKey> candidateKeys);

        public abstract void SetReviewCandidates(Dictionary<IVenueElementKey, IVenueElementKey> candidateToCandidateMap);

        public ObservableCollection<AbstractReaddressCandidate> ReaddressCandidates
        {
            get { return _readdressCandidates; }
            protected set
            {
                _readdressCandidates = value;
                NotifyOfPropertyChange(() => ReaddressCandidates);
            }
        }

        public ObservableCollection<AbstractReviewCandidate> ReviewCandidatesMap
        {
            get { return _reviewCandidatesMap; }
            protected set
            {
                _reviewCandidatesMap = value;
                NotifyOfPropertyChange(() => ReviewCandidatesMap);
            }
        }

        /// <summary>
        /// The assignment being readdressed at this step; null on the type selection and review.
        /// </summary>
        public IVenueElementKey CurrentAssignment
        {
            get { return IsChoosing ? Assignments[CurrentCandidateIndex] : null; }
        }

        public AbstractReaddressCandidate SelectedCandidate
        {
            get { return _selectedCandidate; }
            set
            {
                _selectedCandidate = value;
                if (IsChoosing && value != null)
                    Wizard.ReaddressMap[CurrentAssignment] = value.CandidateKey;
                NotifyOfPropertyChange(() => SelectedCandidate);
            }
        }

        public bool IsChoosing
        {
            get { return CurrentCandidateIndex >= 0 && CurrentCandidateIndex < TotalCandidateCount; }
        }

        public bool IsReviewing
        {
            get { return CurrentCandidateIndex == TotalCandidateCount; }
        }

        public string StepText
        {
            get
            {
                return IsChoosing
                    ? string.Format("Choose the new {0} for {1} of {2}.", ReaddressTypeName, CurrentCandidateIndex + 1, TotalCandidateCount)
                    : IsReviewing ? string.Format("Review the {0} readdressing, then Finish.", ReaddressTypeName) : string.Empty;
            }
        }

        public void DoNextAction()
        {
            CurrentCandidateIndex++;
            LoadCurrentStep();
        }

        public void DoPreviousAction()
        {
            CurrentCandidateIndex--;
            LoadCurrentStep();
        }

        public void NotifyAllBindings()
        {
            Refresh();
        }

        protected void ClearCandidates()
        {
            ReaddressCandidates.Clear();
        }

        /// <summary>
        /// On a choosing step lists the candidates and selects the one chosen before, or else
        /// the current assignment itself; on the review lists every choice.
        /// </summary>
        private void LoadCurrentStep()
        {
            if (IsChoosing)
            {
                var assignment = CurrentAssignment;
                SetCandidates(GetCandidateKeys(assignment));
                IVenueElementKey chosen;
                if (!Wizard.ReaddressMap.TryGetValue(assignment, out chosen))
                    chosen = assignment;
                SelectedCandidate = ReaddressCandidates.FirstOrDefault(c => c.CandidateKey.Equals(chosen));
            }
            else
            {
                ClearCandidates();
                _selectedCandidate = null;
                if (IsReviewing)
                    SetReviewCandidates(Assignments.ToDictionary(a => a, a => Wizard.ReaddressMap.ContainsKey(a) ? Wizard.ReaddressMap[a] : a));
            }
        }

        /// <summary>
        /// A device or subconfiguration the user can choose.
        /// </summary>
        public abstract class AbstractReaddressCandidate
        {
            protected AbstractReaddressCandidate(IVenueElementKey candidateKey)
            {
                CandidateKey = candidateKey;
            }

            public IVenueElementKey CandidateKey { get; private set; }

            public abstract string DeviceID { get; }
            public abstract string Name { get; }
            public abstract string DeviceType { get; }
        }

        /// <summary>
        /// One line of the review: the current assignment and the one chosen for it.
        /// </summary>
        public abstract class AbstractReviewCandidate
        {
            protected AbstractReviewCandidate(IVenueElementKey currentCandidate, IVenueElementKey newCandidate)
            {
                CurrentCandidate = currentCandidate;
                NewCandidate = newCandidate;
            }

            public IVenueElementKey CurrentCandidate { get; private set; }

            public IVenueElementKey NewCandidate { get; private set; }

            public string CurrentCandidateText
            {
                get { return GetDisplayForCandidate(CurrentCandidate); }
            }

            public string NewCandidateText
            {
                get { return GetDisplayForCandidate(NewCandidate); }
            }

            protected abstract string GetDisplayForCandidate(IVenueElementKey candidateKey);
        }
    }
}
