/*
 * Presents a resource meter for whichever workspace surface implements IResourceMeterSupport,
 * reading every displayed value live from that surface instead of caching it. The constructor
 * subscribes to the event aggregator, so workspace-change and meter-update messages arrive through
 * the two Handle methods. A workspace change swaps or clears the surface and raises a change for
 * all properties. A meter update raises a change only for the view property tied to the named
 * surface property. With no surface held, the getters fall back to zero, empty text, hidden flags
 * or the Progress state, and a double click opens a resource-usage dialog through the window
 * governor when compile results exist.
 */
using System;
using Caliburn.Micro;
using Foundation;
using Foundation.Interfaces;

namespace Controls.ViewModels
{
    public class ResourceMeterViewModel : MeterViewModel, 
        IResourceMeterViewModel,
        IHandle<WorkspaceChangedMessage>,
        IHandle<ResourceMeterUpdateMessage>
    {
        /// <summary>
        /// The surface the meter reads from; null means no surface, and the constructor does not
        /// reject a null one.
        /// </summary>
        private IResourceMeterSupport _supportedSurface;
        private readonly IEventAggregator _eventAggregator;
        private readonly IStateMachine _stateMachine;
        private readonly IWindowGovernor _windowGovernor;

        /// <summary>
        /// Subscribing here means messages can arrive as soon as construction finishes; the surface
        /// parameter may be null, which every getter tolerates.
        /// </summary>
        public ResourceMeterViewModel(IStateMachine stateMachine, IEventAggregator eventAggregator, IResourceMeterSupport surface, IWindowGovernor windowManager)
        {
            if (eventAggregator == null || stateMachine == null || windowManager == null)
            {
                throw new ArgumentException("ResourceMeterViewModel constructor");
            }

            _stateMachine = stateMachine;
            _supportedSurface = surface;
            _eventAggregator = eventAggregator;
            _windowGovernor = windowManager;
            _eventAggregator.Subscribe(this);
        }

        public override double PercentageValue
        {
            get
            {
                if (_supportedSurface != null)
                {
                    // Scales the raw value to a percentage of the maximum, e.g. a value of 30
                    // against a maximum of 120 gives 3000 / 120 = 25.
                    return (_supportedSurface.ResourceMeterValue * 100) / _supportedSurface.ResourceMeterMaxValue;
                }

                return 0;
            }
        }

        public override string UserMessage
        {
            get
            {
                if (_supportedSurface != null)
                {
                    return _supportedSurface.ResourceMeterText;
                }

                return string.Empty;
            }
        }

        public override string SideMessage
        {
            get
            {
                if (_supportedSurface != null)
                {
                    return _supportedSurface.ResourceMeterSideText;
                }

                return string.Empty;
            }
        }

        public override bool IsResourceMeterVisible
        {
            get
            {
                return _supportedSurface != null && !_supportedSurface.HideResourceMeter;
            }
        }

        public override bool IsPercentageTextVisible
        {
            get
            {
                return _supportedSurface != null && !_supportedSurface.HidePercentageText;
            }
        }

        public override bool IsUserMessageVisible
        {
            get
            {
                return _supportedSurface != null && !_supportedSurface.HideResourceMeterText;
            }
        }


        public override string MeterDisplayName
        {
            get
            {
                // The label appears only for audio surfaces; a null surface fails the type test
                // and yields an empty string.
                return _supportedSurface is IAudioSurfaceViewModel
                           ? "DSP"
                           : string.Empty;
            }
        }

        public override bool IsMeterDisplayNameVisible
        {
            get
            {
                // Unconditionally true, even with no surface; MeterDisplayName supplies an empty
                // string in that case.
                return true;
            }
        }

        public override bool IsSideMessageVisible
        {
            get
            {
                return _supportedSurface != null && !_supportedSurface.HideSideText;
            }
        }

        public override bool IsProgressBarVisible
        {
            get
            {
                return _supportedSurface != null && !_supportedSurface.HideProgressBar;
            }
        }

        public override ResourceMeterState ResourceMeterState
        {
            get
            {
                if (_supportedSurface != null)
                {
                    return _supportedSurface.ResourceMeterState;
                }

                // Without a surface the meter reports Progress as its default state.
                return ResourceMeterState.Progress;
            }
        }

        /// <summary>
        /// Adopts the new workspace when it supports the meter and refreshes every binding, even
        /// when it is the same surface. Otherwise the previous surface is kept while the state
        /// machine is still in that surface's StateMode, so moving to a non-meter workspace within
        /// the same mode leaves the meter showing; once the mode differs, the surface is dropped
        /// and all bindings refresh to their empty defaults.
        /// </summary>
        public override void Handle(WorkspaceChangedMessage message)
        {
            if(message == null)
            {
                return;
            }

            if (message.Workspace is IResourceMeterSupport)
            {
                // Reference comparison; the cast below cannot yield null because the type test
                // above has already passed.
                if (_supportedSurface != message.Workspace)
                {
                    _supportedSurface = message.Workspace as IResourceMeterSupport;
                }
                NotifyAllPropertyChange();
            }
            else
            {
                if (_supportedSurface != null && !_stateMachine.IsInMode(_supportedSurface.StateMode))
                {
                    _supportedSurface = null;
                    NotifyAllPropertyChange();
                }
            }

        }

        /// <summary>
        /// Translates a surface property name into a change notification for the one view property
        /// that depends on it; names not listed are ignored. The message carries no surface, so the
        /// notification applies to whatever surface is currently held.
        /// </summary>
        public void Handle(ResourceMeterUpdateMessage message)
        {
            if(message == null)
            {
                return;
            }

            switch (message.PropertyName)
            {
                // Both the value and the maximum feed the percentage, so a change to either one
                // refreshes it.
                case "ResourceMeterMaxValue":
                case "ResourceMeterValue":
                    NotifyOfPropertyChange(() => PercentageValue);
                    break;
                case "ResourceMeterText":
                    NotifyOfPropertyChange(() => UserMessage);
                    break;
                case "ResourceMeterSideText":
                    NotifyOfPropertyChange(() => SideMessage);
                    break;
                case "HideResourceMeter":
                    NotifyOfPropertyChange(() => IsResourceMeterVisible);
                    break;
                case "HidePercentageText":
                    NotifyOfPropertyChange(() => IsPercentageTextVisible);
                    break;
                case "HideResourceMeterText":
                    NotifyOfPropertyChange(() => IsUserMessageVisible);
                    break;
                case "HideProgressBar":
                    NotifyOfPropertyChange(() => IsProgressBarVisible);
                    break;
                case "HideSideText":
                    NotifyOfPropertyChange(() => IsSideMessageVisible);
                    break;
                case "ResourceMeterState":
                    NotifyOfPropertyChange(() => ResourceMeterState);
                    break;
            }
        }

        /// <summary>
        /// Opens the dialog only when the surface also implements IHaveCompilerInformation and has
        /// a compile result; otherwise a double click does nothing.
        /// </summary>
        public override void HandleDoubleClick()
        {
            var surfaceProvider = _supportedSurface as IHaveCompilerInformation;

            if (surfaceProvider != null && surfaceProvider.CompileResult != null)
            {
                _windowGovernor.ShowDialog(new ResourceUsageDialogViewModel(surfaceProvider.CompileResult));
            }
        }
    }
}
