/*
 * An abstract meter that fixes the display rules for derived meters. The state is Error when
 * PercentageValue is outside 0 to 100. The percentage text shows only in the default state while
 * not compiling; otherwise the user message shows instead. Derived classes supply the percentage
 * and set _isCompiling. The constructor subscribes the instance to the event aggregator.
 */
using Caliburn.Micro;
using Foundation;
using Foundation.Interfaces;

namespace Controls.ViewModels
{
    public abstract class AdditionalResourceMeterViewModel : MeterViewModel
    {
        private readonly IEventAggregator _eventAggregator;

        protected readonly IActiveDocumentTracker _activeDocumentTracker;

        /// <summary>
        /// Set by derived classes. While true, it replaces the percentage with the "Compiling"
        /// message.
        /// </summary>
        protected bool _isCompiling;

        public AdditionalResourceMeterViewModel(IActiveDocumentTracker activeDocumentTracker, IEventAggregator eventAggregator)
        {
            _activeDocumentTracker = activeDocumentTracker;
            _eventAggregator = eventAggregator;
            _eventAggregator.Subscribe(this);
        }

        public override ResourceMeterState ResourceMeterState
        {
            get
            {
                if (PercentageValue > 100 || PercentageValue < 0)
                {
                    return ResourceMeterState.Error;
                }
                return ResourceMeterState.Default;
            }
        }

        public override bool IsSideMessageVisible
        {
            get
            {
                return true;
            }
        }

        public override bool IsProgressBarVisible
        {
            get
            {
                return IsResourceMeterVisible;
            }
        }

        public override bool IsPercentageTextVisible
        {
            get
            {
                return ResourceMeterState == ResourceMeterState.Default && !_isCompiling;
            }
        }

        /// <summary>
        /// Checks run in priority order. Compiling wins, then an over-range value shows "&gt;100%"
        /// before the generic error. So 150 gives "&gt;100%", while -5 gives "Error".
        /// </summary>
        public override string UserMessage
        {
            get
            {
                if (_isCompiling)
                {
                    return "Compiling";
                }

                if (PercentageValue > 100)
                {
                    return ">100%";
                }

                if (ResourceMeterState == ResourceMeterState.Error)
                {
                    return "Error";
                }

                // The getter above only returns Error or Default, so this branch needs a derived
                // override of ResourceMeterState that returns Warning.
                if (ResourceMeterState == ResourceMeterState.Warning)
                {
                    return "Warning";
                }

                return string.Empty;

            }
        }

        /// <summary>
        /// The complement of IsPercentageTextVisible, so exactly one of the two texts is shown.
        /// </summary>
        public override bool IsUserMessageVisible
        {
            get
            {
                return !IsPercentageTextVisible;
            }
        }

       
		public override string MeterDisplayName
		{
			get
			{
				return string.Empty;
			}
		}
	
		 public override bool IsMeterDisplayNameVisible
		{
			get
			{
			   return true; 
			}
				
	    }

    }
}
