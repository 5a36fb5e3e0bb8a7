using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using Caliburn.Micro;
using Foundation;
using Foundation.Interfaces;
using Foundation.Interfaces.Application;
using Foundation.Interfaces.Factories;
using Foundation.Interfaces.Venue;

namespace Venue.ViewModels
{
    /// <summary>
    /// BLU link device that also allows stream mode changes and accepts every property edit.
    /// </summary>
    public class AVBSoundwebDeviceViewModel:BluLinkDeviceViewModel, IAVBSoundwebDeviceViewModel, IValidatePropertySetter
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AVBSoundwebDeviceViewModel"/> class.
        /// </summary>
        /// <param name="model">The model.</param>
        /// <param name="parent">The parent.</param>
        /// <param name="viewModelFactory">The view model factory.</param>
        /// <param name="surfaceFactory">The surface factory.</param>
        /// <param name="events">The events.</param>
        /// <param name="controlPanelFactory">The control panel factory.</param>
        /// <param name="routeAudioDeviceHelper">The route audio device helper.</param>
        /// <param name="prodInfo">The product info.</param>
        /// <param name="nodeAggregator">The node aggregator.</param>
        /// <param name="formFactory">The form factory.</param>
        /// <param name="stateMachine">The state machine.</param>
        /// <param name="ncmEvents">The NCM events.</param>
        /// <param name="cardFactory">The card factory.</param>
        /// <param name="ftpClientFactory">The FTP client factory.</param>
        /// <param name="wpfDeviceScreenManager">The Device Screen manager.</param>
        /// <param name="synchronizationVmFactory">The factory to create network synchronization view models.</param>
        /// <param name="grimReaper">The Grim Reaper.</param>
        /// <param name="venue">The venue.</param>
        /// <param name="deviceStateMediator">The device state mediator.</param>
        /// <exception cref="System.ArgumentException">BluLinkDeviceViewModel constructor</exception>
        public AVBSoundwebDeviceViewModel(IVenueDevice model, ISurface parent,
            IVenueViewModelFactory viewModelFactory, ISurfaceFactory surfaceFactory,
            IEventAggregator events, IControlPanelFactory controlPanelFactory,
            IRouteAudioDeviceHelper routeAudioDeviceHelper, ProductInfoCollection prodInfo,
            INodeAggregator nodeAggregator, IFormFactory formFactory, IStateMachine stateMachine,
            INodeEvents ncmEvents, IIOCardDialogFactory cardFactory,
            IFTPClientFactory ftpClientFactory, IWpfDeviceScreenManager wpfDeviceScreenManager, INetworkSynchronizationVmFactory synchronizationVmFactory,
            IGrimReaper grimReaper, IVenueModel venue, IDeviceStateMediator deviceStateMediator)
            : base(model, parent, viewModelFactory, surfaceFactory, events, controlPanelFactory,
            routeAudioDeviceHelper, prodInfo, nodeAggregator, formFactory, stateMachine, ncmEvents, cardFactory, ftpClientFactory, 
            wpfDeviceScreenManager, synchronizationVmFactory, grimReaper, venue, deviceStateMediator)
        {
            
        }

        #region IAVBSoundwebDeviceViewModel

        /// <summary>
        /// Gets a value that indicates if the device running firmware can change Stream Modes
        /// </summary>
        [Browsable(false)]
        public bool CanChangeStreamMode => true;

        /// <summary>
        /// Forwards to the base display options so that interface and class access share one value.
        /// </summary>
        IVenueDisplayOptions IDeviceViewModel.DisplayOptionsProxy
        {
            get { return base.DisplayOptionsProxy; }
            set { base.DisplayOptionsProxy = value; }
        }

        /// <summary>
        /// Any property and value is accepted, so validation adds no limits for this device type.
        /// Rejection, if any, has to happen elsewhere.
        /// </summary>
        public bool CanSetProperty(string propertyName, object newValue)
        {
            // The property name and value are ignored, including null.
            return true;
        }

        #endregion
    }
}
