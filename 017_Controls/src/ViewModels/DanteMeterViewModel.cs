/*
 * Drives a meter labelled Dante from the current document when it implements IDanteMeterSupport. A
 * workspace change looks that document up again. Dante update messages set the compiling flag,
 * which forces the percentage to 0, but only when the message comes from the document currently
 * tracked.
 */
using Caliburn.Micro;
using Foundation;
using Foundation.Interfaces;

namespace Controls.ViewModels
{
    public class DanteMeterViewModel : AdditionalResourceMeterViewModel, IDanteMeterViewModel, IHandle<DanteMeterUpdateMessage>
    {
        private IDanteMeterSupport _supportedSurface;
        private IEventAggregator _eventAggregator;

        public DanteMeterViewModel(IDanteMeterSupport supportedSurface,
            IActiveDocumentTracker activateDocumentTracker,
            IEventAggregator eventAggregator)
            : base(activateDocumentTracker, eventAggregator)
        {
            _supportedSurface = supportedSurface;
            _eventAggregator = eventAggregator;
            // Registers this instance so the aggregator delivers the messages it handles.
            _eventAggregator.Subscribe(this);
        }

        public override string SideMessage
        {
            get
            {
                return string.Empty;
            }
        }

        public override bool IsResourceMeterVisible
        {
            get
            {
                return _supportedSurface != null && _supportedSurface.IsDanteMeterVisible;
            }
        }

        public override double PercentageValue
        {
            get
            {
                if (_isCompiling)
                {
                    return 0;
                }

                return _supportedSurface != null ? _supportedSurface.DantePercentageValue : 0;
            }
        }

        public override string MeterDisplayName
        {
            get
            {
                return "Dante";
            }
        }

        public override void Handle(WorkspaceChangedMessage message)
        {
            // A document without Dante support leaves the field null, hiding the meter and zeroing
            // the percentage.
            _supportedSurface = _activeDocumentTracker.ActiveDocument as IDanteMeterSupport;
            NotifyAllPropertyChange();
        }

        public void Handle(DanteMeterUpdateMessage message)
        {
            // Messages from other documents, or with no sender, are ignored, so another surface
            // compiling does not blank this meter.
            if (message.Sender != null && message.Sender.Equals(_supportedSurface))
            {
                _isCompiling = message.IsCompiling;
                NotifyAllPropertyChange();
            }
        }
    }
}
