/*
 * Drives a meter labelled AVB whose visibility and percentage come from the current document when
 * that document implements IAVBMeterSupport. A workspace change looks that document up again
 * through the active document tracker, and an AVB update message sets the compiling flag, which
 * forces the percentage to 0. Both handlers raise change notifications for every property so bound
 * views re-read all values.
 */
using Caliburn.Micro;
using Foundation;
using Foundation.Interfaces;

namespace Controls.ViewModels
{
    public class AVBMeterViewModel : AdditionalResourceMeterViewModel, IAVBMeterViewModel, IHandle<AVBMeterUpdateMessage>
    {
        private IAVBMeterSupport _supportedSurface;

        public AVBMeterViewModel(IAVBMeterSupport supportedSurface,
            IActiveDocumentTracker activeDocumentTracker,
            IEventAggregator eventAggregator)
            : base(activeDocumentTracker, eventAggregator)
        {
            _supportedSurface = supportedSurface;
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
                // With no supporting document the meter stays hidden.
                return _supportedSurface != null && _supportedSurface.IsAVBMeterVisible;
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

                return _supportedSurface != null ? _supportedSurface.AVBPercentageValue : 0;
            }
        }

        public override string MeterDisplayName
        {
            get
            {
                return "AVB";
            }
        }

        public override void Handle(WorkspaceChangedMessage message)
        {
            // The as-cast yields null when the new active document has no AVB support, which hides
            // the meter and zeroes the percentage.
            _supportedSurface = _activeDocumentTracker.ActiveDocument as IAVBMeterSupport;
            NotifyAllPropertyChange();
        }

        public void Handle(AVBMeterUpdateMessage message)
        {
            _isCompiling = message.IsCompiling;
            NotifyAllPropertyChange();
        }
    }
}
