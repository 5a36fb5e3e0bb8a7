namespace PMComponents.ViewModels
{
    using Components;
    using global::Controls;
    using Foundation;
    using Foundation.Enumerations;
    using Foundation.Interfaces;

    /// <summary>
    /// OSP specific user control composition viewmodel.
    /// </summary>
    public class SetSpeakerTuningsViewModel : AuxiliaryScreen, ISetSpeakerTuningsViewModel
    {
        /// <summary>
        /// Both displays start in Ohms and change only through the setters below.
        /// </summary>
        private CircuitIndications _rackCircuitTypeShown = CircuitIndications.Ohms;
        private CircuitIndications _speakerCircuitTypeShown = CircuitIndications.Ohms;

        /// <summary>
        /// Initializes a new instance of the <see cref="SetSpeakerTuningsViewModel" /> class.
        /// </summary>
        /// <param name="speakerTuningMediator">
        /// The speaker Tuning Mediator.
        /// </param>
        public SetSpeakerTuningsViewModel(ISpeakerTuningMediator speakerTuningMediator)
        {
            // The mediator is only checked against null and is not kept; this view model does not
            // use it after construction.
            GuardClause.Confirm("SetSpeakerTuningsViewModel", speakerTuningMediator);
        }

        /// <summary>
        /// Gets or sets the RackCircuitTypeShown.
        /// </summary>
        public CircuitIndications RackCircuitTypeShown
        {
            get
            {
                return this._rackCircuitTypeShown;
            }

            set
            {
                // Setting the same value again raises no property change, so bound views do not
                // refresh needlessly.
                if (this._rackCircuitTypeShown != value)
                {
                    this._rackCircuitTypeShown = value;
                    this.NotifyOfPropertyChange(() => this.RackCircuitTypeShown);
                }
            }
        }

        /// <summary>
        /// Gets or sets the CircuitTypeShown.
        /// </summary>
        public CircuitIndications SpeakerCircuitTypeShown
        {
            get
            {
                return this._speakerCircuitTypeShown;
            }

            set
            {
                if (this._speakerCircuitTypeShown != value)
                {
                    this._speakerCircuitTypeShown = value;
                    this.NotifyOfPropertyChange(() => this.SpeakerCircuitTypeShown);
                }
            }
        }
    }
}
